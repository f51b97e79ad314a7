using System.Collections.Generic;
using Game.Const;
using UnityEngine;

namespace Game.Component
{
	/// <summary>
	/// A node of the z-order tree. Each layer (scene, distant, storage box) has a root node over its
	/// Transform, and each item a node over itself; a child item's node sits in one of its parent's
	/// four lists, by DepthType. Sorting gives every item of a tree its world z (smaller z is
	/// nearer the camera). Going out from a node towards the camera come its Ahead children, then
	/// its Front children; going away from the camera its Behind children, then its Back children.
	/// Neighbours are ZAxisConst.ITEM_GAP apart, and each child takes the room its own stack needs
	/// (frontThickness and backThickness), so children always sort with their parents and the items'
	/// Front and Back masks close each stack (BaseItem.UpdateFrontDepth / UpdateBackDepth).
	/// Every list is kept in drawing order, farthest from the camera first: a node added last is
	/// drawn in front of the others of its list, so an item dropped on a layer or a platform comes
	/// on top, and adding the saved lists back in order gives the same order. Hand-held children
	/// stay in front of the other children of their list.
	/// </summary>
	public class DepthSystem
	{
		/// <summary>The item of this node; null for a layer root.</summary>
		public BaseItem item;

		/// <summary>The layer Transform of a root node; null for an item node.</summary>
		public Transform root;

		/// <summary>The node this one is a child of; null for a root or a loose item.</summary>
		public DepthSystem parentNode;

		/// <summary>The list of parentNode this node is in.</summary>
		public DepthType depthType;

		/// <summary>The item is held in a character's hand.</summary>
		public bool isHandTake;

		public List<DepthSystem> frontNodes = new List<DepthSystem>();
		public List<DepthSystem> aheadNodes = new List<DepthSystem>();
		public List<DepthSystem> behindNodes = new List<DepthSystem>();
		public List<DepthSystem> backNodes = new List<DepthSystem>();

		/// <summary>How far the Ahead and Front children reach in front of the item, as of the last sort.</summary>
		public float frontThickness;

		/// <summary>How far the Behind and Back children reach behind the item, as of the last sort.</summary>
		public float backThickness;

		/// <summary>
		/// Root node of a layer; its children are laid out from the layer's z.
		/// </summary>
		public DepthSystem(Transform root)
		{
			this.root = root;
		}

		public DepthSystem(BaseItem item)
		{
			this.item = item;
		}

		/// <summary>
		/// The root of the tree this node is in (the node itself when it has no parent).
		/// </summary>
		public DepthSystem baseNode
		{
			get
			{
				DepthSystem node = this;
				while (node.parentNode != null)
				{
					node = node.parentNode;
				}
				return node;
			}
		}

		/// <summary>
		/// Moves child into this node's list for depthType, in front of the others there (but behind
		/// the hand-held ones, unless it is hand-held too). It takes no z until the tree is sorted.
		/// </summary>
		public void AddChildNode(DepthSystem child, DepthType depthType, bool isHandTake)
		{
			child.RemoveFromParent();

			List<DepthSystem> nodes = GetNodes(depthType);
			int index = nodes.Count;
			if (!isHandTake)
			{
				while (index > 0 && nodes[index - 1].isHandTake)
				{
					index--;
				}
			}
			nodes.Insert(index, child);

			child.parentNode = this;
			child.depthType = depthType;
			child.isHandTake = isHandTake;
		}

		public void RemoveFromParent()
		{
			if (parentNode != null)
			{
				parentNode.GetNodes(depthType).Remove(this);
				parentNode = null;
				isHandTake = false;
			}
		}

		/// <summary>
		/// Sorts the whole tree this node is in.
		/// </summary>
		public void SortBaseNode()
		{
			baseNode.SortSelf(true);
		}

		/// <summary>
		/// Lays out this node's children from its own z. With deep, each child's stack is laid out
		/// again too; without, the children keep their stacks (which move with them, being their
		/// Transform children) and only their places are set.
		/// </summary>
		public void SortSelf(bool deep)
		{
			Measure(deep);
			float z = root != null ? root.position.z : item.transform.position.z;
			PlaceChildren(z, deep);
			if (item != null)
			{
				item.UpdateFrontDepth();
				item.UpdateBackDepth();
			}
		}

		private List<DepthSystem> GetNodes(DepthType depthType)
		{
			switch (depthType)
			{
				case DepthType.Front:
					return frontNodes;
				case DepthType.Ahead:
					return aheadNodes;
				case DepthType.Behind:
					return behindNodes;
				default:
					return backNodes;
			}
		}

		private void Measure(bool deep)
		{
			frontThickness = MeasureNodes(aheadNodes, deep) + MeasureNodes(frontNodes, deep);
			backThickness = MeasureNodes(behindNodes, deep) + MeasureNodes(backNodes, deep);
		}

		private static float MeasureNodes(List<DepthSystem> nodes, bool deep)
		{
			float thickness = 0;
			for (int i = 0; i < nodes.Count; i++)
			{
				if (deep)
				{
					nodes[i].Measure(true);
				}
				thickness += ZAxisConst.ITEM_GAP + nodes[i].frontThickness + nodes[i].backThickness;
			}
			return thickness;
		}

		private void PlaceChildren(float z, bool deep)
		{
			// In front: the lists run from the node outward.
			float cursor = z;
			for (int i = 0; i < aheadNodes.Count; i++)
			{
				cursor = PlaceInFront(aheadNodes[i], cursor, deep);
			}
			for (int i = 0; i < frontNodes.Count; i++)
			{
				cursor = PlaceInFront(frontNodes[i], cursor, deep);
			}

			// Behind: the lists run from the far end in towards the node.
			cursor = z;
			for (int i = behindNodes.Count - 1; i >= 0; i--)
			{
				cursor = PlaceBehind(behindNodes[i], cursor, deep);
			}
			for (int i = backNodes.Count - 1; i >= 0; i--)
			{
				cursor = PlaceBehind(backNodes[i], cursor, deep);
			}
		}

		/// <summary>
		/// Puts node's stack just in front of cursor and returns the z of its front edge.
		/// </summary>
		private static float PlaceInFront(DepthSystem node, float cursor, bool deep)
		{
			float z = cursor - ZAxisConst.ITEM_GAP - node.backThickness;
			node.Place(z, deep);
			return z - node.frontThickness;
		}

		/// <summary>
		/// Puts node's stack just behind cursor and returns the z of its back edge.
		/// </summary>
		private static float PlaceBehind(DepthSystem node, float cursor, bool deep)
		{
			float z = cursor + ZAxisConst.ITEM_GAP + node.frontThickness;
			node.Place(z, deep);
			return z + node.backThickness;
		}

		/// <summary>
		/// Sets this item's world z, lays out its children when deep, and puts its masks around its
		/// stack.
		/// </summary>
		private void Place(float z, bool deep)
		{
			Transform trans = item.transform;
			Vector3 position = trans.position;
			trans.position = new Vector3(position.x, position.y, z);
			if (deep)
			{
				PlaceChildren(z, true);
			}
			item.UpdateFrontDepth();
			item.UpdateBackDepth();
		}
	}
}
