/*
 * Suitcase that toggles between Open and Close on each quick touch. Every change shows the
 * matching Open or Close child, keeps platforms active only while open, and swaps the model's box
 * collider shape with the CloseColl collider; PackData saves the state as an int.
 */
using UnityEngine;
using SimpleJSON;
using Game.Const;

namespace Game.Component
{
	public class SuitcaseItem : BaseItem 
	{
		/// <summary>
		/// The prefab is built open, with the closed collider kept on CloseColl, so the state
		/// starts as Open and a saved Close is set up on Init.
		/// </summary>
		private State state = State.Open;

		public SuitcaseItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);

			SetState ((State)data.state);
		}

		public override void QuicklyTouch (Main.Model.TouchEventData touchEventData)
		{
			base.QuicklyTouch (touchEventData);

			if(state == State.Close)
			{
				SetState(State.Open);
			}
			else
			{
				SetState(State.Close);
			}
		}

		private void SetState(State val)
		{
			if (state == val)
			{
				return;
			}
			state = val;

			model.Find ("Open").gameObject.SetActive (state == State.Open);
			model.Find ("Close").gameObject.SetActive (state == State.Close);

			if(platforms != null)
			{
				for(int i = 0; i < platforms.Count; i ++)
				{
					platforms[i].gameObject.SetActive(state == State.Open);
				}
			}

			// 更改碰撞体
			ChangeBoxColl (model.GetComponent<BoxCollider2D>(), model.Find ("CloseColl").GetComponent<BoxCollider2D>());
		}

		/// <summary>
		/// Exchanges offset and size between the two colliders. Because this is a swap, the model
		/// shape is right only while changes alternate, which holds because SetState returns early
		/// when asked for its current state and there are only two states.
		/// </summary>
		private void ChangeBoxColl(BoxCollider2D coll, BoxCollider2D target)
		{
			Vector2 offset = coll.offset;
			Vector2 size = coll.size;
			coll.offset = target.offset;
			coll.size = target.size;
			target.offset = offset;
			target.size = size;
		}

		public override void PackData (JSONObject obj)
		{
			base.PackData (obj);

			obj [AttributeName.STATE] = (int)state;
		}

		public enum State
		{
			Close,
			Open
		}
	}
}
