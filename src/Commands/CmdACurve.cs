/*
 * Places copies of picked objects at evenly spaced arc lengths along a picked curve, moving each
 * copy so the center of the objects' bounding box lands on the curve point. Prompts come in order:
 * curve, objects, count, orientation. Canceling any of the first three returns that result and
 * adds nothing. Geometry and attributes are snapshotted once, then each curve point gets a fresh
 * duplicate of every snapshot.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;
using System.Collections.Generic;

namespace RhinoTool.Commands;

public class CmdACurve : Command
{
    public override string EnglishName => "ACurve";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var goCurve = new GetObject();
        goCurve.SetCommandPrompt("Chọn curve làm path");
        goCurve.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
        goCurve.Get();
        if (goCurve.CommandResult() != Rhino.Commands.Result.Success) return goCurve.CommandResult();

        var curve = goCurve.Object(0).Curve();

        var goObj = new GetObject();
        goObj.SetCommandPrompt("Chọn object để array");
        goObj.EnablePreSelect(false, true);
        goObj.GetMultiple(1, 0);
        if (goObj.CommandResult() != Rhino.Commands.Result.Success) return goObj.CommandResult();

        var gi = new GetInteger();
        gi.SetCommandPrompt("Số lượng bản copy");
        gi.SetDefaultInteger(10);
        gi.SetLowerLimit(2, false);
        gi.Get();
        if (gi.CommandResult() != Rhino.Commands.Result.Success) return gi.CommandResult();

        var goOrient = new GetOption();
        goOrient.SetCommandPrompt("Xoay theo curve?");
        int oYes = goOrient.AddOption("Yes");
        int oNo = goOrient.AddOption("No");
        goOrient.Get();
        // A canceled or empty orientation answer leaves Option() null, which counts as No.
        bool orient = goOrient.Option()?.Index == oYes;

        int count = gi.Number();
        double curveLen = curve.GetLength();
        // Dividing by count − 1 spreads count positions from length 0 to the curve end, so count
        // 10 on a 90-long curve gives step 10. The lower limit of 2 keeps the divisor non-zero.
        double step = curveLen / (count - 1);

        var srcData = new List<(GeometryBase, Rhino.DocObjects.ObjectAttributes)>();
        foreach (var objRef in goObj.Objects())
            srcData.Add((objRef.Geometry().Duplicate(), objRef.Object().Attributes.Duplicate()));

        // Lấy điểm gốc của object (tâm bounding box)
        var bb = GeometryHelper.GetBBox(goObj.Objects());
        var baseOrigin = bb.Center;

        // Starting at 1 skips length 0, so in the example copies sit at 10, 20 … 90: count − 1
        // copies per object, the last at the curve end.
        for (int i = 1; i < count; i++)
        {
            curve.LengthParameter(step * i, out double t);
            var pt = curve.PointAt(t);
            var tanVec = curve.TangentAt(t);

            foreach (var (geom, attrs) in srcData)
            {
                var dup = geom.Duplicate();
                var xform = Transform.Translation(pt - baseOrigin);
                dup.Transform(xform);
                if (orient)
                {
                    // Rotates about world Z through the placed point by the tangent's angle in the
                    // XY plane, after the move. The angle adds to the source's existing turn, so a
                    // tangent along +X leaves the copy as the source was.
                    var rotXform = Transform.Rotation(
                        System.Math.Atan2(tanVec.Y, tanVec.X),
                        Vector3d.ZAxis,
                        pt);
                    dup.Transform(rotXform);
                }
                doc.Objects.Add(dup, attrs);
            }
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"ACurve: {count} copies dọc curve dài {curveLen:F1}mm");
        return Rhino.Commands.Result.Success;
    }
}
