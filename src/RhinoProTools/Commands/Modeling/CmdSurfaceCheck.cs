/*
 * Reports topology problems in picked Breps and surfaces: invalid objects, naked edges and
 * non-manifold edges. Naked edges are also copied as curves onto an orange NAKED_EDGES layer so
 * they show in the model, while non-manifold edges are only counted. Counts build up over all
 * picked objects and are printed in a boxed summary at the end.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Drawing;
using RhinoTool.Core.Helpers;

namespace RhinoProTools.Commands.Modeling;

public class CmdSurfaceCheck : Command
{
    public override string EnglishName => "SurfaceCheck";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gc = new GetObject();
        gc.SetCommandPrompt("Chọn breps/surfaces cần kiểm tra");
        gc.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter;
        gc.EnablePreSelect(true, true);
        gc.GetMultiple(1, 0);
        if (gc.CommandResult() != Result.Success) return gc.CommandResult();

        var nakedAttr = new ObjectAttributes
        { LayerIndex = LayerHelper.GetOrCreate(doc, "NAKED_EDGES", Color.FromArgb(255, 80, 0)) };

        int nakedCount = 0, nonManifoldCount = 0, badCount = 0;

        foreach (var objref in gc.Objects())
        {
            var brep = objref.Brep();
            // An object that yields no Brep is skipped and not counted.
            if (brep == null) continue;

            // An invalid Brep is counted and reported by its id, but its edges are still scanned.
            if (!brep.IsValid)
            {
                badCount++;
                RhinoApp.WriteLine($"  ⚠ Bad object: {objref.ObjectId}");
            }

            foreach (var edge in brep.Edges)
            {
                // A naked edge borders just one face, so a closed solid has none and an open
                // surface has them all along its boundary.
                if (edge.Valence == EdgeAdjacency.Naked)
                {
                    doc.Objects.AddCurve(edge.DuplicateCurve(), nakedAttr);
                    nakedCount++;
                }
                else if (edge.Valence == EdgeAdjacency.NonManifold)
                    nonManifoldCount++;
            }

            RhinoApp.WriteLine($"  Brep: {brep.Faces.Count} faces  {brep.Edges.Count} edges");
            RhinoApp.WriteLine($"    IsClosed={brep.IsSolid}  IsSolid={brep.IsSolid}");
        }

        RhinoApp.WriteLine($"╔══════════════════════════════════╗");
        RhinoApp.WriteLine($"║       SURFACE CHECK RESULT        ║");
        // The ,5 alignment pads each count to five characters so the box's right edge stays in
        // line.
        RhinoApp.WriteLine($"║  Naked edges    : {nakedCount,5}          ║");
        RhinoApp.WriteLine($"║  Non-manifold   : {nonManifoldCount,5}          ║");
        RhinoApp.WriteLine($"║  Bad objects    : {badCount,5}          ║");
        if (nakedCount == 0 && nonManifoldCount == 0 && badCount == 0)
            RhinoApp.WriteLine($"║  ✓ Tất cả surfaces CLEAN!         ║");
        RhinoApp.WriteLine($"╚══════════════════════════════════╝");

        doc.Views.Redraw();
        return Result.Success;
    }
}
