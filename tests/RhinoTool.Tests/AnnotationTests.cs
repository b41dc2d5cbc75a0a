/*
 * Checks the annotation commands by running each one with scripted answers and reading back the
 * texts, bounding boxes and printed totals on the layers they draw on. LineAndCircle adds two
 * objects, which become serial numbers 1 and 2, and most tests select them by typing "1 2".
 */
using Rhino.Commands;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

public class AnnotationTests : HostTest
{
    /// <summary>
    /// Line (0,0)–(100,50) plus a circle of radius 10 at (200,0): together they span x 0..210 and y
    /// -10..50, a box of 210 by 60.
    /// </summary>
    void LineAndCircle() { Doc.Objects.AddLine(P(0, 0), P(100, 50)); Doc.Objects.AddCircle(new Circle(P(200, 0), 10)); }

    [Fact]
    public void QDimDimensionsTheSelectionBox()
    {
        LineAndCircle();
        Assert.Equal(Result.Success, Run("QDim", "1 2"));
        Assert.Equal(new[] { "210", "60" }, Texts("DIMENSIONS"));
        // The width dimension lies below the box, with its lowest point at -30, 20 under the
        // circle's bottom at -10.
        Assert.Equal(-30, On("DIMENSIONS")[0].Geometry.GetBoundingBox(true).Min.Y);
        Assert.Contains("QDim: W=210.00  H=60.00", Output);
    }

    [Fact]
    public void QDimAllDimensionsEachItemAndTheWhole()
    {
        LineAndCircle();
        Assert.Equal(Result.Success, Run("QDimAll", "1 2"));
        // The line gets 100 and 50, the circle 20 and 20, and the whole selection 210.
        Assert.Equal(new[] { "100", "50", "20", "20", "210" }, Texts("DIMENSIONS"));
        Assert.Contains("QDimAll: 2 objects dimensioned.", Output);
    }

    [Fact]
    public void QLeaderPlacesAPresetLeader()
    {
        Assert.Equal(Result.Success, Run("QLeader", "3", "0,0", "10,10"));
        var l = Assert.Single(On("ANNOTATION")).Geometry;
        Assert.Equal("SEE DETAIL", ((Leader)l).PlainText);
        Assert.Equal(P(10, 10), l.GetBoundingBox(true).Max);
    }

    [Fact]
    public void QTagNumbersBalloonsWithOptionalLeaders()
    {
        Assert.Equal(Result.Success, Run("QTag", "ResetFrom1", "0,0", "10,10", "20,0", "", ""));
        Assert.Equal(new[] { "1", "2" }, Texts("BOM"));
        // Two numbered circles, but only one leader line.
        Assert.Equal(2, On("BOM").Count(o => o.Geometry is ArcCurve));
        Assert.Single(On("BOM"), o => o.Geometry is LineCurve);
        Assert.Contains("QTag: đã đánh 2 balloon.", Output);
    }

    [Fact]
    public void QWeldDrawsTheSymbolAndFilletMarkOnlyForFillets()
    {
        Assert.Equal(Result.Success, Run("QWeld", "2", "0,0"));
        Assert.Equal(new[] { "Fillet 5mm" }, Texts("WELD"));
        Assert.True(((Curve)On("WELD")[3].Geometry).IsClosed);
        Run("QWeld", "4", "0,0");
        // Type 4 adds three more weld objects, for seven in all.
        Assert.Equal(7, On("WELD").Length);
    }

    [Fact]
    public void QRevisionDrawsTriangleNumberAndNote()
    {
        Assert.Equal(Result.Success, Run("QRevision", "0,0", "fix"));
        var t = Texts("REVISION");
        Assert.Equal($"REV.{t[0]} fix", t[1]);
        // The revision triangle is 16 × 0.7 = 11.2 wide.
        Assert.Equal(16 * 0.7, On("REVISION")[0].Geometry.GetBoundingBox(true).Diagonal.X, 9);
        Run("QRevision", "0,0", "Escape");
        // Escape at the note prompt still places a revision, and its note ends with today's date.
        Assert.EndsWith(DateTime.Now.ToString("yyyy-MM-dd"), Texts("REVISION")[3]);
    }

    [Fact]
    public void QAreaLabelsClosedCurvesAndSkipsOpenOnes()
    {
        Doc.Objects.AddCircle(new Circle(P(0, 0), 10));
        Doc.Objects.AddPolyline(new[] { P(0, 0), P(10, 0), P(10, 5), P(0, 0) });
        Doc.Objects.AddLine(P(0, 0), P(9, 9));
        Assert.Equal(Result.Success, Run("QArea", "1 2 3"));
        Assert.Equal(new[] { "A=314.16 mm²", "A=25.00 mm²" }, Texts("ANNOTATION"));
        // Objects 1–3 are the curves and 4–5 the labels; the triangle's label sits at its centroid
        // x, (0 + 10 + 10) / 3 ≈ 6.667.
        Assert.Equal(6.667, Doc.Objects.FindByNumber(5).Geometry.GetBoundingBox(true).Min.X, 3);
        // The circle's area is π·10² ≈ 314.16 and the triangle's is 10 × 5 / 2 = 25, giving a
        // total of 339.16; the open line is skipped.
        Assert.Contains("Tổng diện tích = 339.16 mm²", Output);
    }

    [Fact]
    public void QLengthSumsCurveLengths()
    {
        LineAndCircle();
        Assert.Equal(Result.Success, Run("QLength", "1 2"));
        // √(100² + 50²) ≈ 111.80, plus the circumference 2π·10 ≈ 62.83, gives 174.64.
        Assert.Contains("QLength: 2 curves  Tổng = 174.64 mm", Output);
    }

    [Fact]
    public void QHatchHatchesClosedCurvesWithTheChosenPattern()
    {
        LineAndCircle();
        Assert.Equal(Result.Success, Run("QHatch", "1 2", "1", "2", "45"));
        var h = Assert.Single(On("HATCH")).Geometry;
        // Only the closed circle is hatched, so the hatch box starts at (190,-10).
        Assert.Equal(P(190, -10), h.GetBoundingBox(true).Min);
        Assert.Contains("QHatch: 1 hatch objects [Hatch1]", Output);
    }

    [Fact]
    public void QLineWeightSetsPlotWeight()
    {
        LineAndCircle();
        Assert.Equal(Result.Success, Run("QLineWeight", "1 2", "4"));
        Assert.All(Doc.Objects, o => Assert.Equal(0.5, o.Attributes.PlotWeight, 9));
        Assert.All(Doc.Objects, o => Assert.Equal(Rhino.DocObjects.ObjectPlotWeightSource.PlotWeightFromObject, o.Attributes.PlotWeightSource));
        Assert.Contains("QLineWeight: 2 objects → Thick 0.50mm", Output);
    }

    [Fact]
    public void QTextFindReplacesInTextsOnly()
    {
        Doc.Objects.AddText(new TextEntity { PlainText = "TYP. A TYP." });
        Doc.Objects.AddLeader(Leader.Create("TYP.", Plane.WorldXY, Doc.DimStyles.Current, new[] { P(0, 0), P(1, 1) }));
        Assert.Equal(Result.Success, Run("QTextFind", "TYP.", "N.T.S."));
        // The leader keeps "TYP.", because only text objects are replaced.
        Assert.Equal(new[] { "N.T.S. A N.T.S.", "TYP." }, Texts("Default"));
        Run("QTextFind", "N.T.S.", "");
        Assert.Equal(" A ", Texts("Default")[0]);
        Assert.Contains("thay thế 1 text objects.", Output);
        // Cancelling at the replacement prompt leaves the text unchanged.
        Assert.Equal(Result.Cancel, Run("QTextFind", "A", "Escape"));
        Assert.Equal(" A ", Texts("Default")[0]);
    }

    [Fact]
    public void QTolerancePlacesTheLabelUntilEnter()
    {
        Assert.Equal(Result.Success, Run("QTolerance", "0", "H9", "0,0", "5,5", ""));
        Assert.Equal(new[] { "H9", "H9" }, Texts("DIMENSIONS"));
        Assert.Equal(P(5, 5), ((TextEntity)On("DIMENSIONS")[1].Geometry).Plane.Origin);
    }

    [Fact]
    public void CancelledPromptsAddNothingButPlacingLoopsKeepTheirWork()
    {
        Assert.Equal(Result.Cancel, Run("QDim", ""));
        Assert.Equal(Result.Cancel, Run("QLeader", "1", "0,0", "Escape"));
        Assert.Equal(Result.Cancel, Run("QWeld", "1", "Escape"));
        Assert.Equal(0, Doc.Objects.Count);
        Assert.Equal(Result.Success, Run("QTolerance", "", "1,1", "Escape"));
        // QTolerance keeps the label it placed before Escape and returns Success; the empty answer
        // takes ±0.1.
        Assert.Equal(new[] { "±0.1" }, Texts("DIMENSIONS"));
    }

    [Fact]
    public void QTagContinueKeepsCountingFromTheLastRun()
    {
        Run("QTag", "ResetFrom1", "0,0", "", "");
        Run("QTag", "Continue", "9,9", "", "");
        // The Continue run numbers its balloon 2, after the 1 from the reset run.
        Assert.Equal(new[] { "1", "2" }, Texts("BOM"));
        Assert.EndsWith("đã đánh 2 balloon.", Output.Trim());
    }

    [Fact]
    public void PresetPromptsRefuseOutOfRangeAndZeroTakesFreeText()
    {
        Run("QLeader", "14", "0", "note", "0,0", "5,5");
        Assert.Contains("Không hiểu \"14\".", Output);
        // After "14" is refused, "0" allows the free text "note".
        Assert.Equal(new[] { "note" }, Texts("ANNOTATION"));
    }

    [Fact]
    public void PreselectionPassesTheCurveFilterAndTinyItemsGetNoDimension()
    {
        Doc.Objects.AddPoint(P(0, 0));
        Doc.Objects.AddLine(P(0, 0), P(100, 50));
        Run("QDimAll", "1 2");
        // The line gets 100 and 50 and the overall width is 100; the point gets no dimension of
        // its own.
        Assert.Equal(new[] { "100", "50", "100" }, Texts("DIMENSIONS"));
        foreach (var o in Doc.Objects) o.Select(true);
        Assert.Equal(Result.Success, Run("QLength"));
        // Both objects are preselected, but only the line is counted, at √(100² + 50²) ≈ 111.80.
        Assert.Contains("QLength: 1 curves  Tổng = 111.80 mm", Output);
    }
}
