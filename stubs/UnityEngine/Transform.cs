// Stand-in for Unity's engine (not Unity's code): the transform hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentT;
		readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = new Vector3(1, 1, 1);
		public bool hasChanged = true;

		internal void CopyLocal(Transform t) { localPos = t.localPos; localRot = t.localRot; localScl = t.localScl; }
		internal List<Transform> ChildList() { return new List<Transform>(children); }
		internal List<Transform> AllBelow()
		{
			List<Transform> l = new List<Transform> { this };
			for (int i = 0; i < l.Count; i++) l.AddRange(l[i].children);
			return l;
		}
		internal void AttachTo(Transform p) { parentT = p; if (p != null) p.children.Add(this); }
		internal void Detach() { if (parentT != null) parentT.children.Remove(this); parentT = null; }

		public Transform parent
		{
			get { return parentT; }
			set
			{
				Vector3 pos = position; Quaternion rot = rotation; Vector3 scl = lossyScale;
				bool was = gameObject.activeInHierarchy;
				Detach();
				AttachTo(value);
				localPos = value == null ? pos : value.InverseTransformPoint(pos);
				localRot = value == null ? rot : Quaternion.Inverse(value.rotation) * rot;
				Vector3 ps = value == null ? new Vector3(1, 1, 1) : value.lossyScale;
				localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
				hasChanged = true;
				Engine.ActiveChanged(gameObject, was);
			}
		}
		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public IEnumerator GetEnumerator() { return ChildList().GetEnumerator(); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; Changed(); } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; Changed(); } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; Changed(); } }
		/// <summary>A move of the transform moves its children too.</summary>
		void Changed() { hasChanged = true; foreach (Transform c in children) c.Changed(); }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies the scales axis by axis and ignores rotation; Unity derives lossyScale from
		/// the world matrix, so the two differ under a rotated parent with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				Vector3 p = parentT == null ? new Vector3(1, 1, 1) : parentT.lossyScale;
				return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
			}
		}

		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }
		public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPos + localRot * new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
			return parentT == null ? inParent : parentT.TransformPoint(inParent);
		}
		public Vector3 InverseTransformPoint(Vector3 w)
		{
			Vector3 p = (parentT == null ? w : parentT.InverseTransformPoint(w)) - localPos;
			p = Quaternion.Inverse(localRot) * p;
			return new Vector3(Div(p.x, localScl.x), Div(p.y, localScl.y), Div(p.z, localScl.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 v) { position += TransformDirection(v); }
		public void Rotate(Vector3 euler) { localRotation = localRot * Quaternion.Euler(euler); }
	}
}
