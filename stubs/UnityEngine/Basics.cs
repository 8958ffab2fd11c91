// Stand-in for Unity's Time, Debug, Application, SceneManager and the inspector attributes.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static int frames;

        public static int frameCount
        {
            get { return frames; }
        }

        // Every frame is one fixed step, so runs repeat exactly.
        public static float deltaTime
        {
            get { return EngineHost.FixedStep; }
        }

        public static float fixedDeltaTime
        {
            get { return EngineHost.FixedStep; }
        }

        public static float time
        {
            get { return (float)(frames * (double)EngineHost.FixedStep); }
        }

        internal static void BeginFrame()
        {
            frames++;
        }

        internal static void Reset()
        {
            frames = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Log(message?.ToString() ?? "Null");
        }

        public static void LogError(object message)
        {
            EngineHost.Error(message?.ToString() ?? "Null");
        }

        public static void LogException(Exception exception)
        {
            EngineHost.Error(exception.ToString());
        }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Application
    {
        /// <summary>
        /// These are writable fields with fixed values in this stub, while in Unity identifier and
        /// version are read-only and come from the player settings.
        /// </summary>
        public static string identifier = "com.company.survival";
        public static string version = "1.0";

        // The data folder: GAME_DATA_PATH, else ./save.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "save");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            // Only sets a flag, which ends EngineHost.Run's frame loop, unlike Unity, which shuts
            // down the player.
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL in this stub, unlike Unity, which opens it, for example in the
            // default browser.
            EngineHost.Log("OpenURL " + url);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute()
        {
        }

        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // As in Unity, the switch happens at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            EngineHost.RequestScene(sceneName);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        /// <summary>
        /// A false condition passes silently in this stub, unlike Unity, which reports an assertion
        /// failure when assertions are enabled.
        /// </summary>
        public static void IsTrue(bool condition)
        {
        }
    }
}
