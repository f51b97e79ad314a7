// Stand-in for the Unity engine: AssetBundle (read from a plain JSON file), AssetBundleCreateRequest, AssetBundleManifest, WWW and Resources.
//
// THE BUNDLE FILE FORMAT
// ----------------------
// A bundle is one UTF-8 file (no extension) named by its bundle path under StreamingAssets, e.g.
// src/StreamingAssets/prefabs/ui/scene/mainview. It holds one JSON object:
//
//   {"assets": [ ASSET, ASSET, ... ]}
//
// The first asset is the bundle's mainAsset. Each ASSET is an object with "type" and "name":
//
//   {"type":"GameObject", "name":"MainView", ...NODE...}      a prefab ("type" may be left out)
//   {"type":"Sprite", "name":"btn_start", "width":200, "height":80}
//       optional: "ppu" pixels per unit (default 100); "tex":[w,h] size of the texture the sprite
//       sits in (default the sprite's size) with "rect":[x,y] its corner in that texture (default
//       [0,0]); "pixels":"<base64>" the texture's raw RGB24 bytes, w*h*3, rows from the bottom
//       (default all white). The pivot is the centre.
//   {"type":"Texture2D", "name":"t", "width":64, "height":64, "pixels":"<base64>"}   (pixels optional)
//   {"type":"AudioClip", "name":"sound_btn_start", "length":1.0}       length in seconds (default 1)
//   {"type":"Font", "name":"myfont"}
//   {"type":"TextAsset", "name":"itemconfig", "bytes":"<base64>"}      or "text":"plain text"
//   {"type":"Material", "name":"m", "shader":"Sprites/Diffuse", "color":[1,1,1,1]}
//   {"type":"AssetBundleManifest", "name":"AssetBundleManifest",
//    "bundles":{"prefabs/ui/scene/mainview":["assets/font/myfont"], "assets/font/myfont":[]}}
//       each bundle with its direct dependencies; GetAllDependencies follows them through.
//
// NODE (a GameObject; the prefab itself and each of its children). Every key but "name" may be
// left out:
//   "name":"Model"
//   "active":false          (default true)
//   "layer":9               (default 0)
//   "tag":"Player"          (default "Untagged")
//   "pos":[x,y] or [x,y,z]  local position (world units; 100 pixels = 1 unit)
//   "rot":[x,y,z]           local euler angles in degrees (or one number: the z angle)
//   "scale":[x,y,z] or [x,y] (z 1) or one number for all three
//   "components":[ COMPONENT, ... ]
//   "children":[ NODE, ... ]
//
// COMPONENT: {"type":"TypeName", "member":VALUE, ...}. TypeName is a component type's full name
// ("Game.Component.SpriteAssets") or short name ("SpriteRenderer", "BoxCollider2D", "FrameAnimation"),
// looked up in every loaded assembly (engine stand-ins first when a short name is shared). A
// RectTransform (or other Transform type) entry replaces the node's Transform. Each other key
// sets the public field, or else the settable property, or else the non-public field or property
// of that name (so "type" itself cannot be set). Components are all added before any member is
// set, so "@" references may point anywhere in the prefab. VALUE by the member's type:
//   numbers, true/false, "strings"
//   enum:            "TwoColors" (name, any case) or its number
//   Vector2/Vector3: [x,y] / [x,y,z] (z optional, 0);  Quaternion: [x,y,z] euler angles
//   Color:           [r,g,b] or [r,g,b,a], 0..1;       Color32: [r,g,b] or [r,g,b,a], 0..255
//   Rect:            [x,y,width,height]
//   engine asset (Sprite, Texture2D, AudioClip, Font, TextAsset, Material, Shader): "name" of an
//       asset of this bundle (same name rule as LoadAsset), else of another loaded bundle, else a
//       blank one of that name is made (sprite 100x100 px, clip 1 s, a Material of the shader
//       named so, Shader.Find(name)); one blank per name and bundle.
//   GameObject or component: "@path/in/prefab" (relative to the prefab root; "@" is the root):
//       that object, or its component of the member's type; or "Name" without "@": a GameObject
//       asset of this (or another loaded) bundle, or its component.
//   arrays and List<T>: [VALUE, ...]
//   other classes and structs: {"member":VALUE, ...} (e.g. SpriteAssets "data":{"sprites":["a","b"]})
//   null: null
//
// Loaded GameObjects are assets: outside the scene and without messages until Instantiate.
// LoadAsset(name) matches an asset's name exactly or with the extension of either left out
// ("MainView", "mainview.prefab", "myfont.ttf" for "myfont"), ignoring case. Assets are made on
// first request and the same object is returned each time. As in the engine, a file can be loaded
// as only one bundle at a time: loading it again before Unload logs an error and gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// A bundle of assets read from one JSON file (format in this file's header).
	/// </summary>
	public sealed class AssetBundle : Object
	{
		// The bundles loaded and not unloaded, by full file path.
		private static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();

		private readonly string key;
		private readonly JsonDocument document;
		private readonly List<JsonElement> entries = new List<JsonElement>();
		private readonly Object[] built;
		// Blank assets made for names that no bundle holds, by type and name.
		private readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();

		private AssetBundle(string key, string name, JsonDocument document)
		{
			this.key = key;
			this.name = name;
			this.document = document;
			if (document.RootElement.TryGetProperty("assets", out JsonElement assets))
			{
				foreach (JsonElement e in assets.EnumerateArray())
				{
					entries.Add(e);
				}
			}
			built = new Object[entries.Count];
		}

		/// <summary>
		/// Starts loading the bundle file at path; the request is done on the next frame, with a
		/// null assetBundle if the file is missing, broken or already loaded.
		/// </summary>
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			byte[] bytes = null;
			if (path != null && File.Exists(path))
			{
				bytes = File.ReadAllBytes(path);
			}
			else
			{
				Debug.LogError("Unable to open archive file: " + path);
			}
			return new AssetBundleCreateRequest(bytes == null ? null : FromBytes(path, bytes));
		}

		/// <summary>
		/// Unloads every loaded bundle (a host resets with this between runs).
		/// </summary>
		public static void UnloadAllAssetBundles(bool unloadAllObjects)
		{
			foreach (AssetBundle bundle in new List<AssetBundle>(loaded.Values))
			{
				bundle.Unload(unloadAllObjects);
			}
		}

		/// <summary>
		/// Makes a bundle of a file's content; null (with the error logged) if that file is loaded
		/// already or is not valid.
		/// </summary>
		internal static AssetBundle FromBytes(string path, byte[] bytes)
		{
			string full = Path.GetFullPath(path);
			if (loaded.ContainsKey(full))
			{
				Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(bytes, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			}
			catch (JsonException e)
			{
				Debug.LogError("The AssetBundle '" + path + "' is not valid: " + e.Message);
				return null;
			}
			AssetBundle bundle = new AssetBundle(full, BundleName(full), doc);
			loaded[full] = bundle;
			return bundle;
		}

		/// <summary>
		/// The bundle path relative to StreamingAssets ("prefabs/ui/scene/mainview"), or the file
		/// name for a file elsewhere.
		/// </summary>
		private static string BundleName(string full)
		{
			string root = Path.GetFullPath(Application.streamingAssetsPath) + Path.DirectorySeparatorChar;
			string relative = full.StartsWith(root, StringComparison.Ordinal) ? full.Substring(root.Length) : Path.GetFileName(full);
			return relative.Replace(Path.DirectorySeparatorChar, '/');
		}

		/// <summary>The first asset of the bundle.</summary>
		public Object mainAsset
		{
			get { return Usable() && entries.Count > 0 ? Build(0) : null; }
		}

		/// <summary>
		/// The asset of that name (see the header for the name rule), null if there is none.
		/// </summary>
		public Object LoadAsset(string name)
		{
			return Usable() ? Find(name, typeof(Object)) : null;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return Usable() ? (T)Find(name, typeof(T)) : null;
		}

		/// <summary>
		/// Every asset of the given type, in file order.
		/// </summary>
		public Object[] LoadAllAssets(Type type)
		{
			List<Object> list = new List<Object>();
			if (Usable())
			{
				for (int i = 0; i < entries.Count; i++)
				{
					if (type.IsAssignableFrom(EntryType(entries[i])))
					{
						list.Add(Build(i));
					}
				}
			}
			return list.ToArray();
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return Array.ConvertAll(LoadAllAssets(typeof(T)), o => (T)o);
		}

		/// <summary>
		/// Frees the bundle so its file may be loaded again. With unloadAllLoadedObjects the
		/// assets it made are destroyed too; without, they stay usable.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (destroyed)
			{
				return;
			}
			loaded.Remove(key);
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in built)
				{
					if (!ReferenceEquals(asset, null))
					{
						asset.DestroyNow();
					}
				}
				foreach (Object asset in blanks.Values)
				{
					asset.DestroyNow();
				}
			}
			document.Dispose();
			destroyed = true;
		}

		private bool Usable()
		{
			if (destroyed)
			{
				Debug.LogError("The AssetBundle '" + name + "' has been unloaded.");
				return false;
			}
			return true;
		}

		/// <summary>
		/// The first asset whose name matches and whose type fits, made if not made yet.
		/// </summary>
		internal Object Find(string assetName, Type type)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				if (NameMatches(assetName, EntryName(entries[i])) && type.IsAssignableFrom(EntryType(entries[i])))
				{
					return Build(i);
				}
			}
			return null;
		}

		private static bool NameMatches(string asked, string assetName)
		{
			return string.Equals(asked, assetName, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(StripExtension(asked), StripExtension(assetName), StringComparison.OrdinalIgnoreCase);
		}

		private static string StripExtension(string s)
		{
			int dot = s.LastIndexOf('.');
			return dot > s.LastIndexOf('/') && dot > 0 ? s.Substring(0, dot) : s;
		}

		private static string EntryName(JsonElement e)
		{
			return e.TryGetProperty("name", out JsonElement n) ? n.GetString() : string.Empty;
		}

		private static Type EntryType(JsonElement e)
		{
			string type = e.TryGetProperty("type", out JsonElement t) ? t.GetString() : "GameObject";
			switch (type)
			{
				case "GameObject":
					return typeof(GameObject);
				case "Sprite":
					return typeof(Sprite);
				case "Texture2D":
					return typeof(Texture2D);
				case "AudioClip":
					return typeof(AudioClip);
				case "Font":
					return typeof(Font);
				case "TextAsset":
					return typeof(TextAsset);
				case "Material":
					return typeof(Material);
				case "AssetBundleManifest":
					return typeof(AssetBundleManifest);
				default:
					return typeof(void);
			}
		}

		private Object Build(int index)
		{
			if (!ReferenceEquals(built[index], null))
			{
				return built[index];
			}
			JsonElement e = entries[index];
			string assetName = EntryName(e);
			Type type = EntryType(e);
			if (type == typeof(GameObject))
			{
				// The object is cached before its members are set, so a prefab may refer to itself.
				BundleReader reader = new BundleReader(this);
				GameObject root = reader.BuildTree(e, null);
				built[index] = root;
				reader.SetMembers();
				return root;
			}
			Object asset;
			if (type == typeof(Sprite))
			{
				asset = MakeSprite(assetName, e);
			}
			else if (type == typeof(Texture2D))
			{
				asset = new Texture2D(Int(e, "width", 100), Int(e, "height", 100), Base64(e, "pixels")) { name = assetName };
			}
			else if (type == typeof(AudioClip))
			{
				asset = new AudioClip(assetName, e.TryGetProperty("length", out JsonElement len) ? len.GetSingle() : 1f);
			}
			else if (type == typeof(Font))
			{
				asset = new Font(assetName);
			}
			else if (type == typeof(TextAsset))
			{
				byte[] content = Base64(e, "bytes");
				if (content == null && e.TryGetProperty("text", out JsonElement text))
				{
					content = Encoding.UTF8.GetBytes(text.GetString());
				}
				asset = new TextAsset(assetName, content ?? new byte[0]);
			}
			else if (type == typeof(Material))
			{
				string shader = e.TryGetProperty("shader", out JsonElement s) ? s.GetString() : "Sprites/Default";
				Material material = new Material(Shader.Find(shader)) { name = assetName };
				if (e.TryGetProperty("color", out JsonElement c))
				{
					material.color = (Color)BundleReader.ConvertPlain(c, typeof(Color));
				}
				asset = material;
			}
			else if (type == typeof(AssetBundleManifest))
			{
				asset = new AssetBundleManifest(assetName, e);
			}
			else
			{
				Debug.LogError("The AssetBundle '" + name + "' has an asset '" + assetName + "' of an unknown type.");
				return null;
			}
			built[index] = asset;
			return asset;
		}

		private static Sprite MakeSprite(string spriteName, JsonElement e)
		{
			int w = Int(e, "width", 100);
			int h = Int(e, "height", 100);
			int texW = w;
			int texH = h;
			float x = 0;
			float y = 0;
			if (e.TryGetProperty("tex", out JsonElement tex))
			{
				texW = tex[0].GetInt32();
				texH = tex[1].GetInt32();
			}
			if (e.TryGetProperty("rect", out JsonElement rect))
			{
				x = rect[0].GetSingle();
				y = rect[1].GetSingle();
			}
			float ppu = e.TryGetProperty("ppu", out JsonElement p) ? p.GetSingle() : 100f;
			Texture2D texture = new Texture2D(texW, texH, Base64(e, "pixels")) { name = spriteName };
			return new Sprite(spriteName, texture, new Rect(x, y, w, h), ppu);
		}

		private static int Int(JsonElement e, string property, int defaultValue)
		{
			return e.TryGetProperty(property, out JsonElement v) ? v.GetInt32() : defaultValue;
		}

		private static byte[] Base64(JsonElement e, string property)
		{
			return e.TryGetProperty(property, out JsonElement v) ? Convert.FromBase64String(v.GetString()) : null;
		}

		/// <summary>
		/// The asset a member value names: this bundle's, else another loaded bundle's, else (for
		/// the plain asset types) a blank one made once per name.
		/// </summary>
		internal Object Reference(string assetName, Type type)
		{
			Object found = Find(assetName, type);
			if (!ReferenceEquals(found, null))
			{
				return found;
			}
			foreach (AssetBundle other in loaded.Values)
			{
				if (other != this)
				{
					found = other.Find(assetName, type);
					if (!ReferenceEquals(found, null))
					{
						return found;
					}
				}
			}
			string blankKey = type.Name + ":" + assetName;
			if (blanks.TryGetValue(blankKey, out Object blank))
			{
				return blank;
			}
			if (type == typeof(Sprite))
			{
				blank = new Sprite(assetName, new Texture2D(100, 100, null) { name = assetName }, new Rect(0, 0, 100, 100), 100f);
			}
			else if (type == typeof(Texture2D))
			{
				blank = new Texture2D(100, 100, null) { name = assetName };
			}
			else if (type == typeof(AudioClip))
			{
				blank = new AudioClip(assetName, 1f);
			}
			else if (type == typeof(Font))
			{
				blank = new Font(assetName);
			}
			else if (type == typeof(TextAsset))
			{
				blank = new TextAsset(assetName, new byte[0]);
			}
			else if (type == typeof(Material))
			{
				blank = new Material(Shader.Find(assetName)) { name = assetName };
			}
			else if (type == typeof(Shader))
			{
				return Shader.Find(assetName);
			}
			else
			{
				Debug.LogWarning("The AssetBundle '" + name + "' has no " + type.Name + " '" + assetName + "'.");
				return null;
			}
			blanks[blankKey] = blank;
			return blank;
		}
	}

	/// <summary>
	/// The load of a bundle file: done one frame after it was asked for.
	/// </summary>
	public class AssetBundleCreateRequest : AsyncOperation
	{
		private readonly AssetBundle bundle;
		private readonly int requestFrame;

		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			this.bundle = bundle;
			requestFrame = Time.frameCount;
		}

		public override bool isDone { get { return Time.frameCount > requestFrame; } }

		/// <summary>The bundle, null if it could not be loaded.</summary>
		public AssetBundle assetBundle { get { return bundle; } }
	}

	/// <summary>
	/// The list of bundles with their dependencies, kept in the bundle named "StreamingAssets".
	/// </summary>
	public sealed class AssetBundleManifest : Object
	{
		private readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

		internal AssetBundleManifest(string name, JsonElement e)
		{
			this.name = name;
			if (e.TryGetProperty("bundles", out JsonElement bundles))
			{
				foreach (JsonProperty p in bundles.EnumerateObject())
				{
					List<string> deps = new List<string>();
					foreach (JsonElement d in p.Value.EnumerateArray())
					{
						deps.Add(d.GetString());
					}
					dependencies[p.Name] = deps.ToArray();
				}
			}
		}

		/// <summary>
		/// Every bundle that the bundle needs, directly or through others (deepest last), without
		/// the bundle itself; empty for a bundle the manifest does not list.
		/// </summary>
		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> all = new List<string>();
			Collect(assetBundleName, assetBundleName, all);
			return all.ToArray();
		}

		private void Collect(string bundle, string start, List<string> all)
		{
			if (!dependencies.TryGetValue(bundle, out string[] deps))
			{
				return;
			}
			foreach (string d in deps)
			{
				if (d != start && !all.Contains(d))
				{
					all.Add(d);
					Collect(d, start, all);
				}
			}
		}
	}

	/// <summary>
	/// A download of a file path or file:// URL; done one frame after it was started. Its
	/// assetBundle is read from the downloaded bytes on first use.
	/// </summary>
	public sealed class WWW : AsyncOperation, IDisposable
	{
		private readonly string path;
		private readonly int requestFrame;
		private byte[] bytes;
		private AssetBundle bundle;
		private bool bundleRead;

		public WWW(string url)
		{
			path = url != null && url.StartsWith("file://", StringComparison.Ordinal) ? url.Substring("file://".Length) : url;
			requestFrame = Time.frameCount;
			if (!string.IsNullOrEmpty(path) && File.Exists(path))
			{
				bytes = File.ReadAllBytes(path);
			}
		}

		public override bool isDone { get { return Time.frameCount > requestFrame; } }

		/// <summary>The downloaded file as a bundle; null if nothing was downloaded or it cannot be loaded.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (!bundleRead)
				{
					bundleRead = true;
					if (bytes == null)
					{
						Debug.LogError("WWW: could not read '" + path + "'.");
					}
					else
					{
						bundle = AssetBundle.FromBytes(path, bytes);
					}
				}
				return bundle;
			}
		}

		/// <summary>Lets go of the downloaded bytes; a bundle already read stays loaded.</summary>
		public void Dispose()
		{
			bytes = null;
		}
	}

	/// <summary>
	/// The engine's built-in resources.
	/// </summary>
	public static class Resources
	{
		/// <summary>
		/// Frees assets nothing refers to. Assets here are plain objects that the garbage
		/// collector frees once unreferenced, so the operation has nothing of its own to do and is
		/// done at once.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}

	/// <summary>
	/// Builds the GameObject tree of one prefab entry and then sets its components' members (see
	/// the format in this file's header).
	/// </summary>
	internal sealed class BundleReader
	{
		private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

		private readonly AssetBundle bundle;
		private readonly List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();
		private Transform root;

		internal BundleReader(AssetBundle bundle)
		{
			this.bundle = bundle;
		}

		/// <summary>
		/// Makes the node and its children as assets, with their components added but no members set.
		/// </summary>
		internal GameObject BuildTree(JsonElement node, Transform parent)
		{
			string nodeName = node.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject";
			GameObject go = new GameObject(nodeName, true);
			if (parent != null)
			{
				go.transform.SetParentInternal(parent);
			}
			else
			{
				root = go.transform;
			}
			if (node.TryGetProperty("layer", out JsonElement layer))
			{
				go.layer = layer.GetInt32();
			}
			if (node.TryGetProperty("tag", out JsonElement tag))
			{
				go.tag = tag.GetString();
			}
			if (node.TryGetProperty("pos", out JsonElement pos))
			{
				go.transform.localPosition = (Vector3)ConvertPlain(pos, typeof(Vector3));
			}
			if (node.TryGetProperty("rot", out JsonElement rot))
			{
				go.transform.localEulerAngles = rot.ValueKind == JsonValueKind.Number
					? new Vector3(0, 0, rot.GetSingle()) : (Vector3)ConvertPlain(rot, typeof(Vector3));
			}
			if (node.TryGetProperty("scale", out JsonElement scale))
			{
				go.transform.localScale = scale.ValueKind == JsonValueKind.Number
					? Vector3.one * scale.GetSingle() : Scale(scale);
			}
			if (node.TryGetProperty("components", out JsonElement components))
			{
				foreach (JsonElement c in components.EnumerateArray())
				{
					AddComponent(go, c);
				}
			}
			if (node.TryGetProperty("children", out JsonElement children))
			{
				foreach (JsonElement child in children.EnumerateArray())
				{
					BuildTree(child, go.transform);
				}
			}
			if (node.TryGetProperty("active", out JsonElement active) && !active.GetBoolean())
			{
				go.SetActive(false);
			}
			return go;
		}

		private static Vector3 Scale(JsonElement e)
		{
			return new Vector3(e[0].GetSingle(), e[1].GetSingle(), e.GetArrayLength() > 2 ? e[2].GetSingle() : 1f);
		}

		private void AddComponent(GameObject go, JsonElement c)
		{
			string typeName = c.TryGetProperty("type", out JsonElement t) ? t.GetString() : null;
			Type type = typeName == null ? null : ComponentType(typeName);
			if (type == null)
			{
				Debug.LogError("The AssetBundle '" + bundle.name + "': no component type '" + typeName + "' (on " + go.name + ").");
				return;
			}
			Component comp = type.IsInstanceOfType(go.transform) ? go.transform : go.AddComponent(type);
			pending.Add(new KeyValuePair<Component, JsonElement>(comp, c));
		}

		/// <summary>
		/// A component type by full or short name, from any loaded assembly; the engine stand-ins
		/// win when a short name is shared.
		/// </summary>
		private static Type ComponentType(string typeName)
		{
			if (componentTypes.TryGetValue(typeName, out Type cached))
			{
				return cached;
			}
			Type found = null;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = asm.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
					{
						continue;
					}
					if (type.FullName == typeName)
					{
						found = type;
						break;
					}
					if (type.Name == typeName && (found == null || (type.Namespace ?? "").StartsWith("UnityEngine", StringComparison.Ordinal)))
					{
						found = type;
					}
				}
				if (found != null && found.FullName == typeName)
				{
					break;
				}
			}
			if (found != null)
			{
				componentTypes[typeName] = found;
			}
			return found;
		}

		/// <summary>
		/// Sets the members of every component made by BuildTree.
		/// </summary>
		internal void SetMembers()
		{
			foreach (KeyValuePair<Component, JsonElement> kv in pending)
			{
				foreach (JsonProperty p in kv.Value.EnumerateObject())
				{
					if (p.Name != "type")
					{
						SetMember(kv.Key, p.Name, p.Value);
					}
				}
			}
		}

		private void SetMember(object target, string member, JsonElement value)
		{
			Type type = target.GetType();
			const BindingFlags pub = BindingFlags.Instance | BindingFlags.Public;
			FieldInfo field = type.GetField(member, pub);
			PropertyInfo property = field == null ? Property(type, member, pub) : null;
			if (field == null && property == null)
			{
				for (Type t = type; t != null && field == null && property == null; t = t.BaseType)
				{
					const BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
					field = t.GetField(member, own);
					property = field == null ? Property(t, member, own) : null;
				}
			}
			if (field == null && property == null)
			{
				Debug.LogWarning("The AssetBundle '" + bundle.name + "': " + type.Name + " has no member '" + member + "'.");
				return;
			}
			Type memberType = field != null ? field.FieldType : property.PropertyType;
			object converted = Convert(value, memberType);
			if (field != null)
			{
				field.SetValue(target, converted);
			}
			else
			{
				property.SetValue(target, converted);
			}
		}

		private static PropertyInfo Property(Type type, string member, BindingFlags flags)
		{
			PropertyInfo property = type.GetProperty(member, flags);
			return property != null && property.CanWrite && property.GetIndexParameters().Length == 0 ? property : null;
		}

		/// <summary>
		/// A JSON value as a value of the given type, references included.
		/// </summary>
		private object Convert(JsonElement v, Type type)
		{
			if (v.ValueKind == JsonValueKind.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return Resolve(v.GetString(), type);
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray())
				{
					array.SetValue(Convert(item, element), i++);
				}
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in v.EnumerateArray())
				{
					list.Add(Convert(item, type.GetGenericArguments()[0]));
				}
				return list;
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				object instance = Activator.CreateInstance(type, true);
				foreach (JsonProperty p in v.EnumerateObject())
				{
					SetMember(instance, p.Name, p.Value);
				}
				return instance;
			}
			return ConvertPlain(v, type);
		}

		/// <summary>
		/// A JSON value as a number, bool, string, enum, vector, rotation, colour or rect.
		/// </summary>
		internal static object ConvertPlain(JsonElement v, Type type)
		{
			if (type == typeof(string))
			{
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			}
			if (type == typeof(bool))
			{
				return v.GetBoolean();
			}
			if (type.IsEnum)
			{
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
			}
			float[] f = new float[v.GetArrayLength()];
			for (int i = 0; i < f.Length; i++)
			{
				f[i] = v[i].GetSingle();
			}
			float At(int i, float otherwise) => i < f.Length ? f[i] : otherwise;
			if (type == typeof(Vector2))
			{
				return new Vector2(f[0], f[1]);
			}
			if (type == typeof(Vector3))
			{
				return new Vector3(f[0], f[1], At(2, 0));
			}
			if (type == typeof(Quaternion))
			{
				return Quaternion.Euler(f[0], f[1], f[2]);
			}
			if (type == typeof(Color))
			{
				return new Color(f[0], f[1], f[2], At(3, 1));
			}
			if (type == typeof(Color32))
			{
				return new Color32((byte)f[0], (byte)f[1], (byte)f[2], (byte)At(3, 255));
			}
			if (type == typeof(Rect))
			{
				return new Rect(f[0], f[1], f[2], f[3]);
			}
			throw new NotSupportedException("Bundle values of type " + type.Name + " are not supported.");
		}

		/// <summary>
		/// An object of the prefab ("@path"), a GameObject asset, or a plain asset, by name.
		/// </summary>
		private Object Resolve(string reference, Type type)
		{
			bool sceneLike = typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type);
			GameObject go = null;
			if (reference.StartsWith("@", StringComparison.Ordinal))
			{
				string path = reference.Substring(1).Trim('/');
				Transform top = root.gameObject.transform;
				Transform t = path.Length == 0 ? top : top.Find(path);
				if (t == null)
				{
					Debug.LogWarning("The AssetBundle '" + bundle.name + "': no object '" + path + "' under " + root.name + ".");
					return null;
				}
				go = t.gameObject;
			}
			else if (sceneLike)
			{
				go = bundle.Reference(reference, typeof(GameObject)) as GameObject;
			}
			else
			{
				return bundle.Reference(reference, type);
			}
			if (go == null || type == typeof(GameObject) || type == typeof(Object))
			{
				return go;
			}
			return go.GetComponent(type);
		}
	}
}
