// Stand-in for UnityEngine.Transform and RectTransform: position, rotation, scale and the parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent) { return; }
			var position = this.position;
			var rotation = this.rotation;
			var scale = lossyScale;
			Engine.Reparent(gameObject, parent);
			if (worldPositionStays)
			{
				this.position = position;
				this.rotation = rotation;
				var parentScale = parent == null ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
			}
		}

		static float Divide(float a, float b) { return b == 0 ? a : a / b; }

		public Transform Find(string path)
		{
			var current = this;
			foreach (var part in path.Split('/'))
			{
				if (part.Length == 0) { continue; }
				current = current.m_Children.Find(c => c.gameObject.name == part);
				if (current == null) { return null; }
			}
			return current;
		}

		public void SetSiblingIndex(int index)
		{
			// A transform with no parent is left where it is in this stub, whereas Unity would
			// move it among the scene's root objects.
			if (m_Parent == null) { return; }
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Vector3 lossyScale
		{
			get
			{
				var s = localScale;
				if (m_Parent == null) { return s; }
				var p = m_Parent.lossyScale;
				return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
			}
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		/// <summary>Turns the object by the Euler angles (degrees) about its own axes.</summary>
		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		public Vector3 TransformPoint(Vector3 point)
		{
			var s = localScale;
			var local = localRotation * new Vector3(point.x * s.x, point.y * s.y, point.z * s.z) + localPosition;
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var local = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
			var unrotated = Quaternion.Inverse(localRotation) * (local - localPosition);
			var s = localScale;
			return new Vector3(Divide(unrotated.x, s.x), Divide(unrotated.y, s.y), Divide(unrotated.z, s.z));
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		/// <summary>
		/// This is read straight from localPosition, ignoring anchors, pivot and parent size,
		/// whereas Unity measures it from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>
		/// This stub sizes the rect from sizeDelta alone, whereas Unity adds the parent's size
		/// times the spread between anchorMin and anchorMax, so stretched anchors give a different
		/// rect there.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
	}
}
