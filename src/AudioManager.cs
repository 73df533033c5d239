/*
 * Plays clips through AudioSource components it adds to its own GameObject. Each request is scaled
 * by a music or SFX volume, and every handle is tracked in running_audio. Each Audio value owns
 * one source and runs its fades as coroutines on the manager: Play fades in, while Stop fades out,
 * destroys the source and drops the list entry. Non-looping sounds schedule their own fade-out so
 * it ends with the clip, and starting MUSIC stops the previous music. Instance is set in Start and
 * the Audio constructors use it, so nothing may play before Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// The last MUSIC sound started; null until the first one.
    /// </summary>
    private AudioManager.Audio? music_reference;

    public static AudioManager Instance;

    public float volume_sfx = 1f;
    public float volume_music = 1f;

    //We keep track of all the currently-running audio sources here, for pausing & volume control purposes.
    public List<AudioManager.Audio> running_audio = new List<AudioManager.Audio>();

    // Init
    private void Start()
    {
        Instance = this; //Good practice to apply singleton sparingly.
    }

    // Play a sound
    public AudioManager.Audio PlaySound(string sample, AudioManager.SoundType sound_type = AudioManager.SoundType.SFX, float volume = 1f, float fade_in = 0f, float fade_out = 0f, float pan = 0f, float pitch = 1f)
    {
        // Example: a volume of 0.5 played as SFX with volume_sfx 0.8 gives the source 0.4.
        Audio audio = new Audio(sample, sound_type, volume * ((sound_type == SoundType.MUSIC) ? this.volume_music : this.volume_sfx), fade_in, fade_out, pan, pitch);
        this.running_audio.Add(audio);
        audio.Play();
        if (sound_type == SoundType.MUSIC)
        {
            // The old music fades out over its own fade_out time while the new one fades in.
            if (this.music_reference != null)
                this.music_reference.Value.Stop();
            this.music_reference = audio;
        }
        return audio;
    }

    // Play an AudioClip
    public Audio PlaySound(AudioClip sample, AudioManager.SoundType sound_type = AudioManager.SoundType.SFX, float volume = 1f, float fade_in = 0f, float fade_out = 0f, float pan = 0f, float pitch = 1f)
    {
        Audio audio = new Audio(sample, sound_type, volume * ((sound_type == SoundType.MUSIC) ? this.volume_music : this.volume_sfx), fade_in, fade_out, pan, pitch);
        this.running_audio.Add(audio);
        audio.Play();
        if (sound_type == SoundType.MUSIC)
        {
            if (this.music_reference != null)
                this.music_reference.Value.Stop();
            this.music_reference = audio;
        }
        return audio;
    }

    public AudioManager.Audio PlaySound(string[] sample, AudioManager.SoundType sound_type = AudioManager.SoundType.SFX, float volume = 1f, float fade_in = 0f, float fade_out = 0f, float pan = 0f, float pitch = 1f)
    {
        // Integer Random.Range excludes its upper bound, so any element can be picked; an empty
        // array throws on the index.
        return this.PlaySound(sample[UnityEngine.Random.Range(0, sample.Length)], sound_type, volume, fade_in, fade_out, pan, pitch);
    }

    #region Audio Testing
    [ContextMenu("Give it the ol' Select!")]
    void TrySelectSound()
    {
        Instance.PlaySound(new string[] { "SFX/SFX_Marimba", "SFX/SFX_Loot", "SFX/SFX_GenericMobileGameSoundOops" }, SoundType.SFX, 1f, 0f, 0f, 0f, 1f);
    }
    #endregion

    #region UI Interface
    public void UpdateVolumeFromSlider(UI_Slider slider)
    {
        // One slider sets music and SFX volume alike. Only sounds started afterwards use the new
        // value, because each Audio fixes its volume when built.
        volume_music = slider.percent;
        volume_sfx = slider.percent;
    }
    #endregion

    /* The Audio struct. This also handles all the drama
    for audio fading and gets its own coroutines */
    public struct Audio
    {
        public string sample;
        private float volume;
        private float pan;
        private float pitch;
        private float fade_in;
        private float fade_out;
        /// <summary>
        /// AudioSource is a reference type, so every copy of this struct shares one source, and
        /// stopping any copy ends the sound.
        /// </summary>
        public AudioSource source;

        #region Constructors
        public Audio(string sample, AudioManager.SoundType sound_type = AudioManager.SoundType.SFX, float volume = 1f, float fade_in = 0f, float fade_out = 0f, float pan = 0f, float pitch = 1f)
        {
            this.sample = sample;
            this.volume = volume;
            this.pan = pan;
            this.pitch = pitch;
            this.fade_in = fade_in;
            this.fade_out = fade_out;
            // The source is added before loading, so a missing sample still leaves a source for
            // DoEnding to destroy.
            this.source = AudioManager.Instance.gameObject.AddComponent<AudioSource>();

            // Try to load the sample
            if (Resources.Load("Audio/" + sample))
            {
                this.source.clip = Resources.Load("Audio/" + sample) as AudioClip;
            }
            else
            {
                //Something's gone incredibly wrong. Fail out fast.
                Debug.LogError("OH GOLLY GEE. Audio Sample \"Audio/" + sample + "\" couldn't be found.");
                // A missing sample schedules an immediate fade-out, which destroys the new source
                // and removes its list entry.
                AudioManager.Instance.StartCoroutine(DoEnding(0f));
                return;
            }

            this.source.playOnAwake = false;
            this.source.volume = this.volume;
            this.source.panStereo = this.pan;
            this.source.pitch = this.pitch;
            // SFX is the only type that stops at its clip's end; LOOPING and MUSIC repeat until
            // Stop.
            if (sound_type == SoundType.SFX)
            {
                this.source.loop = false;
            }
            else
            {
                this.source.loop = true;
            }

            if (!this.source.loop)
            {
                // Example: a 5 s clip with fade_out 1 s waits 4 s, so the fade-out finishes as the
                // clip does.
                AudioManager.Instance.StartCoroutine(DoEnding(this.source.clip.length - fade_out));
            }
        }
        public Audio(AudioClip sample, AudioManager.SoundType sound_type = AudioManager.SoundType.SFX, float volume = 1f, float fade_in = 0f, float fade_out = 0f, float pan = 0f, float pitch = 1f)
        {
            this.sample = sample.name;
            this.volume = volume;
            this.pan = pan;
            this.pitch = pitch;
            this.fade_in = fade_in;
            this.fade_out = fade_out;
            this.source = AudioManager.Instance.gameObject.AddComponent<AudioSource>();
            this.source.clip = sample;
            this.source.playOnAwake = false;
            this.source.volume = this.volume;
            this.source.panStereo = this.pan;
            this.source.pitch = this.pitch;
            if (sound_type == SoundType.SFX)
            {
                this.source.loop = false;
            }
            else
            {
                this.source.loop = true;
            }

            if (!this.source.loop)
            {
                AudioManager.Instance.StartCoroutine(DoEnding(this.source.clip.length - fade_out));
            }
        }
        #endregion

        #region Coroutines
        public void Play()
        {
            AudioManager.Instance.StartCoroutine(DoFadeIn());
        }
        // Fade in (really just playing it)
        private IEnumerator DoFadeIn()
        {
            this.source.Play();

            if (this.fade_in != 0f)
            {
                // Fade in.
                float elapsed_time = 0f;
                while (elapsed_time < fade_in)
                {
                    elapsed_time += Time.deltaTime;
                    // Example: volume 0.8 with fade_in 2 s reaches about 0.4 after 1 s.
                    this.source.volume = this.volume * (elapsed_time / this.fade_in);
                    yield return new WaitForEndOfFrame();
                }
            }

            yield return null;
            yield break;
        }
        public void Stop()
        {
            AudioManager.Instance.StartCoroutine(DoFadeOut());
        }

        private IEnumerator DoFadeOut()
        {
            if (this.fade_out != 0f)
            {
                // Fade out.
                float elapsed_time = 0f;
                while (elapsed_time < fade_out)
                {
                    elapsed_time += Time.deltaTime;
                    // Example: volume 0.8 with fade_out 2 s is about 0.4 after 1 s and near 0 at
                    // the end.
                    this.source.volume = volume * (1f - (elapsed_time / this.fade_out));
                    yield return new WaitForEndOfFrame();
                }
            }

            // Disappear.
            GameObject.Destroy(source);
            // Audio is a struct, so this removes the list entry whose fields equal this
            // coroutine's copy.
            AudioManager.Instance.running_audio.Remove(this);

            yield return null;
            yield break;
        }

        private IEnumerator DoEnding(float fade_time)
        {
            yield return new WaitForSeconds(fade_time);
            // A source whose loop was turned on after construction is skipped here and keeps
            // playing until Stop.
            if (!this.source.loop)
            {
                AudioManager.Instance.StartCoroutine(DoFadeOut());
            }

            yield return null;
            yield break;
        }
        #endregion
    }

    // Sound Types - determines how the sound will loop and if it can be paused or not
    public enum SoundType
    {
        /// <summary>
        /// Plays once, then fades out and cleans itself up.
        /// </summary>
        SFX,
        LOOPING,
        MUSIC

    }
}
