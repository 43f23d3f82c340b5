// Stand-in for the Unity engine's camera, light, sound, random numbers and saved preferences.
// Nothing is rendered or heard: a camera maps screen pixels one to one onto its own plane, a sound
// only keeps its state, and PlayerPrefs.Save writes every key to a file that the next run reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Orthographic, one unit a pixel, centred on the camera.</summary>
    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x + Screen.width / 2f, local.y + Screen.height / 2f, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(transform.position + transform.right * (position.x - Screen.width / 2f) + transform.up * (position.y - Screen.height / 2f), transform.forward);
    }

    public class Light : Behaviour { }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    /// <summary>A sound without a clip: a play that does not loop lasts clipLength seconds.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float clipLength = 1f;
        float playedAt;
        bool playing;

        public bool isPlaying => playing && (loop || Time.time < playedAt + clipLength);

        public void Play()
        {
            playing = true;
            playedAt = Time.time;
        }

        public void Stop() => playing = false;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1, 1), Range(-1, 1), Range(-1, 1)); while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1e-4f);
                return v.normalized;
            }
        }
    }

    /// <summary>
    /// Kept in memory; Save writes them to the file that PLAYERPREFS_FILE names, else playerprefs.txt
    /// in the working folder, which is read at the first use.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string path && path != "" ? path : "playerprefs.txt";

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return values;
            }
        }

        public static int GetInt(string key) => Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : 0;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();

        public static void Save() =>
            File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + kv.Value));
    }
}
