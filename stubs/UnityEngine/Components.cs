// Stand-in for the Unity engine's built-in components (not the real engine): camera, audio, animation, renderer, material, colliders, meshes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;

        /// <summary>The enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }
    }

    /// <summary>Plays from Play until Stop, or until length seconds of scaled time have passed (no clip needed).</summary>
    public class AudioSource : Behaviour
    {
        public float length = 1f;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] double end;

        /// <summary>Like the engine, a disabled source or one on an inactive object does not play.</summary>
        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            playing = true;
            end = EngineHost.time + length;
        }
        public void Stop() { playing = false; }
        public bool isPlaying
        {
            get { return playing && enabled && gameObject.activeInHierarchy && (loop || EngineHost.time < end); }
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    /// <summary>Plays from Play until Stop; states are made on demand by clip name.</summary>
    public class Animation : Behaviour
    {
        [NonSerialized] Dictionary<string, AnimationState> states;
        [NonSerialized] bool playing;

        public AnimationState this[string clipName]
        {
            get
            {
                if (states == null) states = new Dictionary<string, AnimationState>();
                if (!states.TryGetValue(clipName, out AnimationState s)) states[clipName] = s = new AnimationState();
                return s;
            }
        }
        public bool Play() { playing = true; return true; }
        public void Stop() { playing = false; }
        public bool isPlaying { get { return playing; } }
    }

    public class AnimationState
    {
        public float speed = 1f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] bool ownMaterial;

        /// <summary>Reading it first gives this renderer its own copy of the shared material (white by default).</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { name = "Material"; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh
        {
            get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }
}
