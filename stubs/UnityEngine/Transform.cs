// Stand-in for the Unity engine: Transform, the hierarchy with local and world maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each transform's local position, rotation and scale, its parent and child list, and
	/// its place in the engine's root list, and works out world values by walking up the parents;
	/// reparenting also carries the asset flag through the subtree and activates or deactivates the
	/// object when its active state changes.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		private readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		private Vector3 localPos;
		private Quaternion localRot = Quaternion.identity;
		private Vector3 localScl = Vector3.one;
		// The angles last set, returned while the rotation is unchanged, as the engine does.
		private Vector3? eulerHint = Vector3.zero;

		public Transform parent { get { return parentTransform; } }
		public int childCount { get { return children.Count; } }

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; eulerHint = null; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return eulerHint ?? localRot.eulerAngles; }
			set { localRot = Quaternion.Euler(value); eulerHint = value; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return IsParentUnrotated() ? localEulerAngles : rotation.eulerAngles; }
			set
			{
				if (IsParentUnrotated())
				{
					localEulerAngles = value;
				}
				else
				{
					rotation = Quaternion.Euler(value);
				}
			}
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		private bool IsParentUnrotated()
		{
			for (Transform t = parentTransform; t != null; t = t.parentTransform)
			{
				Quaternion q = t.localRot;
				if (System.Math.Abs(q.x) > 1e-6f || System.Math.Abs(q.y) > 1e-6f || System.Math.Abs(q.z) > 1e-6f)
				{
					return false;
				}
			}
			return true;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform == null ? v : parentTransform.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null)
			{
				p = parentTransform.InverseTransformPoint(p);
			}
			Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		private static float Div(float a, float b)
		{
			return b == 0 ? 0 : a / b;
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (!worldPositionStays)
			{
				SetParentInternal(newParent);
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 euler = eulerAngles;
			Vector3 scale = lossyScale;
			SetParentInternal(newParent);
			position = pos;
			if (IsParentUnrotated())
			{
				localEulerAngles = euler;
			}
			else
			{
				rotation = rot;
			}
			Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
			localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}

		internal void SetParentInternal(Transform newParent)
		{
			if (newParent == parentTransform)
			{
				return;
			}
			bool wasActive = gameObject != null && gameObject.activeInHierarchy;
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			else
			{
				Engine.roots.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
				// A child placed under an asset stays out of the scene, and one under a scene
				// object joins it.
				SetAsset(this, newParent.gameObject.isAsset);
			}
			else if (gameObject != null && !gameObject.isAsset)
			{
				Engine.roots.Add(this);
			}
			if (gameObject == null)
			{
				return;
			}
			bool isActive = gameObject.activeInHierarchy;
			if (!wasActive && isActive)
			{
				Engine.Activate(gameObject);
			}
			else if (wasActive && !isActive)
			{
				Engine.Deactivate(gameObject);
			}
		}

		private static void SetAsset(Transform t, bool isAsset)
		{
			if (t.gameObject.isAsset == isAsset)
			{
				return;
			}
			t.gameObject.isAsset = isAsset;
			foreach (Transform c in t.children)
			{
				SetAsset(c, isAsset);
			}
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// Finds a child by name, or by a path of names such as "Front/LeftDoor", inactive ones too.
		/// </summary>
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in current.children)
				{
					if (c.name == part)
					{
						next = c;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		/// <summary>
		/// A transform with no parent is left where it is in this stub, unlike Unity, which moves a
		/// root object to the end of the scene's list of root objects.
		/// </summary>
		public void SetAsLastSibling()
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
				parentTransform.children.Add(this);
			}
		}

		public bool IsChildOf(Transform other)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
			{
				if (t == other)
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}

		/// <summary>
		/// Takes over the hierarchy place of another transform (a RectTransform replacing a plain one).
		/// </summary>
		internal void ReplaceWith(Transform replacement)
		{
			replacement.CopyFrom(this);
			replacement.parentTransform = parentTransform;
			if (parentTransform != null)
			{
				parentTransform.children[parentTransform.children.IndexOf(this)] = replacement;
			}
			else if (Engine.roots.Contains(this))
			{
				Engine.roots[Engine.roots.IndexOf(this)] = replacement;
			}
			foreach (Transform c in children)
			{
				c.parentTransform = replacement;
				replacement.children.Add(c);
			}
			children.Clear();
		}

		internal virtual void CopyFrom(Transform other)
		{
			localPos = other.localPos;
			localRot = other.localRot;
			localScl = other.localScl;
			eulerHint = other.eulerHint;
		}

		internal override Component CloneComponent()
		{
			throw new System.InvalidOperationException("Transforms are copied with their GameObject.");
		}
	}
}
