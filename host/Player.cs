using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CatCafeHost
{
    /// <summary>
    /// What a player does: starts the game, presses buttons, touches the screen, waits, and reads
    /// the screen and the save file. Used by the start program and by the tests.
    /// </summary>
    public static class Player
    {
        public const float FRAME = 1f / 30f;

        private static float mouseX;
        private static float mouseY;

        /// <summary>
        /// Starts the game at the title with the given save file, as a fresh launch of the app.
        /// </summary>
        public static void Start(string saveFile)
        {
            Engine.Reset();
            Scenes.Register();
            ES3.FilePath = saveFile;
            SceneManager.LoadScene(Scenes.Title);
            Engine.Run(0.1f);
        }

        /// <summary>
        /// Closes the app: the game is told it quits, then everything is gone.
        /// </summary>
        public static void Quit()
        {
            Engine.Quit();
            Engine.Reset();
        }

        /// <summary>
        /// Presses the button or toggle at this path if it and its canvas groups take input.
        /// Returns why not, or null once pressed.
        /// </summary>
        public static string Click(string path)
        {
            GameObject target = Engine.FindByPath(path);
            string refusal = Refusal(target);
            if (refusal == null)
            {
                if (target.TryGetComponent(out Button button))
                {
                    button.onClick.Invoke();
                }
                else if (target.TryGetComponent(out Toggle toggle))
                {
                    toggle.isOn = !toggle.isOn;
                }
            }
            Engine.Frame(FRAME);
            return refusal;
        }

        private static string Refusal(GameObject target)
        {
            if (target == null)
            {
                return "not found";
            }
            if (!target.activeInHierarchy)
            {
                return "not shown";
            }
            if (!target.TryGetComponent(out Selectable selectable))
            {
                return "not a button";
            }
            if (!selectable.interactable)
            {
                return "not interactable";
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (t.gameObject.TryGetComponent(out CanvasGroup group) && (!group.interactable || !group.blocksRaycasts))
                {
                    return "blocked by " + t.name;
                }
            }
            return null;
        }

        /// <summary>
        /// Presses the screen at this point (screen pixels, origin bottom left) for one frame.
        /// </summary>
        public static void Touch(float x, float y)
        {
            mouseX = x;
            mouseY = y;
            Engine.SetMouse(x, y, true);
            Engine.Frame(FRAME);
        }

        /// <summary>
        /// Moves the held pointer to this point for one frame.
        /// </summary>
        public static void Drag(float x, float y)
        {
            Touch(x, y);
        }

        public static void Release()
        {
            Engine.SetMouse(mouseX, mouseY, false);
            Engine.Frame(FRAME);
        }

        /// <summary>
        /// A tap: press and release.
        /// </summary>
        public static void Tap(float x, float y)
        {
            Touch(x, y);
            Release();
        }

        public static void Wait(float seconds)
        {
            Engine.Run(seconds);
        }

        /// <summary>
        /// The active texts under a path (or the whole scene), one "path: text" a line, then the
        /// shown objects of the sprite canvas that a touch can hit, one "path @ x y" a line.
        /// </summary>
        public static List<string> Screen(string path = null)
        {
            List<string> lines = new List<string>();
            List<GameObject> roots = new List<GameObject>();
            if (string.IsNullOrEmpty(path))
            {
                roots.AddRange(Engine.Roots);
            }
            else
            {
                GameObject found = Engine.FindByPath(path);
                if (found != null)
                {
                    roots.Add(found);
                }
            }
            foreach (GameObject root in roots)
            {
                foreach (Text text in root.GetComponentsInChildren<Text>())
                {
                    if (!string.IsNullOrEmpty(text.text))
                    {
                        lines.Add(PathOf(text.transform) + ": " + text.text);
                    }
                }
                if (root.transform.root.name == "SpriteCanvas")
                {
                    foreach (Graphic graphic in root.GetComponentsInChildren<Graphic>())
                    {
                        if (graphic.raycastTarget)
                        {
                            Vector2 point = OnScreen(graphic.transform);
                            lines.Add($"{PathOf(graphic.transform)} @ {point.x:0} {point.y:0}");
                        }
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Where an object of a canvas stands on the screen (pixels, origin bottom left): the
        /// canvas centre is the screen centre, as the hit test maps it.
        /// </summary>
        public static Vector2 OnScreen(Transform transform)
        {
            Vector3 p = transform.position;
            Vector3 canvas = transform.root.position;
            Vector3 scale = transform.root.lossyScale;
            return new Vector2(UnityEngine.Screen.width / 2f + (p.x - canvas.x) / scale.x,
                UnityEngine.Screen.height / 2f + (p.y - canvas.y) / scale.y);
        }

        /// <summary>
        /// The text shown at this path, or null when it is hidden or absent.
        /// </summary>
        public static string TextAt(string path)
        {
            GameObject found = Engine.FindByPath(path);
            if (found == null || !found.activeInHierarchy)
            {
                return null;
            }
            return found.TryGetComponent(out Text text) ? text.text : null;
        }

        public static bool IsShown(string path)
        {
            GameObject found = Engine.FindByPath(path);
            return found != null && found.activeInHierarchy;
        }

        public static string SaveText()
        {
            return File.Exists(ES3.FilePath) ? File.ReadAllText(ES3.FilePath, Encoding.UTF8) : "{}";
        }

        private static string PathOf(Transform transform)
        {
            string path = transform.name;
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }

        /// <summary>
        /// Runs one typed command; returns false on quit.
        /// </summary>
        public static bool Run(string line, TextWriter output)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "click":
                    string refusal = Click(argument);
                    output.WriteLine(refusal == null ? "clicked " + argument : $"cannot click {argument}: {refusal}");
                    break;
                case "touch":
                case "drag":
                    string[] xy = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (xy.Length != 2 || !float.TryParse(xy[0], out float x) || !float.TryParse(xy[1], out float y))
                    {
                        output.WriteLine("usage: " + parts[0] + " X Y");
                        break;
                    }
                    Touch(x, y);
                    break;
                case "release":
                    Release();
                    break;
                case "wait":
                    if (!float.TryParse(argument, out float seconds))
                    {
                        output.WriteLine("usage: wait SECONDS");
                        break;
                    }
                    Wait(seconds);
                    break;
                case "screen":
                    foreach (string text in Screen(argument))
                    {
                        output.WriteLine(text);
                    }
                    break;
                case "save":
                    output.WriteLine(SaveText());
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    output.WriteLine("commands: click PATH, touch X Y, drag X Y, release, wait SECONDS, screen [PATH], save, quit");
                    break;
            }
            return true;
        }
    }
}
