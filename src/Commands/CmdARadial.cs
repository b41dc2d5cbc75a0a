/*
 * Rotates copies of picked objects about a vertical axis through a picked center, spreading them
 * over a total angle given in degrees. It asks for the center first, then the objects
 * (preselection is not used), then the count including the original, then the angle. A canceled
 * prompt returns its result. Step index i rotates one duplicate of every source snapshot by i
 * steps.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Collections.Generic;

namespace RhinoTool.Commands;

public class CmdARadial : Command
{
    public override string EnglishName => "ARadial";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gp = new GetPoint();
        gp.SetCommandPrompt("Tâm xoay (rotation center)");
        gp.Get();
        if (gp.CommandResult() != Rhino.Commands.Result.Success) return gp.CommandResult();
        var center = gp.Point();

        var go = new GetObject();
        go.SetCommandPrompt("Chọn objects để array radial");
        go.EnablePreSelect(false, true);
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Rhino.Commands.Result.Success) return go.CommandResult();

        var gi = new GetInteger();
        gi.SetCommandPrompt("Số lượng (bao gồm bản gốc)");
        gi.SetDefaultInteger(6);
        gi.SetLowerLimit(2, false);
        gi.Get();
        if (gi.CommandResult() != Rhino.Commands.Result.Success) return gi.CommandResult();

        var gn = new GetNumber();
        gn.SetCommandPrompt("Góc tổng (360 = vòng tròn đầy đủ)");
        gn.SetDefaultNumber(360);
        gn.Get();
        if (gn.CommandResult() != Rhino.Commands.Result.Success) return gn.CommandResult();

        int count = gi.Number();
        double totalAngle = System.Math.PI * gn.Number() / 180.0;
        // The total angle is split into count parts, not count − 1. For example, 360° with 6 gives
        // 60° steps and copies at 60…300°, while 180° with 6 gives 30° steps ending at 150°.
        double step = totalAngle / count;

        var srcData = new List<(GeometryBase, Rhino.DocObjects.ObjectAttributes)>();
        foreach (var objRef in go.Objects())
            srcData.Add((objRef.Geometry().Duplicate(), objRef.Object().Attributes.Duplicate()));

        // The loop starts at 1 because the untouched originals occupy step 0.
        for (int i = 1; i < count; i++)
        {
            var xform = Transform.Rotation(step * i, Vector3d.ZAxis, center);
            foreach (var (geom, attrs) in srcData)
            {
                var dup = geom.Duplicate();
                dup.Transform(xform);
                doc.Objects.Add(dup, attrs);
            }
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"ARadial: {count} copies  góc bước={step * 180 / System.Math.PI:F2}°");
        return Rhino.Commands.Result.Success;
    }
}
