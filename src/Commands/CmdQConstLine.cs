/*
 * Places construction lines through picked points, one per pass, until Enter or cancel. Each line
 * can be horizontal, vertical, or at a typed angle. All lines share the construction-layer
 * attributes built once before the loop.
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
    public class CmdQConstLine : Command
    {
        public override string EnglishName => "QConstLine";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var attr = new Rhino.DocObjects.ObjectAttributes
            {
                LayerIndex = LayerHelper.Construction(doc)
            };

            int count = 0;
            while (true)
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt($"Điểm qua đường construction #{count + 1} (Enter kết thúc)");
                gp.AcceptNothing(true);
                gp.AddOption("Horizontal");
                int oVertical = gp.AddOption("Vertical");
                int oAngle = gp.AddOption("Angle");

                // Rotation resets each pass, so Vertical or Angle apply only to the line being
                // placed; an option picked gives no point, and the point is asked for again.
                double rotation = 0;
                while (gp.Get() == GetResult.Option)
                {
                    rotation = 0;
                    if (gp.Option().Index == oVertical)  rotation = 90;
                    else if (gp.Option().Index == oAngle)
                    {
                        var gn = new GetNumber();
                        gn.SetCommandPrompt("Góc (độ)");
                        gn.SetDefaultNumber(45);
                        gn.Get();
                        // If the angle prompt is cancelled, rotation stays 0 from the reset above,
                        // so the line is horizontal.
                        if (gn.CommandResult() == Result.Success) rotation = gn.Number();
                    }
                }

                // Enter and cancel both end the loop, and the command still reports success. Lines
                // already added stay in the document, and the count may be 0.
                if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;

                var line = GeometryHelper.MakeInfiniteLine(gp.Point(), rotation, 1e6);
                doc.Objects.AddLine(line, attr);
                // Only lines actually added are counted, so the number reported at the end matches
                // the document.
                count++;
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"QConstLine: đã tạo {count} construction line.");
            return Result.Success;
        }
    }
}
