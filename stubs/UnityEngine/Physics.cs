// Stand-in for the Unity engine: Physics.Raycast against box colliders, cameras, layers and rigidbodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Plane" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public class Collider : Component { }

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero, size = Vector3.one;

		// The ray in the box's own space, cut by the box's faces (slab test).
		internal bool Hit(Ray ray, float maxDistance, out RaycastHit hit) {
			hit = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
			float near = 0, far = maxDistance;
			int axis = -1;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, h = (i == 0 ? size.x : i == 1 ? size.y : size.z) / 2;
				if (Math.Abs(di) < 1e-9f) { if (Math.Abs(oi) > h) return false; continue; }
				float t1 = (-h - oi) / di, t2 = (h - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > near) { near = t1; axis = i; }
				far = Math.Min(far, t2);
				if (near > far) return false;
			}
			Vector3 n = Vector3.zero;
			if (axis == 0) n.x = -Math.Sign(d.x); else if (axis == 1) n.y = -Math.Sign(d.y); else if (axis == 2) n.z = -Math.Sign(d.z);
			hit = new RaycastHit { point = ray.origin + ray.direction * near, distance = near, collider = this, normal = (transform.rotation * n).normalized };
			return true;
		}
	}

	public class Collision { }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool useGravity = true;
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
	}

	public static class Physics {
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, ~4); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			bool any = false;
			// Only BoxCollider components are tested here, unlike Unity, which casts against every
			// collider type.
			foreach (BoxCollider b in Loop.SceneObjects().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components.OfType<BoxCollider>())) {
				RaycastHit h;
				if (b.Hit(ray, maxDistance, out h) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
			}
			return any;
		}
	}

	public class Camera : Behaviour {
		public static Camera main {
			get {
				GameObject g = Loop.SceneObjects().FirstOrDefault(o => o.activeInHierarchy && o.tag == "MainCamera");
				return g == null ? null : g.GetComponent<Camera>();
			}
		}

		// A plain perspective projection over the whole screen.
		public Ray ScreenPointToRay(Vector3 position) {
			// The view is fixed at 60 degrees vertically over the whole screen, where Unity uses
			// the camera's fieldOfView and viewport rect.
			float h = (float)Math.Tan(Math.PI / 6), w = h * Screen.width / Screen.height;
			Vector3 d = new Vector3((2 * position.x / Screen.width - 1) * w, (2 * position.y / Screen.height - 1) * h, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}
}
