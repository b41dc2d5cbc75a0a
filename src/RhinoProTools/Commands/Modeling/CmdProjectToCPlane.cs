/*
 * Flattens picked objects onto the active view's construction plane and adds the results on the
 * outline layer, leaving the originals in place. Curves are projected, points move to their
 * closest point on the plane, and Breps and extrusions give one projected curve per edge; other
 * geometry adds nothing.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoProTools.Commands.Modeling;

public class CmdProjectToCPlane : Command
{
    public override string EnglishName => "ProjectToCPlane";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gc = new GetObject();
        gc.SetCommandPrompt("Chọn objects cần project xuống CPlane");
        gc.EnablePreSelect(true, true);
        gc.GetMultiple(1, 0);
        if (gc.CommandResult() != Result.Success) return gc.CommandResult();

        var view = doc.Views.ActiveView;
        // Without an active view there is no construction plane, so the command fails before
        // adding anything.
        if (view == null) return Result.Failure;
        var cplane = view.ActiveViewport.ConstructionPlane();

        var attr = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
        // The count is of added objects, so a box Brep with 12 edges adds 12.
        int count = 0;
        foreach (var objref in gc.Objects())
        {
            var geo = objref.Geometry();
            if (geo is Curve crv)
            {
                var proj = Curve.ProjectToPlane(crv, cplane);
                if (proj != null) { doc.Objects.AddCurve(proj, attr); count++; }
            }
            else if (geo is Point pt)
            {
                var closest = cplane.ClosestPoint(pt.Location);
                doc.Objects.AddPoint(closest, attr);
                count++;
            }
            else if ((geo is Extrusion ex ? ex.ToBrep() : geo) is Brep brep)
            {
                // Project all brep edges
                foreach (var edge in brep.Edges)
                {
                    var proj = Curve.ProjectToPlane(edge.DuplicateCurve(), cplane);
                    if (proj != null) { doc.Objects.AddCurve(proj, attr); count++; }
                }
            }
        }
        doc.Views.Redraw();
        RhinoApp.WriteLine($"ProjectToCPlane: {count} objects projected.");
        return Result.Success;
    }
}
