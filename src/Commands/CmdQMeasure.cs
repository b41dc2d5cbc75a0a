/*
 * Asks which measurement to take, collects points or curves for that choice, and prints the
 * results to the command line. For every choice except Length it also adds annotation text on the
 * ANNOTATION layer, plus a line or point where drawn. Each branch returns early with the prompt's
 * result on cancel. Otherwise the command ends with a redraw and Success, even when a Radius pick
 * adds nothing.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

public class CmdQMeasure : Command
{
    public override string EnglishName => "QMeasure";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetOption();
        go.SetCommandPrompt("Đo loại gì?");
        int oD  = go.AddOption("Distance");
        int oA  = go.AddOption("Angle");
        int oR  = go.AddOption("Radius");
        int oPp = go.AddOption("PointCoords");
        int oL  = go.AddOption("Length");
        go.Get();
        if (go.CommandResult() != Result.Success) return go.CommandResult();
        int opt = go.Option().Index;

        var attrs = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

        if (opt == oD)
        {
            var g1 = new GetPoint(); g1.SetCommandPrompt("Điểm 1");
            g1.Get(); if (g1.CommandResult() != Result.Success) return g1.CommandResult();
            var g2 = new GetPoint(); g2.SetCommandPrompt("Điểm 2");
            g2.DrawLineFromPoint(g1.Point(), true);
            g2.Get(); if (g2.CommandResult() != Result.Success) return g2.CommandResult();

            // Total is the full 3D distance, while ΔX and ΔY are absolute planar differences and
            // ΔZ is not reported. From (0,0,0) to (3,4,0) this prints 5, 3 and 4, labelled mm with
            // no unit conversion.
            double total = g1.Point().DistanceTo(g2.Point());
            double dx    = Math.Abs(g2.Point().X - g1.Point().X);
            double dy    = Math.Abs(g2.Point().Y - g1.Point().Y);
            RhinoApp.WriteLine($"QMeasure Distance:");
            RhinoApp.WriteLine($"  Total = {total:F3} mm");
            RhinoApp.WriteLine($"  ΔX    = {dx:F3} mm");
            RhinoApp.WriteLine($"  ΔY    = {dy:F3} mm");

            // Vẽ leader text tại giữa
            Point3d mid = (g1.Point() + g2.Point()) / 2;
            // The label sits 5 units above the midpoint in Y and is forced to Z=0.
            var txt = DimHelper.MakeText($"{total:F2}", new Point3d(mid.X, mid.Y + 5, 0), 3.5, TextJustification.MiddleCenter);
            doc.Objects.AddText(txt, attrs);
            doc.Objects.AddLine(new Line(g1.Point(), g2.Point()), attrs);
        }
        else if (opt == oA)
        {
            var g1 = new GetPoint(); g1.SetCommandPrompt("Đỉnh góc (Vertex)");
            g1.Get(); if (g1.CommandResult() != Result.Success) return g1.CommandResult();
            var g2 = new GetPoint(); g2.SetCommandPrompt("Cạnh 1"); g2.DrawLineFromPoint(g1.Point(), true);
            g2.Get(); if (g2.CommandResult() != Result.Success) return g2.CommandResult();
            var g3 = new GetPoint(); g3.SetCommandPrompt("Cạnh 2"); g3.DrawLineFromPoint(g1.Point(), true);
            g3.Get(); if (g3.CommandResult() != Result.Success) return g3.CommandResult();

            var v1 = (g2.Point() - g1.Point()); v1.Unitize();
            var v2 = (g3.Point() - g1.Point()); v2.Unitize();
            // VectorAngle gives the unsigned angle between 0 and π, so results stay within 0–180°;
            // edges along +X and +Y from the vertex give 90.
            double angleDeg = Vector3d.VectorAngle(v1, v2) * 180 / Math.PI;
            // The radian figure is converted back from degrees, so 90 prints 1.5708.
            RhinoApp.WriteLine($"QMeasure Angle: {angleDeg:F3}°  ({Math.PI*angleDeg/180:F4} rad)");

            var txt = DimHelper.MakeText($"{angleDeg:F2}°",
                new Point3d(g1.Point().X + 5, g1.Point().Y + 5, 0), 4.0, TextJustification.BottomLeft);
            doc.Objects.AddText(txt, attrs);
        }
        else if (opt == oR)
        {
            var go2 = new GetObject();
            go2.SetCommandPrompt("Chọn arc hoặc circle");
            go2.GeometryFilter = ObjectType.Curve;
            go2.Get(); if (go2.CommandResult() != Result.Success) return go2.CommandResult();
            var crv = go2.Object(0).Curve();
            // Arc
            if (crv!.TryGetArc(out Arc arc))
            {
                RhinoApp.WriteLine($"QMeasure Radius: R={arc.Radius:F3}  Ø={arc.Radius*2:F3}  Angle={arc.AngleDegrees:F2}°");
                var txt = DimHelper.MakeText($"R{arc.Radius:F2}",
                    arc.Center + new Vector3d(arc.Radius * 0.6, arc.Radius * 0.6, 0), 3.5, TextJustification.BottomLeft);
                doc.Objects.AddText(txt, attrs);
            }
            else if (crv != null && crv.TryGetCircle(out Circle circ))
            {
                RhinoApp.WriteLine($"QMeasure Circle: R={circ.Radius:F3}  Ø={circ.Radius*2:F3}");
                // Circles are labelled with their diameter, while arcs are labelled with their
                // radius.
                var txt = DimHelper.MakeText($"Ø{circ.Radius*2:F2}",
                    circ.Center + new Vector3d(circ.Radius * 0.6, circ.Radius * 0.6, 0), 3.5, TextJustification.BottomLeft);
                doc.Objects.AddText(txt, attrs);
            }
        }
        else if (opt == oPp)
        {
            // Each pass builds a new GetPoint. Enter or any cancel ends the loop, points already
            // labelled stay in the document, and the command still succeeds.
            while (true)
            {
                var gp = new GetPoint(); gp.SetCommandPrompt("Chọn điểm (Enter kết thúc)");
                gp.AcceptNothing(true);
                gp.Get();
                if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;
                var pt = gp.Point();
                RhinoApp.WriteLine($"  X={pt.X:F3}  Y={pt.Y:F3}  Z={pt.Z:F3}");
                // Only X and Y appear in the label, offset 3 units up and right at Z=0; Z is
                // printed to the command line only.
                var txt = DimHelper.MakeText($"({pt.X:F2},{pt.Y:F2})",
                    new Point3d(pt.X + 3, pt.Y + 3, 0), 3.0, TextJustification.BottomLeft);
                doc.Objects.AddText(txt, attrs);
                doc.Objects.AddPoint(pt, attrs);
            }
        }
        else
        {
            var go3 = new GetObject();
            go3.SetCommandPrompt("Chọn curves để đo length");
            go3.GeometryFilter = ObjectType.Curve;
            go3.EnablePreSelect(true, true);
            // Requires at least one curve with no upper limit, and preselected curves are
            // accepted.
            go3.GetMultiple(1, 0);
            if (go3.CommandResult() != Result.Success) return go3.CommandResult();
            // A reference with no curve contributes 0; the metre figure divides the total by 1000.
            double total = go3.Objects().Sum(r => r.Curve()?.GetLength() ?? 0);
            RhinoApp.WriteLine($"QMeasure Length: {total:F3} mm  = {total/1000:F4} m");
        }
        doc.Views.Redraw();
        return Result.Success;
    }
}
