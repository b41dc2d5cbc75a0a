/*
 * Asks how to build a surface, collects curves for that method, and adds each resulting Brep on a
 * SURFACES layer created on first use. The document object count is recorded before building and
 * compared afterwards. The command's result therefore reflects whether any Brep was actually
 * added, whichever branch ran.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

/// <summary>
/// QSurface - Tạo bề mặt từ curves (Planar, Edge, Patch, Loft)
/// </summary>
public class CmdQSurface : Command
{
    public override string EnglishName => "QSurface";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var goType = new GetOption();
        goType.SetCommandPrompt("Tạo surface bằng cách nào?");
        int oPlanar  = goType.AddOption("PlanarClosedCurve");
        int oEdge    = goType.AddOption("EdgeCurves_2to4");
        int oPatch   = goType.AddOption("Patch_ManyCurves");
        int oLoft    = goType.AddOption("Loft_Sections");
        goType.Get();
        if (goType.CommandResult() != Result.Success) return goType.CommandResult();
        int choice = goType.Option().Index;

        // The given color applies only if SURFACES does not exist yet.
        var attrs = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "SURFACES", System.Drawing.Color.FromArgb(100,150,255)) };
        int before = doc.Objects.Count;

        if (choice == oPlanar)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn closed planar curves");
            go.GeometryFilter = ObjectType.Curve;
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();
            foreach (var r in go.Objects())
            {
                var curve = r.Curve();
                // Open or null curves are skipped without notice. Each closed curve goes to
                // CreatePlanarBreps on its own, so separate loops are not combined into one face
                // with holes.
                if (curve?.IsClosed == true)
                {
                    var breps = Brep.CreatePlanarBreps(new[] { curve }, doc.ModelAbsoluteTolerance);
                    if (breps != null)
                    foreach (var b in breps) doc.Objects.AddBrep(b, attrs);
                }
            }
        }
        else if (choice == oEdge)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn 2-4 edge curves");
            go.GeometryFilter = ObjectType.Curve;
            // Requires 2 to 4 curves; a null result from CreateEdgeSurface adds nothing.
            go.GetMultiple(2, 4);
            if (go.CommandResult() != Result.Success) return go.CommandResult();
            var brep = Brep.CreateEdgeSurface(
                go.Objects().Select(r => r.Curve()).Where(c => c != null).ToArray());
            if (brep != null) doc.Objects.AddBrep(brep, attrs);
        }
        else if (choice == oLoft)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn section curves theo thứ tự");
            go.GeometryFilter = ObjectType.Curve;
            // Requires two or more curves with no upper limit, and pick order becomes loft order.
            go.GetMultiple(2, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();
            var crvs = go.Objects().Select(r => r.Curve()).Where(c => c != null).ToArray();
            // Unset start and end points mean no point caps; closed: false leaves the loft open
            // between the first and last sections.
            var results = Brep.CreateFromLoft(crvs, Point3d.Unset, Point3d.Unset,
                Rhino.Geometry.LoftType.Normal, closed: false);
            if (results != null)
                foreach (var b in results) doc.Objects.AddBrep(b, attrs);
        }
        else // Patch_ManyCurves
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn curves cho Patch surface");
            go.GeometryFilter = ObjectType.Curve;
            // This branch and the planar branch accept preselected curves; Edge and Loft do not
            // enable preselection.
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();
            // The null argument supplies no starting surface, and the model's absolute tolerance
            // governs the fit.
            var brep = Brep.CreatePatch(
                go.Objects().Select(r => r.Curve()).Where(c => c != null).ToArray(),
                null, doc.ModelAbsoluteTolerance);
            if (brep != null) doc.Objects.AddBrep(brep, attrs);
        }
        // A branch that made no surface ends in Failure.
        doc.Views.Redraw();
        return doc.Objects.Count > before ? Result.Success : Result.Failure;
    }
}
