/*
 * Smoke-test command that prints a fixed message and succeeds, running inside BaseCommand's undo
 * record and redraw.
 */
using Rhino;
using Rhino.Commands;

namespace RhinoTool.Commands;

public class RT_TestCommand : BaseCommand
{
    public override string EnglishName => "RT_TestCommand";

    protected override Result ExecuteCommand(RhinoDoc doc, RunMode mode)
    {
        RhinoApp.WriteLine("Plugin RhinoTool đang hoạt động tốt!");
        return Result.Success;
    }
}
