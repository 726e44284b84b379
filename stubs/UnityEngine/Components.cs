// Stand-in for the Unity 4 engine (UnityEngine.dll): plain physics (rigid bodies moved each fixed
// step, no gravity; box colliders for raycasts), the sound play clock, and the looks kept as values
// only (particles, renderers, cameras, meshes, animations, lightmaps, quality). Written for this
// project; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Holds each component's settings as plain fields for the game's scripts, and only a few of
    /// them act. Engine.Frame calls Step on every live rigid body each fixed step and Advance on
    /// every live audio source once a frame. Physics.Raycast and Camera.main scan the live
    /// components that Engine keeps.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2 }

    public class Rigidbody : Component {
        public float mass = 1f;
        public Vector3 velocity;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        Vector3 force;

        public Vector3 position { get { return transform.position; } }

        public void AddForce(Vector3 f) { force += f; }
        public void MovePosition(Vector3 p) { transform.position = p; }

        /// <summary>
        /// No gravity is applied here, unlike Unity, where a rigid body falls unless useGravity is
        /// turned off.
        /// </summary>
        internal void Step(float dt) {
            if (isKinematic) velocity = Vector3.zero;
            else {
                velocity += force / mass * dt;
                if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
                transform.position += velocity * dt;
            }
            force = Vector3.zero;
        }
    }

    public class HingeJoint : Component { }

    public class BoxCollider : Component {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class LayerMask {
        public static int NameToLayer(string layerName) {
            int layer;
            return Engine.layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }

    public static class Physics {
        // True when the ray meets an active box collider on a layer that the mask holds.
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) {
            // Only box colliders are tested, and their size ignores the transform's scale. A ray
            // that starts inside a box counts as a hit here, whereas Unity scales colliders with
            // their transform and misses a collider that holds the ray's origin.
            foreach (BoxCollider box in Engine.Live<BoxCollider>()) {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Quaternion inverse = Quaternion.Inverse(box.transform.rotation);
                Vector3 o = inverse * (origin - box.transform.position) - box.center, d = inverse * direction.normalized;
                float near = 0, far = distance;
                float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
                for (int i = 0; i < 3 && near <= far; i++) {
                    if (Math.Abs(ds[i]) < 1e-6f) {
                        if (Math.Abs(os[i]) > half[i]) far = -1;
                        continue;
                    }
                    float t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) return true;
            }
            return false;
        }
    }

    public class AudioClip : Object {
        public float length;

        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool playOnAwake = true, loop;
        public float volume = 1f, pitch = 1f;
        public float time { get; private set; }
        public bool isPlaying { get; private set; }

        public void Play() { if (clip != null) { isPlaying = true; time = 0; } }
        public void Stop() { isPlaying = false; time = 0; }

        internal void Advance(float dt) {
            if (!isPlaying) return;
            time += dt;
            if (time >= clip.length) {
                if (loop && clip.length > 0) time %= clip.length;
                else Stop();
            }
        }
    }

    public static class AudioListener {
        public static float volume = 1f;
    }

    public class Material : Object {
        public int renderQueue;
    }

    public class Renderer : Component {
        public Material material = new Material();
    }

    public class ParticleSystem : Component {
        public float emissionRate = 10f, startSpeed = 5f, startLifetime = 1f, startSize = 1f;
        public Color startColor = Color.white;
        public int maxParticles = 1000;
        public bool loop = true, enableEmission = true;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour {
        public float[] layerCullDistances = new float[32];

        // The first enabled camera tagged "MainCamera".
        public static Camera main {
            get {
                foreach (Camera c in Engine.Live<Camera>()) if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
    }

    public class Mesh : Object {
        public Vector3[] vertices = new Vector3[0];

        /// <summary>
        /// Leaves the mesh as it is, unlike Unity, which recomputes its normals.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh;
        Mesh own;

        // The object's own copy of the shared mesh, made on first use.
        public Mesh mesh {
            get {
                if (own == null) own = new Mesh { name = sharedMesh.name, vertices = (Vector3[])sharedMesh.vertices.Clone() };
                return own;
            }
        }
    }

    public class AnimationState {
        public string name;
        public float speed = 1f;
    }

    public class Animation : Behaviour, IEnumerable {
        public List<AnimationState> states = new List<AnimationState>();

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
    }

    public class Texture2D : Object {
        public Texture2D(int width, int height) { }
    }

    public class LightmapData {
        public Texture2D lightmapFar, lightmapNear;
    }

    public static class LightmapSettings {
        public static LightmapData[] lightmaps = new LightmapData[0];
    }

    public static class RenderSettings {
        public static Color ambientLight;
        public static Material skybox;
    }

    public static class QualitySettings {
        static int level;

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }
}
