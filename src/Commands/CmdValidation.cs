/*
 * Two checks that draw markers for geometric problems onto warning layers. ClashCheck intersects
 * every pair of selected breps and every pair of selected curves. It adds spheres, labels,
 * intersection curves and crosshairs on layer CLASH_DETECTED, then reports a clash count.
 * ToleranceCheck compares the end points of every pair of selected curves and marks near-misses
 * within a chosen gap on layer GAP_ERRORS. Both only add new objects and leave the selected ones
 * unchanged.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace RhinoTool.Commands;

// ─── CLASH CHECKER ───────────────────────────────────────────────
public class CmdClashCheck : Command
{
    public override string EnglishName => "ClashCheck";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // Select objects
        var go = new GetObject();
        go.SetCommandPrompt("Chọn tất cả objects cần kiểm tra clash");
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve | Rhino.DocObjects.ObjectType.Brep;
        go.EnablePreSelect(true, true);
        go.GetMultiple(2, 0);
        if (go.CommandResult() != Result.Success) return go.CommandResult();

        // All markers share these attributes, so they all land on the layer index that
        // LayerHelper.GetOrCreate returns for this name.
        var clashAttr = new Rhino.DocObjects.ObjectAttributes
        {
            LayerIndex = LayerHelper.GetOrCreate(doc, "CLASH_DETECTED", Color.FromArgb(255, 0, 0))
        };

        int clashCount = 0;

        // Split selection into breps and curves

        var breps  = new List<(Brep Brep, int OrigIdx)>();
        var curves = new List<(Curve Curve, int OrigIdx)>();

        // An object goes into breps if it yields a Brep and into curves otherwise, so a brep is
        // never tested against a curve.
        for (int i = 0; i < go.ObjectCount; i++)
        {
            var brep  = go.Object(i).Brep();
            var curve = go.Object(i).Curve();
            if (brep != null) breps.Add((brep, i));
            else if (curve != null) curves.Add((curve, i));
        }

        // Brep-Brep intersection
        for (int i = 0; i < breps.Count; i++)
        for (int j = i + 1; j < breps.Count; j++)
        {
            // Each unordered pair is tested once, so n breps give n(n-1)/2 tests; for example, 4
            // breps give 6.
            if (Intersection.BrepBrep(breps[i].Brep, breps[j].Brep,
                    doc.ModelAbsoluteTolerance, out var crvs, out var pts))
            {
                // A pair counts as one clash however many curves or points it yields. Every point
                // gets a radius-5 sphere and a label carrying that pair's clash number.
                if ((crvs != null && crvs.Length > 0) || (pts != null && pts.Length > 0))
                {
                    clashCount++;
                    // Mark clash with red sphere at intersection points
                    if (pts != null)
                        foreach (var pt in pts)
                        {
                            doc.Objects.AddSphere(new Sphere(pt, 5.0), clashAttr);
                            var clashTxt = DimHelper.MakeText($"CLASH #{clashCount}", pt, 3.5, TextJustification.Bottom | TextJustification.Left);
                            doc.Objects.AddText(clashTxt, clashAttr);
                        }
                    if (crvs != null)
                        foreach (var c in crvs)
                            doc.Objects.AddCurve(c, clashAttr);
                }
            }
        }

        // Curve-Curve intersection
        for (int i = 0; i < curves.Count; i++)
        for (int j = i + 1; j < curves.Count; j++)
        {
            var events = Intersection.CurveCurve(curves[i].Curve, curves[j].Curve,
                doc.ModelAbsoluteTolerance, doc.ModelAbsoluteTolerance);
            if (events != null && events.Count > 0)
            {
                foreach (var ev2 in events)
                {
                    // clashCount rises only for overlap events, while a size-8 crosshair is drawn
                    // at PointA of every event, point crossings included.
                    if (ev2.IsOverlap) clashCount++;
                    var (h, v) = GeometryHelper.MakeCrosshair(ev2.PointA, 8.0);
                    doc.Objects.AddLine(h, clashAttr);
                    doc.Objects.AddLine(v, clashAttr);
                }
            }
        }

        doc.Views.Redraw();

        if (clashCount == 0)
            RhinoApp.WriteLine($"ClashCheck: ✓ Không phát hiện clash nào!");
        else
            RhinoApp.WriteLine($"ClashCheck: ⚠ Phát hiện {clashCount} clash! (layer CLASH_DETECTED)");

        return Result.Success;
    }
}

// ─── TOLERANCE CHECKER ───────────────────────────────────────────
public class CmdToleranceCheck : Command
{
    public override string EnglishName => "ToleranceCheck";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetObject();
        go.SetCommandPrompt("Chọn curves cần kiểm tra gap");
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
        go.EnablePreSelect(true, true);
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Result.Success) return go.CommandResult();

        var getTol = new GetNumber();
        getTol.SetCommandPrompt("Gap tolerance cần kiểm tra (mm)");
        getTol.SetDefaultNumber(0.1);
        getTol.Get();
        // A skipped or cancelled tolerance prompt uses 0.1. The value is compared directly with
        // model-space distances, with no unit conversion.
        double tol = getTol.CommandResult() == Result.Success ? getTol.Number() : 0.1;

        var errAttr = new Rhino.DocObjects.ObjectAttributes
        {
            LayerIndex = LayerHelper.GetOrCreate(doc, "GAP_ERRORS", Color.FromArgb(255, 100, 0))
        };

        // Null curves are filtered out, so the loops below index only real curves.
        var curves = go.Objects().Select(r => r.Curve()).Where(c => c != null).ToList()!;
        int errors = 0;

        for (int i = 0; i < curves.Count; i++)
        for (int j = i + 1; j < curves.Count; j++)
        {
            // All four start/end pairings are checked, so one pair of curves can raise up to four
            // gaps.
            var endpts = new[]
            {
                (curves[i]!.PointAtStart, curves[j]!.PointAtStart),
                (curves[i]!.PointAtStart, curves[j]!.PointAtEnd),
                (curves[i]!.PointAtEnd,   curves[j]!.PointAtStart),
                (curves[i]!.PointAtEnd,   curves[j]!.PointAtEnd),
            };
            foreach (var (p1, p2) in endpts)
            {
                double gap = p1.DistanceTo(p2);
                // Gaps of 0.001 or less count as joined and gaps above tol count as intended, so
                // only the band in between is flagged. With tol 0.1, a gap of 0.05 is flagged,
                // while 0.0005 and 0.2 are not.
                if (gap > 0.001 && gap <= tol)
                {
                    errors++;
                    doc.Objects.AddLine(new Line(p1, p2), errAttr);
                    // The label sits at the midpoint of the gap line and shows the gap to three
                    // decimals.
                    var gapTxt = DimHelper.MakeText($"GAP {gap:F3}", (p1 + p2) / 2, 2.5, TextJustification.Bottom | TextJustification.Left);
                    doc.Objects.AddText(gapTxt, errAttr);
                }
            }
        }

        doc.Views.Redraw();
        if (errors == 0)
            RhinoApp.WriteLine($"ToleranceCheck: ✓ Không có gap nào < {tol:F3}mm");
        else
            RhinoApp.WriteLine($"ToleranceCheck: ⚠ Phát hiện {errors} gap! (layer GAP_ERRORS)");

        return Result.Success;
    }
}
