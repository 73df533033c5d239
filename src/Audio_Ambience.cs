/*
 * Plays a looping base clip as LOOPING from Start. PlayOneShots waits a random time, plays one
 * random entry from oneShots as SFX with random volume, pitch and pan, then starts a new copy of
 * itself and ends. OnDestroy stops the base sound and the latest one-shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Audio_Ambience : MonoBehaviour
{
    private AudioManager.Audio am_ambient;
    /// <summary>
    /// Only the newest one-shot is kept, so OnDestroy stops just that one.
    /// </summary>
    private AudioManager.Audio am_oneShot;

    public float Wait_min;
    public float Wait_max;

    [Tooltip("This is the base looping layer")]
    public ambiBase ambBase;

    [Tooltip("These play randomly over the base ambience")]
    
    public AmbOneShot[] oneShots;

    // Start is called before the first frame update
    void Start()
    {
        am_ambient = AudioManager.Instance.PlaySound(ambBase.name, AudioManager.SoundType.LOOPING, ambBase.vol, ambBase.fadeIn, ambBase.fadeOut);

        StartCoroutine(PlayOneShots());
    }

    public IEnumerator PlayOneShots()
    {
        float waitTime = UnityEngine.Random.Range(Wait_min, Wait_max);//Get a random wait time between the designated values
        yield return new WaitForSeconds(waitTime);
        // Integer Random.Range excludes its upper bound. With an empty oneShots array the index is
        // 0 and the access below throws.
        int index = UnityEngine.Random.Range(0, this.oneShots.Length);//Get a random index
        Audio_Ambience.AmbOneShot ambOneShot = this.oneShots[index];
        float volume = UnityEngine.Random.Range(ambOneShot.vol_Min, ambOneShot.vol_Max);
        float pitch = UnityEngine.Random.Range(ambOneShot.pitch_min, ambOneShot.pitch_max);
        float pan = UnityEngine.Random.Range(ambOneShot.pan_min, ambOneShot.pan_max);
        // Reusing the base layer's fadeOut also makes each one-shot start fading that long before
        // its clip ends.
        am_oneShot = AudioManager.Instance.PlaySound(ambOneShot.name, AudioManager.SoundType.SFX, volume, 0f, this.ambBase.fadeOut, pan, pitch);
        StartCoroutine(PlayOneShots());//Run the coroutine again after the wait
        yield break;
    }

    void OnDestroy()
    {
        am_ambient.Stop();
        am_oneShot.Stop();
        StopCoroutine(PlayOneShots());
    }

    [System.Serializable]
    public struct AmbOneShot
    {
        public AudioClip name;
        public float vol_Min;
        public float vol_Max;
        public float pan_min;
        public float pan_max;
        public float pitch_min;
        public float pitch_max;
    }

    [System.Serializable]
    public struct ambiBase
    {
        public AudioClip name;
        public float vol;
        public float fadeIn;
        public float fadeOut;
    }
}
