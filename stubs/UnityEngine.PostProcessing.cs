// Stand-in for Unity's post-processing stack v1 (namespace UnityEngine.PostProcessing), written for
// this project: the behaviour and profile keep their bloom settings and render nothing.
namespace UnityEngine.PostProcessing {

    public class PostProcessingBehaviour : MonoBehaviour {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : Object {
        public BloomModel bloom = new BloomModel();
    }

    public class BloomModel {
        public struct BloomSettings {
            public float intensity;
        }

        public struct Settings {
            public BloomSettings bloom;
        }

        public Settings settings { get; set; }
    }
}
