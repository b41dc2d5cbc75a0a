/*
 * Draws a circular arc from two picked points and a bulge factor. The third point the arc passes
 * through is placed off the chord midpoint, and the arc goes on the outline layer. Each prompt
 * ends the command with its own result if it does not succeed.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdQArc : Command
    {
        public override string EnglishName => "QArc";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gp1 = new GetPoint();
            gp1.SetCommandPrompt("Điểm đầu (Start)");
            gp1.Get();
            if (gp1.CommandResult() != Result.Success) return gp1.CommandResult();

            var gp2 = new GetPoint();
            gp2.SetCommandPrompt("Điểm cuối (End)");
            gp2.DrawLineFromPoint(gp1.Point(), true);
            gp2.Get();
            if (gp2.CommandResult() != Result.Success) return gp2.CommandResult();

            var gn = new GetNumber();
            gn.SetCommandPrompt("Bulge (1.0=nửa vòng, âm=ngược chiều)");
            gn.SetDefaultNumber(0.5);
            gn.Get();
            if (gn.CommandResult() != Result.Success) return gn.CommandResult();

            var p1 = gp1.Point();
            var p2 = gp2.Point();
            double bulge = gn.Number();

            double chord = p1.DistanceTo(p2);
            double mx = (p1.X + p2.X) / 2;
            double my = (p1.Y + p2.Y) / 2;
            // Distance from the chord midpoint to the arc's third point, the sagitta: bulge times
            // half-chord; chord 10 with bulge 0.5 gives 2.5 (an arc of radius 6.25). A bulge of 0
            // puts the three points on one line, and no arc is made: the command fails.
            double h = Math.Abs(bulge) * chord / 2;
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y;
            // Unit normal to the chord, the chord direction turned a quarter turn
            // counterclockwise, so a positive bulge puts the arc on the left of start-to-end. A
            // chord of 0 divides by zero here, and the arc check below rejects the result.
            double px = -dy / chord, py = dx / chord;
            double sign = bulge > 0 ? 1 : -1;
            // The third point is set at Z = 0, while the start and end points keep their picked Z.
            var mid = new Point3d(mx + sign * h * px, my + sign * h * py, 0);

            var arc = new Arc(p1, mid, p2);
            if (!arc.IsValid) { RhinoApp.WriteLine("QArc: không tạo được arc (bulge 0 hoặc hai điểm trùng nhau)."); return Result.Failure; }
            var attr = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            doc.Objects.AddArc(arc, attr);
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
