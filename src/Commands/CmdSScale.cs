/*
 * Scales one or more picked objects uniformly about the centre of the box that
 * GeometryHelper.GetBBox gives for the selection. The factor comes either from a percentage or
 * from a target width or height compared with that box's X or Y size. The box and its centre are
 * fixed before any prompt.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    /// <summary>SScale — scale objects theo bbox center hoặc percentage.</summary>
    public class CmdSScale : Command
    {
        public override string EnglishName => "SScale";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn objects cần scale");
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var bbox = GeometryHelper.GetBBox(go.Objects());
            var center = bbox.Center;

            // Option: percentage or target size
            var gopt = new GetOption();
            gopt.SetCommandPrompt("Scale theo:");
            int opPct = gopt.AddOption("Percent");
            int opW = gopt.AddOption("TargetWidth");
            int opH = gopt.AddOption("TargetHeight");
            gopt.Get();

            // The factor stays 1.0 when the option or number prompt is cancelled or the box size
            // is 0. In that case the command applies an identity scale and still reports success.
            double scaleFactor = 1.0;
            if (gopt.Option()?.Index == opPct)
            {
                var gn = new GetNumber();
                gn.SetCommandPrompt("% scale (100 = giữ nguyên)");
                gn.SetDefaultNumber(100);
                gn.Get();
                // 150 gives a factor of 1.5; 100 leaves sizes unchanged.
                if (gn.CommandResult() == Result.Success) scaleFactor = gn.Number() / 100.0;
            }
            else if (gopt.Option()?.Index == opW)
            {
                var gn = new GetNumber();
                gn.SetCommandPrompt("Chiều rộng đích");
                gn.SetDefaultNumber(bbox.Diagonal.X);
                gn.Get();
                // A box 40 wide with a target of 50 gives 1.25, and because the scale is uniform
                // the height and depth grow by 1.25 too. The default is the current width, so
                // pressing Enter keeps the factor at 1. The zero check avoids dividing by 0.
                if (gn.CommandResult() == Result.Success && bbox.Diagonal.X > 0)
                    scaleFactor = gn.Number() / bbox.Diagonal.X;
            }
            else if (gopt.Option()?.Index == opH)
            {
                var gn = new GetNumber();
                gn.SetCommandPrompt("Chiều cao đích");
                gn.SetDefaultNumber(bbox.Diagonal.Y);
                gn.Get();
                if (gn.CommandResult() == Result.Success && bbox.Diagonal.Y > 0)
                    scaleFactor = gn.Number() / bbox.Diagonal.Y;
            }

            var tr = Transform.Scale(center, scaleFactor);
            foreach (var objRef in go.Objects())
                doc.Objects.Transform(objRef.ObjectId, tr, deleteOriginal: true);
            doc.Views.Redraw();
            RhinoApp.WriteLine($"SScale: x{scaleFactor:F4} từ tâm bbox");
            return Result.Success;
        }
    }
}
