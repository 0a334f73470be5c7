/*
 * Picks the CanvasScaler mode each time the screen size changes and hides the switch behind a
 * full-screen colour fade. Update watches Screen.width and Screen.height against the cached values
 * and runs CheckScale whenever they differ and no adjustment is already running. OnEnable also
 * runs it. CheckScale fades in a 1x1 texture that OnGUI stretches over the screen. It then tries
 * constant physical size and falls back to scaling with screen size when the result would be
 * smaller than the minimum layout. It then raises MobileEvents.InvokeScreenSizeChange and fades
 * out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(CanvasScaler), typeof(Canvas))]
public class CCanvasScalerCorrector : MonoBehaviour
{
	/// <summary>
	/// True for the whole CheckScale coroutine. It stops Update from starting another run while one
	/// is in progress.
	/// </summary>
	public bool Adjusting { get; private set; }

	[SerializeField] private bool _debug;
	[SerializeField] private Color _debugColor;

	[SerializeField] private bool _useGlobalValues;
	/// <summary>
	/// Minimum layout size in canvas units. When _useGlobalValues is set, Start replaces both
	/// minimums with the GlobalValues ones.
	/// </summary>
	[SerializeField] private int _minScreenWidth = 600;
	[SerializeField] private int _minScreenHeight = 1200;
	[SerializeField] private float _fadeTime = 0.3f;

	// Gestion de cambio de resolucion.
	private int _screenWidth;
	/// <summary>
	/// The last screen size CheckScale handled. Both start at 0, so the first Update also triggers
	/// a check.
	/// </summary>
	private int _screenHeight;

	// Referencias
	private CanvasScaler _scaler;
	private Canvas _canvas;

	// Animacion de transiciones.
	private bool _fade;
	/// <summary>
	/// Created lazily by Foreground. Its single pixel holds the current overlay colour.
	/// </summary>
	private Texture2D _fgColor;

	/// <summary>
	/// Night mode selects the night background colour and day mode the day one, so the overlay
	/// matches the page behind it.
	/// </summary>
	private Color GetFadeColor { get { return SaveData.Inst.nightMode == false ? GlobalValues.BookData.dayBGColor : GlobalValues.BookData.nightBGColor; } }
	/// <summary>
	/// Writing the colour calls Apply so the GPU copy that OnGUI draws is updated.
	/// </summary>
	private Color FadeColor { get { return Foreground.GetPixel(0, 0); } set { Foreground.SetPixel(0, 0, value); Foreground.Apply(); } }
	private Texture2D Foreground
	{
		get
		{
			if(_fgColor == null)
			{
				_fgColor = new Texture2D(1, 1);
			}

			return _fgColor;
		}
	}

	private void Awake()
	{
		_scaler = GetComponent<CanvasScaler>();
		_canvas = GetComponent<Canvas>();
	}

	private void Start()
	{
		if(_useGlobalValues)
		{
			_minScreenHeight = GlobalValues.Inst.minScreenHeight;
			_minScreenWidth = GlobalValues.Inst.minScreenWidth;
		}
	}

	private void Update()
	{
		if(Adjusting == false)
		{
			if(Screen.height != _screenHeight ||
			   Screen.width != _screenWidth)
			{
				StartCoroutine(CheckScale());
			}
		}
	}

	private void OnEnable()
	{
		StartCoroutine(CheckScale());
	}

	private IEnumerator CheckScale()
	{
		Adjusting = true;
		float tTime = 0;

		#region FadeIn 

		Color tColorStart = GetFadeColor;
		tColorStart.a = 0;
		_fade = true;
		// Uses unscaled time so the fade still runs when Time.timeScale is 0.
		while(tTime < _fadeTime)
		{
			FadeColor = Color.Lerp(tColorStart, GetFadeColor, tTime / _fadeTime);

			tTime += Time.unscaledDeltaTime;
			yield return null;
		}
		FadeColor = GetFadeColor;

		#endregion

		yield return null;

		#region Calculo de la escala

		_scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPhysicalSize;

		// Waits one frame after switching to ConstantPhysicalSize so that _canvas.scaleFactor
		// reflects the physical-size scaling before it is read below.
		yield return null;

		_screenWidth = Screen.width;
		_screenHeight = Screen.height;

		// Without a reported DPI, physical sizing cannot work, so the code goes straight to
		// screen-size scaling.
		if(Screen.dpi == 0)
		{
			_scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		}
		else
		{
			// Canvas units available under physical sizing. For example, a 1080x1920 screen with
			// scaleFactor 2 gives 540x960. That is below 600x1200, so the branch below switches to
			// Expand around the minimum resolution.
			int tWidth = Mathf.FloorToInt(Screen.width / _canvas.scaleFactor);
			int tHeight = Mathf.FloorToInt(Screen.height / _canvas.scaleFactor);
			if(tWidth < _minScreenWidth || tHeight < _minScreenHeight)
			{
				_scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
				_scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

				_scaler.referenceResolution = new Vector2(_minScreenWidth, _minScreenHeight);
			}
		}

		#endregion

		yield return null;

		// Listeners such as SpriteToCamera relayout here, while the overlay still hides the
		// screen.
		MobileEvents.InvokeScreenSizeChange();

		yield return null;

		#region FadeOut

		tTime = 0;

		Color tColorEnd = GetFadeColor;
		tColorEnd.a = 0;

		_fade = true;
		while(tTime < _fadeTime)
		{
			FadeColor = Color.Lerp(GetFadeColor, tColorEnd, tTime / _fadeTime);

			tTime += Time.unscaledDeltaTime;
			yield return null;
		}
		FadeColor = GetFadeColor;

		#endregion

		_fade = false;
		Adjusting = false;
	}

	#region DEBUG

	private void OnGUI()
	{
		if(_debug)
		{
			GUI.color = _debugColor;

			Rect tRect = new Rect(20, 20, Screen.width, 20);
			GUI.Label(tRect, "Resolution: " + Screen.width + "x" + Screen.height);
			tRect.y += tRect.height;
			GUI.Label(tRect, "Scaled: " + Screen.width / _canvas.scaleFactor + "x" + Screen.height / _canvas.scaleFactor);
			tRect.y += tRect.height;
			GUI.Label(tRect, "DPI: " + Screen.dpi);
			tRect.y += tRect.height;
			GUI.Label(tRect, "Scale mode: " + _scaler.uiScaleMode);
		}
		

		// The overlay is drawn only while a fade is active.
		if(_fade)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Foreground);
		}
	}

	#endregion
}
