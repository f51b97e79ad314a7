/*
 * Wraps the head sprite: gives it a small negative local Z offset, swaps its sprite when a
 * different head id arrives, and tints it.
 */
using UnityEngine;
using Game.XH;

namespace Game.Component.Character
{
	public class Head : CharacterComponent
	{
		public int headId = 0;

        public Head(Transform trans) : base(trans)
        {
            trans.SetLocalZ(-1.0f / 100000);
        }

        public void SetHead(int id, Transform copy)
		{
			if (headId == id)
			{
				return;
			}

			headId = id;
			ChangeSprite(copy);
        }

        public void SetColor(Color32 color)
        {
            ChangeSpriteColor(spriteRenderer, color);
        }
    }
}
