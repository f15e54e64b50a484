// The start: does the Unity editor's part. It registers the scenes and prefabs, makes RootScope the
// root scope, calls the game's [RuntimeInitializeOnLoadMethod] methods, and turns typed commands
// into clicks, slider moves, mouse moves, key presses and time.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using DI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VContainer.Unity;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Program
    {
        static readonly Assembly _game = typeof(RootScope).Assembly;

        public static bool Running { get; private set; }

        public static void Main()
        {
            Boot();
            string line;
            while (Running && (line = Console.ReadLine()) != null)
            {
                Console.Write(Run(line));
            }
        }

        /// <summary>
        /// A fresh start of the game, as the editor's play button gives.
        /// </summary>
        public static void Boot()
        {
            PlayMode.Reset();
            Content.Register();
            Physics2D.IgnoreLayerCollision(Content.PlayerLayer, Content.HarpoonLayer);
            Running = true;
            Application.quitting += () => Running = false;
            var root = new GameObject("RootScope");
            Object.DontDestroyOnLoad(root);
            VContainerSettings.RootLifetimeScope = root.AddComponent<RootScope>();
            var methods = _game.GetTypes().SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic));
            foreach (var method in methods.Where(method => method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
            {
                method.Invoke(null, null);
            }
        }

        /// <summary>
        /// Runs one typed command and returns what it prints; a wrong one says why.
        /// </summary>
        public static string Run(string line)
        {
            var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            string argument = words.Length > 1 ? words[1] : "";
            try
            {
                switch (words.FirstOrDefault())
                {
                    case null:
                        return "";
                    case "click":
                        return Click(argument);
                    case "slide":
                        var slider = Object.FindAnyObjectByType<Slider>();
                        if (slider == null)
                        {
                            return "no settings window is open\n";
                        }
                        slider.value = Number(argument);
                        return "";
                    case "mouse":
                        var xy = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Mouse.current.position.Set(new Vector2(Number(xy[0]), Number(xy[1])));
                        return "";
                    case "press":
                    case "release":
                        return InputAction.Raise(argument, words[0] == "press") ? "" : $"no enabled action '{argument}' (Shot, Attract, Stop)\n";
                    case "wait":
                        for (int step = (int)MathF.Round(Number(argument) / Time.fixedDeltaTime); step > 0 && Running; step--)
                        {
                            PlayMode.Step();
                        }
                        return "";
                    case "load":
                        SceneManager.LoadSceneAsync(argument);
                        return "";
                    case "show":
                        return Show();
                    case "quit":
                        Running = false;
                        return "";
                    default:
                        return $"unknown command '{words[0]}': click, slide, mouse, press, release, wait, load, show, quit\n";
                }
            }
            catch (Exception e)
            {
                return $"{words[0]}: {(e as TargetInvocationException)?.InnerException?.Message ?? e.Message}\n";
            }
        }

        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// Calls a public method with no parameters on the active component of that type, as a UI
        /// button does.
        /// </summary>
        static string Click(string target)
        {
            var parts = target.Split('.');
            var type = _game.GetTypes().FirstOrDefault(t => t.Name == parts[0] && typeof(Component).IsAssignableFrom(t));
            if (type == null || parts.Length != 2)
            {
                return $"click takes Type.Method; no component type '{parts[0]}'\n";
            }
            var component = Object.FindAnyObjectByType(type);
            var method = type.GetMethod(parts[1], BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes);
            if (component == null || method == null)
            {
                return component == null ? $"no active {type.Name}\n" : $"{type.Name} has no button '{parts[1]}'\n";
            }
            method.Invoke(component, null);
            return "";
        }

        static string Show()
        {
            var text = new StringBuilder();
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "scene {0}, volume {1:F2}, time scale {2}",
                SceneManager.GetActiveScene().name, AudioListener.volume, Time.timeScale));
            text.AppendLine("Settings " + (PlayerPrefs.HasKey("Settings") ? PlayerPrefs.GetString("Settings") : "(none)"));
            foreach (var gameObject in Object.FindObjectsByType<GameObject>())
            {
                text.Append($"  {gameObject.name} {gameObject.transform.position}");
                var body = gameObject.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    text.Append($" velocity {body.linearVelocity}");
                }
                foreach (var parameter in gameObject.GetComponent<Animator>()?.parameters ?? Enumerable.Empty<System.Collections.Generic.KeyValuePair<string, object>>())
                {
                    text.Append($" {parameter.Key}={parameter.Value}");
                }
                if (gameObject.GetComponents<SpriteRenderer>().Any(sprite => !sprite.enabled))
                {
                    text.Append(" sprite hidden");
                }
                var line = gameObject.GetComponent<LineRenderer>();
                if (line != null && line.positionCount == 2)
                {
                    text.Append($" line {line.GetPosition(0)}-{line.GetPosition(1)}");
                }
                text.AppendLine();
            }
            return text.ToString();
        }
    }
}
