// Stand-in for the Unity engine: renderers, particles, sound and cameras keep their state only
// (nothing is drawn or heard); input and the platform are set by the host.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    [RequireComponent(typeof(Renderer))]
    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = clip != null;
        public void Stop() => playing = false;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;

        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Host.Live<Camera>().Where(c => c.enabled).ToArray();

        /// <summary>Perspective, looking along +z: (0,0) is the bottom left of the view, (1,1) the top right.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * d.z;
            return new Vector3(0.5f + d.x / (2f * halfHeight * aspect), 0.5f + d.y / (2f * halfHeight), d.z);
        }
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 rawPosition;
    }

    public static class Input
    {
        /// <summary>Set by the host: axis values, the buttons pressed this frame, and the touches.</summary>
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<string> buttonsDown = new HashSet<string>();
        public static readonly List<Touch> touches = new List<Touch>();

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Application
    {
        public static bool isMobilePlatform;
    }
}
