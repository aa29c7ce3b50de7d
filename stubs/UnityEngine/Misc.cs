// Stands in for Unity's small services and attributes: Application, Debug, Screen, QualitySettings, Cursor, PlayerPrefs, KeyCode, UnityAction.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// isPlaying is always true here, while in Unity it is false in the editor outside play mode.
    /// </summary>
    public static class Application
    {
        internal static string persistent_data_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ethereal");
        internal static bool quit_requested;

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent_data_path); return persistent_data_path; }
        }

        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// Unlike Unity, which ends the player, Quit here only sets quit_requested and nothing
        /// stops.
        /// </summary>
        public static void Quit() { quit_requested = true; }

        internal static void ResetState() { quit_requested = false; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        static readonly Resolution[] all_resolutions =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// A fixed list of four modes stands in for Unity's list of the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions { get { return (Resolution[])all_resolutions.Clone(); } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void ResetState() { SetResolution(1920, 1080, true); }
    }

    public static class QualitySettings
    {
        static readonly string[] level_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int level = level_names.Length - 1;

        public static string[] names { get { return (string[])level_names.Clone(); } }

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = Math.Clamp(index, 0, level_names.Length - 1); }

        internal static void ResetState() { level = level_names.Length - 1; }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        internal static void ResetState() { visible = true; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static void SetInt(string key, int value) { ints[key] = value; }
        public static int GetInt(string key) { int v; ints.TryGetValue(key, out v); return v; }
        /// <summary>
        /// Save does nothing and values live only in memory until ResetState, while Unity writes
        /// them to persistent storage.
        /// </summary>
        public static void Save() { }

        internal static void ResetState() { ints.Clear(); }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
        protected PropertyAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
