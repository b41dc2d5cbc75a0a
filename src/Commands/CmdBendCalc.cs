/*
 * Lists the materials, then asks for a material, a sheet thickness, an inside radius and a bend
 * angle. From these it computes the bend allowance, the bend deduction and the outside setback,
 * using the K-factor that MaterialDatabase gives for the chosen material, and prints them to the
 * command line. Cancelling any of the four prompts ends the command with that prompt's result
 * before anything is computed. A final Yes places a one-line summary as text on the annotation
 * layer at a picked point.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Geometry;
using System;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

public class CmdBendCalc : Command
{
    public override string EnglishName => "BendCalc";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        RhinoApp.WriteLine("=== MATERIAL ===");
        // The list is printed 1-based so its numbers match the limits set on the integer prompt
        // below.
        for (int i = 0; i < MaterialDatabase.Materials.Length; i++)
            RhinoApp.WriteLine($"  [{i+1}] {MaterialDatabase.Materials[i]}");

        var gi = new GetInteger();
        gi.SetCommandPrompt($"Chọn vật liệu (1-{MaterialDatabase.Materials.Length})");
        // Both limits are inclusive (false means not strict), so Number()-1 is always a valid
        // index into Materials.
        gi.SetLowerLimit(1, false); gi.SetUpperLimit(MaterialDatabase.Materials.Length, false); gi.SetDefaultInteger(1);
        gi.Get();
        if (gi.CommandResult() != Result.Success) return gi.CommandResult();
        var mat = MaterialDatabase.Materials[gi.Number() - 1];

        var gt = new GetNumber(); gt.SetCommandPrompt("Chiều dày tấm (t, mm)"); gt.SetDefaultNumber(1.5); gt.Get();
        if (gt.CommandResult() != Result.Success) return gt.CommandResult();
        double t = gt.Number();

        // The default inside radius is the thickness just entered.
        var grIn = new GetNumber(); grIn.SetCommandPrompt("Bán kính bẻ bên trong (R, mm)"); grIn.SetDefaultNumber(t); grIn.Get();
        if (grIn.CommandResult() != Result.Success) return grIn.CommandResult();
        double R = grIn.Number();

        var ga = new GetNumber(); ga.SetCommandPrompt("Góc bẻ (độ)"); ga.SetDefaultNumber(90); ga.Get();
        if (ga.CommandResult() != Result.Success) return ga.CommandResult();
        double angle = ga.Number();

        double K = MaterialDatabase.GetKFactor(mat);
        double angleRad = angle * Math.PI / 180;
        // BA is the arc length of the neutral axis, which lies K·t outside the inside radius. For
        // example, t=1.5, R=1.5, 90° and a K of 0.5 give (1.5+0.75)·1.5708 ≈ 3.534 mm.
        double BA = (R + K * t) * angleRad;
        // BD is two outside setbacks minus BA: with the same numbers, 2·tan(45°)·3.0 − 3.534 ≈
        // 2.466 mm.
        double BD = 2 * Math.Tan(angleRad / 2) * (R + t) - BA;
        // Outside setback, tan(θ/2)·(R+t): 3.0 mm in the example.
        double OSSB = Math.Tan(angleRad / 2) * (R + t);

        RhinoApp.WriteLine($"╔═══════════════════════════════════╗");
        RhinoApp.WriteLine("║ BEND CALCULATION – " + mat + "         ");
        RhinoApp.WriteLine($"║  t = {t:F2}mm   R = {R:F2}mm   K = {K:F3}");
        RhinoApp.WriteLine($"║  Angle = {angle:F1}°");
        RhinoApp.WriteLine("║─────────────────────────────────");
        RhinoApp.WriteLine($"║  Bend Allowance (BA) = {BA:F3} mm");
        RhinoApp.WriteLine($"║  Bend Deduction  (BD) = {BD:F3} mm");
        RhinoApp.WriteLine($"║  OSSB             = {OSSB:F3} mm");
        RhinoApp.WriteLine($"╚═══════════════════════════════════╝");

        var gpOpt = new GetOption();
        gpOpt.SetCommandPrompt("Đặt kết quả vào bản vẽ?");
        int iYes = gpOpt.AddOption("Yes"); gpOpt.AddOption("No");
        gpOpt.Get();
        // Option() is null when the user presses Enter or cancels, so anything but an explicit Yes
        // skips placement, and the command still returns Success.
        if (gpOpt.Option()?.Index == iYes)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Vị trí đặt kết quả");
            gp.Get();
            if (gp.CommandResult() == Result.Success)
            {
                var txt = DimHelper.MakeText($"BA={BA:F2}  BD={BD:F2}  OSSB={OSSB:F2} [t={t},{mat},{angle:F0}°]",
                    gp.Point(), 3.5);
                var attr = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };
                doc.Objects.AddText(txt, attr);
                doc.Views.Redraw();
            }
        }
        return Result.Success;
    }
}
