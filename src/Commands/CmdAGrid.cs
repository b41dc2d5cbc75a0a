/*
 * Copies picked objects into a rows × columns grid by translation alone: column index times X
 * spacing along X, row index times Y spacing along Y. Preselected objects are accepted, and any
 * canceled prompt returns its result before anything is added. Source geometry and attributes are
 * duplicated once, then every grid cell except the first receives one duplicate of each.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;
using System.Collections.Generic;

namespace RhinoTool.Commands;

// AGrid: array chọn objects thành grid rows×cols, hỏi spacing x và y
public class CmdAGrid : Command
{
    public override string EnglishName => "AGrid";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetObject();
        go.SetCommandPrompt("Chọn objects để array grid");
        go.EnablePreSelect(true, true);
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Rhino.Commands.Result.Success) return go.CommandResult();

        var gi1 = new GetInteger();
        gi1.SetCommandPrompt("Số hàng (Rows)");
        gi1.SetDefaultInteger(3);
        gi1.SetLowerLimit(1, false);
        gi1.Get();
        if (gi1.CommandResult() != Rhino.Commands.Result.Success) return gi1.CommandResult();

        var gi2 = new GetInteger();
        gi2.SetCommandPrompt("Số cột (Columns)");
        gi2.SetDefaultInteger(4);
        gi2.SetLowerLimit(1, false);
        gi2.Get();
        if (gi2.CommandResult() != Rhino.Commands.Result.Success) return gi2.CommandResult();

        // No limits are set on spacing, so a negative value lays the grid toward −X or −Y, and
        // zero stacks copies on the originals.
        var gn1 = new GetNumber();
        gn1.SetCommandPrompt("Khoảng cách X (spacing X)");
        gn1.SetDefaultNumber(50);
        gn1.Get();
        if (gn1.CommandResult() != Rhino.Commands.Result.Success) return gn1.CommandResult();

        var gn2 = new GetNumber();
        gn2.SetCommandPrompt("Khoảng cách Y (spacing Y)");
        gn2.SetDefaultNumber(50);
        gn2.Get();
        if (gn2.CommandResult() != Rhino.Commands.Result.Success) return gn2.CommandResult();

        var srcData = new List<(GeometryBase, ObjectAttributes)>();
        foreach (var objRef in go.Objects())
            srcData.Add((objRef.Geometry().Duplicate(), objRef.Object().Attributes.Duplicate()));

        // Example: 3 rows × 4 columns at spacing 50 reaches an offset of (150, 100). Eleven cells
        // receive copies, since the origin cell holds the originals.
        for (int row = 0; row < gi1.Number(); row++)
        {
            for (int col = 0; col < gi2.Number(); col++)
            {
                if (row == 0 && col == 0) continue; // bỏ qua position gốc
                var xform = Transform.Translation(
                    new Vector3d(col * gn1.Number(), row * gn2.Number(), 0));
                foreach (var (geom, attrs) in srcData)
                {
                    var dup = geom.Duplicate();
                    dup.Transform(xform);
                    doc.Objects.Add(dup, attrs);
                }
            }
        }

        doc.Views.Redraw();
        // The printed total is rows × columns, which includes the original position; a 1×1 grid
        // adds nothing.
        RhinoApp.WriteLine($"AGrid: {gi1.Number()}×{gi2.Number()} = {gi1.Number() * gi2.Number()} objects");
        return Rhino.Commands.Result.Success;
    }
}
