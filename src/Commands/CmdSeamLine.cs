/*
 * Draws a seam line between two picked points on a SEAM_LINE layer and labels it with the chosen
 * joint type, offset from the midpoint. For a standing seam it also adds a row of hooked ticks
 * along one side of the line. The seam type is chosen first, and cancelling it or either point
 * prompt ends the command.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Geometry;
using System.Drawing;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

public class CmdSeamLine : Command
{
    public override string EnglishName => "SeamLine";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetOption();
        go.SetCommandPrompt("Loại seam:");
        int iLap   = go.AddOption("LapJoint");
        int iButt  = go.AddOption("ButtJoint");
        int iStand = go.AddOption("StandingSeam");
        go.Get();
        if (go.CommandResult() != Result.Success) return go.CommandResult();
        // Option() is non-null here because the Success check above has passed.
        int optIdx = go.Option().Index;

        var gp1 = new GetPoint(); gp1.SetCommandPrompt("Điểm đầu seam"); gp1.Get();
        if (gp1.CommandResult() != Result.Success) return gp1.CommandResult();

        var gp2 = new GetPoint(); gp2.SetCommandPrompt("Điểm cuối seam");
        gp2.DrawLineFromPoint(gp1.Point(), true);
        gp2.Get();
        if (gp2.CommandResult() != Result.Success) return gp2.CommandResult();

        var attr    = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "SEAM_LINE", Color.FromArgb(200, 100, 0)) };
        var attrAnn = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

        var p1 = gp1.Point(); var p2 = gp2.Point();
        doc.Objects.AddLine(new Line(p1, p2), attr);

        var mid = (p1 + p2) / 2;
        string[] seamTypes = { "LAP JOINT", "BUTT JOINT", "STANDING SEAM" };
        // Maps the option index to the label array; any choice that is neither LapJoint nor
        // ButtJoint falls to STANDING SEAM.
        int typeIdx = optIdx == iLap ? 0 : optIdx == iButt ? 1 : 2;
        var txt = DimHelper.MakeText(seamTypes[typeIdx],
            new Point3d(mid.X + 5, mid.Y + 5, 0), 3.5);
        doc.Objects.AddText(txt, attrAnn);

        if (optIdx == iStand)
        {
            var dir = p2 - p1; dir.Unitize();
            var perp = new Vector3d(-dir.Y, dir.X, 0);
            double rise = 8;
            // Samples start 10% of the way along the seam and advance by 15% of its length,
            // stopping before the end point. Each sample gets an 8 mm rise perpendicular to the
            // seam and a 3 mm return back toward p1, which together form a hook.
            for (double s = 0.1; s < 1.0; s += 0.15)
            {
                var pt = p1 + (p2 - p1) * s;
                doc.Objects.AddLine(new Line(pt, pt + perp * rise), attr);
                doc.Objects.AddLine(new Line(pt + perp * rise, pt + perp * rise - dir * 3), attr);
            }
        }
        doc.Views.Redraw();
        return Result.Success;
    }
}
