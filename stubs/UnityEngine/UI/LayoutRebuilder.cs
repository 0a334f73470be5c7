// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder and LayoutUtility: no layout pass; preferred sizes come from the
// ILayoutElement components on the rect (the largest set one), else from the rect itself.
namespace UnityEngine.UI
{
	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}
	}

	public static class LayoutUtility
	{
		public static float GetPreferredWidth(RectTransform rect)
		{
			return GetPreferred(rect, 0);
		}

		public static float GetPreferredHeight(RectTransform rect)
		{
			return GetPreferred(rect, 1);
		}

		private static float GetPreferred(RectTransform aRect, int aAxis)
		{
			float tSize = -1f;
			foreach (ILayoutElement tElement in aRect.GetComponents<ILayoutElement>())
			{
				if (tElement is Behaviour tBehaviour && !tBehaviour.isActiveAndEnabled)
				{
					continue;
				}
				tSize = Mathf.Max(tSize, aAxis == 0 ? tElement.preferredWidth : tElement.preferredHeight);
			}
			return tSize >= 0f ? tSize : aRect.rect.size[aAxis];
		}
	}
}
