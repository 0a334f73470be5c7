// Stand-in for DoozyUI's DoozyUI.UIManager: shows/hides the UIElements registered under a name and category; moves canvases/renderers to a sorting layer.
using System.Collections.Generic;
using UnityEngine;

namespace DoozyUI
{
	public static class UIManager
	{
		public const string DEFAULT_ELEMENT_NAME = "~Element Name~";
		public const string DEFAULT_CATEGORY_NAME = "Uncategorized";

		internal static readonly List<UIElement> elements = new List<UIElement>();

		public static void ShowUiElement(string elementName, string elementCategory = DEFAULT_CATEGORY_NAME, bool instantAction = false)
		{
			foreach (UIElement e in GetUiElements(elementName, elementCategory))
			{
				e.Show(instantAction);
			}
		}

		public static void HideUiElement(string elementName, string elementCategory = DEFAULT_CATEGORY_NAME, bool instantAction = false, bool shouldDisable = true)
		{
			foreach (UIElement e in GetUiElements(elementName, elementCategory))
			{
				e.Hide(instantAction, shouldDisable);
			}
		}

		private static List<UIElement> GetUiElements(string elementName, string elementCategory)
		{
			elements.RemoveAll(e => e == null);
			return elements.FindAll(e => e.elementName == elementName && e.elementCategory == elementCategory);
		}

		public static void UpdateCanvases(GameObject target, string sortingLayerName)
		{
			foreach (Canvas c in target.GetComponentsInChildren<Canvas>(true))
			{
				c.sortingLayerName = sortingLayerName;
			}
		}

		public static void UpdateRenderers(GameObject target, string sortingLayerName)
		{
			foreach (Renderer r in target.GetComponentsInChildren<Renderer>(true))
			{
				r.sortingLayerName = sortingLayerName;
			}
		}
	}
}
