/*
 * Draws a chain of line segments from point to point until Enter or cancel. Each segment is added
 * as its own line on the outline layer. Before each point, the Ortho or 45deg option can snap it
 * relative to the previous point, and pts keeps every accepted point so the next segment starts at
 * the last one.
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
    public class CmdQLine : Command
    {
        public override string EnglishName => "QLine";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Điểm bắt đầu");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();

            var pts = new List<Point3d> { gp.Point() };
            var attr = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };

            while (true)
            {
                var gp2 = new GetPoint();
                gp2.SetCommandPrompt($"Điểm tiếp theo #{pts.Count} (Enter kết thúc)");
                gp2.AcceptNothing(true);
                gp2.DrawLineFromPoint(pts[pts.Count - 1], true);
                gp2.SetBasePoint(pts[pts.Count - 1], true);
                gp2.AddOption("Free");
                int orthoIdx = gp2.AddOption("Ortho");
                int angle45 = gp2.AddOption("45deg");

                // Picking an option returns no point: it sets how the point then picked is snapped,
                // and the point is asked for again.
                int snap = 0;
                while (gp2.Get() == GetResult.Option) snap = gp2.Option().Index;
                if (gp2.CommandResult() == Result.Nothing || gp2.CommandResult() != Result.Success) break;

                var pt = gp2.Point();
                if (snap == orthoIdx) pt = SnapOrtho(pts[pts.Count - 1], pt);
                else if (snap == angle45) pt = Snap45(pts[pts.Count - 1], pt);

                doc.Objects.AddLine(new Line(pts[pts.Count - 1], pt), attr);
                pts.Add(pt);
            }

            doc.Views.Redraw();
            return Result.Success;
        }

        private Point3d SnapOrtho(Point3d from, Point3d to)
        {
            double dx = Math.Abs(to.X - from.X), dy = Math.Abs(to.Y - from.Y);
            // Keeps whichever offset is larger and flattens the other to the start point. A tie
            // (dx == dy) goes vertical. Z always comes from the start point.
            return dx > dy ? new Point3d(to.X, from.Y, from.Z) : new Point3d(from.X, to.Y, from.Z);
        }

        private Point3d Snap45(Point3d from, Point3d to)
        {
            double dx = to.X - from.X, dy = to.Y - from.Y;
            // The length along the snapped direction is the larger of |dx| and |dy|, not the true
            // distance. For (0,0) to (10,8), len is 10 and the angle rounds to 45°, giving about
            // (7.07, 7.07).
            double len = Math.Max(Math.Abs(dx), Math.Abs(dy));
            // The angle is rounded to the nearest multiple of π/4. For (10,3), atan2 / (π/4) ≈
            // 0.37 rounds to 0, so the point lands at (10,0).
            double angle = Math.Round(Math.Atan2(dy, dx) / (Math.PI / 4)) * (Math.PI / 4);
            return new Point3d(from.X + len * Math.Cos(angle), from.Y + len * Math.Sin(angle), from.Z);
        }
    }
}
