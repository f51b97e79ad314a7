// Stand-in for the Unity engine's 2D physics: colliders, rigidbodies, ray, point and box queries, and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A 2D collision shape on a GameObject. Its world shape follows the object's transform
	/// (position, z-rotation, lossy scale, flips). Queries and triggers see only enabled
	/// colliders on active objects of the scene.
	/// </summary>
	public abstract class Collider2D : Behaviour
	{
		protected Collider2D()
		{
			Physics2D.StartStepping();
		}

		private bool trigger;

		/// <summary>
		/// Changing it rebuilds the shape, as in the engine: the collider's trigger contacts end
		/// (OnTriggerExit2D) and those that still overlap begin again at the next physics step.
		/// </summary>
		public bool isTrigger
		{
			get { return trigger; }
			set
			{
				if (trigger != value)
				{
					trigger = value;
					Physics2D.EndContacts(this);
				}
			}
		}

		/// <summary>The shape's centre in the object's local space.</summary>
		public Vector2 offset { get; set; }

		/// <summary>The world-space box around the shape (z at the object's position, depth 0).</summary>
		public Bounds bounds
		{
			get
			{
				Vector2[] points = WorldPoints();
				Vector2 min = points[0];
				Vector2 max = points[0];
				foreach (Vector2 p in points)
				{
					min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
					max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
				}
				Vector3 center = new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, transform.position.z);
				return new Bounds(center, new Vector3(max.x - min.x, max.y - min.y, 0));
			}
		}

		/// <summary>
		/// The corners of the shape in world space (x and y of the transformed local points).
		/// </summary>
		internal abstract Vector2[] WorldPoints();

		/// <summary>
		/// The rigidbody the collider moves with: one on its own object or the nearest ancestor.
		/// </summary>
		internal Rigidbody2D AttachedBody()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
				if (body != null)
				{
					return body;
				}
			}
			return null;
		}

		/// <summary>
		/// A destroyed collider ends its trigger contacts first, while it can still be read.
		/// </summary>
		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			Physics2D.EndContacts(this);
			base.DestroyNow();
		}
	}

	/// <summary>
	/// A rectangle of the given size around offset, in the object's local space.
	/// </summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override Vector2[] WorldPoints()
		{
			float hx = size.x * 0.5f;
			float hy = size.y * 0.5f;
			Transform t = transform;
			return new Vector2[]
			{
				t.TransformPoint(new Vector3(offset.x - hx, offset.y - hy, 0)),
				t.TransformPoint(new Vector3(offset.x + hx, offset.y - hy, 0)),
				t.TransformPoint(new Vector3(offset.x + hx, offset.y + hy, 0)),
				t.TransformPoint(new Vector3(offset.x - hx, offset.y + hy, 0)),
			};
		}
	}

	public enum RigidbodyType2D
	{
		Dynamic,
		Kinematic,
	}

	/// <summary>
	/// Makes the colliders on its object and below one body, which takes part in trigger
	/// contacts. Bodies are not moved by the stand-in (no gravity or forces).
	/// </summary>
	public class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
	}

	/// <summary>
	/// One result of a 2D query: the collider hit and the world point of the hit.
	/// </summary>
	public struct RaycastHit2D
	{
		private readonly Collider2D hitCollider;
		private readonly Vector2 hitPoint;
		/// <summary>How far along the query the hit lies, for sorting.</summary>
		internal readonly float distance;

		internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
		{
			hitCollider = collider;
			hitPoint = point;
			this.distance = distance;
		}

		public Collider2D collider { get { return hitCollider; } }
		public Vector2 point { get { return hitPoint; } }
		public Transform transform { get { return hitCollider == null ? null : hitCollider.transform; } }
	}

	/// <summary>
	/// The 2D physics queries, and the per-frame trigger contacts (run before Update). All
	/// layers collide with each other; queries see triggers too, and a query that starts inside
	/// a collider hits it at distance 0.
	/// </summary>
	public static class Physics2D
	{
		private const float Epsilon = 1e-5f;

		/// <summary>A trigger contact between two colliders, with the body objects told of it.</summary>
		private sealed class Contact
		{
			public Collider2D a;
			public Collider2D b;
			public GameObject aBody;
			public GameObject bBody;
		}

		/// <summary>A collider seen by a query or the trigger step, with its world shape.</summary>
		private sealed class Entry
		{
			public Collider2D collider;
			public int order;
			public Vector2[] hull;
			public Vector2 min;
			public Vector2 max;
		}

		private static readonly List<Contact> contacts = new List<Contact>();
		private static bool stepping;

		/// <summary>
		/// Hooks the trigger step into the frame loop; called when the first collider is made.
		/// </summary>
		internal static void StartStepping()
		{
			if (!stepping)
			{
				stepping = true;
				Engine.BeforeUpdate += Step;
			}
		}

		/// <summary>
		/// The first hit of RaycastAll, or an empty hit (collider null).
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
			return hits.Length > 0 ? hits[0] : default(RaycastHit2D);
		}

		/// <summary>
		/// Every collider on the layers of layerMask that the ray from origin along direction
		/// meets within distance, nearest first. A zero direction or distance asks what lies
		/// under the point origin.
		/// </summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			return Cast(origin, null, direction, distance, layerMask);
		}

		/// <summary>
		/// Every collider on the layers of layerMask that a box of the given size, turned by
		/// angle degrees and centred on origin, meets as it moves along direction for distance,
		/// nearest first; with a zero direction, the colliders that overlap the box. The point of
		/// a hit is the box centre if that lies inside the collider, otherwise the collider's
		/// point nearest to it.
		/// </summary>
		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
		{
			float rad = angle * Mathf.PI / 180f;
			float c = Mathf.Cos(rad);
			float s = Mathf.Sin(rad);
			float hx = size.x * 0.5f;
			float hy = size.y * 0.5f;
			Vector2[] box = new Vector2[]
			{
				new Vector2(-hx * c + hy * s, -hx * s - hy * c),
				new Vector2(hx * c + hy * s, hx * s - hy * c),
				new Vector2(hx * c - hy * s, hx * s + hy * c),
				new Vector2(-hx * c - hy * s, -hx * s + hy * c),
			};
			return Cast(origin, box, direction, distance, layerMask);
		}

		/// <summary>
		/// Casts the point origin (or the shape around it) against each collider's hull, grown by
		/// the shape, and sorts the hits by distance, then by world z (smaller first), then later
		/// colliders in scene order first.
		/// </summary>
		private static RaycastHit2D[] Cast(Vector2 origin, Vector2[] shape, Vector2 direction, float distance, int layerMask)
		{
			float length = direction.magnitude;
			Vector2 dir = length > 1e-12f ? direction / length : Vector2.zero;
			float maxT = length > 1e-12f ? Mathf.Max(distance, 0f) : 0f;
			List<KeyValuePair<RaycastHit2D, Entry>> found = new List<KeyValuePair<RaycastHit2D, Entry>>();
			foreach (Entry e in Colliders())
			{
				if ((layerMask & (1 << e.collider.gameObject.layer)) == 0)
				{
					continue;
				}
				Vector2[] target = shape == null ? e.hull : Hull(MinkowskiSum(e.hull, shape));
				if (target.Length < 3 || !CastHull(target, origin, dir, maxT, out float t))
				{
					continue;
				}
				Vector2 at = origin + dir * t;
				Vector2 point = shape == null || Inside(e.hull, at) ? at : ClosestPoint(e.hull, at);
				found.Add(new KeyValuePair<RaycastHit2D, Entry>(new RaycastHit2D(e.collider, point, t), e));
			}
			found.Sort((x, y) =>
			{
				int byDistance = x.Key.distance.CompareTo(y.Key.distance);
				if (byDistance != 0)
				{
					return byDistance;
				}
				int byZ = x.Value.collider.transform.position.z.CompareTo(y.Value.collider.transform.position.z);
				if (byZ != 0)
				{
					return byZ;
				}
				return y.Value.order.CompareTo(x.Value.order);
			});
			return found.ConvertAll(p => p.Key).ToArray();
		}

		/// <summary>
		/// The enabled colliders on active scene objects, in scene order, with their world hulls.
		/// </summary>
		private static List<Entry> Colliders()
		{
			List<Entry> list = new List<Entry>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				foreach (Collider2D c in go.GetComponents<Collider2D>())
				{
					if (!c.enabled)
					{
						continue;
					}
					Vector2[] hull = Hull(c.WorldPoints());
					Entry e = new Entry { collider = c, order = list.Count, hull = hull };
					if (hull.Length > 0)
					{
						e.min = hull[0];
						e.max = hull[0];
						foreach (Vector2 p in hull)
						{
							e.min = new Vector2(Mathf.Min(e.min.x, p.x), Mathf.Min(e.min.y, p.y));
							e.max = new Vector2(Mathf.Max(e.max.x, p.x), Mathf.Max(e.max.y, p.y));
						}
					}
					list.Add(e);
				}
			}
			return list;
		}

		/// <summary>
		/// One frame of trigger contacts: pairs that stopped overlapping (or whose collider went
		/// away) get OnTriggerExit2D, new overlapping pairs get OnTriggerEnter2D. A pair counts
		/// when at least one is a trigger, at least one belongs to a body, and the two do not
		/// belong to the same body.
		/// </summary>
		private static void Step()
		{
			List<Entry> entries = Colliders();
			Rigidbody2D[] bodies = new Rigidbody2D[entries.Count];
			for (int i = 0; i < entries.Count; i++)
			{
				bodies[i] = entries[i].collider.AttachedBody();
			}
			List<KeyValuePair<int, int>> current = new List<KeyValuePair<int, int>>();
			for (int i = 0; i < entries.Count; i++)
			{
				for (int j = i + 1; j < entries.Count; j++)
				{
					if (Qualifies(entries[i], entries[j], bodies[i], bodies[j]))
					{
						current.Add(new KeyValuePair<int, int>(i, j));
					}
				}
			}
			foreach (Contact contact in contacts.ToArray())
			{
				bool still = current.Exists(p => Same(contact, entries[p.Key].collider, entries[p.Value].collider));
				if (!still && contacts.Remove(contact))
				{
					SendExit(contact);
				}
			}
			foreach (KeyValuePair<int, int> pair in current)
			{
				Collider2D a = entries[pair.Key].collider;
				Collider2D b = entries[pair.Value].collider;
				if (a.destroyed || b.destroyed || contacts.Exists(c => Same(c, a, b)))
				{
					continue;
				}
				Contact contact = new Contact
				{
					a = a,
					b = b,
					aBody = bodies[pair.Key] == null ? null : bodies[pair.Key].gameObject,
					bBody = bodies[pair.Value] == null ? null : bodies[pair.Value].gameObject,
				};
				contacts.Add(contact);
				Send(a, contact.aBody, "OnTriggerEnter2D", b);
				Send(b, contact.bBody, "OnTriggerEnter2D", a);
			}
		}

		private static bool Qualifies(Entry x, Entry y, Rigidbody2D bx, Rigidbody2D by)
		{
			if (!x.collider.isTrigger && !y.collider.isTrigger)
			{
				return false;
			}
			if (bx == null && by == null)
			{
				return false;
			}
			if (bx != null && ReferenceEquals(bx, by))
			{
				return false;
			}
			if (x.hull.Length < 3 || y.hull.Length < 3)
			{
				return false;
			}
			if (x.max.x < y.min.x || y.max.x < x.min.x || x.max.y < y.min.y || y.max.y < x.min.y)
			{
				return false;
			}
			return Overlap(x.hull, y.hull);
		}

		private static bool Same(Contact c, Collider2D a, Collider2D b)
		{
			return (ReferenceEquals(c.a, a) && ReferenceEquals(c.b, b)) || (ReferenceEquals(c.a, b) && ReferenceEquals(c.b, a));
		}

		/// <summary>
		/// Ends every contact of a collider that is being destroyed.
		/// </summary>
		internal static void EndContacts(Collider2D collider)
		{
			foreach (Contact contact in contacts.ToArray())
			{
				if ((ReferenceEquals(contact.a, collider) || ReferenceEquals(contact.b, collider)) && contacts.Remove(contact))
				{
					SendExit(contact);
				}
			}
		}

		private static void SendExit(Contact contact)
		{
			Send(contact.a, contact.aBody, "OnTriggerExit2D", contact.b);
			Send(contact.b, contact.bBody, "OnTriggerExit2D", contact.a);
		}

		/// <summary>
		/// Sends a trigger message to the scripts on the collider's object and, if it is another
		/// object, on its body's object.
		/// </summary>
		private static void Send(Collider2D self, GameObject body, string message, Collider2D other)
		{
			GameObject own = self.gameObject;
			List<MonoBehaviour> targets = new List<MonoBehaviour>();
			if (own != null && !own.destroyed)
			{
				targets.AddRange(own.GetComponents<MonoBehaviour>());
			}
			if (body != null && !ReferenceEquals(body, own))
			{
				targets.AddRange(body.GetComponents<MonoBehaviour>());
			}
			foreach (MonoBehaviour mb in targets)
			{
				if (!mb.destroyed)
				{
					Engine.Send(mb, message, other);
				}
			}
		}

		private static float Cross(Vector2 o, Vector2 a, Vector2 b)
		{
			return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
		}

		private static float Dot(Vector2 a, Vector2 b)
		{
			return a.x * b.x + a.y * b.y;
		}

		/// <summary>
		/// The convex hull, counter-clockwise, without collinear points (monotone chain). Fewer
		/// than three points means the shape has no area.
		/// </summary>
		private static Vector2[] Hull(IList<Vector2> input)
		{
			List<Vector2> pts = new List<Vector2>(input);
			pts.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
			if (pts.Count < 3)
			{
				return pts.ToArray();
			}
			Vector2[] hull = new Vector2[pts.Count * 2];
			int k = 0;
			for (int i = 0; i < pts.Count; i++)
			{
				while (k >= 2 && Cross(hull[k - 2], hull[k - 1], pts[i]) <= 1e-9f)
				{
					k--;
				}
				hull[k++] = pts[i];
			}
			for (int i = pts.Count - 2, lower = k + 1; i >= 0; i--)
			{
				while (k >= lower && Cross(hull[k - 2], hull[k - 1], pts[i]) <= 1e-9f)
				{
					k--;
				}
				hull[k++] = pts[i];
			}
			Array.Resize(ref hull, Mathf.Max(k - 1, 0));
			return hull;
		}

		private static List<Vector2> MinkowskiSum(Vector2[] a, Vector2[] b)
		{
			List<Vector2> sum = new List<Vector2>(a.Length * b.Length);
			foreach (Vector2 p in a)
			{
				foreach (Vector2 q in b)
				{
					sum.Add(p + q);
				}
			}
			return sum;
		}

		/// <summary>
		/// Clips the segment origin + t * dir, t in [0, maxT], against a counter-clockwise convex
		/// hull; t is where it enters (0 if it starts inside). With dir zero it is a point test.
		/// </summary>
		private static bool CastHull(Vector2[] hull, Vector2 origin, Vector2 dir, float maxT, out float t)
		{
			float enter = 0f;
			float exit = maxT;
			t = 0f;
			for (int i = 0; i < hull.Length; i++)
			{
				Vector2 v = hull[i];
				Vector2 edge = hull[(i + 1) % hull.Length] - v;
				Vector2 normal = new Vector2(edge.y, -edge.x) / edge.magnitude;
				float num = Dot(normal, v - origin);
				float den = Dot(normal, dir);
				if (Mathf.Abs(den) < 1e-12f)
				{
					if (num < -Epsilon)
					{
						return false;
					}
				}
				else if (den < 0)
				{
					enter = Mathf.Max(enter, (num + Epsilon) / den);
				}
				else
				{
					exit = Mathf.Min(exit, (num + Epsilon) / den);
				}
				if (enter > exit)
				{
					return false;
				}
			}
			t = Mathf.Max(enter, 0f);
			return true;
		}

		private static bool Inside(Vector2[] hull, Vector2 p)
		{
			return hull.Length >= 3 && CastHull(hull, p, Vector2.zero, 0f, out float _);
		}

		/// <summary>
		/// The point of the hull's outline nearest to p.
		/// </summary>
		private static Vector2 ClosestPoint(Vector2[] hull, Vector2 p)
		{
			Vector2 best = hull[0];
			float bestDistance = float.MaxValue;
			for (int i = 0; i < hull.Length; i++)
			{
				Vector2 a = hull[i];
				Vector2 ab = hull[(i + 1) % hull.Length] - a;
				float lengthSq = Dot(ab, ab);
				float f = lengthSq > 0 ? Mathf.Clamp01(Dot(p - a, ab) / lengthSq) : 0f;
				Vector2 q = a + ab * f;
				float d = (p - q).magnitude;
				if (d < bestDistance)
				{
					bestDistance = d;
					best = q;
				}
			}
			return best;
		}

		/// <summary>
		/// Separating-axis test of two convex hulls; touching counts as overlapping.
		/// </summary>
		private static bool Overlap(Vector2[] a, Vector2[] b)
		{
			return !Separated(a, b) && !Separated(b, a);
		}

		private static bool Separated(Vector2[] axes, Vector2[] other)
		{
			for (int i = 0; i < axes.Length; i++)
			{
				Vector2 edge = axes[(i + 1) % axes.Length] - axes[i];
				Vector2 normal = new Vector2(edge.y, -edge.x) / edge.magnitude;
				float maxA = float.MinValue;
				foreach (Vector2 p in axes)
				{
					maxA = Mathf.Max(maxA, Dot(normal, p));
				}
				float minB = float.MaxValue;
				foreach (Vector2 p in other)
				{
					minB = Mathf.Min(minB, Dot(normal, p));
				}
				if (minB > maxA + Epsilon)
				{
					return true;
				}
			}
			return false;
		}
	}
}
