/*
 * Translates one or more picked objects by a vector typed in as ΔX, ΔY and ΔZ in world
 * coordinates, each value prompted in turn. The same translation is applied to every selected
 * object.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoTool.Commands
{
    /// <summary>SMove — move objects với input ΔX, ΔY, ΔZ (hỗ trợ world coordinate chính xác).</summary>
    public class CmdSMove : Command
    {
        public override string EnglishName => "SMove";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn objects cần di chuyển");
            go.EnablePreSelect(true, true);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var gx = new GetNumber();
            gx.SetCommandPrompt("ΔX (dịch theo X)");
            gx.SetDefaultNumber(0);
            gx.Get();
            // Cancelling ΔX or ΔY ends the command with nothing moved.
            if (gx.CommandResult() != Result.Success) return gx.CommandResult();

            var gy = new GetNumber();
            gy.SetCommandPrompt("ΔY (dịch theo Y)");
            gy.SetDefaultNumber(0);
            gy.Get();
            if (gy.CommandResult() != Result.Success) return gy.CommandResult();

            var gz = new GetNumber();
            gz.SetCommandPrompt("ΔZ (dịch theo Z, Enter=0)");
            gz.SetDefaultNumber(0);
            gz.AcceptNothing(true);
            gz.Get();
            // ΔZ accepts Enter. Any result other than Success, whether Enter or cancel, yields 0,
            // and the move still goes ahead.
            double dz = gz.CommandResult() == Result.Success ? gz.Number() : 0;

            var delta = new Vector3d(gx.Number(), gy.Number(), dz);
            var tr = Transform.Translation(delta);
            foreach (var objRef in go.Objects())
                doc.Objects.Transform(objRef.ObjectId, tr, deleteOriginal: true);
            doc.Views.Redraw();
            RhinoApp.WriteLine($"SMove: Δ({gx.Number():F2}, {gy.Number():F2}, {dz:F2})");
            return Result.Success;
        }
    }
}
