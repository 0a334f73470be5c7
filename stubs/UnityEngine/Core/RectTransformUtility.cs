// Stand-in for Unity's UnityEngine.RectTransformUtility: screen points are world points on an overlay canvas
// (no camera), else they go through the camera.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		private static Vector3 ToWorld(Vector2 aScreenPoint, Camera aCam)
		{
			return aCam == null ? (Vector3)aScreenPoint : aCam.ScreenToWorldPoint(new Vector3(aScreenPoint.x, aScreenPoint.y, 0));
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return rect.rect.Contains((Vector2)rect.InverseTransformPoint(ToWorld(screenPoint, cam)));
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(ToWorld(screenPoint, cam));
			return true;
		}
	}
}
