// Plain stand-in for the Rhino host API: meshes (vertices, normals, colours) and meshing parameters.
// Meshing a Brep is a kernel operation that the stand-in does not perform: Mesh.CreateFromBrep returns null.
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public class MeshingParameters
    {
        public static MeshingParameters Default => new MeshingParameters();
        public double MaximumEdgeLength { get; set; }
    }

    public class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList();
            Normals = new MeshVertexNormalList();
            VertexColors = new MeshVertexColorList(this);
        }

        public MeshVertexList Vertices { get; }
        public MeshVertexNormalList Normals { get; }
        public MeshVertexColorList VertexColors { get; }

        /// <summary>Kernel operation (meshing) that the stand-in does not perform.</summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters) => null;

        public void Append(Mesh other)
        {
            if (other == null) return;
            // Only vertices and normals are appended in this stub, because it keeps no faces;
            // RhinoCommon's Mesh.Append also joins the other mesh's faces.
            Vertices.Items.AddRange(other.Vertices.Items);
            Normals.Items.AddRange(other.Normals.Items);
        }

        /// <summary>One normal per vertex; with no faces kept here they are zero vectors.</summary>
        public void RebuildNormals()
        {
            Normals.Items.Clear();
            Normals.Items.AddRange(Enumerable.Repeat(new Vector3f(0, 0, 0), Vertices.Count));
        }

        public override GeometryBase Duplicate()
        {
            var m = new Mesh();
            m.Append(this);
            m.VertexColors.Items.AddRange(VertexColors.Items);
            return m;
        }

        /// <summary>
        /// Only vertex positions are moved here and the normals stay as they were, while
        /// RhinoCommon's Mesh.Transform also transforms the normals.
        /// </summary>
        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Vertices.Count; i++)
            {
                var v = Vertices.Items[i];
                var p = xform.Apply(new Point3d(v));
                Vertices.Items[i] = new Point3f((float)p.X, (float)p.Y, (float)p.Z);
            }
            return true;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Of(Vertices.Items.Select(v => new Point3d(v)));
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList
    {
        internal readonly List<Point3f> Items = new List<Point3f>();
        public int Count => Items.Count;
        public Point3f this[int index] => Items[index];
    }

    public class MeshVertexNormalList
    {
        internal readonly List<Vector3f> Items = new List<Vector3f>();
        public Vector3f this[int index] => Items[index];
    }

    public class MeshVertexColorList
    {
        readonly Mesh _mesh;
        internal readonly List<Color> Items = new List<Color>();
        internal MeshVertexColorList(Mesh mesh) { _mesh = mesh; }

        public Color this[int index] { get => Items[index]; set => Items[index] = value; }

        /// <summary>One colour for every vertex.</summary>
        public bool CreateMonotoneMesh(Color baseColor)
        {
            Items.Clear();
            Items.AddRange(Enumerable.Repeat(baseColor, _mesh.Vertices.Count));
            return true;
        }
    }
}
