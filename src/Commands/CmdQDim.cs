/*
 * Adds an overall width dimension and height dimension around the combined box of the selected
 * objects. Both are drawn on the dimension layer at Z=0.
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
    public class CmdQDim : Command
    {
        public override string EnglishName => "QDim";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn objects cần dimension");
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var bbox = GeometryHelper.GetBBox(go.Objects());
            // An invalid box ends the command with Failure before anything is added.
            if (!bbox.IsValid) { RhinoApp.WriteLine("Không lấy được BBox."); return Result.Failure; }

            // Offset of the dimension lines from the box. The width dimension sits 20 below Min.Y
            // and the height dimension 20 left of Min.X, both measured from the Min corner.
            double gap = 20.0;
            var attrs = new ObjectAttributes { LayerIndex = LayerHelper.Dim(doc) };

            // Dim ngang
            var dimH = DimHelper.MakeLinearDim(
                new Point3d(bbox.Min.X, bbox.Min.Y, 0),
                new Point3d(bbox.Max.X, bbox.Min.Y, 0),
                new Point3d(bbox.Min.X, bbox.Min.Y - gap, 0), doc);
            // MakeLinearDim can yield null. That dimension is then skipped, and the other one is
            // still added.
            if (dimH != null) doc.Objects.AddLinearDimension(dimH, attrs);

            // Dim dọc
            var dimV = DimHelper.MakeLinearDim(
                new Point3d(bbox.Min.X, bbox.Min.Y, 0),
                new Point3d(bbox.Min.X, bbox.Max.Y, 0),
                new Point3d(bbox.Min.X - gap, bbox.Min.Y, 0), doc);
            if (dimV != null) doc.Objects.AddLinearDimension(dimV, attrs);

            doc.Views.Redraw();
            RhinoApp.WriteLine($"QDim: W={bbox.Diagonal.X:F2}  H={bbox.Diagonal.Y:F2}");
            return Result.Success;
        }
    }
}
