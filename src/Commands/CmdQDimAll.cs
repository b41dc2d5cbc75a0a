/*
 * Dimensions each selected object's own bounding box with a width dimension and a height
 * dimension, while gathering the extents of those objects into one overall box. When more than one
 * object was selected, a further width dimension spans that overall box. It is placed twice as far
 * below as the per-object dimensions.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdQDimAll : Command
    {
        public override string EnglishName => "QDimAll";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn tất cả objects cần dimension");
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var attrs = new ObjectAttributes { LayerIndex = LayerHelper.Dim(doc) };
            double gap = 25.0;
            double minX = double.MaxValue, maxX = double.MinValue;
            double minY = double.MaxValue, maxY = double.MinValue;

            foreach (var objRef in go.Objects())
            {
                var geom = objRef.Geometry();
                // Objects with no geometry get an empty box, which fails IsValid and is skipped.
                var bb = geom?.GetBoundingBox(true) ?? BoundingBox.Empty;
                if (!bb.IsValid) continue;
                double w = bb.Diagonal.X, h = bb.Diagonal.Y;
                // Objects under 0.1 in both width and height, such as 0.05 by 0.08, are skipped
                // and are also left out of the overall extents.
                if (w < 0.1 && h < 0.1) continue;

                // Dim dài từng item
                var dh = DimHelper.MakeLinearDim(
                    new Point3d(bb.Min.X, bb.Min.Y, 0), new Point3d(bb.Max.X, bb.Min.Y, 0),
                    new Point3d(bb.Min.X, bb.Min.Y - gap, 0), doc);
                if (dh != null) doc.Objects.AddLinearDimension(dh, attrs);

                var dv = DimHelper.MakeLinearDim(
                    new Point3d(bb.Min.X, bb.Min.Y, 0), new Point3d(bb.Min.X, bb.Max.Y, 0),
                    new Point3d(bb.Min.X - gap, bb.Min.Y, 0), doc);
                if (dv != null) doc.Objects.AddLinearDimension(dv, attrs);

                // Cập nhật tổng bbox
                minX = Math.Min(minX, bb.Min.X); maxX = Math.Max(maxX, bb.Max.X);
                minY = Math.Min(minY, bb.Min.Y); maxY = Math.Max(maxY, bb.Max.Y);
            }

            // Dim tổng thể nếu nhiều items
            if (go.ObjectCount > 1 && minX < double.MaxValue)
            {
                var dOverall = DimHelper.MakeLinearDim(
                    new Point3d(minX, minY, 0), new Point3d(maxX, minY, 0),
                    new Point3d(minX, minY - gap * 2, 0), doc);
                if (dOverall != null) doc.Objects.AddLinearDimension(dOverall, attrs);
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"QDimAll: {go.ObjectCount} objects dimensioned.");
            return Result.Success;
        }
    }
}
