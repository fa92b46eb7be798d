// Stand-in for Unity's engine (host side), written for this project: the typed commands of the player loop.
//   wait S                 run S seconds of frames (60 per second)
//   step [N]               run N frames (default 1)
//   press Type.Method [a]  call a public method on the first active, enabled component of that type (a button's
//                          persistent call; its object becomes the EventSystem's selected object, as a click
//                          selects its button); the argument is converted to the parameter type
//   click NAME [N]        a tap on the N-th (default 1st) active object named NAME that has a Button: its
//                          OnPointerClick (selects it, runs onClick when interactable)
//   type NAME TEXT         the phone's keyboard: TEXT becomes the text of the active object named NAME holding a Text
//   touch X Y / drag X Y / release / tap X Y
//                          finger 0 (and mouse button 0) in screen pixels, origin bottom-left; each runs the
//                          frame that sees it (tap: the touch frame and the release frame)
//   key NAME               KeyCode NAME down for one frame, up the next (Back = Escape)
//   hold NAME / unhold NAME  key down (held until unhold) / key up; one frame each
//   pause / resume / quit  application messages
//   screen                 active panels (active children of Canvas objects) and every visible text
// Lines starting with '#' and blank lines are ignored.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Commands
    {
        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        internal static void Run(string _line)
        {
            string line = _line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return;
            }
            string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts[0].ToLowerInvariant();
            switch (verb)
            {
                case "wait":
                    Engine.Run(Number(parts, 1));
                    break;
                case "step":
                    int frames = parts.Length > 1 ? (int)Number(parts, 1) : 1;
                    for (int i = 0; i < frames; i++)
                    {
                        Engine.Step();
                    }
                    break;
                case "press":
                    Press(parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? string.Join(" ", parts.Skip(2)) : null);
                    break;
                case "click":
                    UnityEngine.UI.Button button = Named<UnityEngine.UI.Button>(parts, parts.Length > 2 ? (int)Number(parts, 2) : 1);
                    if (button != null)
                    {
                        Messages.Call(button, typeof(UnityEngine.UI.Button).GetMethod("OnPointerClick"), new UnityEngine.EventSystems.PointerEventData());
                    }
                    break;
                case "type":
                    UnityEngine.UI.Text field = Named<UnityEngine.UI.Text>(parts, 1);
                    if (field != null)
                    {
                        field.text = string.Join(" ", parts.Skip(2));
                    }
                    break;
                case "touch":
                    Input.HostTouch(Number(parts, 1), Number(parts, 2));
                    Engine.Step();
                    break;
                case "drag":
                    Input.HostDrag(Number(parts, 1), Number(parts, 2));
                    Engine.Step();
                    break;
                case "release":
                    Input.HostRelease();
                    Engine.Step();
                    break;
                case "tap":
                    Input.HostTouch(Number(parts, 1), Number(parts, 2));
                    Engine.Step();
                    Input.HostRelease();
                    Engine.Step();
                    break;
                case "key":
                    KeyCode key = Key(parts);
                    Input.HostKey(key, true);
                    Engine.Step();
                    Input.HostKey(key, false);
                    Engine.Step();
                    break;
                case "hold":
                    Input.HostKey(Key(parts), true);
                    Engine.Step();
                    break;
                case "unhold":
                    Input.HostKey(Key(parts), false);
                    Engine.Step();
                    break;
                case "pause":
                    Engine.Pause();
                    break;
                case "resume":
                    Engine.Resume();
                    break;
                case "quit":
                    Engine.Quit();
                    break;
                case "screen":
                    PrintScreen();
                    break;
                default:
                    Log.Print("unknown command: " + line);
                    break;
            }
        }

        private static float Number(string[] _parts, int _index)
        {
            if (_parts.Length <= _index)
            {
                throw new ArgumentException(_parts[0] + ": missing number");
            }
            return float.Parse(_parts[_index], NumberStyles.Float, inv);
        }

        private static KeyCode Key(string[] _parts)
        {
            if (_parts.Length < 2)
            {
                throw new ArgumentException(_parts[0] + ": missing key name");
            }
            string name = _parts[1];
            if (string.Equals(name, "back", StringComparison.OrdinalIgnoreCase))
            {
                return KeyCode.Escape;
            }
            KeyCode key;
            if (!Enum.TryParse(name, true, out key))
            {
                throw new ArgumentException("unknown key: " + name);
            }
            return key;
        }

        /// <summary>The _nth active object named _parts[1] that has an enabled T; null (and a refusal printed) when none.</summary>
        private static T Named<T>(string[] _parts, int _nth) where T : Behaviour
        {
            string name = _parts.Length > 1 ? _parts[1] : "";
            T found = Runtime.SceneOrder()
                .Where(g => g.m_ActiveInHierarchy && g.name == name)
                .Select(g => g.GetComponent<T>())
                .Where(c => c != null && c.enabled)
                .Skip(_nth - 1)
                .FirstOrDefault();
            if (found == null)
            {
                Log.Print(_parts[0] + " refused: no active " + name + " with a " + typeof(T).Name);
            }
            return found;
        }

        #region press

        private static void Press(string _target, string _arg)
        {
            int dot = _target.LastIndexOf('.');
            if (dot <= 0 || dot == _target.Length - 1)
            {
                Log.Print("press: expected Type.Method");
                return;
            }
            string typeName = _target.Substring(0, dot);
            string methodName = _target.Substring(dot + 1);
            Component target = Runtime.SceneOrder()
                .Where(g => g.m_ActiveInHierarchy)
                .SelectMany(g => g.m_Components)
                .FirstOrDefault(c => !c.m_Destroyed && Named(c.GetType(), typeName) && (!(c is Behaviour b) || b.enabled));
            if (target == null)
            {
                Log.Print("press refused: no active " + typeName);
                return;
            }
            int count = _arg == null ? 0 : 1;
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == count && !m.IsGenericMethodDefinition);
            if (method == null)
            {
                Log.Print("press refused: " + typeName + " has no public " + methodName + " with " + count + " parameter(s)");
                return;
            }
            object[] args = null;
            if (count == 1)
            {
                try
                {
                    args = new[] { Convert(_arg, method.GetParameters()[0].ParameterType) };
                }
                catch (Exception)
                {
                    Log.Print("press refused: cannot convert '" + _arg + "' to " + method.GetParameters()[0].ParameterType.Name);
                    return;
                }
            }
            // A button press selects the pressed object in the EventSystem, as a click does in Unity.
            if (UnityEngine.EventSystems.EventSystem.current != null) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(target.gameObject);
            Messages.Call(target, method, args);
        }

        private static bool Named(Type _type, string _name)
        {
            for (Type t = _type; t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t.Name == _name || t.FullName == _name)
                {
                    return true;
                }
            }
            return false;
        }

        private static object Convert(string _text, Type _type)
        {
            if (_type == typeof(string))
            {
                return _text;
            }
            if (_type.IsEnum)
            {
                return Enum.Parse(_type, _text, true);
            }
            if (_type == typeof(bool))
            {
                return _text == "1" || bool.Parse(_text);
            }
            return System.Convert.ChangeType(_text, _type, inv);
        }

        #endregion

        #region screen

        private static void PrintScreen()
        {
            foreach (GameObject go in Runtime.SceneOrder())
            {
                if (!go.m_ActiveInHierarchy)
                {
                    continue;
                }
                Transform parent = go.transform.m_Parent;
                if (parent != null && parent.m_GameObject.GetComponent<Canvas>() != null)
                {
                    Log.Print("panel: " + go.name);
                }
                foreach (Component c in go.m_Components)
                {
                    if (c is ITextSource source && !c.m_Destroyed && (!(c is Behaviour b) || b.enabled))
                    {
                        string text = source.Text;
                        if (!string.IsNullOrEmpty(text))
                        {
                            Log.Print("text: " + text.Replace("\r", "").Replace("\n", "\\n"));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
