// Stand-in for the Unity engine: Application (paths, language, OpenURL), SystemLanguage and Random.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese,
		ChineseSimplified,
		ChineseTraditional,
		Danish,
		Dutch,
		English,
		Finnish,
		French,
		German,
		Indonesian,
		Italian,
		Japanese,
		Korean,
		Portuguese,
		Russian,
		Spanish,
		Swedish,
		Turkish,
		Unknown,
	}

	/// <summary>
	/// The running application: where its files are, the user's language, and opening links.
	/// </summary>
	public static class Application
	{
		private static string persistentPath;

		/// <summary>The folder of the bundle files: StreamingAssets beside the program.</summary>
		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		/// <summary>
		/// The folder of saved data (PlayerPrefs): PersistentData beside the program unless the
		/// host sets another.
		/// </summary>
		public static string persistentDataPath
		{
			get { return persistentPath ?? Path.Combine(AppContext.BaseDirectory, "PersistentData"); }
			set { persistentPath = value; }
		}

		/// <summary>
		/// The language of the current UI culture; English for the invariant culture, Unknown for a
		/// language the engine does not name.
		/// </summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo culture = CultureInfo.CurrentUICulture;
				switch (culture.TwoLetterISOLanguageName)
				{
					case "iv":
					case "en":
						return SystemLanguage.English;
					case "zh":
						string tag = culture.Name;
						return tag.Contains("Hant") || tag.EndsWith("TW") || tag.EndsWith("HK") || tag.EndsWith("MO")
							? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
					case "da":
						return SystemLanguage.Danish;
					case "nl":
						return SystemLanguage.Dutch;
					case "fi":
						return SystemLanguage.Finnish;
					case "fr":
						return SystemLanguage.French;
					case "de":
						return SystemLanguage.German;
					case "id":
						return SystemLanguage.Indonesian;
					case "it":
						return SystemLanguage.Italian;
					case "ja":
						return SystemLanguage.Japanese;
					case "ko":
						return SystemLanguage.Korean;
					case "pt":
						return SystemLanguage.Portuguese;
					case "ru":
						return SystemLanguage.Russian;
					case "es":
						return SystemLanguage.Spanish;
					case "sv":
						return SystemLanguage.Swedish;
					case "tr":
						return SystemLanguage.Turkish;
					default:
						return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>
		/// There is no browser here: the link is written to the log.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}
	}

	/// <summary>
	/// The engine's random numbers.
	/// </summary>
	public static class Random
	{
		private static readonly System.Random generator = new System.Random();

		/// <summary>A number from 0 to 1, both included.</summary>
		public static float value
		{
			get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); }
		}

		/// <summary>A whole number from min (included) to max (excluded); min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			// Reversed bounds: still min included and max excluded.
			return min < max ? generator.Next(min, max) : generator.Next(max + 1, min + 1);
		}

		/// <summary>A number from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
