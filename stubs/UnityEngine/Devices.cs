// A stand-in of the Unity engine's API, written for Speed Art Puzzles; not Unity's code.
// Mouse, screen, camera, colliders, sound, texts, saved settings and the application calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        internal static bool wasHeld;

        /// <summary>
        /// The button argument is ignored: every button reads the one mouseHeld flag, unlike Unity,
        /// which tracks each button separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => mouseHeld && !wasHeld;

        public static bool GetMouseButton(int button) => mouseHeld;

        public static bool GetMouseButtonUp(int button) => wasHeld && !mouseHeld;
    }

    public static class Screen
    {
        public static int width = 640, height = 480;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public class Camera : Behaviour
    {
        const float halfHeight = 5;

        /// <summary>
        /// Both conversions treat the camera as an orthographic view of half-height 5 centred on
        /// its position, ignoring rotation and projection settings, unlike Unity's Camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float unit = 2 * halfHeight / Screen.height;
            return transform.position + new Vector3((point.x - Screen.width / 2f) * unit, (point.y - Screen.height / 2f) * unit, point.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            float unit = 2 * halfHeight / Screen.height;
            Vector3 offset = point - transform.position;
            return new Vector3(offset.x / unit + Screen.width / 2f, offset.y / unit + Screen.height / 2f, offset.z);
        }
    }

    public class BoxCollider : Component
    {
        /// <summary>
        /// Every box is a unit cube at its object's position, ignoring the collider's size and the
        /// transform's scale and rotation, which Unity applies.
        /// </summary>
        const float half = 0.5f;

        internal float Distance(Vector3 origin, Vector3 direction)
        {
            Vector3 center = transform.position;
            float[] start = { origin.x - center.x, origin.y - center.y, origin.z - center.z };
            float[] step = { direction.x, direction.y, direction.z };
            float near = 0;
            float far = float.MaxValue;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                inside &= Math.Abs(start[i]) <= half;
                if (step[i] == 0)
                {
                    if (Math.Abs(start[i]) > half)
                    {
                        return -1;
                    }
                    continue;
                }
                float enter = (-half - start[i]) / step[i];
                float leave = (half - start[i]) / step[i];
                near = Math.Max(near, Math.Min(enter, leave));
                far = Math.Min(far, Math.Max(enter, leave));
            }
            return inside || near > far ? -1 : near;
        }
    }

    public struct RaycastHit
    {
        public BoxCollider collider;

        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            foreach (GameObject gameObject in Engine.objects)
            {
                BoxCollider box = gameObject.activeInHierarchy ? gameObject.GetComponent<BoxCollider>() : null;
                float distance = box ? box.Distance(origin, direction) : -1;
                if (distance >= 0 && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hit.collider = box;
                }
            }
            return hit.collider;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            if (enabled)
            {
                Console.WriteLine("sound: " + clip.name);
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
    }

    public static class PlayerPrefs
    {
        static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                    {
                        values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Each set rewrites the whole file at once, while Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key) => HasKey(key) ? int.Parse(values[key]) : 0;

        public static float GetFloat(string key) => HasKey(key) ? float.Parse(values[key], CultureInfo.InvariantCulture) : 0;

        public static string GetString(string key) => HasKey(key) ? values[key] : "";

        public static void SetInt(string key, int value) => Set(key, value.ToString());

        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(file);
        }
    }

    public static class Application
    {
        public static void LoadLevel(int index) => Engine.reload = true;

        /// <summary>
        /// Prints the URL where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open: " + url);
    }
}
