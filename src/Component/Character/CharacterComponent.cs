using UnityEngine;

namespace Game.Component.Character
{
    /// <summary>
    /// Base for character parts: it holds the part's transform and, if there is one, the
    /// SpriteRenderer on its "Sprite" child. Its ChangeSprite overloads all end in one that copies
    /// a template renderer's sprite and local x and y position onto a target renderer, or clears
    /// the sprite when there is no template.
    /// </summary>
    public class CharacterComponent
    {
        public Transform transform;
        /// <summary>
        /// Null when the part has no "Sprite" child; the single-argument ChangeSprite checks for
        /// that, but the overloads that take a Transform look up "Sprite" again and need it to
        /// exist.
        /// </summary>
        public SpriteRenderer spriteRenderer;

        public CharacterComponent(Transform trans)
        {
            transform = trans;
            Transform sprite = trans.Find("Sprite");
            if (sprite != null)
            {
                spriteRenderer = trans.Find("Sprite").GetComponent<SpriteRenderer>();
            }            
        }

        protected void ChangeSpriteColor(Transform trans, Color32 color)
        {
            ChangeSpriteColor(trans.Find("Sprite").GetComponent<SpriteRenderer>(), color);
        }

        protected void ChangeSpriteColor(SpriteRenderer spriteRenderer, Color32 color)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.color = color;
            }
        }

        /// <summary>
        /// Does nothing on a part without its own renderer, instead of clearing anything.
        /// </summary>
        protected void ChangeSprite(Transform copy)
        {
            if (spriteRenderer != null)
            {
                ChangeSprite(spriteRenderer, copy);
            }
        }

        protected void ChangeSprite(Transform trans, Transform copy)
        {
            ChangeSprite(trans.Find("Sprite").GetComponent<SpriteRenderer>(), copy);
        }

        protected void ChangeSprite(Transform trans, SpriteRenderer copySpriteRenderer)
        {
            ChangeSprite(trans.Find("Sprite").GetComponent<SpriteRenderer>(), copySpriteRenderer);
        }

        /// <summary>
        /// A null template clears the sprite; a template without a SpriteRenderer reaches the last
        /// overload as null and clears it too.
        /// </summary>
        protected void ChangeSprite(SpriteRenderer spriteRenderer, Transform copy)
        {
            if (copy != null)
            {
                SpriteRenderer copySpriteRenderer = copy.GetComponent<SpriteRenderer>();
                ChangeSprite(spriteRenderer, copySpriteRenderer);
            }
            else
            {
                spriteRenderer.sprite = null;
            }
        }

        protected void ChangeSprite(SpriteRenderer spriteRenderer, SpriteRenderer copySpriteRenderer)
        {
            if (copySpriteRenderer != null)
            {
                spriteRenderer.sprite = copySpriteRenderer.sprite;
                // The Vector2 cast drops the template's z, so the target's local z becomes 0 while
                // x and y match the template.
                spriteRenderer.transform.localPosition = (Vector2)copySpriteRenderer.transform.localPosition;
            }
            else
            {
                spriteRenderer.sprite = null;
            }
        }
    }
}
