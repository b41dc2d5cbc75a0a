using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;
using System.Linq;

namespace RhinoTool.Commands;

/// <summary>
/// Scales the selection uniformly about its bounding-box centre so the width and height fit inside
/// a target box.
/// </summary>
public class CmdSScaleToFit : Command
{
    public override string EnglishName => "SScaleToFit";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetObject();
        go.SetCommandPrompt("Chọn objects cần scale to fit");
        go.EnablePreSelect(true, true);
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Rhino.Commands.Result.Success) return go.CommandResult();

        var bb = GeometryHelper.GetBBox(go.Objects());

        // Hỏi target width
        double curW = bb.Diagonal.X;
        double curH = bb.Diagonal.Y;

        var goW = new GetNumber();
        goW.SetCommandPrompt($"Chiều rộng đích (hiện tại: {curW:F1})");
        goW.SetDefaultNumber(curW);
        goW.AcceptNothing(true);
        goW.Get();

        var goH = new GetNumber();
        goH.SetCommandPrompt($"Chiều cao đích (hiện tại: {curH:F1})");
        goH.SetDefaultNumber(curH);
        goH.AcceptNothing(true);
        goH.Get();

        // Pressing Enter without a number leaves the current size, so that axis contributes a
        // ratio of 1.
        double targetW = goW.CommandResult() == Rhino.Commands.Result.Success ? goW.Number() : curW;
        double targetH = goH.CommandResult() == Rhino.Commands.Result.Success ? goH.Number() : curH;

        // A zero extent, such as a line lying along X, sets no limit instead of dividing by zero;
        // with both extents zero the scale stays 1.
        double scaleX = curW > 0 ? targetW / curW : double.PositiveInfinity;
        double scaleY = curH > 0 ? targetH / curH : double.PositiveInfinity;
        // Uniform scale để giữ tỷ lệ (chọn theo tỷ lệ nhỏ hơn = vừa đủ trong target box)
        double scale  = System.Math.Min(scaleX, scaleY);
        if (double.IsInfinity(scale)) scale = 1.0;

        var center = bb.Center;
        var xform = Transform.Scale(center, scale);

        foreach (var objRef in go.Objects())
            doc.Objects.Transform(objRef.ObjectId, xform, true);

        doc.Views.Redraw();
        RhinoApp.WriteLine($"SScaleToFit: scale={scale:F4}  ({curW:F1}×{curH:F1}) → ({curW*scale:F1}×{curH*scale:F1})");
        return Rhino.Commands.Result.Success;
    }
}
