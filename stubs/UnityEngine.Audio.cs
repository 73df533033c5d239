// Stand-in for UnityEngine's AudioSource and AudioClip, written for this project: they keep the
// values set on them and play nothing.

namespace UnityEngine {

    public class AudioClip : Object {
        // Seconds; a blank placeholder clip is 0 long.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }

        public void Play() { }
    }
}
