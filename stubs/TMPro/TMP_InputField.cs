// Stand-in for TextMesh Pro's TMP_InputField: its text, and onValueChanged fired when the text changes.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		string _text = "";

		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return _text; }
			set
			{
				string v = value ?? "";
				if (v == _text)
				{
					return;
				}
				_text = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
