/*
 * Narration controls for an AudioSource found among the children. Each frame, the play and stop
 * buttons swap visibility and the background animator's "Playing" flag follows whether audio is
 * playing. Hiding and changing the clip both stop playback first. Start hides the controls at
 * once.
 */
using RhoTools.Audio;
using UnityEngine;
using UnityEngine.UI;

public class NarrationPlayer : MonoBehaviour
{
	public bool isPlaying
	{
		// False when no child AudioSource was found.
		get { return audioSource != null && audioSource.isPlaying; }
	}

	public Button playBtn;
	public Button stopBtn;
	private AudioSource audioSource;
	public Animator BGAnimator;

	public DoozyUI.UIElement buttonsUIElement;

	// Use this for initialization
	void Start()
	{
		audioSource = GetComponentInChildren<AudioSource>();
		playBtn.onClick.AddListener(delegate { Play(); });
		stopBtn.onClick.AddListener(delegate { Stop(); });
		Hide(true);
	}

	// Update is called once per frame
	void Update()
	{
		playBtn.gameObject.SetActive(!isPlaying);
		stopBtn.gameObject.SetActive(isPlaying);
		BGAnimator.SetBool("Playing", isPlaying);
	}

	public void Play()
	{
		audioSource.Play();
	}

	public void Stop()
	{
		audioSource.Stop();
	}

	public void Show()
	{
		buttonsUIElement.Show(false);
	}

	public void Hide(bool aInstant = false)
	{
		buttonsUIElement.Hide(aInstant);
		Stop();
	}

	public void SetClip(AudioClip clip)
	{
		Stop();
		// The new clip does not start until Play is called.
		audioSource.clip = clip;
	}
}
