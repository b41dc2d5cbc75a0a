/*
 * Sets the active viewport's construction plane in one of three ways picked at a prompt: to world
 * XY, to the frame of a clicked surface, or to a plane through three clicked points. The chosen
 * option's index is compared with the indices returned by AddOption, and the last branch handles
 * 3Points. Cancelling any prompt returns that prompt's result before the plane is changed. Only
 * the active viewport changes, and then every view is redrawn.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;

namespace RhinoTool.Commands
{
    /// <summary>
    /// CPlaneQ – Đặt Construction Plane nhanh theo 3 cách thực tế:
    ///  1. [Surface]  – Click 1 mặt → CPlane căn theo mặt đó
    ///  2. [3Pt]      – Gốc → Điểm X → Điểm Y
    ///  3. [WorldXY]  – Reset về Front/XY gốc
    /// </summary>
    public class CmdCPlaneQ : Command
    {
        public override string EnglishName => "CPlaneQ";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Menu lựa chọn cách căn CPlane
            GetOption go = new GetOption();
            go.SetCommandPrompt("CPlane theo:");
            int idxSurface = go.AddOption("Surface");
            int idx3Pt     = go.AddOption("3Points");
            int idxWorld   = go.AddOption("WorldXY");
            go.Get();
            if (go.CommandResult() != Rhino.Commands.Result.Success)
                return go.CommandResult();

            RhinoView view = doc.Views.ActiveView;
            if (view == null) return Result.Failure;

            // Option() is read only after the Success check above, so a chosen option is present
            // here.
            int optSel = go.Option().Index;

            if (optSel == idxWorld)
            {
                view.ActiveViewport.SetConstructionPlane(Plane.WorldXY);
                RhinoApp.WriteLine("CPlaneQ: World XY");
            }
            else if (optSel == idxSurface)
            {
                GetObject gs = new GetObject();
                gs.SetCommandPrompt("Chọn surface");
                gs.GeometryFilter = ObjectType.Surface;
                gs.Get();
                if (gs.CommandResult() != Rhino.Commands.Result.Success)
                    return gs.CommandResult();

                Surface surf = gs.Object(0).Surface();
                if (surf == null) return Result.Failure;

                // ClosestPoint turns the click location into surface parameters, so the frame is
                // taken where the user clicked rather than at the surface's domain start. FrameAt
                // then gives a plane with its origin at that point and its normal along the
                // surface normal.
                surf.ClosestPoint(gs.Object(0).SelectionPoint(), out double u, out double v);
                surf.FrameAt(u, v, out Plane frame);

                view.ActiveViewport.SetConstructionPlane(frame);
                RhinoApp.WriteLine("CPlaneQ: Surface");
            }
            else
            {
                // 3 điểm
                GetPoint gp0 = new GetPoint();
                gp0.SetCommandPrompt("Điểm gốc (Origin)");
                gp0.Get();
                if (gp0.CommandResult() != Rhino.Commands.Result.Success)
                    return gp0.CommandResult();

                GetPoint gp1 = new GetPoint();
                gp1.SetCommandPrompt("Điểm trên trục X");
                // Draws a rubber-band line from the origin while the X-axis point is picked, and
                // the same is done for the third point.
                gp1.DrawLineFromPoint(gp0.Point(), true);
                gp1.Get();
                if (gp1.CommandResult() != Rhino.Commands.Result.Success)
                    return gp1.CommandResult();

                GetPoint gp2 = new GetPoint();
                gp2.SetCommandPrompt("Điểm trên mặt phẳng XY");
                gp2.DrawLineFromPoint(gp0.Point(), true);
                gp2.Get();
                if (gp2.CommandResult() != Rhino.Commands.Result.Success)
                    return gp2.CommandResult();

                // The X axis runs from the origin toward the second point, and the third point
                // decides which side of that axis the plane's Y direction lies on.
                Plane cp = new Plane(gp0.Point(), gp1.Point(), gp2.Point());
                view.ActiveViewport.SetConstructionPlane(cp);
                RhinoApp.WriteLine("CPlaneQ: 3 Points");
            }

            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
