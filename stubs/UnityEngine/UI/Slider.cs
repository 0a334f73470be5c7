// Stand-in for Unity's UnityEngine.UI.Slider: value clamped to [minValue, maxValue], onValueChanged fired when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[System.Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		public float minValue = 0f;
		public float maxValue = 1f;
		[SerializeField] private float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		public virtual float value
		{
			get { return m_Value; }
			set
			{
				float tValue = Mathf.Clamp(value, minValue, maxValue);
				if (m_Value == tValue)
				{
					return;
				}
				m_Value = tValue;
				onValueChanged.Invoke(tValue);
			}
		}
	}
}
