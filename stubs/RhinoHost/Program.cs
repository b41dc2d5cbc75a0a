// Plain stand-in for the Rhino host: loads the plug-in as Rhino does and gives it a command line on standard input.
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace RhinoHost
{
    /// <summary>The host's own List command: prints every object of the document.</summary>
    public class ListCommand : Command
    {
        public override string EnglishName => "List";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            foreach (var obj in doc.Objects) RhinoApp.WriteLine(obj.Describe());
            RhinoApp.WriteLine($"{doc.Objects.Count} objects");
            return Result.Success;
        }
    }

    public static class Program
    {
        /// <summary>Creates the plug-in and calls its load; only a load that succeeds makes its commands available.</summary>
        public static PlugIn LoadPlugIn(Assembly assembly)
        {
            var type = LoadableTypes(assembly).First(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract);
            var plugIn = (PlugIn)Activator.CreateInstance(type);
            var code = plugIn.Load(out string errorMessage);
            if (code != LoadReturnCode.Success)
            {
                RhinoApp.WriteLine($"Không tải được plug-in {plugIn.Name}: {errorMessage}");
                return null;
            }
            CreateCommands(assembly);
            return plugIn;
        }

        /// <summary>Creates each public command class of the assembly, which registers it by its English name.</summary>
        public static void CreateCommands(Assembly assembly)
        {
            foreach (var t in LoadableTypes(assembly).Where(t => t.IsVisible && typeof(Command).IsAssignableFrom(t) && !t.IsAbstract))
                Activator.CreateInstance(t);
        }

        /// <summary>
        /// The plug-in's types that load here: its WPF views cannot, since the WPF assemblies are not
        /// on this machine's runtime.
        /// </summary>
        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
        }

        public static int Main(string[] args)
        {
            new ListCommand();
            RhinoApp.CommandLineReader = Console.ReadLine;
            var plugIn = LoadPlugIn(Assembly.Load("RhinoTool"));
            RhinoApp.WriteLine("Command:");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                RhinoApp.RunScript(line, true);
                RhinoApp.WriteLine("Command:");
            }
            plugIn?.Shutdown();
            return 0;
        }
    }
}
