/*
 * Trims curves against cutting curves that are picked first. Each click splits the nearest curve
 * within reach wherever the cutting curves cross it, then deletes the piece near the click. Clicks
 * repeat until Enter or cancel. The cutting curves' geometry is read once, before the loop, and
 * those objects are skipped, so they are never trimmed.
 */
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoTool.Commands
{
    /// <summary>STrim — trim curves tại intersection với cutting objects (giống Trim nhưng category riêng).</summary>
    public class CmdSTrim : Command
    {
        public override string EnglishName => "STrim";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var goCut = new GetObject();
            goCut.SetCommandPrompt("Chọn đường cắt (cutting curves)");
            goCut.GeometryFilter = ObjectType.Curve;
            goCut.EnablePreSelect(true, true);
            goCut.GetMultiple(1, 0);
            if (goCut.CommandResult() != Result.Success) return goCut.CommandResult();

            var cutCurves = new System.Collections.Generic.List<Curve>();
            foreach (var cr in goCut.Objects())
            {
                var c = cr.Curve();
                if (c != null) cutCurves.Add(c);
            }

            while (true)
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt("Click phần cần xóa (Enter kết thúc)");
                gp.AcceptNothing(true);
                gp.Get();
                // Any result other than Success, Enter included, ends the loop.
                if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;
                var pt = gp.Point();

                // Every curve in the document is tried from nearest to farthest from the click.
                // Objects whose geometry is not a curve, or whose closest point is not found, sort
                // last.
                foreach (var obj in doc.Objects.GetObjectList(ObjectType.Curve).OrderBy(o =>
                    o.Geometry is Curve c && c.ClosestPoint(pt, out double tc) ? pt.DistanceTo(c.PointAt(tc)) : double.MaxValue))
                {
                    if (goCut.Objects().Any(r => r.ObjectId == obj.Id)) continue;
                    var crv = obj.Geometry as Curve;
                    if (crv == null) continue;
                    double t;
                    crv.ClosestPoint(pt, out t);
                    // Only curves within 20 model units of the click are candidates; the nearest
                    // one that a cutting curve crosses is used.
                    if (pt.DistanceTo(crv.PointAt(t)) > 20) continue;

                    var allParams = new System.Collections.Generic.List<double>();
                    foreach (var cut in cutCurves)
                    {
                        var events = Rhino.Geometry.Intersect.Intersection.CurveCurve(crv, cut, doc.ModelAbsoluteTolerance, 0);
                        if (events != null)
                            for (int ii = 0; ii < events.Count; ii++)
                                allParams.Add(events[ii].ParameterA);
                    }
                    // A curve that no cutter crosses is passed over, and the next nearest one is
                    // tried.
                    if (allParams.Count == 0) continue;

                    var segments = crv.Split(allParams);
                    if (segments == null || segments.Length == 0) continue;
                    var attr = new ObjectAttributes { LayerIndex = obj.Attributes.LayerIndex };
                    doc.Objects.Delete(obj.Id, quiet: true);
                    foreach (var seg in segments)
                    {
                        double ts;
                        seg.ClosestPoint(pt, out ts);
                        // A segment within 5 units of the click, or as near to it as the curve
                        // is, is the one dropped; every other segment is kept.
                        if (pt.DistanceTo(seg.PointAt(ts)) > Math.Max(5, pt.DistanceTo(crv.PointAt(t)) + doc.ModelAbsoluteTolerance))
                            doc.Objects.AddCurve(seg, attr);
                    }
                    // Stops after the first curve that was split, so one click trims at most one
                    // curve.
                    break;
                }
            }
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
