// Stand-in for Unity's Transform: local pose, parent and children, world pose through the parents, and the moves
// that the game makes. Setting parent keeps the world pose, as in Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Vector3 localPosition_ = Vector3.zero;
		Quaternion localRotation_ = Quaternion.identity;
		Vector3 localScale_ = Vector3.one;
		Transform parent_;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPosition_; } set { localPosition_ = value; } }
		public Quaternion localRotation { get { return localRotation_; } set { localRotation_ = value; } }
		public Vector3 localScale { get { return localScale_; } set { localScale_ = value; } }
		public Vector3 localEulerAngles { get { return localRotation_.eulerAngles; } set { localRotation_ = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_); }
			set { localPosition_ = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parent_ == null ? localRotation_ : parent_.rotation * localRotation_; }
			set { localRotation_ = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		/// <summary>
		/// Internal in this stub, whereas Unity makes lossyScale public.
		/// </summary>
		internal Vector3 lossyScale { get { return parent_ == null ? localScale_ : Vector3.Scale(parent_.lossyScale, localScale_); } }

		public Transform parent {
			get { return parent_; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				Attach(value);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
			}
		}

		/// <summary>
		/// From outside, only the parent setter reaches this; the stub has no SetParent, which
		/// Unity offers.
		/// </summary>
		internal void Attach(Transform newParent)
		{
			if (parent_ != null) {
				parent_.children.Remove(this);
			}
			parent_ = newParent;
			if (newParent != null) {
				newParent.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo) { Turn(Quaternion.Euler(eulerAngles), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo) { Turn(Quaternion.AngleAxis(angle, axis), relativeTo); }

		void Turn(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self) {
				localRotation = localRotation * q;
			} else {
				rotation = q * rotation;
			}
		}

		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPosition_ + localRotation_ * Vector3.Scale(localScale_, p);
			return parent_ == null ? inParent : parent_.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(localRotation_) * ((parent_ == null ? p : parent_.InverseTransformPoint(p)) - localPosition_);
			return new Vector3(Divide(q.x, localScale_.x), Divide(q.y, localScale_.y), Divide(q.z, localScale_.z));
		}

		static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }
	}
}
