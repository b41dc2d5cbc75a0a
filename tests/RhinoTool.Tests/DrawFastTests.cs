/*
 * Runs the quick drawing commands with scripted answers and checks the geometry each one adds:
 * closedness, length, bounding box, layer and printed message. Lay names an object's layer, and
 * Box compares its XY extent rounded to three places. The rule tests cover cancels, loop endings,
 * defaults and layer reuse.
 */
using System.Drawing;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

public class DrawFastTests : HostTest
{
    string Lay(uint n) => Doc.Layers[O(n).Attributes.LayerIndex].Name;
    void Box(uint n, double x0, double y0, double x1, double y1)
    {
        var b = O(n).Geometry.GetBoundingBox(true);
        Assert.Equal(new[] { x0, y0, x1, y1 }, new[] { b.Min.X, b.Min.Y, b.Max.X, b.Max.Y }.Select(v => Math.Round(v, 3)));
    }

    [Fact]
    public void QFrameDrawsFrameCentreLinesAndPoint()
    {
        Assert.Equal(Result.Success, Run("QFrame", "200,100,5", "0,0"));
        Assert.True(C(1).IsClosed);
        Box(1, 0, 0, 200, 100);
        // The centre line is 220 long, reaching 10 past each side of the 200 wide frame.
        Assert.Equal(220, C(2).GetLength(), 6);
        Assert.Equal(new[] { "OUTLINE", "CENTERLINE", "CENTERLINE", "POINTS" }, new uint[] { 1, 2, 3, 4 }.Select(Lay));
        Assert.Equal(new Point3d(100, 50, 0), ((Rhino.Geometry.Point)O(4).Geometry).Location);
        Assert.Contains("QFrame: 200.0 x 100.0  Tâm(100.00, 50.00)", Output);
    }

    [Fact]
    public void QRectIsCentredOnThePoint()
    {
        // The empty width takes 100, so the 100×30 rectangle centred on (10, 10) spans −40..60 by
        // −5..25, with a perimeter of 260.
        Assert.Equal(Result.Success, Run("QRect", "10,10", "", "30"));
        Box(1, -40, -5, 60, 25);
        Assert.Equal(260, C(1).GetLength(), 6);
        Assert.Contains("QRect: 100.0 x 30.0", Output);
    }

    [Fact]
    public void QCircleReusesTheLastRadius()
    {
        // The empty radius answer reuses 25, and the final empty answer ends the loop.
        Assert.Equal(Result.Success, Run("QCircle", "0,0", "25", "50,0", "", ""));
        Assert.Equal(new[] { 25.0, 25.0 }, Doc.Objects.Select(o => ((ArcCurve)o.Geometry).Arc.Radius));
        Box(2, 25, -25, 75, 25);
        Assert.Contains("đã vẽ 2 circle", Output);
    }

    [Fact]
    public void QLineChainsSegments()
    {
        Assert.Equal(Result.Success, Run("QLine", "0,0", "10,0", "10,10", ""));
        Assert.Equal(2, Doc.Objects.Count);
        Assert.Equal(new Point3d(10, 0, 0), C(2).PointAtStart);
        Assert.Equal(new Point3d(10, 10, 0), C(2).PointAtEnd);
        // An option snaps the point then picked and adds no segment of its own.
        Assert.Equal(Result.Success, Run("QLine", "100,0", "Ortho", "110,3", "Free", "120,3", "45deg", ""));
        Assert.Equal(4, Doc.Objects.Count);
        // Ortho pulls 110,3 down to (110, 0); after Free, 120,3 is kept as typed.
        Assert.Equal((P(100, 0), P(110, 0), P(120, 3)), (C(3).PointAtStart, C(3).PointAtEnd, C(4).PointAtEnd));
    }

    [Fact]
    public void QSlotIsRotatedAboutItsCentre()
    {
        Assert.Equal(Result.Success, Run("QSlot", "0,0", "50", "10", "90"));
        Assert.True(C(1).IsClosed);
        // With overall length 50 and width 10, the slot has two straight sides of 50 − 10 plus two
        // half circles of diameter 10, turned 90° onto the Y axis.
        Assert.Equal(80 + 10 * Math.PI, C(1).GetLength(), 6);
        Box(1, -5, -25, 5, 25);
    }

    [Fact]
    public void QHolePlacesCircleCrossAndLabel()
    {
        Assert.Equal(Result.Success, Run("QHole", "10", "0,0", ""));
        Assert.Equal(5, ((ArcCurve)O(1).Geometry).Arc.Radius);
        // The cross is 14 long, 2 past the Ø10 circle on each side, and the label sits at (radius
        // + 4, 2).
        Assert.Equal(14, C(2).GetLength(), 6);
        var t = (TextEntity)O(4).Geometry;
        Assert.Equal(("Ø10.0", new Point3d(9, 2, 0), "ANNOTATION"), (t.PlainText, t.Plane.Origin, Lay(4)));
        Assert.Contains("QHole: đã vẽ 1 lỗ Ø10.0", Output);
    }

    [Fact]
    public void QArcBulgesToTheSideOfItsSign()
    {
        Assert.Equal(Result.Success, Run("QArc", "0,0", "10,0", "0.5"));
        Assert.Equal(Result.Success, Run("QArc", "0,0", "10,0", "-0.5"));
        Box(1, 0, 0, 10, 2.5);
        Box(2, 0, -2.5, 10, 0);
        // A bulge of 0.5 rises 0.5 × 10 / 2 = 2.5 off the chord, so the radius is (5² + 2.5²) / (2
        // × 2.5) = 6.25.
        Assert.Equal(6.25, ((ArcCurve)C(1)).Arc.Radius, 9);
    }

    [Fact]
    public void QCloudSurroundsTheSelection()
    {
        Doc.Objects.AddLine(new Point3d(0, 0, 0), new Point3d(100, 50, 0));
        Assert.Equal(Result.Success, Run("QCloud", "1"));
        Assert.True(C(2).IsClosed);
        // The cloud stands 5 off the line's 100×50 extent.
        Box(2, -5, -5, 105, 55);
        Assert.Equal("REVISION", Lay(2));
    }

    [Fact]
    public void QSplineRunsThroughThePoints()
    {
        Assert.Equal(Result.Success, Run("QSpline", "0,0", "10,5", "20,0", "30,5", ""));
        Assert.Equal((new Point3d(0, 0, 0), new Point3d(30, 5, 0)), (C(1).PointAtStart, C(1).PointAtEnd));
        Assert.Contains("QSpline: degree=3, 4 điểm.", Output);
    }

    [Fact]
    public void QEllipseHasItsTwoSemiAxes()
    {
        Assert.Equal(Result.Success, Run("QEllipse", "0,0", "50", "30"));
        Assert.True(C(1).IsClosed);
        Box(1, -50, -30, 50, 30);
    }

    [Fact]
    public void QPolygonHasSidesOfTheCircumradius()
    {
        // The empty side count gives six sides of 50 for circumradius 50, a perimeter of 300.
        // Turned 90°, the vertices lie at y = ±50 and x = ±50 cos 30° = ±43.301.
        Assert.Equal(Result.Success, Run("QPolygon", "", "0,0", "50", "90"));
        Assert.Equal(300, C(1).GetLength(), 6);
        Box(1, -43.301, -50, 43.301, 50);
    }

    [Fact]
    public void QConstLinesGoThroughEachPoint()
    {
        Assert.Equal(Result.Success, Run("QConstLine", "5,5", "0,7", ""));
        // Each construction line runs 1e6 each way from its point.
        Assert.Equal(2e6, C(1).GetLength(), 3);
        Box(2, -1e6, 7, 1e6, 7);
        Assert.Equal("CONSTRUCTION", Lay(1));
        // An option rotates the line placed at the point then picked and adds no line of its own.
        Assert.Equal(Result.Success, Run("QConstLine", "Vertical", "5,5", "Angle", "30", "0,0", ""));
        Box(3, 5, -999995, 5, 1000005);
        // At 30°, the half length of 1e6 spans 1e6 cos 30° = 866025.404 in x and 500000 in y.
        Box(4, -866025.404, -500000, 866025.404, 500000);
        Assert.EndsWith("đã tạo 2 construction line.", Output.TrimEnd());
    }

    // --- rules ---

    [Theory]
    [InlineData("QFrame")]
    [InlineData("QRect", "0,0", "Escape")]
    [InlineData("QArc", "0,0")]
    [InlineData("QSlot", "0,0", "50")]
    [InlineData("QPolygon", "6")]
    [InlineData("QCloud")]
    public void CancelledPromptAddsNothing(string cmd, params string[] answers)
    {
        // Each answer list stops or escapes before the shape is complete.
        Assert.Equal(Result.Cancel, Run(cmd, answers));
        Assert.Equal(0, Doc.Objects.Count);
    }

    [Fact]
    public void LoopsKeepWhatWasDrawnWhenCancelled()
    {
        // Escape ends the circle loop with Success and keeps the one circle already drawn.
        Assert.Equal(Result.Success, Run("QCircle", "0,0", "5", "9,9", "Escape"));
        Assert.Equal(1, Doc.Objects.Count);
        Run("QHole", "10", "ChangeDia", "4", "0,0");
        Assert.Equal(2, ((ArcCurve)O(2).Geometry).Arc.Radius);
        Assert.Contains("QHole: đã vẽ 1 lỗ Ø4.0", Output);
    }

    [Fact]
    public void CancelledAngleFallsBackToZero()
    {
        // An escaped or missing angle is 0, so the slot lies along X and the square's first corner
        // is at (10, 0).
        Assert.Equal(Result.Success, Run("QSlot", "0,0", "50", "10", "Escape"));
        Assert.Equal(Result.Success, Run("QPolygon", "4", "0,0", "10"));
        Box(1, -25, -5, 25, 5);
        Assert.Equal(new Point3d(10, 0, 0), C(2).PointAtStart);
    }

    [Fact]
    public void QSplineNeedsDegreePlusOnePoints()
    {
        // Degree 3 needs four points, so two points fail and add nothing; degree 1 needs only two.
        Assert.Equal(Result.Failure, Run("QSpline", "0,0", "1,1", ""));
        Assert.Contains("cần ít nhất 4 điểm", Output);
        Assert.Equal(Result.Success, Run("QSpline", "Degree", "1", "0,0", "10,0", ""));
        Assert.Contains("degree=1, 2 điểm", Output);
        Assert.Equal(1, Doc.Objects.Count);
    }

    [Fact]
    public void QArcWithZeroBulgeAddsNoArc()
    {
        Assert.Equal(Result.Failure, Run("QArc", "0,0", "10,0", "0"));
        Assert.Equal(0, Doc.Objects.Count);
    }

    [Fact]
    public void QCloudTakesThePreSelection()
    {
        Doc.Objects.AddCircle(new Circle(new Point3d(0, 0, 0), 10));
        Doc.Objects.FindByNumber(1).Select(true);
        // With the circle pre-selected, no pick is asked, and the cloud sits 5 off its ±10 extent.
        Assert.Equal(Result.Success, Run("QCloud"));
        Box(2, -15, -15, 15, 15);
    }

    [Fact]
    public void ExistingLayerIsReusedWithItsColour()
    {
        Doc.Layers.Add("OUTLINE", Color.Blue);
        int layers = Doc.Layers.Count;
        Run("QRect", "0,0", "", "");
        Run("QEllipse", "0,0", "", "");
        // No layer is added, and the ellipse lands on a layer with the blue colour set here.
        Assert.Equal(layers, Doc.Layers.Count);
        Assert.Equal(Color.Blue, Doc.Layers[O(2).Attributes.LayerIndex].Color);
    }
}
