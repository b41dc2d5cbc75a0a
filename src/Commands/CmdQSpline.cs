/*
 * Collects picked points and fits an interpolated curve of a chosen degree through them, adding it
 * on the outline layer. The Degree option can be changed between picks, and it also sets how many
 * points are required: degree + 1.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdQSpline : Command
    {
        public override string EnglishName => "QSpline";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var pts = new List<Point3d>();
            int degree = 3;

            while (true)
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt($"Điểm #{pts.Count + 1} (Enter kết thúc, tối thiểu {degree + 1} điểm)");
                // Enter is accepted only once enough points exist. With degree 3, it works from
                // the fourth point on.
                gp.AcceptNothing(pts.Count >= degree + 1);
                if (pts.Count > 0) gp.DrawLineFromPoint(pts[pts.Count - 1], false);
                int opDeg = gp.AddOption("Degree");
                gp.Get();

                // Cancel also ends the loop here, so the point count check below catches an input
                // that stops too early.
                if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;

                if (gp.Option() != null && gp.Option().Index == opDeg)
                {
                    var gni = new GetInteger();
                    gni.SetCommandPrompt("Degree (1-5)");
                    gni.SetLowerLimit(1, false);
                    gni.SetUpperLimit(5, false);
                    gni.SetDefaultInteger(degree);
                    gni.Get();
                    if (gni.CommandResult() == Result.Success) degree = gni.Number();
                    // Raising the degree after points are picked raises the minimum too. Points
                    // already picked are kept.
                    continue;
                }

                pts.Add(gp.Point());
            }

            // With degree 5 and only 4 points, this fails with a message naming the 6 points
            // needed.
            if (pts.Count < degree + 1)
            {
                RhinoApp.WriteLine($"QSpline: cần ít nhất {degree + 1} điểm.");
                return Result.Failure;
            }

            // Returns null when no curve can be fitted, and the command then fails.
            var crv = Curve.CreateInterpolatedCurve(pts, degree);
            if (crv == null) return Result.Failure;

            var attr = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            doc.Objects.AddCurve(crv, attr);
            doc.Views.Redraw();
            RhinoApp.WriteLine($"QSpline: degree={degree}, {pts.Count} điểm.");
            return Result.Success;
        }
    }
}
