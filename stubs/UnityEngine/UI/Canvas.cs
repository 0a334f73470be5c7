// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup: scale factor, camera and sorting; group alpha and raycast blocking.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
		public Camera worldCamera;
		public int sortingOrder;
		public bool overrideSorting;
		public string sortingLayerName = "Default";
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool blocksRaycasts = true;
	}
}
