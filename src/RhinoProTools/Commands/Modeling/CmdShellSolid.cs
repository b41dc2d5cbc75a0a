/*
 * Offsets one picked polysurface by a typed distance into solid offset Breps and adds them to the
 * outline layer. The distance goes straight to Brep.CreateOffsetBrep with the model tolerance, and
 * the prompt reads a negative value as shelling inward.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoProTools.Commands.Modeling;

public class CmdShellSolid : Command
{
    public override string EnglishName => "ShellSolid";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gc = new GetObject();
        gc.SetCommandPrompt("Chọn solid (brep) cần shell");
        gc.GeometryFilter = ObjectType.PolysrfFilter;
        gc.Get();
        if (gc.CommandResult() != Result.Success) return gc.CommandResult();

        var brep = gc.Object(0).Brep();
        if (brep == null) return Result.Failure;

        var gn = new GetNumber();
        gn.SetCommandPrompt("Chiều dày shell (mm, âm=shell vào trong)");
        gn.SetDefaultNumber(-1.5);
        gn.Get();
        // A cancelled entry ends the command here; it does not fall back to the -1.5 default.
        if (gn.CommandResult() != Result.Success) return gn.CommandResult();

        double t = gn.Number();

        // Chọn faces cần "mở" (open faces)
        RhinoApp.WriteLine("Chọn face cần để hở (Enter=không hở mặt nào):");
        var gf = new GetObject();
        gf.SetCommandPrompt("Chọn face mở (Enter bỏ qua)");
        gf.GeometryFilter = ObjectType.PolysrfFilter;
        gf.AcceptNothing(true);
        gf.Get();

        // The two true flags ask for a solid result and for extended faces, and the blend and wall
        // outputs are thrown away.
        var offsetBreps = Brep.CreateOffsetBrep(brep, t, true, true,
            doc.ModelAbsoluteTolerance, out _, out _);

        var attr = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
        int count = 0;
        // A null result leaves the count at 0 and the command still returns Success.
        if (offsetBreps != null)
            foreach (var ob in offsetBreps)
            {
                doc.Objects.AddBrep(ob, attr);
                count++;
            }
        doc.Views.Redraw();
        RhinoApp.WriteLine($"ShellSolid: t={t:F2}mm  {count} breps created.");
        return Result.Success;
    }
}
