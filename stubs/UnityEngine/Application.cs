// A stand-in for the engine's application, frame loop, input, time, screen, resources and log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum SystemLanguage { English, German }

    public enum DeviceType { Handheld, Desktop }

    public enum ScreenOrientation { LandscapeLeft }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public static class Application
    {
        /// <summary>
        /// For the host: how each scene is built, by its index.
        /// </summary>
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        private static int? levelToLoad;

        public static bool QuitRequested { get; private set; }

        public static string persistentDataPath =>
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "touchmaze")).FullName;

        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de" ? SystemLanguage.German : SystemLanguage.English;

        /// <summary>
        /// Switches scenes at the end of the frame.
        /// </summary>
        public static void LoadLevel(int index) => levelToLoad = index;

        public static void Quit() => QuitRequested = true;

        /// <summary>
        /// For the host: one frame. Start once before a script's first Update, then Update, then
        /// OnGUI, on active scene objects; at its end the destroyed objects go, then the scene switches.
        /// </summary>
        public static void RunFrame()
        {
            List<MonoBehaviour> behaviours = GameObject.Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }

            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy)) behaviour.Call("Update");
            GUI.Labels.Clear();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy)) behaviour.Call("OnGUI");

            foreach (GameObject gameObject in Object.destroyQueue.ToList()) gameObject.DestroyNow();
            Object.destroyQueue.Clear();
            if (levelToLoad is int level)
            {
                levelToLoad = null;
                foreach (GameObject gameObject in GameObject.Scene.Where(g => g.transform.parent == null && !g.keep).ToList()) gameObject.DestroyNow();
                Scenes[level]();
            }
        }
    }

    public static class Screen
    {
        public static int width => 800;
        public static int height => 480;
        public static ScreenOrientation orientation { get; set; }
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType => DeviceType.Handheld;
    }

    public static class Time
    {
        public static float deltaTime => 1f / 30;
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        /// <summary>
        /// For the host: the one finger on the screen, or null.
        /// </summary>
        public static Touch? Finger;

        public static int touchCount => Finger == null ? 0 : 1;

        public static Touch GetTouch(int index) => Finger.Value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        /// <summary>
        /// The file under the output's Resources/, its name matched without regard to case; null
        /// when missing.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.Exists(root)
                              ? Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).FirstOrDefault(f => string.Equals(Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase))
                              : null;
            return file == null ? null : new TextAsset { text = File.ReadAllText(file) } as T;
        }
    }
}
