// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local and world position, rotation and scale).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable {
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				localScale = p == null ? scale : Vector3.Scale(scale, Inverse(p.lossyScale));
			}
			if (was != gameObject.activeInHierarchy) Loop.ActiveChanged(gameObject, !was);
		}

		static Vector3 Inverse(Vector3 s) { return new Vector3(1f / s.x, 1f / s.y, 1f / s.z); }

		internal Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return parentTransform == null ? v : parentTransform.TransformPoint(v);
		}
		internal Vector3 InverseTransformPoint(Vector3 p) {
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			return Vector3.Scale(Inverse(localScale), Quaternion.Inverse(localRotation) * (p - localPosition));
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		/// <summary>
		/// Always the identity here, whereas Unity returns the matrix taking world points into this
		/// transform's local space.
		/// </summary>
		public Matrix4x4 worldToLocalMatrix { get { return Matrix4x4.identity; } }

		public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) {
			Quaternion q = Quaternion.Euler(x, y, z);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) {
			if (worldPosition != position) rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
		}

		// Children by name or path; a missing one becomes a blank placeholder child.
		public Transform Find(string path) {
			// A missing part becomes a placeholder child here, whereas Unity's Find returns null.
			Transform t = this;
			foreach (string part in path.Split('/').Where(s => s.Length > 0))
				t = t.children.FirstOrDefault(c => c.name == part) ?? GameObject.Placeholder(part, t).transform;
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		/// <summary>
		/// On a placeholder object this stub adds blank children until the index exists, whereas
		/// Unity throws for any index past the last child.
		/// </summary>
		public Transform GetChild(int index) {
			while (index >= children.Count && gameObject.placeholder) GameObject.Placeholder("Child" + children.Count, this);
			if (index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}
		public void SetAsLastSibling() {
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}

		internal bool Matches(string[] path) {
			Transform t = this;
			for (int i = path.Length - 1; i >= 0; i--, t = t.parentTransform)
				if (t == null || t.name != path[i]) return false;
			return true;
		}
		internal IEnumerable<Transform> SelfAndBelow() { return new[] { this }.Concat(children.ToList().SelectMany(c => c.SelfAndBelow())); }
		internal string Path() { return parentTransform == null ? name : parentTransform.Path() + "/" + name; }
	}

	public sealed class RectTransform : Transform {
		public Vector2 anchoredPosition, sizeDelta;
		/// <summary>
		/// Always centred and sized by sizeDelta alone here, while Unity's rect also depends on the
		/// pivot and anchors.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}

	public class UnityException : System.Exception { public UnityException(string message) : base(message) { } }
}
