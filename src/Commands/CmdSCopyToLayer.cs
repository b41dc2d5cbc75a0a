/*
 * Adds duplicates of picked objects onto a layer chosen by its table index, leaving the originals
 * in place. Non-deleted layers are printed with their index. The typed index is then
 * range-checked, and choosing a deleted layer ends the command with Failure.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

public class CmdSCopyToLayer : Command
{
    public override string EnglishName => "SCopyToLayer";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetObject();
        go.SetCommandPrompt("Chọn objects cần copy sang layer khác");
        go.EnablePreSelect(true, true);
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Rhino.Commands.Result.Success) return go.CommandResult();

        // Show layer list để user chọn
        RhinoApp.WriteLine("=== Danh sách layer ===");
        // The loop walks raw table indices and skips deleted layers, so printed numbers can have
        // gaps. They are still the exact indices the prompt accepts.
        for (int i = 0; i < doc.Layers.Count; i++)
        {
            if (doc.Layers[i].IsDeleted) continue;
            RhinoApp.WriteLine($"  [{i}] {doc.Layers[i].FullPath}");
        }

        var goLayer = new GetInteger();
        goLayer.SetCommandPrompt("Nhập index layer đích");
        goLayer.SetLowerLimit(0, false);
        // The range check allows any table index, deleted layers included, because the upper limit
        // comes from the raw count; a deleted layer is refused below.
        goLayer.SetUpperLimit(doc.Layers.Count - 1, false);
        goLayer.Get();
        if (goLayer.CommandResult() != Rhino.Commands.Result.Success) return goLayer.CommandResult();

        int targetLayer = goLayer.Number();
        if (doc.Layers[targetLayer].IsDeleted) { RhinoApp.WriteLine("SCopyToLayer: layer này đã bị xóa."); return Rhino.Commands.Result.Failure; }
        // These attributes are fresh apart from the layer index, so nothing else from the source
        // attributes reaches the copies. One instance serves every added object.
        var attrs = new ObjectAttributes { LayerIndex = targetLayer };

        foreach (var objRef in go.Objects())
        {
            var geom = objRef.Geometry().Duplicate();
            doc.Objects.Add(geom, attrs);
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"SCopyToLayer: copy {go.ObjectCount} objects → layer [{doc.Layers[targetLayer].Name}]");
        return Rhino.Commands.Result.Success;
    }
}
