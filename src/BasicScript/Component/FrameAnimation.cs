using System.Collections.Generic;
using UnityEngine;

namespace BasicScript.Component
{
	/// <summary>
	/// Steps through a list of sprites on the SpriteRenderer of its object at frameRate frames
	/// a second, forwards or backwards, once or in a loop. The prefab sets sprites, frameRate,
	/// loop and playOnAwake.
	/// </summary>
	public class FrameAnimation : MonoBehaviour
	{
		public List<Sprite> sprites = new List<Sprite>();
		public float frameRate = 12f;
		public bool loop;
		/// <summary>Starts playing forwards as soon as the object is in the scene.</summary>
		public bool playOnAwake;

		private bool playing;
		private bool isReversed;
		private int frame;
		private float timer;

		public bool isPlaying
		{
			get { return playing; }
		}

		/// <summary>The index of the sprite shown.</summary>
		public int curFrame
		{
			get { return frame; }
		}

		private void Awake()
		{
			if (playOnAwake)
			{
				Play();
			}
		}

		/// <summary>
		/// Plays forwards from the first frame; without loop it stops on the last.
		/// </summary>
		public void Play()
		{
			isReversed = false;
			StartFrom(0);
		}

		public void Play(bool loop)
		{
			this.loop = loop;
			Play();
		}

		/// <summary>
		/// Plays backwards from the last frame; without loop it stops on the first.
		/// </summary>
		public void PlayReversed()
		{
			isReversed = true;
			StartFrom(sprites.Count - 1);
		}

		/// <summary>
		/// Pauses on the frame shown.
		/// </summary>
		public void Stop()
		{
			playing = false;
		}

		/// <summary>
		/// Plays on from the frame shown, in the direction it last played.
		/// </summary>
		public void Continue()
		{
			timer = 0f;
			playing = true;
		}

		public void GotoFirstFrame()
		{
			JumpToFrame(0);
		}

		public void GotoLastFrame()
		{
			JumpToFrame(sprites.Count - 1);
		}

		/// <summary>
		/// Shows the frame at index without changing whether it plays.
		/// </summary>
		public void JumpToFrame(int index)
		{
			frame = index;
			ShowFrame();
		}

		private void StartFrom(int index)
		{
			timer = 0f;
			playing = true;
			JumpToFrame(index);
		}

		private void Update()
		{
			if (!playing)
			{
				return;
			}
			float frameTime = 1f / frameRate;
			timer += Time.deltaTime;
			while (playing && timer >= frameTime)
			{
				timer -= frameTime;
				NextFrame();
			}
		}

		private void NextFrame()
		{
			int last = sprites.Count - 1;
			int next = isReversed ? frame - 1 : frame + 1;
			if (next < 0 || next > last)
			{
				if (!loop)
				{
					playing = false;
					return;
				}
				next = isReversed ? last : 0;
			}
			frame = next;
			ShowFrame();
		}

		private void ShowFrame()
		{
			GetComponent<SpriteRenderer>().sprite = sprites[frame];
		}
	}
}
