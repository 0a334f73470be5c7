// Stand-in for Unity's UnityEngine.Transform: the hierarchy, local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		public bool hasChanged { get; set; }

		internal void TakeOver(Transform aOld)
		{
			m_Parent = aOld.m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(aOld)] = this;
			m_Children.AddRange(aOld.m_Children);
			foreach (Transform c in m_Children) c.m_Parent = this;
			m_LocalRotation = aOld.m_LocalRotation;
			m_LocalScale = aOld.m_LocalScale;
			localPosition = aOld.m_LocalPosition;
			aOld.m_Alive = false;
		}

		internal virtual void CopyLocal(Transform aSource)
		{
			m_LocalPosition = aSource.m_LocalPosition;
			m_LocalRotation = aSource.m_LocalRotation;
			m_LocalScale = aSource.m_LocalScale;
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this) return;
			Vector3 tPos = position;
			Quaternion tRot = rotation;
			Vector3 tScale = lossyScale;
			bool tWas = gameObject.activeInHierarchy;
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
				gameObject.m_Scene = m_Parent.gameObject.scene;
			}
			m_Parent = p;
			if (p != null)
			{
				p.m_Children.Add(this);
			}
			if (worldPositionStays)
			{
				rotation = tRot;
				Vector3 tParentScale = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(Div(tScale.x, tParentScale.x), Div(tScale.y, tParentScale.y), Div(tScale.z, tParentScale.z));
				position = tPos;
			}
			bool tIs = gameObject.activeInHierarchy;
			if (tWas != tIs) EngineLoop.HierarchyActiveChanged(gameObject, tIs);
		}

		private static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string tPart in n.Split('/'))
			{
				Transform tNext = null;
				foreach (Transform c in t.m_Children)
				{
					if (c.name == tPart) { tNext = c; break; }
				}
				if (tNext == null) return null;
				t = tNext;
			}
			return t;
		}
		/// <summary>
		/// A root always reports 0 here; Unity gives a root its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			// A root is left where it is; Unity moves it among the scene's root objects.
			if (m_Parent == null) return;
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
		}
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void DetachChildren()
		{
			foreach (Transform c in m_Children.ToArray()) c.SetParent(null);
		}
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		public virtual Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; hasChanged = true; }
		}
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Scales multiply per axis with no regard to rotation; Unity derives lossyScale from the
		/// world matrix, so the two differ under a rotated, non-uniformly scaled parent.
		/// </summary>
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 tLocal = m_LocalRotation * Vector3.Scale(p, m_LocalScale) + localPosition;
			return m_Parent == null ? tLocal : m_Parent.TransformPoint(tLocal);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 tInParent = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 l = Quaternion.Inverse(m_LocalRotation) * (tInParent - localPosition);
			return new Vector3(Div(l.x, m_LocalScale.x), Div(l.y, m_LocalScale.y), Div(l.z, m_LocalScale.z));
		}
		/// <summary>
		/// Built from world position, rotation and lossyScale, so it matches Unity's concatenated
		/// parent matrices only when no ancestor pairs a rotation with non-uniform scale;
		/// worldToLocalMatrix has the same limit.
		/// </summary>
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
	}

	public class RectTransform : Transform
	{
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchoredPosition;
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		private float m_LocalZ;

		internal override void CopyLocal(Transform aSource)
		{
			base.CopyLocal(aSource);
			RectTransform r = aSource as RectTransform;
			if (r == null) return;
			m_AnchorMin = r.m_AnchorMin;
			m_AnchorMax = r.m_AnchorMax;
			m_AnchoredPosition = r.m_AnchoredPosition;
			m_SizeDelta = r.m_SizeDelta;
			m_Pivot = r.m_Pivot;
			m_LocalZ = r.m_LocalZ;
		}

		private Rect ParentRect
		{
			get
			{
				RectTransform p = m_Parent as RectTransform;
				return p == null ? new Rect(0, 0, 0, 0) : p.rect;
			}
		}

		private void Changed()
		{
			hasChanged = true;
			EngineLoop.DimensionsChanged(this);
		}

		public Rect rect
		{
			get
			{
				Vector2 tSize = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-Vector2.Scale(m_Pivot, tSize), tSize);
			}
		}
		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; Changed(); } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; Changed(); } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; hasChanged = true; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; Changed(); } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; Changed(); } }
		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 tOffset = value - offsetMin;
				m_SizeDelta -= tOffset;
				m_AnchoredPosition += Vector2.Scale(tOffset, Vector2.one - m_Pivot);
				Changed();
			}
		}
		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 tOffset = value - offsetMax;
				m_SizeDelta += tOffset;
				m_AnchoredPosition += Vector2.Scale(tOffset, m_Pivot);
				Changed();
			}
		}

		private Vector2 AnchorReference
		{
			get
			{
				Rect p = ParentRect;
				return p.position + Vector2.Scale(Vector2.Lerp(m_AnchorMin, m_AnchorMax, 0f) + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot), p.size);
			}
		}

		public override Vector3 localPosition
		{
			get
			{
				Vector2 p = AnchorReference + m_AnchoredPosition;
				return new Vector3(p.x, p.y, m_LocalZ);
			}
			set
			{
				m_AnchoredPosition = (Vector2)value - AnchorReference;
				m_LocalZ = value.z;
				hasChanged = true;
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
			}
		}
	}
}
