/*
 * Checks every face of one picked Brep or surface against a minimum draft angle for a +Z or -Z
 * pull, and copies each face onto a green DRAFT_OK or red DRAFT_FAIL layer. Normals are sampled on
 * a 5 by 5 grid over each face's parameter domain, and one sample below the minimum fails the
 * whole face.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Drawing;
using RhinoTool.Core.Helpers;

namespace RhinoProTools.Commands.Modeling;

public class CmdDraftAngle : Command
{
    public override string EnglishName => "DraftAngle";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gc = new GetObject();
        gc.SetCommandPrompt("Chọn brep/surface cần kiểm tra draft angle");
        gc.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter;
        gc.Get();
        if (gc.CommandResult() != Result.Success) return gc.CommandResult();

        var gn = new GetNumber();
        gn.SetCommandPrompt("Góc draft tối thiểu (độ, thường là 1.5-3.0°)");
        gn.SetDefaultNumber(3.0);
        gn.Get();
        // Any result other than success, such as Esc, falls back to 3.0 degrees instead of ending
        // the command.
        double minDraft = gn.CommandResult() == Result.Success ? gn.Number() : 3.0;

        var go = new GetOption();
        go.SetCommandPrompt("Hướng rút khuôn (pull direction):");
        go.AddOption("PlusZ");
        var optM = go.AddOption("MinusZ");
        go.Get();
        // With no option picked, Option() is null, the comparison is false and the pull stays +Z.
        var pullDir = go.Option()?.Index == optM ? -Vector3d.ZAxis : Vector3d.ZAxis;

        var brep = gc.Object(0).Brep();
        // An object that yields no Brep is tried again through its surface.
        if (brep == null)
        {
            var surf = gc.Object(0).Surface();
            brep = surf?.ToBrep();
        }
        if (brep == null) return Result.Failure;

        var okAttr   = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "DRAFT_OK", Color.Green) };
        var failAttr = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "DRAFT_FAIL", Color.Red) };

        int ok = 0, fail = 0;
        foreach (var face in brep.Faces)
        {
            var domU = face.Domain(0); var domV = face.Domain(1);
            bool faceOk = true;
            // u and v run 0 to 4, so u / 4 gives the normalized steps 0, 0.25, 0.5, 0.75 and 1,
            // which include the face's edges.
            for (double u = 0; u <= 4; u++)
            {
                for (double v = 0; v <= 4; v++)
                {
                    double uu = domU.ParameterAt(u / 4.0);
                    double vv = domV.ParameterAt(v / 4.0);
                    var n = face.NormalAt(uu, vv);
                    if (face.OrientationIsReversed) n = -n;
                    // Draft is how far the normal is from perpendicular to the pull: a vertical
                    // wall at 90° to +Z scores 0 and fails, a wall at 87° scores 3, and a flat top
                    // at 0° scores 90. The absolute value scores a tilt the wrong way the same as
                    // the right way.
                    double angle = Math.Abs(90.0 - Vector3d.VectorAngle(n, pullDir) * 180.0 / Math.PI);
                    if (angle < minDraft) { faceOk = false; break; }
                }
                if (!faceOk) break;
            }

            // The copy is made without meshes and the picked Brep stays unchanged.
            var dupBrep = face.DuplicateFace(false);
            if (faceOk)
            {
                doc.Objects.AddBrep(dupBrep, okAttr);
                ok++;
            }
            else
            {
                doc.Objects.AddBrep(dupBrep, failAttr);
                fail++;
            }
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"DraftAngle (min={minDraft:F1}°): ✓ {ok} faces OK  ✗ {fail} faces FAIL");
        return Result.Success;
    }
}
