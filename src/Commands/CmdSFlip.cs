/*
 * Mirrors picked objects across a plane through the center of their combined bounding box, either
 * replacing them or adding mirrored copies. FlipX and FlipY use planes whose normals are the X and
 * Y axes. KeepOriginal uses the X-normal plane but adds copies instead.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

public class CmdSFlip : Command
{
    public override string EnglishName => "SFlip";

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetObject();
        go.SetCommandPrompt("Chọn objects cần mirror/flip");
        go.EnablePreSelect(true, true);
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Rhino.Commands.Result.Success) return go.CommandResult();

        var bb = GeometryHelper.GetBBox(go.Objects());
        var center = bb.Center;

        var gop = new GetOption();
        gop.SetCommandPrompt("Flip theo:");
        int oX = gop.AddOption("FlipX"), oY = gop.AddOption("FlipY"), oKeep = gop.AddOption("KeepOriginal");
        bool keepOriginal = false;
        // The option result is not checked, so a cancel or no choice falls to the last branch: an
        // X-normal mirror done in place.
        gop.Get();

        Transform xform;
        if (gop.Option()?.Index == oX)
            xform = Transform.Mirror(center, Vector3d.XAxis); // flip horizontal = mirror qua trục Y
        else if (gop.Option()?.Index == oY)
            xform = Transform.Mirror(center, Vector3d.YAxis); // flip vertical = mirror qua trục X
        else if (gop.Option()?.Index == oKeep)
        {
            keepOriginal = true;
            xform = Transform.Mirror(center, Vector3d.XAxis);
        }
        else
            xform = Transform.Mirror(center, Vector3d.XAxis);

        foreach (var objRef in go.Objects())
        {
            if (keepOriginal)
            {
                // Copies get fresh attributes with only the source layer carried over.
                var attrs = new ObjectAttributes { LayerIndex = objRef.Object().Attributes.LayerIndex };
                var dup = objRef.Geometry().Duplicate();
                dup.Transform(xform);
                doc.Objects.Add(dup, attrs);
            }
            else
            {
                // Passing true deletes the original, so the mirrored object replaces it. For
                // example, with FlipX and a center at X 10, a point at X 15 moves to X 5.
                doc.Objects.Transform(objRef.ObjectId, xform, true);
            }
        }
        doc.Views.Redraw();
        return Rhino.Commands.Result.Success;
    }
}
