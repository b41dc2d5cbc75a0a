// Plain stand-in for the Rhino host API: document objects, their attributes, layers and references.
using System.Globalization;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0, Point = 1, PointSet = 2, Curve = 4, Surface = 8, Brep = 0x10, Mesh = 0x20,
        Light = 0x100, Annotation = 0x200, InstanceDefinition = 0x800, InstanceReference = 0x1000,
        TextDot = 0x2000, Grip = 0x4000, Detail = 0x8000, Hatch = 0x10000, MorphControl = 0x20000,
        SubD = 0x40000, BrepLoop = 0x80000, PolysrfFilter = 0x200000, EdgeFilter = 0x400000,
        PolyedgeFilter = 0x800000, MeshVertex = 0x01000000, MeshEdge = 0x02000000, MeshFace = 0x04000000,
        Cage = 0x08000000, AnnotationText = Annotation, Phantom = 0x10000000, ClipPlane = 0x20000000, Extrusion = 0x40000000,
        AnyObject = 0xFFFFFFFF
    }

    public enum ObjectColorSource { ColorFromLayer = 0, ColorFromObject = 1, ColorFromMaterial = 2, ColorFromParent = 3 }

    public enum ObjectPlotWeightSource { PlotWeightFromLayer = 0, PlotWeightFromObject = 1, PlotWeightFromParent = 3 }

    public class ObjectAttributes
    {
        List<int> _groups = new List<int>();

        public int LayerIndex { get; set; }
        public string Name { get; set; }
        public Color ObjectColor { get; set; } = Color.Black;
        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;
        public double PlotWeight { get; set; }
        public ObjectPlotWeightSource PlotWeightSource { get; set; }
        public int GroupCount => _groups.Count;

        public void AddToGroup(int groupIndex) { if (!_groups.Contains(groupIndex)) _groups.Add(groupIndex); }
        public void RemoveFromGroup(int groupIndex) => _groups.Remove(groupIndex);
        public int[] GetGroupList() => _groups.Count == 0 ? null : _groups.ToArray();

        public ObjectAttributes Duplicate()
        {
            var a = (ObjectAttributes)MemberwiseClone();
            a._groups = new List<int>(_groups);
            return a;
        }
    }

    /// <summary>An object of the document: its geometry and attributes under a fixed id and number.</summary>
    public class RhinoObject
    {
        internal RhinoObject(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes, uint number)
        {
            Document = doc;
            Geometry = geometry;
            Attributes = attributes ?? new ObjectAttributes();
            RuntimeSerialNumber = number;
        }

        public RhinoDoc Document { get; }
        public Guid Id { get; } = Guid.NewGuid();
        public uint RuntimeSerialNumber { get; }
        public GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; set; }
        public bool IsDeleted { get; internal set; }
        internal bool Selected { get; set; }
        /// <summary>Selected by a pick at a command's prompt, so unselected when the command ends.</summary>
        internal bool PostPicked { get; set; }

        public ObjectType ObjectType => TypeOf(Geometry);

        public bool IsValid => Geometry != null && Geometry.IsValid;

        /// <summary>
        /// The stub always returns true, and a deleted object always ends unselected; RhinoCommon's
        /// RhinoObject.Select returns an int selection state rather than a bool.
        /// </summary>
        public bool Select(bool on) { Selected = on && !IsDeleted; PostPicked = false; return true; }

        /// <summary>Saves the attributes that were changed on this object.</summary>
        public bool CommitChanges() => !IsDeleted;

        public static ObjectType TypeOf(GeometryBase g) => g switch
        {
            Extrusion => ObjectType.Extrusion,
            Curve => ObjectType.Curve,
            Brep => ObjectType.Brep,
            Surface => ObjectType.Surface,
            Mesh => ObjectType.Mesh,
            TextDot => ObjectType.TextDot,
            Hatch => ObjectType.Hatch,
            AnnotationBase => ObjectType.Annotation,
            Rhino.Geometry.Point => ObjectType.Point,
            InstanceReferenceGeometry => ObjectType.InstanceReference,
            _ => ObjectType.None
        };

        /// <summary>One line as the host's List command prints the object: number, type, layer, name, measures.</summary>
        public string Describe()
        {
            var inv = CultureInfo.InvariantCulture;
            string F(Point3d p) => string.Format(inv, "({0:0.###},{1:0.###},{2:0.###})", p.X, p.Y, p.Z);
            var layers = Document?.Layers;
            string layer = layers != null && Attributes.LayerIndex >= 0 && Attributes.LayerIndex < layers.Count ? layers[Attributes.LayerIndex].FullPath : "";
            string text = $"{RuntimeSerialNumber} {Geometry?.GetType().Name} layer={layer} name={Attributes.Name ?? ""}";
            switch (Geometry)
            {
                case ArcCurve ac when ac.IsCompleteCircle:
                    text += string.Format(inv, " centre={0} radius={1:0.###} length={2:0.###}", F(ac.Arc.Center), ac.Arc.Radius, ac.GetLength());
                    break;
                case Curve c:
                    text += string.Format(inv, " start={0} end={1} length={2:0.###}{3}", F(c.PointAtStart), F(c.PointAtEnd), c.GetLength(), c.IsClosed ? " closed" : "");
                    break;
                case TextEntity t:
                    text += string.Format(inv, " text=\"{0}\" at={1}", t.PlainText, F(t.Plane.Origin));
                    break;
                case TextDot d:
                    text += string.Format(inv, " text=\"{0}\" at={1}", d.Text, F(d.Point));
                    break;
                case Rhino.Geometry.Point p:
                    text += " at=" + F(p.Location);
                    break;
            }
            if (Geometry != null && !(Geometry is Rhino.Geometry.Point))
            {
                var bb = Geometry.GetBoundingBox(true);
                if (bb.IsValid) text += $" bbox={F(bb.Min)}-{F(bb.Max)}";
            }
            return text;
        }

    }

    /// <summary>A text object of the document.</summary>
    public class TextObject : RhinoObject
    {
        internal TextObject(RhinoDoc doc, TextEntity text, ObjectAttributes attributes, uint number) : base(doc, text, attributes, number) { }

        public TextEntity TextGeometry => Geometry as TextEntity;
    }

    /// <summary>A reference to a document object, as a pick returns it.</summary>
    public class ObjRef
    {
        readonly RhinoObject _object;

        public ObjRef(RhinoObject obj) { _object = obj; }

        public Guid ObjectId => _object?.Id ?? Guid.Empty;
        /// <summary>Where the object was clicked; objects picked by number on the command line have none.</summary>
        public Point3d SelectionPoint() => Point3d.Unset;
        public RhinoObject Object() => _object;
        public GeometryBase Geometry() => _object?.Geometry;
        public Curve Curve() => _object?.Geometry as Curve;
        public Brep Brep() => _object?.Geometry switch { Brep b => b, Extrusion e => e.ToBrep(), _ => null };
        /// <summary>The surface of a surface object or of a one-face Brep; null for a polysurface picked whole.</summary>
        public Surface Surface() => _object?.Geometry as Surface ?? (_object?.Geometry is Brep { Faces.Count: 1 } b ? b.Faces[0] : null);
        public Mesh Mesh() => _object?.Geometry as Mesh;
    }

    public class Layer
    {
        internal LayerTable Table;
        public int Index { get; internal set; } = -1;
        public Guid Id { get; } = Guid.NewGuid();
        public Guid ParentLayerId { get; set; }
        public string Name { get; set; }
        public string FullPath => Table?.FindId(ParentLayerId) is Layer parent ? parent.FullPath + "::" + Name : Name;
        public Color Color { get; set; } = Color.Black;
        public bool IsVisible { get; set; } = true;
        public bool IsLocked { get; set; }
        public bool IsDeleted { get; internal set; }

        /// <summary>Whether this layer sits under the layer at that index, at any depth.</summary>
        public bool IsChildOf(int layerIndex)
        {
            for (var p = Table?.FindId(ParentLayerId); p != null; p = Table.FindId(p.ParentLayerId))
                if (p.Index == layerIndex) return true;
            return false;
        }
    }

    public class Group
    {
        public int Index { get; internal set; }
        public string Name { get; set; }
    }

    public class InstanceDefinition
    {
        internal List<GeometryBase> GeometryList { get; } = new List<GeometryBase>();
        public int Index { get; internal set; }
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Description { get; set; }
        public int ObjectCount => GeometryList.Count;
        public Point3d BasePoint { get; internal set; }
        public bool IsDeleted { get; internal set; }
    }

    public class DimensionStyle
    {
        public int Index { get; internal set; }
    }

    public class ViewInfo
    {
        public string Name { get; set; }
        public ViewportInfo Viewport { get; set; }
    }
}
