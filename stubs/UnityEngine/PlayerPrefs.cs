// Stand-in for the Unity engine: PlayerPrefs, kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Saved key/value pairs (ints, floats, strings) in the file
	/// persistentDataPath/PlayerPrefs.json: {"int":{key:n}, "float":{key:x}, "string":{key:"s"}}.
	/// The file is read on first use (and again when persistentDataPath changes) and written on
	/// every Set and Delete, so a restarted program sees them. A key holds one kind of value:
	/// setting it as another kind replaces it, and reading it as another kind gives 0 or "".
	/// </summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		private static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
		private static string loadedPath;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			ints[key] = value;
			Save();
		}

		public static void SetFloat(string key, float value)
		{
			Remove(key);
			floats[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			strings[key] = value;
			Save();
		}

		public static int GetInt(string key)
		{
			Load();
			return ints.TryGetValue(key, out int value) ? value : 0;
		}

		public static float GetFloat(string key)
		{
			Load();
			return floats.TryGetValue(key, out float value) ? value : 0f;
		}

		public static string GetString(string key)
		{
			Load();
			return strings.TryGetValue(key, out string value) ? value : "";
		}

		public static bool HasKey(string key)
		{
			Load();
			return ints.ContainsKey(key) || floats.ContainsKey(key) || strings.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Remove(key);
			Save();
		}

		/// <summary>
		/// Writes every pair to the file.
		/// </summary>
		private static void Save()
		{
			Load();
			Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
			using (FileStream stream = File.Create(loadedPath))
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				writer.WriteStartObject();
				writer.WriteStartObject("int");
				foreach (KeyValuePair<string, int> kv in ints)
				{
					writer.WriteNumber(kv.Key, kv.Value);
				}
				writer.WriteEndObject();
				writer.WriteStartObject("float");
				foreach (KeyValuePair<string, float> kv in floats)
				{
					writer.WriteNumber(kv.Key, kv.Value);
				}
				writer.WriteEndObject();
				writer.WriteStartObject("string");
				foreach (KeyValuePair<string, string> kv in strings)
				{
					writer.WriteString(kv.Key, kv.Value);
				}
				writer.WriteEndObject();
				writer.WriteEndObject();
			}
		}

		private static void Remove(string key)
		{
			Load();
			ints.Remove(key);
			floats.Remove(key);
			strings.Remove(key);
		}

		/// <summary>
		/// Reads the file when it has not been read from the current path yet.
		/// </summary>
		private static void Load()
		{
			string path = FilePath;
			if (path == loadedPath)
			{
				return;
			}
			loadedPath = path;
			ints.Clear();
			floats.Clear();
			strings.Clear();
			if (!File.Exists(path))
			{
				return;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				JsonElement root = doc.RootElement;
				if (root.TryGetProperty("int", out JsonElement intSection))
				{
					foreach (JsonProperty p in intSection.EnumerateObject())
					{
						ints[p.Name] = p.Value.GetInt32();
					}
				}
				if (root.TryGetProperty("float", out JsonElement floatSection))
				{
					foreach (JsonProperty p in floatSection.EnumerateObject())
					{
						floats[p.Name] = p.Value.GetSingle();
					}
				}
				if (root.TryGetProperty("string", out JsonElement stringSection))
				{
					foreach (JsonProperty p in stringSection.EnumerateObject())
					{
						strings[p.Name] = p.Value.GetString();
					}
				}
			}
		}
	}
}
