// Plain stand-in for the Rhino host API: intersections (curve/curve for line and arc pieces).
// Brep/Brep, Brep/plane and mesh/ray intersections are kernel operations that the stand-in does not perform:
// they return false (with null results) or a negative distance.
namespace Rhino.Geometry.Intersect
{
    public class IntersectionEvent
    {
        internal IntersectionEvent(double parameterA, Point3d pointA, bool overlap) { ParameterA = parameterA; PointA = pointA; IsOverlap = overlap; }

        public double ParameterA { get; }
        public Point3d PointA { get; }
        public bool IsOverlap { get; }
    }

    public class CurveIntersections : IEnumerable<IntersectionEvent>
    {
        readonly List<IntersectionEvent> _events;
        internal CurveIntersections(List<IntersectionEvent> events) { _events = events; }

        public int Count => _events.Count;
        public IntersectionEvent this[int index] => _events[index];
        public IEnumerator<IntersectionEvent> GetEnumerator() => _events.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class Intersection
    {
        /// <summary>Crossing points of two curves (and overlaps of collinear straight pieces), ordered along curve A.</summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var events = new List<IntersectionEvent>();
            if (curveA == null || curveB == null) return new CurveIntersections(events);
            double tol = Math.Max(tolerance, 1e-9);
            for (int i = 0; i < curveA.Segs.Count; i++)
                for (int j = 0; j < curveB.Segs.Count; j++)
                    foreach (var (ta, _, overlap) in SegMath.SegSeg(curveA.Segs[i], curveB.Segs[j], tol))
                    {
                        var p = curveA.Segs[i].At(ta);
                        if (events.Any(e => e.PointA.DistanceTo(p) <= tol)) continue;   // joints shared by two pieces
                        events.Add(new IntersectionEvent(i + ta, p, overlap));
                    }
            return new CurveIntersections(events.OrderBy(e => e.ParameterA).ToList());
        }

        // Kernel operations that the stand-in does not perform.
        public static bool BrepBrep(Brep brepA, Brep brepB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = null;
            intersectionPoints = null;
            return false;
        }

        public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = null;
            intersectionPoints = null;
            return false;
        }

        public static double MeshRay(Mesh mesh, Ray3d ray) => -1.0;
    }
}
