/*
 * Turns picked closed curves into solid panels of a chosen thickness and direction and adds them
 * to the outline layer. The thickness is picked by its number from a printed table of standard
 * values, or typed when 0 is chosen. The direction is +Z, -Z, or the line between two picked
 * points. Open curves and curves that cannot be extruded are skipped and not counted.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoProTools.Commands.Modeling;

public class CmdExtrudePanel : Command
{
    public override string EnglishName => "ExtrudePanel";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gc = new GetObject();
        gc.SetCommandPrompt("Chọn closed curves để extrude thành solid panel");
        gc.GeometryFilter = ObjectType.Curve;
        gc.EnablePreSelect(true, true);
        gc.GetMultiple(1, 0);
        if (gc.CommandResult() != Result.Success) return gc.CommandResult();

        // The numbers printed for the user are index + 1, which is what the integer prompt below
        // reads back.
        var thicknesses = new double[] { 0.8, 1.0, 1.2, 1.5, 2.0, 2.3, 3.0, 4.5, 6.0 };
        RhinoApp.WriteLine("=== THICKNESS CHUẨN (mm) ===");
        for (int i = 0; i < thicknesses.Length; i++)
            RhinoApp.WriteLine($"  [{i+1}] t = {thicknesses[i]:F1}");
        RhinoApp.WriteLine("  [0] Nhập tùy ý");

        var gi = new GetInteger();
        gi.SetCommandPrompt("Chọn chiều dày (0=tùy ý)");
        gi.SetLowerLimit(0, false);
        // Accepted input is 0 to 9 inclusive: the nine table entries plus 0 for free entry.
        gi.SetUpperLimit(thicknesses.Length, false);
        // The default of 3 selects thicknesses[2], which is 1.2.
        gi.SetDefaultInteger(3);
        gi.Get();
        if (gi.CommandResult() != Result.Success) return gi.CommandResult();

        double t;
        if (gi.Number() == 0)
        {
            var gn = new GetNumber();
            gn.SetCommandPrompt("Chiều dày (mm)");
            gn.SetDefaultNumber(1.5);
            gn.Get();
            // A failed or cancelled free entry uses 1.5 instead of ending the command.
            t = gn.CommandResult() == Result.Success ? gn.Number() : 1.5;
        }
        else t = thicknesses[gi.Number() - 1];

        var go = new GetOption();
        go.SetCommandPrompt("Hướng extrude:");
        go.AddOption("Along_Z");
        var optNegZ = go.AddOption("NegZ");
        var optCustom = go.AddOption("Custom");
        go.Get();
        var dir = Vector3d.ZAxis;
        if (go.Option()?.Index == optNegZ)
            dir = -Vector3d.ZAxis;
        else if (go.Option()?.Index == optCustom)
        {
            var gp1 = new GetPoint();
            gp1.SetCommandPrompt("Điểm gốc hướng");
            gp1.Get();
            var gp2 = new GetPoint();
            gp2.SetCommandPrompt("Điểm đầu hướng");
            gp2.DrawLineFromPoint(gp1.Point(), true);
            gp2.Get();
            // If either point is not picked the direction stays +Z, and the vector is unitized so
            // only its direction counts.
            if (gp1.CommandResult() == Result.Success && gp2.CommandResult() == Result.Success)
            { dir = gp2.Point() - gp1.Point(); dir.Unitize(); }
        }

        var attr = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
        int count = 0;
        foreach (var objref in gc.Objects())
        {
            var crv = objref.Curve();
            if (crv == null || !crv.IsClosed) continue;
            // The extrusion is built along the curve's own plane normal; the rotation below then
            // turns that result from +Z to the chosen direction about the outline's centre; NegZ
            // moves it down by t instead, as a half turn would mirror the outline.
            var ext = Extrusion.Create(crv, t, true);
            if (ext == null) continue;
            var brep = ext.ToBrep();
            // The comparison is exact, so a custom direction skips the transform only when it
            // unitizes to exactly +Z.
            if (dir != Vector3d.ZAxis)
            {
                var xform = dir == -Vector3d.ZAxis ? Transform.Translation(dir * t) : Transform.Rotation(Vector3d.ZAxis, dir, crv.GetBoundingBox(true).Center);
                brep.Transform(xform);
            }
            doc.Objects.AddBrep(brep, attr);
            count++;
        }
        doc.Views.Redraw();
        RhinoApp.WriteLine($"ExtrudePanel: {count} solids  t={t:F1}mm");
        return Result.Success;
    }
}
