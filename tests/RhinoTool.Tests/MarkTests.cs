/*
 * Runs the marking commands and checks what they put on the MARKS, SECTION, HATCH and ANNOTATION
 * layers, reading texts and curves in the order they were added. Curves keeps only the curve
 * geometry found on a layer.
 */
using Rhino.Commands;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

public class MarkTests : HostTest
{
    Curve[] Curves(string layer) => On(layer).Select(o => o.Geometry as Curve).Where(c => c != null).ToArray();

    [Fact]
    public void MCPMarksEachPickedCentre()
    {
        Assert.Equal(Result.Success, Run("MCP", "1,2", "10,0", ""));
        Assert.Equal(new[] { "(1.00, 2.00)", "(10.00, 0.00)" }, Texts("MARKS"));
        // The cross arms reach 5 either side of the picked centre: (1 − 5, 2) and (1, 2 − 5).
        Assert.Equal(new[] { P(-4, 2), P(1, -3) }, Curves("MARKS").Take(2).Select(c => c.PointAtStart));
        Assert.Equal(P(1, 2), ((Point)On("MARKS")[2].Geometry).Location);
    }

    [Fact]
    public void MGPBuildsALabelledGrid()
    {
        Assert.Equal(Result.Success, Run("MGP", "0,0", "2", "3", "100", "50"));
        // Rows take letters and columns take numbers.
        Assert.Equal(new[] { "A1", "A2", "A3", "B1", "B2", "B3" }, Texts("MARKS"));
        Assert.Equal(6, Curves("MARKS").Count(c => c is ArcCurve));
        Assert.Equal(3 * 100 + 4 * 50, Curves("MARKS").Where(c => c is LineCurve).Sum(c => c.GetLength()), 9);
        Assert.Contains("MGP: 6 grid points", Output);
    }

    [Fact]
    public void MRefLineDrawsLineFlagTicksAndLabel()
    {
        Assert.Equal(Result.Success, Run("MRefLine", "0,0", "100,0", "FL"));
        Assert.Equal(new[] { "FL" }, Texts("MARKS"));
        var c = Curves("MARKS");
        Assert.Equal(8, c.Length);
        // After the first three curves come five ticks at the quarter points of the 100 long line.
        Assert.Equal(new[] { 0.0, 25, 50, 75, 100 }, c.Skip(3).Select(t => t.PointAtStart.X));
    }

    [Fact]
    public void MSectionMarksBothEndsWithItsLetter()
    {
        Assert.Equal(Result.Success, Run("MSection", "0,0", "100,0"));
        var t = Texts("SECTION");
        Assert.Equal(t[0], t[1]);
        Assert.Contains($"MSection: {t[0]}-{t[0]}", Output);
        Assert.Equal(P(90, 10), Curves("SECTION")[4].PointAtEnd);
    }

    [Fact]
    public void MNorthTurnsClockwiseFromY()
    {
        // Turning 90° clockwise from +Y points the 40 long arrow along +X to x = 20; the ring
        // radius is 16 and the text sits at x = 26.
        Assert.Equal(Result.Success, Run("MNorth", "0,0", "20", "90"));
        var c = Curves("MARKS");
        Assert.Equal(40, c[0].GetLength(), 9);
        Assert.Equal(20, c[0].PointAtEnd.X, 9);
        Assert.True(c[1].IsClosed);
        Assert.Equal(16, ((ArcCurve)c[2]).Arc.Radius);
        Assert.Equal(26, ((TextEntity)On("MARKS")[3].Geometry).Plane.Origin.X, 9);
    }

    [Fact]
    public void MScaleDrawsTheBarAtTheRatio()
    {
        Assert.Equal(Result.Success, Run("MScale", "1:50", "1000", "0,0"));
        // 1000 mm at 1:50 makes a bar 20 long.
        Assert.Equal(20, Curves("MARKS").Sum(c => c.GetBoundingBox(true).Diagonal.X), 9);
        Assert.Equal(3, On("HATCH").Length);
        Assert.Equal(new[] { "0", "200", "400", "600", "800", "1000mm", "SCALE 1:50" }, Texts("ANNOTATION"));
    }

    [Fact]
    public void LoopsEndOnEscapeWhileCancelledPicksAbortAndSectionUsesUpItsLetter()
    {
        Assert.Equal(Result.Success, Run("MCP", "0,0", "Escape"));
        Assert.Single(Texts("MARKS"));
        Assert.Equal(Result.Cancel, Run("MGP", "Escape"));
        Assert.Equal(Result.Cancel, Run("MSection", "0,0", "Escape"));
        Run("MSection", "0,0", "10,0");
        // The first "section line " text carries the letter the cancelled run took; the completed
        // run gets the next one.
        var a = Output.Split("section line ")[1][0];
        Assert.Equal((char)(a + 1), Texts("SECTION")[0][0]);
    }

    [Fact]
    public void DefaultsAndFallbacksFillSkippedPrompts()
    {
        Run("MGP", "0,0", "", "", "Escape", "");
        Assert.Equal(20, Texts("MARKS").Length);
        Assert.Equal(P(4000, 3000), On("MARKS").Last().Geometry.GetBoundingBox(true).Center);
        Run("MScale", "1/50", "100", "0,0");
        // 1/50 is not read as a ratio: the bar's polylines span the full 100, as at 1:1.
        Assert.Equal(100, Curves("MARKS").Where(c => c is PolylineCurve).Sum(c => c.GetBoundingBox(true).Diagonal.X), 9);
    }

    [Fact]
    public void MRefLineOnOnePointDrawsOnlyItsLabel()
    {
        Assert.Equal(Result.Success, Run("MRefLine", "5,5", "5,5", ""));
        Assert.Equal(new[] { "GL" }, Texts("MARKS"));
        Assert.Single(On("MARKS"));
    }
}
