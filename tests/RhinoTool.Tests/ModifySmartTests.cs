/*
 * Drives the Modify Smart commands on small rectangles, lines and circles and asserts exact
 * resulting geometry, layers and report text. Rect adds a closed five-point polyline and Box
 * compares an object's XY bounding box rounded to six decimals. Objects are numbered by runtime
 * serial in order of creation, so a command that replaces a curve leaves the old number empty and
 * the result under the next number. The last group of tests covers rules and error paths. These
 * are defaults taken from empty or cancelled prompts, too few picks, pre-selection and freeform
 * curves that the commands leave alone.
 */
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

/// <summary>The Modify Smart tab's commands, run from the command line.</summary>
public class ModifySmartTests : HostTest
{
    /// <summary>
    /// The first point is repeated at the end so the polyline is closed, which the corner commands
    /// treat differently from open ones.
    /// </summary>
    void Rect(double x0, double y0, double x1, double y1) => Doc.Objects.AddPolyline(new[] { P(x0, y0), P(x1, y0), P(x1, y1), P(x0, y1), P(x0, y0) });
    string Layer(uint n) => Doc.Layers[O(n).Attributes.LayerIndex].Name;

    void Box(uint n, double x0, double y0, double x1, double y1)
    {
        var b = O(n).Geometry.GetBoundingBox(true);
        // Rounding to six decimals lets results like 17.5 or -7.5 compare exactly despite
        // floating-point noise from scaling or moving.
        Assert.Equal(new[] { x0, y0, x1, y1 }, new[] { b.Min.X, b.Min.Y, b.Max.X, b.Max.Y }.Select(v => Math.Round(v, 6)));
    }

    [Fact]
    public void SOffsetAddsTheOffsetOnTheOffsetLayer()
    {
        Rect(0, 0, 10, 10);
        Assert.Equal(Result.Success, Run("SOffset", "1", "2"));
        // A 10 × 10 square offset outward by 2 spans -2..12, and the copy is a new object (2)
        // beside the original.
        Box(2, -2, -2, 12, 12);
        Assert.Equal("OFFSET", Layer(2));
        Assert.Contains("SOffset: ±2.00mm  OneSide", Output);
    }

    [Fact]
    public void SFilletReplacesThePolylineWithCornerPieces()
    {
        Rect(-50, -25, 50, 25);
        // Filleting replaces the polyline, so object 1 is gone and the result is object 2.
        Assert.Equal(Result.Success, Run("SFillet", "1", "5"));
        Assert.Null(O(1));
        // Edges between the setback points and tangent arcs of radius 5 join into one closed curve.
        Assert.Equal(1, Doc.Objects.Count);
        Assert.True(C(2).IsClosed);
        // A 100 × 50 rectangle with radius 5 keeps straight runs of 100 − 10 = 90 and 50 − 10 = 40
        // on each side. Four quarter arcs add up to one full circle of 2π × 5 = 10π.
        Assert.Equal(2 * (90 + 40) + 10 * Math.PI, C(2).GetLength(), 6);
        Box(2, -50, -25, 50, 25);
    }

    [Fact]
    public void SFilletKeepsTheEndsOfAnOpenPolyline()
    {
        Doc.Objects.AddPolyline(new[] { P(0, 300), P(50, 300), P(50, 350) });
        Assert.Equal(Result.Success, Run("SFillet", "1", "5"));
        Assert.False(C(2).IsClosed);
        Assert.Equal((P(0, 300), P(50, 350)), (C(2).PointAtStart, C(2).PointAtEnd));
        // Each 50 leg loses 5 at the single corner, giving 45 + 45 = 90, plus one quarter arc of
        // 2.5π; the open ends are not moved.
        Assert.Equal(90 + 2.5 * Math.PI, C(2).GetLength(), 6);
    }

    [Fact]
    public void SChamferCutsEveryCornerOfAClosedPolyline()
    {
        Rect(0, 0, 10, 20);
        Assert.Equal(Result.Success, Run("SChamfer", "1", "2"));
        Assert.Null(O(1));
        Assert.True(C(2).IsClosed);
        // A 10 × 20 rectangle with D = 2 keeps 6 + 6 + 16 + 16 = 44 of straight edge, plus four
        // diagonals of 2√2 each.
        Assert.Equal(44 + 8 * Math.Sqrt(2), C(2).GetLength(), 6);
        Assert.Contains("SChamfer: D=2.00mm", Output);
    }

    [Fact]
    public void SChamferKeepsTheEndsOfAnOpenPolyline()
    {
        Doc.Objects.AddPolyline(new[] { P(0, 300), P(50, 300), P(50, 350) });
        Doc.Objects.AddLine(P(0, 0), P(10, 0));
        // The polyline (1) becomes object 3, and chamfering the plain line (2) makes object 4 with
        // its ends unchanged, since it has no corner.
        Assert.Equal(Result.Success, Run("SChamfer", "1", "5"));
        Assert.Equal(Result.Success, Run("SChamfer", "2", "5"));
        C(3).TryGetPolyline(out Polyline pl);
        Assert.Equal(new[] { P(0, 300), P(45, 300), P(50, 305), P(50, 350) }, pl);
        // 45 + 45 straight plus one cut of 5√2 across the corner at (50, 300).
        Assert.Equal(90 + 5 * Math.Sqrt(2), C(3).GetLength(), 6);
        Assert.Equal((P(0, 0), P(10, 0)), (C(4).PointAtStart, C(4).PointAtEnd));
    }

    [Fact]
    public void STrimDropsThePieceNearTheClick()
    {
        Doc.Objects.AddLine(P(0, 0), P(20, 0));
        Doc.Objects.AddLine(P(10, -5), P(10, 5));
        Assert.Equal(Result.Success, Run("STrim", "2", "15,1", ""));
        Assert.Null(O(1));
        Assert.Equal(P(10, 0), C(3).PointAtEnd);
        // Only the cutter and the kept piece remain.
        Assert.Equal(2, Doc.Objects.Count);
    }

    [Fact]
    public void STrimTrimsTheCurveNearestTheClick()
    {
        Doc.Objects.AddLine(P(0, 0), P(20, 0));
        Doc.Objects.AddLine(P(0, 3), P(20, 3));
        Doc.Objects.AddLine(P(10, -5), P(10, 5));
        // The click at Y = 2.5 is 0.5 from the line at Y = 3 and 2.5 from the one at Y = 0, so
        // only the upper line is trimmed.
        Assert.Equal(Result.Success, Run("STrim", "3", "15,2.5", ""));
        Assert.Equal(20, C(1).GetLength(), 9);
        Assert.Equal((P(0, 3), P(10, 3)), (C(4).PointAtStart, C(4).PointAtEnd));
    }

    [Fact]
    public void SExtendReachesTheBoundary()
    {
        Doc.Objects.AddLine(P(0, 0), P(5, 0));
        Doc.Objects.AddLine(P(10, -5), P(10, 5));
        // Boundary is object 2 at X = 10 and object 1 is extended; the end nearer the boundary
        // moves and the start stays at the origin.
        Assert.Equal(Result.Success, Run("SExtend", "2", "1"));
        Assert.Equal(P(10, 0), C(3).PointAtEnd);
        Assert.Equal(P(0, 0), C(3).PointAtStart);
    }

    [Fact]
    public void SScaleToTargetWidthScalesAboutTheBoxCentre()
    {
        Rect(0, 0, 10, 20);
        Assert.Equal(Result.Success, Run("SScale", "1", "TargetWidth", "30"));
        // Width 10 to 30 is a factor of 3 applied evenly about the centre (5, 10). X becomes 5 ±
        // 15 = -10..20 and Y becomes 10 ± 30 = -20..40.
        Box(1, -10, -20, 20, 40);
        Assert.Contains("SScale: x3.0000", Output);
    }

    [Fact]
    public void SMoveTranslatesByTheTypedDeltas()
    {
        Rect(0, 0, 10, 20);
        Assert.Equal(Result.Success, Run("SMove", "1", "5", "-2", ""));
        Box(1, 5, -2, 15, 18);
        // Z is never asked for in this run and reports 0.
        Assert.Contains("SMove: Δ(5.00, -2.00, 0.00)", Output);
    }

    [Fact]
    public void SAlignTopMovesEachObjectToTheCommonTop()
    {
        Rect(0, 0, 10, 10);
        Rect(20, 5, 25, 30);
        Assert.Equal(Result.Success, Run("SAlign", "1 2", "Top"));
        // The common top is the higher one, Y = 30, so the 10-high square moves up to 20..30 while
        // the second rectangle already reaches 30 and stays put.
        Box(1, 0, 20, 10, 30);
        Box(2, 20, 5, 25, 30);
    }

    [Fact]
    public void SDistributeSpacesInnerCentresEvenly()
    {
        Rect(0, 0, 2, 2);
        Rect(3, 0, 5, 2);
        Rect(20, 0, 22, 2);
        Assert.Equal(Result.Success, Run("SDistribute", "1 2 3", "X_axis"));
        // Centres at X = 1, 4 and 21. The outer two stay, the step is (21 − 1) / 2 = 10, and the
        // middle centre moves to 11, so its box spans 10..12.
        Box(2, 10, 0, 12, 2);
        Assert.Contains("SDistribute: 3 objects, step=10.00", Output);
    }

    [Fact]
    public void SFlipMirrorsInPlaceOrAddsAMirroredCopy()
    {
        Doc.Objects.AddLine(P(0, 0), P(10, 2));
        Assert.Equal(Result.Success, Run("SFlip", "1", "FlipX"));
        // FlipX flips horizontally (about the Y axis) through the box centre.
        Assert.Equal(P(10, 0), C(1).PointAtStart);
        // KeepOriginal leaves object 1 as it is and adds the mirror as object 2, which flips the
        // already flipped line back to start at the origin.
        Assert.Equal(Result.Success, Run("SFlip", "1", "KeepOriginal"));
        Assert.Equal(P(0, 0), C(2).PointAtStart);
        Assert.Equal(P(10, 0), C(1).PointAtStart);
    }

    [Fact]
    public void SMatchLayerMovesTargetsToTheSourceLayer()
    {
        int a = Doc.Layers.Add("A", System.Drawing.Color.Red);
        Doc.Objects.AddLine(P(0, 0), P(1, 0), new ObjectAttributes { LayerIndex = a });
        Rect(0, 0, 1, 1);
        Rect(0, 0, 2, 2);
        // Object 1 is the source on layer A and objects 2 and 3 are the targets answered in one
        // prompt.
        Assert.Equal(Result.Success, Run("SMatchLayer", "1", "2 3"));
        Assert.Equal(new[] { "A", "A" }, new[] { Layer(2), Layer(3) });
        Assert.Contains("đã đổi 2 object → layer [A]", Output);
    }

    [Fact]
    public void SCopyToLayerListsLayersAndCopiesToTheChosenOne()
    {
        Doc.Layers.Add("A", System.Drawing.Color.Red);
        Rect(0, 0, 1, 1);
        Assert.Equal(Result.Success, Run("SCopyToLayer", "1", "1"));
        // The prompt lists the document's layers by index, and the answer "1" picks layer A from
        // that list.
        Assert.Contains("  [1] A", Output);
        // A copy is added on layer A while the original stays on Default, and both keep the same
        // extent.
        Assert.Equal(new[] { "Default", "A" }, new[] { Layer(1), Layer(2) });
        Box(2, 0, 0, 1, 1);
    }

    [Fact]
    public void SScaleToFitTakesTheSmallerRatio()
    {
        Rect(0, 0, 10, 20);
        Assert.Equal(Result.Success, Run("SScaleToFit", "1", "50", "50"));
        // Fitting 10 × 20 into 50 × 50 gives ratios of 5 and 2.5, and the smaller one is used.
        // About the centre (5, 10) that gives X 5 ± 12.5 and Y 10 ± 25.
        Box(1, -7.5, -15, 17.5, 35);
        Assert.Contains("scale=2.5000", Output);
    }

    [Fact]
    public void SCrvBooleanFailsWithoutAKernelAndAddsNothing()
    {
        Rect(0, 0, 10, 10);
        Rect(5, 5, 15, 15);
        // Two overlapping squares should unite, but the command reports Failure, prints its
        // message, and leaves both inputs untouched.
        Assert.Equal(Result.Failure, Run("SCrvBoolean", "1", "2", "Union"));
        Assert.Contains("SCrvBoolean: không tạo được kết quả.", Output);
        Assert.Equal(2, Doc.Objects.Count);
    }

    // Rules and error paths.

    [Fact]
    public void SOffsetBothSidesTakesTheDefaultAndSkipsAnImpossibleSide()
    {
        Doc.Objects.AddCircle(new Circle(P(0, 0), 10));
        Doc.Objects.AddCircle(new Circle(P(50, 0), 4));
        // After BothSides the distance is asked for again; Enter takes the default.
        Run("SOffset", "1", "BothSides", "8");
        // The first circle is offset by the typed 8 to radii 18 and 2. The second takes the
        // default distance after Enter and gains only the outer radius 9.
        Run("SOffset", "2", "BothSides", "");
        // Radius 4 - 5 is no circle: that side adds nothing.
        var radii = Doc.Objects.Skip(2).Select(o => Math.Round(((ArcCurve)o.Geometry).Arc.Radius, 6));
        Assert.Equal(new[] { 18.0, 2.0, 9.0 }, radii);
    }

    [Fact]
    public void FreeformCurvesAreLeftAsTheyAre()
    {
        Doc.Objects.AddCurve(Curve.CreateInterpolatedCurve(new[] { P(0, 0), P(5, 3), P(10, -3), P(15, 0) }, 3));
        Doc.Objects.AddLine(P(8, -10), P(8, 10));
        Doc.Objects.AddLine(P(20, -10), P(20, 10));
        // The first line is the cutter and the click lands near the freeform curve, which is not
        // trimmed.
        Assert.Equal(Result.Success, Run("STrim", "2", "12,-1", ""));
        Assert.Equal(Result.Success, Run("SOffset", "1", "1"));
        // Extending the freeform curve to the line at X = 20 changes nothing either, while the
        // command still reports Success.
        Assert.Equal(Result.Success, Run("SExtend", "3", "1"));
        Assert.Equal(Result.Failure, Run("SFillet", "1"));
        Assert.Contains("SFillet: cần polyline.", Output);
        // No object was replaced or added, so the serials are still exactly 1, 2 and 3.
        Assert.Equal(new uint[] { 1, 2, 3 }, Doc.Objects.Select(o => o.RuntimeSerialNumber));
    }

    [Fact]
    public void CancelledOrTooFewPicksLeaveTheDocument()
    {
        Rect(0, 0, 10, 10);
        Rect(20, 0, 30, 10);
        // Align needs at least two objects and Distribute at least three, so these picks cancel.
        Assert.Equal(Result.Cancel, Run("SAlign", "1"));
        Assert.Equal(Result.Cancel, Run("SDistribute", "1 2"));
        Assert.Equal(Result.Cancel, Run("SMove", "1", "5", "Escape"));
        Assert.Equal(Result.Cancel, Run("SCopyToLayer", "7"));   // 1 stays selected; no layer 7
        Assert.Equal(Result.Cancel, Run("SCrvBoolean", "1", "2", "Escape"));
        // With no answer at all the first prompt ends and the command cancels.
        Assert.Equal(Result.Cancel, Run("SChamfer"));
        // None of the cancelled runs moved the first rectangle or added an object.
        Box(1, 0, 0, 10, 10);
        Assert.Equal(2, Doc.Objects.Count);
    }

    [Fact]
    public void PreselectedObjectsAreTakenWithoutAPick()
    {
        Rect(0, 0, 10, 10);
        O(1).Select(true);
        // Because object 1 is already selected, no pick is asked for and "0" is the first delta,
        // so the box moves only by 3 in Y.
        Assert.Equal(Result.Success, Run("SMove", "0", "3", ""));
        Box(1, 0, 3, 10, 13);
    }

    [Fact]
    public void DefaultsApplyWhenAPromptIsLeft()
    {
        Rect(0, 0, 10, 20);
        Rect(0, 0, 2, 2);
        Rect(0, 3, 2, 5);
        Rect(0, 20, 2, 22);
        // No option: SScale keeps factor 1 and SDistribute goes along Y; Enter keeps the size.
        Assert.Equal(Result.Success, Run("SScaleToFit", "1", "", ""));
        Assert.Equal(Result.Success, Run("SScale", "1", "Escape"));
        Box(1, 0, 0, 10, 20);
        Assert.Contains("SScale: x1.0000", Output);
        Assert.Contains("scale=1.0000", Output);
        // Along Y the centres sit at 1, 4 and 21, so the step is again 10 and object 3's centre
        // moves to 11, giving Y 10..12.
        Assert.Equal(Result.Success, Run("SDistribute", "2 3 4", ""));
        Box(3, 0, 10, 2, 12);
    }

    [Fact]
    public void STrimLeavesCurvesFarFromTheClick()
    {
        Doc.Objects.AddLine(P(0, 0), P(20, 0));
        Doc.Objects.AddLine(P(10, -5), P(10, 5));
        // A click 30 units above the line reaches no curve, so Escape ends the command with
        // nothing trimmed.
        Assert.Equal(Result.Success, Run("STrim", "2", "15,30", "Escape"));
        Assert.Equal(2, Doc.Objects.Count);
        Assert.Equal(20, C(1).GetLength(), 9);
    }
}
