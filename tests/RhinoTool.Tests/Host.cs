using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RhinoTool.Tests;

/// <summary>
/// Runs the plug-in as the host example does, behind the licence gate: a new document, every command
/// of the plug-in registered, and a command line whose answers the test types.
/// </summary>
public abstract class HostTest : IDisposable
{
    readonly TextWriter _stdout = Console.Out;
    readonly StringWriter _out = new StringWriter();
    readonly Queue<string> _input = new Queue<string>();

    protected HostTest()
    {
        Console.SetOut(_out);
        Doc = RhinoDoc.New();
        Command.ClearRegistry();
        RhinoHost.Program.CreateCommands(typeof(RhinoTool.RHTool).Assembly);
        RhinoApp.CommandLineReader = () => _input.Count > 0 ? _input.Dequeue() : null;
    }

    protected RhinoDoc Doc { get; }

    protected static Point3d P(double x, double y) => new Point3d(x, y, 0);
    /// <summary>A closed w × h rectangle from the origin.</summary>
    protected static PolylineCurve Rect(double w, double h) => new PolylineCurve(new[] { P(0, 0), P(w, 0), P(w, h), P(0, h), P(0, 0) });
    /// <summary>Object number n of the document, and its curve.</summary>
    protected RhinoObject O(uint n) => Doc.Objects.FindByNumber(n);
    protected Curve C(uint n) => (Curve)O(n).Geometry;
    protected RhinoObject[] On(string layer) => Doc.Objects.FindByLayer(layer) ?? new RhinoObject[0];
    protected string[] Texts(string layer) => On(layer).Select(o => (o.Geometry as AnnotationBase)?.PlainText).Where(t => t != null).ToArray();

    /// <summary>What the command line has printed so far.</summary>
    protected string Output => _out.ToString();

    /// <summary>Types a command, then one line per answer; returns the command's result.</summary>
    protected Result Run(string command, params string[] answers)
    {
        foreach (var a in answers) _input.Enqueue(a);
        bool known = RhinoApp.RunScript(command, true);
        _input.Clear();
        return known ? RhinoApp.LastCommandResult : Result.UnknownCommand;
    }

    public virtual void Dispose() => Console.SetOut(_stdout);
}
