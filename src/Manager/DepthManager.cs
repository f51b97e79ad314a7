using Game.Component;
using Game.Core;

namespace Game.Manager
{
	/// <summary>
	/// Holds the root depth nodes of the scene, distant and storage box layers, which items join
	/// when they are put on a layer, and sorts them.
	/// </summary>
	public class DepthManager : Singleton<DepthManager>
	{
		private DepthSystem sceneLayer;
		private DepthSystem distLayer;
		private DepthSystem storageBoxLayer;

		/// <summary>
		/// Drops the layers of the last map.
		/// </summary>
		public void Clear()
		{
			sceneLayer = null;
			distLayer = null;
			storageBoxLayer = null;
		}

		public void Init(DepthSystem scene, DepthSystem dist, DepthSystem storageBox)
		{
			sceneLayer = scene;
			distLayer = dist;
			storageBoxLayer = storageBox;
		}

		public void SortSceneLayer(bool deep)
		{
			sceneLayer.SortSelf(deep);
		}

		public void SortDistLayer(bool deep)
		{
			distLayer.SortSelf(deep);
		}

		public void SortStorageBoxLayer(bool deep)
		{
			storageBoxLayer.SortSelf(deep);
		}

		/// <summary>
		/// Moves node (out of any parent) onto the scene layer, in front of the other items of its
		/// list there.
		/// </summary>
		public void AddToSceneLayer(DepthSystem node, DepthType depthType)
		{
			sceneLayer.AddChildNode(node, depthType, false);
		}

		public void AddToDistLayer(DepthSystem node, DepthType depthType)
		{
			distLayer.AddChildNode(node, depthType, false);
		}

		public void AddToStorageBoxLayer(DepthSystem node, DepthType depthType)
		{
			storageBoxLayer.AddChildNode(node, depthType, false);
		}
	}
}
