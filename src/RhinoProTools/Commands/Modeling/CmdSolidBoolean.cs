/*
 * Three Rhino commands that either replace selected geometry with derived geometry or add a
 * colored analysis mesh. SolidBoolean asks for a boolean operation, collects breps and runs the
 * matching Brep boolean. Only after that gives a non-empty result does it delete the inputs and
 * add the results on the layer from LayerHelper.Outline. MeshToBrep replaces each selected mesh
 * that converts to a brep. ThicknessMap meshes one brep and casts a ray inward from each vertex to
 * estimate wall thickness. It colors each vertex red, green or blue against a nominal thickness ±
 * tolerance, then adds the mesh and a text legend.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using RhinoTool.Core.Helpers;

namespace RhinoProTools.Commands.Modeling
{
    /// <summary>
    /// Boolean Union, Difference, Intersection cho Breps.
    /// </summary>
    public class CmdSolidBoolean : Command
    {
        public override string EnglishName => "SolidBoolean";

        /// <summary>
        /// Returns the prompt's own result when a selection or option prompt does not succeed,
        /// Failure when the boolean gives nothing, and Success after the document has been updated.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Chọn mode
            var goMode = new GetOption();
            goMode.SetCommandPrompt("Boolean operation:");
            int idxUnion = goMode.AddOption("Union");
            int idxDiff = goMode.AddOption("Difference");
            int idxIntersect = goMode.AddOption("Intersection");
            goMode.Get();
            // Leaving here on cancel or any other non-success result means no object has been
            // touched yet.
            if (goMode.CommandResult() != Result.Success) return goMode.CommandResult();

            // Compared against the indices that AddOption returned; any choice other than Union or
            // Intersection falls to the Difference branch.
            int opt = goMode.Option().Index;

            if (opt == idxUnion || opt == idxIntersect)
            {
                // Multi-select breps
                var go = new GetObject();
                go.SetCommandPrompt("Chọn tất cả breps (Union/Intersection)");
                go.GeometryFilter = ObjectType.Brep;
                // Breps selected before the command starts are accepted, so a preselection can
                // skip the prompt.
                go.EnablePreSelect(true, true);
                // At least two objects are required; the intersection path intersects breps[0] and
                // breps[1], then that result with each further brep.
                go.GetMultiple(2, 0);
                if (go.CommandResult() != Result.Success) return go.CommandResult();

                // References whose brep comes back null are dropped, so breps can be shorter than
                // the selection.
                var breps = go.Objects().Select(r => r.Brep()).Where(b => b != null).ToArray();
                Brep[] results = null;

                if (opt == idxUnion)
                    results = Brep.CreateBooleanUnion(breps, doc.ModelAbsoluteTolerance);
                else
                {
                    // Intersection is chained pairwise: with four breps A, B, C and D this
                    // computes A∩B, then that result ∩C, then ∩D. The loop stops early once a step
                    // gives null or empty, leaving that result for the check below.
                    results = Brep.CreateBooleanIntersection(breps[0], breps[1], doc.ModelAbsoluteTolerance);
                    for (int i = 2; i < breps.Length && results != null && results.Length > 0; i++)
                        results = Brep.CreateBooleanIntersection(results, new[] { breps[i] }, doc.ModelAbsoluteTolerance);
                }

                // A null or empty result means the boolean failed; returning before any delete
                // leaves the inputs in place.
                if (results == null || results.Length == 0)
                {
                    RhinoApp.WriteLine("SolidBoolean: Không thực hiện được.");
                    return Result.Failure;
                }

                var attrs = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
                // Every selected object is deleted, including any whose brep was dropped above,
                // and then each result brep is added on the outline layer.
                foreach (var objRef in go.Objects()) doc.Objects.Delete(objRef.ObjectId, true);
                foreach (var r in results) doc.Objects.AddBrep(r, attrs);

                RhinoApp.WriteLine($"SolidBoolean: {(opt == idxUnion ? "Union" : "Intersection")} → {results.Length} breps");
            }
            else
            {
                // Difference: chọn A rồi B
                var goA = new GetObject();
                goA.SetCommandPrompt("Chọn breps GỐC (A - bị trừ)");
                goA.GeometryFilter = ObjectType.Brep;
                // Preselection is turned off so the A set and the B set each come from their own
                // prompt and cannot be mixed up.
                goA.EnablePreSelect(false, true);
                // At least one object must be picked, with no upper limit.
                goA.GetMultiple(1, 0);
                if (goA.CommandResult() != Result.Success) return goA.CommandResult();

                var goB = new GetObject();
                goB.SetCommandPrompt("Chọn breps CẮT (B - dùng để trừ)");
                goB.GeometryFilter = ObjectType.Brep;
                goB.EnablePreSelect(false, true);
                goB.GetMultiple(1, 0);
                if (goB.CommandResult() != Result.Success) return goB.CommandResult();

                var a = goA.Objects().Select(r => r.Brep()).Where(b => b != null).ToArray();
                var b = goB.Objects().Select(r => r.Brep()).Where(x => x != null).ToArray();
                // The whole cutter set b is subtracted from the set a in one call.
                var results = Brep.CreateBooleanDifference(a, b, doc.ModelAbsoluteTolerance);

                if (results == null || results.Length == 0)
                {
                    RhinoApp.WriteLine("SolidBoolean: Difference thất bại.");
                    return Result.Failure;
                }

                var attrs = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
                foreach (var objRef in goA.Objects()) doc.Objects.Delete(objRef.ObjectId, true);
                // The cutters are removed along with the originals, so only the difference results
                // remain.
                foreach (var objRef in goB.Objects()) doc.Objects.Delete(objRef.ObjectId, true);
                foreach (var r in results) doc.Objects.AddBrep(r, attrs);

                RhinoApp.WriteLine($"SolidBoolean: Difference → {results.Length} breps");
            }

            // A single redraw after either branch shows all additions and deletions at once.
            doc.Views.Redraw();
            return Result.Success;
        }
    }

    /// <summary>
    /// Convert Mesh → Brep solid.
    /// Reference: Brep.CreateFromMesh.
    /// </summary>
    public class CmdMeshToBrep : Command
    {
        public override string EnglishName => "MeshToBrep";

        /// <summary>
        /// Meshes are picked first and the conversion style second; the result of the style prompt
        /// is not checked, so a cancel there still converts.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn mesh cần convert sang Brep");
            go.GeometryFilter = ObjectType.Mesh;
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var goOpts = new GetOption();
            goOpts.SetCommandPrompt("Phương thức convert:");
            int idxTri = goOpts.AddOption("TriFace");
            int idxQuad = goOpts.AddOption("QuadFace");
            goOpts.Get();
            // If the style prompt gives no option (a cancel, for example), Option() is null, the
            // comparison null != idxQuad is true, and TriFace is used. Only an explicit QuadFace
            // choice makes this false.
            bool trimmedTriangles = goOpts.Option()?.Index != idxQuad;

            var attrs = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            int count = 0;
            foreach (var objRef in go.Objects())
            {
                var mesh = objRef.Mesh();
                if (mesh == null) continue;

                var brep = Brep.CreateFromMesh(mesh, trimmedTriangles);
                // Only meshes that convert are deleted and replaced. Failed ones stay as they are
                // and are not counted, so count can be lower than the selection, and Success is
                // returned even when it is zero.
                if (brep != null)
                {
                    doc.Objects.Delete(objRef.ObjectId, true);
                    doc.Objects.AddBrep(brep, attrs);
                    count++;
                }
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"MeshToBrep: {count} mesh → brep.");
            return Result.Success;
        }
    }

    /// <summary>
    /// Thickness map: đo khoảng cách ray-cast và vẽ overlay màu.
    /// Đỏ = thin, Xanh lá = ok, Xanh dương = thick.
    /// </summary>
    public class CmdThicknessMap : Command
    {
        public override string EnglishName => "ThicknessMap";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn brep cần phân tích thickness");
            go.GeometryFilter = ObjectType.Brep;
            // Only one brep is analysed per run.
            go.Get();
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var brep = go.Object(0).Brep();
            if (brep == null) return Result.Failure;

            var gnTarget = new GetNumber();
            gnTarget.SetCommandPrompt("Thickness tham chiếu (nominal, mm)");
            gnTarget.SetDefaultNumber(1.5);
            gnTarget.Get();
            // Cancelling the number prompt falls back to 1.5 instead of aborting; the tolerance
            // prompt below falls back to 0.1 in the same way.
            double refThick = gnTarget.CommandResult() == Result.Success ? gnTarget.Number() : 1.5;

            var gnTol = new GetNumber();
            gnTol.SetCommandPrompt("Tolerance ±mm");
            gnTol.SetDefaultNumber(0.1);
            gnTol.Get();
            double tol = gnTol.CommandResult() == Result.Success ? gnTol.Number() : 0.1;

            // Convert brep → mesh để ray-cast (Brep intersection API phức tạp hơn)
            var mp = MeshingParameters.Default;
            // Edge length scales with the nominal thickness, so a nominal of 1.5 gives edges of at
            // most 7.5 and thin parts get denser sampling.
            mp.MaximumEdgeLength = refThick * 5;
            var meshes = Mesh.CreateFromBrep(brep, mp);
            if (meshes == null || meshes.Length == 0) return Result.Failure;

            // All face meshes are appended into one mesh, so a ray from one face can hit the
            // opposite wall even when that wall belongs to another face.
            var joined = new Mesh();
            foreach (var m in meshes) joined.Append(m);
            // Vertex normals are recomputed on the combined mesh so that Normals[i] lines up with
            // Vertices[i] for the ray below.
            joined.RebuildNormals();
            // Filling every vertex with green sizes the color list to the vertex count, so
            // VertexColors[i] can be assigned in the loop.
            joined.VertexColors.CreateMonotoneMesh(System.Drawing.Color.Green);

            int thinCount = 0, thickCount = 0, okCount = 0;

            for (int i = 0; i < joined.Vertices.Count; i++)
            {
                var pt = joined.Vertices[i];
                var nor = joined.Normals[i];
                // The normals of a solid's mesh point outward, so the ray starts just inside the
                // surface, clear of its own vertex, and runs inward to the opposite wall.
                var ray = new Ray3d(new Point3d(pt) - new Vector3d(nor) * doc.ModelAbsoluteTolerance, -new Vector3d(nor));

                // A positive value is the distance along the inward ray to the first hit; zero or
                // a negative value means nothing counted as a hit.
                double dist = Rhino.Geometry.Intersect.Intersection.MeshRay(joined, ray);
                // The starting offset is added back. With no hit, the point is treated as exactly
                // nominal and ends up green. Example: nominal 1.5, tolerance 0.1, hit at 1.3 with
                // an absolute tolerance of 0.001 gives 1.301, which is below 1.4 and so red.
                double actualThick = dist > 0 ? dist + doc.ModelAbsoluteTolerance : refThick;

                System.Drawing.Color col;
                // Both band edges count as OK: with 1.5 ± 0.1, exactly 1.4 or 1.6 stays green.
                if (actualThick < refThick - tol) { col = System.Drawing.Color.Red; thinCount++; }
                else if (actualThick > refThick + tol) { col = System.Drawing.Color.Blue; thickCount++; }
                else { col = System.Drawing.Color.Green; okCount++; }

                joined.VertexColors[i] = col;
            }

            // The colored mesh is added beside the brep, which is not deleted.
            var attrs = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "THICKNESS_MAP", System.Drawing.Color.White) };
            doc.Objects.AddMesh(joined, attrs);

            // Legend text
            var textAttrs = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };
            var bb = brep.GetBoundingBox(true);
            // The legend starts 20 units to the right of the brep's bounding box, at its top Y and
            // at Z zero; each following line sits 8 units lower.
            var leg = new Point3d(bb.Max.X + 20, bb.Max.Y, 0);
            doc.Objects.AddText(DimHelper.MakeText("THICKNESS MAP", leg, 5.0, TextJustification.MiddleLeft), textAttrs);
            // The printed values are rounded to one decimal, while the classification above uses
            // the unrounded numbers.
            doc.Objects.AddText(DimHelper.MakeText($"■ GREEN : t = {refThick:F1}±{tol:F1} mm  ({okCount} pts)", new Point3d(leg.X, leg.Y - 8, 0), 3.5, TextJustification.MiddleLeft), textAttrs);
            doc.Objects.AddText(DimHelper.MakeText($"■ RED   : THIN  < {refThick - tol:F1} mm  ({thinCount} pts)", new Point3d(leg.X, leg.Y - 16, 0), 3.5, TextJustification.MiddleLeft), textAttrs);
            doc.Objects.AddText(DimHelper.MakeText($"■ BLUE  : THICK > {refThick + tol:F1} mm  ({thickCount} pts)", new Point3d(leg.X, leg.Y - 24, 0), 3.5, TextJustification.MiddleLeft), textAttrs);

            doc.Views.Redraw();
            // The three counts add up to the number of mesh vertices, since each vertex falls into
            // exactly one band.
            RhinoApp.WriteLine($"ThicknessMap: OK={okCount}  THIN={thinCount}  THICK={thickCount}");

            return Result.Success;
        }
    }
}
