/*
 * Draws four hidden-line projections (top, front, right and isometric) of the picked 3D objects,
 * laid out in a two-by-two grid of cells shifted from a picked point. The bounding boxes of all
 * the objects are first merged into one box, and its X and Y extents set the cell size. Then, for
 * each view, a parallel camera is set up and hidden lines are computed over the same geometry
 * list. The resulting curves are moved by that cell's offset and added on the outline or hidden
 * layer, with a text label below. The three attribute objects are built once before the loop, so
 * all four views share the same layers.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    /// <summary>
    /// Make2DFast — Chọn 3D objects, sinh 4 standard views (Top/Front/Right/Isometric)
    /// bố trí quanh điểm góc được chọn, hiển thị HiddenLineDrawings vectors.
    /// </summary>
    public class CmdMake2DFast : Command
    {
        public override string EnglishName => "Make2DFast";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Chọn objects
            var gOb = new GetObject();
            gOb.SetCommandPrompt("Chọn 3D objects để Make2D (4 views)");
            gOb.EnablePreSelect(true, true);
            // At least one object is required and there is no upper limit. A cancel or any other
            // non-success result ends the command with that same result.
            gOb.GetMultiple(1, 0);
            if (gOb.CommandResult() != Result.Success)
                return gOb.CommandResult();

            // Lấy điểm góc bằng cách hỏi user
            var gPt = new GetPoint();
            gPt.SetCommandPrompt("Điểm góc trái dưới để đặt 4 views");
            gPt.Get();
            if (gPt.CommandResult() != Result.Success) return gPt.CommandResult();
            Point3d origin = gPt.Point();

            // Tính bounding box chung
            BoundingBox totalBox = BoundingBox.Empty;
            // The merged box starts as BoundingBox.Empty, and each object with geometry widens it.
            // If no object yields geometry, the box stays invalid and the command fails before
            // adding anything.
            foreach (var obj in gOb.Objects())
            {
                var geo = obj.Geometry();
                if (geo != null)
                    totalBox.Union(geo.GetBoundingBox(true));
            }
            if (!totalBox.IsValid)
                return Result.Failure;

            // Cell size is the merged box's X and Y extents plus 40. For example, a 100 × 60 box
            // gives w = 140 and h = 100, so FRONT is shifted 160 in X, RIGHT is shifted −120 in Y,
            // and ISO is shifted by both.
            double w = totalBox.Diagonal.X + 40, h = totalBox.Diagonal.Y + 40;
            // 4 views cách nhau 20mm; the camera's up is Y for TOP and Z for the others, as in the
            // standard views.
            var viewDefs = new[]
            {
                ("TOP",    new Vector3d(0, 0, 1),  new Vector3d(0, 1, 0),  new Vector3d(0, 0, 0)),
                ("FRONT",  new Vector3d(0, -1, 0), new Vector3d(0, 0, 1),  new Vector3d(w+20, 0, 0)),
                ("RIGHT",  new Vector3d(1, 0, 0),  new Vector3d(0, 0, 1),  new Vector3d(0, -(h+20), 0)),
                ("ISO",    new Vector3d(1, -1, 1) / Math.Sqrt(3), new Vector3d(0, 0, 1), new Vector3d(w+20, -(h+20), 0)),
            };

            var oaOutline = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            var oaHidden  = new ObjectAttributes { LayerIndex = LayerHelper.Hidden(doc) };
            var oaAnno    = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            // Chuẩn bị danh sách GeometryBase (lấy từ ObjRef)
            var baseList = gOb.Objects()
                .Select(r => r.Geometry())
                .Where(g => g != null)
                .ToArray();

            foreach (var (label, dir, up, offset) in viewDefs)
            {
                // Build a camera view for this direction
                var vp = new ViewportInfo();
                // The camera sits on the view direction at twice the diagonal length from the box
                // centre, which is outside the box for every direction. It then looks back along
                // −dir toward the centre.
                vp.SetCameraLocation(totalBox.Center + dir * totalBox.Diagonal.Length * 2);
                vp.SetCameraDirection(-dir);
                vp.SetCameraUp(up);
                // Parallel projection keeps the views free of perspective distortion.
                vp.ChangeToParallelProjection(false);
                // The document's model tolerance is used. Hidden curves are requested so they can
                // go to the hidden layer, and tangent edges are left out.
                var hp = new HiddenLineDrawingParameters
                {
                    AbsoluteTolerance = doc.ModelAbsoluteTolerance,
                    IncludeHiddenCurves = true,
                    IncludeTangentEdges = false,
                };
                hp.SetViewport(vp);

                // Add input geometry
                foreach (var g in baseList)
                    hp.AddGeometry(g, Transform.Identity, null);

                // The second argument lets the computation run on several threads. A null result
                // skips the whole view, including its label.
                var hLines = HiddenLineDrawing.Compute(hp, true);
                if (hLines == null) continue;

                // Translate to target location
                Transform xform = Transform.Translation(new Vector3d(origin.X + offset.X, origin.Y + offset.Y, 0));

                foreach (var seg in hLines.Segments)
                {
                    // Segments without curve geometry are skipped.
                    if (seg == null || seg.CurveGeometry == null) continue;
                    // A duplicate is moved and added, so the curves held by hLines stay untouched.
                    var copy = seg.CurveGeometry.DuplicateCurve();
                    copy?.Transform(xform);
                    if (copy == null) continue;

                    // Only visible segments go to the outline layer. Every other visibility value
                    // goes to the hidden layer.
                    if (seg.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Visible)
                        doc.Objects.AddCurve(copy, oaOutline);
                    else
                        doc.Objects.AddCurve(copy, oaHidden);
                }

                // Add view label text below each view
                var txtPt = new Point3d(origin.X + offset.X + w / 2, origin.Y + offset.Y - 12, 0);
                // The label is centred horizontally in the cell (w / 2), placed 12 units below the
                // offset point, and drawn with text height 5.
                var txt = DimHelper.MakeText(
                    "― " + label + " ―",
                    txtPt, 5.0, TextJustification.Center | TextJustification.Middle);
                doc.Objects.AddText(txt, oaAnno);
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"Make2DFast: 4 views (TOP / FRONT / RIGHT / ISO) hoàn thành.");
            return Result.Success;
        }
    }
}
