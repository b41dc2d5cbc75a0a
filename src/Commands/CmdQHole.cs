/*
 * Places holes of one diameter at picked centers until Enter or cancel. Each hole is a circle on
 * the outline layer, a crosshair on the center layer, and a diameter label on the annotation
 * layer. The ChangeDia option changes the diameter for the holes placed after it.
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
    public class CmdQHole : Command
    {
        public override string EnglishName => "QHole";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gn = new GetNumber();
            gn.SetCommandPrompt("Đường kính lỗ (Ø)");
            gn.SetDefaultNumber(10);
            gn.Get();
            if (gn.CommandResult() != Result.Success) return gn.CommandResult();
            double diameter = gn.Number();

            var outlineAttr = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            var centerAttr  = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Center(doc) };
            var textAttr    = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };
            int count = 0;

            while (true)
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt($"Tâm lỗ #{count + 1} – Ø{diameter:F1} (Enter kết thúc)");
                gp.AcceptNothing(true);
                int opDia = gp.AddOption("ChangeDia");
                gp.Get();

                // Enter or cancel ends the loop, keeping the holes already drawn. An option pick
                // has no point, so it is sorted out below, before any point is read.
                if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;

                if (gp.Option() != null && gp.Option().Index == opDia)
                {
                    var gndia = new GetNumber();
                    gndia.SetCommandPrompt("Đường kính mới");
                    gndia.SetDefaultNumber(diameter);
                    gndia.Get();
                    if (gndia.CommandResult() == Result.Success) diameter = gndia.Number();
                    // continue starts a fresh prompt, so the option pick adds no hole. A cancelled
                    // diameter prompt keeps the old value.
                    continue;
                }

                var pt = gp.Point();
                double r = diameter / 2;
                // The crosshair arms run past the circle. For a diameter of 10, r = 5 and
                // crossHalf = 7, so each arm ends 2 beyond the rim.
                double crossHalf = r * 1.4;

                doc.Objects.AddCircle(new Circle(pt, r), outlineAttr);
                var (h, v) = GeometryHelper.MakeCrosshair(pt, crossHalf);
                doc.Objects.AddLine(h, centerAttr);
                doc.Objects.AddLine(v, centerAttr);

                // The label sits right of the crosshair end and slightly above the center, at Z =
                // 0, whatever the center's Z. For center (0,0) and crossHalf 7, it is at (9, 2,
                // 0).
                var txt = DimHelper.MakeText($"Ø{diameter:F1}", new Point3d(pt.X + crossHalf + 2, pt.Y + 2, 0), 3,
                    TextJustification.Left | TextJustification.Bottom);
                doc.Objects.AddText(txt, textAttr);
                count++;
            }

            doc.Views.Redraw();
            // diameter holds the last value set, so after a ChangeDia the message shows only the
            // final diameter, even if earlier holes used another.
            RhinoApp.WriteLine($"QHole: đã vẽ {count} lỗ Ø{diameter:F1}");
            return Result.Success;
        }
    }
}
