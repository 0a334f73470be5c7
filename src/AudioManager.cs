/*
 * The one audio manager, kept across scenes. Music plays on two sources so that a new clip fades
 * in while the old one fades out; sound effects play on a pool of sources, a silent one being
 * reused before a new one is added. Volumes are given linear (0..1) and set on the mixer's
 * exposed parameters in decibels. Everything goes through static calls on Inst.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace RhoTools.Audio
{
    public class AudioManager : MonoBehaviour
    {
        private const string MASTER_VOL = "MasterVol";
        private const string MUSIC_VOL  = "MusicVol";
        private const string FX_VOL     = "FXVol";
        private const float  MIN_VOL    = 0.0001f;     // -80 dB, the mixer's silence

        [SerializeField]
        private AudioMixer      _audioMixer;
        [SerializeField]
        private AudioMixerGroup _musicGroup;
        [SerializeField]
        private AudioMixerGroup _fxGroup;
        // Exposed parameter of each custom group, by group number (GlobalValues.VOICE_GRUOP is 0).
        [SerializeField]
        private string[]        _customVolParams;

        /// <summary>
        /// Shared by every static call. Awake sets it, and Inst fills it when it is still empty.
        /// </summary>
        private static AudioManager _inst;

        private AudioSource         _music;
        private AudioSource         _musicOld;
        private List<AudioSource>   _fxSources = new List<AudioSource>();
        private Coroutine           _fade;

        /// <summary>
        /// Uses the manager found in the loaded scenes, or else makes one. A made one runs Awake in
        /// AddComponent, but it has no mixer, so the volume setters do nothing.
        /// </summary>
        public static AudioManager Inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = FindObjectOfType<AudioManager>();
                    if (_inst == null)
                    {
                        _inst = new GameObject("AudioManager").AddComponent<AudioManager>();
                    }
                }
                return _inst;
            }
        }

        public AudioMixer ActiveAudioMixer
        {
            get { return _audioMixer; }
        }

        private void Awake()
        {
            // A second manager, for example one in a scene loaded later, destroys its own object.
            // The return skips the rest, so no extra music sources are added.
            if (_inst != null && _inst != this)
            {
                Destroy(gameObject);
                return;
            }
            _inst = this;
            DontDestroyOnLoad(gameObject);
            // These two sources swap roles on each music change.
            _music = NewSource(_musicGroup);
            _musicOld = NewSource(_musicGroup);
        }

        private AudioSource NewSource(AudioMixerGroup aGroup)
        {
            AudioSource tSource = gameObject.AddComponent<AudioSource>();
            tSource.outputAudioMixerGroup = aGroup;
            return tSource;
        }

        // A null clip fades the music out. The clip already playing goes on untouched.
        public static void PlayMusic(AudioClip aClip, float aTransitionTime)
        {
            Inst.InPlayMusic(aClip, aTransitionTime);
        }

        private void InPlayMusic(AudioClip aClip, float aTime)
        {
            // The same clip already playing returns without a restart. A null clip always goes on
            // and fades the music out.
            if (aClip != null && _music.clip == aClip && _music.isPlaying)
            {
                return;
            }
            // Stopping a running fade leaves both volumes where that fade had put them.
            if (_fade != null)
            {
                StopCoroutine(_fade);
            }
            // A source still fading out is cut; the current one fades out from where it is.
            _musicOld.Stop();
            // After the swap, the source that was current becomes _musicOld and keeps its volume.
            // The stopped source becomes current and starts at 0.
            AudioSource tOld = _musicOld;
            _musicOld = _music;
            _music = tOld;
            _music.clip = aClip;
            _music.loop = true;
            _music.volume = 0f;
            if (aClip != null)
            {
                _music.Play();
            }
            _fade = StartCoroutine(Fade(aTime));
        }

        /// <summary>
        /// A linear crossfade on unscaled time, so it still runs when timeScale is 0. For example,
        /// with aTime 2 at t 0.5, the new source is at 0.25 and the old one at 0.75 of its start
        /// volume. With aTime 0 or less, the loop is skipped and the new source goes straight to 1.
        /// </summary>
        private IEnumerator Fade(float aTime)
        {
            float tStartVol = _musicOld.volume;
            for (float t = 0f; t < aTime; t += Time.unscaledDeltaTime)
            {
                _music.volume = t / aTime;
                _musicOld.volume = tStartVol * (1f - t / aTime);
                yield return null;
            }
            _music.volume = 1f;
            _musicOld.Stop();
        }

        public static void StopMusic()
        {
            AudioManager tInst = Inst;
            if (tInst._fade != null)
            {
                tInst.StopCoroutine(tInst._fade);
            }
            tInst._music.Stop();
            tInst._musicOld.Stop();
        }

        /// <summary>
        /// Returns the source so the caller can stop a looping effect. Once it stops playing,
        /// GetFXSource can hand it out again.
        /// </summary>
        public static AudioSource PlayFX(AudioClip aClip, bool aLoop = false, int aPriority = 128)
        {
            AudioSource tSource = Inst.GetFXSource(aLoop, aPriority);
            tSource.clip = aClip;
            tSource.Play();
            return tSource;
        }

        public static AudioSource PlayFX(AudioEvent aEvent, bool aLoop = false)
        {
            AudioSource tSource = Inst.GetFXSource(aLoop, aEvent.priority);
            aEvent.Play(tSource);
            return tSource;
        }

        private AudioSource GetFXSource(bool aLoop, int aPriority)
        {
            // Any source that is not playing counts as free, including a paused one. New sources
            // are added only when every source in the pool is busy.
            AudioSource tSource = _fxSources.Find(s => !s.isPlaying);
            if (tSource == null)
            {
                tSource = NewSource(_fxGroup);
                _fxSources.Add(tSource);
            }
            // A reused source keeps its last loop, priority, volume and pitch, so all four are
            // reset here.
            tSource.loop = aLoop;
            tSource.priority = aPriority;
            tSource.volume = 1f;
            tSource.pitch = 1f;
            return tSource;
        }

        public static void SetMasterVol(float aVol)
        {
            Inst.SetVol(MASTER_VOL, aVol);
        }

        public static void SetMusicVol(float aVol)
        {
            Inst.SetVol(MUSIC_VOL, aVol);
        }

        public static void SetFXVol(float aVol)
        {
            Inst.SetVol(FX_VOL, aVol);
        }

        public static void SetCustomVol(int aGroup, float aVol)
        {
            AudioManager tInst = Inst;
            // A group number outside the array is ignored.
            if (aGroup >= 0 && aGroup < tInst._customVolParams.Length)
            {
                tInst.SetVol(tInst._customVolParams[aGroup], aVol);
            }
        }

        private void SetVol(string aParam, float aVol)
        {
            if (_audioMixer != null)
            {
                // Decibels are 20·log10(v) of the clamped value: 1 gives 0 dB, 0.5 gives about
                // -6.02 dB, and 0 is raised to 0.0001, which gives -80 dB. With no mixer nothing
                // is set.
                _audioMixer.SetFloat(aParam, 20f * (float)Math.Log10(Mathf.Clamp(aVol, MIN_VOL, 1f)));
            }
        }
    }
}
