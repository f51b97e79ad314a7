/*
 * Wraps one hair layer, front or back, placed by a local Z offset of -4 or 11 hundred-thousandths,
 * and records its starting scale and Z rotation. SetHair swaps the sprite and estimates the top of
 * the hair; colour and visibility are set directly.
 */
using UnityEngine;
using Game.XH;

namespace Game.Component.Character
{
	public class Hair : CharacterComponent
	{
		public enum Dir
		{
			Front,
			Back,
		}

		Dir dir;
		public int hairId = 0;
		public Color32 color;
		public Vector3 originalScale;
		public float originalAngle;
		public float hairHeight;

        public Hair(Transform trans, Dir dir) : base(trans)
        {
            if (dir == Dir.Front)
            {
                trans.SetLocalZ(-4.0f / 100000);
            }
            else
            {
                trans.SetLocalZ(11.0f / 100000);
            }

            originalScale = trans.localScale;
            originalAngle = trans.localEulerAngles.z;
        }

        public void SetHair(int id, Transform copy)
		{
			if (hairId == id)
			{
				return;
			}

			hairId = id;
            ChangeSprite(copy);
            // Top-edge estimate: the sprite's local Y plus half its renderer bounds height; for
            // example, Y 0.5 with a bounds height of 2 gives 1.5.
            hairHeight = spriteRenderer.transform.localPosition.y + spriteRenderer.bounds.size.y / 2;
        }

		public void SetHairColor(Color32 color)
		{
			this.color = color;
            spriteRenderer.color = color;
		}

		public void SetHairVisible(bool val)
		{
			if (transform.gameObject.activeSelf == val)
			{
				return;
			}

			transform.gameObject.SetActive(val);
		}

		public bool IsVisibled()
		{
			return transform.gameObject.activeSelf;
		}
	}
}
