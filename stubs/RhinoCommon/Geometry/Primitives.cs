// Plain stand-in for the Rhino host API: lines, polylines, circles, arcs, ellipses, rectangles, spheres, rays.
namespace Rhino.Geometry
{
    public struct Line
    {
        public Line(Point3d from, Point3d to) { From = from; To = to; }

        public Point3d From { get; set; }
        public Point3d To { get; set; }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(new[] { Seg.Line(From, To) }, false);
    }

    /// <summary>An ordered list of points; closed when the last point repeats the first.</summary>
    public class Polyline : List<Point3d>
    {
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        public bool IsClosed => Count >= 4 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;

        public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);

        /// <summary>Removes points closer than the tolerance to the point before them (the end points stay); returns how many went.</summary>
        public int DeleteShortSegments(double tolerance)
        {
            if (Count < 3) return 0;
            var kept = new List<Point3d> { this[0] };
            for (int i = 1; i < Count - 1; i++)
                if (this[i].DistanceTo(kept[kept.Count - 1]) > tolerance) kept.Add(this[i]);
            var last = this[Count - 1];
            if (kept.Count > 1 && last.DistanceTo(kept[kept.Count - 1]) <= tolerance) kept.RemoveAt(kept.Count - 1);
            kept.Add(last);
            int removed = Count - kept.Count;
            Clear();
            AddRange(kept);
            return removed;
        }
    }

    public struct Circle
    {
        /// <summary>A circle in a plane parallel to world XY.</summary>
        public Circle(Point3d center, double radius)
        {
            var p = Plane.WorldXY;
            p.Origin = center;
            Plane = p;
            Radius = radius;
        }

        internal Circle(Plane plane, double radius) { Plane = plane; Radius = radius; }

        public Plane Plane { get; set; }
        public double Radius { get; set; }
        public Point3d Center => Plane.Origin;
    }

    public struct Arc
    {
        /// <summary>The arc that starts at one point, passes through a second and ends at a third.</summary>
        public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
        {
            Plane = Plane.WorldXY; Radius = 0; AngleDomain = new Interval(0, 0);
            var a = pointOnInterior - startPoint;
            var b = endPoint - startPoint;
            var n = Vector3d.Cross(a, b);
            double nn = n * n;
            if (nn <= 1e-20 * (a * a) * (b * b)) return;   // collinear: invalid arc
            // Circumcentre of the three points.
            var toCenter = (Vector3d.Cross(n, a) * (b * b) + Vector3d.Cross(b, n) * (a * a)) / (2 * nn);
            var center = startPoint + toCenter;
            var x = (startPoint - center).Unit();
            var z = n.Unit();
            var y = Vector3d.Cross(z, x);
            Plane = new Plane { Origin = center, XAxis = x, YAxis = y, ZAxis = z };
            Radius = toCenter.Length;
            var e = endPoint - center;
            double angle = Math.Atan2(e * y, e * x);
            if (angle <= 0) angle += 2 * Math.PI;
            AngleDomain = new Interval(0, angle);
        }

        /// <summary>The part of a circle from angle 0 to the given angle (radians).</summary>
        public Arc(Circle circle, double angleRadians) : this(circle, new Interval(0, angleRadians)) { }

        /// <summary>The part of a circle between two angles (radians).</summary>
        public Arc(Circle circle, Interval angleIntervalRadians)
        {
            Plane = circle.Plane;
            Radius = circle.Radius;
            AngleDomain = angleIntervalRadians;
        }

        internal Arc(Plane plane, double radius, Interval angles) { Plane = plane; Radius = radius; AngleDomain = angles; }

        public Plane Plane { get; set; }
        public double Radius { get; set; }
        public Interval AngleDomain { get; set; }
        public Point3d Center => Plane.Origin;
        public double AngleDegrees => RhinoMath.ToDegrees(AngleDomain.Length);

        public bool IsValid => Radius > RhinoMath.ZeroTolerance && AngleDomain.Length > RhinoMath.ZeroTolerance
                               && AngleDomain.Length <= 2 * Math.PI + RhinoMath.ZeroTolerance && Plane.IsValid;

        public NurbsCurve ToNurbsCurve() => IsValid ? new NurbsCurve(new[] { Seg.FromArc(this) }, false) : null;
    }

    public struct Ellipse
    {
        public Ellipse(Plane plane, double radius1, double radius2) { Plane = plane; Radius1 = radius1; Radius2 = radius2; }

        public Plane Plane { get; set; }
        public double Radius1 { get; set; }
        public double Radius2 { get; set; }

        /// <summary>The ellipse as a closed curve through finely sampled points.</summary>
        public NurbsCurve ToNurbsCurve()
        {
            const int n = 2048;
            var pts = new List<Point3d>();
            for (int i = 0; i <= n; i++)
            {
                double a = 2 * Math.PI * (i % n) / n;
                pts.Add(Plane.PointAt(Radius1 * Math.Cos(a), Radius2 * Math.Sin(a)));
            }
            return new NurbsCurve(Seg.Lines(pts), true);
        }
    }

    public struct Rectangle3d
    {
        /// <summary>The rectangle in a plane with two opposite corners (projected to the plane).</summary>
        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
        {
            var a = plane.Local(cornerA);
            var b = plane.Local(cornerB);
            var p = plane;
            p.Origin = plane.PointAt(a.X, a.Y);
            Plane = p;
            X = new Interval(0, b.X - a.X);
            Y = new Interval(0, b.Y - a.Y);
        }

        public Plane Plane { get; set; }
        public Interval X { get; set; }
        public Interval Y { get; set; }

        /// <summary>The four corners and the first again.</summary>
        public Polyline ToPolyline() => new Polyline(new[]
        {
            Plane.PointAt(X.T0, Y.T0), Plane.PointAt(X.T1, Y.T0), Plane.PointAt(X.T1, Y.T1),
            Plane.PointAt(X.T0, Y.T1), Plane.PointAt(X.T0, Y.T0),
        });
    }

    public struct Sphere
    {
        public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }

        public Point3d Center { get; set; }
        public double Radius { get; set; }

        /// <summary>The sphere as a closed Brep with one face.</summary>
        public Brep ToBrep() => Radius > 0 ? Brep.FromSphere(Center, Radius) : null;
    }

    public struct Ray3d
    {
        public Ray3d(Point3d position, Vector3d direction) { Position = position; Direction = direction; }

        public Point3d Position { get; set; }
        public Vector3d Direction { get; set; }
    }
}
