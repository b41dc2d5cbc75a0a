// Plain stand-in for the Rhino host API: the document, held in memory, and its tables.
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino
{

    public class RhinoDoc
    {
        static RhinoDoc s_active;
        static uint s_lastSerial;
        uint _nextUndo;
        uint _openUndo;

        /// <summary>The one document of the session.</summary>
        public static RhinoDoc ActiveDoc => s_active ??= new RhinoDoc();

        /// <summary>Starts a new empty document (File New), which becomes the active one.</summary>
        public static RhinoDoc New() => s_active = new RhinoDoc();

        RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            Views = new ViewTable(this);
            Layers.Add(new Layer { Name = "Default" });
        }

        public uint RuntimeSerialNumber { get; } = ++s_lastSerial;
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public GroupTable Groups { get; } = new GroupTable();
        public DimStyleTable DimStyles { get; } = new DimStyleTable();
        public InstanceDefinitionTable InstanceDefinitions { get; } = new InstanceDefinitionTable();
        public NamedViewTable NamedViews { get; } = new NamedViewTable();
        public HatchPatternTable HatchPatterns { get; } = new HatchPatternTable();
        public ViewTable Views { get; }
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        /// <summary>Where the document is saved; empty until it is.</summary>
        public string Path { get; set; } = string.Empty;
        /// <summary>The file name; null until the document is saved.</summary>
        public string Name => string.IsNullOrEmpty(Path) ? null : System.IO.Path.GetFileName(Path);

        /// <summary>Undo records opened and closed so far.</summary>
        public IList<string> UndoRecords { get; } = new List<string>();
        public bool UndoRecordActive => _openUndo != 0;

        /// <summary>
        /// Only the description is kept and no changes are stored for undo, unlike Rhino, where an
        /// undo record captures the changes made while it is open.
        /// </summary>
        public uint BeginUndoRecord(string description)
        {
            if (_openUndo != 0) return 0;
            _openUndo = ++_nextUndo;
            UndoRecords.Add(description);
            return _openUndo;
        }

        public bool EndUndoRecord(uint undoRecordSerialNumber)
        {
            if (undoRecordSerialNumber == 0 || undoRecordSerialNumber != _openUndo) return false;
            _openUndo = 0;
            return true;
        }
    }

    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc _doc;
        readonly List<RhinoObject> _objects = new List<RhinoObject>();
        uint _next;

        internal ObjectTable(RhinoDoc doc) { _doc = doc; }

        public int Count => _objects.Count(o => !o.IsDeleted);

        public IEnumerator<RhinoObject> GetEnumerator() => _objects.Where(o => !o.IsDeleted).ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The live object with the given number (1 = first object added).</summary>
        public RhinoObject FindByNumber(uint number) => _objects.FirstOrDefault(o => o.RuntimeSerialNumber == number && !o.IsDeleted);
        public RhinoObject FindId(Guid id) => _objects.FirstOrDefault(o => o.Id == id && !o.IsDeleted);

        public Guid Add(GeometryBase geometry, ObjectAttributes attributes = null)
        {
            if (geometry == null || !geometry.IsValid) return Guid.Empty;
            var a = attributes?.Duplicate() ?? new ObjectAttributes { LayerIndex = _doc.Layers.CurrentLayerIndex };
            // Serial numbers here restart at 1 in each document, whereas Rhino keeps runtime
            // serial numbers unique across the session.
            var obj = geometry is TextEntity text ? new TextObject(_doc, text, a, ++_next) : new RhinoObject(_doc, geometry, a, ++_next);
            // The geometry is stored as passed, not copied, so AddMesh, AddText, AddHatch and the
            // like keep sharing the caller's object; Rhino adds a copy to the document.
            _objects.Add(obj);
            return obj.Id;
        }

        public Guid AddLine(Point3d from, Point3d to, ObjectAttributes attributes = null) => Add(new LineCurve(from, to), attributes);
        public Guid AddLine(Line line, ObjectAttributes attributes = null) => Add(new LineCurve(line), attributes);
        public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes = null) => Add(new PolylineCurve(points), attributes);
        public Guid AddCircle(Circle circle, ObjectAttributes attributes = null) => Add(new ArcCurve(circle), attributes);
        public Guid AddArc(Arc arc, ObjectAttributes attributes = null) => Add(new ArcCurve(arc), attributes);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes = null) => Add(curve?.DuplicateCurve(), attributes);
        public Guid AddBrep(Brep brep, ObjectAttributes attributes = null) => Add(brep?.DuplicateBrep(), attributes);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes = null) => Add(mesh, attributes);
        public Guid AddSphere(Sphere sphere, ObjectAttributes attributes = null) => Add(sphere.ToBrep(), attributes);
        public Guid AddPoint(Point3d point, ObjectAttributes attributes = null) => Add(new Rhino.Geometry.Point(point), attributes);
        public Guid AddText(TextEntity text, ObjectAttributes attributes = null) => Add(text, attributes);
        public Guid AddLinearDimension(LinearDimension dimension, ObjectAttributes attributes = null) => Add(dimension, attributes);
        public Guid AddLeader(Leader leader, ObjectAttributes attributes = null) => Add(leader, attributes);
        public Guid AddHatch(Hatch hatch, ObjectAttributes attributes = null) => Add(hatch, attributes);

        /// <summary>Places an instance of a block definition: its geometry, transformed, as one object.</summary>
        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes = null)
        {
            var idef = _doc.InstanceDefinitions[instanceDefinitionIndex];
            if (idef == null || idef.IsDeleted) return Guid.Empty;
            return Add(new InstanceReferenceGeometry(idef.Id, instanceXform), attributes);
        }

        public bool Delete(Guid objectId, bool quiet)
        {
            var obj = FindId(objectId);
            if (obj == null) return false;
            obj.IsDeleted = true;
            obj.Selected = false;
            return true;
        }

        public bool Delete(RhinoObject obj, bool quiet) => obj != null && Delete(obj.Id, quiet);

        public bool Replace(Guid objectId, GeometryBase geometry)
        {
            var obj = FindId(objectId);
            if (obj == null || geometry == null) return false;
            obj.Geometry = geometry;
            return true;
        }


        /// <summary>Moves (deleteOriginal) or copies an object by a transform; returns the resulting object's id.</summary>
        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            var obj = FindId(objectId);
            if (obj == null) return Guid.Empty;
            var g = obj.Geometry.Duplicate();
            if (!g.Transform(xform)) return Guid.Empty;
            if (deleteOriginal) { obj.Geometry = g; return obj.Id; }
            return Add(g, obj.Attributes);
        }


        public bool Select(Guid objectId, bool select = true)
        {
            var obj = FindId(objectId);
            if (obj == null) return false;
            obj.Select(select);
            return true;
        }


        public int UnselectAll()
        {
            int n = 0;
            foreach (var o in _objects.Where(o => o.Selected)) { o.Selected = false; n++; }
            return n;
        }

        /// <summary>
        /// Both flags are ignored here; in Rhino they decide whether lights and grips are included.
        /// </summary>
        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => this.Where(o => o.Selected).ToList();

        public RhinoObject[] FindByLayer(Layer layer) => layer == null ? null : this.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
        public RhinoObject[] FindByLayer(string layerName) => FindByLayer(_doc.Layers.FindName(layerName));

        public IEnumerable<RhinoObject> GetObjectList(ObjectType typeFilter) => this.Where(o => (o.ObjectType & typeFilter) != 0).ToList();

        public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet)
        {
            var obj = FindId(objectId);
            if (obj == null) return false;
            obj.Attributes = newAttributes.Duplicate();
            return true;
        }

    }

    public class LayerTable : IEnumerable<Layer>
    {
        readonly RhinoDoc _doc;
        readonly List<Layer> _layers = new List<Layer>();

        internal LayerTable(RhinoDoc doc) { _doc = doc; }

        public int Count => _layers.Count;
        public Layer this[int index] => index >= 0 && index < _layers.Count ? _layers[index] : null;
        public int CurrentLayerIndex { get; private set; }

        public IEnumerator<Layer> GetEnumerator() => _layers.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public int Add(Layer layer)
        {
            if (layer == null || string.IsNullOrEmpty(layer.Name) || FindName(layer.Name) != null) return -1;
            layer.Index = _layers.Count;
            layer.Table = this;
            _layers.Add(layer);
            return layer.Index;
        }

        public int Add(string layerName, Color layerColor) => Add(new Layer { Name = layerName, Color = layerColor });

        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            var l = _layers.FirstOrDefault(x => !x.IsDeleted && string.Equals(x.FullPath, layerPath, StringComparison.OrdinalIgnoreCase));
            return l?.Index ?? notFoundReturnValue;
        }

        internal Layer FindId(Guid layerId) => _layers.FirstOrDefault(x => x.Id == layerId);

        public Layer FindName(string layerName) =>
            _layers.FirstOrDefault(x => !x.IsDeleted && string.Equals(x.Name, layerName, StringComparison.OrdinalIgnoreCase));

        public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
        {
            if (this[layerIndex] == null || this[layerIndex].IsDeleted) return false;
            CurrentLayerIndex = layerIndex;
            return true;
        }

        public bool Delete(int layerIndex, bool quiet)
        {
            var l = this[layerIndex];
            if (l == null || layerIndex == CurrentLayerIndex || _doc.Objects.Any(o => o.Attributes.LayerIndex == layerIndex)) return false;
            l.IsDeleted = true;
            return true;
        }
    }

    public class GroupTable
    {
        readonly List<Group> _groups = new List<Group>();

        public int Count => _groups.Count;

        public int Add(string groupName, IEnumerable<Guid> objectIds)
        {
            // Objects are looked up in the active document, not the one that owns this table,
            // unlike Rhino, whose tables work on their own document.
            var doc = RhinoDoc.ActiveDoc;
            var g = new Group { Index = _groups.Count, Name = groupName };
            _groups.Add(g);
            foreach (var id in objectIds ?? Enumerable.Empty<Guid>())
                doc.Objects.FindId(id)?.Attributes.AddToGroup(g.Index);
            return g.Index;
        }

    }

    public class DimStyleTable
    {
        readonly List<DimensionStyle> _styles = new List<DimensionStyle> { new DimensionStyle { Index = 0 } };

        /// <summary>
        /// Current is always the single style at index 0; in Rhino the document's current style can
        /// be changed and the table can hold many styles.
        /// </summary>
        public DimensionStyle Current => _styles[0];
    }

    public class InstanceDefinitionTable
    {
        readonly List<InstanceDefinition> _defs = new List<InstanceDefinition>();

        public int Count => _defs.Count;
        public InstanceDefinition this[int index] => index >= 0 && index < _defs.Count ? _defs[index] : null;

        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            if (string.IsNullOrEmpty(name) || Find(name) != null) return -1;
            var d = new InstanceDefinition { Index = _defs.Count, Name = name, Description = description, BasePoint = basePoint };
            // As in Rhino, the geometry is copied and moved so the base point lands on the definition's origin.
            d.GeometryList.AddRange(geometry.Select(g => { var c = g.Duplicate(); c.Transform(Transform.Translation(Point3d.Origin - basePoint)); return c; }));
            _defs.Add(d);
            return d.Index;
        }

        public InstanceDefinition Find(string instanceDefinitionName) =>
            _defs.FirstOrDefault(d => !d.IsDeleted && d.Name == instanceDefinitionName);

        public bool Modify(int idefIndex, string newName, string newDescription, bool quiet)
        {
            var d = this[idefIndex];
            if (d == null || d.IsDeleted) return false;
            d.Name = newName;
            d.Description = newDescription;
            return true;
        }
    }

    public class NamedViewTable
    {
        readonly List<ViewInfo> _views = new List<ViewInfo>();

        public int Count => _views.Count;
        public ViewInfo this[int index] => _views[index];

        /// <summary>Saves the viewport with the given id under a name; returns its index.</summary>
        public int Add(string name, Guid viewportId)
        {
            // The viewport is looked up in the active document rather than this table's own
            // document, unlike Rhino.
            var vp = RhinoDoc.ActiveDoc.Views.FindViewport(viewportId);
            if (vp == null || string.IsNullOrEmpty(name)) return -1;
            _views.RemoveAll(v => v.Name == name);
            _views.Add(new ViewInfo { Name = name, Viewport = new ViewportInfo(vp) });
            return _views.Count - 1;
        }

        public bool Restore(int index, RhinoViewport viewport)
        {
            if (index < 0 || index >= _views.Count) return false;
            _views[index].Viewport.ApplyTo(viewport);
            return true;
        }
    }

    public class HatchPatternTable : IEnumerable<HatchPattern>
    {
        /// <summary>
        /// A fixed list of four patterns, which cannot be extended; in Rhino the table holds
        /// whatever patterns the document has.
        /// </summary>
        readonly List<HatchPattern> _patterns = new List<HatchPattern>
        {
            new HatchPattern { Index = 0, Name = "Solid" },
            new HatchPattern { Index = 1, Name = "Hatch1" },
            new HatchPattern { Index = 2, Name = "Hatch2" },
            new HatchPattern { Index = 3, Name = "Hatch3" },
        };

        public HatchPattern FindName(string name) => _patterns.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        public int Find(string name, bool ignoreDeleted) => FindName(name)?.Index ?? -1;

        public IEnumerator<HatchPattern> GetEnumerator() => _patterns.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Rhino.DocObjects
{
    public class HatchPattern
    {
        public int Index { get; internal set; }
        public string Name { get; set; }
    }
}
