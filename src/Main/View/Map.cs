/*
 * Loads and instantiates the prefab for one map and exposes its layers for other code to use. Init
 * starts an asynchronous load named after mapId. When it finishes, OnResourceLoadComplete finds
 * the layer transforms, records border positions, sets each layer's depth and fires LOAD_COMPLETE.
 * SetSkyColor tints the distant layer and ClearMap destroys the instance.
 */
using UnityEngine;
using Game.Core;
using Game.Core.Loader;
using Game.Main.Controller;
using Game.Main.Event;
using Game.Const;

namespace Game.Main.View
{
    public class Map : EventObject
    {
        /// <summary>
        /// Must be set before Init, since it picks the prefab path.
        /// </summary>
        public int mapId;

        public Transform map;

        public Transform sceneLayer;
        public Transform sceneLayerItem;
        public Transform sceneLayerAudio;

        public Transform sceneLyaerFront;

        public float sceneLayerBorder;

        public Transform distLayer;
        public Transform distLayerItem;
        public SpriteRenderer[] distLayerSprites;
        /// <summary>
        /// Both are world x positions read from each layer's Border child.
        /// </summary>
        public float distLayerWidth;
        public float distLayerBorder;

        public Transform groundTrans;

        public Map()
        {
        }

        public override void Init()
        {
            // For mapId 3 this loads "Map3.prefab" from "prefabs/map/map3".
            ResourceLoader loader = new ResourceLoader("prefabs/map/map" + mapId, "Map" + mapId + ".prefab", false);
            loader.Bind(LoadEvent.LOAD_COMPLETE, OnResourceLoadComplete);
            loader.Load();
        }

        void OnResourceLoadComplete(BaseEvent evt)
        {
            ResourceLoader loader = evt.sender as ResourceLoader;
            map = GameObject.Instantiate((GameObject)loader.resource).transform;
            map.name = "Map";
            map.localPosition = new Vector3(0f, 0f, 0f);
            
            // SceneLayer, DistLayer and their Item, Border and Texture children must exist in the
            // prefab, since the results are used without null checks; only Texture/Front is
            // optional.
            sceneLayer = map.Find("SceneLayer");
            sceneLayerItem = sceneLayer.Find("Item");
            // The border x is read before the layer is moved to x 0 below, so it reflects the
            // prefab's own layout.
            sceneLayerBorder = sceneLayer.Find("Border").position.x;
            sceneLayerAudio = sceneLayer.Find("Audio");
            
            // Moving the layers to fixed z values keeps scene and distant layers at set depths;
            // the Front texture is pulled back to z 0.
            sceneLayer.position = new Vector3(0f, 0f, ZAxisConst.SCENE_LAYER_Z);
            sceneLayer.Find("Texture").position = new Vector3(0f, 0f, ZAxisConst.SCENE_LAYER_TEXTURE_Z);
           
            sceneLyaerFront = sceneLayer.Find("Texture/Front");
            if(sceneLyaerFront != null)
                sceneLyaerFront.position = new Vector3(0f, 0f, 0f);

            distLayer = map.Find("DistLayer");
            distLayerItem = distLayer.Find("Item");
            distLayerWidth = distLayer.Find("Border").position.x;
            // E.g. a scene border at x 30 and a distant border at x 12 give 18.
            distLayerBorder = sceneLayerBorder - distLayerWidth;
            distLayerSprites = distLayer.Find("Texture").GetComponentsInChildren<SpriteRenderer>();
            distLayer.position = new Vector3(0f, 0f, ZAxisConst.DIST_LAYER_Z);

            groundTrans = map.Find("Ground");

            // The loader is released after instantiation; listeners get LOAD_COMPLETE only once
            // every field above is set.
            loader.Destroy();

            Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
        }

        public void UpdateLayerPosition(float scale)
        {
        }

        public void SetSkyColor(float val)
        {
            // Does nothing until the map has loaded; val 0 gives (130, 115, 150) and val 1 gives
            // (255, 235, 232).
            if(distLayerSprites != null)
            {
                byte r = (byte)(130 + val * 125);
                byte g = (byte)(115 + val * 120);
                byte b = (byte)(150 + val * 82);
                for (int i = 0; i < distLayerSprites.Length; i++)
                {
                    distLayerSprites[i].color = new Color32(r, g, b, 255);
                }
            }
        }

        public void ClearMap()
        {
            if(map != null)
            {
                GameObject.Destroy(map.gameObject);
                map = null;
            }
        }
    }
}
