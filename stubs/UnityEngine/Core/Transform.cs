// Stand-in for UnityEngine's Transform and RectTransform: local position, rotation and scale in a parent/child hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Vector3 m_pos = Vector3.zero;
		internal Quaternion m_rot = Quaternion.identity;
		internal Vector3 m_scale = Vector3.one;
		internal Transform m_parent;
		internal List<Transform> children = new List<Transform>();   // insertion order

		internal Transform() {}

		public Vector3 localPosition { get { return m_pos; } set { m_pos = value; } }
		public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }

		public Vector3 localEulerAngles {
			get { return m_rot.eulerAngles; }
			set { m_rot = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 position {
			get { return m_parent is null ? m_pos : m_parent.ToWorld(m_pos); }
			set { m_pos = m_parent is null ? value : m_parent.ToLocal(value); }
		}

		public Quaternion rotation {
			get { return m_parent is null ? m_rot : m_parent.rotation * m_rot; }
			set { m_rot = m_parent is null ? value : Quaternion.Normalize(Quaternion.Inverse(m_parent.rotation) * value); }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		// Setting the parent keeps the world position.
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays) {
			if (parent is not null && parent.destroyed) parent = null;
			if (ReferenceEquals(parent, m_parent)) return;
			GameObject go = m_gameObject;
			bool before = go.activeInHierarchy;
			Vector3 worldPos = position, worldScale = lossyScale;
			Quaternion worldRot = rotation;
			if (m_parent is not null) m_parent.children.Remove(this);
			m_parent = parent;
			if (parent is not null) parent.children.Add(this);
			if (worldPositionStays) {
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
				m_scale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			if (Engine.IsLive(go) && before != go.activeInHierarchy) {
				if (before) Engine.Sleep(go);
				else Engine.Activate(go);
			}
		}

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo) {
			position = position + (relativeTo == Space.Self ? rotation * translation : translation);
		}

		// Euler angles in local space: z, then x, then y.
		public void Rotate(Vector3 eulers) {
			m_rot = Quaternion.Normalize(m_rot * Quaternion.Euler(eulers.x, eulers.y, eulers.z));
		}

		public void Rotate(Vector3 axis, float angle) {
			m_rot = Quaternion.Normalize(m_rot * Quaternion.AngleAxis(angle, axis));
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = Quaternion.Normalize(q * rotation);
		}

		// Points the forward axis at the target, keeping world up as up.
		public void LookAt(Vector3 worldPosition) {
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f) return;
			rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
		/// while Unity throws a UnityException for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }
		public int childCount { get { return children.Count; } }

		public void SetSiblingIndex(int index) {
			// A root transform is left where it is in this stub, while Unity reorders root objects
			// within the scene hierarchy.
			if (m_parent is null) return;
			List<Transform> siblings = m_parent.children;
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}

		// The children at the time the loop starts.
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>
		/// This is internal in this stub, while Unity exposes lossyScale as a public read-only
		/// property.
		/// </summary>
		internal Vector3 lossyScale { get { return m_parent is null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale); } }

		internal Vector3 ToWorld(Vector3 p) {
			Vector3 r = m_pos + m_rot * Vector3.Scale(m_scale, p);
			return m_parent is null ? r : m_parent.ToWorld(r);
		}

		internal Vector3 ToLocal(Vector3 p) {
			if (m_parent is not null) p = m_parent.ToLocal(p);
			p = Quaternion.Inverse(m_rot) * (p - m_pos);
			return new Vector3(Div(p.x, m_scale.x), Div(p.y, m_scale.y), Div(p.z, m_scale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		internal override void ResetCopy() {
			base.ResetCopy();
			m_parent = null;
			children = new List<Transform>();
		}
	}

	public class RectTransform : Transform {
		internal RectTransform() {}

		// The local x and y.
		public Vector2 anchoredPosition {
			// Anchors and pivot play no part in this stub, while in Unity this is the pivot's
			// offset from the anchor reference point.
			get { return new Vector2(m_pos.x, m_pos.y); }
			set { m_pos = new Vector3(value.x, value.y, m_pos.z); }
		}

		public Vector2 sizeDelta { get; set; }

		// Centred on the transform, sized by sizeDelta.
		public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
	}
}
