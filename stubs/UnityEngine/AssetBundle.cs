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
//       size in pixels, 100 pixels to the unit, pivot at the centre, on an all-white texture.
//   {"type":"AudioClip", "name":"sound_btn_start", "length":1.0}       length in seconds (default 1)
//   {"type":"Font", "name":"myfont"}
//   {"type":"TextAsset", "name":"itemconfig", "bytes":"<base64>"}
//   {"type":"AssetBundleManifest", "name":"AssetBundleManifest",
//    "bundles":{"prefabs/ui/scene/mainview":["assets/font/myfont"], "assets/font/myfont":[]}}
//       each bundle with its direct dependencies; GetAllDependencies follows them through.
//
// NODE (a GameObject; the prefab itself and each of its children). Every key but "name" may be
// left out:
//   "name":"Model"
//   "active":false          (default true)
//   "layer":9               (default 0)
//   "pos":[x,y] or [x,y,z]  local position (world units; 100 pixels = 1 unit)
//   "rot":30                local z angle in degrees
//   "scale":[x,y,z]
//   "components":[ COMPONENT, ... ]
//   "children":[ NODE, ... ]
//
// COMPONENT: {"type":"TypeName", "member":VALUE, ...}. TypeName is a component type's short name
// ("SpriteRenderer", "BoxCollider2D", "FrameAnimation"), looked up in every loaded assembly. A
// RectTransform entry replaces the node's Transform. Each other key sets the public field, or
// else the public property, or else the non-public field of that name (so "type" itself cannot
// be set). Components are all added before any member is set, so "@" references may point
// anywhere in the prefab. VALUE by the member's type:
//   numbers, true/false, "strings"
//   enum:            "Unrestricted" (its name)
//   Vector2/Vector3: [x,y] / [x,y,z] (z optional, 0)
//   Color:           [r,g,b,a], 0..1
//   Sprite or Material: "name" of an asset of this bundle (same name rule as LoadAsset), else of
//       another loaded bundle, else a blank one of that name is made (a sprite of 100x100 px, a
//       Material of the shader named so); one blank per name and bundle.
//   component: "@path/in/prefab" (relative to the prefab root): that object's component of the
//       member's type.
//   List<T>: [VALUE, ...]
//   other classes: {"member":VALUE, ...} (e.g. SpriteAssets "data":{"sprites":["a","b"]})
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
			if (File.Exists(path))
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
		/// Unloads every loaded bundle and destroys its assets (Engine.Reset, between runs).
		/// </summary>
		internal static void UnloadAll()
		{
			foreach (AssetBundle bundle in new List<AssetBundle>(loaded.Values))
			{
				bundle.Unload(true);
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
				doc = JsonDocument.Parse(bytes);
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
				case "AudioClip":
					return typeof(AudioClip);
				case "Font":
					return typeof(Font);
				case "TextAsset":
					return typeof(TextAsset);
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
				asset = MakeSprite(assetName, e.GetProperty("width").GetInt32(), e.GetProperty("height").GetInt32());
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
				asset = new TextAsset(assetName, Convert.FromBase64String(e.GetProperty("bytes").GetString()));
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

		/// <summary>
		/// A sprite of w x h pixels that fills its own white texture, 100 pixels to the unit.
		/// </summary>
		private static Sprite MakeSprite(string spriteName, int w, int h)
		{
			Texture2D texture = new Texture2D(w, h) { name = spriteName };
			return new Sprite(spriteName, texture, new Rect(0, 0, w, h), 100f);
		}

		/// <summary>
		/// The asset a member value names: this bundle's, else another loaded bundle's, else (for
		/// a sprite or a material) a blank one made once per name.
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
				blank = MakeSprite(assetName, 100, 100);
			}
			else if (type == typeof(Material))
			{
				blank = new Material(Shader.Find(assetName)) { name = assetName };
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
			foreach (JsonProperty p in e.GetProperty("bundles").EnumerateObject())
			{
				List<string> deps = new List<string>();
				foreach (JsonElement d in p.Value.EnumerateArray())
				{
					deps.Add(d.GetString());
				}
				dependencies[p.Name] = deps.ToArray();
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
	/// A download of a file path; done one frame after it was started. Its assetBundle is read
	/// from the downloaded bytes on first use.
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
			path = url;
			requestFrame = Time.frameCount;
			if (File.Exists(path))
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
			GameObject go = new GameObject(node.GetProperty("name").GetString(), true);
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
			if (node.TryGetProperty("pos", out JsonElement pos))
			{
				go.transform.localPosition = (Vector3)ConvertPlain(pos, typeof(Vector3));
			}
			if (node.TryGetProperty("rot", out JsonElement rot))
			{
				go.transform.localEulerAngles = new Vector3(0, 0, rot.GetSingle());
			}
			if (node.TryGetProperty("scale", out JsonElement scale))
			{
				go.transform.localScale = (Vector3)ConvertPlain(scale, typeof(Vector3));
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

		private void AddComponent(GameObject go, JsonElement c)
		{
			string typeName = c.GetProperty("type").GetString();
			Type type = ComponentType(typeName);
			if (type == null)
			{
				Debug.LogError("The AssetBundle '" + bundle.name + "': no component type '" + typeName + "' (on " + go.name + ").");
				return;
			}
			Component comp = type.IsInstanceOfType(go.transform) ? go.transform : go.AddComponent(type);
			pending.Add(new KeyValuePair<Component, JsonElement>(comp, c));
		}

		/// <summary>
		/// A component type by short name, from any loaded assembly.
		/// </summary>
		private static Type ComponentType(string typeName)
		{
			if (componentTypes.TryGetValue(typeName, out Type cached))
			{
				return cached;
			}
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
					if (type != null && type.Name == typeName && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
					{
						componentTypes[typeName] = type;
						return type;
					}
				}
			}
			return null;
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
			FieldInfo field = type.GetField(member, BindingFlags.Instance | BindingFlags.Public);
			PropertyInfo property = field == null ? type.GetProperty(member, BindingFlags.Instance | BindingFlags.Public) : null;
			if (field == null && property == null)
			{
				field = type.GetField(member, BindingFlags.Instance | BindingFlags.NonPublic);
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

		/// <summary>
		/// A JSON value as a value of the given type, references included.
		/// </summary>
		private object Convert(JsonElement v, Type type)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				return Resolve(v.GetString(), type);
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
		/// A JSON value as a number, bool, string, enum, vector or colour.
		/// </summary>
		private static object ConvertPlain(JsonElement v, Type type)
		{
			if (type == typeof(string))
			{
				return v.GetString();
			}
			if (type == typeof(bool))
			{
				return v.GetBoolean();
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, v.GetString());
			}
			if (type.IsPrimitive)
			{
				return System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
			}
			float[] f = new float[v.GetArrayLength()];
			for (int i = 0; i < f.Length; i++)
			{
				f[i] = v[i].GetSingle();
			}
			if (type == typeof(Vector2))
			{
				return new Vector2(f[0], f[1]);
			}
			if (type == typeof(Vector3))
			{
				return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
			}
			if (type == typeof(Color))
			{
				return new Color(f[0], f[1], f[2], f[3]);
			}
			throw new NotSupportedException("Bundle values of type " + type.Name + " are not supported.");
		}

		/// <summary>
		/// A component of the prefab ("@path"), or an asset by name.
		/// </summary>
		private Object Resolve(string reference, Type type)
		{
			if (!reference.StartsWith("@", StringComparison.Ordinal))
			{
				return bundle.Reference(reference, type);
			}
			string path = reference.Substring(1);
			// The root's Transform may have been replaced by a RectTransform since it was kept.
			Transform t = root.gameObject.transform.Find(path);
			if (t == null)
			{
				Debug.LogWarning("The AssetBundle '" + bundle.name + "': no object '" + path + "' under " + root.name + ".");
				return null;
			}
			return t.gameObject.GetComponent(type);
		}
	}
}
