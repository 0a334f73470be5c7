/*
 * Keeps a Toggle and the application's fullscreen state in step, and optionally mirrors the state
 * into an Animator bool.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class CFullscreenToggle : MonoBehaviour
{
    [SerializeField] private bool _useAnimator;
    [SerializeField] private Animator _animator;
    [SerializeField] private string _varName = "on";

	private Toggle _toggle;

	// Use this for initialization
	private void Awake()
	{
		_toggle = GetComponent<Toggle>();
		_toggle.onValueChanged.AddListener(OnToggle);
	}

	private void OnEnable()
	{
		// Changing isOn here fires onValueChanged, so OnToggle applies the state when the values
		// differ.
		_toggle.isOn = Screen.fullScreen;
	}

	private void OnToggle(bool aValue)
	{
		if(_toggle.isOn && !Screen.fullScreen)
		{
			// Entering fullscreen also resizes to the current display resolution rather than only
			// flipping the flag.
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		}
		else
		{
			Screen.fullScreen = _toggle.isOn;
		}

		if(_useAnimator)
		{
			_animator.SetBool(_varName, _toggle.isOn);
		}
	}
}
