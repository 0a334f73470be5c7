// Stand-in for DoozyUI's DoozyUI.UIButton: only its nested name/sound data types are used (DoozyUI_Data).
using System;
using UnityEngine;

namespace DoozyUI
{
	public class UIButton : MonoBehaviour
	{
		[Serializable]
		public class ButtonName
		{
		}

		[Serializable]
		public class ButtonSound
		{
		}
	}
}
