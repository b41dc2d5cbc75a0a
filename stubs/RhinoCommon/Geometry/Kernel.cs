// Plain stand-in for the Rhino host API: unrolling and hidden-line drawings.
// Both are kernel operations that the stand-in does not perform: Unroller.PerformUnroll returns empty arrays
// and HiddenLineDrawing.Compute returns null.
using Rhino.Display;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public class Unroller
    {
        public Unroller(Brep brep) { }

        public double AbsoluteTolerance { get; set; }

        public Brep[] PerformUnroll(out Curve[] unrolledCurves, out Point3d[] unrolledPoints, out TextDot[] unrolledDots)
        {
            unrolledCurves = new Curve[0];
            unrolledPoints = new Point3d[0];
            unrolledDots = new TextDot[0];
            return new Brep[0];
        }
    }

    public class HiddenLineDrawingParameters
    {
        public double AbsoluteTolerance { get; set; }
        public bool IncludeHiddenCurves { get; set; }
        public bool IncludeTangentEdges { get; set; }

        public bool SetViewport(ViewportInfo viewport) => viewport != null;
        /// <summary>
        /// AddGeometry here only checks for null and keeps nothing, so the geometry, xform and tag
        /// are all dropped; RhinoCommon adds the geometry to the drawing.
        /// </summary>
        public bool AddGeometry(GeometryBase geometry, Transform xform, object tag) => geometry != null;
    }

    public class HiddenLineDrawingSegment
    {
        public enum Visibility { Unset = 0, Visible = 1, Hidden = 2 }

        public Curve CurveGeometry { get; }
        public Visibility SegmentVisibility { get; }
    }

    public class HiddenLineDrawing
    {
        HiddenLineDrawing() { }

        public IEnumerable<HiddenLineDrawingSegment> Segments => new HiddenLineDrawingSegment[0];

        public static HiddenLineDrawing Compute(HiddenLineDrawingParameters parameters, bool multipleThreads) => null;
    }
}
