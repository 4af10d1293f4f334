// The player's commands: taps on the scene's buttons, a finger on the board, keys, waiting, and
// what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public class Commands
    {
        readonly TextWriter m_Out;

        public Commands(TextWriter output)
        {
            m_Out = output;
        }

        // Runs one command line; false on quit.
        public bool Execute(string line)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#"))
                return true;
            try
            {
                switch (w[0])
                {
                    case "tap": Tap(w[1], w.Length > 2 ? w[2] : null); break;
                    case "drag": Drag(int.Parse(w[1]), int.Parse(w[2]), w[3]); break;
                    case "click": Click(int.Parse(w[1]), int.Parse(w[2]), w.Length > 3 ? w[3] : "left"); break;
                    case "clickat" when w.Length == 2: ClickAt(ScreenOf(w[1]), "left"); break;
                    case "clickat": ClickAt(new Vector3(Number(w[1]), Number(w[2])), w.Length > 3 ? w[3] : "left"); break;
                    case "swipe": Swipe(new Vector3(Number(w[1]), Number(w[2])), new Vector3(Number(w[3]), Number(w[4]))); break;
                    case "type": Type(FieldOf<InputField>(w[1]), string.Join(' ', w, 2, w.Length - 2)); break;
                    case "pick": FieldOf<Dropdown>(w[1]).value = int.Parse(w[2]); Engine.Step(); break;
                    case "key": Engine.PressKey(Enum.Parse<KeyCode>(w[1])); Engine.Step(); break;
                    case "wait": Engine.Run(Number(w[1])); break;
                    case "board": m_Out.Write(BoardText()); break;
                    case "show": m_Out.Write(ShowText()); break;
                    case "quit": return false;
                    default: m_Out.WriteLine("unknown command: " + w[0]); break;
                }
            }
            catch (Exception e) when (e is not OutOfMemoryException)
            {
                m_Out.WriteLine("cannot " + line.Trim() + ": " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException.Message : e.Message));
            }
            return true;
        }

        // Typing into a field, then leaving it.
        static void Type(InputField field, string text)
        {
            field.text = text;
            field.onEndEdit.Invoke(text);
            Engine.Step();
        }

        // A tap on a button on the screen that is wired to Class.Method as the scene wires it, with the
        // argument the scene gives it (none: a button that gives none); Class.Method@Object picks the one
        // whose handler is on that object or in the row that shows that text.
        public void Tap(string handler, string arg)
        {
            string[] at = handler.Split('@');
            int dot = at[0].LastIndexOf('.');
            Type type = typeof(GameManager).Assembly.GetType(at[0].Substring(0, dot), true);
            string name = at[0].Substring(dot + 1);
            foreach (GameObject go in Engine.AllActiveObjects())
            {
                Button button = go.GetComponent<Button>();
                if (button != null && button.onClick.Calls.Any(c => c.Call.Method.Name == name && c.Call.Target is Component target
                    && type.IsInstanceOfType(target) && Convert.ToString(c.Argument, CultureInfo.InvariantCulture) == (arg ?? "")
                    && (at.Length == 1 || Shows(target.transform, at[1]))))
                {
                    button.Press();
                    Engine.Step();
                    return;
                }
            }
            throw new InvalidOperationException("no button for " + handler + (arg == null ? "" : " " + arg) + " on the screen");
        }

        // Whether the object is named `name` or a text in it shows `name`.
        static bool Shows(Transform t, string name)
        {
            return t.name == name || t.gameObject.GetComponentsInChildren<Text>().Any(x => x.text == name);
        }

        static Component ActiveOf(Type type)
        {
            foreach (GameObject go in Engine.AllActiveObjects())
            {
                Component c = go.GetComponent(type);
                if (c != null && (!(c is Behaviour b) || b.enabled))
                    return c;
            }
            throw new InvalidOperationException("no active " + type.Name + " on the screen");
        }

        // The control on the screen held in Class.field[.field...] (a field may be indexed: m_List[1]) of
        // the active object of that class, e.g. UIEditor.m_MovesInput or UIEditor.m_OrderList[1].m_DropDown.
        static T FieldOf<T>(string path) where T : Component
        {
            string[] parts = path.Split('.');
            object o = ActiveOf(typeof(GameManager).Assembly.GetType(parts[0], true));
            for (int i = 1; i < parts.Length; i++)
            {
                string[] f = parts[i].Split('[', ']');
                o = o.GetType().GetField(f[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
                if (f.Length > 1)
                    o = ((System.Collections.IList)o)[int.Parse(f[1])];
            }
            T control = (T)o;
            if (control == null || !control.gameObject.activeInHierarchy)
                throw new InvalidOperationException(path + " is not on the screen");
            return control;
        }

        static Board ActiveBoard()
        {
            Board board = Object.FindObjectOfType<Board>();
            if (board == null)
                throw new InvalidOperationException("no board on the screen");
            return board;
        }

        static Vector3 ScreenOf(Board board, int row, int col)
        {
            Cell cell = board.GetCellByRowAndColumn(row, col);
            if (cell == null)
                throw new ArgumentOutOfRangeException("cell " + row + " " + col);
            return Camera.main.WorldToScreenPoint(cell.transform.position);
        }

        // Where an object on the screen stands (a level on the map takes its own touches).
        static Vector3 ScreenOf(string name)
        {
            GameObject go = Engine.AllActiveObjects().Find(o => o.name == name);
            Vector3 p = go != null ? Camera.main.WorldToScreenPoint(go.transform.position) : new Vector3(-1, -1, 0);
            if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height)
                throw new InvalidOperationException(name + " is not on the screen");
            return p;
        }

        // A finger pressed on a cell, moved onto its neighbour and lifted.
        public void Drag(int row, int col, string dir)
        {
            Board board = ActiveBoard();
            int r = row, c = col;
            switch (dir)
            {
                case "up": r--; break;
                case "down": r++; break;
                case "left": c--; break;
                case "right": c++; break;
                default: throw new ArgumentException("direction up, down, left or right");
            }
            Vector3 from = ScreenOf(board, row, col);
            Vector3 to = board.GetCellByRowAndColumn(r, c) != null ? ScreenOf(board, r, c) : from + (from - ScreenOf(board, row - (r - row), col - (c - col)));
            Engine.SetMouse(from, true);
            Engine.Step();
            Engine.SetMouse((from + to) / 2, true);
            Engine.Step();
            Engine.SetMouse(to, true);
            Engine.Step();
            Engine.SetMouse(to, false);
            Engine.Step();
        }

        public void Click(int row, int col, string button)
        {
            ClickAt(ScreenOf(ActiveBoard(), row, col), button);
        }

        // A click at a point of the screen (pixels from the bottom left).
        public void ClickAt(Vector3 p, string button)
        {
            int b = button == "right" ? 1 : button == "middle" ? 2 : 0;
            Engine.SetMouse(p, b, true);
            Engine.Step();
            Engine.SetMouse(p, b, false);
            Engine.Step();
        }

        // A finger pressed at a point of the screen, moved by `by` pixels over a few frames and lifted there.
        public void Swipe(Vector3 from, Vector3 by)
        {
            const int STEPS = 5;
            Engine.SetMouse(from, true);
            Engine.Step();
            for (int i = 1; i <= STEPS; i++)
            {
                Engine.SetMouse(from + by * i / STEPS, true);
                Engine.Step();
            }
            Engine.SetMouse(from + by, false);
            Engine.Step();
        }

        static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // One line a row: each cell as its tile (type and colour), "--" for an empty cell, "##" off the board.
        public static string BoardText()
        {
            Board board = ActiveBoard();
            StringBuilder sb = new StringBuilder();
            for (int row = 0; board.GetCellByRowAndColumn(row, 0) != null; row++)
            {
                for (int col = 0; board.GetCellByRowAndColumn(row, col) != null; col++)
                {
                    Cell cell = board.GetCellByRowAndColumn(row, col);
                    string s;
                    if (cell.cellType == CellType.CELL_INVALID)
                        s = "##";
                    else if (cell.m_Tile == null)
                        s = "--";
                    else
                        s = TileCode(cell.m_Tile);
                    if (cell.cellType != CellType.CELL_NORMAL && cell.cellType != CellType.CELL_INVALID)
                        s += "(" + cell.cellType.ToString().Replace("CELL_", "") + ")";
                    if (cell.m_UpperTile != null && cell.m_UpperTile.gameObject.activeSelf)
                        s += "[lock]";
                    sb.Append(s.PadRight(6)).Append(' ');
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        static string TileCode(Tile t)
        {
            switch (t.m_Type)
            {
                case TileType.COLOR: return "C" + t.m_Color;
                case TileType.HORIZONAL: return "H" + t.m_Color;
                case TileType.VERTICAL: return "V" + t.m_Color;
                case TileType.WRAPPED: return "W" + t.m_Color;
                case TileType.BUTTERFLY: return "F" + t.m_Color;
                case TileType.BOMB: return "RB";
                default: return t.m_Type.ToString();
            }
        }

        // The texts the screen shows: each active Text with where it stands.
        public static string ShowText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in Engine.AllActiveObjects())
            {
                Text t = go.GetComponent<Text>();
                if (t != null && t.enabled && !string.IsNullOrEmpty(t.text))
                    sb.AppendLine(PathOf(go.transform) + ": " + t.text);
            }
            return sb.ToString();
        }

        static string PathOf(Transform t)
        {
            string path = t.name;
            for (Transform p = t.parent; p != null; p = p.parent)
                path = p.name + "/" + path;
            return path;
        }
    }
}
