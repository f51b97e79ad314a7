// Stand-in for the Unity engine (UnityEngine.Object): names, identity, Instantiate and Destroy.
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

		public static Object Instantiate(Object original)
		{
			if (original is Component comp)
			{
				return GameObject.CloneTree(comp.gameObject).GetComponent(comp.GetType());
			}
			return GameObject.CloneTree((GameObject)original);
		}

		/// <summary>
		/// Destroys the object at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.ScheduleDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			obj.DestroyNow();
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
