/*
 * Asks for one surface or polysurface, then starts Rhino's built-in Zebra command and returns once
 * that scripted command finishes.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoProTools.Commands.Modeling;

/// <summary>
/// ScriptRunner style lets RunScript start another command from inside this one.
/// </summary>
[CommandStyle(Style.ScriptRunner)]
public class CmdZebraQ : Command
{
    public override string EnglishName => "ZebraQ";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gc = new GetObject();
        gc.SetCommandPrompt("Chọn surface cần Zebra analysis");
        gc.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter;
        gc.Get();
        if (gc.CommandResult() != Result.Success) return gc.CommandResult();

        // Trigger native Zebra
        RhinoApp.RunScript("_Zebra", false);
        RhinoApp.WriteLine($"ZebraQ: Zebra analysis chạy xong. Dùng Esc để tắt.");
        return Result.Success;
    }
}
