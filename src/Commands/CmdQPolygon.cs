/*
 * Draws a regular polygon from a side count, a picked center, a radius, and a rotation angle in
 * degrees, and adds it on the outline layer. A cancel on any prompt but the last ends the command.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdQPolygon : Command
    {
        public override string EnglishName => "QPolygon";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gi = new GetInteger();
            gi.SetCommandPrompt("Số cạnh (3-32)");
            // With strict set to false, the limits are inclusive, so both 3 and 32 are allowed.
            gi.SetLowerLimit(3, false);
            gi.SetUpperLimit(32, false);
            gi.SetDefaultInteger(6);
            gi.Get();
            if (gi.CommandResult() != Result.Success) return gi.CommandResult();
            int sides = gi.Number();

            var gp = new GetPoint();
            gp.SetCommandPrompt("Tâm polygon");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();

            var gn = new GetNumber();
            gn.SetCommandPrompt("Bán kính (circumradius)");
            gn.SetDefaultNumber(50);
            gn.Get();
            if (gn.CommandResult() != Result.Success) return gn.CommandResult();

            var gnAngle = new GetNumber();
            gnAngle.SetCommandPrompt("Góc xoay (độ)");
            gnAngle.SetDefaultNumber(0);
            gnAngle.Get();

            // Unlike the earlier prompts, a cancelled angle prompt does not stop the command; the
            // polygon is drawn unrotated.
            double angle = gnAngle.CommandResult() == Result.Success ? gnAngle.Number() : 0;
            var poly = GeometryHelper.MakePolygon(gp.Point(), sides, gn.Number(), angle);
            var attr = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            doc.Objects.AddPolyline(poly, attr);
            doc.Views.Redraw();
            // The radius is read from the number prompt again here rather than stored, so it is
            // the same value passed to MakePolygon.
            RhinoApp.WriteLine($"QPolygon: {sides} cạnh  R={gn.Number():F1}");
            return Result.Success;
        }
    }
}
