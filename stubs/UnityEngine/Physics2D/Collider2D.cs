// Stand-in for Unity's 2D physics components: no simulation runs; colliders give their world bounds from
// their shape and transform, and OverlapPoint tests a point against the shape.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }

		public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }

		/// <summary>
		/// Tests the bounds box; Unity tests the collider's own shape.
		/// </summary>
		public virtual bool OverlapPoint(Vector2 point)
		{
			Bounds b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		public override Bounds bounds
		{
			// Scales by lossyScale but ignores rotation, unlike Unity, whose bounds enclose the
			// rotated box.
			get { return new Bounds(transform.TransformPoint(offset), Vector3.Scale(size, transform.lossyScale)); }
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[0];

		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(points.Length > 0 ? points[0] + offset : offset), Vector3.zero);
				foreach (Vector2 p in points)
					b.Encapsulate(transform.TransformPoint(p + offset));
				return b;
			}
		}

		public override bool OverlapPoint(Vector2 point)
		{
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
			{
				Vector3 a = transform.TransformPoint(points[i] + offset), c = transform.TransformPoint(points[j] + offset);
				if ((a.y > point.y) != (c.y > point.y) && point.x < (c.x - a.x) * (point.y - a.y) / (c.y - a.y) + a.x)
					inside = !inside;
			}
			return inside;
		}
	}

	public class Rigidbody2D : Component
	{
		private bool m_Sleeping;

		public void Sleep() { m_Sleeping = true; }
		public void WakeUp() { m_Sleeping = false; }
	}

	public class Collision2D
	{
	}
}
