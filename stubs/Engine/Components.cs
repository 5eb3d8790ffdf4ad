// Stand-in for Unity's engine (UnityEngine): the built-in components the scripts use (Camera,
// Canvas, CanvasGroup, AudioSource, Animator, renderers, 2D physics bodies) and the video player.
// They hold their values; nothing is drawn, played or simulated beyond what the scripts read back
// (an AudioSource plays for its clip's length, a video for its length). Unity itself is not rebuilt.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : Object.FindObjectOfType<Camera>();
            }
        }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>An orthographic camera at its position: screen pixels map to world units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z);
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class AudioBehaviour : Behaviour { }

    /// <summary>Plays nothing; a clip counts as playing for its length in simulated time, and
    /// UnPause goes on from where Pause stopped it.</summary>
    public class AudioSource : AudioBehaviour
    {
        float startedAt = -1f, pausedAfter = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying
        {
            get { return startedAt >= 0 && clip != null && (loop || Time.time - startedAt < clip.length); }
        }
        public void Play() { startedAt = Time.time; }
        public void PlayOneShot(AudioClip c) { }
        public void Stop() { startedAt = -1f; pausedAfter = -1f; }
        public void Pause() { pausedAfter = isPlaying ? Time.time - startedAt : -1f; startedAt = -1f; }
        public void UnPause() { if (pausedAfter >= 0 && startedAt < 0) startedAt = Time.time - pausedAfter; pausedAfter = -1f; }
    }

    public class Animator : Behaviour
    {
    }

    public class Renderer : Component
    {
    }
    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, 0);
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint; }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length { get; set; } = 1.0;
    }

    /// <summary>Holds the url; a played video lasts its length (one second unless set) in
    /// simulated time, then raises loopPointReached. Nothing is decoded.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public event EventHandler started;
        int playId;
        float startedAt = -1f;
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get { return startedAt >= 0; } }
        public double length { get { return clip != null ? clip.length : 1.0; } }
        public void Play()
        {
            isPrepared = true;
            startedAt = Time.time;
            int id = ++playId;
            started?.Invoke(this);
            Loop.At(Time.time + (float)length, () =>
            {
                if (id != playId || destroyed) return;
                startedAt = isLooping ? Time.time : -1f;
                loopPointReached?.Invoke(this);
            });
        }
        public void Pause() { playId++; startedAt = -1f; }
        public void Stop() { playId++; startedAt = -1f; isPrepared = false; }
    }
}

namespace UnityEngine
{
    /// <summary>Only named by a `using static` in two scripts.</summary>
    public sealed class GraphicsBuffer { }
}
