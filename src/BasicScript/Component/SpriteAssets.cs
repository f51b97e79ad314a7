using System.Collections.Generic;
using UnityEngine;

namespace BasicScript.Component
{
	/// <summary>
	/// A named list of sprites on a prefab (top icons, tyres, photos...), looked up by sprite name.
	/// </summary>
	public class SpriteAssets : MonoBehaviour
	{
		public SpriteAssetsData data = new SpriteAssetsData();
	}

	/// <summary>
	/// The sprites that a SpriteAssets holds.
	/// </summary>
	public class SpriteAssetsData
	{
		public List<Sprite> sprites = new List<Sprite>();
	}
}
