// Stand-in for Unity's physics: sphere colliders and capsule colliders (along local Y), scaled by their object,
// a ray cast for the nearest collider, CheckSphere, and OnTriggerEnter for overlaps that begin in a frame.
// No rigid bodies, forces or contacts.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		/// The collider as a segment from a to b swollen by radius r, in world space.
		internal virtual void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = transform.position;
			r = 0;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			a = b = transform.position;
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;

		internal override void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
			Vector3 half = transform.rotation * Vector3.up * Mathf.Max(0, height * Mathf.Abs(s.y) / 2 - r);
			a = transform.position - half;
			b = transform.position + half;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static List<Collider> Active()
		{
			List<Collider> found = new List<Collider>();
			foreach (GameObject go in Host.objects) {
				if (go.activeInHierarchy) {
					found.AddRange(go.Get<Collider>());
				}
			}
			return found;
		}

		/// Finds the nearest collider that the ray meets within distance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			Vector3 end = ray.origin + ray.direction * distance;
			foreach (Collider c in Active()) {
				Vector3 a, b;
				float r, s, t;
				c.Shape(out a, out b, out r);
				float d2 = Closest(ray.origin, end, a, b, out s, out t);
				if (d2 <= r * r) {
					float at = Mathf.Max(0, s * distance - Mathf.Sqrt(r * r - d2));
					if (hitInfo.collider == null || at < hitInfo.distance) {
						hitInfo.collider = c;
						hitInfo.distance = at;
					}
				}
			}
			return hitInfo.collider != null;
		}

		public static bool CheckSphere(Vector3 position, float radius)
		{
			foreach (Collider c in Active()) {
				if (Overlap(position, position, radius, c)) {
					return true;
				}
			}
			return false;
		}

		static bool Overlap(Vector3 a, Vector3 b, float r, Collider other)
		{
			Vector3 c, d;
			float q, s, t;
			other.Shape(out c, out d, out q);
			return Closest(a, b, c, d, out s, out t) <= (r + q) * (r + q);
		}

		/// Sends OnTriggerEnter to the scripts of both objects for each pair of colliders that began to overlap.
		internal static void Step()
		{
			List<Collider> all = Active();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++) {
				Vector3 a, b;
				float r;
				all[i].Shape(out a, out b, out r);
				for (int j = i + 1; j < all.Count; j++) {
					if (all[i].gameObject != all[j].gameObject && Overlap(a, b, r, all[j])) {
						now.Add((all[i], all[j]));
					}
				}
			}
			foreach ((Collider, Collider) pair in now) {
				if (!touching.Contains(pair)) {
					Enter(pair.Item1, pair.Item2);
					Enter(pair.Item2, pair.Item1);
				}
			}
			touching = now;
		}

		static void Enter(Collider self, Collider other)
		{
			if (self && other) {
				foreach (MonoBehaviour m in self.gameObject.Get<MonoBehaviour>()) {
					m.SendMessage("OnTriggerEnter", other);
				}
			}
		}

		internal static void Reset() { touching.Clear(); }

		/// Squared distance between segments p1-q1 and p2-q2; s and t are the closest points' fractions along them.
		static float Closest(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out float s, out float t)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			if (a <= 1e-8f && e <= 1e-8f) {
				s = t = 0;
			} else if (a <= 1e-8f) {
				s = 0;
				t = Mathf.Clamp01(f / e);
			} else {
				float c = Vector3.Dot(d1, r);
				if (e <= 1e-8f) {
					t = 0;
					s = Mathf.Clamp01(-c / a);
				} else {
					float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
					s = denom > 1e-8f ? Mathf.Clamp01((b * f - c * e) / denom) : 0;
					t = (b * s + f) / e;
					if (t < 0) {
						t = 0;
						s = Mathf.Clamp01(-c / a);
					} else if (t > 1) {
						t = 1;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			return ((p1 + d1 * s) - (p2 + d2 * t)).sqrMagnitude;
		}
	}
}
