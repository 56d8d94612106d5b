// The stand-in's touch screen and display: runs console command lines against the live scene (README.md "Start").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Host
{
    public static class Commands
    {
        public static TextWriter Out = System.Console.Out;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Runs one command line (echoed as "> line"); returns false on `quit`.</summary>
        public static bool Exec(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line[0] == '#') return true;
            Out.WriteLine("> " + line);
            var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (a[0])
                {
                    case "quit": return false;
                    case "wait": StandIn.RunFor(float.Parse(a[1], Inv)); break;
                    case "suspend": StandIn.Suspend(float.Parse(a[1], Inv)); break;
                    case "show": Show(); break;
                    case "key": StandIn.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true), a[2] == "down"); break;
                    case "mouse":
                        StandIn.SetMouse(float.Parse(a[1], Inv), float.Parse(a[2], Inv));
                        if (a.Length > 3) StandIn.SetMouseButton(0, a[3] == "down");
                        break;
                    case "click": case "press": case "release": case "type": case "toggle": case "slide": case "send":
                        var go = a.Length > 1 ? Find(a[1]) : null;
                        if (go == null) { Out.WriteLine(a.Length > 1 ? "! no active object " + a[1] : "! usage: " + a[0] + " NAME ..."); break; }
                        Act(go, a, line);
                        break;
                    default: Out.WriteLine("! unknown command " + a[0]); break;
                }
            }
            catch (Exception e) { Out.WriteLine("! " + a[0] + ": " + (e.InnerException ?? e).Message); }
            return true;
        }

        static void Act(GameObject go, string[] a, string line)
        {
            switch (a[0])
            {
                case "click": go.SendMessage("OnClick"); break;
                case "press": go.SendMessage("OnPress", true); break;
                case "release": go.SendMessage("OnPress", false); break;
                case "type": Need<UIInput>(go).value = Rest(line, 2); break;
                case "toggle": var t = Need<UIToggle>(go); t.value = !t.value; break;
                case "slide":
                    var s = Need<UISlider>(go);
                    s.value = float.Parse(a[2], Inv);
                    s.onDragFinished?.Invoke();
                    break;
                case "send":
                    go.SendMessage(a[2], Rest(line, 3)); // as UnitySendMessage: always a string, "" when none
                    break;
            }
        }

        static T Need<T>(GameObject go) where T : Component =>
            go.GetComponent<T>() ?? throw new Exception(go.name + " has no " + typeof(T).Name);

        /// <summary>The line after its first n words, as typed.</summary>
        static string Rest(string line, int n)
        {
            var m = Regex.Match(line, @"^(\S+\s+){" + n + @"}(.*)$");
            return m.Success ? m.Groups[2].Value : "";
        }

        static IEnumerable<GameObject> Active(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
                foreach (var g in Active(t.GetChild(i))) yield return g;
        }

        static IEnumerable<Transform> UiRoots() =>
            StandIn.RootObjects.SelectMany(r => Active(r.transform)).Where(g => g.name == "uiroot").Select(g => g.transform);

        /// <summary>The active object called NAME (or ending in the path a/NAME): the topmost (last) in the UI, else the first elsewhere.</summary>
        public static GameObject Find(string name)
        {
            bool Match(GameObject g)
            {
                var t = g.transform;
                foreach (var part in name.Split('/').Reverse())
                {
                    if (t == null || t.name != part) return false;
                    t = t.parent;
                }
                return true;
            }
            return UiRoots().SelectMany(u => Active(u)).LastOrDefault(Match)
                ?? StandIn.RootObjects.SelectMany(r => Active(r.transform)).FirstOrDefault(Match);
        }

        /// <summary>Prints the active UI tree: one line per object, with its label text, sprite and control states.</summary>
        public static void Show()
        {
            foreach (var u in UiRoots()) Show(u, 0);
            ShowWorld();
        }

        /// <summary>Then the game world (the scene's other active root objects: balls, thorns, lights): each one with a
        /// name board as `world NAME "board text"` (the player's ball with its arrow's turn, `arrow=DEGREES`), the rest counted by kind (digits as #), e.g. `world light__Light_# x200`.</summary>
        static void ShowWorld()
        {
            var kinds = new List<string>();
            foreach (var r in StandIn.RootObjects.Where(r => r.activeInHierarchy && !Active(r.transform).Any(g => g.name == "uiroot")))
            {
                var board = r.GetComponentsInChildren<TextMesh>().Select(t => t.text).FirstOrDefault(t => !string.IsNullOrEmpty(t));
                var arrow = Active(r.transform).FirstOrDefault(g => g.name.EndsWith("_arrow"));
                if (board != null) Out.WriteLine("world " + r.name + " \"" + Esc(board) + "\"" + (arrow == null ? "" : " arrow=" + Turn(arrow.transform.localRotation)));
                else kinds.Add(Regex.Replace(r.name, "[0-9]+", "#"));
            }
            foreach (var k in kinds.GroupBy(k => k)) Out.WriteLine("world " + k.Key + " x" + k.Count());
        }

        static void Show(Transform t, int depth)
        {
            var g = t.gameObject;
            if (!g.activeInHierarchy) return;
            var p = g.GetComponent<UIPanel>();
            if (p != null && p.alpha <= 0f) return; // faded out: a closed view
            var sb = new StringBuilder().Append(' ', depth * 2).Append(t.name);
            var l = g.GetComponent<UILabel>();
            if (l != null) sb.Append(" \"").Append(Esc(l.text)).Append('"');
            var s = g.GetComponent<UISprite>();
            if (s != null) sb.Append(" sprite=").Append(s.spriteName);
            var tg = g.GetComponent<UIToggle>();
            if (tg != null) sb.Append(tg.value ? " [on]" : " [off]");
            var sl = g.GetComponent<UISlider>();
            if (sl != null) sb.Append(" value=").Append(sl.value.ToString("0.##", Inv));
            var i = g.GetComponent<UIInput>();
            if (i != null) sb.Append(" input=\"").Append(Esc(i.value)).Append('"');
            var w = g.GetComponent<UIRect>();
            if (w != null && w.alpha < 1f) sb.Append(" alpha=").Append(w.alpha.ToString("0.##", Inv));
            Vector3 sc = t.localScale, at = t.localPosition; // a scaled widget: its scale and place
            if (sc != Vector3.one) sb.Append(" scale=").Append(sc.x == sc.y && sc.y == sc.z ? F(sc.x) : F(sc.x) + "," + F(sc.y) + "," + F(sc.z))
                .Append(" at ").Append(F(at.x)).Append(',').Append(F(at.y));
            Out.WriteLine(sb.ToString());
            for (int c = 0; c < t.childCount; c++) Show(t.GetChild(c), depth + 1);
        }

        /// <summary>The turn about z of a flat object's rotation, in whole degrees from 0 to 359.</summary>
        static int Turn(Quaternion q) => ((int)Math.Round(2 * Math.Atan2(q.z, q.w) * 180 / Math.PI) + 360) % 360;

        static string Esc(string s) => (s ?? "").Replace("\n", "\\n");
        static string F(float v) => v.ToString("0.##", Inv);
    }
}
