/*
 * Shows a ScrollRect's scrollbars only while the user drags it and fades them out afterwards.
 * Awake collects every Graphic under the horizontal and then the vertical scrollbar, remembers
 * each one's original colour and a fully transparent copy, and starts them hidden. The drag
 * callbacks only choose a target colour set through StartTransition. Update does the fading each
 * frame, first waiting out _delay after a drag ends. The fade steps, the delay and the fade-out
 * all share the single _time counter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class AutoHideScrollbar : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	/// <summary>
	/// Seconds to wait after a drag ends before the fade-out starts to move.
	/// </summary>
	[SerializeField] private float _delay = 0.4f;
	[SerializeField] private float _fadeTime = 0.5f;

	private ScrollRect _scroll;

	/// <summary>
	/// Parallel to _graphics, index for index: the visible colours as they were in Awake.
	/// </summary>
	private Color[] _colors;
	/// <summary>
	/// The same RGB as _colors with alpha 0. These are the targets for hiding.
	/// </summary>
	private Color[] _colorsTransparent;

	/// <summary>
	/// Delay takes priority in Update. While _delaying is set, the pending fade does not advance.
	/// </summary>
	private bool _transition;
	private bool _delaying;
	private float _time;

	private Graphic[] _graphics;
	private Color[] _from;
	private Color[] _target;


	private void Awake()
	{
		_scroll = GetComponent<ScrollRect>();
		
		Graphic[] tHorizontal;
		if(_scroll.horizontalScrollbar != null)
		{
			tHorizontal = _scroll.horizontalScrollbar.GetComponentsInChildren<Graphic>();
		}
		else
		{
			tHorizontal = new Graphic[0];
		}

		Graphic[] tVertical;
		if(_scroll.verticalScrollbar != null)
		{
			tVertical = _scroll.verticalScrollbar.GetComponentsInChildren<Graphic>();
		}
		else
		{
			tVertical = new Graphic[0];
		}

		// Horizontal graphics fill the first slots and vertical graphics follow them. The three
		// arrays stay index-aligned. With no scrollbars, all three arrays are empty and nothing
		// fades.
		_graphics = new Graphic[tHorizontal.Length + tVertical.Length];
		_colors = new Color[_graphics.Length];
		_colorsTransparent = new Color[_graphics.Length];

		for(int i = 0; i < tHorizontal.Length; i++)
		{
			Graphic tGraphic = tHorizontal[i];
			Color tColor = tGraphic.color;
			
			_graphics[i] = tGraphic;
			_colors[i] = tColor;
			_colorsTransparent[i] = new Color(tColor.r, tColor.g, tColor.b, 0.0f);
		}
		for(int i = 0; i < tVertical.Length; i++)
		{
			Graphic tGraphic = tVertical[i];
			Color tColor = tGraphic.color;

			_graphics[tHorizontal.Length + i] = tGraphic;
			_colors[tHorizontal.Length + i] = tColor;
			_colorsTransparent[tHorizontal.Length + i] = new Color(tColor.r, tColor.g, tColor.b, 0.0f);
		}

		for(int i = 0; i < _graphics.Length; i++)
		{
			_graphics[i].color = _colorsTransparent[i];
		}

		_transition = false;
		_delaying = false;
	}

	public void OnBeginDrag(PointerEventData data)
	{
		StartTransition(_colors);
	}

	public void OnEndDrag(PointerEventData data)
	{
		StartTransition(_colorsTransparent);
		// Set after StartTransition, which zeroed _time, so the delay counts up from zero. Update
		// resets _time to 0 when the delay ends, so the fade also starts from zero.
		_delaying = true;
	}

	private void Update()
	{
		if(_delaying)
		{
			if(_time >= _delay)
			{
				_delaying = false;
				_time = 0;
			}
			else
			{
				_time += Time.deltaTime;
			}
		}
		else if(_transition)
		{
			if(_time < _fadeTime)
			{
				// Linear progress. With _fadeTime 0.5 and _time 0.25 the colours are halfway. The
				// last step snaps exactly to the target.
				float tFactor = _time / _fadeTime;

				for(int i = 0; i < _graphics.Length; i++)
				{
					_graphics[i].color = Color.Lerp(_from[i], _target[i], tFactor);
				}

				_time += Time.deltaTime;
			}
			else
			{
				for(int i = 0; i < _graphics.Length; i++)
				{
					_graphics[i].color = _target[i];
				}

				_transition = false;
			}
		}
	}

	private void StartTransition(Color[] aTarget)
	{
		// Starts from the colours shown right now, so a fade that is interrupted continues from
		// its current point instead of jumping.
		_from = new Color[_graphics.Length];
		for(int i = 0; i < _graphics.Length; i++)
		{
			_from[i] = _graphics[i].color;
		}
		_target = aTarget;
		_time = 0.0f;
		_transition = true;
	}
}
