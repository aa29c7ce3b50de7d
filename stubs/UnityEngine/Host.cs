// Stand-in of the Unity player's part, which Unity's API lacks: scenes and prefabs built in code, input, stepping frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static float frame_time = 0.02f;

        // Errors that Unity would log: exceptions thrown by the scripts, scenes that couldn't be loaded.
        public static List<string> errors { get { return Engine.errors; } }

        public static bool quit_requested { get { return Application.quit_requested; } }

        public static string persistentDataPath { set { Application.persistent_data_path = value; } }

        // Forgets every object, scene, prefab, input and time, as a fresh start of the player.
        public static void Reset()
        {
            foreach (GameObject g in Engine.scene_objects.Where(g => g && g.transform.parent == null).ToList()) Engine.DestroyNow(g);
            Engine.scene_objects.Clear();
            Engine.destroy_queue.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.errors.Clear();
            Engine.held_awake.Clear();
            Engine.making_asset = Engine.holding_awake = Engine.cloning = 0;
            SceneManager.ResetState();
            Resources.ResetState();
            Physics2D.ResetState();
            Input.axes.Clear();
            Input.held.Clear();
            Input.was_held.Clear();
            Input.joysticks = new string[0];
            Time.time = Time.deltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Random.ResetState();
            PlayerPrefs.ResetState();
            Screen.ResetState();
            QualitySettings.ResetState();
            Cursor.ResetState();
            Application.ResetState();
            EventSystems.EventSystem.ResetState();
            Gizmos.ResetState();
        }

        // A scene of the build list (replacing one of the same index): its objects are made by build, with Awake held back until all exist.
        public static void AddScene(int buildIndex, string path, Action build)
        {
            SceneManager.scenes.RemoveAll(s => s.index == buildIndex);
            SceneManager.scenes.Add(new SceneManager.Entry { index = buildIndex, path = path, build = build });
        }

        // An asset that Resources.Load returns for its path; a prefab is made by build and never woken.
        public static void AddResource(string path, Object asset) { Resources.assets[path] = asset; }

        public static GameObject AddPrefab(string path, Func<GameObject> build)
        {
            Engine.making_asset++;
            try
            {
                GameObject prefab = build();
                AddResource(path, prefab);
                return prefab;
            }
            finally { Engine.making_asset--; }
        }

        // Loads a scene at once, as at the start of the player.
        public static void LoadScene(int buildIndex)
        {
            SceneManager.LoadScene(buildIndex);
            SceneManager.LoadPending();
            Engine.FlushDestroys();
        }

        // Adds objects to the running scene, woken like a scene's objects once all exist.
        public static void Build(Action build) { SceneManager.Build(build); }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame(frame_time);
        }

        public static void Run(float seconds) { Step(Mathf.CeilToInt(seconds / frame_time - 1e-4f)); }

        // Steps until the condition holds; false when it didn't within the time.
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds; t += frame_time)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }

        public static void SetButton(string button, bool down)
        {
            if (down) Input.held.Add(button);
            else Input.held.Remove(button);
        }

        // Holds a button or key for one frame, then lets it go.
        public static void Press(string button)
        {
            SetButton(button, true);
            Step();
            SetButton(button, false);
        }

        public static void Press(KeyCode key) { Press(key.ToString()); }

        public static void SetJoystickNames(params string[] names) { Input.joysticks = names; }

        public static IReadOnlyList<AudioClip> Played(AudioSource source) { return source.played; }
    }
}
