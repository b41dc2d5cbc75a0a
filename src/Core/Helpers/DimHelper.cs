/*
 * Builds Rhino annotation objects from points: an aligned linear dimension, a flat text entity and
 * a two-point leader. The dimension and leader take the document's current dimension style. Every
 * helper only returns a new object and never adds it to the document.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;

namespace RhinoTool.Core.Helpers
{
    public static class DimHelper
    {
        // --- Linear Dimension 생성 ---
        public static LinearDimension MakeLinearDim(Point3d p1, Point3d p2, Point3d offsetPt, RhinoDoc doc)
        {
            // World XY is the dimension plane and its X axis is the horizontal reference. offsetPt
            // places the dimension line between p1 and p2, and the final 0 is the in-plane
            // rotation.
            return LinearDimension.Create(
                AnnotationType.Aligned,
                doc.DimStyles.Current,
                Plane.WorldXY,
                Vector3d.XAxis,
                p1, p2, offsetPt, 0);
        }

        // --- Text 생성 ---
        public static TextEntity MakeText(string text, Point3d position,
            double height = 3.5, TextJustification justify = TextJustification.BottomLeft)
        {
            return new TextEntity
            {
                PlainText = text,
                Plane = new Plane(position, Vector3d.ZAxis),
                TextHeight = height,
                Justification = justify
            };
        }

        // --- Leader 생성 ---
        public static Leader MakeLeader(Point3d tip, Point3d textPt, string text, RhinoDoc doc)
        {
            // The leader runs from tip to textPt. Its plane is anchored at textPt with a Z normal,
            // so the label lies flat and parallel to world XY.
            var pts = new Point3d[] { tip, textPt };
            var plane = new Plane(textPt, Vector3d.ZAxis);
            // Rhino 8 API: Leader.Create(text, plane, dimstyle, points[])
            return Leader.Create(text, plane, doc.DimStyles.Current, pts);
        }
    }
}
