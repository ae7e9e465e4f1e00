// Stand-in for the engine's physics and terrain (UnityEngine): capsule, sphere and box colliders,
// raycasts against them and against the terrain's height field, trigger and collision messages
// each frame for overlapping colliders of which one belongs to a Rigidbody, as in the engine (no
// forces or collision response), layers, and terrain data.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "Scape", "Obstacles", "Scent", "ActionZones" };
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : string.Empty; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center = Vector3.zero;

		/// <summary>The nearest point of the solid shape to p (p itself when inside).</summary>
		internal abstract Vector3 Closest(Vector3 p);
		internal abstract float BoundingRadius { get; }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float Distance(Vector3 p) { return (p - Closest(p)).magnitude; }

		internal virtual Vector3 Normal(Vector3 p) { return (p - WorldCenter).normalized; }

		internal static float MaxAbs(Vector3 v) { return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z))); }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		float R { get { return radius * MaxAbs(transform.lossyScale); } }
		internal override float BoundingRadius { get { return R; } }
		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 d = p - WorldCenter;
			return d.magnitude <= R ? p : WorldCenter + d.normalized * R;
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f, height = 2f;
		/// <summary>The capsule's axis: 0 x, 1 y, 2 z.</summary>
		public int direction = 1;

		Vector3 Axis { get { return direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward; } }
		float R
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * (direction == 0 ? Math.Max(Math.Abs(s.y), Math.Abs(s.z)) : direction == 1 ? Math.Max(Math.Abs(s.x), Math.Abs(s.z)) : Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
			}
		}
		Vector3 HalfSegment
		{
			get
			{
				float scale = Math.Abs(Vector3.Dot(transform.lossyScale, Axis));
				return transform.rotation * Axis * Math.Max(0, height * scale / 2 - R);
			}
		}
		internal override float BoundingRadius { get { return HalfSegment.magnitude + R; } }

		Vector3 OnSegment(Vector3 p)
		{
			Vector3 a = WorldCenter - HalfSegment, ab = HalfSegment * 2;
			float t = ab.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
			return a + ab * t;
		}
		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 q = OnSegment(p), d = p - q;
			return d.magnitude <= R ? p : q + d.normalized * R;
		}
		internal override Vector3 Normal(Vector3 p) { return (p - OnSegment(p)).normalized; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		Vector3 Half { get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
		internal override float BoundingRadius { get { return Half.magnitude; } }
		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 h = Half, l = Quaternion.Inverse(transform.rotation) * (p - WorldCenter);
			l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			return WorldCenter + transform.rotation * l;
		}
		internal override Vector3 Normal(Vector3 p)
		{
			Vector3 h = Half, l = Quaternion.Inverse(transform.rotation) * (p - WorldCenter);
			float fx = Math.Abs(l.x) / h.x, fy = Math.Abs(l.y) / h.y, fz = Math.Abs(l.z) / h.z;
			Vector3 n = fx >= fy && fx >= fz ? new Vector3(Math.Sign(l.x), 0, 0) : fy >= fz ? new Vector3(0, Math.Sign(l.y), 0) : new Vector3(0, 0, Math.Sign(l.z));
			return transform.rotation * n;
		}
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static Dictionary<Collider, GameObject> bodies;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			Vector3 dir = direction.normalized;
			foreach (var c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
			{
				if (c.Distance(origin) < 1e-4f) continue;
				float t = 0;
				// The ray advances by its distance to the shape for at most 100 steps, so a long
				// ray that grazes a shape can report no hit where the engine's exact test would
				// find one.
				for (int i = 0; i < 100 && t <= distance; i++)
				{
					float d = c.Distance(origin + dir * t);
					if (d < 1e-4f)
					{
						if (t < hitInfo.distance)
						{
							Vector3 p = origin + dir * t;
							hitInfo = new RaycastHit { point = p, normal = c.Normal(p), distance = t, collider = c };
						}
						break;
					}
					t += d;
				}
			}
			Terrain terrain = Terrain.activeTerrain;
			// The terrain is hit whenever it is the active terrain, whatever colliders it has, and
			// hitInfo.collider is whatever GetComponent gives; in the engine only a terrain
			// collider makes the terrain hit.
			if (terrain && terrain.gameObject.active && (layerMask & 1 << terrain.gameObject.layer) != 0)
			{
				Vector3 below = origin;
				// Heights are sampled every 0.5 units along the ray, so a ridge narrower than that
				// can be stepped over, which the engine's terrain collider would not allow.
				for (float t = 0; t <= distance + 0.5f; t += 0.5f)
				{
					Vector3 p = origin + dir * Math.Min(t, distance);
					if (p.y <= terrain.WorldHeight(p))
					{
						Vector3 above = below;
						for (int i = 0; i < 20; i++)
						{
							Vector3 mid = (above + p) * 0.5f;
							if (mid.y <= terrain.WorldHeight(mid)) p = mid; else above = mid;
						}
						float dist = (p - origin).magnitude;
						if (dist < hitInfo.distance)
							hitInfo = new RaycastHit { point = p, normal = terrain.Normal(p), distance = dist, collider = terrain.GetComponent<Collider>() };
						break;
					}
					below = p;
				}
			}
			return hitInfo.distance <= distance;
		}

		static List<Collider> Colliders()
		{
			return Engine.SceneObjects().Where(g => g.active).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && !c.destroyed).ToList();
		}

		static GameObject Body(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
				if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody r && r) return r.detectCollisions ? t.gameObject : null;
			return null;
		}

		/// <summary>Sends trigger or collision messages for the pairs that touch, as the engine does once a frame.</summary>
		internal static void Simulate()
		{
			var all = Colliders();
			bodies = all.ToDictionary(c => c, Body);
			var now = new HashSet<(Collider, Collider)>();
			var contacts = new Dictionary<(Collider, Collider), Vector3>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (bodies[a] == null && bodies[b] == null || bodies[a] == bodies[b]) continue;
					if ((a.WorldCenter - b.WorldCenter).magnitude > a.BoundingRadius + b.BoundingRadius) continue;
					if (!Touch(a, b, out Vector3 point)) continue;
					now.Add((a, b));
					contacts[(a, b)] = point;
				}
			foreach (var pair in now)
			{
				bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
				string phase = touching.Contains(pair) ? "Stay" : "Enter";
				// OnTriggerStay is never sent here, unlike the engine, which sends it every frame
				// while a trigger overlaps.
				if (trigger && phase == "Stay") continue;
				Notify(pair.Item1, pair.Item2, trigger, phase, contacts[pair]);
				Notify(pair.Item2, pair.Item1, trigger, phase, contacts[pair]);
			}
			foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && p.Item1.enabled && p.Item2.enabled && p.Item1.gameObject.active && p.Item2.gameObject.active))
			{
				bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
				Notify(pair.Item1, pair.Item2, trigger, "Exit", pair.Item1.Closest(pair.Item2.WorldCenter));
				Notify(pair.Item2, pair.Item1, trigger, "Exit", pair.Item2.Closest(pair.Item1.WorldCenter));
			}
			touching = now;
		}

		/// <summary>Alternating projections between the two convex shapes meet where they overlap.</summary>
		static bool Touch(Collider a, Collider b, out Vector3 point)
		{
			Vector3 p = a.WorldCenter;
			for (int i = 0; i < 12; i++)
			{
				point = b.Closest(p);
				p = a.Closest(point);
				if ((p - point).magnitude < 1e-3f) return true;
			}
			point = b.Closest(p);
			return (p - point).magnitude < 1e-3f;
		}

		static void Notify(Collider self, Collider other, bool trigger, string phase, Vector3 point)
		{
			var targets = new List<GameObject> { self.gameObject };
			GameObject body = bodies.TryGetValue(self, out var b) ? b : Body(self);
			if (body != null && body != self.gameObject) targets.Add(body);
			if (trigger)
			{
				Engine.Send(targets, "OnTrigger" + phase, other);
				return;
			}
			Vector3 normal = self.WorldCenter - other.Closest(self.WorldCenter);
			if (normal.magnitude < 1e-4f) normal = self.WorldCenter - other.WorldCenter;
			var collision = new Collision { collider = other, contacts = new[] { new ContactPoint { point = point, normal = normal.normalized } } };
			Engine.Send(targets, "OnCollision" + phase, collision);
		}
	}

	public struct TreeInstance
	{
		/// <summary>Position on the terrain, each axis from 0 to 1.</summary>
		public Vector3 position;
		public int prototypeIndex;
	}

	public class TerrainData : Object
	{
		public Vector3 size = new Vector3(2000, 600, 2000);
		public TreeInstance[] treeInstances = new TreeInstance[0];
		public Texture2D lightmap;
		public int heightmapResolution = 33;
		float[,] heights;

		/// <summary>Heights from 0 to 1 of size.y, indexed [z, x], written from the given base.</summary>
		public void SetHeights(int xBase, int yBase, float[,] values)
		{
			if (heights == null) heights = new float[heightmapResolution, heightmapResolution];
			for (int z = 0; z < values.GetLength(0); z++)
				for (int x = 0; x < values.GetLength(1); x++) heights[yBase + z, xBase + x] = values[z, x];
		}

		/// <summary>Bilinear height at normalised terrain coordinates.</summary>
		public float GetInterpolatedHeight(float x, float y)
		{
			if (heights == null) return 0;
			int n = heightmapResolution - 1;
			float fx = Mathf.Clamp01(x) * n, fz = Mathf.Clamp01(y) * n;
			int x0 = Math.Min((int)fx, n - 1), z0 = Math.Min((int)fz, n - 1);
			float tx = fx - x0, tz = fz - z0;
			float h = heights[z0, x0] * (1 - tx) * (1 - tz) + heights[z0, x0 + 1] * tx * (1 - tz) + heights[z0 + 1, x0] * (1 - tx) * tz + heights[z0 + 1, x0 + 1] * tx * tz;
			return h * size.y;
		}
	}

	public enum TerrainLighting { Vertex, Lightmap, Pixel }

	public class Terrain : Behaviour
	{
		public static Terrain activeTerrain;
		public TerrainData terrainData;
		public float treeDistance, treeBillboardDistance, treeCrossFadeLength, detailObjectDistance, basemapDistance, heightmapPixelError;
		public int heightmapMaximumLOD, treeMaximumFullLODCount;
		public TerrainLighting lighting;

		/// <summary>The height at a world position, relative to the terrain's own height.</summary>
		public float SampleHeight(Vector3 worldPosition)
		{
			Vector3 p = worldPosition - transform.position;
			return terrainData.GetInterpolatedHeight(p.x / terrainData.size.x, p.z / terrainData.size.z);
		}
		internal float WorldHeight(Vector3 p) { return transform.position.y + SampleHeight(p); }
		internal Vector3 Normal(Vector3 p)
		{
			const float e = 0.5f;
			float dx = WorldHeight(p + Vector3.right * e) - WorldHeight(p - Vector3.right * e);
			float dz = WorldHeight(p + Vector3.forward * e) - WorldHeight(p - Vector3.forward * e);
			return new Vector3(-dx / (2 * e), 1, -dz / (2 * e)).normalized;
		}
	}
}
