// Stand-in for the Unity player: opens scene 0, runs frames with a fixed frame time and takes one
// command a line (show, click, type, press, drag, swipe, back, wait, quit). While a web request is
// pending, frames wait for it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PlayerStandIn
{
    public static class Player
    {
        const float ScreenHalfWidth = 600;
        static readonly Vector2 ScreenCentre = new Vector2(540, 960);

        /// <summary>A fresh start of the app, with the launch URI it was opened with.</summary>
        public static void Start(string url = "")
        {
            PlayerLoop.Reset();
            PlayerLoop.SceneBuilder = SceneBuilders.Build;
            Application.absoluteURL = url;
            PlayerLoop.LoadScene(Scenes.splash);
            Frames(1);
        }

        public static void Frames(float seconds)
        {
            // Time.deltaTime is fixed here, so a span of seconds becomes a set count of frames, at
            // least one. In Unity the frame time varies from frame to frame.
            int count = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            for (int i = 0; i < count && !PlayerLoop.QuitRequested; i++) PlayerLoop.Frame();
        }

        public static int Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex; } }

        static IEnumerable<GameObject> Objects()
        {
            return PlayerLoop.Roots().SelectMany(Walk);
        }

        static IEnumerable<GameObject> Walk(GameObject g)
        {
            if (!g.activeSelf) yield break;
            yield return g;
            for (int i = 0; i < g.transform.childCount; i++)
                foreach (var c in Walk(g.transform.GetChild(i).gameObject)) yield return c;
        }

        static string PathOf(GameObject g)
        {
            var parts = new List<string>();
            for (Transform t = g.transform; t != null; t = t.parent) parts.Insert(0, t.gameObject.name);
            return string.Join("/", parts);
        }

        public static GameObject Find(string target)
        {
            string id = target.TrimStart('#');
            var all = Objects().ToList();
            var found = all.FirstOrDefault(g => g.id.ToString() == id)
                        ?? all.FirstOrDefault(g => PathOf(g) == target)
                        ?? all.FirstOrDefault(g => PathOf(g).EndsWith("/" + target));
            if (found == null) throw new ArgumentException("no object " + target);
            return found;
        }

        /// <summary>Carries out one command line and the frames after it; returns what it prints.</summary>
        public static string Do(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string output = string.Empty;
            switch (verb)
            {
                case "show": return Show();
                case "click": output = Click(Find(rest)); break;
                case "type":
                    {
                        int s = rest.IndexOf(' ');
                        var field = Find(s < 0 ? rest : rest.Substring(0, s)).GetComponent<InputField>();
                        if (field == null || !field.interactable) return "not a field\n";
                        field.text = s < 0 ? string.Empty : rest.Substring(s + 1);
                        break;
                    }
                case "press":
                    {
                        var handler = Find(rest).GetComponentInParent<IPointerDownHandler>();
                        if (handler == null) return "nothing to press\n";
                        // The handler is called directly with an empty PointerEventData. For a
                        // real press, Unity's event system raycasts to the object and fills in the
                        // pointer's position and button.
                        handler.OnPointerDown(new PointerEventData());
                        break;
                    }
                case "drag":
                    {
                        int s = rest.LastIndexOf(' ');
                        output = Drag(Find(rest.Substring(0, s)), float.Parse(rest.Substring(s + 1), CultureInfo.InvariantCulture));
                        break;
                    }
                case "swipe":
                    {
                        float dx = float.Parse(rest, CultureInfo.InvariantCulture);
                        // The touch goes from Began to Ended over a single frame with no Moved
                        // phase between them. On a Unity device, a real finger reports Moved
                        // phases while it travels.
                        Input.SetTouch(TouchPhase.Began, ScreenCentre);
                        PlayerLoop.Frame();
                        Input.SetTouch(TouchPhase.Ended, new Vector2(ScreenCentre.x + dx, ScreenCentre.y));
                        break;
                    }
                case "back": Input.SetKeyUp(KeyCode.Escape); break;
                case "wait": Frames(float.Parse(rest, CultureInfo.InvariantCulture)); return string.Empty;
                case "quit": Application.Quit(); return string.Empty;
                default: return "unknown command " + verb + "\n";
            }
            Frames(1);
            return output;
        }

        static string Click(GameObject go)
        {
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled && toggle.interactable) { toggle.isOn = !toggle.isOn; return string.Empty; }
            var button = go.GetComponent<Button>();
            var image = go.GetComponent<Image>();
            if (button == null || !button.enabled || !button.interactable || (image != null && !image.enabled))
                return "not clickable\n";
            try { button.onClick.Invoke(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
            return string.Empty;
        }

        static string Drag(GameObject go, float dy)
        {
            var scroll = go.GetComponentInParent<ScrollRect>();
            if (scroll == null || !scroll.enabled || !scroll.vertical) return "does not scroll\n";
            var snaps = Objects().SelectMany(g => g.GetComponents<ScrollRectSnap_CS>()).Where(s => s.panel == scroll.content).ToList();
            snaps.ForEach(s => s.StartDrag());
            // The content jumps by dy in one frame, with none of the drag events, elasticity or
            // inertia that Unity's ScrollRect applies to a real drag.
            scroll.content.anchoredPosition = scroll.content.anchoredPosition + new Vector2(0, dy);
            PlayerLoop.Frame();
            snaps.ForEach(s => s.EndDrag());
            return string.Empty;
        }

        /// <summary>The active scene as a person would read it: what is on screen, by object.</summary>
        public static string Show()
        {
            var sb = new StringBuilder("scene " + Scene + "\n");
            foreach (var g in Objects())
            {
                if (Math.Abs(g.transform.position.x) > ScreenHalfWidth) continue;
                if (g.transform.parent != null && g.transform.parent.GetComponent<NumeroTacometro>() != null) continue;
                string parts = Describe(g);
                if (parts.Length > 0) sb.Append("#" + g.id + " " + PathOf(g) + ":" + parts + "\n");
            }
            return sb.ToString();
        }

        static string Describe(GameObject g)
        {
            var sb = new StringBuilder();
            var image = g.GetComponent<Image>();
            bool visible = image == null || image.enabled;
            var button = g.GetComponent<Button>();
            var toggle = g.GetComponent<Toggle>();
            var field = g.GetComponent<InputField>();
            var selectable = g.GetComponent<Selectable>();
            var scroll = g.GetComponent<ScrollRect>();
            var text = g.GetComponent<Text>();

            if (button != null && visible) sb.Append(button.interactable ? " [button]" : " [button off]");
            else if (toggle != null) sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            else if (field != null) sb.Append(" [input \"" + field.text + "\"" + (field.interactable ? "" : " off") + "]");
            else if (selectable != null && button == null) sb.Append(selectable.interactable ? " [bullet on]" : " [bullet off]");
            if (scroll != null && scroll.content != null && scroll.content.GetComponent<NumeroTacometro>() != null)
                sb.Append(" [wheel " + WheelValue(scroll.content) + (scroll.enabled ? "" : " locked") + "]");
            if (image != null && image.enabled)
            {
                if (image.sprite != null) sb.Append(" [image " + image.sprite.name + "]");
                Color32 c = image.color;
                if (c.ToString() != "#FFFFFF" && (image.sprite != null || c.ToString() != Background())) sb.Append(" [color " + c + "]");
                if (image.fillAmount < 1) sb.Append(" [fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            }
            if (button != null && visible || toggle != null)
            {
                var label = text ?? g.GetComponentInChildren<Text>();
                if (label != null && label.text.Length > 0) sb.Append(" \"" + label.text + "\"");
            }
            else if (text != null && text.enabled && text.text.Length > 0 && !IsLabel(g)) sb.Append(" \"" + text.text + "\"");
            return sb.ToString();
        }

        static string Background()
        {
            var background = GameObject.FindGameObjectWithTag("Background");
            return background == null ? string.Empty : ((Color32)background.GetComponent<Image>().color).ToString();
        }

        static bool IsLabel(GameObject g)
        {
            for (var parent = g.transform.parent; parent != null; parent = parent.parent)
                if (parent.GetComponent<Button>() != null || parent.GetComponent<Toggle>() != null) return true;
            return false;
        }

        /// <summary>The entry nearest the wheel's centre, as CalcularValor finds it.</summary>
        static string WheelValue(RectTransform content)
        {
            for (int i = 0; i < content.childCount; i++)
            {
                var entry = content.GetChild(i);
                if (Math.Abs(entry.localPosition.y + content.localPosition.y) < 49) return entry.gameObject.name;
            }
            return "-";
        }

        public static int Main(string[] args)
        {
            string url = string.Empty;
            for (int i = 0; i < args.Length - 1; i++) if (args[i] == "--url") url = args[i + 1];
            Console.OutputEncoding = Encoding.UTF8;
            Start(url);
            string line;
            while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                try { Console.Write(Do(line)); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            }
            return 0;
        }
    }
}
