// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour with coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		private GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner == null ? null : owner.transform; } }

		public override string name
		{
			get { return owner == null ? base.name : owner.name; }
			set { if (owner != null) owner.name = value; else base.name = value; }
		}

		internal virtual void Attach(GameObject go)
		{
			owner = go;
		}

		/// <summary>
		/// A field-by-field copy for Instantiate; subclasses copy what a shallow copy would share.
		/// </summary>
		internal virtual Component CloneComponent()
		{
			Component copy = (Component)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			if (this is Transform)
			{
				owner.DestroyNow();
				return;
			}
			Engine.OnComponentDestroyed(this);
			destroyed = true;
			owner.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;

		public bool isActiveAndEnabled { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	/// <summary>
	/// Scripts. The engine stand-in calls Awake, Start, Update, LateUpdate, OnDestroy and the
	/// trigger messages by name, as the engine does, and runs the coroutines each frame.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		internal override Component CloneComponent()
		{
			MonoBehaviour copy = (MonoBehaviour)base.CloneComponent();
			copy.awoken = false;
			copy.started = false;
			copy.coroutines = new List<Coroutine>();
			return copy;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step(Coroutine.Phase.Update);
			return co;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines)
			{
				co.done = true;
			}
			coroutines.Clear();
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	/// <summary>
	/// An asynchronous operation such as loading an asset bundle; a coroutine that yields it
	/// resumes once isDone.
	/// </summary>
	public class AsyncOperation
	{
		public virtual bool isDone { get { return true; } }
	}

	/// <summary>
	/// A running coroutine: a stack of enumerators and what the top one waits for.
	/// </summary>
	public sealed class Coroutine
	{
		internal enum Phase
		{
			Update,
			EndOfFrame,
		}

		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private readonly MonoBehaviour owner;
		private object waitFor;
		private float resumeTime;
		private int lastFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		private bool Waiting(Phase phase)
		{
			switch (waitFor)
			{
				case null:
					return false;
				case WaitForSeconds _:
					return Time.time < resumeTime;
				case WaitForEndOfFrame _:
					return phase != Phase.EndOfFrame;
				case AsyncOperation op:
					return !op.isDone;
				default:
					return false;
			}
		}

		/// <summary>
		/// Runs the coroutine until its next yield, if what it waits for is over.
		/// </summary>
		internal void Step(Phase phase)
		{
			if (done || Waiting(phase) || (phase == Phase.EndOfFrame && !(waitFor is WaitForEndOfFrame))
				|| (phase == Phase.Update && lastFrame == Time.frameCount))
			{
				return;
			}
			lastFrame = Time.frameCount;
			waitFor = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					stack.Clear();
					break;
				}
				if (!moved)
				{
					stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waitFor = current;
				if (current is WaitForSeconds wait)
				{
					resumeTime = Time.time + wait.seconds;
				}
				if (!Waiting(phase) && current != null && !(current is WaitForEndOfFrame))
				{
					continue;
				}
				return;
			}
			done = true;
			owner.coroutines.Remove(this);
		}
	}
}
