// Plain stand-in for the Rhino host API: commands, their results and the registry the command line uses.
namespace Rhino.Commands
{
    public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3, UnknownCommand = 4, CancelModelessDialog = 5, ExitRhino = 0x0FFFFFFF }

    public enum RunMode { Interactive = 0, Scripted = 1 }

    [Flags]
    public enum Style { None = 0, Hidden = 1, ScriptRunner = 2, Transparent = 4, DoNotRepeat = 8, NotUndoable = 16 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styles) { Styles = styles; }
        public Style Styles { get; }
    }

    /// <summary>A command: the host creates it, finds it by EnglishName and runs it.</summary>
    public abstract class Command
    {
        static readonly Dictionary<string, Command> s_registry = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        protected Command()
        {
            s_registry[EnglishName] = this;
        }

        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        /// <summary>The host runs a command through this.</summary>
        public Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);

        public static Command Find(string englishName) =>
            englishName != null && s_registry.TryGetValue(englishName, out var c) ? c : null;


        /// <summary>Forgets every registered command (a fresh host session).</summary>
        public static void ClearRegistry() => s_registry.Clear();

    }
}
