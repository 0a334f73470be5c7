/*
 * Horizontal page swiper whose pages are equal-width children of a content rect, with page i shown
 * when the content sits at x = -i × width. A state machine in Update reads single-touch input. A
 * touch on the area, outside the obstructions, starts SAMPLING. A mostly horizontal move after the
 * sample time switches to SLIDING, where the content follows the finger, clamped between the first
 * and last page. Release picks the current page or a neighbour and animates there in RETURNING
 * before firing the change event. Configured keys jump pages directly. Pages must exist
 * (CreateEmptyPages) before the other page calls.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CPaginator : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// Invoked whenever a RETURNING animation or an instant SetPage completes.
	/// </summary>
	[SerializeField] private UnityEvent _onChangePage = null;

	public enum State
	{
		IDLE,
		SAMPLING,
		SLIDING,
		RETURNING
	}

	[SerializeField] private RectTransform _content;

	/// <summary>
	/// A touch that starts inside any of these rects does not begin a swipe.
	/// </summary>
	[SerializeField] private RectTransform[] _obstructions;

	[SerializeField] private bool _truncateSlide = false;

	/// <summary>
	/// Fraction of the screen width, in canvas units, that a drag must pass before release moves to
	/// a neighbouring page; 0.3 means 30 percent.
	/// </summary>
	[SerializeField] private float _maxDistance = 0.3f;

	[SerializeField] private float _transitionTime = 0.3f;

	[SerializeField] private Camera _UICamera;

	[SerializeField] [Header("Teclas de scroll")] private KeyCode[] _rightKey;

	[SerializeField] private KeyCode[] _leftKey;

	[SerializeField] private KeyCode[] _upKey;

	[SerializeField] private KeyCode[] _downKey;

	[Header("spark attributes")] public BoolVariable isSparkActive;

	public GameObject sparkBackground;

	public int currentPage { get; private set; }

	private RectTransform _transform;

	private RectTransform[] _pages;

	private Canvas _canvas;
	private CanvasScaler _canvasScaler;
	/// <summary>
	/// Canvas units per screen pixel, the reference height divided by the screen height; e.g. 1080
	/// / 2160 = 0.5. Touch positions are scaled by it.
	/// </summary>
	private float _ratio;
	private Vector2 _prevTouchPos;
	private float _maxDistToCenter;

	private Vector2 _origin,
		_target;

	/// <summary>
	/// Set by Stop; while it is set, Update only lets a RETURNING animation finish.
	/// </summary>
	private bool _stop;

	public State _state;
	private float _time;

	public int Length
	{
		get { return _pages.Length; }
	}

	public bool Initialized
	{
		get { return _pages != null; }
	}

	#endregion

	#region Builtin

	void Awake()
	{
		_canvas = GetComponentInParent<Canvas>();
		_canvasScaler = _canvas.GetComponent<CanvasScaler>();
		_transform = GetComponent<RectTransform>();
	}

	private void ApiStart()
	{
		MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);
		SetState(State.IDLE);
		sparkBackground.SetActive(false);
	}

	void OnDestroy()
	{
		MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
	}

	#endregion

	#region Behaviour

	private void SetState(State aState)
	{
		_state = aState;
		// The timer restarts on every change; SAMPLING and RETURNING measure their durations from
		// it.
		_time = 0;
		switch (_state)
		{
			case State.IDLE:
				break;
			case State.SAMPLING:
				// SAMPLING keeps the unscaled touch start; RETURNING keeps the current content
				// position as the animation start.
				_origin = CTouchInputControl.GetOneTouchPos();
				break;
			case State.SLIDING:
				break;
			case State.RETURNING:
				_origin = _content.anchoredPosition;
				break;
		}
	}

	private void Update()
	{
		if (_stop && _state != State.RETURNING) return;
		// While the spark flag is on, the background shows and no input is handled, but the timer
		// still grows.
		if (isSparkActive.Value)
		{
			sparkBackground.gameObject.SetActive(true);
		}
		else
		{
			switch (_state)
			{
				// Espera a la muestra
				case State.IDLE:
					sparkBackground.gameObject.SetActive(false);
					if (CTouchInputControl.GetOneTouchDown())
					{
						GetTouchPos(out _prevTouchPos);
						// The hit test uses raw screen coordinates, while _prevTouchPos is stored
						// scaled by _ratio.
						if (PointerOn(CTouchInputControl.GetOneTouchPos()))
						{
							SetState(State.SAMPLING);
							return;
						}
					}

					// Keys only turn pages in IDLE when no swipe began on this frame.
					if (RightPressed())
					{
						SetPage(currentPage + 1);
						return;
					}

					if (LeftPressed())
					{
						SetPage(currentPage - 1);
						return;
					}

					break;

				// Espera a la finalizacion de la muesta del frame actual y analiza hacia donde moverse
				case State.SAMPLING:
					if (!CTouchInputControl.GetOneTouch())
					{
						SetState(State.IDLE);
						return;
					}

					if (_time >= GlobalValues.SampleTime)
					{
						// Movement since sampling began, scaled to canvas units. For example,
						// (+40, -10) px at ratio 0.5 gives (20, -5); horizontal wins, so the
						// content moves 20. A mostly vertical move keeps SAMPLING and is tested
						// again each frame.
						Vector2 fin = (CTouchInputControl.GetOneTouchPos() - _origin) * _ratio;
						if (Mathf.Abs(fin.x) > Mathf.Abs(fin.y))
						{
							// Desplazamiento horizontal
							fin.y = 0;
							_content.anchoredPosition += fin;

							// The left border is the last page's position, the most negative x;
							// the right border is the first page's, 0.
							float left = LeftBorder();
							if (_content.anchoredPosition.x < left)
								_content.anchoredPosition = Vector2.right * left;
							else
							{
								float right = RightBorder();
								if (_content.anchoredPosition.x > right)
									_content.anchoredPosition = Vector2.right * right;
							}

							GetTouchPos(out _prevTouchPos);
							SetState(State.SLIDING);
						}

						return;
					}

					break;

				// Desplazandose
				case State.SLIDING:
					if (CTouchInputControl.GetOneTouch())
					{
						GetTouchPos(out Vector2 currTouchPos);
						// Only the horizontal change is applied; both positions are in canvas
						// units.
						float difX = currTouchPos.x - _prevTouchPos.x;
						_content.anchoredPosition += Vector2.right * difX;
						float left = LeftBorder();
						if (_content.anchoredPosition.x < left)
							_content.anchoredPosition = Vector2.right * left;
						else
						{
							float right = RightBorder();
							if (_content.anchoredPosition.x > right)
								_content.anchoredPosition = Vector2.right * right;
						}

						_prevTouchPos = currTouchPos;
					}
					else
					{
						// A positive dist means the content was dragged left past the current
						// page. Example: width 1000, page 1 at -1000 and content at -1400 give
						// dist 400; with a threshold of 300, release moves to page 2 if that page
						// exists.
						float dist = GetItemPosition(currentPage) - _content.anchoredPosition.x;
						if (dist > _maxDistToCenter && currentPage < _pages.Length - 1)
							currentPage++;
						else if (dist < -_maxDistToCenter && currentPage > 0)
							currentPage--;
						_target = Vector2.right * GetItemPosition(currentPage);
						SetState(State.RETURNING);
						return;
					}

					break;

				// Retornando a su posicion correcta
				case State.RETURNING:
					if (_time < _transitionTime)
						_content.anchoredPosition = Vector2.Lerp(_origin, _target, _time / _transitionTime);
					else
					{
						_content.anchoredPosition = _target;
						_onChangePage.Invoke();
						SetState(State.IDLE);
						return;
					}

					break;
			}
		}

		// Frames that return early from the switch skip this increment.
		_time += Time.deltaTime;
	}

	public void CreateEmptyPages(int aLength)
	{
		_pages = new RectTransform[aLength];
		for (int It = 0; It < _pages.Length; It++)
		{
			// Each page is a new empty object; SetPageContent places content into it.
			RectTransform newPage = new GameObject("Page " + It).AddComponent<RectTransform>();
			_pages[It] = newPage;
		}

		OrderPages();
		LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
		// Not instant, so the content animates from where it is to page 0.
		SetPage(0);
	}

	private void OrderPages()
	{
		// Componentes del content
		_content.anchorMin = Vector2.zero;
		_content.anchorMax = Vector2.up;
		// Page width is the screen width in canvas units; the content spans that width times the
		// page count.
		float width = Screen.width / _canvas.scaleFactor;
		_content.sizeDelta = Vector2.right * width * _pages.Length;
		_content.pivot = Vector2.up * 0.5f;

		// Componentes de las paginas
		for (int It = 0; It < _pages.Length; It++)
		{
			RectTransform page = _pages[It];
			page.SetParent(_content);
			page.localScale = Vector3.one;
			page.anchorMin = Vector2.zero;
			page.anchorMax = Vector2.up;
			page.sizeDelta = Vector2.right * width;
			page.pivot = Vector2.up * 0.5f;
			page.anchoredPosition = Vector2.right * It * width;
		}
	}

	public void OnScreenSizeChange()
	{
		StartCoroutine(ScreenSizeChangeRoutine());
	}

	private IEnumerator ScreenSizeChangeRoutine()
	{
		if (_canvas == null)
		{
			_canvas = GetComponentInParent<Canvas>();
			_canvasScaler = _canvas.GetComponent<CanvasScaler>();
		}

		if (_pages != null)
		{
			// Waits three frames, then lays the pages out again at the new size.
			yield return null;
			yield return null;
			yield return null;

			OrderPages();

			// Ratio del Canvas para comprobar los inputs
			_ratio = _canvasScaler.referenceResolution.y / Screen.height;
			if (CTouchInputControl.GetOneTouch())
				GetTouchPos(out _prevTouchPos);

			_maxDistToCenter = Screen.width * _ratio * _maxDistance;
			// Snaps to the current page without animation or event.
			_content.anchoredPosition = Vector2.right * GetItemPosition(currentPage);
		}
	}

	private void GetTouchPos(out Vector2 aPos)
	{
		aPos = CTouchInputControl.GetOneTouchPos() * _ratio;
	}

	private float GetItemPosition(int aItem)
	{
		// Example: content width 3000 with 3 pages puts page 2 at -2000.
		return -(_content.sizeDelta.x / _pages.Length) * aItem;
	}

	public void SetPage(int aPage, bool aInstant = false)
	{
		// Out-of-range pages are ignored, so keys at either end do nothing.
		if (aPage >= 0 && aPage < _pages.Length)
		{
			currentPage = aPage;
			_target = Vector2.right * GetItemPosition(aPage);
			if (aInstant)
				GlobalValues.ExecuteNextFrame(() =>
				{
					_content.anchoredPosition = _target;
					_onChangePage.Invoke();
					SetState(State.IDLE);
				});
			else
				SetState(State.RETURNING);
		}
	}

	private bool PointerOn(Vector2 aPos)
	{
		for (int It = 0; It < _obstructions.Length; It++)
			if (RectContainsPoint(_obstructions[It], aPos))
				return false;
		return RectContainsPoint(_transform, aPos);
	}

	private bool RectContainsPoint(RectTransform aTransform, Vector2 aPos)
	{
		return RectTransformUtility.RectangleContainsScreenPoint(aTransform, aPos, _UICamera);
	}

	private float LeftBorder()
	{
		return GetItemPosition(_pages.Length - 1);
	}

	private float RightBorder()
	{
		return GetItemPosition(0);
	}

	#endregion

	#region Public methods

	public void RemovePageContent(int aPage)
	{
		if (aPage >= 0 && aPage < _pages.Length)
		{
			RectTransform page = _pages[aPage];
			// Only child 0 is destroyed, and Destroy takes effect at the end of the frame.
			if (page.childCount > 0)
				Destroy(page.GetChild(0).gameObject);
		}
	}

	public void SetPageContent(RectTransform aContent, int aPage)
	{
		if (0 <= aPage && aPage < _pages.Length)
		{
			RemovePageContent(aPage);
			// The content is stretched to fill the page exactly.
			aContent.SetParent(_pages[aPage]);
			aContent.anchorMin = Vector2.zero;
			aContent.anchorMax = Vector2.one;
			aContent.anchoredPosition = Vector2.zero;
			aContent.sizeDelta = Vector2.zero;
			aContent.localScale = Vector3.one;
		}
	}

	public Transform GetCurrentPageContent()
	{
		// Expects the current page to already hold content at child 0.
		return _pages[currentPage].GetChild(0);
	}

	public Transform GetPageContent(int aPage)
	{
		if (0 <= aPage && aPage < _pages.Length)
			return _pages[aPage].GetChild(0);
		return null;
	}

	public void Stop()
	{
		_stop = true;
		// A SAMPLING gesture is dropped; SLIDING stays frozen until Resume, while RETURNING still
		// completes.
		if (_state == State.SAMPLING) SetState(State.IDLE);
	}

	public void Resume()
	{
		_stop = false;
	}

	public Camera GetCamera()
	{
		return _UICamera;
	}

	public bool IsRunning()
	{
		return !_stop;
	}

	public bool IsMoving()
	{
		return _state == State.SLIDING || _state == State.RETURNING;
	}

	public int GetLastPageIndex()
	{
		return _pages.Length - 1;
	}

	#endregion

	#region Inputs

	private bool RightPressed()
	{
		for (int It = 0; It < _rightKey.Length; It++)
			if (Input.GetKeyDown(_rightKey[It]))
				return true;
		return false;
	}

	private bool LeftPressed()
	{
		for (int It = 0; It < _leftKey.Length; It++)
			if (Input.GetKeyDown(_leftKey[It]))
				return true;
		return false;
	}

	public bool IsReady()
	{
		return _pages != null;
	}

	#endregion
}
