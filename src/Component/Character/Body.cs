/*
 * Holds a character's body sprite along with its tops, tops back, tops icon and pants layers. The
 * constructor finds those child parts and gives each a small z offset so they stack in a fixed
 * order. The setters copy a sprite from a template transform or load an icon, and they skip any id
 * that is already applied.
 */
using Game.Manager;
using UnityEngine;
using Game.XH;

namespace Game.Component.Character
{
    public class Body : CharacterComponent
    {
        public Transform tops;
        public Transform topsBack;
        public Transform pants;
        public Transform topsIcon;
        /// <summary>
        /// Every id starts at 0, so a first call with id 0 is treated as unchanged and does
        /// nothing.
        /// </summary>
        public int bodyId = 0;
        public int topsId = 0;
        public int topsIconId = 0;
        public int pantsId = 0;
        public Color32 bodyColor;

        public Body(Transform trans)
            : base(trans)
        {
            tops = trans.Find("Tops");
            // Tops get -0.00003 and pants -0.00002 relative to the body. The back is +0.00009 and
            // the icon -0.00001 relative to the tops, which puts the back behind and the icon in
            // front of the tops sprite.
            XHTransform.SetLocalZ(tops, -0.00003f);
            topsBack = tops.Find("Back");
            XHTransform.SetLocalZ(topsBack, 0.00009f);
            topsIcon = tops.Find("Icon");
            XHTransform.SetLocalZ(topsIcon, -0.00001f);
            pants = trans.Find("Pants");
            XHTransform.SetLocalZ(pants, -0.00002f);
        }

        /// <summary>
        /// Only the id is compared, so passing the current id with a different template or colour
        /// changes nothing. Use SetColor alone to recolour the body.
        /// </summary>
        public void SetBody(int id, Transform copy, Color32 color)
        {
            if (bodyId == id)
            {
                return;
            }
            bodyId = id;
            ChangeSprite(copy);
            SetColor(color);
        }

        public void SetColor(Color32 color)
        {
            bodyColor = color;
            spriteRenderer.color = bodyColor;
        }

        /// <summary>
        /// Front and back sprites are copied together from their two templates; a null template
        /// clears that layer.
        /// </summary>
        public void SetTops(int id, Transform copy, Transform backcopy)
        {
            if (topsId == id)
            {
                return;
            }
            topsId = id;
            ChangeSprite(tops, copy);
            ChangeSprite(topsBack, backcopy);
        }

        public void SetTopsIcon(int id)
        {
            if (topsIconId == id)
            {
                return;
            }
            topsIconId = id;
            
            // Any id below 1 clears the icon; other ids load the icon sprite through
            // AssetBundleManager.
            if(topsIconId < 1)
            {
                topsIcon.Find("Sprite").GetComponent<SpriteRenderer>().sprite = null;
            }
            else
            {
                topsIcon.Find("Sprite").GetComponent<SpriteRenderer>().sprite = AssetBundleManager.Instance.GetTopsIcon(topsIconId);
            }
        }

        public void SetPants(int id, Transform copy)
        {
            if (pantsId == id)
            {
                return;
            }
            pantsId = id;
            ChangeSprite(pants, copy);
        }

    }
}
