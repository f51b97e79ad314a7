/*
 * Loads one map and its items, then runs the interactive scene: touch and mouse input, camera
 * panning, the sliding storage box, and scene lighting. Loading is a chain of completion
 * callbacks. The map loads, then shared character resources, then the save data and the storage
 * box, then every item model, and finally effect prefabs, which are put into pools. Once the last
 * callback has run, items are built from archive records, the game is marked started, and the
 * controller is told. After that, Update turns input into TouchDown, TouchMove and TouchUp calls,
 * and LateUpdate eases the storage box and camera toward targets those handlers set. The items
 * list, the loader dictionary and the per-finger touch records are shared state for all of these
 * paths.
 */
using UnityEngine;
using System.Collections.Generic;
using BasicScript;
using Game.Core;
using Game.Core.Loader;
using Game.Main.Model;
using Game.Main.Controller;
using Game.Main.Event;
using Game.Component;
using Game.Const;
using Game.Manager;

namespace Game.Main.View
{
    /// <summary>
    /// Single scene instance obtained through Singleton. SetController must be called before a load
    /// finishes, because the final load callback calls into the controller. InitMap starts a load;
    /// ClearScene tears everything down, so the next InitMap builds a fresh map and storage box.
    /// </summary>
    public class Scene : Singleton<Scene>
    {
        /// <summary>
        /// Created on the first InitMap and set back to null by ClearScene, so each load after a
        /// clear builds a new Map.
        /// </summary>
        private Map map;
        /// <summary>
        /// Built only when it is null at the character-resource stage. Later loads reuse the same
        /// box and skip its load event, until ClearScene nulls it.
        /// </summary>
        private StorageBox storageBox;
        private SceneModel model;
        /// <summary>
        /// Record for the current map. It supplies the map id, the item index range used by
        /// GenerateItemIndex, and the base and sun light values used by ResetLight.
        /// </summary>
        private MapData mapData;

        /// <summary>
        /// Set in InitItems from the first loaded item of the matching script type. It stays null
        /// on maps without one, and every use checks for that.
        /// </summary>
        private SunItem sun;
        private StarItem star;

        //需要加载的资源
        private List<string> preLoadRess = new List<string>();
        //需要预加载的id
        private List<int> needLoadItemIds = new List<int>();
        //需要加载的模型 
        private Dictionary<string, ResourceLoader> modelLoaderDic = new Dictionary<string, ResourceLoader>();

        //还需加载的资源数
        private int needLoadResNum;
        /// <summary>
        /// Receives the scene-ready notice and the lock and purchase requests. It is assigned only
        /// through SetController.
        /// </summary>
        private SceneController clr;
        private AudioManager audioManager;
        private CameraManager cameraManager;
        private UIManager uiManager;
        private DepthManager depthManager;
        private AssetBundleManager assetManager;
        /// <summary>
        /// Update reads input only while this is true, and it is toggled from outside through
        /// CanTouch. isGameStart gates Update, LateUpdate and saving. canPlay decides whether
        /// touches reach items or only drag the camera.
        /// </summary>
        private bool canTouch; //是否能触碰物件
        private bool canPlay;  //是否在场景里面
        private bool isLock;   //是否被上锁
        private bool isGameStart;
        /// <summary>
        /// Found by GameObject name in the constructor. ResetLight writes its intensity as the sum
        /// of base, sun and lamp light.
        /// </summary>
        private Light light;
        //太阳月亮光照比值
        private float sunPercent;
        //灯的光照值
        private float lampLight;

        /// <summary>
        /// Lamp index mapped to the light it added. CloseLamp subtracts exactly the stored amount.
        /// A second OpenLamp with the same index is ignored, so a lamp is never counted twice.
        /// </summary>
        private Dictionary<int, float> openLamps = new Dictionary<int, float>();

        /// <summary>
        /// Every live item across the scene, distant and storage-box layers. All lookups scan it in
        /// order and return the first match.
        /// </summary>
        private List<BaseItem> items = new List<BaseItem>();

        /******************************************摄像机移动**********************************/
        public enum CameraMoveType { Static, Interia, Uniform, Follow };
        /// <summary>
        /// Static means LateUpdateCameraMove does nothing. Follow chases targetCameraX, Interia
        /// decays a fling speed, and Uniform pans at a fixed cameraMoveV while an item is dragged
        /// near a screen edge.
        /// </summary>
        private CameraMoveType cameraMoveType = CameraMoveType.Static;
        //缓动的速度
        private float cameraMoveV;
        //摄像机拖动高亮位置区域
        private float cameraMoveMinArea;//最小区域
        /// <summary>
        /// Screen-x thresholds, in pixels, set in the constructor to 20% and 80% of the screen
        /// width. A dragged item to the left of the first, or to the right of the second, pans the
        /// camera.
        /// </summary>
        private float cameraMoveMaxArea;//最大区域

        /******************************************收纳盒摄像机移动**********************************/
        public enum StorageBoxCameraMoveType { Static, MoveRight, MoveLeft };
        /// <summary>
        /// Drives the open and close slide. MoveLeft raises storageBox.difValX toward sbOpenX and
        /// MoveRight lowers it toward sbCloseX. Both return to Static when they reach the end
        /// value.
        /// </summary>
        private StorageBoxCameraMoveType sbCameraMoveType = StorageBoxCameraMoveType.Static;

        /******************************************收纳盒移动**********************************/
        public enum StorageBoxMoveType { Static, Follow, Elastic }
        //移动状态
        private StorageBoxMoveType sbMoveType;
        /// <summary>
        /// Units per second for the difValX slide, so a full open from 0 to 2 takes about half a
        /// second.
        /// </summary>
        private const float sbMoveSpeed = 4f;
        /// <summary>
        /// Vertical scroll target for the box contents. TouchMoveStorageBoxCheck sets it while
        /// dragging, and ReleaseClrStorageBoxTouch snaps it on release.
        /// </summary>
        private float targetSBY;
        //收纳盒的速度
        private float sbMoveV;

        //收纳盒打开时摄像机X位置
        private const float sbOpenX = 2f;
        //收纳盒关闭时X位置
        private const float sbCloseX = 0f;

        /// <summary>
        /// Finger id that owns the storage box scroll, or -1 when it is free. Only one finger
        /// scrolls the box at a time.
        /// </summary>
        private int clrStorageBoxTouchId = -1;
        private bool isClrStorageBoxTouchExist;
        /// <summary>
        /// Mirrors the open or closed button state. While open, the right-edge auto-pan for dragged
        /// items is turned off.
        /// </summary>
        private bool isSBOpen;


        /******************************************触碰相关**********************************/
        private TouchEventData[] touchEvtDatas = new TouchEventData[] { new TouchEventData(0), new TouchEventData(1), new TouchEventData(2), new TouchEventData(3), new TouchEventData(4), new TouchEventData(5), new TouchEventData(6), new TouchEventData(7), new TouchEventData(8), new TouchEventData(9), new TouchEventData(10), new TouchEventData(11) };
        /// <summary>
        /// touchEvtDatas holds one reusable record per finger id 0 to 11. Every touch handler
        /// rejects higher ids so the array index stays in range. touch is scratch storage for the
        /// Touch read in Update and ReleaseAllTouch, and CheckTouchClrCamera reads its fingerId.
        /// </summary>
        private Touch touch;
        private RaycastHit2D hit;
        /// <summary>
        /// Scratch raycast results reused by the touch handlers, so their contents only mean
        /// something inside the handler that just filled them.
        /// </summary>
        private RaycastHit2D[] hits;

        //拖动摄像机的触摸id
        private int clrCameraTouchId = -1;
        //摄像机x坐标
        private float targetCameraX = float.MaxValue;
        //拖动摄像机上次触碰的坐标
        private float lastX;

        /// <summary>
        /// Scratch flags used only in TouchDown to check whether the fingers that own the camera
        /// and the box are still down.
        /// </summary>
        private bool isClrCameraTouchExist;

        public Scene()
            : base()
        {
            // All managers are fetched once here and cached. The Singleton instances must
            // therefore already be usable when Scene is first built.
            model = Singleton<SceneModel>.Instance;
            audioManager = Singleton<AudioManager>.Instance;
            cameraManager = Singleton<CameraManager>.Instance;
            uiManager = Singleton<UIManager>.Instance;
            depthManager = Singleton<DepthManager>.Instance;
            assetManager = Singleton<AssetBundleManager>.Instance;

            // Throws if no object named "Light" exists or it has no Light component, so the scene
            // needs that object in place before Scene is created.
            light = GameObject.Find("Light").GetComponent<Light>();
            //摄像机拖动高亮位置区域
            cameraMoveMinArea = Screen.width * 0.2f;
            // Example: with a 1000 px wide screen the zones are below 200 px and above 800 px. The
            // screen width is read once, so a later resize does not update them.
            cameraMoveMaxArea = Screen.width * 0.8f;
        }

        public void SetController(SceneController controller)
        {
            clr = controller;
        }

        /// <summary>
        /// Starts a load. It resets state through InitData, stores the map record, binds the map's
        /// completion event and runs map.Init, which begins the callback chain ending in
        /// OnResLoadComplete. The event is bound on every call and unbound in MapLoadComplete.
        /// </summary>
        public void InitMap(MapData data)
        {
            if (map == null)
            {
                map = new Map();
            }
            //初始化数据
            InitData();

            mapData = data;
            map.mapId = mapData.id;
            map.Bind(LoadEvent.LOAD_COMPLETE, OnMapLoadComplete);
            map.Init();
        }

        /// <summary>
        /// Returns the scene to a blank state. Flags go false, light values go to zero, and the
        /// pending-load counter goes to zero. Each model loader is destroyed before the dictionary
        /// is cleared, and depth and model data are emptied. Both InitMap and ClearScene call it.
        /// </summary>
        private void InitData()
        {
            canTouch = false;
            isGameStart = false;
            canPlay = false;
            isLock = false;
            isSBOpen = false;
            //初始时的太阳比值
            sunPercent = 0;
            //灯的初始值
            lampLight = 0;
            //重置加载数
            needLoadResNum = 0;
            //清除之前加载的Loader
            foreach (KeyValuePair<string, ResourceLoader> kp in modelLoaderDic)
            {
                // Loaders are destroyed while the dictionary is still full, because clearing it
                // first would lose the only references to them.
                kp.Value.Destroy();
            }
            //清除层级信息
            depthManager.Clear();
            needLoadItemIds.Clear();
            modelLoaderDic.Clear();
            model.InitData();
            preLoadRess.Clear();
            items.Clear();
            openLamps.Clear();
        }

        //加载地图完成后
        private void OnMapLoadComplete(BaseEvent evt)
        {
            //加载物件中值得使用的到的资源
            assetManager.Bind(LoadEvent.LOAD_COMPLETE, OnCharacterResLoadComplete);
            assetManager.LoadCharacterResources();
        }

        //物件加载完成
        private void OnCharacterResLoadComplete(BaseEvent evt)
        {
            assetManager.UnBind(LoadEvent.LOAD_COMPLETE, OnCharacterResLoadComplete);

            //获取这张地图的数据
            model.ParseArchiveData(map.mapId);

            if (storageBox == null)
            {
                storageBox = new StorageBox();
                storageBox.Bind(LoadEvent.LOAD_COMPLETE, OnStorageBoxLoadComplete);
                storageBox.Init();
            }
            else
            {
                MapLoadComplete();
            }
        }

        //已经加载收纳盒
        private void OnStorageBoxLoadComplete(BaseEvent evt)
        {
            storageBox.UnBind(LoadEvent.LOAD_COMPLETE, OnStorageBoxLoadComplete);
            MapLoadComplete();
        }

        //地图加载完成
        private void MapLoadComplete()
        {
            //摄像机设置边界
            cameraManager.SetBorder(map.sceneLayerBorder);
            //摄像机设置成初始位置
            cameraManager.ResetPosition();
            // The depth systems are built from map and box transforms, so this step must follow
            // both loads. SetItemParent registers every item with these systems later.
            depthManager.Init(new DepthSystem(map.sceneLayer), new DepthSystem(map.distLayer), new DepthSystem(storageBox.storageBox));
            map.UnBind(LoadEvent.LOAD_COMPLETE, OnMapLoadComplete);
            storageBox.SetScreenWidth(cameraManager.wSize);

            //加载物件模型
            LoadModel();
        }

        //加载物件模型
        private void LoadModel()
        {
            //有自己的存档
            if (model.itemArchiveData.Count != 0)
            {
                // With a save present, the placeholder children in the prefab are discarded,
                // because items are rebuilt from save records instead.
                ClearItem(map.sceneLayerItem);
                ClearItem(map.distLayerItem);

                for (int i = 0; i < model.itemArchiveData.Count; i++)
                {
                    AddModelLoader(model.itemArchiveData[i].itemData);
                }
            }
            else
            {
                //否则加载父物件
                AddItemModelLoader(map.sceneLayerItem, GameConst.LAYER_SCENE);
                AddItemModelLoader(map.distLayerItem, GameConst.LAYER_DIST);
            }

            //收纳盒有存档
            if (model.isSBArchiveExist)
            {
                // DestroyImmediate is used there, so the box children are gone before any later
                // childCount read in this frame.
                ClearItem(storageBox.itemTrans);
                for (int i = 0; i < model.sbItemArchiveData.Count; i++)
                {
                    AddModelLoader(model.sbItemArchiveData[i].itemData);
                }
            }
            else
            {
                AddItemModelLoader(storageBox.itemTrans, GameConst.LAYER_STORAGE_BOX);
            }

            //把其他地图收纳盒的存档移动到当前地图
            for (int i = model.sbItemArchiveData.Count - 1; i >= 0; i--)
            {
                ItemArchiveData arcData = model.sbItemArchiveData[i];
                if (arcData.mapId == mapData.id)
                {
                    arcData.layer = GameConst.LAYER_SCENE;
                    model.sbItemArchiveData.RemoveAt(i);
                    model.itemArchiveData.Add(arcData);
                }
                else
                {
                    arcData.layer = GameConst.LAYER_STORAGE_BOX;
                }
            }

            //加载模型
            foreach (KeyValuePair<string, ResourceLoader> kp in modelLoaderDic)
            {
                // Each loader is counted once as it starts. OnModelLoadComplete decrements per
                // completion and moves to effect loading when the count reaches zero.
                kp.Value.Load();
                needLoadResNum++;
            }
        }

        //添加物件模型
        private void AddItemModelLoader(Transform trans, int layer)
        {
            int len = trans.childCount;
            for (int i = len - 1; i >= 0; i--)
            {
                Transform child = trans.GetChild(i);

                ItemData itemData = null;
                ItemArchiveData arcData = null;
                int mapId = 0;

                //为收纳盒时
                if (layer == GameConst.LAYER_STORAGE_BOX)
                {
                    //物件id,mapid,x,y
                    string[] strs = child.name.Split(',');
                    // Example: a child named "12,3,1.5,-0.5" gives item id 12, map id 3 and
                    // position (1.5, -0.5). A name with fewer than four comma parts, or one that
                    // is not numeric, throws here.
                    itemData = model.GetItemData(int.Parse(strs[0]));
                    if (itemData != null)
                    {
                        mapId = int.Parse(strs[1]);
                        arcData = BaseItem.CreateBasicData(itemData, layer, float.Parse(strs[2]), float.Parse(strs[3]), true);
                        model.sbItemArchiveData.Add(arcData);
                        // Box records take the item id itself as their index, not a generated one.
                        // The record is added to the list before its index and map id are set.
                        arcData.index = itemData.id;
                        arcData.mapId = mapId;
                    }
                }
                else
                {
                    itemData = model.GetItemData(int.Parse(child.name));
                    if (itemData != null)
                    {
                        mapId = mapData.id;
                        arcData = BaseItem.CreateBasicData(itemData, layer, child.position.x, child.position.y, true);
                        // Scene and distant records take a fresh index from GenerateItemIndex and
                        // belong to the current map.
                        arcData.index = GenerateItemIndex();
                        arcData.mapId = mapId;
                        model.itemArchiveData.Add(arcData);
                    }
                }

                if (itemData == null)
                {
                    Debug.LogError("ID为" + child.name + "的物件不存在");
                }
                else
                {
                    AddModelLoader(itemData);
                    // Nested children become child nodes of this record. The placeholder is
                    // destroyed below whether or not the id resolved.
                    AddChildItemModelLoader(arcData, child, layer, mapId);
                }
                // Destroy is deferred to the end of the frame, but the reverse loop means later
                // GetChild calls never see the destroyed child again.
                GameObject.Destroy(child.gameObject);
            }
        }

        //添加子物件的模型
        private void AddChildItemModelLoader(ItemArchiveData parentItem, Transform parentTrans, int layer, int mapId)
        {
            int len = parentTrans.childCount;
            for (int i = 0; i < len; i++)
            {
                Transform child = parentTrans.GetChild(i);
                //类型,层级
                string[] strs = child.name.Split(',');

                //子节点没有存储
                bool isCreateItem = false;
                ItemData itemData = null;
                // Example: "C15,front,0" resolves item 15 and sets isCreateItem, so only the node
                // link is stored and no archive record is made.
                if (strs[0].StartsWith("C"))
                {
                    isCreateItem = true;
                    itemData = model.GetItemData(int.Parse(strs[0].Substring(1)));
                }
                else
                {
                    itemData = model.GetItemData(int.Parse(strs[0]));
                }

                // Exactly three comma parts and a known item id are both needed. Anything else is
                // logged and skipped, together with that child's subtree.
                if (strs.Length == 3 && itemData != null)
                {
                    //创建物件数据
                    ItemArchiveData childItemData = BaseItem.CreateBasicData(itemData, layer, child.position.x, child.position.y, true);
                    childItemData.mapId = mapId;
                    if (isCreateItem)
                    {
                        childItemData.index = itemData.id;
                    }
                    else
                    {
                        childItemData.index = GenerateItemIndex();
                        //如果为收纳盒，那也要加入收纳盒
                        if (layer == GameConst.LAYER_STORAGE_BOX)
                        {
                            // Ordinary children go to the archive list that matches the layer of
                            // the placeholder being read.
                            model.sbItemArchiveData.Add(childItemData);
                        }
                        else
                        {
                            model.itemArchiveData.Add(childItemData);
                        }
                    }

                    //子节点分类
                    if (strs[1].Equals("front"))
                    {
                        if (parentItem.frontNodes == null)
                        {
                            parentItem.frontNodes = new List<ChildNodeData>();
                        }
                        // The lists are created lazily, so records with no children in a slot keep
                        // null lists. AttachChildNode treats null as empty.
                        parentItem.frontNodes.Add(new ChildNodeData(childItemData.index, int.Parse(strs[2])));
                    }
                    else if (strs[1].Equals("ahead"))
                    {
                        if (parentItem.aheadNodes == null)
                        {
                            parentItem.aheadNodes = new List<ChildNodeData>();
                        }
                        parentItem.aheadNodes.Add(new ChildNodeData(childItemData.index, int.Parse(strs[2])));
                    }
                    else if (strs[1].Equals("behind"))
                    {
                        if (parentItem.behindNodes == null)
                        {
                            parentItem.behindNodes = new List<ChildNodeData>();
                        }
                        parentItem.behindNodes.Add(new ChildNodeData(childItemData.index, int.Parse(strs[2])));
                    }
                    else if (strs[1].Equals("back"))
                    {
                        if (parentItem.backNodes == null)
                        {
                            parentItem.backNodes = new List<ChildNodeData>();
                        }
                        parentItem.backNodes.Add(new ChildNodeData(childItemData.index, int.Parse(strs[2])));
                    }

                    // Recursion comes after the link so the child's own record exists before its
                    // children point at it.
                    if (!isCreateItem)
                    {
                        AddChildItemModelLoader(childItemData, child, layer, mapId);
                        AddModelLoader(itemData);
                    }
                }
                else
                {
                    Debug.LogError("ID为" + child.name + "的物件不存在");
                }
            }
        }

        //清除物体
        private void ClearItem(Transform trans)
        {
            int len = trans.childCount;
            for (int i = len - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(trans.GetChild(i).gameObject);
            }
        }

        //添加模型加载器
        private void AddModelLoader(ItemData data, int id = 0)
        {
            //如果要使用id获取指定数据，id不为0
            if (data == null)
            {
                // An id already registered returns at once, both for repeated calls and for
                // cycles.
                if (needLoadItemIds.Contains(id))
                {
                    return;
                }
                data = model.GetItemData(id);
                if (data == null)
                {
                    Trace.LogError("物件ID为" + id + "的物件不存在");
                    return;
                }
            }
            else
            {
                if (needLoadItemIds.Contains(data.id))
                {
                    return;
                }
            }

            needLoadItemIds.Add(data.id);

            // Several items can share a model name, so the loader is keyed by model and created
            // once. Its completion still runs through OnModelLoadComplete, which counts loaders
            // and not items.
            if (!modelLoaderDic.ContainsKey(data.model))
            {
                //加载模型
                string path = PathConst.MODEL + data.model;
                // Loaders are created here but not started. LoadModel starts all of them together
                // once the dictionary is complete.
                ResourceLoader loader = new ResourceLoader(path, data.model + ".prefab", true);
                loader.Bind(LoadEvent.LOAD_COMPLETE, OnModelLoadComplete);
                modelLoaderDic.Add(data.model, loader);
            }

            //预加载生产物件
            if (data.createIds != null)
            {
                for (int i = 0; i < data.createIds.Length; i++)
                {
                    AddModelLoader(null, data.createIds[i]);
                }
            }

            if (data.changeId != 0)
            {
                AddModelLoader(null, data.changeId);
            }

            if (!string.IsNullOrEmpty(data.effect))
            {
                AddPreLoadResource(PathConst.EFFECT + data.effect);
            }

            if (!string.IsNullOrEmpty(data.dragEfc))
            {
                AddPreLoadResource(PathConst.EFFECT + data.dragEfc);
            }

            List<ComposeData> composeDatas = model.GetComposeData(data.id);
            if (composeDatas != null)
            {
                // The compose list is cached on the item definition, and each result item, id3, is
                // preloaded so combining items at runtime finds its model ready.
                data.composeData = composeDatas;
                for (int i = 0; i < composeDatas.Count; i++)
                {
                    AddModelLoader(null, composeDatas[i].id3);
                }
            }
        }

        /// <summary>
        /// Keeps the effect list free of duplicates, so an effect shared by many items loads once
        /// and is counted once.
        /// </summary>
        private void AddPreLoadResource(string path)
        {
            if (!preLoadRess.Contains(path))
            {
                preLoadRess.Add(path);
            }
        }

        //物件模型加载完成
        private void OnModelLoadComplete(BaseEvent evt)
        {
            // When the count reaches zero, every started model loader has reported, and effect
            // loading begins.
            needLoadResNum--;
            if (needLoadResNum <= 0)
            {
                //清除
                needLoadItemIds.Clear();

                LoadResources();
            }
        }

        /// <summary>
        /// Adds four fixed effects to the queued list, then loads every queued path at once.
        /// needLoadResNum is reset to the number of paths, so OnResLoadComplete finishes the load
        /// on the last one.
        /// </summary>
        private void LoadResources()
        {
            AddPreLoadResource(PathConst.EFFECT + "efc_water_wave");
            AddPreLoadResource(PathConst.EFFECT + "efc_water_fall");
            AddPreLoadResource(PathConst.EFFECT + "efc_explode_1");
            AddPreLoadResource(PathConst.EFFECT + "efc_blink_1");

            needLoadResNum = preLoadRess.Count;

            for (int i = 0; i < preLoadRess.Count; i++)
            {
                // The asset name is the text after the last '/' plus ".prefab". For example
                // "fx/efc_x" loads "efc_x.prefab".
                ResourceLoader loader = new ResourceLoader(preLoadRess[i], preLoadRess[i].Substring(preLoadRess[i].LastIndexOf("/") + 1) + ".prefab", true);
                loader.Bind(LoadEvent.LOAD_COMPLETE, OnResLoadComplete);
                loader.Load();
            }
        }

        /// <summary>
        /// Each finished effect is turned into a pool keyed by its path, and its loader is
        /// destroyed. On the last one, items are built, the camera is placed, elevator riders are
        /// restored, and asset bundles are released. Then the controller is told, the game is
        /// marked started, and play and lock state are set.
        /// </summary>
        private void OnResLoadComplete(BaseEvent evt)
        {
            needLoadResNum--;
            ResourceLoader loader = evt.sender as ResourceLoader;
            // The pool keeps a Transform of the loaded prefab and is keyed by loader.path, which
            // is the same path string queued in preLoadRess.
            Singleton<GamePoolManager>.Instance.InitPrefabPool(loader.path, (loader.resource as GameObject).transform, 1, 50, 1, 10);
            loader.Destroy();

            if (needLoadResNum <= 0)
            {
                //初始后物件数据处理
                InitItems();

                //设置摄像机位置
                cameraManager.SetPositionX(model.cameraX);
                //判断一些存档等数据关卡
                BaseItem elevator = GetItemByScriptType(ItemScriptTypeConst.ELEVATOR);
                // Items whose save says they ride the elevator are detached from any parent and
                // taken out of the box. They are attached behind the elevator and placed at their
                // saved local position. The box layout and all three depth layers are then
                // refreshed.
                if (elevator != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        BaseItem item = items[i];
                        if (item != null && item.archiveData.inElevator != 0)
                        {
                            //如果物件身上有吸附物件
                            if (item.parentItem != null)
                            {
                                item.parentItem.ReleaseAttachItem(item);
                            }
                            storageBox.RemoveItem(item, false);
                            elevator.AttachItem(item, DepthType.Behind, BaseItem.AttachType.Place, false);
                            item.SetLocalPosition(item.archiveData.elevatorX, item.archiveData.elevatorY);
                        }
                    }
                    storageBox.UpdateStorageBoxItemPosition(true);

                    //如果是传送，摄像机设置到传送位置
                    if (model.isElevatorTransfer)
                    {
                        cameraManager.SetPositionX(elevator.transform.position.x);
                        // The flag is consumed here, so only the first load after an elevator
                        // transfer moves the camera to the elevator.
                        model.isElevatorTransfer = false;
                    }

                    //调整层级关系
                    depthManager.SortSceneLayer(true);
                    depthManager.SortDistLayer(true);
                    depthManager.SortStorageBoxLayer(true);
                }

                //释放assetBundle资源
                Singleton<AssetBundleManager>.Instance.ClearAssets(false);

                clr.OnSceneInitComplete(null);
                // Set after clr.OnSceneInitComplete, so the controller's handler runs while Update
                // and SaveMapArchive still treat the game as not started.
                isGameStart = true;

                //如果为默认地图，则可以直接进入
                if (map.mapId == 1)
                {
                    canPlay = true;
                }
                else
                {
                    canPlay = Singleton<SaveManager>.Instance.IsUnlock;
                }

                //解锁的情况下点击相机，提示是否支付 
                clr.SetLockMaskActive(!canPlay);

                isLock = !Singleton<SaveManager>.Instance.IsUnlock;
                storageBox.IsLock(isLock);
            }
        }

        /// <summary>
        /// Makes the scene playable and unlocks the storage box in place, without reloading
        /// anything.
        /// </summary>
        public void UnlockScene()
        {
            canPlay = true;

            //如果为解锁状态，设置收纳盒状态
            isLock = false;
            if (storageBox != null)
            {
                storageBox.IsLock(false);
            }
        }

        //初始收纳盒和场景物体
        private void InitItems()
        {
            for (int i = 0; i < model.itemArchiveData.Count; i++)
            {
                ItemArchiveData arcData = model.itemArchiveData[i];
                InitItem(arcData, false, true);
            }

            for (int i = 0; i < model.sbItemArchiveData.Count; i++)
            {
                ItemArchiveData arcData = model.sbItemArchiveData[i];
                InitItem(arcData, false, true);
            }

            // Attachment runs in a separate pass because a parent can appear in the archive before
            // its children.
            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];

                //吸附子节点
                AttachChildNode(item, item.archiveData.frontNodes, DepthType.Front);
                AttachChildNode(item, item.archiveData.aheadNodes, DepthType.Ahead);
                AttachChildNode(item, item.archiveData.behindNodes, DepthType.Behind);
                AttachChildNode(item, item.archiveData.backNodes, DepthType.Back);
                switch (item.itemData.scriptType)
                {
                    case ItemScriptTypeConst.SUN:
                        sun = item as SunItem;
                        // Both sky items take the distant layer width so they can position
                        // themselves across the whole backdrop.
                        sun.InitWidth(map.distLayerWidth);
                        break;
                    case ItemScriptTypeConst.STAR:
                        star = item as StarItem;
                        //根据地图宽度初始化位置属性
                        star.InitWidth(map.distLayerWidth);
                        break;
                }
            }

            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                //如果是空场景，需要计算地面物件位置
                if (model.isEmptyScene && item.parentItem == null && item.itemData.placeType != 0)
                {
                    item.PutBackPlatform();
                }

                item.ResetState();
            }

            //根据是否有太阳来确定光照值
            if (sun == null || sun.state == SunItem.State.Sun)
            {
                ChangeSunLight(1);
            }
            else
            {
                ChangeSunLight(0);
                SetSunMoonEnviroment(false);
            }
            storageBox.InitStorageBoxItems();

            //调整层级关系
            depthManager.SortSceneLayer(true);
            depthManager.SortDistLayer(true);
            depthManager.SortStorageBoxLayer(true);
        }


        //获取子节点物体
        public void AttachChildNode(BaseItem item, List<ChildNodeData> childNodes, DepthType depthType)
        {
            if (childNodes == null) { return; }
            for (int i = 0; i < childNodes.Count; i++)
            {
                BaseItem childItem = GetItem(childNodes[i].index);
                if (childItem != null)
                {
                    if (childItem.archiveData.layer == item.archiveData.layer)
                    {
                        item.AttachItem(childItem, depthType, (BaseItem.AttachType)childNodes[i].attachType);
                    }
                }
                else
                {
                    Debug.LogWarning(item.itemData.id + "物件的子节点丢失：" + childNodes[i].index);
                }
            }
        }

        //切换物件
        public BaseItem ChangeItem(BaseItem item, int id)
        {
            if (item.childItems.Count > 0)
            {
                Trace.LogError(item.archiveData.index + "含有子节点数据，无法改变物件");
                return null;
            }

            ItemData itemData = model.GetItemData(id);
            if (itemData != null)
            {
                ItemArchiveData itemArcData = item.archiveData;
                itemArcData.itemData = itemData;
                //旧的删除，新增
                return InitItem(itemArcData, true);
            }
            return null;
        }

        //创建物件
        public BaseItem CreateItem(int id, Vector2 pos, int layer = GameConst.LAYER_SCENE)
        {
            ItemData itemData = model.GetItemData(id);
            if (itemData != null)
            {
                if (modelLoaderDic.ContainsKey(itemData.model))
                {
                    //根据id构造物件
                    ItemArchiveData itemArcData = BaseItem.CreateBasicData(itemData, layer, pos.x, pos.y, false);
                    return InitItem(itemArcData, false);
                }
                else
                {
                    Trace.LogError("模型" + itemData.model + "未预加载");
                }
            }
            return null;
        }

        //初始化物件
        private BaseItem InitItem(ItemArchiveData archiveData, bool isChange, bool isGameInit = false)
        {
            ItemData itemData = archiveData.itemData;

            if (!modelLoaderDic.ContainsKey(itemData.model))
            {
                Trace.LogError("不存在该模型 " + itemData.id + " " + itemData.model);

                return null;
            }

            // A negative index means the record has no index yet, so a fresh one is taken from the
            // map's range.
            if (archiveData.index < 0)
            {
                archiveData.index = GenerateItemIndex();
            }

            BaseItem item = null;

            Transform trans = (GameObject.Instantiate(modelLoaderDic[itemData.model].resource) as GameObject).transform;
            // Example: index 105, item id 3 and model "desk" give the object name "105.3.desk".
            trans.name = archiveData.index + "." + itemData.id + "." + itemData.model;

            Rigidbody2D rigidbody = trans.gameObject.GetComponent<Rigidbody2D>();
            // Draggable items need a Rigidbody2D for their colliders to move with them, so a
            // kinematic one is added when the prefab has none. Non-draggable items have any prefab
            // body removed.
            if (itemData.canDrag)
            {
                if (rigidbody == null)
                {
                    rigidbody = trans.gameObject.AddComponent<Rigidbody2D>();
                    rigidbody.bodyType = RigidbodyType2D.Kinematic;
                }
            }
            else
            {
                if (rigidbody != null)
                {
                    GameObject.Destroy(rigidbody);
                }
            }

            //根据物件类型，添加脚本
            switch (itemData.scriptType)
            {
                case ItemScriptTypeConst.CHARACTER:
                    item = trans.gameObject.AddComponent<CharacterItem>();
                    break;
                case ItemScriptTypeConst.PAINT_BOARD:
                    item = trans.gameObject.AddComponent<PaintBoardItem>();
                    break;
                case ItemScriptTypeConst.BRUSH:
                    item = trans.gameObject.AddComponent<BrushItem>();
                    break;
                case ItemScriptTypeConst.BOARD_ERASER:
                    item = trans.gameObject.AddComponent<BoardEraserItem>();
                    break;
                case ItemScriptTypeConst.SUN:
                    item = trans.gameObject.AddComponent<SunItem>();
                    break;
                case ItemScriptTypeConst.STAR:
                    item = trans.gameObject.AddComponent<StarItem>();
                    break;
                case ItemScriptTypeConst.CONTAINER:
                    item = trans.gameObject.AddComponent<ContainerItem>();
                    break;
                case ItemScriptTypeConst.SLIDING_DOOR:
                    item = trans.gameObject.AddComponent<SlidingDoorItem>();
                    break;
                case ItemScriptTypeConst.HAIR_DYE:
                    item = trans.gameObject.AddComponent<HairDyeItem>();
                    break;
                case ItemScriptTypeConst.HAIR_DRESSING_MACHINE:
                    item = trans.gameObject.AddComponent<HairDressingMachineItem>();
                    break;
                case ItemScriptTypeConst.RAZOR:
                    item = trans.gameObject.AddComponent<RazorItem>();
                    break;
                case ItemScriptTypeConst.CAMERA:
                    item = trans.gameObject.AddComponent<CameraItem>();
                    break;
                case ItemScriptTypeConst.PHOTO:
                    item = trans.gameObject.AddComponent<PhotoItem>();
                    break;
                case ItemScriptTypeConst.CLOTHING:
                    item = trans.gameObject.AddComponent<ClothingItem>();
                    break;
                case ItemScriptTypeConst.SHOES:
                    item = trans.gameObject.AddComponent<ShoesItem>();
                    break;
                case ItemScriptTypeConst.ICE_CREAM:
                    item = trans.gameObject.AddComponent<IceCreamItem>();
                    break;
                case ItemScriptTypeConst.CLOTHING_MACHINE:
                    item = trans.gameObject.AddComponent<ClothingMachineItem>();
                    break;
                case ItemScriptTypeConst.CAR_BRUSH:
                    item = trans.gameObject.AddComponent<CarBrushItem>();
                    break;
                case ItemScriptTypeConst.DRYER:
                    item = trans.gameObject.AddComponent<DryerItem>();
                    break;
                case ItemScriptTypeConst.PUSH_PULL_CABINET:
                    item = trans.gameObject.AddComponent<PushPullCabinetItem>();
                    break;
                case ItemScriptTypeConst.FAN:
                    item = trans.gameObject.AddComponent<FanItem>();
                    break;
                case ItemScriptTypeConst.WATER_PIPE:
                    item = trans.gameObject.AddComponent<WaterPipeItem>();
                    break;
                case ItemScriptTypeConst.KIDDIE_RIDE:
                    item = trans.gameObject.AddComponent<KiddieRideItem>();
                    break;
                case ItemScriptTypeConst.CAR:
                    item = trans.gameObject.AddComponent<CarItem>();
                    break;
                case ItemScriptTypeConst.TYRE:
                    item = trans.gameObject.AddComponent<TyreItem>();
                    break;
                case ItemScriptTypeConst.CAR_SPARY:
                    item = trans.gameObject.AddComponent<CarSprayItem>();
                    break;
                case ItemScriptTypeConst.LIFT:
                    item = trans.gameObject.AddComponent<LiftItem>();
                    break;
                case ItemScriptTypeConst.GRILL:
                    item = trans.gameObject.AddComponent<GrillItem>();
                    break;
                case ItemScriptTypeConst.FOOD:
                    item = trans.gameObject.AddComponent<FoodItem>();
                    break;
                case ItemScriptTypeConst.PACKER:
                    item = trans.gameObject.AddComponent<PackerItem>();
                    break;
                case ItemScriptTypeConst.PACKING_BOX:
                    item = trans.gameObject.AddComponent<PackingBoxItem>();
                    break;
                case ItemScriptTypeConst.GASHAPON_MACHINE:
                    item = trans.gameObject.AddComponent<GashaponMachineItem>();
                    break;
                case ItemScriptTypeConst.GASHAPON:
                    item = trans.gameObject.AddComponent<GashaponItem>();
                    break;
                case ItemScriptTypeConst.POPPER:
                    item = trans.gameObject.AddComponent<PopperItem>();
                    break;
                case ItemScriptTypeConst.POPCORN_CUP:
                    item = trans.gameObject.AddComponent<PopcornCupItem>();
                    break;
                case ItemScriptTypeConst.CUP:
                    item = trans.gameObject.AddComponent<CupItem>();
                    break;
                case ItemScriptTypeConst.WATER_DISPENSER:
                    item = trans.gameObject.AddComponent<WaterDispenserItem>();
                    break;
                case ItemScriptTypeConst.CREATE_ITEM_MACHINE:
                    item = trans.gameObject.AddComponent<CreateItemMachineItem>();
                    break;
                case ItemScriptTypeConst.WATER:
                    item = trans.gameObject.AddComponent<WaterItem>();
                    break;
                case ItemScriptTypeConst.REFRIGERATOR:
                    item = trans.gameObject.AddComponent<RefrigeratorItem>();
                    break;
                case ItemScriptTypeConst.SEA_ROCK:
                    item = trans.gameObject.AddComponent<SeaRockItem>();
                    break;
                case ItemScriptTypeConst.SEA_ROCK_BOX:
                    item = trans.gameObject.AddComponent<SeaRockBoxItem>();
                    break;
                case ItemScriptTypeConst.STATUE:
                    item = trans.gameObject.AddComponent<StatueItem>();
                    break;
                case ItemScriptTypeConst.SURFBOARD:
                    item = trans.gameObject.AddComponent<SurfboardItem>();
                    break;
                case ItemScriptTypeConst.SCISSOR:
                    item = trans.gameObject.AddComponent<ScissorItem>();
                    break;
                case ItemScriptTypeConst.CURTAIN:
                    item = trans.gameObject.AddComponent<CurtainItem>();
                    break;
                case ItemScriptTypeConst.CURTAIN_ROPE:
                    item = trans.gameObject.AddComponent<CurtainRopeItem>();
                    break;
                case ItemScriptTypeConst.TRASHCAN:
                    item = trans.gameObject.AddComponent<TrashcanItem>();
                    break;
                case ItemScriptTypeConst.WAXING_MACHINE:
                    item = trans.gameObject.AddComponent<WaxingMachineItem>();
                    break;
                case ItemScriptTypeConst.DRAG_MODEL:
                    item = trans.gameObject.AddComponent<DragModelItem>();
                    break;
                case ItemScriptTypeConst.ATM:
                    item = trans.gameObject.AddComponent<ATMItem>();
                    break;
                case ItemScriptTypeConst.JEWELRY_HOLDER:
                    item = trans.gameObject.AddComponent<JewelryHolderItem>();
                    break;
                case ItemScriptTypeConst.ID_PLATFORM:
                    item = trans.gameObject.AddComponent<IDPlatformItem>();
                    break;
                case ItemScriptTypeConst.CLOSESTOOL:
                    item = trans.gameObject.AddComponent<ClosestoolItem>();
                    break;
                case ItemScriptTypeConst.OVEN:
                    item = trans.gameObject.AddComponent<OvenItem>();
                    break;
                case ItemScriptTypeConst.UMBRELLA:
                    item = trans.gameObject.AddComponent<UmberllaItem>();
                    break;
                case ItemScriptTypeConst.FAUCET:
                    item = trans.gameObject.AddComponent<FaucetItem>();
                    break;
                case ItemScriptTypeConst.BREAD_MAKER:
                    item = trans.gameObject.AddComponent<BreakMakerItem>();
                    break;
                case ItemScriptTypeConst.CAT_MACHINE:
                    item = trans.gameObject.AddComponent<CatMachineItem>();
                    break;
                case ItemScriptTypeConst.TISSUE_BOX:
                    item = trans.gameObject.AddComponent<TissueBoxItem>();
                    break;
                case ItemScriptTypeConst.SUITCASE:
                    item = trans.gameObject.AddComponent<SuitcaseItem>();
                    break;
                case ItemScriptTypeConst.SLOT_MACHINE:
                    item = trans.gameObject.AddComponent<SlotMachineItem>();
                    break;
                case ItemScriptTypeConst.SHOWER_NOZZLE:
                    item = trans.gameObject.AddComponent<ShowerNozzleItem>();
                    break;
                case ItemScriptTypeConst.VENDING_MACHINE:
                    item = trans.gameObject.AddComponent<VendingMachineItem>();
                    break;
                case ItemScriptTypeConst.VENDING_MACHINE_BOX:
                    item = trans.gameObject.AddComponent<VendingMachineBoxItem>();
                    break;
                case ItemScriptTypeConst.FACE_LIFT_MACHINE:
                    item = trans.gameObject.AddComponent<FaceLiftMachineItem>();
                    break;
                case ItemScriptTypeConst.FACE_LIFT_MACHINE_BED:
                    item = trans.gameObject.AddComponent<FaceLiftMachineBedItem>();
                    break;
                case ItemScriptTypeConst.FACE_LIFT_LIGHT:
                    item = trans.gameObject.AddComponent<FaceLiftLightItem>();
                    break;
                case ItemScriptTypeConst.VIBRATOR:
                    item = trans.gameObject.AddComponent<VibratorItem>();
                    break;
                case ItemScriptTypeConst.SCANNER:
                    item = trans.gameObject.AddComponent<ScannerItem>();
                    break;
                case ItemScriptTypeConst.SCANNER_DISPLAYER:
                    item = trans.gameObject.AddComponent<ScannerDisplayerItem>();
                    break;
                case ItemScriptTypeConst.ELEVATOR:
                    item = trans.gameObject.AddComponent<ElevatorItem>();
                    break;
                case ItemScriptTypeConst.CURTAIN_B:
                    item = trans.gameObject.AddComponent<CurtainBItem>();
                    break;
                case ItemScriptTypeConst.CLOCK:
                    item = trans.gameObject.AddComponent<ClockItem>();
                    break;
                case ItemScriptTypeConst.LAMP:
                    item = trans.gameObject.AddComponent<LampItem>();
                    break;
                case ItemScriptTypeConst.CLICK_CHANGER:
                    item = trans.gameObject.AddComponent<ClickChangerItem>();
                    break;
                case ItemScriptTypeConst.EFFECT:
                    item = trans.gameObject.AddComponent<EffectItem>();
                    break;
                case ItemScriptTypeConst.CLICK_SHOW:
                    item = trans.gameObject.AddComponent<ClickShowItem>();
                    break;
                case ItemScriptTypeConst.TOOTH_BRUSH:
                    item = trans.gameObject.AddComponent<ToothBrushItem>();
                    break;
                case ItemScriptTypeConst.CAT_MACHINE_BOX:
                    item = trans.gameObject.AddComponent<CatMachineBoxItem>();
                    break;
                case ItemScriptTypeConst.GAS_STOVE:
                    item = trans.gameObject.AddComponent<GasStoveItem>();
                    break;
                case ItemScriptTypeConst.WIND_BELL:
                    item = trans.gameObject.AddComponent<WindBellItem>();
                    break;
                case ItemScriptTypeConst.TV:
                    item = trans.gameObject.AddComponent<TVItem>();
                    break;
                case ItemScriptTypeConst.CLICK_ANIM_CHANGER:
                    item = trans.gameObject.AddComponent<ClickAnimChangerItem>();
                    break;
                case ItemScriptTypeConst.SPEAKER:
                    item = trans.gameObject.AddComponent<SpeakerItem>();
                    break;
                case ItemScriptTypeConst.TVB:
                    item = trans.gameObject.AddComponent<TVBItem>();
                    break;
                case ItemScriptTypeConst.HAIR_DRYER:
                    item = trans.gameObject.AddComponent<HairDryerItem>();
                    break;
                case ItemScriptTypeConst.OIL_BOTTLE:
                    item = trans.gameObject.AddComponent<OilBottleItem>();
                    break;
                case ItemScriptTypeConst.CAR_TOOL:
                    item = trans.gameObject.AddComponent<CarToolItem>();
                    break;
                case ItemScriptTypeConst.BURN:
                    item = trans.gameObject.AddComponent<BurnItem>();
                    break;
                case ItemScriptTypeConst.DISH_WASHER:
                    item = trans.gameObject.AddComponent<DishWasherItem>();
                    break;
                case ItemScriptTypeConst.BEVERAGE:
                    item = trans.gameObject.AddComponent<BeverageItem>();
                    break;
                case ItemScriptTypeConst.LIPSTICK:
                    item = trans.gameObject.AddComponent<LipstickItem>();
                    break;
                default:
                    item = trans.gameObject.AddComponent<BaseItem>();
                    break;
            }

            // Init must run before SetItemParent, which reads archiveData.layer and
            // item.depthSystem.
            item.Init(archiveData);
            //设置层级父类
            SetItemParent(item);
            //设置其他属性
            item.SetLocalScale(new Vector3(itemData.scale, itemData.scale, 1));
            item.SetPosition(archiveData.x, archiveData.y);
            // The old item with this index is destroyed without touching its relations. For
            // ChangeItem this is the intended swap. Otherwise a match means the index was already
            // in use, and it is logged.
            if (RemoveItemByIndex(archiveData.index, false))
            {
                if (!isChange)
                {
                    Debug.LogError("收纳盒出现了重复的物件" + item.archiveData.index + " " + item.archiveData.itemData.id);
                }
            }

            // Added after the removal, so the list never holds two live items with the same index
            // through this path.
            AddItem(item);

            return item;
        }

        //依附到层级
        public void AttachItemToLayer(BaseItem item, int layer)
        {
            if (layer == GameConst.LAYER_STORAGE_BOX)
            {
                item.SetLayer(layer, 0);
                //设置游戏对象的层级父类
                SetItemParent(item);
                storageBox.AddItem(item);
            }
            else
            {
                item.SetLayer(layer, mapData.id);
                SetItemParent(item);
            }
        }

        //设置游戏物体的层次父类
        public void SetItemParent(BaseItem item)
        {
            if (item.archiveData.layer == GameConst.LAYER_DIST)
            {
                item.transform.SetParent(map.distLayerItem);
                if (item.itemData.scriptType == ItemScriptTypeConst.SUN)
                {
                    depthManager.AddToDistLayer(item.depthSystem, DepthType.Front);
                }
                else
                {
                    depthManager.AddToDistLayer(item.depthSystem, DepthType.Ahead);
                }
            }
            else if (item.archiveData.layer == GameConst.LAYER_STORAGE_BOX)
            {
                item.transform.SetParent(storageBox.itemTrans);
                depthManager.AddToStorageBoxLayer(item.depthSystem, DepthType.Front);
            }
            else
            {
                item.transform.SetParent(map.sceneLayerItem);
                depthManager.AddToSceneLayer(item.depthSystem, DepthType.Behind);
            }
        }

        //生成物件索引
        public int GenerateItemIndex()
        {
            if (model.maxItemIndex >= mapData.endIndex)
            {
                // The free search looks only at items in the live items list.
                List<int> indexs = new List<int>();
                for (int i = 0; i < items.Count; i++)
                {
                    indexs.Add(items[i].archiveData.index);
                }

                //查找存在的物件索引
                for (int i = mapData.startIndex; i < model.maxItemIndex; i++)
                {
                    if (!indexs.Contains(i))
                    {
                        return i;
                    }
                }
                return mapData.startIndex;
            }

            if (model.maxItemIndex < mapData.startIndex)
            {
                model.maxItemIndex = mapData.startIndex;
            }
            else
            {
                model.maxItemIndex = model.maxItemIndex + 1;
            }

            return model.maxItemIndex;
        }

        /// <summary>
        /// Skips all input before the game starts. On PC it maps the left mouse button to touch
        /// phases with finger id 0, and on devices it dispatches each real touch by phase. Audio
        /// players are updated with the camera x every frame, even when touch is off.
        /// </summary>
        public void Update()
        {
            if (!isGameStart) { return; }
            if (canTouch)
            {
                if (ClientConfig.PLATFORM == PlatformType.PC)
                {
                    // Down is checked first because GetMouseButton is also true on the press
                    // frame. The order keeps a press from being handled as a move.
                    if (Input.GetMouseButtonDown(0))
                    {
                        SimulateTouch(0, Input.mousePosition);
                    }
                    else if (Input.GetMouseButton(0))
                    {
                        SimulateTouch(1, Input.mousePosition);
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        SimulateTouch(2, Input.mousePosition);
                    }
                }
                else
                {
                    //有输入才触碰，而且现在限制点击数目最高12
                    if (Input.touchCount > 0 && Input.touchCount < 12)
                    {
                        for (int i = 0, len = Input.touchCount; i < len; i++)
                        {
                            touch = Input.GetTouch(i);
                            if (touch.phase == TouchPhase.Began)
                            {
                                TouchDown(touch);
                            }
                            else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                            {
                                TouchMove(touch);
                            }
                            else if (touch.phase == TouchPhase.Ended)
                            {
                                TouchUp(touch);
                            }
                        }
                    }
                }
            }
            audioManager.UpdateAudioPlayers(cameraManager.GetPosition().x);
        }

        /// <summary>
        /// Order matters: the box's own update runs first, then its vertical scroll ease and the
        /// slide that pins it to the camera x. The camera ease comes last, so the box uses the
        /// camera position from before this frame's camera move.
        /// </summary>
        public void LateUpdate()
        {
            if (!isGameStart) { return; }
            if (storageBox != null)
            {
                storageBox.LateUpdate();
            }

            //更新收纳盒缓动
            LateUpdateStorageBoxMove();
            //跟随摄像机刷新
            LateUpdateStorageBoxCameraMove();
            //摄像机刷新
            LateUpdateCameraMove();
        }

        //收纳盒缓动
        private void LateUpdateStorageBoxMove()
        {
            if (sbMoveType != StorageBoxMoveType.Static)
            {
                //跟随滑动
                if (sbMoveType == StorageBoxMoveType.Follow)
                {
                    if (storageBox.GetBoxY() > targetSBY)
                    {
                        sbMoveV = -Mathf.Abs(storageBox.GetBoxY() - targetSBY) / 0.03f;
                    }
                    else if (storageBox.GetBoxY() < targetSBY)
                    {
                        sbMoveV = Mathf.Abs(storageBox.GetBoxY() - targetSBY) / 0.03f;
                    }
                    else
                    {
                        sbMoveV = 0;
                    }

                    // Speed is recomputed every frame from the remaining gap, so the motion slows
                    // as the box nears a moving target.
                    storageBox.SetBoxY(storageBox.GetBoxY() + sbMoveV * Time.deltaTime);

                    //当大位置到达收纳盒位置时，收纳盒归回原位
                    if (sbMoveV > 0)
                    {
                        if (storageBox.GetBoxY() > targetSBY)
                        {
                            storageBox.SetBoxY(targetSBY);
                            sbMoveType = StorageBoxMoveType.Static;
                        }
                    }
                    else if (sbMoveV < 0)
                    {
                        if (storageBox.GetBoxY() < targetSBY)
                        {
                            storageBox.SetBoxY(targetSBY);
                            sbMoveType = StorageBoxMoveType.Static;
                        }
                    }

                    //当有1个速度没有的时候，设置为静止
                    if (sbMoveV == 0 || storageBox.GetBoxY() == targetSBY)
                    {
                        sbMoveType = StorageBoxMoveType.Static;
                    }
                }
                else if (sbMoveType == StorageBoxMoveType.Elastic)
                {
                    //缓动过程中的滑动
                    if (Mathf.Abs(storageBox.GetBoxY() - targetSBY) > 0.005f)
                    {
                        storageBox.SetBoxY(Mathf.Lerp(storageBox.GetBoxY(), targetSBY, Time.deltaTime * 5f));
                    }
                    else
                    {
                        storageBox.SetBoxY(targetSBY);
                        sbMoveType = StorageBoxMoveType.Static;
                    }
                }
            }
        }

        //跟随摄像机刷新
        private void LateUpdateStorageBoxCameraMove()
        {
            if (sbCameraMoveType != StorageBoxCameraMoveType.Static)
            {
                //收纳盒的地板左移
                if (sbCameraMoveType == StorageBoxCameraMoveType.MoveLeft)
                {
                    storageBox.difValX += sbMoveSpeed * Time.deltaTime;

                    if (storageBox.difValX >= sbOpenX)
                    {
                        storageBox.difValX = sbOpenX;
                        sbCameraMoveType = StorageBoxCameraMoveType.Static;
                        storageBox.SetFloorColliderEnabled(true);
                    }
                }//收纳盒的地板右移
                else if (sbCameraMoveType == StorageBoxCameraMoveType.MoveRight)
                {
                    storageBox.difValX -= sbMoveSpeed * Time.deltaTime;

                    if (storageBox.difValX <= sbCloseX)
                    {
                        storageBox.difValX = sbCloseX;
                        sbCameraMoveType = StorageBoxCameraMoveType.Static;
                        //移动完毕后，设置地板依旧不可见
                        storageBox.SetFloorVisible(false);
                    }
                }
                storageBox.SetPositionX(cameraManager.cameraTrans.position.x);
            }
        }

        //摄像机缓动
        private void LateUpdateCameraMove()
        {
            //摄像机
            if (cameraMoveType != CameraMoveType.Static)
            {
                //跟随滑动
                if (cameraMoveType == CameraMoveType.Follow)
                {
                    if (cameraManager.GetPosition().x > targetCameraX)
                    {
                        cameraMoveV = -Mathf.Abs(cameraManager.GetPosition().x - targetCameraX) / 0.03f;
                    }
                    else if (cameraManager.GetPosition().x < targetCameraX)
                    {
                        cameraMoveV = Mathf.Abs(cameraManager.GetPosition().x - targetCameraX) / 0.03f;
                    }
                    else
                    {
                        cameraMoveV = 0;
                    }

                    cameraManager.SetPositionX(cameraManager.GetPosition().x + cameraMoveV * Time.deltaTime);

                    //当大位置到达摄像机位置时，摄像机归回原位
                    if (cameraMoveV > 0)
                    {
                        if (cameraManager.GetPosition().x > targetCameraX)
                        {
                            cameraManager.SetPositionX(targetCameraX);
                            cameraMoveType = CameraMoveType.Static;
                        }
                    }
                    else if (cameraMoveV < 0)
                    {
                        if (cameraManager.GetPosition().x < targetCameraX)
                        {
                            cameraManager.SetPositionX(targetCameraX);
                            cameraMoveType = CameraMoveType.Static;
                        }
                    }
                    else if (cameraMoveV == 0 || cameraManager.GetPosition().x == targetCameraX)
                    {
                        cameraMoveType = CameraMoveType.Static;
                    }
                }//惯性滑动
                else if (cameraMoveType == CameraMoveType.Interia)
                {
                    //缓慢减速为0
                    cameraMoveV -= cameraMoveV * Time.deltaTime * 2;
                    if (Mathf.Abs(cameraMoveV) < 14)
                    {
                        //少于一定的值， 设置为静止
                        if (Mathf.Abs(cameraMoveV) < 2)
                        {
                            cameraMoveV = 0;
                            cameraMoveType = CameraMoveType.Static;
                            return;
                        }

                        // The linear step makes the slow tail end in a few frames instead of
                        // fading forever.
                        cameraMoveV -= (cameraMoveV > 0) ? 1 : -1;
                    }

                    cameraManager.SetPositionX(cameraManager.GetPosition().x + cameraMoveV * Time.deltaTime);
                }//匀速滑动（通过设置一个很小的速度，让摄像机匀速移动）
                else if (cameraMoveType == CameraMoveType.Uniform)
                {
                    cameraManager.SetPositionX(cameraManager.GetPosition().x + cameraMoveV * Time.deltaTime);
                }
            }
        }

        //模拟触碰
        public void SimulateTouch(int type, Vector2 position)
        {
            if (type == 0)
            {
                TouchDown(NewTouch(TouchPhase.Began, position));
            }
            else if (type == 1)
            {
                TouchMove(NewTouch(TouchPhase.Moved, position));
            }
            else if (type == 2)
            {
                TouchUp(NewTouch(TouchPhase.Ended, position));
            }
        }

        //模拟触碰
        private Touch NewTouch(TouchPhase phase, Vector3 pos)
        {
            return new Touch()
            {
                fingerId = 0,
                phase = phase,
                position = pos
            };
        }

        //触碰按下
        private void TouchDown(Touch touch)
        {
            //大于最大支持的触点数目
            if (touch.fingerId > 11)
            {
                return;
            }

            // Fingers that lifted without a TouchUp, such as canceled touches, would otherwise
            // keep ownership forever. With the mouse, Input.touches is empty, so any held
            // ownership is cleared on each press.
            if (clrCameraTouchId >= 0 || clrStorageBoxTouchId >= 0)
            {
                //开始遍历此帧的触点列表
                isClrCameraTouchExist = false;
                isClrStorageBoxTouchExist = false;
                //当前帧有其他触摸存在
                //有了的话改变本来层面上的当间

                for (int i = 0, len = Input.touches.Length; i < len; i++)
                {
                    if (Input.touches[i].fingerId != touch.fingerId)
                    {
                        if(Input.touches[i].fingerId == clrCameraTouchId)
                        {
                            isClrCameraTouchExist = true;
                        }

                        if (Input.touches[i].fingerId == clrStorageBoxTouchId)
                        {
                            isClrStorageBoxTouchExist = true;
                        }
                    }
                }
                //如果没找到之前的触点，设null
                //如果有两个点都能控制的，默认是第一个点
                if (!isClrCameraTouchExist)
                {
                    clrCameraTouchId = -1;
                }
                if (!isClrStorageBoxTouchExist)
                {
                    clrStorageBoxTouchId = -1;
                }
            }

            TouchEventData touchEvtData = touchEvtDatas[touch.fingerId];
            touchEvtData.Init(uiManager.IsPointerOverUI(touch.position));
            // Positions are stored in two spaces. curPos is world space for raycasts, and
            // lastTouchPos is screen pixels for drag deltas.
            touchEvtData.curPos = cameraManager.camera.ScreenToWorldPoint(touch.position);
            touchEvtData.lastTouchPos = touch.position;

            if (canPlay)
            {
                if (touchEvtData.isClickUI) { return; }

                if (!TouchDownStorageBoxCheck(touch, touchEvtData))
                {
                    TouchDownItemCheck(touch, touchEvtData);
                }
            }
            else
            {
                CheckTouchClrCamera(touchEvtData);
            }
        }

        //按下时收纳盒的区域检测
        private bool TouchDownStorageBoxCheck(Touch touch, TouchEventData touchEvtData)
        {
            // A raycast with a zero direction only finds colliders that contain the point, limited
            // to one physics layer by the bitmask.
            hit = Physics2D.Raycast(touchEvtData.curPos, Vector2.zero, 15f, 1 << LayerConst.STORAGE_BOX_BTN);
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.name.Equals("Close"))
                {
                    touchEvtData.isClickSBBtn = true;

                    //收纳盒按键
                    sbCameraMoveType = StorageBoxCameraMoveType.MoveRight;

                    //禁止点击收纳盒和地板
                    storageBox.SetFloorColliderEnabled(false);
                    //切换图片为关闭状态
                    storageBox.IsOpen(false);
                    isSBOpen = false;

                    //收纳盒开关的声音
                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");
                    return true;
                }
                else if (hit.collider.gameObject.name.Equals("Open"))
                {
                    touchEvtData.isClickSBBtn = true;

                    //收纳盒按键
                    sbCameraMoveType = StorageBoxCameraMoveType.MoveLeft;

                    //设置收纳盒地板可见
                    storageBox.SetFloorVisible(true);

                    //切换图片为打开状态
                    storageBox.IsOpen(true);
                    isSBOpen = true;

                    //收纳盒开关的声音
                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");
                    return true;
                }
                else if (hit.collider.gameObject.name.Equals("BtnLock"))
                {
                    touchEvtData.isClickSBBtn = true;
                    //锁bgm
                    Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");
                    clr.OCPurchaseView(true, true);
                    return true;
                }
            }

            hit = Physics2D.Raycast(touchEvtData.curPos, Vector2.zero, 15f, 1 << LayerConst.STORAGE_BOX);
            if (hit.collider != null)
            {
                touchEvtData.inSBArea = true;
            }

            return false;
        }

        //触碰按下时物件的检测
        private void TouchDownItemCheck(Touch touch, TouchEventData touchEvtData)
        {
            hits = Physics2D.RaycastAll(touchEvtData.curPos, Vector2.zero, 15f, 1 << LayerConst.ITEM);
            BaseItem selectItem = null;
            for (int i = 0; i < hits.Length; i++)
            {
                hit = hits[i];
                if (hit.collider != null)
                {
                    selectItem = hit.collider.transform.parent.GetComponent<BaseItem>();
                    //检测到底是可以拖动物件以及切换物件
                    if (selectItem.itemData.canDrag || selectItem.itemData.scriptType == ItemScriptTypeConst.CONTAINER || selectItem.itemData.scriptType == ItemScriptTypeConst.SLIDING_DOOR || selectItem.itemData.scriptType == ItemScriptTypeConst.PUSH_PULL_CABINET || selectItem.itemData.scriptType == ItemScriptTypeConst.CAR_BRUSH || selectItem.itemData.scriptType == ItemScriptTypeConst.GASHAPON_MACHINE || selectItem.itemData.scriptType == ItemScriptTypeConst.POPPER || selectItem.itemData.scriptType == ItemScriptTypeConst.REFRIGERATOR || selectItem.itemData.scriptType == ItemScriptTypeConst.SCANNER || selectItem.itemData.scriptType == ItemScriptTypeConst.STATUE || selectItem.itemData.scriptType == ItemScriptTypeConst.CLICK_CHANGER || selectItem.itemData.scriptType == ItemScriptTypeConst.FAUCET || selectItem.itemData.scriptType == ItemScriptTypeConst.LAMP || selectItem.itemData.scriptType == ItemScriptTypeConst.CAT_MACHINE || selectItem.itemData.scriptType == ItemScriptTypeConst.OVEN)
                    {
                        //在收纳盒
                        if (selectItem.archiveData.layer == GameConst.LAYER_STORAGE_BOX && selectItem.itemData.scriptType != ItemScriptTypeConst.CHARACTER)
                        {
                            selectItem = null;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        selectItem = null;
                    }
                }

                //禁止摄像机拖动的最后物件 
                if (i == hits.Length - 1)
                {
                    hit = hits[0];
                    if (hit.collider != null)
                    {
                        selectItem = hit.collider.transform.parent.GetComponent<BaseItem>();
                    }
                }
            }

            if (selectItem != null)
            {
                //在背包的类型为0的物件，不能选中
                if (selectItem.archiveData.layer == GameConst.LAYER_STORAGE_BOX && selectItem.itemData.scriptType != ItemScriptTypeConst.CHARACTER
                    || (touchEvtData.inSBArea && selectItem.archiveData.layer != GameConst.LAYER_STORAGE_BOX))
                {
                    selectItem = null;
                }

                //还的物件数据后，不为空
                if (selectItem != null)
                {
                    //解锁未安装时，不能操作
                    if (isLock && selectItem.archiveData.layer == 9)
                    {
                        selectItem = null;
                    }
                    else
                    {
                        selectItem.TouchDown(touchEvtData);
                        touchEvtData.selectItem = selectItem;
                    }
                }
            }

            // A touch in the box area claims the box scroll if no other finger holds it, and
            // starts its target at the current box y. Touches outside the area try to drag the
            // camera instead.
            if (touchEvtData.inSBArea)
            {
                //收纳盒为空时，可以拖动收纳盒
                if (clrStorageBoxTouchId < 0)
                {
                    clrStorageBoxTouchId = touch.fingerId;
                    targetSBY = storageBox.GetBoxY();
                }
            }
            else
            {
                CheckTouchClrCamera(touchEvtData);
            }
        }

        //检测是否能拖动摄像机
        private void CheckTouchClrCamera(TouchEventData touchEvtData)
        {
            if (CheckTouchCanClrCamera(touchEvtData))
            {
                if (clrCameraTouchId < 0)
                {
                    touchEvtData.canClrCameraMove = true;
                    clrCameraTouchId = touch.fingerId;
                    targetCameraX = cameraManager.GetPosition().x;
                    cameraMoveType = CameraMoveType.Follow;
                }
            }
            else
            {
                touchEvtData.canClrCameraMove = false;
            }
        }

        //移动触点
        private void TouchMove(Touch touch)
        {
            //大于最大支持的触点数目
            if (touch.fingerId > 11)
            {
                return;
            }

            TouchEventData touchEvtData = touchEvtDatas[touch.fingerId];
            touchEvtData.curPos = (Vector2)cameraManager.camera.ScreenToWorldPoint(touch.position);

            if (canPlay)
            {
                //点击UI，离开
                if (touchEvtData.isClickUI) { return; }


                //处理收纳盒滑动
                TouchMoveStorageBoxCheck(touch, touchEvtData);
                TouchMoveItemCheck(touch, touchEvtData);
            }
            else
            {
                TouchMoveItemCheck(touch, touchEvtData);
            }
        }

        //滑动时滑动收纳盒的检测
        private void TouchMoveStorageBoxCheck(Touch touch, TouchEventData touchEventData)
        {
            //拖动收纳盒
            if (clrStorageBoxTouchId == touch.fingerId)
            {
                // The screen y delta in pixels is turned into world units with pixelWSize, and the
                // result goes through storageBox.CalBoxMoveY. lastTouchPos is advanced so each
                // move adds only the new delta.
                targetSBY = storageBox.CalBoxMoveY(targetSBY + (touch.position.y - touchEventData.lastTouchPos.y) * cameraManager.pixelWSize);
                sbMoveType = StorageBoxMoveType.Follow;
                touchEventData.lastTouchPos = touch.position;
            }
        }

        //滑动时拖动物体的检测
        private void TouchMoveItemCheck(Touch touch, TouchEventData touchEvtData)
        {
            if (touchEvtData.selectItem != null)
            {
                //如果从收纳盒区域滑出
                if (touchEvtData.inSBArea)
                {
                    //如果从收纳盒的层，但是收纳盒已经被程序删除
                    hit = Physics2D.Raycast(touchEvtData.curPos, Vector2.zero, 15f, 1 << LayerConst.STORAGE_BOX);
                    if (hit.collider == null || hit.collider.transform.name.Equals("Floor"))
                    {
                        touchEvtData.inSBArea = false;
                        // The order matters: the item is re-layered and re-parented into the scene
                        // first, then the box drops it, then box ownership is released.
                        AttachItemToLayer(touchEvtData.selectItem, GameConst.LAYER_SCENE);
                        storageBox.RemoveItem(touchEvtData.selectItem, true);
                        ReleaseClrStorageBoxTouch(touch.fingerId);
                    }
                }
                else
                {
                    touchEvtData.selectItem.TouchMove(touchEvtData);
                    //不可拖动物体不会拖动摄像机(摄像机已经在拖动中的物件不会再触发偏移)
                    if (touchEvtData.selectItem.itemData.canDrag)
                    {
                        //聚焦收纳盒时，或者没有被触碰时，进行滑动检测
                        if (clrCameraTouchId < 0 || clrCameraTouchId == touch.fingerId)
                        {
                            //没在收纳盒内，并且已经打开摄像机拖动
                            //前置条件可以拖动，收纳盒不能关闭
                            //根据横坐标移动屏幕到最大或最小值
                            if (touch.position.x <= cameraMoveMinArea)
                            {
                                // Edge speed grows with depth into the zone. Example on a 1000 px
                                // screen: x=100 gives (100−200)/25 = −4. On the right, x=900 gives
                                // (200−100)/25 = +4, which equals (x−800)/25, so both edges match.
                                cameraMoveV = (touch.position.x - cameraMoveMinArea) / 25f;
                                UniformMoveCamera(touch.fingerId);
                            }
                            else if (!isSBOpen && touch.position.x >= cameraMoveMaxArea)
                            {
                                cameraMoveV = (cameraMoveMinArea - (Screen.width - touch.position.x)) / 25f;
                                UniformMoveCamera(touch.fingerId);
                            }
                            else
                            {
                                //如果是在拖动中的情况下，放手，就能静止了
                                if (clrCameraTouchId == touch.fingerId)
                                {
                                    // Leaving both edge zones stops the pan, but only if this
                                    // finger started it.
                                    clrCameraTouchId = -1;
                                    cameraMoveType = CameraMoveType.Static;
                                }
                            }
                        }
                    }
                }
            }

            if (touchEvtData.canClrCameraMove)
            {
                // Dragging right moves the camera left. Example: +50 px with pixelWSize 0.01
                // lowers the target by 0.5 before CalculateX. This and the last-position update
                // happen on every move, including Stationary frames with no change.
                targetCameraX = cameraManager.CalculateX(targetCameraX - (touch.position.x - touchEvtData.lastTouchPos.x) * cameraManager.pixelWSize);
                cameraMoveType = CameraMoveType.Follow;
                touchEvtData.lastTouchPos = touch.position;
            }
        }

        //摄像机匀速移动
        private void UniformMoveCamera(int fingerId)
        {
            clrCameraTouchId = fingerId;
            cameraMoveType = CameraMoveType.Uniform;
        }

        //是否能触碰摄像机
        private bool CheckTouchCanClrCamera(TouchEventData touchEventData)
        {
            if (!touchEventData.inSBArea && !touchEventData.isClickSBBtn)
            {
                if (touchEventData.selectItem == null)
                {
                    return true;
                }
                else
                {
                    int scriptType = touchEventData.selectItem.itemData.scriptType;
                    if (!touchEventData.selectItem.itemData.canDrag && scriptType != ItemScriptTypeConst.PAINT_BOARD && scriptType != ItemScriptTypeConst.SLIDING_DOOR && scriptType != ItemScriptTypeConst.WATER_PIPE && scriptType != ItemScriptTypeConst.HAIR_DRESSING_MACHINE && scriptType != ItemScriptTypeConst.CLOTHING_MACHINE
                        && scriptType != ItemScriptTypeConst.FACE_LIFT_MACHINE && scriptType != ItemScriptTypeConst.SCANNER && scriptType != ItemScriptTypeConst.CURTAIN_B)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //放手触点
        private void TouchUp(Touch touch)
        {
            //大于最大支持的触点数目
            if (touch.fingerId > 11)
            {
                return;
            }

            TouchEventData touchEvtData = touchEvtDatas[touch.fingerId];
            touchEvtData.curPos = (Vector2)cameraManager.camera.ScreenToWorldPoint(touch.position);

            if (canPlay)
            {
                if (touchEvtData.isClickUI) { return; }
                TouchUpStorageBoxCheck(touch, touchEvtData);
                TouchUpItemCheck(touch, touchEvtData);
            }
            else
            {
                TouchUpItemCheck(touch, touchEvtData);
            }
        }

        //放手时收纳盒的检测
        private void TouchUpStorageBoxCheck(Touch touch, TouchEventData touchEventData)
        {
            ReleaseClrStorageBoxTouch(touch.fingerId);
        }

        //释放拖动收纳盒的触点
        private void ReleaseClrStorageBoxTouch(int fingerId)
        {
            if (clrStorageBoxTouchId == fingerId)
            {
                clrStorageBoxTouchId = -1;
                //缓动，让像素点更准确
                targetSBY = storageBox.CalBoxStaticY(targetSBY);
                //收纳盒缓动
                sbMoveType = StorageBoxMoveType.Elastic;
            }
        }

        //放手时物体的检测
        private void TouchUpItemCheck(Touch touch, TouchEventData touchEvtData)
        {
            //释放摄像机的拖动触点
            if (clrCameraTouchId == touchEvtData.fingerId)
            {
                // Released before the speed check, so another finger can take the camera while the
                // glide plays.
                clrCameraTouchId = -1;

                //如果可拖动摄像机时
                if (touchEvtData.canClrCameraMove)
                {
                    //进入惯性滑动
                    if (Mathf.Abs(cameraMoveV) > 15)
                    {
                        cameraMoveType = CameraMoveType.Interia;
                    }
                    else
                    {
                        targetCameraX = cameraManager.CalculateX(targetCameraX - (touch.position.x - touchEvtData.lastTouchPos.x) * cameraManager.pixelWSize);
                        cameraMoveType = CameraMoveType.Follow;
                    }
                }
                else
                {
                    cameraMoveType = CameraMoveType.Static;
                }
            }

            if (touchEvtData.selectItem != null)
            {
                //松手时，有些物件执行触发，不能执行拖动
                if (!touchEvtData.selectItem.itemData.canDrag)
                {
                    //当物体为形变物体时（松手时再次判定一次是否能点击）
                    hit = Physics2D.Raycast(touchEvtData.curPos, Vector2.zero, 15f, 1 << LayerConst.ITEM);
                    if (hit.collider != null)
                    {
                        BaseItem item = hit.collider.transform.parent.GetComponent<BaseItem>();
                        //选中相同的物件时，执行触发
                        if (item == touchEvtData.selectItem)
                        {
                            item.TriggerTouchUpEvent();
                        }
                    }
                }
                // TouchUp runs for every picked item, after any tap trigger. The record's
                // selection is cleared last, so a reused record starts empty.
                touchEvtData.selectItem.TouchUp(touchEvtData);
                if (touchEvtData.inSBArea && touchEvtData.selectItem.archiveData.layer != GameConst.LAYER_STORAGE_BOX)
                {
                    storageBox.RemoveItem(touchEvtData.selectItem, true);
                }
                touchEvtData.selectItem = null;
            }
        }


        //改变画笔颜色
        public void ChangeBrush(int id)
        {
            List<BaseItem> brushes = GetItemsByScriptType(ItemScriptTypeConst.BRUSH);
            Color32 paintColor = new Color32();
            for (int i = 0; i < brushes.Count; i++)
            {
                BrushItem brush = brushes[i] as BrushItem;
                if (brush.archiveData.itemData.id == id)
                {
                    brush.SetState(BrushItem.State.Up);
                    paintColor = brush.paintColor;
                }
                else
                {
                    brush.SetState(BrushItem.State.Default);
                }
            }

            BaseItem paintBoard = GetItemByScriptType(ItemScriptTypeConst.PAINT_BOARD);
            if (paintBoard != null)
            {
                (paintBoard as PaintBoardItem).paintColor = paintColor;
            }
        }

        //改变太阳光照比值
        public void ChangeSunLight(float percent)
        {
            //设置太阳光照比值
            sunPercent = percent;
            ResetLight();
            map.SetSkyColor(percent);

            if ((percent >= 1f) && star != null)
            {
                star.SetStarVisible(false);
            }
        }

        //打开灯
        public void OpenLamp(int index, float val)
        {
            if (!openLamps.ContainsKey(index))
            {
                openLamps.Add(index, val);
                ChangeLight(val);
            }
        }
        //关闭灯
        public void CloseLamp(int index)
        {
            if (openLamps.ContainsKey(index))
            {
                ChangeLight(-(openLamps[index]));
                openLamps.Remove(index);
            }
        }

        //改变灯的光照
        public void ChangeLight(float val)
        {
            lampLight += val;
            ResetLight();
        }

        /// <summary>
        /// Example: basic 0.5, sunLight 0.8 at 50% sun, plus lamps 0.2, gives 0.5 + 0.4 + 0.2 =
        /// 1.1. Every light change goes through here so the three parts stay summed.
        /// </summary>
        public void ResetLight()
        {
            light.intensity = mapData.basicLight + mapData.sunLight * sunPercent + lampLight;
        }

        //改变太阳状态
        public void ChangeSunState(bool isSun)
        {
            SetSunMoonEnviroment(isSun);
        }

        //设置太阳月亮环境
        private void SetSunMoonEnviroment(bool isSun)
        {
            //太阳月亮的变化
            if (!isSun && star != null)
            {
                //转换文月亮
                star.InitStars();
                star.SetStarVisible(true);
            }
        }

        /// <summary>
        /// Keeps the box pinned to the camera x and scrolls the map layers by percent whenever the
        /// camera moves. Each step is skipped once its object is gone.
        /// </summary>
        public void OnCameraChange(float percent)
        {
            //刷新收纳盒位置
            if (storageBox != null)
            {
                storageBox.SetPositionX(cameraManager.cameraTrans.position.x);
            }
            //层级缓动
            if (map != null)
            {
                map.UpdateLayerPosition(percent);
            }
        }

        /// <summary>
        /// Stops Update, LateUpdate and saving until the next load completes. Scene objects are
        /// left as they are.
        /// </summary>
        public void StopGame()
        {
            isGameStart = false;
        }

        //保存地图存档
        public void SaveMapArchive()
        {
            if (isGameStart)
            {
                if (items.Count > 0)
                {
                    model.SaveArchiveData(map.mapId, items, cameraManager.GetPosition().x, model.maxItemIndex);
                }
            }
        }

        //根据物件索引获取物件
        public BaseItem GetItem(int index)
        {
            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                if (item.archiveData.index == index)
                {
                    return item;
                }
            }
            return null;
        }

        //根据物件id获取物件
        public BaseItem GetItemById(int itemId)
        {
            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                if (item.itemData.id == itemId)
                {
                    return item;
                }
            }
            return null;
        }

        //根据物件id和层级获取物件
        public BaseItem GetItemByIdAndLayer(int itemId, int layer)
        {
            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                if (item.itemData.id == itemId && item.itemData.layer == layer)
                {
                    return item;
                }
            }
            return null;
        }

        //根据物件类型获取物件
        public List<BaseItem> GetItemByType(int type)
        {
            List<BaseItem> rstItems = new List<BaseItem>();
            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                if (item.itemData.type == type)
                {
                    rstItems.Add(item);
                }
            }
            return rstItems;
        }

        //根据物件类型获取物件功能脚本
        public BaseItem GetItemByScriptType(int type)
        {
            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                if (item.itemData.scriptType == type)
                {
                    return item;
                }
            }
            return null;
        }

        //根据物件类型获取物件功能脚本
        public List<BaseItem> GetItemsByScriptType(int type)
        {
            List<BaseItem> rstItems = new List<BaseItem>();
            for (int i = 0; i < items.Count; i++)
            {
                BaseItem item = items[i];
                if (item.itemData.scriptType == type)
                {
                    rstItems.Add(item);
                }
            }
            return rstItems;
        }

        /// <summary>
        /// Returns 0 when no map is loaded, such as after ClearScene.
        /// </summary>
        public int GetMapId()
        {
            if (map != null)
            {
                return map.mapId;
            }
            return 0;
        }

        /// <summary>
        /// Sends every current touch through TouchUp whatever its phase, so any drag, box scroll or
        /// selection it owned is released.
        /// </summary>
        public void ReleaseAllTouch()
        {
            for (int i = 0, len = Input.touchCount; i < len; i++)
            {
                touch = Input.GetTouch(i);
                TouchUp(touch);
            }
        }

        public void AddItem(BaseItem item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Returns false when no item has that index, because RemoveItem gets null.
        /// </summary>
        public bool RemoveItemByIndex(int index, bool removeRelationship)
        {
            return RemoveItem(GetItem(index), removeRelationship);
        }

        /// <summary>
        /// Destroys an item and drops it from items. With removeRelationship, it first removes all
        /// attached children recursively, walking from the end. It then unlinks the item from the
        /// item that produced it and from the items it produced. When the other side no longer
        /// exists, the link is stored as redundant data in the model so it can be settled later.
        /// </summary>
        public bool RemoveItem(BaseItem item, bool removeRelationship)
        {
            if (item != null)
            {
                if (removeRelationship)
                {
                    for (int i = item.childItems.Count - 1; i >= 0; i--)
                    {
                        RemoveItem(item.childItems[i], removeRelationship);
                    }

                    // createParentIndex above 0 means another item produced this one.
                    if (item.archiveData.createParentIndex > 0)
                    {
                        BaseItem parentItem = GetItem(item.archiveData.createParentIndex);
                        if (parentItem != null)
                        {
                            parentItem.RemoveCreateItem(item);
                        }
                        else
                        {
                            //把冗余数据保存下来
                            model.AddRedundantData(item.archiveData.createParentIndex, RedundantData.DataType.CreateIndex, item.archiveData.index);
                        }
                    }

                    for (int i = 0; i < item.archiveData.createIndexs.Count; i++)
                    {
                        BaseItem childItem = GetItem(item.archiveData.createIndexs[i]);
                        if (childItem != null)
                        {
                            item.RemoveCreateItem(childItem);
                        }
                        else
                        {
                            //把冗余数据保存下来
                            model.AddRedundantData(item.archiveData.createIndexs[i], RedundantData.DataType.CreateParentIndex, item.archiveData.index);
                        }
                    }
                }
                // Removal from the list happens before DestroySelf, so lookups during destruction
                // no longer find this item.
                items.Remove(item);
                item.DestroySelf();
                return true;
            }
            return false;
        }

        //设置能触碰
        public void CanTouch(bool val)
        {
            canTouch = val;
        }

        /// <summary>
        /// Stops all audio and destroys every item object. It clears and drops the map and storage
        /// box, so the next InitMap rebuilds both, then resets all scene state and empties the
        /// prefab pools.
        /// </summary>
        public void ClearScene()
        {
            audioManager.Clear();
            for (int i = 0, len = items.Count; i < len; i++)
            {
                if (items[i] != null)
                {
                    // Objects are destroyed directly here, without RemoveItem, so no relationship
                    // or redundant data is recorded during a full clear.
                    GameObject.Destroy(items[i].gameObject);
                }
            }

            items.Clear();

            if (map != null)
            {
                map.ClearMap();
                map = null;
            }

            if (storageBox != null)
            {
                storageBox.Clear();
                storageBox = null;
            }

            // Runs after the map and box are gone, so its depth and loader cleanup does not race
            // with their teardown.
            InitData();
            Singleton<GamePoolManager>.Instance.ClearPerfabPool();
        }
    }
}
