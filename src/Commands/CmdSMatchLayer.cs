/*
 * Moves picked target objects onto the layer of one source object, in place. The source pick
 * accepts any object type, and targets are then picked without preselection. Each target gets the
 * source's layer index and commits it, and the layer name is looked up afterward for the report.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

// SMatchLayer: click 1 object → match toàn bộ object đã chọn vào layer của nó
public class CmdSMatchLayer : Command
{
    public override string EnglishName => "SMatchLayer";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var goSource = new GetObject();
        goSource.SetCommandPrompt("Chọn object NGUỒN (lấy layer từ đây)");
        goSource.Get();
        if (goSource.CommandResult() != Rhino.Commands.Result.Success) return goSource.CommandResult();

        var refObj = goSource.Object(0);
        int targetLayer = refObj.Object().Attributes.LayerIndex;

        var go = new GetObject();
        go.SetCommandPrompt("Chọn objects ĐÍCH (sẽ đổi sang layer nguồn)");
        go.EnablePreSelect(false, true);
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Rhino.Commands.Result.Success) return go.CommandResult();

        foreach (var objRef in go.Objects())
        {
            var obj = objRef.Object();
            obj.Attributes.LayerIndex = targetLayer;
            // Committing is what writes the changed layer index back to the document object.
            obj.CommitChanges();
        }

        string layerName = doc.Layers[targetLayer].Name;
        doc.Views.Redraw();
        RhinoApp.WriteLine($"SMatchLayer: đã đổi {go.ObjectCount} object → layer [{layerName}]");
        return Rhino.Commands.Result.Success;
    }
}
