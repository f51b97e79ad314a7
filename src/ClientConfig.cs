using UnityEngine;

namespace Game
{
	/// <summary>
	/// Where the asset bundles are and which platform the game runs as.
	/// </summary>
	public static class ClientConfig
	{
		public static PlatformType PLATFORM = PlatformType.PC;

		/// <summary>
		/// The file of an asset bundle, e.g. "prefabs/ui/scene/mainview" under the streaming
		/// assets folder.
		/// </summary>
		public static string GetPath(string bundleName)
		{
			return Application.streamingAssetsPath + "/" + bundleName;
		}
	}
}
