/*
 * Six commands that place 2D marking annotations: centre crosshairs, a labelled grid, datum lines,
 * section markers, a north arrow and a scale bar. Each one prompts with the Rhino.Input.Custom
 * getters, builds lines, circles, polylines, hatches and text, and adds them to the document with
 * ObjectAttributes whose layer index comes from LayerHelper. Most geometry goes on the Mark layer,
 * with Section, Annotation and Hatch layers used where noted. Text and derived points are built
 * with Z forced to 0. The only state kept between runs is the MSection letter counter.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoProTools.Commands.Mark;

// ════════════════════════════════════════════════════
// MCP – Mark Center Point
// ════════════════════════════════════════════════════
public class CmdMCP : Command
{
    /// <summary>
    /// MCP repeats until the user ends it, and each picked point gets two crosshair lines, a point
    /// object and a coordinate label.
    /// </summary>
    public override string EnglishName => "MCP";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var attr = new ObjectAttributes { LayerIndex = LayerHelper.Mark(doc) };
        // sz is passed to MakeCrosshair and also sets the label offset: 0.6 * 5 = 3 units in X and
        // Y.
        double sz = 5.0;

        // A new GetPoint is made each pass. Marks added in earlier passes stay when the loop ends.
        while (true)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Điểm cần đánh dấu tâm (Enter kết thúc)");
            gp.AcceptNothing(true);
            gp.Get();
            // AcceptNothing makes Enter return Result.Nothing. That result, a cancel, or any other
            // non-Success result ends the loop.
            if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;

            var pt = gp.Point();
            var (hLine, vLine) = GeometryHelper.MakeCrosshair(pt, sz);
            doc.Objects.AddLine(hLine, attr);
            doc.Objects.AddLine(vLine, attr);
            doc.Objects.AddPoint(pt, attr);

            // The label shows X and Y to two decimals, with text height 3. It sits at Z 0 even
            // when the picked point does not.
            var txt  = DimHelper.MakeText($"({pt.X:F2}, {pt.Y:F2})",
                new Point3d(pt.X + sz * 0.6, pt.Y + sz * 0.6, 0),
                3.0, TextJustification.Left | TextJustification.Bottom);
            doc.Objects.AddText(txt, attr);
        }
        doc.Views.Redraw();
        // Returns Success even after Escape, because ending the loop is the normal exit.
        return Result.Success;
    }
}

// ════════════════════════════════════════════════════
// MGP – Mark Grid Points (A1, A2... tự tạo lưới)
// ════════════════════════════════════════════════════
public class CmdMGP : Command
{
    public override string EnglishName => "MGP";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gpOrigin = new GetPoint();
        gpOrigin.SetCommandPrompt("Điểm gốc lưới (A1)"); gpOrigin.Get();
        // Cancelling any of the first three prompts returns that result before anything is drawn.
        if (gpOrigin.CommandResult() != Result.Success) return gpOrigin.CommandResult();
        var origin = gpOrigin.Point();

        var giCols = new GetInteger();
        giCols.SetCommandPrompt("Số cột (A, B, C...)");
        // The second argument false makes the limit non-strict, so 1 column is allowed but 0 is
        // not.
        giCols.SetDefaultInteger(5); giCols.SetLowerLimit(1, false); giCols.Get();
        if (giCols.CommandResult() != Result.Success) return giCols.CommandResult();
        int cols = giCols.Number();

        var giRows = new GetInteger();
        giRows.SetCommandPrompt("Số hàng (1, 2, 3...)");
        giRows.SetDefaultInteger(4); giRows.SetLowerLimit(1, false); giRows.Get();
        if (giRows.CommandResult() != Result.Success) return giRows.CommandResult();
        int rows = giRows.Number();

        var gnX = new GetNumber(); gnX.SetCommandPrompt("Spacing X");
        gnX.SetDefaultNumber(1000); gnX.Get();
        // The spacing prompts fall back to 1000 instead of aborting. They have no limits, so a
        // negative spacing grows the grid toward -X or -Y.
        double spX = gnX.CommandResult() == Result.Success ? gnX.Number() : 1000;

        var gnY = new GetNumber(); gnY.SetCommandPrompt("Spacing Y");
        gnY.SetDefaultNumber(1000); gnY.Get();
        double spY = gnY.CommandResult() == Result.Success ? gnY.Number() : 1000;

        var attr = new ObjectAttributes { LayerIndex = LayerHelper.Mark(doc) };

        // Columns form the outer loop and rows the inner. Each point is origin + (col*spX,
        // row*spY) at Z 0.
        for (int col = 0; col < cols; col++)
        for (int row = 0; row < rows; row++)
        {
            var pt  = new Point3d(origin.X + col * spX, origin.Y + row * spY, 0);
            // The column letter counts up from 'A' and the row number from 1. For example, col 2
            // and row 0 give "C1".
            string lbl = $"{(char)('A' + col)}{row + 1}";

            doc.Objects.AddCircle(new Circle(pt, 8), attr);
            var txt = DimHelper.MakeText(lbl, pt, 5.0, TextJustification.Center | TextJustification.Middle);
            doc.Objects.AddText(txt, attr);

            // Connectors are drawn only toward the next column and the next row, so each segment
            // appears once. With the 5x4 defaults that is 16 horizontal and 15 vertical lines.
            if (col < cols - 1)
                doc.Objects.AddLine(new Line(pt, new Point3d(pt.X + spX, pt.Y, 0)), attr);
            if (row < rows - 1)
                doc.Objects.AddLine(new Line(pt, new Point3d(pt.X, pt.Y + spY, 0)), attr);
        }
        doc.Views.Redraw();
        // Reports cols*rows, which is 20 with the defaults.
        RhinoApp.WriteLine($"MGP: {cols*rows} grid points");
        return Result.Success;
    }
}

// ════════════════════════════════════════════════════
// MRefLine – Reference Line (datum/grid line)
// ════════════════════════════════════════════════════
public class CmdMRefLine : Command
{
    public override string EnglishName => "MRefLine";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gp1 = new GetPoint(); gp1.SetCommandPrompt("Điểm đầu datum line"); gp1.Get();
        if (gp1.CommandResult() != Result.Success) return gp1.CommandResult();
        var gp2 = new GetPoint(); gp2.SetCommandPrompt("Điểm cuối datum line");
        // Shows a rubber-band line from the first point while the second is picked.
        gp2.DrawLineFromPoint(gp1.Point(), true); gp2.Get();
        if (gp2.CommandResult() != Result.Success) return gp2.CommandResult();

        var gs = new GetString(); gs.SetCommandPrompt("Nhãn datum (VD: GL, FL+3000, CL)");
        gs.SetDefaultString("GL"); gs.Get();
        // The label falls back to "GL" when the prompt is cancelled.
        string label = gs.CommandResult() == Result.Success ? gs.StringResult() : "GL";

        var p1 = gp1.Point(); var p2 = gp2.Point();
        var attr = new ObjectAttributes { LayerIndex = LayerHelper.Mark(doc) };

        doc.Objects.AddLine(new Line(p1, p2), attr);

        // Datum flag (tam giác nhỏ ở đầu + nhãn)
        var dir  = p2 - p1; dir.Unitize();
        // perp is dir turned 90 degrees counter-clockwise in the XY plane. Any Z in dir is
        // ignored.
        var perp = new Vector3d(-dir.Y, dir.X, 0);
        // These two lines and the next one form an open V at p1, reaching 8 along the line and 4
        // to each side.
        doc.Objects.AddLine(new Line(p1, p1 + dir * 8 + perp * 4), attr);
        doc.Objects.AddLine(new Line(p1, p1 + dir * 8 - perp * 4), attr);

        // The label sits at p2 offset by (3, 3), with text height 4.
        var txt = DimHelper.MakeText(label, new Point3d(p2.X+3, p2.Y+3, 0),
            4.0, TextJustification.Left | TextJustification.Bottom);
        doc.Objects.AddText(txt, attr);

        // Tick marks every quarter of the length
        double len = p1.DistanceTo(p2);
        // Ticks are placed at d = 0, len/4, len/2, 3len/4 and len, so a length of 100 gives ticks
        // at 0, 25, 50, 75 and 100, each 6 long across the line. The len > 0 test matters because
        // coincident points give a step of 0, and the loop would never end.
        for (double d = 0; len > 0 && d <= len; d += len / 4)
        {
            var pt = p1 + dir * d;
            doc.Objects.AddLine(new Line(pt - perp*3, pt + perp*3), attr);
        }
        doc.Views.Redraw();
        return Result.Success;
    }
}

// ════════════════════════════════════════════════════
// MSection – Section / Elevation marker
// ════════════════════════════════════════════════════
public class CmdMSection : Command
{
    public override string EnglishName => "MSection";
    /// <summary>
    /// Static, so the count survives between runs and documents for as long as the plugin is
    /// loaded. It is incremented before any prompt, so a cancelled run still uses up a letter.
    /// </summary>
    private static int _secCount = 0;
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        _secCount++;
        // Counts from 'A'. For example, the third run gives _secCount 3, letter 'C' and marker
        // "C-C".
        string secLetter = ((char)('A' + (_secCount - 1))).ToString();

        var gp1 = new GetPoint(); gp1.SetCommandPrompt($"Điểm đầu section line {secLetter}-{secLetter}"); gp1.Get();
        if (gp1.CommandResult() != Result.Success) return gp1.CommandResult();
        var gp2 = new GetPoint(); gp2.SetCommandPrompt($"Điểm cuối section line {secLetter}-{secLetter}");
        gp2.DrawLineFromPoint(gp1.Point(), true); gp2.Get();
        if (gp2.CommandResult() != Result.Success) return gp2.CommandResult();

        var p1 = gp1.Point(); var p2 = gp2.Point();
        var dir  = p2 - p1; dir.Unitize();
        var perp = new Vector3d(-dir.Y, dir.X, 0);
        double arrowSz = 10.0;

        // Uses the Section layer instead of Mark.
        var attr = new ObjectAttributes { LayerIndex = LayerHelper.Section(doc) };
        doc.Objects.AddLine(new Line(p1, p2), attr);

        // Section symbol: double line at each end + arrow
        foreach (var tip in new[] { p1, p2 })
        {
            // At each end, a cross bar 2*arrowSz = 20 long is drawn perpendicular to the line.
            doc.Objects.AddLine(new Line(tip - perp * arrowSz, tip + perp * arrowSz), attr);
            // From the +perp end of the bar, a 10-unit leg points inward along the line: +dir at
            // p1 and -dir at p2.
            doc.Objects.AddLine(new Line(tip + perp * arrowSz, tip + perp * arrowSz + dir * (tip==p1?1:-1) * arrowSz), attr);
            // The letter sits 13 units from the tip, on the same side as the legs.
            var labelPt = tip + perp * (arrowSz + 3);
            var txt  = DimHelper.MakeText(secLetter, labelPt, 5.0,
                TextJustification.Center | TextJustification.Middle);
            doc.Objects.AddText(txt, attr);
        }
        RhinoApp.WriteLine($"MSection: {secLetter}-{secLetter}");
        doc.Views.Redraw();
        return Result.Success;
    }
}

// ════════════════════════════════════════════════════
// MNorth – North arrow annotation
// ════════════════════════════════════════════════════
public class CmdMNorth : Command
{
    public override string EnglishName => "MNorth";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gp = new GetPoint(); gp.SetCommandPrompt("Vị trí đặt North arrow"); gp.Get();
        if (gp.CommandResult() != Result.Success) return gp.CommandResult();
        var pt = gp.Point();

        var gnSz = new GetNumber(); gnSz.SetCommandPrompt("Kích thước (mm)");
        gnSz.SetDefaultNumber(20); gnSz.Get();
        // The size defaults to 20 on cancel. It sets the half-length of the shaft and scales every
        // other part.
        double sz = gnSz.CommandResult() == Result.Success ? gnSz.Number() : 20;

        var gnAngle = new GetNumber(); gnAngle.SetCommandPrompt("Góc North so với trục Y (0=đúng lên)");
        gnAngle.SetDefaultNumber(0); gnAngle.Get();
        // The angle is entered in degrees and converted to radians. For example, 90 gives pi/2.
        double rot = (gnAngle.CommandResult() == Result.Success ? gnAngle.Number() : 0) * Math.PI / 180.0;

        // sin and cos turn the angle clockwise from +Y: 0 points to (0,1) and 90 points to (1,0).
        // perp is dir turned clockwise.
        var dir = new Vector3d(Math.Sin(rot), Math.Cos(rot), 0);
        var perp= new Vector3d( dir.Y, -dir.X, 0);
        var attr = new ObjectAttributes { LayerIndex = LayerHelper.Mark(doc) };

        // Arrow shaft
        doc.Objects.AddLine(new Line(pt - dir * sz, pt + dir * sz), attr);
        // Arrowhead
        var tip = pt + dir * sz;
        // The arrowhead base lies 0.5*sz behind the tip with half-width 0.25*sz. For sz 20, the
        // tip is pt+20dir and the base points are pt+10dir±5perp. Repeating the tip closes the
        // polyline.
        var h1  = tip - dir * sz * 0.5 + perp * sz * 0.25;
        var h2  = tip - dir * sz * 0.5 - perp * sz * 0.25;
        doc.Objects.AddPolyline(new Polyline(new[] { tip, h1, h2, tip }), attr);
        // Circle around base
        doc.Objects.AddCircle(new Circle(pt, sz * 0.8), attr);
        // N label
        var label = DimHelper.MakeText("N", pt + dir * sz * 1.3,
            sz * 0.4, TextJustification.Center | TextJustification.Middle);
        // The circle has radius 0.8*sz and the "N" sits 1.3*sz out, so for sz 20 that is 16, 26,
        // and text height 8.
        doc.Objects.AddText(label, attr);

        doc.Views.Redraw();
        return Result.Success;
    }
}

// ════════════════════════════════════════════════════
// MScale – Scale indicator bar
// ════════════════════════════════════════════════════
public class CmdMScale : Command
{
    public override string EnglishName => "MScale";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // Prompt scale ratio
        var gs = new GetString(); gs.SetCommandPrompt("Tỷ lệ (VD: 1:50, 1:100, 1:20)");
        gs.SetDefaultString("1:50"); gs.Get();
        // The ratio text is used both for parsing the denominator and, as typed, for the title
        // label.
        string ratio = gs.CommandResult()==Result.Success ? gs.StringResult() : "1:50";

        var gn = new GetNumber(); gn.SetCommandPrompt("Độ dài thực của scale bar (mm trong thực tế)");
        gn.SetDefaultNumber(1000); gn.Get();
        double realLen = gn.CommandResult()==Result.Success ? gn.Number() : 1000;

        // Scale factor
        double scale = realLen;
        // Only the part after the colon is used. "1:50" with 1000 gives a drawn length of 20. When
        // parsing fails or there is no single colon, the drawn length stays at realLen, the same
        // as 1:1. A numerator other than 1 is ignored.
        var parts = ratio.Split(':', StringSplitOptions.None);
        if (parts.Length==2 && double.TryParse(parts[1], out double denom) && denom>0)
            scale = realLen / denom;

        var gp = new GetPoint(); gp.SetCommandPrompt("Vị trí đặt scale bar (góc trái)");
        gp.Get();
        if (gp.CommandResult() != Result.Success) return gp.CommandResult();
        var origin = gp.Point();

        // The bar height is 1/20 of the drawn length, so 1 for a length of 20.
        double barH = scale / 20.0;
        var attr  = new ObjectAttributes { LayerIndex = LayerHelper.Mark(doc) };
        var attrA = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

        // 5 bars alternating black/white rect (alternating fill)
        double barSegW = scale / 5.0;
        // The bar is five segments, each scale/5 wide (4 for a length of 20). Every segment gets
        // an outline, and indices 0, 2 and 4 are also hatched, which makes the fill alternate.
        for (int i = 0; i < 5; i++)
        {
            double x0 = origin.X + i * barSegW;
            var r = new Rectangle3d(Plane.WorldXY, new Point3d(x0, origin.Y, 0),
                new Point3d(x0 + barSegW, origin.Y + barH, 0));
            doc.Objects.AddCurve(r.ToPolyline().ToPolylineCurve(), attr);
            if (i % 2 == 0)
            {
                // A separate curve is built for the hatch boundary. The hatch uses pattern index
                // 0, rotation 0 and scale 1, and goes on the Hatch layer.
                var hatches = Hatch.Create(new Curve[] { r.ToPolyline().ToPolylineCurve() }, 0, 0, 1.0,
                    doc.ModelAbsoluteTolerance);
                var hatchAttr = new ObjectAttributes { LayerIndex = LayerHelper.Hatch(doc) };
                foreach (var h in hatches) doc.Objects.AddHatch(h, hatchAttr);
            }
            // Label each 1/5
            var txt = DimHelper.MakeText($"{(int)(realLen/5.0*i)}",
                new Point3d(x0, origin.Y - barH, 0), barH*0.8,
                TextJustification.Center | TextJustification.Middle);
            // Labels go at the left edge of each segment, at barH below the bar and with height
            // 0.8*barH. Values are truncated real lengths: 0, 200, 400, 600 and 800 for 1000.
            doc.Objects.AddText(txt, attrA);
        }
        // End label
        var endTxt = DimHelper.MakeText($"{(int)realLen}mm",
            new Point3d(origin.X + scale, origin.Y - barH, 0), barH * 0.8,
            TextJustification.Center | TextJustification.Middle);
        // The end label at x = origin + scale completes the sequence with the full length, for
        // example "1000mm".
        doc.Objects.AddText(endTxt, attrA);

        // Scale label
        var scaleTxt = DimHelper.MakeText($"SCALE {ratio}",
            new Point3d(origin.X + scale/2, origin.Y + barH*2, 0), barH*0.9,
            TextJustification.Center | TextJustification.Middle);
        // Centred over the bar at 2*barH above its base, for example "SCALE 1:50".
        doc.Objects.AddText(scaleTxt, attrA);

        doc.Views.Redraw();
        return Result.Success;
    }
}
