// Plain stand-in for the Rhino host API: the plane (origin and three orthonormal axes).
namespace Rhino.Geometry
{
    public struct Plane
    {
        /// <summary>A plane through a point with the given normal; the X axis is chosen as Rhino does (world X where possible).</summary>
        public Plane(Point3d origin, Vector3d normal)
        {
            var z = normal.Unit();
            Vector3d x;
            if (Math.Abs(z.Z) > 1.0 - 1e-12) x = Vector3d.XAxis;
            else x = Vector3d.Cross(Vector3d.ZAxis, z).Unit();
            Origin = origin; ZAxis = z; XAxis = x; YAxis = Vector3d.Cross(z, x).Unit();
        }

        /// <summary>A plane through a point spanned by two directions (the Y direction is made perpendicular to X).</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            var x = xDirection.Unit();
            var z = Vector3d.Cross(x, yDirection).Unit();
            Origin = origin; XAxis = x; ZAxis = z; YAxis = Vector3d.Cross(z, x).Unit();
        }

        /// <summary>A plane through three points: origin, a point on the X axis, a point on the XY side.</summary>
        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }

        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }

        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
        public static Plane WorldYZ => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.YAxis, YAxis = Vector3d.ZAxis, ZAxis = Vector3d.XAxis };
        public static Plane WorldZX => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.ZAxis, YAxis = Vector3d.XAxis, ZAxis = Vector3d.YAxis };

        internal bool IsValid => ZAxis.Length > 0.5 && XAxis.Length > 0.5 && YAxis.Length > 0.5 && Origin.IsValid;

        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

        /// <summary>The point's coordinates in this plane (x, y and height above it).</summary>
        internal Point3d Local(Point3d p) { var d = p - Origin; return new Point3d(d * XAxis, d * YAxis, d * ZAxis); }

        public Point3d ClosestPoint(Point3d testPoint)
        {
            var l = Local(testPoint);
            return PointAt(l.X, l.Y);
        }

        internal Plane Transformed(Transform xform)
        {
            var o = xform.Apply(Origin);
            var x = xform.Apply(XAxis).Unit();
            var y = xform.Apply(YAxis);
            var z = Vector3d.Cross(x, y).Unit();
            return new Plane { Origin = o, XAxis = x, ZAxis = z, YAxis = Vector3d.Cross(z, x).Unit() };
        }
    }
}
