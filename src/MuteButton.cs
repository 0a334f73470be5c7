/*
 * Shows and toggles mute for one sound channel chosen in the inspector, reading and writing
 * volumes through SaveData and GlobalValues. Each frame it polls the volume so the icon follows
 * changes made elsewhere. Music and FX buttons also follow the master volume for their
 * interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteButton : MonoBehaviour
{
	[SerializeField] private SoundOption soundType;
	[SerializeField] private Sprite soundImage;
	[SerializeField] private Sprite muteImage;

	private Image buttonIMG;
	private bool isMuted;
	private Button button; //Los sfx y la musica se desactivan si el sonido master está apagado

	private enum SoundOption
	{
		Master,
		Music,
		FX,
		Voice
	}

	/// <summary>
	/// Returns the saved volume of the selected channel, or 0 for an unknown value.
	/// </summary>
	float GetVolume()
	{
		if (soundType == SoundOption.Master)
		{
			return SaveData.Inst.masterVolume;
		}
		else if (soundType == SoundOption.Music)
		{
			return SaveData.Inst.musicVolume;
		}
		else if (soundType == SoundOption.FX)
		{
			return SaveData.Inst.fxVolume;
		}
		else if (soundType == SoundOption.Voice)
		{
			return SaveData.Inst.voiceVolume;
		}
		return 0;
	}

	// Use this for initialization
	void Start()
	{
		buttonIMG = GetComponent<Image>();
		button = GetComponent<Button>();

		if (GetVolume() == 0)
		{
			buttonIMG.sprite = muteImage;
			isMuted = true;
		}
		else
		{
			buttonIMG.sprite = soundImage;
			isMuted = false;
		}
	}

	private void Update()
	{
		// Sprites change only when the muted state flips, not on every frame.
		if (isMuted)
		{
			if (GetVolume() > 0)
			{
				buttonIMG.sprite = soundImage;
				isMuted = false;
			}
		}
		else
		{
			if (GetVolume() == 0)
			{
				buttonIMG.sprite = muteImage;
				isMuted = true;
			}
		}

		// Master and Voice buttons stay interactable at all times.
		if (soundType == SoundOption.FX || soundType == SoundOption.Music)
		{
			if (button.interactable && SaveData.Inst.masterVolume == 0)
				button.interactable = false;
			else if (!button.interactable && SaveData.Inst.masterVolume > 0)
				button.interactable = true;
		}
		
	}


	void Mute()
	{

		switch (soundType)
		{
			case SoundOption.Master:
				GlobalValues.SetMasterVolume(0);
				break;
			case SoundOption.Music:
				GlobalValues.SetMusicVolume(0);
				break;
			case SoundOption.FX:
				GlobalValues.SetFXVolume(0);
				break;
			case SoundOption.Voice:
				GlobalValues.SetVoiceVolume(0);
				break;
			default:
				Debug.Log("Sound option invalid");
				break;

		}

		buttonIMG.sprite = muteImage;
		isMuted = true;
	}

	void UnMute()
	{
		switch (soundType)
		{
			case SoundOption.Master:
				// Unmuting always sets full volume rather than restoring the level in use before
				// the mute.
				GlobalValues.SetMasterVolume(1);
				break;
			case SoundOption.Music:
				GlobalValues.SetMusicVolume(1);
				break;
			case SoundOption.FX:
				GlobalValues.SetFXVolume(1);
				break;
			case SoundOption.Voice:
				GlobalValues.SetVoiceVolume(1);
				break;
			default:
				Debug.Log("Sound option invalid");
				break;

		}

		buttonIMG.sprite = soundImage;
		isMuted = false;
	}

	public void ToggleMute()
	{
		// Only an exact zero counts as muted. For example, a volume of 0.4 is muted to 0, and the
		// next toggle restores it to 1.
		if (GetVolume() == 0)
		{
			UnMute();
		}
		else
		{
			Mute();
		}
	}
}
