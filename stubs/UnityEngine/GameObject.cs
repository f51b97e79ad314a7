// Stand-in for the Unity engine: GameObject, its components, activation and the scene's roots.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComponent;
		private bool activeFlag = true;
		/// <summary>True for the objects of a loaded asset: they sit outside the scene and get no messages.</summary>
		internal bool isAsset;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] types) : this(name, false)
		{
			foreach (Type t in types)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			this.isAsset = isAsset;
			transformComponent = new Transform();
			transformComponent.Attach(this);
			components.Add(transformComponent);
			if (!isAsset)
			{
				Engine.roots.Add(transformComponent);
			}
		}

		public Transform transform { get { return transformComponent; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				return !destroyed && activeFlag && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (activeFlag == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeFlag = value;
			if (!was && activeInHierarchy)
			{
				Engine.Activate(this);
			}
			else if (was && !activeInHierarchy)
			{
				Engine.Deactivate(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				// A RectTransform takes the place of the plain Transform.
				Transform replacement = (Transform)Activator.CreateInstance(type, true);
				replacement.Attach(this);
				transformComponent.ReplaceWith(replacement);
				components[components.IndexOf(transformComponent)] = replacement;
				transformComponent = replacement;
				return replacement;
			}
			Component comp = (Component)Activator.CreateInstance(type, true);
			AddExisting(comp);
			if (!isAsset && activeInHierarchy)
			{
				Engine.Awaken(comp);
			}
			return comp;
		}

		internal void AddExisting(Component comp)
		{
			comp.Attach(this);
			components.Add(comp);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T t)
				{
					list.Add(t);
				}
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeSelf)
			{
				return;
			}
			list.AddRange(go.GetComponents<T>());
			for (int i = 0; i < go.transform.childCount; i++)
			{
				Collect(go.transform.GetChild(i).gameObject, includeInactive, list);
			}
		}

		/// <summary>
		/// Finds an active object of the scene by name.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (Transform root in Engine.roots.ToArray())
			{
				GameObject found = FindInTree(root, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private static GameObject FindInTree(Transform t, string name)
		{
			if (!t.gameObject.activeSelf)
			{
				return null;
			}
			// The name is compared whole against each object's own name, unlike Unity, where a
			// name containing '/' is followed as a path down the hierarchy; here such a name finds
			// an object only if its own name holds the slash.
			if (t.name == name)
			{
				return t.gameObject;
			}
			for (int i = 0; i < t.childCount; i++)
			{
				GameObject found = FindInTree(t.GetChild(i), name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			for (int i = transformComponent.childCount - 1; i >= 0; i--)
			{
				transformComponent.GetChild(i).gameObject.DestroyNow();
			}
			foreach (Component c in components.ToArray())
			{
				if (c != transformComponent)
				{
					c.DestroyNow();
				}
			}
			transformComponent.SetParentInternal(null);
			Engine.roots.Remove(transformComponent);
			transformComponent.destroyed = true;
			destroyed = true;
		}

		/// <summary>
		/// Deep copy of a tree for Instantiate: components are copied field by field, and fields
		/// that point into the original tree are pointed at the copies.
		/// </summary>
		internal static GameObject CloneTree(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CopyNode(original, null, map);
			foreach (Object copy in map.Values)
			{
				if (copy is Component comp && !(comp is Transform))
				{
					Remap(comp, map);
				}
			}
			if (clone.activeInHierarchy)
			{
				Engine.Activate(clone);
			}
			return clone;
		}

		private static GameObject CopyNode(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			// A child is made as an asset so that it does not join the scene's roots before it is
			// placed under its parent.
			GameObject go = new GameObject(src.name, parent != null);
			go.isAsset = false;
			go.layer = src.layer;
			go.tag = src.tag;
			go.activeFlag = src.activeFlag;
			map[src] = go;
			if (src.transformComponent.GetType() != typeof(Transform))
			{
				go.AddComponent(src.transformComponent.GetType());
			}
			go.transformComponent.CopyFrom(src.transformComponent);
			map[src.transformComponent] = go.transformComponent;
			if (parent != null)
			{
				go.transformComponent.SetParentInternal(parent);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component copy = c.CloneComponent();
				go.AddExisting(copy);
				map[c] = copy;
			}
			for (int i = 0; i < src.transformComponent.childCount; i++)
			{
				CopyNode(src.transformComponent.GetChild(i).gameObject, go.transformComponent, map);
			}
			return go;
		}

		private static void Remap(Component comp, Dictionary<Object, Object> map)
		{
			for (Type t = comp.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				// Every instance field is checked, private ones included, unlike Unity, whose
				// Instantiate copies and remaps only serialized fields.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsValueType || f.FieldType == typeof(string))
					{
						continue;
					}
					object value = f.GetValue(comp);
					// Only single references and generic lists are remapped; references held in
					// arrays keep pointing into the original tree, unlike Unity, which remaps
					// serialized arrays of objects as it does lists.
					if (value is Object obj && map.TryGetValue(obj, out Object mapped))
					{
						f.SetValue(comp, mapped);
					}
					else if (value is System.Collections.IList list && !(value is Array) && f.FieldType.IsGenericType)
					{
						System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
						foreach (object item in list)
						{
							copy.Add(item is Object o && map.TryGetValue(o, out Object m) ? m : item);
						}
						f.SetValue(comp, copy);
					}
				}
			}
		}
	}
}
