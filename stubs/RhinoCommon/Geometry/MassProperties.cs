// Plain stand-in for the Rhino host API: area and centroid of closed planar curves, surfaces and Breps.
namespace Rhino.Geometry
{
    public class AreaMassProperties
    {
        AreaMassProperties(double area, Point3d centroid) { Area = area; Centroid = centroid; }

        public double Area { get; }
        public Point3d Centroid { get; }

        /// <summary>Area enclosed by a closed planar curve; null when the curve is open or not planar.</summary>
        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed) return null;
            double a = PlanarArea(closedPlanarCurve, out var c);
            return a > 0 ? new AreaMassProperties(a, c) : null;
        }

        public static AreaMassProperties Compute(Surface surface) =>
            surface == null ? null : new AreaMassProperties(surface.Area, surface.Centroid);

        public static AreaMassProperties Compute(Brep brep)
        {
            if (brep == null || brep.FaceItems.Count == 0) return null;
            double area = brep.Area;
            var c = Vector3d.Zero;
            foreach (var f in brep.FaceItems) c += (f.Centroid - Point3d.Origin) * f.Area;
            return new AreaMassProperties(area, area > 0 ? Point3d.Origin + c / area : brep.GetBoundingBox(true).Center);
        }

        /// <summary>
        /// Area of a closed planar curve by Green's theorem in its plane (exact for line and arc pieces) and its
        /// centroid from a fine polygon; 0 when the curve is not planar.
        /// </summary>
        internal static double PlanarArea(Curve curve, out Point3d centroid)
        {
            centroid = curve.PointAtStart;
            if (!Brep.PlaneOf(curve, out var plane, out _)) return 0;
            double twice = 0;
            foreach (var s in curve.Segs)
            {
                if (!s.IsArc)
                {
                    var a = plane.Local(s.A); var b = plane.Local(s.B);
                    twice += a.X * b.Y - b.X * a.Y;
                    continue;
                }
                var c = plane.Local(s.P.Origin);
                var x = new Vector3d(s.P.XAxis * plane.XAxis, s.P.XAxis * plane.YAxis, 0);
                var y = new Vector3d(s.P.YAxis * plane.XAxis, s.P.YAxis * plane.YAxis, 0);
                double dsin = Math.Sin(s.A1) - Math.Sin(s.A0), dcos = Math.Cos(s.A1) - Math.Cos(s.A0);
                twice += s.R * (c.X * (x.Y * dcos + y.Y * dsin) - c.Y * (x.X * dcos + y.X * dsin))
                       + s.R * s.R * (x.X * y.Y - x.Y * y.X) * s.Sweep;
            }
            // Centroid of the polygon through finely sampled points.
            var pts = curve.Sample(720).Select(p => plane.Local(p)).ToList();
            double A = 0, cx = 0, cy = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                var p = pts[i]; var q = pts[(i + 1) % pts.Count];
                double cr = p.X * q.Y - q.X * p.Y;
                A += cr; cx += (p.X + q.X) * cr; cy += (p.Y + q.Y) * cr;
            }
            if (Math.Abs(A) > 1e-300) centroid = plane.PointAt(cx / (3 * A), cy / (3 * A));
            return Math.Abs(twice) / 2;
        }
    }
}
