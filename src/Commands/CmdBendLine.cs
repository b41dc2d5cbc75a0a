/*
 * Draws a bend line between two picked points and labels it with a mountain or valley triangle and
 * the bend angle. It also adds a short tick at the midpoint that points to one side of the line to
 * show the direction. The line and the tick go on the bend-line layer and the label on the
 * annotation layer.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Geometry;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

public class CmdBendLine : Command
{
    public override string EnglishName => "BendLine";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gp1 = new GetPoint();
        gp1.SetCommandPrompt("Điểm đầu bend line");
        gp1.Get();
        if (gp1.CommandResult() != Result.Success) return gp1.CommandResult();

        var gp2 = new GetPoint();
        gp2.SetCommandPrompt("Điểm cuối bend line");
        gp2.DrawLineFromPoint(gp1.Point(), true);
        gp2.Get();
        if (gp2.CommandResult() != Result.Success) return gp2.CommandResult();

        var gn = new GetNumber();
        gn.SetCommandPrompt("Góc bẻ (độ, 90=vuông góc)");
        gn.SetDefaultNumber(90);
        gn.Get();
        // Unlike the point prompts, a failed angle prompt does not end the command; the angle
        // falls back to 90°.
        double angle = gn.CommandResult() == Result.Success ? gn.Number() : 90;

        var goDir = new GetOption();
        goDir.SetCommandPrompt("Hướng bẻ:");
        goDir.AddOption("MountainUp");
        int iU = goDir.AddOption("ValleyDown");
        goDir.Get();
        // Only an explicit ValleyDown gives false; Enter or cancel keeps the mountain direction.
        bool isUp = goDir.Option()?.Index != iU;

        var attr = new ObjectAttributes { LayerIndex = LayerHelper.BendLine(doc) };
        var attrAnn = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

        doc.Objects.AddLine(new Line(gp1.Point(), gp2.Point()), attr);

        var mid = (gp1.Point() + gp2.Point()) / 2;
        string symbol = isUp ? "▲" : "▼";
        var txt = DimHelper.MakeText($"{symbol} {angle:F0}°", new Point3d(mid.X + 3, mid.Y + 3, 0), 4);
        doc.Objects.AddText(txt, attrAnn);

        double arrowLen = 8;
        var dir = gp2.Point() - gp1.Point(); dir.Unitize();
        // Rotates the unit direction 90° counter-clockwise in the XY plane. The tick runs 8 mm
        // that way for a mountain fold and the opposite way for a valley fold.
        var perp = new Vector3d(-dir.Y, dir.X, 0);
        doc.Objects.AddLine(new Line(mid, mid + perp * arrowLen * (isUp ? 1 : -1)), attr);

        Rhino.RhinoApp.WriteLine($"BendLine: {angle:F0}° {(isUp ? "Mountain↑" : "Valley↓")}");
        doc.Views.Redraw();
        return Result.Success;
    }
}
