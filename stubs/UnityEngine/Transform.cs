// Stand-in for UnityEngine.Transform: local pose, parent chain maths, ordered children, lookups by name.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return lp; }
			set { lp = value; }
		}

		public Vector3 localScale
		{
			get { return ls; }
			set { ls = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return Norm(lr.eulerAngles); }
			set { lr = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)_parent == null ? lp : _parent.TransformPoint(lp); }
			set { lp = (object)_parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)_parent == null ? lr : _parent.rotation * lr; }
			set { lr = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return Norm(rotation.eulerAngles); }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>
		/// The scales are multiplied axis by axis up the parent chain and the rotations are
		/// ignored, whereas Unity derives lossyScale from the world matrix; under a non-uniformly
		/// scaled parent, a rotated child therefore reads a different value in Unity.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return (object)_parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls); }
		}

		// Setting the parent keeps the world pose; the child goes to the end of the new parent's list.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (ReferenceEquals(value, _parent))
					return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				if ((object)_parent != null)
					_parent.children.Remove(this);
				_parent = value;
				if ((object)value != null)
				{
					value.children.Add(this);
					Vector3 ps = value.lossyScale;
					lp = value.InverseTransformPoint(pos);
					lr = Quaternion.Inverse(value.rotation) * rot;
					ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
				else
				{
					lp = pos;
					lr = rot;
					ls = scale;
				}
				if (wasActive != gameObject.activeInHierarchy)
					Engine.RefreshTree(gameObject);
			}
		}

		// Parenting without pose or lifecycle changes (loading and cloning).
		internal void AttachRaw(Transform p)
		{
			_parent = p;
			p.children.Add(this);
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public int GetChildCount()
		{
			return children.Count;
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// A child by name, or a path of names separated by '/'; inactive children count.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children)
					if (c.gameObject.name == part)
					{
						found = c;
						break;
					}
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, position);
			return (object)_parent == null ? v : _parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			if ((object)_parent != null)
				position = _parent.InverseTransformPoint(position);
			Vector3 v = Quaternion.Inverse(lr) * (position - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}

		public void Rotate(Vector3 eulerAngles)
		{
			lr = lr * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		// About a local axis.
		public void Rotate(Vector3 axis, float angle)
		{
			lr = lr * Quaternion.AngleAxis(angle, axis);
		}

		// The obsolete two-argument form: about a world axis through the object; a zero axis does nothing.
		public void RotateAround(Vector3 axis, float angle)
		{
			rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		static float Norm(float a)
		{
			a %= 360f;
			if (a < 0f)
				a += 360f;
			return a >= 360f ? 0f : a;
		}

		static Vector3 Norm(Vector3 v)
		{
			return new Vector3(Norm(v.x), Norm(v.y), Norm(v.z));
		}
	}
}
