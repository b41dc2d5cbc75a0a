/*
 * Adds an ellipse from a picked center and two typed semi-axis lengths, with defaults of 50 and
 * 30. It lies in a plane through the center with a Z-axis normal and goes on the outline layer.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdQEllipse : Command
    {
        public override string EnglishName => "QEllipse";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Tâm ellipse");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            var center = gp.Point();

            var gn1 = new GetNumber();
            gn1.SetCommandPrompt("Bán trục A (ngang)");
            gn1.SetDefaultNumber(50);
            gn1.Get();
            if (gn1.CommandResult() != Result.Success) return gn1.CommandResult();

            var gn2 = new GetNumber();
            gn2.SetCommandPrompt("Bán trục B (đứng)");
            gn2.SetDefaultNumber(30);
            gn2.Get();
            if (gn2.CommandResult() != Result.Success) return gn2.CommandResult();

            // The axis values are passed on unchecked, so no range is enforced on them here.
            var ellipse = new Ellipse(
                new Plane(center, Vector3d.ZAxis),
                gn1.Number(), gn2.Number());

            var attr = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            // Ellipse is not a curve type itself, so it is converted to a NURBS curve before being
            // added to the document.
            doc.Objects.AddCurve(ellipse.ToNurbsCurve(), attr);
            doc.Views.Redraw();
            RhinoApp.WriteLine($"QEllipse: A={gn1.Number():F1}  B={gn2.Number():F1}");
            return Result.Success;
        }
    }
}
