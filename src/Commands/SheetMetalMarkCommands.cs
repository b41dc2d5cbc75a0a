/*
 * Two commands that stamp sheet-metal markings at picked points, one point after another, until
 * Enter or cancel. CmdCornerDetail asks for one of five corner types and a size, then at each
 * point draws that type's outline on the outline layer and puts the type name beside it on the
 * annotation layer. CmdFoldSymbol asks for mountain or valley and draws a fixed-size triangle on
 * the bend-line layer at each point. All shapes are built at Z=0 from the picked X and Y.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Geometry;
using System.Drawing;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

public class CmdCornerDetail : Command
{
    public override string EnglishName => "CornerDetail";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        string[] types = { "Miter Cut", "Notch Cut", "Cope Cut", "Overlap", "Weld Seam" };
        RhinoApp.WriteLine("=== CORNER DETAIL TYPE ===");
        for (int i = 0; i < types.Length; i++) RhinoApp.WriteLine($"  [{i+1}] {types[i]}");

        var gi = new GetInteger();
        gi.SetCommandPrompt($"Chọn loại góc (1-{types.Length})");
        gi.SetLowerLimit(1, false); gi.SetUpperLimit(types.Length, false); gi.SetDefaultInteger(1);
        gi.Get();
        if (gi.CommandResult() != Result.Success) return gi.CommandResult();
        // The inclusive limits keep gi.Number() in the range 1–5, and the same number selects the
        // shape in the switch below.
        var typeName = types[gi.Number() - 1];

        var gs = new GetNumber(); gs.SetCommandPrompt("Kích thước detail (mm)"); gs.SetDefaultNumber(20); gs.Get();
        // If this prompt does not succeed, the size falls back to 20 mm instead of ending the
        // command.
        double sz = gs.CommandResult() == Result.Success ? gs.Number() : 20;

        while (true)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Vị trí góc [" + typeName + "] (Enter kết thúc)");
            gp.AcceptNothing(true);
            gp.Get();
            if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;

            var pt = gp.Point();
            var attr    = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            var attrAnn = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            switch (gi.Number())
            {
                // A single diagonal from sz up the Y axis to sz along the X axis, which cuts the
                // corner at 45°.
                case 1: // Miter
                    doc.Objects.AddLine(new Line(new Point3d(pt.X, pt.Y + sz, 0), new Point3d(pt.X + sz, pt.Y, 0)), attr);
                    break;
                // A stepped cut whose inner corner lies at sz/3 on both axes; with sz=20 the step
                // is at about 6.67 mm.
                case 2: // Notch
                    var pl = new Polyline(new[] { new Point3d(pt.X, pt.Y+sz, 0), new Point3d(pt.X, pt.Y+sz/3, 0),
                        new Point3d(pt.X+sz/3, pt.Y+sz/3, 0), new Point3d(pt.X+sz/3, pt.Y, 0), new Point3d(pt.X+sz, pt.Y, 0) });
                    doc.Objects.AddPolyline(pl, attr);
                    break;
                // Cope Cut, Overlap and Weld Seam all get the same circle, of diameter sz, centred
                // on the point.
                default:
                    doc.Objects.AddCircle(new Circle(pt, sz/2), attr);
                    break;
            }
            // The label sits 3 mm past the shape's right extent, at half the detail size above the
            // point.
            var lbl = DimHelper.MakeText(typeName, new Point3d(pt.X+sz+3, pt.Y+sz/2, 0), 3);
            doc.Objects.AddText(lbl, attrAnn);
        }
        doc.Views.Redraw();
        return Result.Success;
    }
}

public class CmdFoldSymbol : Command
{
    public override string EnglishName => "FoldSymbol";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetOption();
        go.SetCommandPrompt("Loại fold:");
        go.AddOption("Mountain");
        int iV = go.AddOption("Valley");
        go.Get();
        // Only an explicit Valley choice gives a valley; Enter or cancel keeps Mountain.
        bool isMtn = go.Option()?.Index != iV;

        var attr = new ObjectAttributes { LayerIndex = LayerHelper.BendLine(doc) };
        double sz = 6;

        while (true)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Vị trí ký hiệu " + (isMtn ? "Mountain▲" : "Valley▽") + " (Enter kết thúc)");
            gp.AcceptNothing(true);
            gp.Get();
            if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;

            var pt = gp.Point();
            Polyline pl;
            if (isMtn)
            {
                // A closed upward triangle, with its first point repeated: a 12 mm base on the
                // picked Y and the apex 9 mm above.
                pl = new Polyline(new[] { new Point3d(pt.X-sz, pt.Y, 0), new Point3d(pt.X, pt.Y+sz*1.5, 0),
                    new Point3d(pt.X+sz, pt.Y, 0), new Point3d(pt.X-sz, pt.Y, 0) });
            }
            else
            {
                // A closed inverted triangle: a 12 mm top edge 6 mm above the point and the apex 3
                // mm below it.
                pl = new Polyline(new[] { new Point3d(pt.X-sz, pt.Y+sz, 0), new Point3d(pt.X+sz, pt.Y+sz, 0),
                    new Point3d(pt.X, pt.Y-sz*0.5, 0), new Point3d(pt.X-sz, pt.Y+sz, 0) });
            }
            doc.Objects.AddPolyline(pl, attr);
        }
        doc.Views.Redraw();
        return Result.Success;
    }
}
