// Stand-in for UnityEngine's rendering side (renderers, materials, textures, sprites, meshes,
// cameras, lights, Screen, Cursor, SystemInfo), written for this project. Everything keeps the
// values set on it and draws nothing; cameras map screen to world with plain projection math.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine {

    public class Renderer : Component {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }

        // As in Unity, reading material gives this renderer its own copy of the shared material
        // the first time; later reads return that copy.
        public Material material {
            get {
                if (sharedMaterial == null || sharedMaterial.owner != this) {
                    Material copy = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    copy.owner = this;
                    sharedMaterial = copy;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class SpriteRenderer : Renderer {
        Sprite spriteValue;
        Vector2 sizeValue;

        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public SpriteDrawMode drawMode { get; set; }

        // In Simple mode the size follows the sprite; Sliced and Tiled keep the size set on them.
        public Sprite sprite {
            get { return spriteValue; }
            set {
                spriteValue = value;
                if (drawMode == SpriteDrawMode.Simple && value != null) sizeValue = value.bounds.size;
            }
        }

        public Vector2 size {
            get { return sizeValue; }
            set { sizeValue = value; }
        }

        // World bounds: the sprite's (or, when sliced or tiled, the set size's) extent scaled by
        // the transform, around its position. Rotation is ignored.
        public override Bounds bounds {
            get {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Vector3 local = drawMode == SpriteDrawMode.Simple ? sprite.bounds.size : (Vector3)size;
                Vector3 scale = transform.lossyScale;
                Vector3 world = Vector3.Scale(local, scale);
                world = new Vector3(Mathf.Abs(world.x), Mathf.Abs(world.y), Mathf.Abs(world.z));
                return new Bounds(transform.position + Vector3.Scale(sprite.bounds.center, scale), world);
            }
        }
    }

    public class LineRenderer : Renderer {
        Vector3[] positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) {
            positions[index] = position;
        }

        public void SetPositions(Vector3[] newPositions) {
            Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class SpriteMask : Renderer {
        public Sprite sprite { get; set; }
    }

    public class MeshFilter : Component {
        Mesh meshValue;

        // As with Renderer.material, the first read gives this filter its own copy of the mesh.
        public Mesh mesh {
            get {
                if (meshValue == null || meshValue.owner != this) {
                    Mesh copy = new Mesh();
                    if (meshValue != null) {
                        copy.name = meshValue.name;
                        copy.vertices = meshValue.vertices;
                        copy.bounds = meshValue.bounds;
                    }
                    copy.owner = this;
                    meshValue = copy;
                }
                return meshValue;
            }
            set { meshValue = value; }
        }
    }

    public class Mesh : Object {
        Vector3[] vertexArray = new Vector3[0];
        internal MeshFilter owner;

        public Bounds bounds { get; set; }

        // Copies in and out, as Unity does.
        public Vector3[] vertices {
            get { return (Vector3[])vertexArray.Clone(); }
            set { vertexArray = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public void RecalculateBounds() {
            if (vertexArray.Length == 0) {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 lo = vertexArray[0], hi = vertexArray[0];
            foreach (Vector3 v in vertexArray) {
                lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
                hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
            }
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        public void RecalculateNormals() { }
    }

    // Keeps the properties set on it. The stand-in shader has every property, so HasProperty is
    // always true and the callers' "if the shader has it" paths run; unset properties read as
    // white, 0, null and zero offset.
    public class Material : Object {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        internal Renderer owner;

        public int renderQueue { get; set; } = 3000;

        public Material() { }

        public Material(Material source) {
            name = source.name;
            renderQueue = source.renderQueue;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string name) => true;

        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetColor(string name, Color value) { colors[name] = value; }

        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetFloat(string name, float value) { floats[name] = value; }

        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
    }

    public class Texture : Object {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture {
        public Texture2D() { }

        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class RenderTexture : Texture {
        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public RenderTexture() { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }
    }

    // A blank sprite is one unit square around its pivot, so size-based scaling stays finite.
    public class Sprite : Object {
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
        public Texture2D texture { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Color;

        public float aspect => (float)Screen.width / Screen.height;

        // The camera object tagged "MainCamera", as in Unity.
        public static Camera main {
            get {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        // Half the view height in world units at the given depth in front of the camera.
        float HalfHeight(float depth) =>
            orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // The camera looks along +z with no rotation; screen z is the depth in front of it.
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            float half = HalfHeight(p.z);
            float unitsPerPixel = half / (Screen.height * 0.5f);
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (p.x - Screen.width * 0.5f) * unitsPerPixel,
                cam.y + (p.y - Screen.height * 0.5f) * unitsPerPixel, cam.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) {
            Vector3 cam = transform.position;
            float depth = p.z - cam.z;
            float half = HalfHeight(depth);
            float pixelsPerUnit = half == 0f ? 0f : Screen.height * 0.5f / half;
            return new Vector3(Screen.width * 0.5f + (p.x - cam.x) * pixelsPerUnit,
                Screen.height * 0.5f + (p.y - cam.y) * pixelsPerUnit, depth);
        }
    }

    public class Light : Behaviour { }

    public static class Graphics {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class GL {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class Gizmos {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class Screen {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    // Nothing is drawn, so the picture saved is an empty image file.
    public static class ScreenCapture {
        public static void CaptureScreenshot(string filename) { System.IO.File.WriteAllBytes(filename, new byte[0]); }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    // What the machine tells through .NET; there is no graphics device.
    public static class SystemInfo {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "None";
        public static int graphicsDeviceID => 0;
        public static int graphicsDeviceVendorID => 0;
    }
}
