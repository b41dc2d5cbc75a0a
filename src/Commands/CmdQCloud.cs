/*
 * Draws a revision cloud around the bounding box of one or more selected objects and adds it on a
 * "REVISION" layer. A selection that gives no valid box, or no cloud, ends the command with
 * failure.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdQCloud : Command
    {
        public override string EnglishName => "QCloud";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn objects cần đánh dấu revision cloud");
            go.EnablePreSelect(true, true);
            // At least one object is needed; a maximum of 0 puts no upper limit on the count.
            // Objects already selected are accepted.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var bb = GeometryHelper.GetBBox(go.Objects());
            if (!bb.IsValid) return Result.Failure;

            var cloud = GeometryHelper.MakeRevisionCloud(bb, 8.0);
            if (cloud == null) return Result.Failure;

            var attr = new Rhino.DocObjects.ObjectAttributes
            {
                LayerIndex = LayerHelper.GetOrCreate(doc, "REVISION", System.Drawing.Color.FromArgb(255, 80, 0))
            };
            doc.Objects.AddCurve(cloud, attr);
            doc.Views.Redraw();
            RhinoApp.WriteLine("QCloud: revision cloud đã tạo.");
            return Result.Success;
        }
    }
}
