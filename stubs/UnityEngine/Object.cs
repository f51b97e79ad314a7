// Stand-in for the Unity engine (UnityEngine.Object): names, identity, Instantiate and Destroy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Base of every engine object. A destroyed object compares equal to null, as in the engine.
	/// </summary>
	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		private static bool IsNull(Object obj)
		{
			return ReferenceEquals(obj, null) || obj.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a);
			bool bn = IsNull(b);
			if (an || bn)
			{
				return an && bn;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : (other == null && IsNull(this));
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>
		/// Clones a GameObject tree (or the tree of a component, returning the clone's component),
		/// remapping references inside the tree to their copies.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			T clone = Instantiate(original);
			GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
			go?.transform.SetParent(parent, false);
			return clone;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			if (original is GameObject go)
			{
				return GameObject.CloneTree(go);
			}
			if (original is Component comp)
			{
				GameObject clone = GameObject.CloneTree(comp.gameObject);
				return clone.GetComponent(comp.GetType());
			}
			Object copy = (Object)original.MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float delay)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.ScheduleDestroy(obj, delay);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			obj.DestroyNow();
		}

		public static void DontDestroyOnLoad(Object obj)
		{
		}

		/// <summary>
		/// Marks the object destroyed; GameObjects and components override this to tear down.
		/// </summary>
		internal virtual void DestroyNow()
		{
			destroyed = true;
		}
	}
}
