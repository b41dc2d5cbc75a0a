/*
 * Runs a boolean union, difference or intersection on two curves picked one at a time and adds the
 * result curves to the document, leaving both inputs in place. Each prompt returns early on
 * cancel. A null or empty boolean result ends with Failure and adds nothing.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

// CrvBoolean: Union / Difference / Intersection 2 curves (offset polylines dùng cái này)
public class CmdSCrvBoolean : Command
{
    public override string EnglishName => "SCrvBoolean";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go1 = new GetObject();
        go1.SetCommandPrompt("Chọn curve A");
        go1.GeometryFilter = ObjectType.Curve;
        go1.Get();
        if (go1.CommandResult() != Rhino.Commands.Result.Success) return go1.CommandResult();
        // Only one curve is taken from each pick; curve A stays selected after its pick, so the
        // second pick takes no preselection and curve B needs its own click.
        var crvA = go1.Object(0).Curve();

        var go2 = new GetObject();
        go2.SetCommandPrompt("Chọn curve B");
        go2.GeometryFilter = ObjectType.Curve;
        go2.EnablePreSelect(false, true);
        go2.Get();
        if (go2.CommandResult() != Rhino.Commands.Result.Success) return go2.CommandResult();
        var crvB = go2.Object(0).Curve();

        var goOp = new GetOption();
        goOp.SetCommandPrompt("Boolean operation:");
        int oUnion = goOp.AddOption("Union");
        int oDiff = goOp.AddOption("Difference");
        int oInter = goOp.AddOption("Intersection");
        goOp.Get();
        if (goOp.CommandResult() != Rhino.Commands.Result.Success) return goOp.CommandResult();

        Curve[] result = null;
        // Option() is read only after a successful Get, so it is set here. An index matching none
        // of the three leaves result null and falls into the failure branch.
        int opt = goOp.Option().Index;
        // Union takes both curves in one array, while difference removes B from A, so pick order
        // matters. All three operations use the document's absolute tolerance.
        if (opt == oUnion)
            result = Curve.CreateBooleanUnion(new[] { crvA, crvB }, doc.ModelAbsoluteTolerance);
        else if (opt == oDiff)
            result = Curve.CreateBooleanDifference(crvA, crvB, doc.ModelAbsoluteTolerance);
        else if (opt == oInter)
            result = Curve.CreateBooleanIntersection(crvA, crvB, doc.ModelAbsoluteTolerance);

        if (result == null || result.Length == 0)
        {
            RhinoApp.WriteLine("SCrvBoolean: không tạo được kết quả.");
            return Rhino.Commands.Result.Failure;
        }

        // Every result curve goes on the layer index given by LayerHelper.Outline rather than on
        // the layer of either input.
        var attrs = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
        foreach (var c in result)
            doc.Objects.AddCurve(c, attrs);

        doc.Views.Redraw();
        RhinoApp.WriteLine($"SCrvBoolean: {result.Length} curves.");
        return Rhino.Commands.Result.Success;
    }
}
