// Stand-in for UnityEngine's colliders and raycasts (3D and 2D), written for this project. There is
// no physics: collider bounds come from the transform and the collider's size, and a ray hits
// only the object that the host says the pointer is on (EngineHost.pointed).
using System.Collections.Generic;

namespace UnityEngine {

    public static partial class EngineHost {
        // The object under the pointer, set by the host when it clicks; rays hit its colliders.
        public static GameObject pointed;
    }

    public class Collider : Component {
        public bool enabled { get; set; } = true;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Hits when this collider's object is the pointed one; the hit point is the point on the
        // ray nearest the collider's centre, no further than maxDistance.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
            hitInfo = new RaycastHit();
            if (!enabled || EngineHost.pointed == null || EngineHost.pointed != gameObject) return false;
            hitInfo = Physics.HitOn(this, ray, maxDistance);
            return true;
        }

        // Local box (centre and size) to world bounds: scaled by the transform, rotation ignored.
        internal Bounds WorldBox(Vector3 center, Vector3 size) {
            Vector3 scale = transform.lossyScale;
            Vector3 s = Vector3.Scale(size, scale);
            return new Bounds(transform.position + Vector3.Scale(center, scale),
                new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => WorldBox(center, size);
    }

    // Its bounds are those of the mesh in the object's MeshFilter.
    public class MeshCollider : Collider {
        public override Bounds bounds {
            get {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null) return base.bounds;
                Bounds local = filter.mesh.bounds;
                return WorldBox(local.center, local.size);
            }
        }
    }

    public class Collider2D : Behaviour {
        public Vector2 offset { get; set; }

        public virtual Bounds bounds => LocalToWorld(Vector2.zero);

        internal Bounds LocalToWorld(Vector2 size) {
            Vector3 scale = transform.lossyScale;
            Vector3 s = Vector3.Scale(size, scale);
            Vector3 c = transform.position + Vector3.Scale(offset, scale);
            return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), 0f));
        }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds => LocalToWorld(size);
    }

    public class CircleCollider2D : Collider2D {
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds {
            get {
                Vector3 scale = transform.lossyScale;
                float d = 2f * radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
                Bounds b = LocalToWorld(Vector2.zero);
                b.size = new Vector3(d, d, 0f);
                return b;
            }
        }
    }

    public class PolygonCollider2D : Collider2D {
        public Vector2[] points { get; set; } = new Vector2[0];

        public override Bounds bounds {
            get {
                if (points.Length == 0) return base.bounds;
                Vector2 lo = points[0], hi = points[0];
                foreach (Vector2 p in points) {
                    lo = new Vector2(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y));
                    hi = new Vector2(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y));
                }
                Vector3 scale = transform.lossyScale;
                Bounds b = LocalToWorld(hi - lo);
                b.center += Vector3.Scale((lo + hi) * 0.5f, scale);
                return b;
            }
        }
    }

    public struct RaycastHit {
        public Collider collider;
        public Vector3 point;
    }

    public struct RaycastHit2D {
        public Collider2D collider;
    }

    public static class Physics {
        // Every enabled 3D collider on the pointed object.
        public static RaycastHit[] RaycastAll(Ray ray) {
            var hits = new List<RaycastHit>();
            GameObject go = EngineHost.pointed;
            if (go != null) {
                foreach (Collider c in go.GetComponents<Collider>()) {
                    if (c.enabled) hits.Add(HitOn(c, ray, float.PositiveInfinity));
                }
            }
            return hits.ToArray();
        }

        internal static RaycastHit HitOn(Collider c, Ray ray, float maxDistance) {
            float t = Mathf.Clamp(Vector3.Dot(c.bounds.center - ray.origin, ray.direction), 0f, maxDistance);
            return new RaycastHit { collider = c, point = ray.origin + ray.direction * t };
        }
    }

    public static class Physics2D {
        // Every enabled 2D collider on the pointed object.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) {
            var hits = new List<RaycastHit2D>();
            GameObject go = EngineHost.pointed;
            if (go != null) {
                foreach (Collider2D c in go.GetComponents<Collider2D>()) {
                    if (c.enabled) hits.Add(new RaycastHit2D { collider = c });
                }
            }
            return hits.ToArray();
        }
    }

    public struct LayerMask {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };

        // The project's own layers were set in its settings, which did not come with it: each new
        // name gets the next free user layer (8 to 31), and -1 once they are used up.
        public static int NameToLayer(string layerName) {
            if (layers.TryGetValue(layerName, out int layer)) return layer;
            int next = 8 + layers.Count - 5;
            if (next > 31) return -1;
            layers[layerName] = next;
            return next;
        }
    }
}
