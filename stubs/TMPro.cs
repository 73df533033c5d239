// Stand-in for TextMeshPro (namespace TMPro), written for this project. A text component keeps the
// text and style set on it and draws nothing. Setting the text or calling ForceMeshUpdate builds
// textInfo from the text with its rich-text tags stripped: one character entry and one quad of
// placeholder vertices a character, so effects that edit vertices and vertex colours can run.
// Sizes are a plain estimate from the character count and fontSize.
using System.Text;
using UnityEngine;

namespace TMPro {

    // src only stores and copies alignment values, so no member is named.
    public enum TextAlignmentOptions {
    }

    public enum TMP_VertexDataUpdateFlags {
        Colors32
    }

    public struct TMP_CharacterInfo {
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_MeshInfo {
        public Mesh mesh;
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public class TMP_TextInfo {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
    }

    public class TMP_Text : MonoBehaviour {
        // World units of line height per point of font size; a character is half a line wide.
        const float LineHeightPerPoint = 0.1f;
        const float CharWidthPerLine = 0.5f;

        public TextAlignmentOptions alignment;
        public Color color = Color.white;
        public Color32 faceColor = new Color32(255, 255, 255, 255);
        public float fontSize = 36f;
        public Vector4 margin;

        [SerializeField]
        private string m_text = "";
        [System.NonSerialized]
        private TMP_TextInfo m_textInfo;

        public string text {
            get { return m_text; }
            set {
                m_text = value;
                BuildTextInfo();
            }
        }

        public void SetText(string value) {
            text = value;
        }

        public RectTransform rectTransform {
            get { return transform as RectTransform; }
        }

        // The same object is kept from build to build, as coroutines hold on to it. It is not
        // serialized, so a copy made by Instantiate builds its own.
        public TMP_TextInfo textInfo {
            get {
                if (m_textInfo == null) {
                    m_textInfo = new TMP_TextInfo();
                    BuildTextInfo();
                }
                return m_textInfo;
            }
        }

        public void ForceMeshUpdate() {
            BuildTextInfo();
        }

        public void UpdateGeometry(Mesh mesh, int index) {
        }

        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) {
        }

        public Vector2 GetPreferredValues() {
            string shown = StripTags(m_text);
            if (shown.Length == 0) {
                return Vector2.zero;
            }
            string[] lines = shown.Split('\n');
            int longest = 0;
            foreach (string line in lines) {
                longest = Mathf.Max(longest, line.Length);
            }
            float lineHeight = fontSize * LineHeightPerPoint;
            return new Vector2(longest * lineHeight * CharWidthPerLine, lines.Length * lineHeight);
        }

        public float preferredHeight {
            get { return GetPreferredValues().y; }
        }

        public Bounds textBounds {
            get {
                Vector2 size = GetPreferredValues();
                return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f));
            }
        }

        public Bounds bounds {
            get { return textBounds; }
        }

        private void BuildTextInfo() {
            TMP_TextInfo info = textInfo;
            string raw = m_text ?? "";
            string shown = StripTags(raw);

            // Entries are kept for as many characters as the raw text has, tags included, as
            // TextMeshPro's buffers are larger than the character count; callers check ranges
            // against the raw text length.
            int capacity = Mathf.Max(raw.Length, shown.Length);
            info.characterCount = shown.Length;
            info.characterInfo = new TMP_CharacterInfo[capacity];
            Vector3[] vertices = new Vector3[capacity * 4];
            Color32[] colors = new Color32[capacity * 4];
            Color32 vertexColor = color;

            float lineHeight = fontSize * LineHeightPerPoint;
            float charWidth = lineHeight * CharWidthPerLine;
            int line = 0;
            int column = 0;
            for (int i = 0; i < capacity; i++) {
                int v = i * 4;
                info.characterInfo[i].vertexIndex = v;
                info.characterInfo[i].materialReferenceIndex = 0;
                if (i >= shown.Length) {
                    continue;
                }
                char c = shown[i];
                info.characterInfo[i].isVisible = !char.IsWhiteSpace(c);
                float x = column * charWidth;
                float y = -line * lineHeight;
                vertices[v] = new Vector3(x, y - lineHeight, 0f);
                vertices[v + 1] = new Vector3(x, y, 0f);
                vertices[v + 2] = new Vector3(x + charWidth, y, 0f);
                vertices[v + 3] = new Vector3(x + charWidth, y - lineHeight, 0f);
                for (int k = 0; k < 4; k++) {
                    colors[v + k] = vertexColor;
                }
                if (c == '\n') {
                    line++;
                    column = 0;
                } else {
                    column++;
                }
            }

            Mesh mesh = info.meshInfo.Length > 0 && info.meshInfo[0].mesh != null ? info.meshInfo[0].mesh : new Mesh();
            info.meshInfo = new TMP_MeshInfo[1];
            info.meshInfo[0].mesh = mesh;
            info.meshInfo[0].vertices = vertices;
            info.meshInfo[0].colors32 = colors;
        }

        // A tag runs from '<' to the next '>'; <br> stands for a line break. A '<' with no '>'
        // after it is plain text.
        private static string StripTags(string raw) {
            if (string.IsNullOrEmpty(raw)) {
                return "";
            }
            StringBuilder shown = new StringBuilder(raw.Length);
            int i = 0;
            while (i < raw.Length) {
                if (raw[i] == '<') {
                    int close = raw.IndexOf('>', i + 1);
                    if (close >= 0) {
                        string tag = raw.Substring(i + 1, close - i - 1).Trim();
                        if (tag.ToLowerInvariant() == "br") {
                            shown.Append('\n');
                        }
                        i = close + 1;
                        continue;
                    }
                }
                shown.Append(raw[i]);
                i++;
            }
            return shown.ToString();
        }
    }

    public class TextMeshPro : TMP_Text {
    }
}
