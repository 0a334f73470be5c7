/*
 * Checks the app's audio paths from end to end. Mute buttons and options sliders write decibel
 * values into the AudioManager's mixer, and those values come back on a restarted app. PlayMusic
 * components crossfade clips on AudioManager's sources, and FeedbackSystem plays simple and
 * weighted composite sound events. Each test resets the scene through TestScene, builds only the
 * components it needs, fills their fields by name with Set, and advances frames with
 * EngineLoop.Step or StepUntil before it asserts.
 */
using System;
using System.Linq;
using System.Reflection;
using RhoTools.Audio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AudioTests
{
	/// <summary>
	/// Reads a mixer parameter and rounds it to three decimals, so a value such as -79.99999
	/// compares equal to -80; the assert fails the test when GetFloat reports no parameter by that
	/// name.
	/// </summary>
	private static float Db(string aParam)
	{
		float v;
		Assert.True(AudioManager.Inst.ActiveAudioMixer.GetFloat(aParam, out v));
		return (float)Math.Round(v, 3);
	}

	/// <summary>
	/// Finds the one AudioManager source that holds this clip and is still playing, or null when
	/// none is; SingleOrDefault throws if two such sources play at once.
	/// </summary>
	private static AudioSource Playing(AudioClip aClip) { return AudioManager.Inst.GetComponents<AudioSource>().SingleOrDefault(s => s.clip == aClip && s.isPlaying); }

	private static Button MuteButton(string aType)
	{
		Button tButton = Scenes.Button(aType + "Mute", null, null);
		// SoundOption is a private nested enum, so it is reached by reflection; aType must name
		// one of its members exactly, or Enum.Parse throws.
		Type tOption = typeof(MuteButton).GetNestedType("SoundOption", BindingFlags.NonPublic);
		MuteButton tMute = tButton.gameObject.AddComponent<MuteButton>().Set("soundType", Enum.Parse(tOption, aType))
			.Set("soundImage", Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).Set("muteImage", Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
		// The click is wired by hand here, so invoking onClick is what runs ToggleMute.
		tButton.onClick.AddListener(tMute.ToggleMute);
		return tButton;
	}

	// The options screen's controls, as the main menu scene holds them.
	private static OptionsMenu OptionsMenu()
	{
		GameObject tGo = TestScene.Inactive("OptionsMenu");
		OptionsMenu tOptions = tGo.AddComponent<OptionsMenu>();
		foreach (FieldInfo f in typeof(OptionsMenu).GetFields().Where(f => f.FieldType == typeof(Button) || f.FieldType == typeof(Slider)))
		{
			// Each public Button or Slider field gets its own child named after the field, with
			// its Image as target graphic so that state transitions have something to tint.
			Selectable tControl = (Selectable)Scenes.Ui(f.Name, tGo.transform, typeof(Image), f.FieldType).GetComponent(f.FieldType);
			tControl.targetGraphic = tControl.GetComponent<Image>();
			f.SetValue(tOptions, tControl);
		}
		tOptions.Version = Scenes.Text("Version", tGo.transform);
		// The object stays inactive until every field is set, so the menu's Awake or OnEnable
		// finds them filled in.
		tGo.SetActive(true);
		return tOptions;
	}

	[Fact]
	public void MuteButtonsAndOptionsSlidersReachTheMixerAndTheSavedVolumesComeBackOnTheNextStart()
	{
		TestScene.Reset();
		TestScene.StartApp();
		// One frame lets the app's start-up run before the mixer is read; a fresh start leaves
		// master at 0 dB.
		EngineLoop.Step(1);
		Assert.Equal(0f, Db("MasterVol"));
		Button tMaster = MuteButton("Master"), tMusic = MuteButton("Music");
		EngineLoop.Step(1);
		Sprite tSound = tMusic.GetComponent<Image>().sprite;

		// Muting music sets its parameter to -80 dB at once, and the button's sprite changes from
		// the sound image.
		tMusic.onClick.Invoke();
		Assert.Equal(-80f, Db("MusicVol"));
		Assert.NotSame(tSound, tMusic.GetComponent<Image>().sprite);
		// With master muted, the music mute button stops being interactable after a frame;
		// unmuting master gives it back.
		tMaster.onClick.Invoke();
		EngineLoop.Step(1);
		Assert.Equal(-80f, Db("MasterVol"));
		Assert.False(tMusic.interactable);
		tMaster.onClick.Invoke();
		EngineLoop.Step(1);
		Assert.True(tMusic.interactable);
		OptionsMenu tOptions = OptionsMenu();
		tOptions.SetUp();
		// The expected levels follow 20·log10 of the linear volume: 0.1 gives -20 dB for FX and
		// 0.01 gives -40 dB for voice.
		GlobalValues.SetVoiceVolume(0.01f);
		tOptions.sliderSFX.value = 0.1f;
		Assert.Equal(-20f, Db("FXVol"));
		Assert.Equal(-40f, Db("VoiceVol"));

		// aKeepFiles keeps the saved files, so the second start must read back master at 0, music
		// muted at -80, and the FX and voice levels set above.
		TestScene.Reset(aKeepFiles: true);
		TestScene.StartApp();
		EngineLoop.Step(1);
		Assert.Equal(new[] { 0f, -80f, -20f, -40f }, new[] { Db("MasterVol"), Db("MusicVol"), Db("FXVol"), Db("VoiceVol") });
	}

	[Fact]
	public void PlayMusicFadesItsClipInOverTheOldOneAndStopEndsBoth()
	{
		TestScene.Reset();
		AudioClip tFirst = new AudioClip { name = "first" }, tSecond = new AudioClip { name = "second" };
		GameObject tGo = TestScene.Inactive("Music");
		PlayMusic tMusic = tGo.AddComponent<PlayMusic>().Set("_music", tFirst).Set("_playOnWake", true);
		tGo.SetActive(true);
		EngineLoop.Step(2);
		// Two frames into its fade-in the first clip is audible but well below full volume;
		// StepUntil then waits for it to reach 1.
		Assert.InRange(Playing(tFirst).volume, 0.01f, 0.5f);
		EngineLoop.StepUntil(() => Playing(tFirst).volume == 1f);

		PlayMusic tOther = new GameObject("Other").AddComponent<PlayMusic>().Set("_music", tSecond);
		tOther.Play();
		EngineLoop.Step(5);
		// Five frames after the second PlayMusic starts, the first clip is fading down while the
		// second rises; the first source stops once it has faded out.
		Assert.True(Playing(tFirst).volume < 1f && Playing(tSecond).volume > 0f);
		Assert.True(EngineLoop.StepUntil(() => Playing(tFirst) == null));
		Assert.Equal(1f, Playing(tSecond).volume);
		// Playing the clip that is already playing leaves its volume at 1, with no restart or new
		// fade.
		tOther.Play();
		Assert.Equal(1f, Playing(tSecond).volume);
		// Stop called on the first component also ends the second one's clip.
		tMusic.Stop();
		Assert.Null(Playing(tSecond));
	}

	[Fact]
	public void FeedbackPlaysThePositiveAndNegativeSoundEvents()
	{
		TestScene.Reset();
		AudioClip[] tClips = { new AudioClip(), new AudioClip(), new AudioClip() };
		SimpleAudioEvent tPositive = ScriptableObject.CreateInstance<SimpleAudioEvent>();
		tPositive.clips = new[] { tClips[0] };
		tPositive.volume = new RangedFloat { minValue = 0.5f, maxValue = 0.8f };
		tPositive.pitch = new RangedFloat { minValue = 1f, maxValue = 1.2f };
		SimpleAudioEvent tWrong = ScriptableObject.CreateInstance<SimpleAudioEvent>(), tRight = ScriptableObject.CreateInstance<SimpleAudioEvent>();
		tWrong.clips = new[] { tClips[1] };
		tRight.clips = new[] { tClips[2] };
		CompositeAudioEvent tNegative = ScriptableObject.CreateInstance<CompositeAudioEvent>();
		// The wrong entry weighs 0 and the right one 2, so every negative pick lands on tClips[2].
		tNegative.Entries = new[] { new CompositeAudioEvent.CompositeEntry { Event = tWrong, Weight = 0f }, new CompositeAudioEvent.CompositeEntry { Event = tRight, Weight = 2f } };

		GameObject tGo = TestScene.Inactive("GameUI");
		tGo.AddComponent<FeedbackSystem>().Set("_timeText", Scenes.Text("Time", tGo.transform)).Set("_feedbackAnimator", tGo.AddComponent<Animator>())
			.Set("_positiveParticles", Scenes.Ui("Positive", tGo.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>())
			.Set("_negativeParticles", Scenes.Ui("Negative", tGo.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>())
			.Set("_audioPositive", tPositive).Set("_audioNegative", tNegative);
		tGo.SetActive(true);
		FeedbackSystem tFeedback = tGo.GetComponent<FeedbackSystem>();
		// Even calls play the positive event and odd calls the negative one. The last source on
		// AudioManager must hold the matching clip, and each positive play must stay within the
		// 0.5–0.8 volume and 1–1.2 pitch ranges.
		for (int i = 0; i < 20; i++)
		{
			tFeedback.ShowCorrectFeedback(i % 2 == 0);
			AudioSource tSource = AudioManager.Inst.GetComponents<AudioSource>().Last();
			Assert.Same(tClips[i % 2 == 0 ? 0 : 2], tSource.clip);
			if (i % 2 == 0) Assert.True(tSource.volume >= 0.5f && tSource.volume <= 0.8f && tSource.pitch >= 1f && tSource.pitch <= 1.2f);
		}
	}
}
