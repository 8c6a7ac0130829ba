// Stand-in for the Unity engine's Transform: parent/children, local position/rotation/scale as plain values, world values composed from the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Transform parent
		{
			get => parentT;
			// Like Unity, re-parenting keeps the world position, rotation and scale.
			set
			{
				if (ReferenceEquals(value, parentT)) return;
				for (Transform p = value; p is not null; p = p.parentT) if (ReferenceEquals(p, this)) return;
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				Engine.ChangeActivation(go, () => Attach(value));
				if (value is null) { localPosition = wp; localRotation = wr; localScale = ws; return; }
				localPosition = value.worldToLocalMatrix.MultiplyPoint3x4(wp);
				localRotation = Quaternion.Inverse(value.rotation) * wr;
				Vector3 ps = value.lossyScale;
				localScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
			}
		}

		internal void Attach(Transform p)
		{
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
		}

		public int childCount => children.Count;
		// On a placeholder, missing children up to the index are made.
		public Transform GetChild(int index)
		{
			while (go.isPlaceholder && children.Count <= index) Placeholders.Child(go, "child" + children.Count, go.placeholderDepth);
			// Past the last child, on an object that is not a placeholder, this throws the list's
			// ArgumentOutOfRangeException, where Unity throws a UnityException about the child
			// being out of bounds.
			return children[index];
		}
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		// Path lookup ("a/b") among all children, active or not; on a placeholder missing children are made.
		public Transform Find(string name)
		{
			Transform cur = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = cur.children.Find(c => c.go.name == part && !c.isDestroyed);
				if (next is null)
				{
					if (!cur.go.isPlaceholder || cur.isDestroyed) return null;
					next = Placeholders.Child(cur.go, part, cur.go.placeholderDepth).transform;
				}
				cur = next;
			}
			return cur;
		}
		public Transform FindChild(string name) => Find(name);

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentT is null ? m : parentT.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.InverseTRS(localPosition, localRotation, localScale);
				return parentT is null ? m : m * parentT.worldToLocalMatrix;
			}
		}

		public Vector3 position
		{
			get => parentT is null ? localPosition : parentT.localToWorldMatrix.MultiplyPoint3x4(localPosition);
			set => localPosition = parentT is null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value);
		}
		public Quaternion rotation
		{
			get => parentT is null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
	}
}
