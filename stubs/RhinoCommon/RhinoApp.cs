// Plain stand-in for the Rhino host API: the application, its command line and the macros it runs.
using System.IO;
using System.Text;
using Rhino.Commands;

namespace Rhino
{
    public static class RhinoApp
    {
        static readonly Stack<Queue<string>> s_macros = new Stack<Queue<string>>();
        static readonly Stack<Command> s_running = new Stack<Command>();
        static readonly Dictionary<string, Func<string, Result>> s_builtIns = new Dictionary<string, Func<string, Result>>(StringComparer.OrdinalIgnoreCase)
        {
            ["Export"] = RunExport,
            ["Print"] = RunPrint,
            ["Insert"] = EchoMacro,
            ["RunPythonScript"] = EchoMacro,
            ["Zebra"] = EchoMacro,
            ["SelAll"] = _ => SelectAll(true),
            ["SelNone"] = _ => SelectAll(false),
            ["ZoomExtents"] = _ => { RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ZoomExtents(); return Result.Success; },
            ["Layer"] = RunLayer,
            ["Properties"] = RunProperties,
        };

        /// <summary>Where a prompt's answer comes from once the running macro has no words left:
        /// the host reads standard input, a test hands its own lines. Null answers mean the input has ended.</summary>
        public static Func<string> CommandLineReader { get; set; }

        /// <summary>The result of the command that ran last.</summary>
        public static Result LastCommandResult { get; private set; }

        public static void WriteLine(string message) => Console.Out.WriteLine(message);

        /// <summary>Runs a macro: each word that names a command runs it, and the words after it answer its prompts.</summary>
        public static bool RunScript(string script, bool echo)
        {
            // As in Rhino, a command runs a script only when its class has the ScriptRunner style.
            if (s_running.Count > 0 && !(Attribute.GetCustomAttribute(s_running.Peek().GetType(), typeof(CommandStyleAttribute)) is CommandStyleAttribute style && style.Styles.HasFlag(Style.ScriptRunner)))
            {
                WriteLine($"Script refused: {s_running.Peek().EnglishName} is not a ScriptRunner command.");
                return false;
            }
            var words = new Queue<string>(SplitWords(script));
            s_macros.Push(words);
            bool ok = true;
            try
            {
                while (words.Count > 0)
                {
                    string word = words.Dequeue();
                    string name = word.TrimStart('_', '-', '!');
                    if (name.Length == 0) continue;
                    Result r = RunCommand(name, script);
                    if (r == Result.UnknownCommand)
                    {
                        WriteLine($"Unknown command: {name}");
                        ok = false;
                    }
                }
            }
            finally
            {
                s_macros.Pop();
            }
            return ok;
        }


        /// <summary>Runs one command by its English name in the active document.</summary>
        public static Result RunCommand(string name, string macro = null)
        {
            if (s_builtIns.TryGetValue(name, out var builtIn)) return LastCommandResult = builtIn(macro ?? name);
            var cmd = Command.Find(name);
            if (cmd == null) return Result.UnknownCommand;
            var doc = RhinoDoc.ActiveDoc;
            s_running.Push(cmd);
            try { LastCommandResult = cmd.Run(doc, RunMode.Interactive); }
            finally { s_running.Pop(); }
            // As in Rhino, objects picked at the command's prompts are unselected when it ends.
            foreach (var o in doc.Objects.Where(o => o.PostPicked)) o.Select(false);
            return LastCommandResult;
        }

        /// <summary>The next answer to a prompt: the running macro's next word, else a line of input;
        /// null when the input has ended.</summary>
        public static string ReadAnswer(string prompt)
        {
            if (s_macros.Count > 0 && s_macros.Peek().Count > 0) return s_macros.Peek().Dequeue();
            if (!string.IsNullOrEmpty(prompt)) WriteLine(prompt);
            return CommandLineReader?.Invoke();
        }

        static IEnumerable<string> SplitWords(string script)
        {
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in script ?? string.Empty)
            {
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) yield return sb.ToString();
                    sb.Clear(); any = false;
                    continue;
                }
                sb.Append(c); any = true;
            }
            if (any) yield return sb.ToString();
        }

        static string TakeRest()
        {
            var rest = new List<string>();
            if (s_macros.Count > 0) while (s_macros.Peek().Count > 0) rest.Add(s_macros.Peek().Dequeue());
            return string.Join(" ", rest);
        }

        static Result EchoMacro(string macro)
        {
            TakeRest();
            WriteLine(macro.Trim());
            return Result.Success;
        }

        // Rhino's Export, done plainly: the selected objects, one line each as List prints them.
        static Result RunExport(string macro)
        {
            string path = ReadAnswer("Tên file xuất");
            TakeRest();
            WriteLine(macro.Trim());
            if (string.IsNullOrEmpty(path)) return Result.Cancel;
            var doc = RhinoDoc.ActiveDoc;
            var lines = doc.Objects.GetSelectedObjects(false, false).Select(o => o.Describe());
            File.WriteAllLines(path, lines);
            return Result.Success;
        }

        // Rhino's -Print, done plainly: its Name=value settings up to Enter; the objects of the
        // document, one line each as List prints them, go to the file that Filename= names.
        static Result RunPrint(string macro)
        {
            string path = null;
            for (string a; !IsEnter(a = ReadAnswer("Print setting"));)
                if (a.TrimStart('_').StartsWith("Filename=", StringComparison.OrdinalIgnoreCase)) path = a.Substring(a.IndexOf('=') + 1);
            WriteLine(macro.Trim());
            if (string.IsNullOrEmpty(path)) return Result.Success;
            try { File.WriteAllLines(path, RhinoDoc.ActiveDoc.Objects.Select(o => o.Describe())); }
            catch (IOException e) { WriteLine(e.Message); return Result.Failure; }
            return Result.Success;
        }

        static Result SelectAll(bool on)
        {
            foreach (var o in RhinoDoc.ActiveDoc.Objects) o.Select(on);
            return Result.Success;
        }

        static bool IsEnter(string answer) => string.IsNullOrEmpty(answer) || answer.Equals("_Enter", StringComparison.OrdinalIgnoreCase);

        // Rhino's -Layer, done plainly: On turns on the named layer, or every layer for *; Enter ends.
        static Result RunLayer(string macro)
        {
            for (string a; !IsEnter(a = ReadAnswer("Layer option ( On )"));)
            {
                if (!a.TrimStart('_').Equals("On", StringComparison.OrdinalIgnoreCase)) continue;
                string name = ReadAnswer("Tên layer cần bật");
                foreach (var l in RhinoDoc.ActiveDoc.Layers.Where(l => name == "*" || string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase)))
                    l.IsVisible = true;
            }
            return Result.Success;
        }

        // Rhino's -Properties, done plainly: Layer NAME moves the selected objects to that layer;
        // an Enter leaves the object properties, a second one the command.
        static Result RunProperties(string macro)
        {
            var doc = RhinoDoc.ActiveDoc;
            for (int enters = 0; enters < 2;)
            {
                string a = ReadAnswer("Property to change ( Layer )");
                if (a == null) break;
                if (IsEnter(a)) { enters++; continue; }
                if (!a.TrimStart('_').Equals("Layer", StringComparison.OrdinalIgnoreCase)) continue;
                int index = doc.Layers.FindByFullPath(ReadAnswer("Tên layer"), -1);
                if (index < 0) continue;
                foreach (var o in doc.Objects.GetSelectedObjects(false, false)) o.Attributes.LayerIndex = index;
            }
            return Result.Success;
        }
    }

    /// <summary>A plug-in's saved settings, kept in memory for the session.</summary>
    public class PersistentSettings
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public double GetDouble(string key, double defaultValue) => _values.TryGetValue(key, out var v) ? (double)v : defaultValue;
        public void SetDouble(string key, double value) => _values[key] = value;
    }
}
