// Stand-in for the Unity engine: the asset types (Sprite, Texture2D, AudioClip, Font, TextAsset, Shader, Material).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A texture kept on the CPU side only, as raw RGB24 bytes (3 per pixel, rows from the bottom).
	/// Nothing draws it; the bytes are what it shows.
	/// </summary>
	public sealed class Texture2D : Object
	{
		private readonly int texWidth;
		private readonly int texHeight;
		// Made on first use: a new texture is white.
		private byte[] data;

		internal Texture2D(int width, int height)
		{
			texWidth = width;
			texHeight = height;
		}

		public int width { get { return texWidth; } }
		public int height { get { return texHeight; } }

		private int ByteCount { get { return texWidth * texHeight * 3; } }

		private byte[] Data
		{
			get
			{
				if (data == null)
				{
					data = new byte[ByteCount];
					Array.Fill(data, (byte)255);
				}
				return data;
			}
		}

		/// <summary>
		/// Replaces the pixels with raw RGB24 bytes; too few bytes for the size is an error, as in
		/// the engine.
		/// </summary>
		public void LoadRawTextureData(byte[] rawData)
		{
			if (rawData == null || rawData.Length < ByteCount)
			{
				throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			}
			Buffer.BlockCopy(rawData, 0, Data, 0, ByteCount);
		}

		/// <summary>
		/// A copy of the raw RGB24 bytes.
		/// </summary>
		public byte[] GetRawTextureData()
		{
			return (byte[])Data.Clone();
		}

		/// <summary>
		/// Uploads the pixels to the graphics card in the engine; here the CPU bytes are already
		/// what the texture shows, so there is nothing left to copy.
		/// </summary>
		public void Apply(bool updateMipmaps)
		{
		}
	}

	/// <summary>
	/// A rectangle of a texture shown at a size of pixels / pixelsPerUnit world units, with its
	/// pivot at the centre.
	/// </summary>
	public sealed class Sprite : Object
	{
		private readonly Texture2D spriteTexture;
		private readonly Rect spriteRect;
		private readonly float ppu;

		internal Sprite(string name, Texture2D texture, Rect textureRect, float pixelsPerUnit)
		{
			this.name = name;
			spriteTexture = texture;
			spriteRect = textureRect;
			ppu = pixelsPerUnit;
		}

		public Texture2D texture { get { return spriteTexture; } }
		/// <summary>The sprite's place in its texture, in pixels.</summary>
		public Rect textureRect { get { return spriteRect; } }
		public Rect rect { get { return spriteRect; } }

		/// <summary>Its extent in local units around the pivot (the centre).</summary>
		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(spriteRect.width / ppu, spriteRect.height / ppu, 0)); }
		}
	}

	/// <summary>
	/// A sound: only its name and length, since nothing plays sound here.
	/// </summary>
	public sealed class AudioClip : Object
	{
		private readonly float clipLength;

		internal AudioClip(string name, float length)
		{
			this.name = name;
			clipLength = length;
		}

		/// <summary>Its length in seconds.</summary>
		public float length { get { return clipLength; } }
	}

	/// <summary>
	/// A font, known by its name only.
	/// </summary>
	public sealed class Font : Object
	{
		internal Font(string name)
		{
			this.name = name;
		}
	}

	/// <summary>
	/// A text or binary file of a bundle.
	/// </summary>
	public sealed class TextAsset : Object
	{
		private readonly byte[] content;

		internal TextAsset(string name, byte[] content)
		{
			this.name = name;
			this.content = content;
		}

		public byte[] bytes { get { return (byte[])content.Clone(); } }
	}

	/// <summary>
	/// A shader, known by its name; Find hands out one shader per name.
	/// </summary>
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		private Shader(string name)
		{
			this.name = name;
		}

		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out Shader shader))
			{
				shader = new Shader(name);
				shaders[name] = shader;
			}
			return shader;
		}
	}

	/// <summary>
	/// A shader with its property values.
	/// </summary>
	public class Material : Object
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private Shader materialShader;

		public Material(Shader shader)
		{
			name = string.Empty;
			materialShader = shader;
		}

		/// <summary>
		/// A copy of another material: same shader and property values.
		/// </summary>
		public Material(Material source)
		{
			name = source.name;
			materialShader = source.materialShader;
			foreach (KeyValuePair<string, float> kv in source.floats)
			{
				floats[kv.Key] = kv.Value;
			}
		}

		public Shader shader
		{
			get { return materialShader; }
			set { materialShader = value; }
		}

		public void SetFloat(string property, float value)
		{
			floats[property] = value;
		}

		/// <summary>The value last set, 0 for a property never set.</summary>
		public float GetFloat(string property)
		{
			return floats.TryGetValue(property, out float value) ? value : 0f;
		}

		private static Material defaultSprite;

		/// <summary>The material a new SpriteRenderer starts with (shader "Sprites/Default").</summary>
		internal static Material DefaultSprite
		{
			get
			{
				if (defaultSprite == null)
				{
					defaultSprite = new Material(Shader.Find("Sprites/Default"));
					defaultSprite.name = "Sprites-Default";
				}
				return defaultSprite;
			}
		}
	}
}
