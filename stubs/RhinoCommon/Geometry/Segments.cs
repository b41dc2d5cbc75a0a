// Plain stand-in for the Rhino host API: the line and arc pieces every stand-in curve is made of (internal).
namespace Rhino.Geometry
{
    /// <summary>
    /// One piece of a curve: a straight segment A→B, or an arc of radius R in plane P (centre P.Origin)
    /// from angle A0 to A1 (A1 &gt; A0). Its own parameter s runs 0..1, proportional to length.
    /// </summary>
    internal struct Seg
    {
        public bool IsArc;
        public Point3d A, B;
        public Plane P;
        public double R, A0, A1;

        public static Seg Line(Point3d a, Point3d b) => new Seg { A = a, B = b };
        public static Seg FromArc(Arc arc) => new Seg { IsArc = true, P = arc.Plane, R = arc.Radius, A0 = arc.AngleDomain.T0, A1 = arc.AngleDomain.T1 };

        public static List<Seg> Lines(IList<Point3d> pts)
        {
            var list = new List<Seg>();
            for (int i = 0; i + 1 < pts.Count; i++)
                if (pts[i].DistanceTo(pts[i + 1]) > RhinoMath.ZeroTolerance) list.Add(Line(pts[i], pts[i + 1]));
            return list;
        }

        public Arc Arc => new Arc(P, R, new Interval(A0, A1));
        public double Sweep => A1 - A0;
        public bool IsFullCircle => IsArc && Sweep >= 2 * Math.PI - 1e-9;

        double Angle(double s) => A0 + s * (A1 - A0);
        Point3d OnCircle(double a) => P.PointAt(R * Math.Cos(a), R * Math.Sin(a));

        public Point3d At(double s) => IsArc ? OnCircle(Angle(s)) : A + (B - A) * s;
        public Point3d Start => At(0);
        public Point3d End => At(1);
        public double Length => IsArc ? R * Sweep : A.DistanceTo(B);

        public Vector3d Tangent(double s)
        {
            if (!IsArc) return (B - A).Unit();
            double a = Angle(s);
            return (P.XAxis * -Math.Sin(a) + P.YAxis * Math.Cos(a)).Unit();
        }

        public Seg Reversed()
        {
            if (!IsArc) return Line(B, A);
            var p = new Plane { Origin = P.Origin, XAxis = P.XAxis, YAxis = -P.YAxis, ZAxis = -P.ZAxis };
            return new Seg { IsArc = true, P = p, R = R, A0 = -A1, A1 = -A0 };
        }

        public Seg Sub(double s0, double s1)
        {
            if (!IsArc) return Line(At(s0), At(s1));
            var r = this;
            r.A0 = Angle(s0);
            r.A1 = Angle(s1);
            return r;
        }

        public Seg Transformed(Transform x)
        {
            if (!IsArc) return Line(x.Apply(A), x.Apply(B));
            var r = this;
            r.R = R * x.Apply(P.XAxis).Length;
            r.P = P.Transformed(x);
            return r;
        }

        /// <summary>Parameter of the closest point on this piece.</summary>
        public double Closest(Point3d p)
        {
            if (!IsArc)
            {
                var d = B - A;
                double dd = d * d;
                return dd <= 0 ? 0 : RhinoMath.Clamp((p - A) * d / dd, 0, 1);
            }
            var l = P.Local(p);
            if (Math.Abs(l.X) + Math.Abs(l.Y) <= RhinoMath.ZeroTolerance) return 0;
            double s = AngleParam(Math.Atan2(l.Y, l.X));
            if (s >= 0) return s;
            return p.DistanceTo(Start) <= p.DistanceTo(End) ? 0 : 1;
        }

        /// <summary>The parameter (0..1) at which the arc reaches a polar angle, or -1 when the angle is outside it.</summary>
        public double AngleParam(double angle)
        {
            double a = angle;
            while (a < A0 - 1e-12) a += 2 * Math.PI;
            while (a > A0 + 2 * Math.PI) a -= 2 * Math.PI;
            if (a > A1 + 1e-12) return -1;
            return Sweep <= 0 ? 0 : RhinoMath.Clamp((a - A0) / Sweep, 0, 1);
        }

        /// <summary>Points along the piece, both ends included; arcs get about perCircle points per turn.</summary>
        public IEnumerable<Point3d> Sample(int perCircle)
        {
            if (!IsArc) { yield return A; yield return B; yield break; }
            int n = Math.Max(2, (int)Math.Ceiling(Sweep / (2 * Math.PI) * perCircle));
            for (int i = 0; i <= n; i++) yield return At((double)i / n);
        }

        public BoundingBox Box()
        {
            if (!IsArc) return BoundingBox.Of(new[] { A, B });
            var pts = new List<Point3d> { Start, End };
            // Extremes of each world coordinate on the full circle, kept where they fall inside the arc.
            var x = P.XAxis; var y = P.YAxis;
            foreach (var (cx, cy) in new[] { (x.X, y.X), (x.Y, y.Y), (x.Z, y.Z) })
            {
                if (Math.Abs(cx) + Math.Abs(cy) <= 1e-15) continue;
                double a = Math.Atan2(cy, cx);
                foreach (var t in new[] { a, a + Math.PI })
                    if (AngleParam(t) >= 0) pts.Add(OnCircle(t));
            }
            return BoundingBox.Of(pts);
        }
    }

    /// <summary>Small intersection routines between pieces (internal).</summary>
    internal static class SegMath
    {
        /// <summary>Closest approach of two infinite lines p+s*u and q+t*v; false when parallel.</summary>
        public static bool LineLine(Point3d p, Vector3d u, Point3d q, Vector3d v, out double s, out double t)
        {
            var w = p - q;
            double a = u * u, b = u * v, c = v * v, d = u * w, e = v * w;
            double den = a * c - b * b;
            s = t = 0;
            if (Math.Abs(den) <= 1e-14 * a * c) return false;
            s = (b * e - c * d) / den;
            t = (a * e - b * d) / den;
            return true;
        }

        /// <summary>
        /// Where the infinite line p+s*u meets a piece: pairs of (s on the line, parameter on the piece).
        /// </summary>
        public static List<(double s, double t)> LineHits(Point3d p, Vector3d u, Seg seg, double tol)
        {
            var hits = new List<(double, double)>();
            if (!seg.IsArc)
            {
                var v = seg.B - seg.A;
                if (LineLine(p, u, seg.A, v, out double s, out double t))
                {
                    if (t >= -1e-9 && t <= 1 + 1e-9 && (p + u * s).DistanceTo(seg.A + v * t) <= tol)
                        hits.Add((s, RhinoMath.Clamp(t, 0, 1)));
                }
                return hits;
            }
            var pl = seg.P;
            var lp = pl.Local(p);
            var lu = new Vector3d(u * pl.XAxis, u * pl.YAxis, u * pl.ZAxis);
            var cands = new List<double>();
            if (Math.Abs(lu.Z) <= 1e-9 * lu.Length)
            {
                if (Math.Abs(lp.Z) > tol) return hits;
                // In the arc's plane: solve |lp + s*lu| = R in 2D.
                double a = lu.X * lu.X + lu.Y * lu.Y, b = 2 * (lp.X * lu.X + lp.Y * lu.Y), c = lp.X * lp.X + lp.Y * lp.Y - seg.R * seg.R;
                double disc = b * b - 4 * a * c;
                if (a <= 0) return hits;
                if (disc < 0)
                {
                    double sm = -b / (2 * a);   // tangent within tolerance
                    var q = new Point3d(lp.X + lu.X * sm, lp.Y + lu.Y * sm, 0);
                    if (Math.Abs(Math.Sqrt(q.X * q.X + q.Y * q.Y) - seg.R) <= tol) cands.Add(sm);
                }
                else
                {
                    double r = Math.Sqrt(disc);
                    cands.Add((-b - r) / (2 * a));
                    if (r > 0) cands.Add((-b + r) / (2 * a));
                }
            }
            else
            {
                double s = -lp.Z / lu.Z;   // crosses the arc's plane
                var q = new Point3d(lp.X + lu.X * s, lp.Y + lu.Y * s, 0);
                if (Math.Abs(Math.Sqrt(q.X * q.X + q.Y * q.Y) - seg.R) <= tol) cands.Add(s);
            }
            foreach (var s in cands)
            {
                double ang = Math.Atan2(lp.Y + lu.Y * s, lp.X + lu.X * s);
                double t = seg.AngleParam(ang);
                if (t >= 0) hits.Add((s, t));
            }
            return hits;
        }

        /// <summary>Points where two pieces cross: pairs of parameters (on a, on b); overlaps of collinear lines are flagged.</summary>
        public static List<(double ta, double tb, bool overlap)> SegSeg(Seg a, Seg b, double tol)
        {
            var r = new List<(double, double, bool)>();
            if (!a.IsArc)
            {
                var u = a.B - a.A;
                if (!b.IsArc && IsCollinear(a, b, tol))
                {
                    double uu = u * u;
                    double t0 = (b.A - a.A) * u / uu, t1 = (b.B - a.A) * u / uu;
                    double lo = Math.Max(0, Math.Min(t0, t1)), hi = Math.Min(1, Math.Max(t0, t1));
                    if (hi - lo > 1e-12) r.Add((lo, b.Closest(a.At(lo)), true));
                    else if (Math.Abs(hi - lo) <= 1e-12) r.Add((lo, b.Closest(a.At(lo)), false));
                    return r;
                }
                foreach (var (s, t) in LineHits(a.A, u, b, tol))
                    if (s >= -1e-9 && s <= 1 + 1e-9) r.Add((RhinoMath.Clamp(s, 0, 1), t, false));
                return r;
            }
            if (!b.IsArc)
            {
                foreach (var (tb, ta, ov) in SegSeg(b, a, tol)) r.Add((ta, tb, ov));
                return r;
            }
            // Two arcs: only when they lie in one plane.
            var n1 = a.P.ZAxis; var n2 = b.P.ZAxis;
            if (Vector3d.Cross(n1, n2).Length > 1e-9 || Math.Abs((b.P.Origin - a.P.Origin) * n1) > tol) return r;
            var d = b.P.Origin - a.P.Origin;
            double dist = d.Length;
            if (dist <= 1e-12) return r;   // concentric: no crossing points
            double x = (dist * dist + a.R * a.R - b.R * b.R) / (2 * dist);
            double h2 = a.R * a.R - x * x;
            if (h2 < -tol * a.R) return r;
            double h = Math.Sqrt(Math.Max(0, h2));
            var ex = d / dist;
            var ey = Vector3d.Cross(n1, ex);
            foreach (var sg in h > 1e-12 ? new[] { 1.0, -1.0 } : new[] { 1.0 })
            {
                var p = a.P.Origin + ex * x + ey * (h * sg);
                var la = a.P.Local(p); var lb = b.P.Local(p);
                double ta = a.AngleParam(Math.Atan2(la.Y, la.X)), tb = b.AngleParam(Math.Atan2(lb.Y, lb.X));
                if (ta >= 0 && tb >= 0) r.Add((ta, tb, false));
            }
            return r;
        }

        static bool IsCollinear(Seg a, Seg b, double tol)
        {
            var u = (a.B - a.A).Unit();
            double Off(Point3d p) { var w = p - a.A; return (w - u * (w * u)).Length; }
            return Off(b.A) <= tol && Off(b.B) <= tol;
        }
    }
}
