// Plain stand-in for the Rhino host API: text, dimensions, leaders, hatches, text dots, points and block instances.
// Each keeps what it was made with (plane, text, points, height, boundary).
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Flags]
    public enum TextJustification
    {
        None = 0,
        Left = 1,
        Center = 2,
        Bottom = 65536,
        Middle = 131072,
        BottomLeft = Bottom | Left,
        MiddleLeft = Middle | Left,
        MiddleCenter = Middle | Center,
    }

    public enum AnnotationType { Aligned = 1 }

    public abstract class AnnotationBase : GeometryBase
    {
        public string PlainText { get; set; } = "";
        public Plane Plane { get; set; } = Plane.WorldXY;

        /// <summary>The points that place the annotation.</summary>
        internal virtual IEnumerable<Point3d> Anchors => new[] { Plane.Origin };
        internal virtual void TransformAnchors(Transform xform) { }

        public override bool Transform(Transform xform)
        {
            Plane = Plane.Transformed(xform);
            TransformAnchors(xform);
            return true;
        }

        /// <summary>
        /// The stub's box spans only the anchor points, so the size and extent of the text are left
        /// out, unlike RhinoCommon, whose annotation boxes include the drawn text.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Of(Anchors);

        public override GeometryBase Duplicate() => (GeometryBase)MemberwiseClone();
    }

    public class TextEntity : AnnotationBase
    {
        public double TextHeight { get; set; } = 1.0;
        public TextJustification Justification { get; set; } = TextJustification.BottomLeft;
    }

    public class LinearDimension : AnnotationBase
    {
        Point3d _p1, _p2, _line;
        internal DimensionStyle Style { get; private set; }

        /// <summary>A dimension between two points with its dimension line through a third; the style is kept as given.</summary>
        public static LinearDimension Create(AnnotationType dimtype, DimensionStyle dimStyle, Plane plane, Vector3d horizontal,
                                             Point3d defpoint1, Point3d defpoint2, Point3d dimlinepoint, double rotationInPlane)
        {
            // The stub ignores dimtype, horizontal and rotationInPlane, whereas RhinoCommon uses
            // them to orient and measure the dimension.
            if (defpoint1.DistanceTo(defpoint2) <= RhinoMath.ZeroTolerance) return null;
            var d = new LinearDimension { Plane = plane, _p1 = defpoint1, _p2 = defpoint2, _line = dimlinepoint, Style = dimStyle };
            d.PlainText = defpoint1.DistanceTo(defpoint2).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            return d;
        }

        internal override IEnumerable<Point3d> Anchors => new[] { _p1, _p2, _line };

        internal override void TransformAnchors(Transform xform)
        {
            _p1 = xform.Apply(_p1); _p2 = xform.Apply(_p2); _line = xform.Apply(_line);
        }
    }

    public class Leader : AnnotationBase
    {
        Point3d[] _points = new Point3d[0];
        internal DimensionStyle Style { get; private set; }

        /// <summary>A leader through the points (the arrow at the first) with its text.</summary>
        public static Leader Create(string text, Plane plane, DimensionStyle dimstyle, Point3d[] points)
        {
            if (points == null || points.Length < 2) return null;
            return new Leader { PlainText = text ?? "", Plane = plane, Style = dimstyle, _points = (Point3d[])points.Clone() };
        }

        internal override IEnumerable<Point3d> Anchors => _points;

        internal override void TransformAnchors(Transform xform) => _points = _points.Select(xform.Apply).ToArray();

        public override GeometryBase Duplicate()
        {
            var l = (Leader)MemberwiseClone();
            l._points = (Point3d[])_points.Clone();
            return l;
        }
    }

    public class Hatch : GeometryBase
    {
        Curve _boundary;
        int _patternIndex;
        double _rotation, _scale;

        /// <summary>One hatch for each closed curve, keeping its pattern, rotation and scale.</summary>
        public static Hatch[] Create(IEnumerable<Curve> curves, int hatchPatternIndex, double rotationRadians, double scale, double tolerance) =>
            curves.Where(c => c != null && c.IsClosed)
                  .Select(c => new Hatch { _boundary = c.DuplicateCurve(), _patternIndex = hatchPatternIndex, _rotation = rotationRadians, _scale = scale })
                  .ToArray();

        public override GeometryBase Duplicate() => new Hatch { _boundary = _boundary.DuplicateCurve(), _patternIndex = _patternIndex, _rotation = _rotation, _scale = _scale };
        public override bool Transform(Transform xform) => _boundary.Transform(xform);
        public override BoundingBox GetBoundingBox(bool accurate) => _boundary.GetBoundingBox(accurate);
    }

    public class TextDot : GeometryBase
    {
        public TextDot(string text, Point3d location) { Text = text; Point = location; }

        public string Text { get; set; }
        public Point3d Point { get; set; }

        public override GeometryBase Duplicate() => new TextDot(Text, Point);
        public override bool Transform(Transform xform) { Point = xform.Apply(Point); return true; }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Point, Point);
    }

    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }

        public Point3d Location { get; set; }

        public override GeometryBase Duplicate() => new Point(Location);
        public override bool Transform(Transform xform) { Location = xform.Apply(Location); return true; }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Location, Location);
    }

    /// <summary>A placed block: the definition's id and the transform that places it.</summary>
    public class InstanceReferenceGeometry : GeometryBase
    {
        public InstanceReferenceGeometry(Guid instanceDefinitionId, Transform transform) { ParentIdefId = instanceDefinitionId; Xform = transform; }

        public Guid ParentIdefId { get; }
        public Transform Xform { get; private set; }

        public override GeometryBase Duplicate() => new InstanceReferenceGeometry(ParentIdefId, Xform);
        public override bool Transform(Transform xform) { Xform = xform * Xform; return true; }
        /// <summary>The box of the definition's geometry, placed by the instance's transform.</summary>
        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var defs = RhinoDoc.ActiveDoc.InstanceDefinitions;
            var idef = Enumerable.Range(0, defs.Count).Select(i => defs[i]).FirstOrDefault(d => d.Id == ParentIdefId);
            var box = BoundingBox.Empty;
            foreach (var g in idef?.GeometryList ?? new List<GeometryBase>())
            {
                var placed = g.Duplicate();
                if (placed.Transform(Xform)) box.Union(placed.GetBoundingBox(accurate));
            }
            return box;
        }
    }
}
