/*
 * Scatters two kinds of twinkling star sprites across a layer and animates them. InitWidth stores
 * the layer width, and InitStars then fills it segment by segment, either cloning the Star1 and
 * Star2 templates found in Init or reusing pooled StarData entries, and it hides any entries it
 * did not use. Each frame, LateUpdate steps every active star through wait, fade and flip phases,
 * but only while SetStarVisible has left the item visible.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Core;
using Game.Manager;
using SimpleJSON;

namespace Game.Component
{
	public class StarItem : BaseItem 
	{
		/// <summary>
		/// Width of one placement segment along x; each segment gets its own random star counts.
		/// </summary>
		private const float EACH_WIDTH = 5.12f;
		/// <summary>
		/// Each placed star gets a random local y between START_Y and END_Y.
		/// </summary>
		private const float START_Y = 7.0f;
		private const float END_Y = 10.0f;

		private GameObject star1;
		private GameObject star2;
		private float width;
		/// <summary>
		/// One pool of star wrappers per template; entries persist across InitStars calls so
		/// existing clones are reused.
		/// </summary>
		private List<StarData> star1s = new List<StarData>();
		private List<StarData> star2s = new List<StarData>();
		/// <summary>
		/// Gates the twinkle update and is set together with the model's activity in
		/// SetStarVisible.
		/// </summary>
		private bool isVisible = true;

		public StarItem ()
		{
		}

		public override void Init (Main.Model.ItemArchiveData data)
		{
			base.Init (data);

			star1 = model.Find ("Star1").gameObject;
			star2 = model.Find ("Star2").gameObject;
		}

		protected override void LateUpdate ()
		{
			if(isVisible)
			{
				UpdateStartState(star1s);
				UpdateStartState(star2s);
			}
		}

		/// <summary>
		/// A star with animTime above zero is fading: animTime drops by half the frame time, so a
		/// fade from 1 to 0 lasts two seconds. With appear true the alpha follows animTime and the
		/// star fades out; otherwise it follows 1 - animTime and fades in. When the fade ends,
		/// appear flips and a new 2 to 10 second wait starts; when a wait runs out, ResetAnimTime
		/// begins the next fade. Inactive stars are skipped.
		/// </summary>
		public void UpdateStartState(List<StarData> list)
		{
			for(int i = 0; i < list.Count; i ++)
			{
				StarData starData = list[i];
				if(starData.gameObject.activeSelf)
				{
					if(starData.animTime > 0)
					{
						starData.animTime -= Time.deltaTime / 2;
						if(starData.animTime <= 0)
						{
							starData.animTime = 0;
						}
						if(starData.appear)
						{
							// Example: animTime 0.25 gives alpha 63 after the byte cast.
							starData.sprite.color = new Color32 (255, 255, 255, (byte)(255 * starData.animTime));
						}
						else
						{
							starData.sprite.color = new Color32 (255, 255, 255, (byte)(255 * (1 - starData.animTime)));
						}

						if(starData.animTime <= 0)
						{
							starData.appear = !starData.appear;
							starData.ResetWaitTime();
						}
					}
					else
					{
						starData.waitTime -= Time.deltaTime;
						if(starData.waitTime <= 0)
						{
							starData.ResetAnimTime();
						}
					}
				}
			}
		}

		public void InitWidth (float layerWidth)
		{
			width = layerWidth;
		}

		public void InitStars()
		{
			// Starting one segment to the left makes the first loop pass shift to the segment [0,
			// EACH_WIDTH]. Example with width 12: the segments are [0, 5.12], [5.12, 10.24] and
			// [10.24, 12], the last clipped to width; after it end equals width and the loop
			// stops.
			float start = 0 - EACH_WIDTH;//开始位置
			float end = start + EACH_WIDTH;//结束位置
			int star1Index = 0;
			int star2Index = 0;
			while(end < width)
			{
				start += EACH_WIDTH;
				end += EACH_WIDTH;
				if(end > width)
				{
					end = width;
				}
				// Integer Random.Range excludes its maximum, so this gives 0 to 2 stars, and the
				// later call gives 2 to 5.
				int count = Random.Range(0, 3);//创建第一个星星总个数
				float x = 0;
				Transform nTransform;
				for(int i = 0; i < count; i ++)
				{
					// x is drawn over a full segment width, so in a clipped last segment any
					// position past end is dropped and fewer stars appear there.
					x = Random.Range(start, start + EACH_WIDTH);
					if(x <= end)
					{
						// Pooled stars are reused before new ones are instantiated, and Init
						// shows them again and restarts their twinkle.
						if(star1Index < star1s.Count)
						{
							nTransform = star1s[star1Index].transform;
							star1s[star1Index].Init();
						}
						else
						{
							nTransform = CreateStar(star1);
							star1s.Add(new StarData(nTransform));
						}
						nTransform.transform.localPosition = new Vector3(x, Random.Range(START_Y, END_Y), 0);
						star1Index ++;
					}
				}
				
				count = Random.Range(2, 6);//创建第二个星星总个数
				for(int i = 0; i < count; i ++)
				{
					x = Random.Range(start, start + EACH_WIDTH);
					if(x <= end)
					{
						if(star2Index < star2s.Count)
						{
							nTransform = star2s[star2Index].transform;
							star2s[star2Index].Init();
						}
						else
						{
							nTransform = CreateStar(star2);
							star2s.Add(new StarData(nTransform));
						}
						nTransform.transform.localPosition = new Vector3(x, Random.Range(START_Y, END_Y), 0);
						star2Index ++;
					}
				}
			}
			// Pooled stars beyond those reused this time are hidden.
			if(star1Index < star1s.Count)
			{
				for(int i = star1Index; i < star1s.Count; i ++)
				{
					star1s[i].transform.gameObject.SetActive(false);
				}
			}
			
			if(star2Index < star2s.Count)
			{
				for(int i = star2Index; i < star2s.Count; i ++)
				{
					star2s[i].transform.gameObject.SetActive(false);
				}
			}
		}

		public void SetStarVisible(bool val)
		{
			// Hides the model and stops the twinkle update together; the pools are kept.
			isVisible = val;
			model.gameObject.SetActive (val);
		}

		private Transform CreateStar(GameObject demo)
		{
			// Clones a template under model and activates it, since UpdateStartState skips
			// inactive stars.
			Transform trans = Object.Instantiate (demo).transform;
			trans.SetParent(model);
			trans.gameObject.SetActive (true);

			return trans;
		}

		public override void PackData (JSONObject obj)
		{
			base.PackData (obj);
		}
	}

	/// <summary>
	/// Per-star twinkle state, plus the cached transform, GameObject and SpriteRenderer of one star
	/// clone.
	/// </summary>
	public class StarData
	{
		public Transform transform;
		public GameObject gameObject;
		public SpriteRenderer sprite;
		public bool appear;
		public float waitTime;
		public float animTime;

		public StarData(Transform trans)
		{
			transform = trans;
			gameObject = trans.gameObject;
			sprite = trans.GetComponent<SpriteRenderer> ();

			Init ();
		}

		/// <summary>
		/// Makes the star visible and opaque, with appear true so its first fade is a fade-out,
		/// after a random 0 to 20 second wait that staggers the stars.
		/// </summary>
		public void Init()
		{
			gameObject.SetActive(true);
			appear = true;
			sprite.color = new Color (1, 1, 1, 1);
			waitTime = Random.Range (0, 20.0f);
			animTime = 0;
		}

		public void ResetWaitTime()
		{
			waitTime = Random.Range (2, 10.0f);
			animTime = 0;
		}

		/// <summary>
		/// animTime 1 marks a fade in progress, because UpdateStartState tests animTime &gt; 0.
		/// </summary>
		public void ResetAnimTime()
		{
			waitTime = 0;
			animTime = 1;
		}
	}
}
