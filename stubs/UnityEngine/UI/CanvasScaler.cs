// Stand-in for Unity's UnityEngine.UI.CanvasScaler: each frame it sets its Canvas's scaleFactor from the screen size, as Unity's does.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

		public ScaleMode uiScaleMode;
		public float scaleFactor = 1f;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public ScreenMatchMode screenMatchMode;
		public float matchWidthOrHeight;
		public float fallbackScreenDPI = 96f;
		public float defaultSpriteDPI = 96f;

		protected virtual void OnEnable()
		{
			Handle();
		}

		protected virtual void Update()
		{
			Handle();
		}

		private void Handle()
		{
			Canvas tCanvas = GetComponent<Canvas>();
			if (tCanvas == null)
			{
				return;
			}
			float tScale = scaleFactor;
			if (uiScaleMode == ScaleMode.ScaleWithScreenSize && Screen.width > 0 && Screen.height > 0)
			{
				float tWidth = Screen.width / referenceResolution.x;
				float tHeight = Screen.height / referenceResolution.y;
				if (screenMatchMode == ScreenMatchMode.Expand)
				{
					tScale = Mathf.Min(tWidth, tHeight);
				}
				else if (screenMatchMode == ScreenMatchMode.Shrink)
				{
					tScale = Mathf.Max(tWidth, tHeight);
				}
				else
				{
					tScale = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(tWidth), Mathf.Log(tHeight), matchWidthOrHeight) / Mathf.Log(2f));
				}
			}
			else if (uiScaleMode == ScaleMode.ConstantPhysicalSize)
			{
				float tDpi = Screen.dpi > 0f ? Screen.dpi : fallbackScreenDPI;
				// Divides by defaultSpriteDPI, unlike Unity, which divides by the DPI of its
				// physical unit (72 for the default, points).
				tScale = tDpi / defaultSpriteDPI;
			}
			tCanvas.scaleFactor = tScale;
		}
	}
}
