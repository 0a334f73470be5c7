// Stand-in for DoozyUI's DoozyUI.UIAnimator: only its nested SoundDetails data type is used (DoozyUI_Data).
using System;

namespace DoozyUI
{
	public static class UIAnimator
	{
		[Serializable]
		public class SoundDetails
		{
		}
	}
}
