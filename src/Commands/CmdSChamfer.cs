/*
 * Replaces a picked polyline with a chamfered copy: each corner point becomes two points cut back
 * along its two edges by a distance D that the user enters. The new polyline goes on the
 * original's layer, and the original is then deleted.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoTool.Commands
{
    /// <summary>SChamfer — chamfer/vát mép tất cả corners polyline bằng D.</summary>
    public class CmdSChamfer : Command
    {
        public override string EnglishName => "SChamfer";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn polyline để chamfer tất cả góc");
            go.GeometryFilter = ObjectType.Curve;
            go.Get();
            if (go.CommandResult() != Result.Success) return go.CommandResult();
            var crv = go.Object(0).Curve();
            crv.TryGetPolyline(out Polyline polyline);
            if (polyline == null)
            {
                RhinoApp.WriteLine("SChamfer: cần polyline.");
                return Result.Failure;
            }

            var gn = new GetNumber();
            gn.SetCommandPrompt("Khoảng chamfer (D)");
            gn.SetDefaultNumber(5.0);
            gn.Get();
            if (gn.CommandResult() != Result.Success) return gn.CommandResult();
            double d = gn.Number();

            var result = new System.Collections.Generic.List<Point3d>();
            var pts = polyline.ToList();
            // A closed polyline leaves out its closing duplicate point and neighbours wrap modulo
            // n; an open one keeps its end points as they are.
            int n = polyline.IsClosed ? pts.Count - 1 : pts.Count;
            for (int i = 0; i < n; i++)
            {
                var p = pts[i];
                if (!polyline.IsClosed && (i == 0 || i == n - 1)) { result.Add(p); continue; }
                var pn = pts[(i + 1) % n];
                var pp = pts[(i - 1 + n) % n];
                var v1 = (pp - p); var len1 = v1.Length; v1.Unitize();
                var v2 = (pn - p); var len2 = v2.Length; v2.Unitize();
                // The cut is capped at 0.4 of the shorter adjacent edge, so two corners that share
                // an edge cut at most 0.8 of it and never cross. With D = 5 and edges 10 and 30
                // long, dist = min(5, 4) = 4. A zero-length edge gives dist 0, and both new points
                // fall on p.
                double dist = Math.Min(d, Math.Min(len1, len2) * 0.4);
                result.Add(p + v1 * dist);
                result.Add(p + v2 * dist);
            }
            // Repeats the first cut point to close the result again, since the loop left out the
            // closing duplicate.
            if (polyline.IsClosed) result.Add(result[0]);

            var newCrv = new Polyline(result);
            // Only the layer is carried over; the new object's other attributes are fresh
            // defaults.
            var attr = new ObjectAttributes { LayerIndex = go.Object(0).Object().Attributes.LayerIndex };
            doc.Objects.AddPolyline(newCrv, attr);
            doc.Objects.Delete(go.Object(0).Object(), quiet: true);
            doc.Views.Redraw();
            // Reports the D that was entered, not the capped distances used at short edges.
            RhinoApp.WriteLine($"SChamfer: D={d:F2}mm");
            return Result.Success;
        }
    }
}
