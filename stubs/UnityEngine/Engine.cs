// Stand-in of the Unity engine's services: Time, Input, Application, Debug, Resources, assets,
// renderers, audio, animator, camera and CanvasGroup. Input setters are host-facing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = Player.FrameTime;
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public int fingerId;
    }

    public static class Input
    {
        private static bool button;
        private static bool buttonBefore;
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        // Pixels; set by the host.
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Always 0 in this stub, so input comes only through the mouse calls; in Unity it counts
        /// the screen's current touches.
        /// </summary>
        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index), "no touches here");
        }

        public static bool GetMouseButton(int index)
        {
            return index == 0 && button;
        }

        public static bool GetMouseButtonDown(int index)
        {
            return index == 0 && button && !buttonBefore;
        }

        public static bool GetMouseButtonUp(int index)
        {
            return index == 0 && !button && buttonBefore;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        // Host-facing: the state for the next frame.
        public static void SetMouseButton(bool down)
        {
            button = down;
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void EndFrame()
        {
            buttonBefore = button;
            keysDown.Clear();
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static event Action quitting;

        public static RuntimePlatform platform
        {
            get
            {
                return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
                    : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        // PERSISTENT_DATA_PATH, else a folder under the user's application data.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BallMerge");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only raises quitting here, and Host's loop stops on that. Unity's Quit closes the player
        /// and is ignored in the editor.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Resources
    {
        // Reads Resources/<path>.<ext> beside the running program; null when absent.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            foreach (string ext in new[] { ".json", ".txt" }.Where(e => File.Exists(file + e)))
            {
                return new TextAsset { name = name, text = File.ReadAllText(file + ext) };
            }
            if (File.Exists(file + ".png"))
            {
                // A png or wav gives an empty asset with only a name, where Unity would load the
                // picture or sound.
                return new Texture { name = name };
            }
            if (File.Exists(file + ".wav"))
            {
                return new AudioClip { name = name };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;

        public Material Clone()
        {
            return new Material { name = name, mainTexture = mainTexture, color = color };
        }
    }

    public class Renderer : Component
    {
        public Material[] materials = new Material[0];

        /// <summary>
        /// Returns the first shared material itself. In Unity, reading material gives the renderer
        /// its own copy; here that happens only when OnCloned copies the object.
        /// </summary>
        public Material material
        {
            get { return materials[0]; }
        }

        // Each copy gets its own materials.
        internal override void OnCloned()
        {
            materials = materials.Select(m => m.Clone()).ToArray();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("sound: " + clip?.name);
        }
    }

    // No animation clips here: a trigger has nothing to play.
    public class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Player.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => !(c is null)); }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }
}
