// Plain stand-in for the Rhino host API: geometry base class and curves (line, polyline, arc, NURBS, poly curves).
// Every curve is kept as a chain of line and arc pieces (a spline as a polyline through its points). Curve
// booleans are kernel operations that the stand-in does not perform: they return an empty array; so are offsets,
// extensions and splits of smooth (freeform) curves, which return null.
namespace Rhino.Geometry
{
    public enum CurveEnd { None = 0, Start = 1, End = 2, Both = 3 }

    /// <summary>
    /// Only Line is declared here, while RhinoCommon's CurveExtensionStyle also has Arc and Smooth;
    /// Extend in this stub ignores its style argument and always extends straight along the end
    /// tangent.
    /// </summary>
    public enum CurveExtensionStyle { Line = 0 }

    /// <summary>
    /// Only None and Sharp are declared here, while RhinoCommon's CurveOffsetCornerStyle also has
    /// Round, Smooth and Chamfer.
    /// </summary>
    public enum CurveOffsetCornerStyle { None = 0, Sharp = 1 }

    public enum PointContainment { Unset = 0, Inside = 1, Outside = 2, Coincident = 3 }

    public abstract class GeometryBase
    {
        /// <summary>
        /// The base always reports true here, whatever the object holds; in RhinoCommon, IsValid
        /// checks the object, and only Curve overrides it in this stub.
        /// </summary>
        public virtual bool IsValid => true;
        public abstract GeometryBase Duplicate();
        public abstract bool Transform(Transform xform);
        public abstract BoundingBox GetBoundingBox(bool accurate);

        /// <summary>The box in the plane's own coordinates: along its X, Y and Z axes.</summary>
        public BoundingBox GetBoundingBox(Plane plane)
        {
            var g = Duplicate();
            return g.Transform(Rhino.Geometry.Transform.WorldToPlane(plane)) ? g.GetBoundingBox(true) : BoundingBox.Empty;
        }

        public bool Rotate(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter) =>
            Transform(Rhino.Geometry.Transform.Rotation(angleRadians, rotationAxis, rotationCenter));
    }

    public class Curve : GeometryBase
    {
        internal List<Seg> Segs = new List<Seg>();
        /// <summary>Made as a smooth curve (spline, ellipse): not reported as a polyline.</summary>
        internal bool Smooth;

        internal Curve() { }
        internal Curve(IEnumerable<Seg> segs, bool smooth) { Segs = segs.ToList(); Smooth = smooth; }

        /// <summary>The plainest curve type for a chain of pieces.</summary>
        internal static Curve FromSegs(List<Seg> segs, bool smooth)
        {
            if (segs.Count == 0) return null;
            if (smooth) return new NurbsCurve(segs, true);
            if (segs.Count == 1) return segs[0].IsArc ? new ArcCurve(segs[0]) : (Curve)new LineCurve(segs[0].A, segs[0].B);
            if (segs.All(s => !s.IsArc)) return new PolylineCurve(segs);
            return new PolyCurve(segs);
        }

        // The parameter runs 0..n over the n pieces; piece i covers i..i+1.
        int Piece(double t, out double s)
        {
            int i = (int)Math.Floor(t);
            i = Math.Max(0, Math.Min(Segs.Count - 1, i));
            s = RhinoMath.Clamp(t - i, 0, 1);
            return i;
        }

        public override bool IsValid => Segs.Count > 0 && GetLength() > RhinoMath.ZeroTolerance && Segs.All(s => s.Start.IsValid && s.End.IsValid);
        public Point3d PointAtStart => Segs.Count == 0 ? Point3d.Unset : Segs[0].Start;
        public Point3d PointAtEnd => Segs.Count == 0 ? Point3d.Unset : Segs[Segs.Count - 1].End;
        public bool IsClosed => Segs.Count > 0 && PointAtStart.DistanceTo(PointAtEnd) <= 1e-8 * (1 + GetLength());

        public double GetLength() => Segs.Sum(s => s.Length);

        public Point3d PointAt(double t) { int i = Piece(t, out double s); return Segs.Count == 0 ? Point3d.Unset : Segs[i].At(s); }
        public Vector3d TangentAt(double t) { int i = Piece(t, out double s); return Segs.Count == 0 ? Vector3d.Zero : Segs[i].Tangent(s); }

        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = 0;
            if (Segs.Count == 0) return false;
            double best = double.MaxValue;
            for (int i = 0; i < Segs.Count; i++)
            {
                double s = Segs[i].Closest(testPoint);
                double d = testPoint.DistanceTo(Segs[i].At(s));
                if (d < best) { best = d; t = i + s; }
            }
            return true;
        }

        /// <summary>The parameter at a given arc length from the start.</summary>
        public bool LengthParameter(double segmentLength, out double t)
        {
            t = 0;
            double total = GetLength();
            if (Segs.Count == 0 || segmentLength < -1e-9 || segmentLength > total * (1 + 1e-9) + 1e-9) return false;
            double run = 0;
            for (int i = 0; i < Segs.Count; i++)
            {
                double l = Segs[i].Length;
                if (segmentLength <= run + l || i == Segs.Count - 1)
                {
                    t = i + (l > 0 ? RhinoMath.Clamp((segmentLength - run) / l, 0, 1) : 0);
                    return true;
                }
                run += l;
            }
            return false;
        }

        internal List<Seg> SubSegs(double t0, double t1)
        {
            var r = new List<Seg>();
            for (int i = Math.Max(0, (int)Math.Floor(t0)); i < Segs.Count && i < t1; i++)
            {
                double s0 = Math.Max(0, t0 - i), s1 = Math.Min(1, t1 - i);
                if (s1 - s0 > 1e-12) r.Add(Segs[i].Sub(s0, s1));
            }
            return r;
        }

        /// <summary>Cuts the curve at the parameters; a closed curve is cut into as many pieces as parameters.</summary>
        public Curve[] Split(IEnumerable<double> t)
        {
            if (Smooth) return null;   // freeform: a kernel operation
            double n = Segs.Count;
            const double eps = 1e-9;
            var ts = t.Select(x => IsClosed && Math.Abs(x - n) <= eps ? 0 : x)
                      .Where(x => x >= -eps && x <= n + eps).OrderBy(x => x).ToList();
            var cuts = new List<double>();
            foreach (var x in ts) if (cuts.Count == 0 || x - cuts[cuts.Count - 1] > eps) cuts.Add(Math.Max(0, x));
            var pieces = new List<List<Seg>>();
            if (!IsClosed)
            {
                cuts = cuts.Where(x => x > eps && x < n - eps).ToList();
                if (cuts.Count == 0) return null;
                var b = new List<double> { 0 }; b.AddRange(cuts); b.Add(n);
                for (int i = 0; i + 1 < b.Count; i++) pieces.Add(SubSegs(b[i], b[i + 1]));
            }
            else
            {
                if (cuts.Count == 0) return null;
                for (int i = 0; i + 1 < cuts.Count; i++) pieces.Add(SubSegs(cuts[i], cuts[i + 1]));
                var wrap = SubSegs(cuts[cuts.Count - 1], n);
                if (cuts[0] > eps) wrap.AddRange(SubSegs(0, cuts[0]));
                pieces.Add(wrap);
            }
            return pieces.Where(p => p.Count > 0).Select(p => FromSegs(p, Smooth)).ToArray();
        }

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            if (Smooth || Segs.Count == 0 || Segs.Any(s => s.IsArc)) return false;
            var pts = new List<Point3d> { Segs[0].A };
            pts.AddRange(Segs.Select(s => s.B));
            polyline = new Polyline(pts);
            return true;
        }

        public bool TryGetArc(out Arc arc)
        {
            arc = new Arc();
            if (Segs.Count != 1 || !Segs[0].IsArc) return false;
            arc = Segs[0].Arc;
            return true;
        }

        public bool TryGetCircle(out Circle circle)
        {
            circle = new Circle();
            if (Segs.Count != 1 || !Segs[0].IsFullCircle) return false;
            var s = Segs[0];
            var x = s.P.XAxis * Math.Cos(s.A0) + s.P.YAxis * Math.Sin(s.A0);
            circle = new Circle(new Plane { Origin = s.P.Origin, XAxis = x, ZAxis = s.P.ZAxis, YAxis = Vector3d.Cross(s.P.ZAxis, x) }, s.R);
            return true;
        }

        /// <summary>
        /// Offsets the curve in a plane by a distance; positive distances go to the right of the curve's direction
        /// (outwards for a counter-clockwise closed curve). Corners between straight pieces are kept sharp.
        /// </summary>
        public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            // The cornerStyle argument is ignored: corners between straight pieces always come out
            // sharp, and gaps beside arcs are bridged with straight pieces, whereas RhinoCommon
            // builds the corner style it is given.
            if (Segs.Count == 0 || Smooth) return null;   // freeform: a kernel operation
            var n = plane.ZAxis;
            var off = new List<Seg>();
            foreach (var s in Segs)
            {
                if (s.IsArc)
                {
                    double r = s.R + distance * (s.P.ZAxis * n >= 0 ? 1 : -1);
                    if (r <= RhinoMath.ZeroTolerance) return null;
                    var o = s; o.R = r; off.Add(o);
                }
                else
                {
                    var side = Vector3d.Cross(s.B - s.A, n).Unit() * distance;
                    off.Add(Seg.Line(s.A + side, s.B + side));
                }
            }
            bool closed = IsClosed;
            int m = off.Count;
            // Sharp corners: neighbouring straight pieces are cut or extended to meet.
            for (int i = 0; i < (closed ? m : m - 1); i++)
            {
                int j = (i + 1) % m;
                if (off[i].IsArc || off[j].IsArc || i == j) continue;
                if (SegMath.LineLine(off[i].A, off[i].B - off[i].A, off[j].A, off[j].B - off[j].A, out double sa, out _))
                {
                    var p = off[i].A + (off[i].B - off[i].A) * sa;
                    off[i] = Seg.Line(off[i].A, p);
                    off[j] = Seg.Line(p, off[j].B);
                }
            }
            // Any gap left (at an arc) is bridged by a straight piece.
            var result = new List<Seg>();
            double gapTol = Math.Max(tolerance, 1e-9);
            for (int i = 0; i < m; i++)
            {
                result.Add(off[i]);
                if (i + 1 < m || closed)
                {
                    var next = off[(i + 1) % m];
                    if (off[i].End.DistanceTo(next.Start) > gapTol && (i + 1 < m || m > 1)) result.Add(Seg.Line(off[i].End, next.Start));
                }
            }
            var c = FromSegs(result, Smooth);
            return c == null ? null : new[] { c };
        }

        /// <summary>
        /// Extends the chosen ends in a straight line, along the end tangent, to the nearest boundary it meets;
        /// null when no end reaches a boundary.
        /// </summary>
        public Curve Extend(CurveEnd side, CurveExtensionStyle style, IEnumerable<GeometryBase> geometry)
        {
            if (Segs.Count == 0 || IsClosed || Smooth) return null;   // freeform: a kernel operation
            var targets = geometry.OfType<Curve>().Where(c => !ReferenceEquals(c, this)).SelectMany(c => c.Segs).ToList();
            var segs = new List<Seg>(Segs);
            bool any = false;
            double tol = 1e-6 * (1 + GetBoundingBox(true).Diagonal.Length);

            bool Reach(Point3d from, Vector3d dir, out Point3d hit)
            {
                double best = double.MaxValue;
                foreach (var tg in targets)
                    foreach (var (s, _) in SegMath.LineHits(from, dir, tg, tol))
                        if (s > 1e-9 && s < best) best = s;
                hit = from + dir * best;
                return best < double.MaxValue;
            }

            if ((side & CurveEnd.Start) != 0 && Reach(PointAtStart, -TangentAt(0), out var ps))
            {
                if (!segs[0].IsArc) segs[0] = Seg.Line(ps, segs[0].B); else segs.Insert(0, Seg.Line(ps, PointAtStart));
                any = true;
            }
            if ((side & CurveEnd.End) != 0 && Reach(PointAtEnd, TangentAt(Segs.Count), out var pe))
            {
                int k = segs.Count - 1;
                if (!segs[k].IsArc) segs[k] = Seg.Line(segs[k].A, pe); else segs.Add(Seg.Line(PointAtEnd, pe));
                any = true;
            }
            return any ? FromSegs(segs, Smooth) : null;
        }

        /// <summary>Closes an open curve whose ends are within the tolerance (0 = any gap) by moving or bridging its end.</summary>
        public bool MakeClosed(double tolerance)
        {
            if (IsClosed) return true;
            if (Segs.Count == 0 || (tolerance > 0 && PointAtStart.DistanceTo(PointAtEnd) > tolerance)) return false;
            var chain = new List<Seg>(Segs);
            if (chain.Count == 1 && !chain[0].IsArc) return false;
            CloseUp(chain);
            Segs = chain;
            return IsClosed;
        }

        /// <summary>Whether a point lies inside, outside or on a closed curve, seen in a plane.</summary>
        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed) return PointContainment.Unset;
            var q = plane.Local(testPoint);
            // The test runs on a polygon sampled from the curve, with about 256 points per full
            // turn of an arc, so a point just inside an arc's bulge can fall outside the chords;
            // RhinoCommon tests against the curve itself.
            var poly = Sample(256).Select(p => plane.Local(p)).ToList();
            ClosestPoint(testPoint, out double t);
            var onCurve = plane.Local(PointAt(t));
            if (Math.Sqrt((onCurve.X - q.X) * (onCurve.X - q.X) + (onCurve.Y - q.Y) * (onCurve.Y - q.Y)) <= tolerance)
                return PointContainment.Coincident;
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                var a = poly[i]; var b = poly[j];
                if ((a.Y > q.Y) != (b.Y > q.Y) && q.X < (b.X - a.X) * (q.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
            }
            return inside ? PointContainment.Inside : PointContainment.Outside;
        }

        /// <summary>Points along the whole curve (arcs with about perCircle points per turn), without repeats at joints.</summary>
        internal List<Point3d> Sample(int perCircle)
        {
            var pts = new List<Point3d>();
            foreach (var s in Segs)
                foreach (var p in s.Sample(perCircle))
                    if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(p) > 1e-12) pts.Add(p);
            return pts;
        }

        public Curve DuplicateCurve()
        {
            var c = (Curve)MemberwiseClone();
            c.Segs = new List<Seg>(Segs);
            return c;
        }

        public override GeometryBase Duplicate() => DuplicateCurve();

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Segs.Count; i++) Segs[i] = Segs[i].Transformed(xform);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var box = BoundingBox.Empty;
            foreach (var s in Segs) box.Union(s.Box());
            return box;
        }

        /// <summary>Joins curves that meet end to end within the tolerance; pieces are reversed as needed.</summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            var pool = inputCurves.Where(c => c != null && c.Segs.Count > 0).ToList();
            var result = new List<Curve>();
            double tol = Math.Max(joinTolerance, 1e-9);
            while (pool.Count > 0)
            {
                var first = pool[0];
                pool.RemoveAt(0);
                var chain = new List<Seg>(first.Segs);
                bool smooth = first.Smooth;
                bool Closed() => chain[0].Start.DistanceTo(chain[chain.Count - 1].End) <= tol;
                while (!first.IsClosed && !Closed())
                {
                    int found = -1;
                    for (int k = 0; k < pool.Count && found < 0; k++)
                    {
                        var c = pool[k];
                        if (c.IsClosed) continue;
                        var fwd = c.Segs;
                        var rev = Enumerable.Reverse(c.Segs).Select(s => s.Reversed()).ToList();
                        var end = chain[chain.Count - 1].End; var start = chain[0].Start;
                        if (end.DistanceTo(c.PointAtStart) <= tol) Append(chain, fwd);
                        else if (end.DistanceTo(c.PointAtEnd) <= tol) Append(chain, rev);
                        else if (start.DistanceTo(c.PointAtEnd) <= tol) Prepend(chain, fwd);
                        else if (start.DistanceTo(c.PointAtStart) <= tol) Prepend(chain, rev);
                        else continue;
                        found = k;
                        smooth |= c.Smooth;
                    }
                    if (found < 0) break;
                    pool.RemoveAt(found);
                }
                if (!first.IsClosed && chain.Count > 1 && Closed()) CloseUp(chain);
                result.Add(FromSegs(chain, smooth));
            }
            return result.ToArray();
        }

        // Adds pieces after the chain, moving a straight end so the joint is exact.
        static void Append(List<Seg> chain, List<Seg> more)
        {
            var end = chain[chain.Count - 1].End;
            var m = new List<Seg>(more);
            Meet(chain, chain.Count - 1, m, 0, end);
            chain.AddRange(m);
        }

        static void Prepend(List<Seg> chain, List<Seg> more)
        {
            var m = new List<Seg>(more);
            var start = chain[0].Start;
            var last = m[m.Count - 1];
            if (!last.IsArc) m[m.Count - 1] = Seg.Line(last.A, start);
            else if (last.End.DistanceTo(start) > 1e-12) m.Add(Seg.Line(last.End, start));
            chain.InsertRange(0, m);
        }

        static void Meet(List<Seg> chain, int ci, List<Seg> m, int mi, Point3d at)
        {
            var s = m[mi];
            if (!s.IsArc) m[mi] = Seg.Line(at, s.B);
            else if (s.Start.DistanceTo(at) > 1e-12)
            {
                var c = chain[ci];
                if (!c.IsArc) chain[ci] = Seg.Line(c.A, s.Start);
                else m.Insert(mi, Seg.Line(at, s.Start));
            }
        }

        static void CloseUp(List<Seg> chain)
        {
            var start = chain[0].Start;
            int k = chain.Count - 1;
            var last = chain[k];
            if (last.End.DistanceTo(start) <= 1e-12) return;
            if (!last.IsArc) chain[k] = Seg.Line(last.A, start);
            else if (!chain[0].IsArc) chain[0] = Seg.Line(last.End, chain[0].B);
            else chain.Add(Seg.Line(last.End, start));
        }

        /// <summary>A curve through the points: here the polyline through them (a smooth curve when degree &gt; 1).</summary>
        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree)
        {
            var segs = Seg.Lines(points.ToList());
            return segs.Count == 0 ? null : new NurbsCurve(segs, degree > 1);
        }

        /// <summary>The curve projected straight onto a plane (arcs in parallel planes stay arcs).</summary>
        public static Curve ProjectToPlane(Curve curve, Plane plane)
        {
            if (curve == null || curve.Segs.Count == 0) return null;
            var segs = new List<Seg>();
            bool smooth = curve.Smooth;
            foreach (var s in curve.Segs)
            {
                if (s.IsArc && Vector3d.Cross(s.P.ZAxis, plane.ZAxis).Length <= 1e-9)
                {
                    var p = s.P; p.Origin = plane.ClosestPoint(p.Origin);
                    var a = s; a.P = p; segs.Add(a);
                }
                else if (s.IsArc)
                {
                    // An arc that is tilted to the plane becomes a polyline through 128 projected
                    // sample points per turn and is flagged smooth, whereas in RhinoCommon its
                    // projection is the exact ellipse.
                    segs.AddRange(Seg.Lines(s.Sample(128).Select(plane.ClosestPoint).ToList()));
                    smooth = true;
                }
                else if (plane.ClosestPoint(s.A).DistanceTo(plane.ClosestPoint(s.B)) > RhinoMath.ZeroTolerance)
                    segs.Add(Seg.Line(plane.ClosestPoint(s.A), plane.ClosestPoint(s.B)));
            }
            for (int i = 1; i < segs.Count; i++)   // pieces that shrank to nothing leave no gaps
                if (!segs[i].IsArc && segs[i].A.DistanceTo(segs[i - 1].End) > 1e-12) segs[i] = Seg.Line(segs[i - 1].End, segs[i].B);
            return FromSegs(segs, smooth);
        }

        // Curve booleans are kernel operations that the stand-in does not perform.
        public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance) => new Curve[0];
        public static Curve[] CreateBooleanDifference(Curve curveA, Curve curveB, double tolerance) => new Curve[0];
        public static Curve[] CreateBooleanIntersection(Curve curveA, Curve curveB, double tolerance) => new Curve[0];
    }

    public class LineCurve : Curve
    {
        public LineCurve(Line line) : this(line.From, line.To) { }
        public LineCurve(Point3d from, Point3d to) : base(new[] { Seg.Line(from, to) }, false) { }
    }

    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points) : base(Seg.Lines(points.ToList()), false) { }
        internal PolylineCurve(List<Seg> segs) : base(segs, false) { }
    }

    public class ArcCurve : Curve
    {
        public ArcCurve(Arc arc) : base(new[] { Seg.FromArc(arc) }, false) { }
        public ArcCurve(Circle circle) : this(new Arc(circle, 2 * Math.PI)) { }
        internal ArcCurve(Seg seg) : base(new[] { seg }, false) { }

        public Arc Arc => Segs.Count == 1 && Segs[0].IsArc ? Segs[0].Arc : new Arc();
        public bool IsCompleteCircle => Segs.Count == 1 && Segs[0].IsFullCircle;
    }

    /// <summary>Here a NURBS curve keeps the pieces of the shape it was made from.</summary>
    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Seg> segs, bool smooth) : base(segs, smooth) { }
    }

    public class PolyCurve : Curve
    {
        internal PolyCurve(IEnumerable<Seg> segs) : base(segs, false) { }
    }
}
