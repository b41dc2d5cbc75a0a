// Plain stand-in for the Rhino host API: surfaces, Breps (faces, edges, vertices) and extrusions.
// Planar faces from closed planar curves, extrusions of such curves and spheres are built with their faces,
// edges, vertices, area and volume. Brep booleans, shells (offset Breps), lofts, patches, edge surfaces and
// mesh-to-Brep are kernel operations that the stand-in does not perform: they return null (lofts an empty array).
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public enum EdgeAdjacency { None = 0, Naked = 1, Interior = 2, NonManifold = 3 }

    public enum LoftType { Normal = 0 }

    /// <summary>
    /// A surface patch of one of three kinds: a planar face bounded by a closed curve, a line or arc piece swept
    /// along a vector (an extrusion side), or a sphere.
    /// </summary>
    public class Surface : GeometryBase
    {
        internal enum Kind { Planar, Extruded, Spherical }

        internal Kind K;
        internal Curve Boundary;      // planar: the closed boundary
        internal Plane Frame;         // planar: its plane; spherical: centre and axes
        internal Seg Profile;         // extruded: the swept piece
        internal Vector3d Height;     // extruded: the sweep
        internal double Radius;       // spherical

        internal Surface() { }

        internal static Surface Planar(Curve boundary, Plane frame) => new Surface { K = Kind.Planar, Boundary = boundary.DuplicateCurve(), Frame = frame };
        internal static Surface Extruded(Seg profile, Vector3d height) => new Surface { K = Kind.Extruded, Profile = profile, Height = height };
        internal static Surface Spherical(Point3d center, double radius) =>
            new Surface { K = Kind.Spherical, Frame = new Plane(center, Vector3d.ZAxis), Radius = radius };

        internal void CopyFrom(Surface s) { K = s.K; Boundary = s.Boundary?.DuplicateCurve(); Frame = s.Frame; Profile = s.Profile; Height = s.Height; Radius = s.Radius; }

        public Interval Domain(int direction)
        {
            switch (K)
            {
                case Kind.Planar:
                    var pts = Boundary.Sample(64).Select(p => Frame.Local(p)).ToList();
                    return direction == 0 ? new Interval(pts.Min(p => p.X), pts.Max(p => p.X)) : new Interval(pts.Min(p => p.Y), pts.Max(p => p.Y));
                case Kind.Extruded:
                    return direction == 0 ? new Interval(0, 1) : new Interval(0, Height.Length);
                default:
                    return direction == 0 ? new Interval(0, 2 * Math.PI) : new Interval(-Math.PI / 2, Math.PI / 2);
            }
        }

        internal Point3d PointAt(double u, double v)
        {
            switch (K)
            {
                case Kind.Planar: return Frame.PointAt(u, v);
                case Kind.Extruded: return Profile.At(RhinoMath.Clamp(u, 0, 1)) + Height.Unit() * v;
                default:
                    return Frame.Origin + (Frame.XAxis * (Math.Cos(v) * Math.Cos(u)) + Frame.YAxis * (Math.Cos(v) * Math.Sin(u)) + Frame.ZAxis * Math.Sin(v)) * Radius;
            }
        }

        /// <summary>The surface normal (not flipped by a face's orientation).</summary>
        public Vector3d NormalAt(double u, double v)
        {
            switch (K)
            {
                case Kind.Planar: return Frame.ZAxis;
                case Kind.Extruded: return Vector3d.Cross(Profile.Tangent(RhinoMath.Clamp(u, 0, 1)), Height).Unit();
                default: return (PointAt(u, v) - Frame.Origin).Unit();
            }
        }

        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            var du = Domain(0); var dv = Domain(1);
            switch (K)
            {
                case Kind.Planar:
                    var l = Frame.Local(testPoint);
                    u = RhinoMath.Clamp(l.X, du.T0, du.T1); v = RhinoMath.Clamp(l.Y, dv.T0, dv.T1);
                    break;
                case Kind.Extruded:
                    var h = Height.Unit();
                    u = Profile.Closest(testPoint - h * ((testPoint - Profile.Start) * h));
                    v = RhinoMath.Clamp((testPoint - Profile.At(u)) * h, dv.T0, dv.T1);
                    break;
                default:
                    var q = Frame.Local(testPoint);
                    u = Math.Atan2(q.Y, q.X); if (u < 0) u += 2 * Math.PI;
                    v = Math.Atan2(q.Z, Math.Sqrt(q.X * q.X + q.Y * q.Y));
                    break;
            }
            return true;
        }

        /// <summary>A plane at a surface point: X along u, Z the surface normal.</summary>
        public bool FrameAt(double u, double v, out Plane frame)
        {
            var z = NormalAt(u, v);
            Vector3d x = K == Kind.Planar ? Frame.XAxis
                       : K == Kind.Extruded ? Profile.Tangent(RhinoMath.Clamp(u, 0, 1))
                       : (Frame.XAxis * -Math.Sin(u) + Frame.YAxis * Math.Cos(u)).Unit();
            frame = new Plane { Origin = PointAt(u, v), XAxis = x, ZAxis = z, YAxis = Vector3d.Cross(z, x).Unit() };
            return true;
        }

        /// <summary>A Brep holding this surface as its one face.</summary>
        public Brep ToBrep() => Brep.FromFace(this, false);

        internal double Area =>
            K == Kind.Planar ? AreaMassProperties.PlanarArea(Boundary, out _)
            : K == Kind.Extruded ? Profile.Length * Height.Length
            : 4 * Math.PI * Radius * Radius;

        internal Point3d Centroid
        {
            get
            {
                if (K == Kind.Spherical) return Frame.Origin;
                if (K == Kind.Planar) { AreaMassProperties.PlanarArea(Boundary, out var c); return c; }
                if (!Profile.IsArc) return Profile.At(0.5) + Height * 0.5;
                double half = Profile.Sweep / 2, mid = Profile.A0 + half;
                double d = half > 0 ? Profile.R * Math.Sin(half) / half : Profile.R;
                return Profile.P.PointAt(d * Math.Cos(mid), d * Math.Sin(mid)) + Height * 0.5;
            }
        }

        /// <summary>The integral of (P · n) over the surface with its natural normal, for volumes by the divergence theorem.</summary>
        internal double FluxOfPosition()
        {
            switch (K)
            {
                case Kind.Planar: return (Frame.Origin - Point3d.Origin) * Frame.ZAxis * Area;
                case Kind.Spherical: return Radius * Area;
                default:
                    if (!Profile.IsArc) return (Centroid - Point3d.Origin) * NormalAt(0.5, 0) * Area;
                    var s = Profile; var c = s.P.Origin - Point3d.Origin;
                    // Natural normal of a swept arc is the outward radius for a sweep along the arc's plane normal.
                    double sign = Vector3d.Cross(s.Tangent(0), Height) * ((s.Start - s.P.Origin)) >= 0 ? 1 : -1;
                    double integral = c * (s.P.XAxis * (Math.Sin(s.A1) - Math.Sin(s.A0)) - s.P.YAxis * (Math.Cos(s.A1) - Math.Cos(s.A0))) + s.R * s.Sweep;
                    return sign * Height.Length * s.R * integral;
            }
        }

        public override GeometryBase Duplicate() { var s = new Surface(); s.CopyFrom(this); return s; }

        public override bool Transform(Transform xform)
        {
            switch (K)
            {
                case Kind.Planar: Boundary.Transform(xform); Frame = Frame.Transformed(xform); break;
                case Kind.Extruded: Profile = Profile.Transformed(xform); Height = xform.Apply(Height); break;
                // Only the stretch of the frame's X axis sets the new radius, so a non-uniform
                // scale still leaves a sphere here, whereas a RhinoCommon surface would be
                // stretched by it.
                default: Radius *= xform.Apply(Frame.XAxis).Length; Frame = Frame.Transformed(xform); break;
            }
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            switch (K)
            {
                case Kind.Planar: return Boundary.GetBoundingBox(accurate);
                case Kind.Extruded:
                    var b = Profile.Box();
                    var box = b;
                    box.Union(new BoundingBox(b.Min + Height, b.Max + Height));
                    return box;
                default:
                    var r = new Vector3d(Radius, Radius, Radius);
                    return new BoundingBox(Frame.Origin - r, Frame.Origin + r);
            }
        }
    }

    public class BrepFace : Surface
    {
        internal BrepFace(Surface s, bool reversed) { CopyFrom(s); OrientationIsReversed = reversed; }

        /// <summary>True when the face's outward side is opposite to the surface normal.</summary>
        public bool OrientationIsReversed { get; internal set; }

        public Brep DuplicateFace(bool duplicateMeshes) => Brep.FromFace(this, OrientationIsReversed);

        public override GeometryBase Duplicate() => new BrepFace(this, OrientationIsReversed);

        public override bool Transform(Transform xform)
        {
            base.Transform(xform);
            if (xform.Determinant < 0 && K != Kind.Spherical) OrientationIsReversed = !OrientationIsReversed;
            return true;
        }
    }

    public class BrepEdge
    {
        internal BrepEdge(Curve curve, EdgeAdjacency valence) { EdgeCurve = curve; Valence = valence; }

        public Curve EdgeCurve { get; internal set; }
        /// <summary>Naked: on one face; Interior: shared by two faces.</summary>
        public EdgeAdjacency Valence { get; }
        /// <summary>The edge as its own curve; the stand-in's edges use the whole of their edge curve.</summary>
        public Curve DuplicateCurve() => EdgeCurve.DuplicateCurve();
    }

    public class BrepVertex
    {
        internal BrepVertex(Point3d location) { Location = location; }
        public Point3d Location { get; internal set; }
    }

    public class Brep : GeometryBase
    {
        internal readonly List<BrepFace> FaceItems = new List<BrepFace>();
        internal readonly List<BrepEdge> EdgeItems = new List<BrepEdge>();
        internal readonly List<BrepVertex> VertexItems = new List<BrepVertex>();
        internal bool Closed;

        internal Brep() { }

        public BrepFaceList Faces => new BrepFaceList(FaceItems);
        public BrepEdgeList Edges => new BrepEdgeList(EdgeItems);
        public BrepVertexList Vertices => new BrepVertexList(VertexItems);

        /// <summary>
        /// Validity here means only having at least one face, whereas RhinoCommon's IsValid checks
        /// the Brep's topology and geometry.
        /// </summary>
        public override bool IsValid => FaceItems.Count > 0;
        /// <summary>True for a closed Brep (a box, a capped extrusion, a sphere).</summary>
        public bool IsSolid => Closed;

        /// <summary>Enclosed volume of a solid (divergence theorem over its faces); 0 when not closed.</summary>
        public double GetVolume() =>
            Closed ? Math.Abs(FaceItems.Sum(f => (f.OrientationIsReversed ? -1 : 1) * f.FluxOfPosition()) / 3.0) : 0;

        internal double Area => FaceItems.Sum(f => f.Area);

        public Brep DuplicateBrep()
        {
            var b = new Brep { Closed = Closed };
            foreach (var f in FaceItems) b.FaceItems.Add(new BrepFace(f, f.OrientationIsReversed));
            foreach (var e in EdgeItems) b.EdgeItems.Add(new BrepEdge(e.EdgeCurve.DuplicateCurve(), e.Valence));
            foreach (var v in VertexItems) b.VertexItems.Add(new BrepVertex(v.Location));
            return b;
        }

        public override GeometryBase Duplicate() => DuplicateBrep();

        public override bool Transform(Transform xform)
        {
            foreach (var f in FaceItems) f.Transform(xform);
            foreach (var e in EdgeItems) e.EdgeCurve.Transform(xform);
            foreach (var v in VertexItems) v.Location = xform.Apply(v.Location);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var box = BoundingBox.Empty;
            foreach (var f in FaceItems) box.Union(f.GetBoundingBox(accurate));
            return box;
        }

        void AddEdge(Seg s, EdgeAdjacency valence) => EdgeItems.Add(new BrepEdge(Curve.FromSegs(new List<Seg> { s }, false), valence));

        /// <summary>The plane of a closed planar curve, its normal turned towards +Z where it can be; false when not planar.</summary>
        internal static bool PlaneOf(Curve curve, out Plane plane, out bool counterClockwise)
        {
            plane = Plane.WorldXY; counterClockwise = true;
            var pts = curve.Sample(64);
            var n = Vector3d.Zero;
            for (int i = 0; i < pts.Count; i++)
            {
                var a = pts[i] - Point3d.Origin; var b = pts[(i + 1) % pts.Count] - Point3d.Origin;
                n += Vector3d.Cross(a, b);
            }
            if (n.Length <= 1e-12) return false;
            var z = n.Unit();
            if (z.Z < -1e-12 || (Math.Abs(z.Z) <= 1e-12 && (z.Y < 0 || (z.Y == 0 && z.X < 0)))) { z = -z; counterClockwise = false; }
            plane = new Plane(curve.PointAtStart, z);
            double size = curve.GetBoundingBox(true).Diagonal.Length;
            var pl = plane;
            return pts.All(p => Math.Abs(pl.Local(p).Z) <= 1e-6 * (1 + size));
        }

        /// <summary>One planar face bounded by a closed planar curve; its edges are naked.</summary>
        internal static Brep FromPlanarCurve(Curve curve)
        {
            if (curve == null || !curve.IsClosed || !PlaneOf(curve, out var plane, out _)) return null;
            var b = new Brep();
            b.FaceItems.Add(new BrepFace(Surface.Planar(curve, plane), false));
            foreach (var s in curve.Segs) { b.AddEdge(s, EdgeAdjacency.Naked); b.VertexItems.Add(new BrepVertex(s.Start)); }
            return b;
        }

        /// <summary>A profile swept by a vector: one side face per piece, and caps when asked (a closed solid).</summary>
        internal static Brep FromExtrusion(Curve profile, Vector3d height, bool cap, Plane plane, bool counterClockwise)
        {
            var b = new Brep { Closed = cap && profile.IsClosed };
            bool up = height * plane.ZAxis > 0;
            bool sideReversed = counterClockwise != up;
            foreach (var s in profile.Segs) b.FaceItems.Add(new BrepFace(Surface.Extruded(s, height), sideReversed));
            if (b.Closed)
            {
                var top = profile.DuplicateCurve();
                top.Transform(Rhino.Geometry.Transform.Translation(height));
                var topPlane = plane; topPlane.Origin += height;
                b.FaceItems.Add(new BrepFace(Surface.Planar(profile, plane), up));
                b.FaceItems.Add(new BrepFace(Surface.Planar(top, topPlane), !up));
            }
            var rim = b.Closed ? EdgeAdjacency.Interior : EdgeAdjacency.Naked;
            var segs = profile.Segs;
            for (int i = 0; i < segs.Count; i++)
            {
                var s = segs[i];
                b.AddEdge(s, rim);
                b.AddEdge(s.Transformed(Rhino.Geometry.Transform.Translation(height)), rim);
                bool endSeam = !profile.IsClosed && i == 0;
                b.AddEdge(Seg.Line(s.Start, s.Start + height), endSeam ? EdgeAdjacency.Naked : EdgeAdjacency.Interior);
                b.VertexItems.Add(new BrepVertex(s.Start));
                b.VertexItems.Add(new BrepVertex(s.Start + height));
            }
            if (!profile.IsClosed)
            {
                var e = profile.PointAtEnd;
                b.AddEdge(Seg.Line(e, e + height), EdgeAdjacency.Naked);
                b.VertexItems.Add(new BrepVertex(e));
                b.VertexItems.Add(new BrepVertex(e + height));
            }
            return b;
        }

        /// <summary>A sphere: one face, its seam edge and the two poles.</summary>
        internal static Brep FromSphere(Point3d center, double radius)
        {
            var b = new Brep { Closed = true };
            var f = Surface.Spherical(center, radius);
            b.FaceItems.Add(new BrepFace(f, false));
            var seamPlane = new Plane { Origin = center, XAxis = f.Frame.XAxis, YAxis = f.Frame.ZAxis, ZAxis = -f.Frame.YAxis };
            b.AddEdge(new Seg { IsArc = true, P = seamPlane, R = radius, A0 = -Math.PI / 2, A1 = Math.PI / 2 }, EdgeAdjacency.Interior);
            b.VertexItems.Add(new BrepVertex(center - f.Frame.ZAxis * radius));
            b.VertexItems.Add(new BrepVertex(center + f.Frame.ZAxis * radius));
            return b;
        }

        /// <summary>A Brep of one face, with the edges around it.</summary>
        internal static Brep FromFace(Surface s, bool reversed)
        {
            if (s.K == Surface.Kind.Spherical) return FromSphere(s.Frame.Origin, s.Radius);
            if (s.K == Surface.Kind.Planar)
            {
                var pb = FromPlanarCurve(s.Boundary);
                if (pb != null) { pb.FaceItems[0] = new BrepFace(s, reversed); }
                return pb;
            }
            var b = new Brep();
            b.FaceItems.Add(new BrepFace(s, reversed));
            var p = s.Profile; var h = s.Height;
            var top = p.Transformed(Rhino.Geometry.Transform.Translation(h));
            b.AddEdge(p, EdgeAdjacency.Naked);
            b.AddEdge(Seg.Line(p.End, p.End + h), EdgeAdjacency.Naked);
            b.AddEdge(top.Reversed(), EdgeAdjacency.Naked);
            b.AddEdge(Seg.Line(p.Start + h, p.Start), EdgeAdjacency.Naked);
            foreach (var v in new[] { p.Start, p.End, p.End + h, p.Start + h }) b.VertexItems.Add(new BrepVertex(v));
            return b;
        }

        /// <summary>One planar face for each closed planar curve; null when there is none.</summary>
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            // The stub ignores tolerance and makes one separate face per closed planar curve, so
            // nested curves never become holes, unlike RhinoCommon, which joins loops into faces
            // with holes.
            var r = inputLoops.Select(FromPlanarCurve).Where(b => b != null).ToArray();
            return r.Length == 0 ? null : r;
        }

        // Kernel operations that the stand-in does not perform.
        public static Brep[] CreateBooleanUnion(IEnumerable<Brep> breps, double tolerance) => null;
        public static Brep[] CreateBooleanIntersection(Brep firstBrep, Brep secondBrep, double tolerance) => null;
        public static Brep[] CreateBooleanIntersection(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance) => null;
        public static Brep[] CreateBooleanDifference(IEnumerable<Brep> firstBrep, IEnumerable<Brep> secondBrep, double tolerance) => null;
        public static Brep CreateFromMesh(Mesh mesh, bool trimmedTriangles) => null;
        public static Brep CreateEdgeSurface(IEnumerable<Curve> curves) => null;
        public static Brep CreatePatch(IEnumerable<GeometryBase> geometry, Surface startingSurface, double tolerance) => null;
        public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed) => new Brep[0];

        public static Brep[] CreateOffsetBrep(Brep brep, double distance, bool solid, bool extend, double tolerance, out Brep[] outBlends, out Brep[] outWalls)
        {
            outBlends = new Brep[0];
            outWalls = new Brep[0];
            return null;
        }
    }

    /// <summary>A closed planar curve swept straight along its plane's normal, capped or not.</summary>
    public class Extrusion : GeometryBase
    {
        /// <summary>
        /// In this stub, Extrusion derives from GeometryBase rather than from Surface as in
        /// RhinoCommon, so a test or pattern match on Surface does not catch an extrusion here.
        /// </summary>
        Curve _profile;
        Vector3d _height;
        bool _cap;

        Extrusion() { }

        /// <summary>Extrudes a planar curve by a height along its plane's normal (towards +Z for a curve in a world-XY plane); null when the curve is not planar, or open with caps.</summary>
        public static Extrusion Create(Curve planarCurve, double height, bool cap)
        {
            if (planarCurve == null || Math.Abs(height) <= RhinoMath.ZeroTolerance || (cap && !planarCurve.IsClosed)) return null;
            if (!Brep.PlaneOf(planarCurve, out var plane, out _)) return null;
            return new Extrusion { _profile = planarCurve.DuplicateCurve(), _height = plane.ZAxis * height, _cap = cap };
        }

        public Brep ToBrep()
        {
            Brep.PlaneOf(_profile, out var plane, out bool ccw);
            return Brep.FromExtrusion(_profile, _height, _cap, plane, ccw);
        }

        public override GeometryBase Duplicate() => new Extrusion { _profile = _profile.DuplicateCurve(), _height = _height, _cap = _cap };

        public override bool Transform(Transform xform)
        {
            _profile.Transform(xform);
            _height = xform.Apply(_height);
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var b = _profile.GetBoundingBox(accurate);
            var box = b;
            box.Union(new BoundingBox(b.Min + _height, b.Max + _height));
            return box;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : IEnumerable<BrepFace>
    {
        readonly List<BrepFace> _items;
        internal BrepFaceList(List<BrepFace> items) { _items = items; }
        public int Count => _items.Count;
        public BrepFace this[int index] => _items[index];
        public IEnumerator<BrepFace> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepEdgeList : IEnumerable<BrepEdge>
    {
        readonly List<BrepEdge> _items;
        internal BrepEdgeList(List<BrepEdge> items) { _items = items; }
        public int Count => _items.Count;
        public BrepEdge this[int index] => _items[index];
        public IEnumerator<BrepEdge> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepVertexList : IEnumerable<BrepVertex>
    {
        readonly List<BrepVertex> _items;
        internal BrepVertexList(List<BrepVertex> items) { _items = items; }
        public int Count => _items.Count;
        public BrepVertex this[int index] => _items[index];
        public IEnumerator<BrepVertex> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
