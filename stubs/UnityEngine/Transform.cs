// Stand-in for Unity's Transform: hierarchy and local/world pose maths, written for this project; no engine code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform p;
		internal readonly List<Transform> kids = new List<Transform>();

		public Vector3 localPosition
		{
			get { return lp; }
			set { lp = value; }
		}

		public Quaternion localRotation
		{
			get { return lr; }
			set { lr = value; }
		}

		public Vector3 localScale
		{
			get { return ls; }
			set { ls = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return lr.eulerAngles; }
			set { lr = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return p == null ? lp : p.TransformPoint(lp); }
			set { lp = p == null ? value : p.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return p == null ? lr : p.rotation * lr; }
			set { lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Multiplies the scales component by component and ignores rotation; Unity derives
			// lossyScale from the world matrix, so the two differ under a rotated, non-uniformly
			// scaled parent.
			get { return p == null ? ls : Vector3.Scale(p.lossyScale, ls); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		// Setting the parent keeps the world pose, as in Unity.
		public Transform parent
		{
			get { return p; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return p == null ? this : p.root; }
		}

		public int childCount
		{
			get { return kids.Count; }
		}

		public Transform GetChild(int index)
		{
			return kids[index];
		}

		public IEnumerator GetEnumerator()
		{
			return kids.ToArray().GetEnumerator();
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == (object)p) return;
			for (Transform a = parent; a != null; a = a.p)
			{
				if (a == (object)this) return;
			}
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (p != null) p.kids.Remove(this);
			p = parent;
			if (p != null) p.kids.Add(this);
			if (!worldPositionStays) return;
			position = wp;
			rotation = wr;
			if (p != null)
			{
				Vector3 s = p.lossyScale;
				ls = new Vector3(s.x != 0 ? ws.x / s.x : ls.x, s.y != 0 ? ws.y / s.y : ls.y, s.z != 0 ? ws.z / s.z : ls.z);
			}
			else ls = ws;
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 q = lp + lr * Vector3.Scale(ls, point);
			return p == null ? q : p.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 q = p == null ? point : p.InverseTransformPoint(point);
			q = Quaternion.Inverse(lr) * (q - lp);
			return new Vector3(ls.x != 0 ? q.x / ls.x : 0, ls.y != 0 ? q.y / ls.y : 0, ls.z != 0 ? q.z / ls.z : 0);
		}
	}
}
