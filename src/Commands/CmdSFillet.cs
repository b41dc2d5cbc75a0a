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
    /// <summary>SFillet — fillet tất cả corners polyline bằng R.</summary>
    public class CmdSFillet : Command
    {
        public override string EnglishName => "SFillet";

        /// <summary>
        /// Replaces the picked polyline with fillet arcs at each corner; the source object is
        /// deleted even when the join yields nothing.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn polyline closed để fillet tất cả góc");
            go.GeometryFilter = ObjectType.Curve;
            go.Get();
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var crv = go.Object(0).Curve();
            if (!crv.TryGetPolyline(out Polyline polyline))
            {
                RhinoApp.WriteLine("SFillet: cần polyline.");
                return Result.Failure;
            }

            var gn = new GetNumber();
            gn.SetCommandPrompt("Bán kính fillet");
            gn.SetDefaultNumber(5.0);
            gn.Get();
            if (gn.CommandResult() != Result.Success) return gn.CommandResult();
            double r = gn.Number();

            // Fillet all vertices: replace corner point with arc approx
            var newCurves = new System.Collections.Generic.List<Curve>();
            var pts = polyline.ToList();
            if (pts.Count < 3) return Result.Failure;

            // A closed polyline skips its repeated end point and indices wrap through modulo n; an
            // open one keeps its end points as they are and fillets only its inner corners.
            int n = polyline.IsClosed ? pts.Count - 1 : pts.Count;
            // Setback point where the previous corner's arc ends, and where the first one starts.
            Point3d last = Point3d.Unset, first = Point3d.Unset;
            for (int i = 0; i < n; i++)
            {
                int prev = (i - 1 + n) % n;
                int next = (i + 1) % n;
                var p1 = pts[prev]; var p0 = pts[i]; var p2 = pts[next];
                if (!polyline.IsClosed && (i == 0 || i == n - 1))
                {
                    if (i > 0) newCurves.Add(new Line(last, p0).ToNurbsCurve());
                    last = p0;
                    continue;
                }
                var v1 = (p1 - p0); v1.Unitize();
                var v2 = (p2 - p0); v2.Unitize();
                // Half the interior angle; the dot product is clamped to [-1, 1] so rounding
                // cannot push Acos out of range and return NaN.
                double angle = Math.Acos(Math.Max(-1, Math.Min(1, v1 * v2))) / 2.0;
                // Setback along each edge is r / tan(half angle); for a 90° corner the half angle
                // is 45°, so r = 5 gives dist = 5. Corners that fold back (half angle under
                // 0.01 rad) stay sharp, since tan would explode the setback distance.
                double dist = angle < 0.01 ? 0 : r / Math.Tan(angle);
                var p1f = p0 + v1 * dist;
                var p2f = p0 + v2 * dist;
                if (i > 0)
                    newCurves.Add(new Line(last, p1f).ToNurbsCurve());
                else first = p1f;
                last = p2f;
                // Arc of radius r tangent to both edges: its centre lies r / sin(half angle) from
                // the corner along the bisector, and its middle r nearer the corner.
                var bis = v1 + v2; bis.Unitize();
                var arc = new Arc(p1f, p0 + bis * (r / Math.Sin(angle) - r), p2f);
                if (arc.IsValid) newCurves.Add(arc.ToNurbsCurve());
            }
            if (polyline.IsClosed) newCurves.Add(new Line(last, first).ToNurbsCurve());
            if (newCurves.Count == 0) return Result.Failure;

            // Joining uses model tolerance, so pieces whose ends do not meet within it stay as
            // separate curves.
            var joined = Curve.JoinCurves(newCurves, doc.ModelAbsoluteTolerance);
            var attr = new ObjectAttributes { LayerIndex = go.Object(0).Object().Attributes.LayerIndex };
            if (joined != null)
                foreach (var jc in joined) doc.Objects.AddCurve(jc, attr);
            doc.Objects.Delete(go.Object(0).Object(), quiet: true);
            doc.Views.Redraw();
            RhinoApp.WriteLine($"SFillet: R={r:F2}mm");
            return Result.Success;
        }
    }
}
