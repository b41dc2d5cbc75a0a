/*
 * Places numbered balloons one after another until the user presses Enter or cancels. Each picked
 * point gets a circle, a centred number and an optional leader line, all on the BOM layer. The
 * running number is a static field, so it persists between runs unless the user resets it at the
 * start.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdQTag : Command
    {
        static int _tagCounter = 1;
        public override string EnglishName => "QTag";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var attrs = new ObjectAttributes { LayerIndex = LayerHelper.BOM(doc) };
            // Text height is radius*0.9, which is 4.5 for this radius of 5.
            double radius = 5.0;

            var goStart = new GetOption();
            goStart.SetCommandPrompt("Bắt đầu đánh số balloon:");
            goStart.AddOption("Continue");
            int optReset = goStart.AddOption("ResetFrom1");
            goStart.Get();
            // ResetFrom1 restarts at 1. Continue or no choice keeps the count.
            if (goStart.Option()?.Index == optReset) _tagCounter = 1;

            while (true)
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt($"Điểm balloon #{_tagCounter} (Enter kết thúc)");
                gp.AcceptNothing(true);
                gp.Get();

                // AcceptNothing makes Enter return Result.Nothing, which ends the loop like any
                // other result that is not Success.
                if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;

                var location = gp.Point();

                // Draw circle
                doc.Objects.AddCircle(new Circle(location, radius), attrs);

                // Draw number text
                var txt = DimHelper.MakeText(_tagCounter.ToString(),
                    new Point3d(location.X, location.Y, 0), radius * 0.9,
                    Rhino.Geometry.TextJustification.MiddleCenter);
                doc.Objects.AddText(txt, attrs);

                // Leader điểm tiếp theo (optional)
                var gpLeader = new GetPoint();
                gpLeader.SetCommandPrompt("Điểm leader (Enter=bỏ qua)");
                gpLeader.AcceptNothing(true);
                gpLeader.DrawLineFromPoint(location, true);
                gpLeader.Get();
                // The leader is a straight line from the balloon centre to the picked point.
                // Pressing Enter draws no leader but still advances the number.
                if (gpLeader.CommandResult() == Result.Success)
                {
                    doc.Objects.AddLine(new Line(location, gpLeader.Point()), attrs);
                }

                _tagCounter++;
            }

            doc.Views.Redraw();
            // Reports _tagCounter - 1, the last number used. Continuing from 4 and placing two
            // balloons prints 5.
            RhinoApp.WriteLine($"QTag: đã đánh {_tagCounter - 1} balloon.");
            return Result.Success;
        }
    }
}
