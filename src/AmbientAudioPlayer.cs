/*
 * Plays a looping background clip for as long as this object exists. At random intervals it also
 * plays one clip picked from oneShots, with randomized volume, pitch and pan. The one-shot loop is
 * a coroutine that waits, plays, then starts a fresh copy of itself and ends, so only one wait is
 * pending at a time. OnDestroy stops the base loop and the latest one-shot, then stops the
 * coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AmbientAudioPlayer : MonoBehaviour
{
    public float waitMin;
    public float waitMax;

    [Tooltip("The baseline ambient sounds playing in the background")]
    public AmbientBase ambbase;

    [Tooltip("The sounds that play sometimes")]
    public AmbientOneShot[] oneShots;

    private AudioManager.Audio ambient;
    /// <summary>
    /// Holds only the latest one-shot; earlier ones end on their own.
    /// </summary>
    private AudioManager.Audio oneshot;

    // Start is called before the first frame update
    void Start()
    {
        ambient = AudioManager.Instance.PlaySound(ambbase.soundname, AudioManager.SoundType.LOOPING, ambbase.volume, ambbase.fade_in_time, ambbase.fade_out_time);

        StartCoroutine(PlayOneShots());
    }

    private IEnumerator PlayOneShots()
    {
        // Float Random.Range includes both ends, so setting waitMin equal to waitMax gives a fixed
        // interval.
        float waitTime = Random.Range(this.waitMin, this.waitMax);//Get a random wait time between the designated values
        yield return new WaitForSeconds(waitTime);
        // Integer Random.Range excludes its upper bound. With an empty oneShots array the index is
        // 0 and the access below throws.
        int index = Random.Range(0, this.oneShots.Length);//Get a random index
        AmbientAudioPlayer.AmbientOneShot ambOneShot = this.oneShots[index];
        float volume = Random.Range(ambOneShot.volume_min, ambOneShot.volume_max);
        float pitch = Random.Range(ambOneShot.pitch_min, ambOneShot.pitch_max);
        float pan = Random.Range(ambOneShot.pan_min, ambOneShot.pan_max);
        // Reusing the base layer's fade_out_time also makes each one-shot start fading that long
        // before its clip ends.
        oneshot = AudioManager.Instance.PlaySound(ambOneShot.soundname, AudioManager.SoundType.SFX, volume, 0f, this.ambbase.fade_out_time, pan, pitch);
        StartCoroutine(PlayOneShots());//Run the coroutine again after the wait
        yield break;
    }

    void OnDestroy()
    {
        ambient.Stop();
        oneshot.Stop();
        StopAllCoroutines();
    }


    [System.Serializable]
    public struct AmbientBase
    {
        public AudioClip soundname;
        public float volume;
        public float fade_in_time;
        public float fade_out_time;
    }

    [System.Serializable]
    public struct AmbientOneShot
    {
        public AudioClip soundname;
        public float volume_min;
        public float volume_max;
        public float pan_min;
        public float pan_max;
        public float pitch_min;
        public float pitch_max;
    }

}
