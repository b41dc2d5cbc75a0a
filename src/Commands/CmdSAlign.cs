/*
 * Moves two or more picked objects so that one chosen side or centre of each object's own box
 * lines up with the same side or centre of the box that GeometryHelper.GetBBox gives for the whole
 * selection. The selection is taken first and that box is computed once from it. One option then
 * picks the edge, and every object is translated along a single axis. Top and Bottom work on Y, so
 * the alignment is in plan.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    /// <summary>SAlign — align objects: left/right/top/bottom/centerX/centerY.</summary>
    public class CmdSAlign : Command
    {
        public override string EnglishName => "SAlign";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn objects cần align");
            go.EnablePreSelect(true, true);
            // Needs at least two objects; the 0 means there is no upper limit.
            go.GetMultiple(2, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var bbox = GeometryHelper.GetBBox(go.Objects());

            var gopt = new GetOption();
            gopt.SetCommandPrompt("Align theo:");
            int opL = gopt.AddOption("Left");
            int opR = gopt.AddOption("Right");
            int opT = gopt.AddOption("Top");
            int opB = gopt.AddOption("Bottom");
            int opCX = gopt.AddOption("CenterX");
            int opCY = gopt.AddOption("CenterY");
            gopt.Get();
            if (gopt.CommandResult() != Result.Success) return gopt.CommandResult();
            int ch = gopt.Option().Index;

            foreach (var objRef in go.Objects())
            {
                var geo = objRef.Geometry();
                var b = geo?.GetBoundingBox(accurate: true) ?? BoundingBox.Empty;
                // Objects with no geometry or with an invalid box are left where they are.
                if (!b.IsValid) continue;
                var delta = Vector3d.Zero;
                // Only one axis of delta is set. For Left, with the selection box at Min.X = 0 and
                // an object at Min.X = 12, delta is (-12, 0, 0). An object already on the edge
                // gets a zero move.
                if (ch == opL) delta.X = bbox.Min.X - b.Min.X;
                else if (ch == opR) delta.X = bbox.Max.X - b.Max.X;
                else if (ch == opT) delta.Y = bbox.Max.Y - b.Max.Y;
                else if (ch == opB) delta.Y = bbox.Min.Y - b.Min.Y;
                else if (ch == opCX) delta.X = bbox.Center.X - b.Center.X;
                else if (ch == opCY) delta.Y = bbox.Center.Y - b.Center.Y;
                doc.Objects.Transform(objRef.ObjectId, Transform.Translation(delta), deleteOriginal: true);
            }
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
