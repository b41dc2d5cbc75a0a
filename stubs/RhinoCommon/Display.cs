// Plain stand-in for the Rhino host API: views, their viewports, construction planes and app settings (state only, nothing is drawn).
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum DefinedViewportProjection { None = 0, Top = 1, Bottom = 2, Left = 3, Right = 4, Front = 5, Back = 6, Perspective = 7 }

    public class ViewTable : IEnumerable<RhinoView>
    {
        readonly RhinoDoc _doc;
        readonly List<RhinoView> _views = new List<RhinoView>();

        internal ViewTable(RhinoDoc doc)
        {
            _doc = doc;
            foreach (var p in new[] { DefinedViewportProjection.Top, DefinedViewportProjection.Front, DefinedViewportProjection.Right, DefinedViewportProjection.Perspective })
                _views.Add(new RhinoView(doc, p));
            ActiveView = _views[0];
        }

        public RhinoView ActiveView { get; set; }

        /// <summary>How many times the views were redrawn.</summary>
        public int RedrawCount { get; private set; }

        /// <summary>
        /// This stub only counts the call, whereas RhinoCommon's Redraw repaints the document's
        /// views.
        /// </summary>
        public void Redraw() => RedrawCount++;

        public RhinoViewport FindViewport(Guid viewportId) => _views.Select(v => v.ActiveViewport).FirstOrDefault(vp => vp.Id == viewportId);

        public IEnumerator<RhinoView> GetEnumerator() => _views.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RhinoView
    {
        internal RhinoView(RhinoDoc doc, DefinedViewportProjection projection)
        {
            ActiveViewport = new RhinoViewport(doc, projection);
        }

        public RhinoViewport ActiveViewport { get; }
        public Guid ActiveViewportID => ActiveViewport.Id;
    }

    public class RhinoViewport
    {
        readonly RhinoDoc _doc;
        ConstructionPlane _cplane = new ConstructionPlane();

        internal RhinoViewport(RhinoDoc doc, DefinedViewportProjection projection)
        {
            _doc = doc;
            SetProjection(projection, null, false);
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public DefinedViewportProjection Projection { get; private set; }
        /// <summary>The part of the model the viewport shows.</summary>
        public BoundingBox ZoomBox { get; internal set; } = BoundingBox.Empty;

        public Plane ConstructionPlane() => _cplane.Plane;
        public ConstructionPlane GetConstructionPlane() => _cplane.Duplicate();
        public void SetConstructionPlane(Plane plane) => _cplane.Plane = plane;
        public void SetConstructionPlane(ConstructionPlane cplane) => _cplane = cplane.Duplicate();

        public bool SetProjection(DefinedViewportProjection projection, string viewportName, bool updateConstructionPlane)
        {
            Projection = projection;
            Name = viewportName ?? projection.ToString();
            if (updateConstructionPlane)
            {
                _cplane.Plane = projection switch
                {
                    DefinedViewportProjection.Front or DefinedViewportProjection.Back => Plane.WorldZX,
                    DefinedViewportProjection.Right or DefinedViewportProjection.Left => Plane.WorldYZ,
                    _ => Plane.WorldXY
                };
            }
            return true;
        }

        public bool ZoomExtents()
        {
            var bb = BoundingBox.Empty;
            foreach (var o in _doc.Objects) bb.Union(o.Geometry.GetBoundingBox(true));
            // Here zooming only stores the union of the object boxes in ZoomBox and moves no
            // camera, unlike RhinoCommon's ZoomExtents, which changes the viewport's view.
            ZoomBox = bb;
            return true;
        }

        public bool ZoomBoundingBox(BoundingBox box)
        {
            if (!box.IsValid) return false;
            ZoomBox = box;
            return true;
        }
    }
}

namespace Rhino.DocObjects
{
    /// <summary>What a named view keeps of a viewport.</summary>
    public class ViewportInfo
    {
        readonly Rhino.Display.DefinedViewportProjection _projection;
        readonly BoundingBox _zoom;
        readonly ConstructionPlane _cplane;

        /// <summary>A camera of its own (Make2D views): location, direction, up and projection.</summary>
        public ViewportInfo() { }

        public Point3d CameraLocation { get; private set; }
        public Vector3d CameraDirection { get; private set; }
        public Vector3d CameraUp { get; private set; }
        public bool IsParallelProjection { get; private set; }

        public bool SetCameraLocation(Point3d location) { CameraLocation = location; return true; }
        public bool SetCameraDirection(Vector3d direction) { CameraDirection = direction; return true; }
        public bool SetCameraUp(Vector3d up) { CameraUp = up; return true; }
        /// <summary>
        /// The stub ignores symmetricFrustum and only sets the flag, whereas RhinoCommon's method
        /// uses it to shape the parallel frustum.
        /// </summary>
        public bool ChangeToParallelProjection(bool symmetricFrustum) { IsParallelProjection = true; return true; }

        public ViewportInfo(Rhino.Display.RhinoViewport viewport)
        {
            _projection = viewport.Projection;
            _zoom = viewport.ZoomBox;
            _cplane = viewport.GetConstructionPlane();
        }

        internal void ApplyTo(Rhino.Display.RhinoViewport viewport)
        {
            viewport.SetProjection(_projection, null, false);
            viewport.ZoomBox = _zoom;
            viewport.SetConstructionPlane(_cplane);
        }
    }

    public class ConstructionPlane
    {
        public Plane Plane { get; set; } = Plane.WorldXY;
        public double GridSpacing { get; set; } = 1.0;
        public double SnapSpacing { get; set; } = 1.0;

        public ConstructionPlane Duplicate() => (ConstructionPlane)MemberwiseClone();
    }
}

namespace Rhino.ApplicationSettings
{
    public static class ModelAidSettings
    {
        public static bool GridSnap { get; set; }
    }
}
