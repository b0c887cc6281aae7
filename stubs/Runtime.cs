// Stand-in for the Unity engine (namespace UnityEngine): time, screen, input, player prefs, coroutines
// and the player loop, which the host (the example, or the tests) drives. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode { Escape, F1, F2, F3, F4, F5, F6, F7, F8 }
    public enum ScreenOrientation { Portrait, Landscape, AutoRotation }

    public static class Time
    {
        public static float time, timeScale = 1;
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920, sleepTimeout;
        public static bool autorotateToPortrait, autorotateToLandscapeLeft;
        private static ScreenOrientation current = ScreenOrientation.Portrait;

        // Portrait and Landscape turn the screen, swapping its sides, when its shape differs.
        public static ScreenOrientation orientation
        {
            get { return current; }
            set
            {
                current = value;
                bool landscape = width > height;
                if ((value == ScreenOrientation.Portrait && landscape) || (value == ScreenOrientation.Landscape && !landscape))
                {
                    int w = width;
                    width = height;
                    height = w;
                }
            }
        }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        public static Vector3 acceleration, mousePosition;
        public static int touchCount = 0;
        public static Touch[] touches = new Touch[0];
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static bool held, pressed, released;

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return pressed; }
        public static bool GetMouseButtonUp(int button) { return released; }
        public static bool GetMouseButton(int button) { return held; }

        // The host's side: a key or a change of the button counts for the next frame only.
        public static void PressKey(KeyCode key) { keys.Add(key); }

        public static void SetMouseButton(bool down)
        {
            pressed = down && !held;
            released = !down && held;
            held = down;
        }

        internal static void EndFrame()
        {
            keys.Clear();
            pressed = released = false;
        }
    }

    /// <summary>
    /// Kept in a plain text file, "key=value" a line, written on each change: the path in the
    /// environment variable PLAYERPREFS, or playerprefs.txt in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> prefs;

        private static string path { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt"; } }

        private static Dictionary<string, string> all
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int i = line.IndexOf('=');
                            prefs[line.Substring(0, i)] = line.Substring(i + 1);
                        }
                    }
                }
                return prefs;
            }
        }

        public static void SetString(string key, string value)
        {
            all[key] = value;
            File.WriteAllLines(path, all.Select(p => p.Key + "=" + p.Value));
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") { return all.TryGetValue(key, out string v) ? v : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return int.TryParse(GetString(key, null), out int v) ? v : defaultValue; }

        public static void DeleteAll()
        {
            all.Clear();
            File.WriteAllLines(path, new string[0]);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Runs at once up to its first yield. Then it goes on after WaitForSeconds by game time, after
    /// a yielded Coroutine once that has ended, and after anything else on the next frame.
    /// </summary>
    public class Coroutine
    {
        private IEnumerator routine;
        private object current;
        private float resumeAt;
        private int yieldFrame;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
            PlayerLoop.coroutines.Add(this);
            Step();
        }

        internal bool ready
        {
            get
            {
                if (current is WaitForSeconds) return Time.time >= resumeAt;
                if (current is Coroutine) return ((Coroutine)current).done;
                return PlayerLoop.frame > yieldFrame;
            }
        }

        internal void Step()
        {
            bool more = false;
            PlayerLoop.Invoke(() => more = routine.MoveNext());
            if (!more)
            {
                done = true;
                PlayerLoop.coroutines.Remove(this);
                return;
            }
            current = routine.Current;
            yieldFrame = PlayerLoop.frame;
            if (current is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)current).seconds;
        }
    }

    /// <summary>
    /// The engine's frames, driven by the host. New behaviours get Awake, then Start, before their
    /// first frame; FixedUpdate and a physics step come every 0.02 s of game time, then Update, then
    /// the coroutines go on. Game time moves by the frame's time times Time.timeScale.
    /// </summary>
    public static class PlayerLoop
    {
        public const float fixedDeltaTime = 0.02f;
        public static List<GameObject> objects = new List<GameObject>();
        public static bool quit;
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        private static float fixedTime;

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f && !quit; t += 1 / 60f)
            {
                Frame(1 / 60f);
            }
        }

        // Starts a new scene: no objects, time and input at rest, player prefs read again.
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            quit = false;
            frame = 0;
            fixedTime = Time.time = 0;
            Time.timeScale = 1;
            Input.acceleration = Input.mousePosition = Vector3.zero;
            Input.SetMouseButton(false);
            Input.EndFrame();
            PlayerPrefs.prefs = null;
        }

        private static void Frame(float dt)
        {
            frame++;
            List<MonoBehaviour> started = behaviours();
            foreach (MonoBehaviour b in started.Where(b => !b.awoken))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (MonoBehaviour b in started.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            Time.time += dt * Time.timeScale;
            while (fixedTime + fixedDeltaTime <= Time.time)
            {
                fixedTime += fixedDeltaTime;
                foreach (MonoBehaviour b in behaviours()) Call(b, "FixedUpdate");
                foreach (GameObject go in objects.Where(g => g.activeInHierarchy && g.rigidbody != null).ToList()) go.rigidbody.Step(fixedDeltaTime);
            }
            foreach (MonoBehaviour b in behaviours()) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && c.ready) c.Step();
            }
            Input.EndFrame();
        }

        private static List<MonoBehaviour> behaviours()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        // Calls a message method of the behaviour when it has one.
        internal static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null) Invoke(() => m.Invoke(b, null));
        }

        // Prints an exception from the game's code, as Unity logs it, and goes on.
        internal static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException) e = e.InnerException;
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
