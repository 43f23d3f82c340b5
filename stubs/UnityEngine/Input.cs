// Stand-in for the Unity engine's input and device: Input (keys, mouse, touches, accelerometer),
// Screen, SystemInfo, Application and the enums they use. The host's calls (SetKey, SetMouse...) set
// the state that the next frame reports.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, Space, Q, W, A, S, D, LeftShift, LeftControl, UpArrow, DownArrow, LeftArrow, RightArrow }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>(), heldNext = new HashSet<KeyCode>();
        static bool mouseHeld, mouseHeldBefore, mouseHeldNext;
        static readonly SortedDictionary<int, Touch> fingers = new SortedDictionary<int, Touch>();
        static readonly Dictionary<int, Touch> touchesNext = new Dictionary<int, Touch>();

        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        public static Gyroscope gyro = new Gyroscope();
        public static bool touchSupported = true;
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && heldBefore.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseHeld && !mouseHeldBefore;
        public static bool GetMouseButtonUp(int button) => button == 0 && !mouseHeld && mouseHeldBefore;
        /// <summary>"Fire1" is mouse button 0.</summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && GetMouseButtonDown(0);
        public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" && GetMouseButtonUp(0);

        /// <summary>"Horizontal" from the left and right arrows, A and D; "Vertical" from up and down, W and S.</summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal") return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        static float Axis(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;

        // The host's calls, for the next frame.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) heldNext.Add(key); else heldNext.Remove(key);
        }

        public static void SetMouseButton(bool down) => mouseHeldNext = down;

        public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position) =>
            touchesNext[fingerId] = new Touch { fingerId = fingerId, phase = phase, position = position };

        /// <summary>Lets go of every key, button and finger at once, as a new scene's first frame sees them.</summary>
        public static void Clear()
        {
            heldNext.Clear(); held.Clear(); heldBefore.Clear();
            mouseHeld = mouseHeldBefore = mouseHeldNext = false;
            fingers.Clear(); touchesNext.Clear(); touches = new Touch[0];
        }

        /// <summary>
        /// A held finger is reported Stationary until the host moves or ends it. On a touch device the
        /// first finger is also mouse button 0 and the pointer.
        /// </summary>
        internal static void BeginFrame()
        {
            heldBefore.Clear(); heldBefore.UnionWith(held);
            held.Clear(); held.UnionWith(heldNext);
            mouseHeldBefore = mouseHeld;
            mouseHeld = mouseHeldNext;
            foreach (Touch t in fingers.Values.ToArray())
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) fingers.Remove(t.fingerId);
                else fingers[t.fingerId] = new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary };
            }
            foreach (Touch t in touchesNext.Values) fingers[t.fingerId] = t;
            touchesNext.Clear();
            touches = fingers.Values.ToArray();
            if (touchSupported && touches.Length > 0)
            {
                mousePosition = touches[0].position;
                mouseHeld = touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
            }
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        /// <summary>In megabytes; a host setting.</summary>
        public static int systemMemorySize = 1024;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Console.WriteLine("open " + url);

        public static void Quit()
        {
            Console.WriteLine("application quits");
            Engine.quitRequested = true;
        }
    }
}
