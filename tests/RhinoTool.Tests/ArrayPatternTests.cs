/*
 * Runs the array commands with scripted answers and checks the copies they leave: how many there
 * are, which layer they are on, where their bounding boxes fall and what is printed. The asserted
 * counts and object numbers assume the document holds only what each test adds.
 */
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

public class ArrayPatternTests : HostTest
{
    /// <summary>
    /// Checks only the XY extent of object n's bounding box, rounded to three places; adding 0
    /// turns a rounded -0.0 into +0.0 before the arrays are compared.
    /// </summary>
    void Box(uint n, double x0, double y0, double x1, double y1)
    {
        var b = O(n).Geometry.GetBoundingBox(true);
        Assert.Equal(new[] { x0, y0, x1, y1 }, new[] { b.Min.X, b.Min.Y, b.Max.X, b.Max.Y }.Select(v => Math.Round(v, 3) + 0));
    }
    void Circle(double x, double y, double r) => Doc.Objects.AddCircle(new Circle(new Point3d(x, y, 0), r));
    void Line(double x0, double y0, double x1, double y1) => Doc.Objects.AddLine(new Point3d(x0, y0, 0), new Point3d(x1, y1, 0));

    [Fact]
    public void AGridCopiesRowsAndColumnsWithTheSourceLayer()
    {
        int part = Doc.Layers.Add("PART", System.Drawing.Color.Red);
        Doc.Objects.AddCircle(new Circle(Point3d.Origin, 5), new ObjectAttributes { LayerIndex = part });
        // Rows 2, columns 3, pitches 20 in X and 30 in Y: the last of six cells is at (2×20, 1×30)
        // = (40, 30), so circle 6 spans 35..45 by 25..35.
        Assert.Equal(Result.Success, Run("AGrid", "1", "2", "3", "20", "30"));
        Assert.Equal(6, Doc.Objects.Count(o => o.Attributes.LayerIndex == part));
        Box(6, 35, 25, 45, 35);
        Assert.Contains("AGrid: 2×3 = 6 objects", Output);
    }

    [Fact]
    public void ACurveSpreadsCopiesByLength()
    {
        Line(0, 0, 90, 0);
        Circle(0, 0, 5);
        // The original counts as the first of the 10, so nine copies follow at 90 / (10 − 1) = 10
        // mm steps, the last centred at x = 90.
        Assert.Equal(Result.Success, Run("ACurve", "1", "2", "10", "No"));
        Assert.Equal(11, Doc.Objects.Count);
        Box(3, 5, -5, 15, 5);
        Box(11, 85, -5, 95, 5);
        Assert.Contains("ACurve: 10 copies dọc curve dài 90.0mm", Output);
    }

    [Fact]
    public void ARadialRotatesCopiesAboutTheCentre()
    {
        Line(10, 0, 20, 0);
        // The empty angle answer takes a full turn, so four copies step 360 / 4 = 90°.
        Assert.Equal(Result.Success, Run("ARadial", "0,0", "1", "4", ""));
        Box(2, 0, 10, 0, 20);
        Box(3, -20, 0, -10, 0);
        Assert.Contains("góc bước=90.00°", Output);
    }

    [Fact]
    public void APanelCopiesAndLabelsEachPanel()
    {
        Doc.Objects.AddPolyline(new[] { new Point3d(0, 0, 0), new Point3d(120, 0, 0), new Point3d(120, 60, 0), new Point3d(0, 60, 0), new Point3d(0, 0, 0) });
        Assert.Equal(Result.Success, Run("APanel", "1", "2", "2", ""));
        // Copy 7 sits 130 and 70 from the source, which is the 120×60 panel plus 10 each way.
        Box(7, 130, 70, 250, 130);
        var labels = Doc.Objects.Select(o => o.Geometry).OfType<TextEntity>().ToList();
        Assert.Equal(new Point3d(190, 100, 0), labels[3].Plane.Origin);
        int first = int.Parse(labels[0].PlainText.Substring(4));
        Assert.Equal(Enumerable.Range(first, 4).Select(i => $"PNL-{i:D3}"), labels.Select(t => t.PlainText));
        Assert.Contains("APanel: 4 panels", Output);
    }

    [Fact]
    public void AHoleGridPlacesCirclesAndCentreMarks()
    {
        // Each hole adds a circle and two marks, so six holes give 18 objects; hole six is at
        // (2×10, 1×20) = (20, 20).
        Assert.Equal(Result.Success, Run("AHole", "8", "Grid", "0,0", "2", "3", "10", "20"));
        Assert.Equal(18, Doc.Objects.Count);
        Box(16, 16, 16, 24, 24);
        Box(17, 14.4, 20, 25.6, 20);
        Assert.Equal("CENTERLINE", Doc.Layers[O(17).Attributes.LayerIndex].Name);
        Assert.Contains("AHole: 6 lỗ Ø8.0", Output);
    }

    [Fact]
    public void AMirrorAddsAMirroredCopy()
    {
        Line(10, 5, 20, 15);
        Assert.Equal(Result.Success, Run("AMirror", "1", "WorldX"));
        Box(2, 10, -15, 20, -5);
        Assert.Equal(new Point3d(10, 5, 0), ((Curve)O(1).Geometry).PointAtStart);
    }

    // --- rules ---

    [Theory]
    [InlineData("AGrid")]
    [InlineData("ACurve", "1")]
    [InlineData("ARadial", "0,0", "1", "Escape")]
    [InlineData("AHole", "8", "Grid")]
    [InlineData("AMirror", "1", "Escape")]
    [InlineData("AMirror", "1", "Custom2Pts", "Escape", "1,1")]
    public void CancelledOrRefusedAnswerAddsNothing(string cmd, params string[] answers)
    {
        Doc.Objects.AddPoint(new Point3d(1, 2, 0));
        Line(0, 0, 10, 0);
        Assert.Equal(Result.Cancel, Run(cmd, answers));
        Assert.Equal(2, Doc.Objects.Count);
    }

    [Theory]
    [InlineData("WorldY", -10, 5)]
    [InlineData("CenterX", 10, 15)]
    [InlineData("CenterY", 20, 5)]
    [InlineData("Custom2Pts", 5, 10, "0,0", "1,1")]
    public void AMirrorAxes(string axis, double x, double y, params string[] pts)
    {
        // For the start point (10, 5): WorldY negates x, CenterX reflects y about the box centre y
        // = 10, CenterY reflects x about x = 15, and the 0,0 to 1,1 axis swaps x and y.
        Line(10, 5, 20, 15);
        Run("AMirror", new[] { "1", axis }.Concat(pts).ToArray());
        var p = ((Curve)O(2).Geometry).PointAtStart;
        Assert.Equal((x, y), (Math.Round(p.X, 6), Math.Round(p.Y, 6)));
    }

    [Fact]
    public void ACurveOrientTurnsCopiesAlongTheTangent()
    {
        Line(0, 0, 0, 40);
        Line(-5, 0, 5, 0);
        Assert.Equal(Result.Success, Run("ACurve", "1", "2", "2", "Yes"));
        Box(3, 0, 35, 0, 45);
    }

    [Fact]
    public void ARadialNeedsTwoAndSplitsThePartialAngleByCount()
    {
        Line(10, 0, 20, 0);
        // The refused 1 is asked again; 3 copies over 180° then step 180 / 3 = 60°, leaving the
        // original plus two copies.
        Run("ARadial", "0,0", "1", "1", "3", "180");
        Assert.Contains("Không hiểu \"1\"", Output);
        Assert.Equal(3, Doc.Objects.Count);
        Assert.Contains("góc bước=60.00°", Output);
    }

    [Fact]
    public void AHoleStaggerRadialAndDefaultPattern()
    {
        // Stagger shifts the second row by half the X pitch, which centres hole two at (12.5, 25).
        Run("AHole", "8", "Stagger", "0,0", "2", "1", "25", "25");
        Box(4, 8.5, 21, 16.5, 29);
        // The second of four holes on the radius 30 circle lies at 90°, which is (0, 30).
        Run("AHole", "10", "Radial", "0,0", "4", "30");
        Box(10, -5, 25, 5, 35);
        Run("AHole", "8", "", "0,0", "1", "2", "10", "10");
        Assert.Contains("AHole: 2 lỗ Ø8.0", Output);
        Assert.Equal(24, Doc.Objects.Count);
    }

    [Fact]
    public void PreSelectionAndTypedPitch()
    {
        Circle(0, 0, 5);
        O(1).Select(true);
        Assert.Equal(Result.Success, Run("AGrid", "2", "1", "", ""));
        Box(2, -5, 45, 5, 55);
        Assert.Equal(Result.Success, Run("APanel", "2", "1", "200"));
        Box(4, 195, -5, 205, 5);
    }
}
