/*
 * Mirrors the selected objects as copies. The originals stay, and each reflected duplicate is
 * added with a copy of its source attributes. The reflection plane comes from one of five options:
 * four are fixed to the world axes or to the centre of the selection's box, and one is built from
 * two picked points.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdAMirror : Command
    {
        public override string EnglishName => "AMirror";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var goSel = new GetObject();
            goSel.SetCommandPrompt("Chọn objects cần mirror");
            goSel.EnablePreSelect(true, true);
            goSel.GetMultiple(1, 0);
            if (goSel.CommandResult() != Result.Success) return goSel.CommandResult();

            // The box is computed before the option prompt because the CenterX and CenterY planes
            // pass through its centre.
            var bbox = GeometryHelper.GetBBox(goSel.Objects());

            var goOpt = new GetOption();
            goOpt.SetCommandPrompt("Mirror theo:");
            int optX = goOpt.AddOption("WorldX");       // mirror qua trục X world
            int optY = goOpt.AddOption("WorldY");       // mirror qua trục Y world
            int optLX = goOpt.AddOption("CenterX");     // mirror qua center-line X
            int optLY = goOpt.AddOption("CenterY");     // mirror qua center-line Y
            int optC = goOpt.AddOption("Custom2Pts");   // click 2 điểm để định trục
            goOpt.Get();
            if (goOpt.CommandResult() != Result.Success) return goOpt.CommandResult();

            Transform xform;
            int res = goOpt.Option().Index;
            // This overload of Transform.Mirror takes a point and the plane's normal. WorldX
            // therefore uses a Y normal and flips Y values, while WorldY flips X values.
            if (res == optX)
                xform = Transform.Mirror(Point3d.Origin, Vector3d.YAxis); // mirror qua X-axis = flip Y
            else if (res == optY)
                xform = Transform.Mirror(Point3d.Origin, Vector3d.XAxis);
            else if (res == optLX)
                xform = Transform.Mirror(new Plane(bbox.Center, Vector3d.YAxis));
            else if (res == optLY)
                xform = Transform.Mirror(new Plane(bbox.Center, Vector3d.XAxis));
            else
            {
                var gp1 = new GetPoint(); gp1.SetCommandPrompt("Điểm 1 của trục mirror"); gp1.Get();
                var gp2 = new GetPoint(); gp2.SetCommandPrompt("Điểm 2 của trục mirror"); gp2.DrawLineFromPoint(gp1.Point(), true); gp2.Get();
                if (gp1.CommandResult() != Result.Success || gp2.CommandResult() != Result.Success) return Result.Cancel;
                // The plane's X axis runs along the picked line and its Y axis is world Z. Its
                // normal therefore lies in the XY plane, square to the line, so the copies reflect
                // across that line as seen from the top.
                xform = Transform.Mirror(new Plane(gp1.Point(), gp2.Point() - gp1.Point(), Vector3d.ZAxis));
            }

            foreach (var objRef in goSel.Objects())
            {
                // Each geometry is duplicated before it is transformed, so the original object in
                // the document is left unchanged.
                var geom = objRef.Geometry().Duplicate();
                geom.Transform(xform);
                doc.Objects.Add(geom, objRef.Object().Attributes.Duplicate());
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine($"AMirror: {goSel.ObjectCount} objects.");
            return Result.Success;
        }
    }
}
