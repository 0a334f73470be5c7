// Stand-in for DoozyUI's DoozyUI.UIElement: Show/Hide set isVisible and fire the in/out animation events (no animation is played).
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace DoozyUI
{
	public class UIElement : MonoBehaviour
	{
		[System.Serializable]
		public class ElementName
		{
		}

		public string elementName = UIManager.DEFAULT_ELEMENT_NAME;
		public string elementCategory = UIManager.DEFAULT_CATEGORY_NAME;
		public bool useInAnimationsStartEvents;
		public bool useOutAnimationsFinishEvents;
		public UnityEvent onInAnimationsStart = new UnityEvent();
		public UnityEvent onOutAnimationsFinish = new UnityEvent();

		private bool _isVisible = true;
		private Coroutine _running;

		public bool isVisible { get { return _isVisible; } }

		private void Awake()
		{
			UIManager.elements.Add(this);
		}

		private void OnDestroy()
		{
			UIManager.elements.Remove(this);
		}

		public void Show(bool instantAction = false)
		{
			Stop();
			_isVisible = true;
			if (useInAnimationsStartEvents)
			{
				onInAnimationsStart.Invoke();
			}
		}

		public void Hide(bool instantAction = false, bool shouldDisable = true)
		{
			Stop();
			_isVisible = false;
			if (instantAction || !gameObject.activeInHierarchy)
			{
				OutFinished();
			}
			else
			{
				_running = StartCoroutine(HideRoutine());
			}
		}

		private IEnumerator HideRoutine()
		{
			// This stub waits a single frame before the out-finish event, whereas DoozyUI waits
			// until the element's out animations have played.
			yield return null;
			_running = null;
			OutFinished();
		}

		private void OutFinished()
		{
			if (useOutAnimationsFinishEvents)
			{
				onOutAnimationsFinish.Invoke();
			}
		}

		private void Stop()
		{
			if (_running != null)
			{
				StopCoroutine(_running);
				_running = null;
			}
		}
	}
}
