// Stand-in for Unity's value types and services (Time, PlayerPrefs, WWW...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static readonly Vector3 zero = new Vector3(0, 0, 0), one = new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    }

    public struct Quaternion {
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static readonly Color white = new Color(1, 1, 1);
    }

    public struct Bounds {
        public Vector3 size;
    }

    public class Collider2D : Behaviour {
        public Bounds bounds;
    }

    public class ParticleSystem : Component {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
    }

    public class AudioSource : Behaviour {
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AnimationCurve {
        private float _timeStart, _valueStart, _timeEnd, _valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
            return new AnimationCurve { _timeStart = timeStart, _valueStart = valueStart, _timeEnd = timeEnd, _valueEnd = valueEnd };
        }

        public float Evaluate(float time) { return Mathf.Lerp(_valueStart, _valueEnd, (time - _timeStart) / (_timeEnd - _timeStart)); }
    }

    public static class Mathf {
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Max(0, Math.Min(1, t)); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public static class Time {
        public static float deltaTime, unscaledDeltaTime, time;
    }

    public static class Debug {
        /// <summary>
        /// Writes to standard error, unlike Unity, which sends the message to its Console window.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public static class Random {
        private static readonly System.Random _random = new System.Random();
        public static int Range(int min, int max) { return _random.Next(min, max); }
    }

    public static class PlayerPrefs {
        /// <summary>
        /// Values sit in a tab-separated text file beside the program, unlike Unity, which uses
        /// per-platform storage.
        /// </summary>
        private static readonly string _path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        private static readonly Dictionary<string, string> _values = File.Exists(_path)
            ? File.ReadAllLines(_path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) { return int.Parse(GetString(key, defaultValue.ToString())); }
        public static void SetInt(string key, int value) { _values[key] = value.ToString(); }
        public static void SetString(string key, string value) { _values[key] = value; }
        public static void DeleteAll() { _values.Clear(); }
        public static void Save() { File.WriteAllLines(_path, _values.Where(p => p.Value != null).Select(p => p.Key + "\t" + p.Value)); }

        public static string GetString(string key, string defaultValue = "") {
            string value;
            return _values.TryGetValue(key, out value) ? value : defaultValue;
        }
    }

    public static class Application {
        public static string loadedLevelName;

        public static void LoadLevel(string name) {
            // Only destroys root objects and records the name, without loading any scene; unlike
            // Unity, objects marked DontDestroyOnLoad are destroyed too.
            GameObject.All.Where(g => g.transform.parent == null).ToList().ForEach(Object.Destroy);
            MonoBehaviour.pending.Clear();
            loadedLevelName = name;
        }
    }

    public class WWW {
        public volatile bool isDone;
        public volatile float progress;
        public volatile int bytesDownloaded;
        public volatile string error;

        /// <summary>
        /// Counts downloaded bytes and discards the body, unlike Unity's WWW, which keeps the
        /// content as bytes and text.
        /// </summary>
        public WWW(string url) { Task.Run(() => Download(url)); }

        private async Task Download(string url) {
            try {
                var response = await new HttpClient().GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                var length = response.Content.Headers.ContentLength ?? 0;
                var stream = await response.Content.ReadAsStreamAsync();
                var buffer = new byte[4096];
                for (int read; (read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0; progress = (float)bytesDownloaded / Math.Max(length, bytesDownloaded)) {
                    bytesDownloaded += read;
                }
                progress = 1;
            }
            catch (HttpRequestException e) {
                error = e.StatusCode == null ? "Cannot connect to destination host" : e.Message;
            }
            catch (Exception e) {
                error = e.Message;
            }
            isDone = true;
        }
    }

    public class SerializeField : Attribute {
    }

    public class RequireComponent : Attribute {
        /// <summary>
        /// The type is ignored, unlike Unity, which adds the required component automatically.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}
