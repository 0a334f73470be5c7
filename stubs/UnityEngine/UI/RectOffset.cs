// Stand-in for Unity's UnityEngine.RectOffset: padding on four sides.
namespace UnityEngine
{
	[System.Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;


		public int vertical
		{
			get { return top + bottom; }
		}
	}
}
