/*
 * Builds a slot outline centered on a picked point from a typed length, width, and rotation angle.
 * The slot is made unrotated, then turned about the Z axis through its center, and added on the
 * outline layer.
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
    public class CmdQSlot : Command
    {
        public override string EnglishName => "QSlot";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Tâm của slot");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            var center = gp.Point();

            var gn1 = new GetNumber();
            gn1.SetCommandPrompt("Chiều dài (Length)");
            gn1.SetDefaultNumber(50);
            gn1.Get();
            if (gn1.CommandResult() != Result.Success) return gn1.CommandResult();

            var gn2 = new GetNumber();
            gn2.SetCommandPrompt("Chiều rộng (Width)");
            gn2.SetDefaultNumber(10);
            gn2.Get();
            if (gn2.CommandResult() != Result.Success) return gn2.CommandResult();

            var gn3 = new GetNumber();
            gn3.SetCommandPrompt("Góc xoay (độ, 0=ngang)");
            gn3.SetDefaultNumber(0);
            // This prompt's result is not checked here. A cancel does not end the command, and the
            // angle falls back to 0 below.
            gn3.Get();

            // Width goes in before length in this call, the reverse of the order the prompts ask
            // for them.
            var slot = GeometryHelper.MakeSlot(center, gn2.Number(), gn1.Number());
            if (slot == null) return Result.Failure;

            double angle = gn3.CommandResult() == Result.Success ? gn3.Number() : 0;
            // Angles within 0.001 degrees of zero skip the rotation. Otherwise degrees are turned
            // into radians, so 90 becomes π/2.
            if (Math.Abs(angle) > 0.001)
                slot.Rotate(angle * Math.PI / 180.0, Vector3d.ZAxis, center);

            var attr = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            doc.Objects.AddCurve(slot, attr);
            doc.Views.Redraw();
            RhinoApp.WriteLine($"QSlot: L={gn1.Number():F1}  W={gn2.Number():F1}");
            return Result.Success;
        }
    }
}
