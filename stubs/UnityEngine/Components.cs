// A stand-in for the engine's camera, animator, audio and immediate-mode GUI.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Orthographic, looking along +z; the main camera is the active one tagged MainCamera.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 offset = new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
            return transform.position + offset;
        }
    }

    /// <summary>
    /// Keeps the bools it is given; no animation plays.
    /// </summary>
    public class Animator : Component
    {
        public Dictionary<string, bool> Bools { get; } = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => Bools[name] = value;
    }

    public class AudioSource : Component
    {
        public bool ignoreListenerVolume;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class GUIContent
    {
    }

    /// <summary>
    /// Keeps the labels of the frame for the host to print; a button or toggle is pressed by the
    /// host through its text.
    /// </summary>
    public static class GUI
    {
        public static readonly List<string> Labels = new List<string>();
        public static string Pressed;

        public static void Label(Rect position, string text) => Labels.Add(text);

        public static bool Button(Rect position, string text) => Press(text);

        public static bool Toggle(Rect position, bool value, string text) => Press(text) ? !value : value;

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;

        private static bool Press(string text)
        {
            if (Pressed != text) return false;
            Pressed = null;
            return true;
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIContent content)
        {
        }

        public static void EndArea()
        {
        }
    }
}
