// Stand-in for Unity's UnityEngine.UI.ContentSizeFitter and AspectRatioFitter: their settings only; no layout math.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ContentSizeFitter : UIBehaviour
	{
		public virtual void SetLayoutVertical()
		{
		}
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public float aspectRatio = 1f;
	}
}
