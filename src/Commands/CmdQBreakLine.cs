/*
 * Asks for a break-line style and two picked points, then offsets sample points sideways from the
 * straight span and interpolates them into curves on the OUTLINE layer. The offset amplitude is 4%
 * of the span. The zigzag and S styles draw one curve through start and end, while the cylindrical
 * style draws two parallel wavy curves.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

public class CmdQBreakLine : Command
{
    public override string EnglishName => "QBreakLine";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var goType = new GetOption();
        goType.SetCommandPrompt("Kiểu break line:");
        int optZ = goType.AddOption("Straight_ZigZag");
        int optC = goType.AddOption("Curved_S");
        int optS = goType.AddOption("Cylindrical");    // hai đường song song
        goType.Get();
        if (goType.CommandResult() != Result.Success) return goType.CommandResult();
        int type = goType.Option().Index;

        var gp1 = new GetPoint(); gp1.SetCommandPrompt("Điểm đầu break line");
        gp1.Get(); if (gp1.CommandResult() != Result.Success) return gp1.CommandResult();
        var gp2 = new GetPoint();
        gp2.SetCommandPrompt("Điểm cuối break line");
        gp2.DrawLineFromPoint(gp1.Point(), true);
        gp2.Get(); if (gp2.CommandResult() != Result.Success) return gp2.CommandResult();

        Point3d start = gp1.Point(), end = gp2.Point();
        var dir = end - start;
        double len = dir.Length;
        dir.Unitize();
        // Rotates the unit direction 90° in the XY plane and drops any Z component, so every
        // sideways offset lies parallel to XY.
        var perp = new Vector3d(-dir.Y, dir.X, 0);   // vuông góc

        var attrs = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
        // For a 100-unit span amp is 4; a zero-length span gives amp 0 and every sample collapses
        // onto start.
        double amp = len * 0.04;

        List<Point3d> pts = new();
        // The cylindrical style samples its own ends at t=0 and t=1, so start and end are left out
        // of pts for it.
        if (type != optS) pts.Add(start);

        if (type == optZ)
        {
            // Zigzag: 8 đoạn
            for (int i = 1; i < 8; i++)
            {
                double t  = i / 8.0;
                // Odd i offsets by -amp and even i by +amp, so t=0.125 sits at -amp; with start
                // and end this gives 9 points.
                double sg = (i % 2 == 0) ? 1 : -1;
                pts.Add(start + dir * len * t + perp * amp * sg);
            }
        }
        else if (type == optC)
        {
            // S-curve: sine wave
            int steps = 20;
            for (int i = 1; i < steps; i++)
            {
                double t  = (double)i / steps;
                // One full sine period spans the line: t=0.25 peaks at +amp and t=0.75 at -amp; 19
                // inner points plus both ends make 21.
                double wave = amp * Math.Sin(t * Math.PI * 2);
                pts.Add(start + dir * len * t + perp * wave);
            }
        }
        else
        {
            // Cylindrical: hai đường song song (double sine wave)
            var pts2 = new List<Point3d>();
            int n = 16;
            // The loop includes t=0 and t=1, so both curves run the full span offset ±amp from
            // the wave, and they never cross.
            for (int i = 0; i <= n; i++)
            {
                double t   = (double)i / n;
                double wave = amp * Math.Sin(t * Math.PI * 2);
                pts.Add(start + dir * len * t + perp * (wave + amp));
                pts2.Add(start + dir * len * t + perp * (wave - amp));
            }
            // Draw second curve
            var crv2 = Curve.CreateInterpolatedCurve(pts2, 3);
            if (crv2 != null) doc.Objects.AddCurve(crv2, attrs);
        }
        if (type != optS) pts.Add(end);

        // Degree 1 keeps the zigzag segments straight; the wave styles use degree 3 for a smooth
        // curve.
        var crv = Curve.CreateInterpolatedCurve(pts, type == optZ ? 1 : 3);
        if (crv != null) doc.Objects.AddCurve(crv, attrs);

        doc.Views.Redraw();
        return Result.Success;
    }
}
