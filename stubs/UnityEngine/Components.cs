// Stand-in for the Unity engine's camera, audio, renderer, particle and collider components (the Unity engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public Camera() { cameras.Add(this); }

        // The first enabled camera that has not been destroyed.
        public static Camera mainCamera
        {
            get
            {
                cameras.RemoveAll(c => c == null);
                foreach (Camera c in cameras)
                    if (c.enabled) return c;
                return null;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        // Orthographic mapping: the screen centre is the camera position and the screen height
        // spans 2 * orthographicSize world units; z is the camera's.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            return new Vector3(cam.x + (position.x - Screen.width * 0.5f) * unitsPerPixel,
                               cam.y + (position.y - Screen.height * 0.5f) * unitsPerPixel,
                               cam.z);
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        // Name of the clip last passed to PlayOneShot on any source, for the host to show.
        public static string lastOneShot;

        float vol = 1f;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get { return vol; } set { vol = Math.Clamp(value, 0f, 1f); } }
        public bool isPlaying { get; private set; }
        public float time { get; private set; }

        // Clips carry no sound here, so a playing clip has no end: it plays until stopped.
        public void Play()
        {
            if (clip == null) return;
            time = 0f;
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) lastOneShot = clip.name;
        }

        void Update()
        {
            if (isPlaying) time += Time.deltaTime;
        }
    }

    public class Material : Object
    {
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public Bounds bounds { get; set; } // set by whoever knows the drawn size
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;

        public void SetVertexCount(int count) { Array.Resize(ref positions, Math.Max(0, count)); }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < positions.Length) positions[index] = position;
        }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    // Legacy particles. No particles are simulated: while emitting there are live particles, and
    // after emission stops they last a fixed lifetime (the stand-in's choice) of scaled time.
    public sealed class ParticleEmitter : Component
    {
        const float Lifetime = 1f;

        bool emitting;
        bool everEmitted;
        float stoppedAt;

        public bool emit
        {
            get { return emitting; }
            set
            {
                if (emitting && !value) stoppedAt = Time.time;
                if (value) everEmitted = true;
                emitting = value;
            }
        }

        public int particleCount
        {
            get { return emitting || (everEmitted && Time.time - stoppedAt < Lifetime) ? 1 : 0; }
        }
    }

    public class Collider : Component
    {
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }
}
