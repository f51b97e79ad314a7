// Stand-in for the Unity engine: sprite renderer, light, animator, particles and audio source (state only; nothing is drawn or heard).
namespace UnityEngine
{
	/// <summary>
	/// Draws a sprite, tinted by color. Reading material gives the renderer its own copy of the
	/// shared material on first use, as the engine does.
	/// </summary>
	public class SpriteRenderer : Component
	{
		private Material currentMaterial;
		// True once currentMaterial is this renderer's own copy (made on the first read).
		private bool ownsMaterial;

		public Sprite sprite;
		public Color color = Color.white;

		public SpriteRenderer()
		{
			sharedMaterial = Material.DefaultSprite;
		}

		public Material sharedMaterial
		{
			get { return currentMaterial; }
			set
			{
				currentMaterial = value;
				ownsMaterial = false;
			}
		}

		public Material material
		{
			get
			{
				if (!ownsMaterial && currentMaterial != null)
				{
					Material copy = new Material(currentMaterial);
					copy.name = currentMaterial.name + " (Instance)";
					currentMaterial = copy;
				}
				ownsMaterial = true;
				return currentMaterial;
			}
		}

		internal override Component CloneComponent()
		{
			// A copy shares the material it was made with and copies it on its own first read.
			SpriteRenderer copy = (SpriteRenderer)base.CloneComponent();
			copy.ownsMaterial = false;
			return copy;
		}

		/// <summary>
		/// The world box of the sprite's rectangle through the transform (position, rotation and
		/// scale); a point at the position when there is no sprite.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				if (sprite == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = sprite.bounds;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for (int i = 0; i < 4; i++)
				{
					Vector3 corner = new Vector3(i % 2 == 0 ? local.min.x : local.max.x, i < 2 ? local.min.y : local.max.y, 0);
					Vector3 p = transform.TransformPoint(corner);
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	/// <summary>
	/// The scene light; the game sets its intensity for day and night.
	/// </summary>
	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	/// <summary>
	/// Plays animation states by name. There are no clips here, so a state played changes
	/// nothing.
	/// </summary>
	public class Animator : Behaviour
	{
		public void Play(string stateName, int layer)
		{
		}
	}

	public enum ParticleSystemGradientMode
	{
		Color,
		TwoColors,
	}

	/// <summary>
	/// A particle effect: its main settings and whether it plays. A system that does not loop
	/// stops playing once its duration has passed.
	/// </summary>
	public class ParticleSystem : Component
	{
		internal bool loop = true;
		internal float duration = 5f;
		internal MinMaxGradient startColor = new MinMaxGradient(Color.white);
		private bool playing;
		private float playStartTime;

		/// <summary>
		/// The main settings; a view onto the system, so setting a property of a copy changes
		/// the system, as in the engine.
		/// </summary>
		public MainModule main { get { return new MainModule(this); } }

		public bool isPlaying
		{
			get { return playing && (loop || Time.time - playStartTime < duration); }
		}

		/// <summary>Starts it and the systems under it.</summary>
		public void Play()
		{
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				if (!ps.isPlaying)
				{
					ps.playing = true;
					ps.playStartTime = Time.time;
				}
			}
		}

		public struct MainModule
		{
			private readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public bool loop
			{
				get { return system.loop; }
				set { system.loop = value; }
			}

			public MinMaxGradient startColor
			{
				get { return system.startColor; }
				set { system.startColor = value; }
			}
		}

		/// <summary>
		/// A colour setting: one colour, or a random pick between two (mode TwoColors).
		/// </summary>
		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode;
			public Color color;
			public Color colorMin;
			public Color colorMax;

			public MinMaxGradient(Color color)
			{
				mode = ParticleSystemGradientMode.Color;
				this.color = color;
				colorMin = color;
				colorMax = color;
			}
		}
	}

	/// <summary>
	/// Plays a clip; nothing is heard here, but it plays for the clip's length (or until stopped
	/// when it loops) while its object is active.
	/// </summary>
	public class AudioSource : Behaviour
	{
		private bool playing;
		private float playStartTime;

		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		/// <summary>Left (-1) to right (1).</summary>
		public float panStereo;

		public bool isPlaying
		{
			get
			{
				return playing && clip != null && isActiveAndEnabled
					&& (loop || Time.time - playStartTime < clip.length);
			}
		}

		public void Play()
		{
			playing = true;
			playStartTime = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
