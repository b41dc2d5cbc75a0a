/*
 * Cuts polysurfaces with a plane set by a world axis or by three points, then lays the section
 * curves flat on world XY, moved away from the model, on the section layer. The first option
 * decides whether one point or three points are asked for. Pressing Enter at the object prompt
 * falls back to every Brep or extrusion in the document. Each curve is rotated level, projected,
 * shifted and added, and the reported count is of curves, not of objects cut.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Drawing;
using System.Collections.Generic;
using RhinoTool.Core.Helpers;

namespace RhinoProTools.Commands.Modeling;

public class CmdClipSection : Command
{
    public override string EnglishName => "ClipSection";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetOption();
        go.SetCommandPrompt("Loại mặt cắt:");
        var optX = go.AddOption("Section_X");
        var optY = go.AddOption("Section_Y");
        var optZ = go.AddOption("Section_Z");
        go.AddOption("Custom_Plane");
        go.Get();
        if (go.CommandResult() != Result.Success) return go.CommandResult();

        var gp = new GetPoint();
        gp.SetCommandPrompt("Điểm trên mặt cắt");
        gp.Get();
        if (gp.CommandResult() != Result.Success) return gp.CommandResult();
        var pt = gp.Point();

        Plane plane;
        // Custom_Plane keeps no index, so any index other than the three axis options reaches the
        // three-point branch.
        int idx = go.Option().Index;
        if (idx == optX) plane = new Plane(pt, Vector3d.XAxis);
        else if (idx == optY) plane = new Plane(pt, Vector3d.YAxis);
        else if (idx == optZ) plane = new Plane(pt, Vector3d.ZAxis);
        else
        {
            var gp2 = new GetPoint(); gp2.SetCommandPrompt("Điểm thứ 2 (X direction)"); gp2.Get();
            var gp3 = new GetPoint(); gp3.SetCommandPrompt("Điểm thứ 3 (Y direction)"); gp3.Get();
            // Both extra points are asked for before either result is checked, and if either one
            // fails the command ends with Cancel and adds nothing.
            if (gp2.CommandResult() != Result.Success || gp3.CommandResult() != Result.Success) return Result.Cancel;
            // The picked point is the origin, the second point sets the plane's X axis and the
            // third sets which side Y lies on.
            plane = new Plane(pt, gp2.Point(), gp3.Point());
        }

        var gc = new GetObject();
        gc.SetCommandPrompt("Chọn objects cần cắt mặt (Enter=tất cả)");
        gc.GeometryFilter = ObjectType.PolysrfFilter;
        gc.AcceptNothing(true);
        gc.EnablePreSelect(true, true);
        gc.GetMultiple(0, 0);
        // Only Cancel stops here: Enter with nothing picked leaves the object count at zero, which
        // takes the whole-document branch below.
        if (gc.CommandResult() == Result.Cancel) return Result.Cancel;

        var breps = new List<Brep>();
        if (gc.ObjectCount > 0)
        {
            foreach (var r in gc.Objects())
            {
                var br = r.Brep();
                if (br != null) breps.Add(br);
            }
        }
        else
        {
            // Document objects whose geometry is a Brep or an extrusion are included; meshes are
            // left out of the default set.
            foreach (var obj in doc.Objects)
                if ((obj.Geometry is Extrusion ex ? ex.ToBrep() : obj.Geometry) is Brep br) breps.Add(br);
        }

        var sectionAttr = new ObjectAttributes { LayerIndex = LayerHelper.Section(doc) };
        int count = 0;
        foreach (var brep in breps)
        {
            // Intersection points are discarded, and a plane that misses the Brep yields null or
            // no curves, so that Brep adds nothing.
            Intersection.BrepPlane(brep, plane, doc.ModelAbsoluteTolerance, out var sectionCurves, out _);
            if (sectionCurves == null) continue;
            foreach (var sc in sectionCurves)
            {
                // Each section is first turned about the picked point until its plane lies level,
                // so flattening onto world XY keeps the profile's true shape.
                sc.Transform(Transform.Rotation(plane.ZAxis, Vector3d.ZAxis, pt));
                var projCrv = Curve.ProjectToPlane(sc, Plane.WorldXY);
                if (projCrv == null) continue;
                // Dời theo -Y để tách khỏi model gốc
                var xform = Transform.Translation(new Vector3d(0, -500, 0));
                projCrv.Transform(xform);
                // One count per curve, so a hollow part cut through its wall, giving an outer and
                // an inner loop, counts as two.
                doc.Objects.AddCurve(projCrv, sectionAttr);
                count++;
            }
        }
        doc.Views.Redraw();
        RhinoApp.WriteLine($"ClipSection: {count} section curves → layer [SECTION]");
        return Result.Success;
    }
}
