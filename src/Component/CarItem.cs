/*
 * Gives a placed car a body colour, an optional second paint colour and a tyre on each side, and
 * lets those parts be edited in play. Init finds the paint and tyre parts under the model and
 * flattens their depth offsets. It tags each part with an ItemComponentTrigger on the component
 * layer, then applies the archived colours and tyre ids. Spray items later recolour the car
 * through ChangeColor and GetColor, and ChangeTyre drops the old tyre as a new scene item before
 * showing the new one. TouchMove spins both tyres while the car is dragged, and PackData writes
 * the current tyre ids and RGB colours back into the save.
 */
using UnityEngine;
using Game.Const;
using Game.Core;
using Game.Main.View;
using Game.Main.Model;
using Game.Manager;
using Game.XH;

namespace Game.Component
{
    public class CarItem : BaseItem
    {
        /// <summary>
        /// Required "Color1" part: Init reads its children and adds a trigger to it without a null
        /// check, so every car model must have this child.
        /// </summary>
        private Transform color1;
        /// <summary>
        /// Optional "Color2" part; when it is missing this stays null and color2s is never filled,
        /// which ChangeColor, GetColor and PackData all check for.
        /// </summary>
        private Transform color2;
        private SpriteRenderer[] color1s;
        private SpriteRenderer[] color2s;
        /// <summary>
        /// Sprite id last applied to each side. ChangeTyre looks up the item to drop by this id,
        /// and PackData saves it.
        /// </summary>
        private int leftTyreId;
        private int rightTyreId;
        private Transform leftTyre;
        private Transform rightTyre;
        private BasicScript.Component.SpriteAssets tyreAssets;
        /// <summary>
        /// Tyre spin rate in degrees per second of dragging.
        /// </summary>
        private float SPEED = 360f;
        /// <summary>
        /// Accumulated tyre rotation in degrees; it only decreases, by SPEED times the frame time
        /// on each TouchMove.
        /// </summary>
        private float angle;

        public CarItem() : base()
        {
            
        }

        /// <summary>
        /// Uses frontMask and model, which this class never assigns, so base.Init has to run before
        /// any of the lookups below.
        /// </summary>
        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            color1 = frontMask.Find("Color1");
            color1s = InitColor(color1);
            InitComponentTrigger(color1.gameObject, ItemComponentTrigger.Type.CarColor); 
            SetColor1(data.bodyColor);
  
            color2 = frontMask.Find("Color2");
            if (color2 != null)
            {
                color2s = InitColor(color2);
                InitComponentTrigger(color2.gameObject, ItemComponentTrigger.Type.CarColor);
                SetColor2(data.paintColor);
                // Color3 gets a trigger but no renderer list. ChangeColor and GetColor send any
                // part other than Color1 to Color2, so tapping Color3 edits Color2's renderers.
                Transform color3 = frontMask.Find("Color3");
                if (color3 != null)
                {
                    InitComponentTrigger(color3.gameObject, ItemComponentTrigger.Type.CarColor);                    
                }

                // Moves Color2 by the negative inside gap on local z, so it sits at a different
                // depth from Color1 and their sprites do not share a plane.
                XHTransform.SetLocalZ(color2, -ZAxisConst.ITEM_INSIDE_GAP);
            }
            

            Transform body = frontMask.Find("Body");
            int count = body.childCount;
            // Scales each body child's z by 0.00001, so a child at z 3 ends at 0.00003. This keeps
            // their stacking order while pressing them almost flat against the body.
            for (int i = 0; i < count; i++)
            {
                Transform t = body.GetChild(i);
                XHTransform.SetLocalZ(t, 0.00001f * t.localPosition.z);
            }

            // Holds the sprite list that GetSprite searches by name for the "tyre_<id>" sprites.
            tyreAssets = model.GetComponent<BasicScript.Component.SpriteAssets>();
            leftTyre = body.Find("LeftTyre");
            rightTyre = body.Find("RightTyre");
            InitComponentTrigger(leftTyre.gameObject, ItemComponentTrigger.Type.LeftTyre);
            InitComponentTrigger(rightTyre.gameObject, ItemComponentTrigger.Type.RightTyre);

            // SetLeftTyre on the next line overwrites this with intParam1, so the left id that
            // stays in effect comes from intParam1. The right id comes from intParam2.
            leftTyreId = data.tyreId;
            SetLeftTyre(data.intParam1);
            SetRightTyre(data.intParam2);
        }

        /// <summary>
        /// Builds one SpriteRenderer slot per direct child, in child order, applying the same z
        /// flattening as the body parts. Returns null for a null part, and a child without a
        /// renderer leaves a null slot.
        /// </summary>
        private SpriteRenderer[] InitColor(Transform color)
        {
            if (color == null)
            {
                return null;
            }

            int count = color.childCount;
            SpriteRenderer[] list = new SpriteRenderer[count];
            for (int i = 0; i < count; i++)
            {
                Transform t = color.GetChild(i);
                XHTransform.SetLocalZ(t, 0.00001f * t.localPosition.z);
                list[i] = t.GetComponent<SpriteRenderer>();
            }

            return list;
        }

        /// <summary>
        /// Swaps one side's tyre. The id currently on that side is looked up as a scene item; if
        /// one exists, it is spawned at the tyre's position and dropped onto the car's ground line.
        /// After that the new sprite is applied. The embed sound and sprite change happen even when
        /// no item matches the old id.
        /// </summary>
        public void ChangeTyre(bool isLeft, int id)
        {
            ItemData itemData;
            if (isLeft)
            {
                itemData = SceneModel.Instance.GetItemDataByTyreId(leftTyreId);
            }
            else
            {
                itemData = SceneModel.Instance.GetItemDataByTyreId(rightTyreId);
            }
            if (itemData != null)
            {
                AudioManager.Instance.PlaySound("sound_explode");
                BaseItem item;
                Vector3 pos;
                if (isLeft)
                {
                    // Landing point: the tyre's x at the car's own y plus 0.01, so the dropped
                    // tyre falls straight down beside the car.
                    pos = new Vector3(leftTyre.position.x, transform.position.y + 0.01f, transform.position.z);
                    item = Scene.Instance.CreateItem(itemData.id, leftTyre.position, 0);
                }
                else
                {
                    pos = new Vector3(rightTyre.position.x, transform.position.y + 0.01f, transform.position.z);
                    item = Scene.Instance.CreateItem(itemData.id, rightTyre.position, 0);
                }
                item.DropDown(pos + new Vector3(0, 0.01f, 0), false);
                // Both effects appear 0.5 above the landing point, moved by the negative
                // inside-effect offset on z; the blink effect also passes 3 as an extra argument.
                EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1", pos + new Vector3(0, 0.5f, -ZAxisConst.ITEM_INSIDE_EFC));
                EffectManager.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1", pos + new Vector3(0, 0.5f, -ZAxisConst.ITEM_INSIDE_EFC), 3);
            }
            if (isLeft)
            {
                SetLeftTyre(id);
            }
            else
            {
                SetRightTyre(id);
            }
            AudioManager.Instance.PlaySound("sound_embed");
        }

        protected override void PlayDragSound()
        {
            // Any model name containing the character "1" gets the first engine loop; every other
            // model gets the second.
            if (itemData.model.Contains("1"))
            {
                AudioManager.Instance.PlayAudio("sound_car_1", true, GetAudioPlayer(true));
            }
            else
            {
                AudioManager.Instance.PlayAudio("sound_car_2", true, GetAudioPlayer(true));
            }
        }

        protected override void StopDragSound()
        {
            RemoveAudioPlayer();
        }

        /// <summary>
        /// At 60 frames per second each move lowers angle by about 6 degrees, so tyres turn while
        /// the touch moves and stop when it does.
        /// </summary>
        public override void TouchMove(TouchEventData touchEventData)
        {
            base.TouchMove(touchEventData);

            angle -= Time.deltaTime * SPEED;
            SetTyreRotate(angle);
        }

        private void SetTyreRotate(float angle)
        {
            // For a car facing +x the angle is applied as is; for a mirrored car it is negated, so
            // the tyres still appear to roll forward. These are world Euler angles, so any body
            // rotation is replaced rather than added to.
            if (archiveData.dirX > 0)
            {
                leftTyre.eulerAngles = new Vector3(0, 0, angle);
                rightTyre.eulerAngles = new Vector3(0, 0, angle);
            }
            else
            {
                leftTyre.eulerAngles = new Vector3(0, 0, -angle);
                rightTyre.eulerAngles = new Vector3(0, 0, -angle);
            }
        }

        /// <summary>
        /// Color1 is matched by reference; any other part is treated as Color2 and is ignored if
        /// the car has no Color2.
        /// </summary>
        public void ChangeColor(Transform trans, Color32 color)
        {
            if (trans == color1)
            {
                SetColor1(color);
            }
            else if (color2 != null)
            {
                SetColor2(color);
            }
        }

        public void SetColor1(Color32 color)
        {            
            // Relies on color1s being filled, which Init does before it calls this, because Color1
            // is required.
            for (int i = 0; i < color1s.Length; i++)
            {
                color1s[i].color = color;
            }
        }

        public void SetColor2(Color32 color)
        {
            for (int i = 0; i < color2s.Length; i++)
            {
                color2s[i].color = color;
            }
        }

        /// <summary>
        /// Reads the first renderer as the representative colour. As in ChangeColor, any part
        /// other than color1 reads Color2, which covers Color3; white is the fallback for a
        /// missing list.
        /// </summary>
        public Color32 GetColor(Transform comp)
        {
            if (comp == color1)
            {
                if (color1s != null)
                {
                    return color1s[0].color;
                }
            }
            else
            {
                if (color2s != null)
                {
                    return color2s[0].color;
                }
            }

            return new Color32(255, 255, 255, 255);
        }

        private void SetLeftTyre(int id)
        {
            leftTyreId = id;
            // GetSprite returns null for an unknown id, which leaves this tyre with no sprite.
            leftTyre.GetComponent<SpriteRenderer>().sprite = GetSprite(id);
        }

        private void SetRightTyre(int id)
        {
            rightTyreId = id;
            rightTyre.GetComponent<SpriteRenderer>().sprite = GetSprite(id);
        }

        /// <summary>
        /// Linear search for the first sprite named "tyre_" plus the id, for example id 4 gives
        /// "tyre_4". Returns null when nothing matches.
        /// </summary>
        private UnityEngine.Sprite GetSprite(int id)
        {
            string spriteName = "tyre_" + id;
            for (int i = 0; i < tyreAssets.data.sprites.Count; i++)
            {
                if (tyreAssets.data.sprites[i].name.Equals(spriteName))
                {
                    return tyreAssets.data.sprites[i];
                }
            }
            return null;
        }

        public override void PackData(SimpleJSON.JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.LEFT_TYRE_ID] = leftTyreId;
            obj[AttributeName.RIGHT_TYRE_ID] = rightTyreId;
            // Only the first renderer's red, green and blue bytes are saved for each colour, and
            // alpha is not saved. The Color2 values are written only when the car has that part.
            obj[AttributeName.COLOR_1_R] = (int)((Color32)color1s[0].color).r;
            obj[AttributeName.COLOR_1_G] = (int)((Color32)color1s[0].color).g;
            obj[AttributeName.COLOR_1_B] = (int)((Color32)color1s[0].color).b;
            if (color2s != null)
            {
                obj[AttributeName.COLOR_2_R] = (int)((Color32)color2s[0].color).r;
                obj[AttributeName.COLOR_2_G] = (int)((Color32)color2s[0].color).g;
                obj[AttributeName.COLOR_2_B] = (int)((Color32)color2s[0].color).b;
            }
        }

        /// <summary>
        /// Placing the part on the ITEM_COMPONENT layer is what lets CarSprayItem's box cast, which
        /// is masked to that layer, find it. The trigger records this car as its owner and which
        /// part it is.
        /// </summary>
        private void InitComponentTrigger(GameObject obj, ItemComponentTrigger.Type type)
        {
            obj.layer = LayerConst.ITEM_COMPONENT;
            ItemComponentTrigger carColor = obj.AddComponent<ItemComponentTrigger>();
            carColor.Init(this, type);
        }
    }
}
