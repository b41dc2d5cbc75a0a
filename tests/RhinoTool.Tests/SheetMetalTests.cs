/*
 * Types the sheet-metal commands on the command line and checks both the printed report and the
 * document. The List property joins each object's described form, carrying its type, layer,
 * points, length and text, so that one string can be searched for expected drawings. Several tests
 * leave prompts empty or cancelled to reach default values, and they check that a zero width or
 * pitch is asked for again. The expected coordinates follow from the typed points and sizes, as
 * traced below.
 */
using Rhino.Commands;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

/// <summary>The Sheet Metal tab's commands, typed on the command line.</summary>
public class SheetMetalTests : HostTest
{
    /// <summary>Every object of the document as the host's List prints it, one a line.</summary>
    string List => string.Join("\n", Doc.Objects.Select(o => o.Describe()));

    [Fact]
    public void FPanelReportsABrepTheKernelCannotUnroll()
    {
        // A closed 10-high solid cannot be unrolled, so the command still returns Success but only
        // prints its message and adds no flat pattern.
        Doc.Objects.AddBrep(Extrusion.Create(Rect(50, 40), 10, true).ToBrep());
        Assert.Equal(Result.Success, Run("FPanel", "1", "0,0"));
        Assert.Contains("FPanel: Không thể trải phẳng khối này.", Output);
        Assert.Equal(1, Doc.Objects.Count);
    }

    [Fact]
    public void BendLineDrawsValleyLineLabelAndTick()
    {
        // A valley bend of 45° drawn from (0, 0) to (100, 0) makes three objects: the bend line, a
        // label near its midpoint, and a tick.
        Assert.Equal(Result.Success, Run("BendLine", "0,0", "100,0", "45", "ValleyDown"));
        Assert.Contains("1 LineCurve layer=BEND_LINE name= start=(0,0,0) end=(100,0,0)", List);
        Assert.Contains("text=\"▼ 45°\" at=(53,3,0)", List);
        // The tick starts at the midpoint (50, 0) and runs 8 units toward -Y for a valley. Compare
        // the mountain case below, where a vertical line gets its tick toward -X.
        Assert.Contains("3 LineCurve layer=BEND_LINE name= start=(50,0,0) end=(50,-8,0)", List);
    }

    [Fact]
    public void BendCalcPrintsAllowanceAndPlacesIt()
    {
        Assert.Equal(Result.Success, Run("BendCalc", "3", "1.5", "", "", "Yes", "10,20"));
        Assert.Contains("K = 0.450", Output);
        // The figures agree with the standard bend formulas for R = t = 1.5 and K = 0.45 at 90°.
        // BA = (π/2)(1.5 + 0.45 × 1.5) = 3.416 and OSSB = (R + t) tan 45° = 3.
        Assert.Contains("Bend Allowance (BA) = 3.416 mm", Output);
        // BD = 2 × OSSB − BA = 6 − 3.416 = 2.584.
        Assert.Contains("Bend Deduction  (BD) = 2.584 mm", Output);
        // Answering Yes places a text with the rounded figures at the picked point (10, 20).
        Assert.Contains("text=\"BA=3.42  BD=2.58  OSSB=3.00 [t=1.5,SUS304,90°]\" at=(10,20,0)", List);
    }

    [Fact]
    public void PanelGridClipsTheLastColumnAndRow()
    {
        Assert.Equal(Result.Success, Run("PanelGrid", "1500,1000", "0,0", "600", ""));
        // A 1500 × 1000 area in 600-wide modules needs 3 columns and 2 rows, which gives 6 panels.
        Assert.Contains("PanelGrid: 6 panels (3 cols)", Output);
        // The last column is clipped to 1200..1500 and the last row to 600..1000. That panel
        // measures 300 × 400, with a perimeter of 2 × (300 + 400) = 1400.
        Assert.Contains("layer=PANEL_GRID name= start=(1200,600,0) end=(1200,600,0) length=1400 closed", List);
        // Its label sits at the panel centre ((1200 + 1500) / 2, (600 + 1000) / 2).
        Assert.Contains("text=\"C03-R02\" at=(1350,800,0)", List);
        Assert.Equal(Result.Cancel, Run("PanelGrid", "0,0", "100,100", "0", "Escape"));
        // A width of 0 is refused and the prompt comes back, so the output ends with the width
        // prompt that Escape then cancels.
        Assert.EndsWith("Chiều rộng module panel (mm) <600>:", Output.TrimEnd());   // a zero width is asked again
    }

    [Fact]
    public void PanelLabelPlacesTheTagAtEachPoint()
    {
        Assert.Equal(Result.Success, Run("PanelLabel", "WP-A01", "AL", "2", "3", "0,0", "50,0", ""));
        // Both typed points get the same three-line tag, built from the name, material with
        // thickness, and quantity.
        Assert.Equal(2, Doc.Objects.Count(o => o.Describe().Contains("text=\"WP-A01\nAL t=2.0\nQty: 3\"")));
    }

    [Fact]
    public void SeamLineStandingSeamAddsSixHooks()
    {
        Assert.Equal(Result.Success, Run("SeamLine", "StandingSeam", "0,0", "100,0"));
        Assert.Contains("text=\"STANDING SEAM\" at=(55,5,0)", List);
        // A standing seam from (0, 0) to (100, 0) puts 13 objects on SEAM_LINE; this includes the
        // label and the six hooks.
        Assert.Equal(13, Doc.Objects.Count(o => o.Describe().Contains("layer=SEAM_LINE")));
        Assert.Contains("start=(85,8,0) end=(82,8,0) length=3", List);
    }

    [Fact]
    public void CornerDetailNotchAtEachPointUntilEnter()
    {
        Assert.Equal(Result.Success, Run("CornerDetail", "2", "30", "0,0", "100,0", ""));
        // The notch at (0, 0) with size 30 is an L from (0, 30) through the corner to (30, 0), 30
        // + 30 = 60 long.
        Assert.Contains("1 PolylineCurve layer=OUTLINE name= start=(0,30,0) end=(30,0,0) length=60", List);
        Assert.Contains("text=\"Notch Cut\" at=(133,15,0)", List);
        // Two points each add a notch and a text, and Enter ends the loop, giving 4 objects.
        Assert.Equal(4, Doc.Objects.Count);
    }

    [Fact]
    public void FoldSymbolValleyIsAnInvertedTriangle()
    {
        Assert.Equal(Result.Success, Run("FoldSymbol", "Valley", "0,0", ""));
        // The valley triangle has a 12-wide top at Y = 6 and an apex at (0, -3). Its perimeter is
        // 12 + 2√(6² + 9²) = 12 + 21.633 = 33.633.
        Assert.Contains("layer=BEND_LINE name= start=(-6,6,0) end=(-6,6,0) length=33.633 closed bbox=(-6,-3,0)-(6,6,0)", List);
    }

    [Fact]
    public void GussetCalcPrintsWeightAndDrawsThePlate()
    {
        Assert.Equal(Result.Success, Run("GussetCalc", "60", "30", "4", "0,0"));
        // A right-angled plate of 30 × 60 has area 30 × 60 / 2 = 900.
        Assert.Contains("Area=900 mm²  Weight=0.028 kg", Output);
        // Its perimeter is 30 + 60 + √(30² + 60²) = 90 + 67.082 = 157.082.
        Assert.Contains("layer=OUTLINE name= start=(0,0,0) end=(0,0,0) length=157.082 closed bbox=(0,0,0)-(30,60,0)", List);
        // The label is placed at the triangle's centroid (30/3, 60/3).
        Assert.Contains("text=\"GUSSET t=4\n30×60\n0.028kg\" at=(10,20,0)", List);
    }

    [Fact]
    public void PunchPatternStaggerShiftsOddColumns()
    {
        Doc.Objects.AddCurve(Rect(50, 40));
        // The answers are a 50 × 40 boundary, a diameter of 6, a pitch of 15, a margin of 10 and
        // the stagger pattern.
        Assert.Equal(Result.Success, Run("PunchPattern", "1", "6", "15", "10", "Stagger"));
        Assert.Contains("PunchPattern: 4 lỗ Ø6.0  pitch=15.0  Stagger", Output);
        // Columns sit at X = 10, 25 and 40. The even columns hold one hole centred at Y = 17.5,
        // and the odd column is shifted to Y = 10 and 25, making 4 holes.
        foreach (var c in new[] { "(10,17.5,0)", "(25,10,0)", "(25,25,0)", "(40,17.5,0)" })
            Assert.Contains($"layer=OUTLINE name= centre={c} radius=3", List);
        // Each hole gets centrelines; the horizontal one at (40, 17.5) reaches 3.6 either side of
        // the centre.
        Assert.Contains("layer=CENTERLINE name= start=(36.4,17.5,0) end=(43.6,17.5,0)", List);
    }

    [Fact]
    public void KFactorPrintsTheTable()
    {
        Assert.Equal(Result.Success, Run("KFactor"));
        Assert.Contains("║  AL            ║  K = 0.500", Output);
        Assert.Contains("║  SUS304        ║  K = 0.450", Output);
    }

    [Fact]
    public void GrainDirAlongYDrawsAVerticalArrow()
    {
        Assert.Equal(Result.Success, Run("GrainDir", "Along_Y", "0,0", ""));
        // Along_Y draws the arrow 40 long, centred on the picked point, from Y = -20 to Y = 20.
        Assert.Contains("1 LineCurve layer=GRAIN_DIR name= start=(-0,-20,0) end=(0,20,0) length=40", List);
        Assert.Contains("text=\"GRAIN 90°\" at=(23,3,0)", List);
        Assert.Equal(6, Doc.Objects.Count);
    }

    // --- rules and branches ---

    [Fact]
    public void ACancelledFirstOrRequiredPromptEndsWithNothingAdded()
    {
        Assert.Equal(Result.Cancel, Run("SeamLine", "Escape"));
        Assert.Equal(Result.Cancel, Run("PanelGrid", "0,0", "100,100", "Escape"));
        Assert.Equal(Result.Cancel, Run("GussetCalc", "50", "50", "3", "Escape"));
        Assert.Equal(Result.Cancel, Run("BendCalc", "1", "Escape"));
        // Every run is cancelled before anything is placed, so the document stays empty.
        Assert.Equal(0, Doc.Objects.Count);
    }

    [Fact]
    public void SkippedOptionalAnswersFallBackToDefaults()
    {
        // Escape at the angle and the type keeps the defaults, 90° and mountain.
        Assert.Equal(Result.Success, Run("BendLine", "0,0", "0,100", "Escape", "Escape"));
        Assert.Contains("BendLine: 90° Mountain↑", Output);
        Assert.Contains("start=(0,50,0) end=(-8,50,0)", List);
        // Escape at material, thickness and quantity falls back to SUS304, 1.5 and 1.
        Assert.Equal(Result.Success, Run("PanelLabel", "P1", "Escape", "Escape", "Escape", "0,0", ""));
        Assert.Contains("text=\"P1\nSUS304 t=1.5\nQty: 1\"", List);
        Assert.Equal(Result.Success, Run("FoldSymbol", "", "0,0", ""));
        // With no option chosen the symbol points up, spanning Y 0..9, the reverse of the valley's
        // -3..6.
        Assert.Contains("bbox=(-6,0,0)-(6,9,0)", List);
    }

    [Fact]
    public void OptionBranchesChangeWhatIsDrawn()
    {
        Assert.Equal(Result.Success, Run("GrainDir", "Custom_angle", "30", "0,0", ""));
        Assert.Contains("text=\"GRAIN 30°\"", List);
        // Notch option "4" draws a circle of radius 10 at the point instead of an L.
        Assert.Equal(Result.Success, Run("CornerDetail", "4", "", "0,0", ""));
        Assert.Contains("centre=(0,0,0) radius=10", List);
        // Answering No prints a different K (0.440) from the earlier run and places no text.
        Assert.Equal(Result.Success, Run("BendCalc", "", "", "", "", "No"));
        Assert.Contains("K = 0.440", Output);
        // The total counts 6 objects from the grain arrow and 2 from the notch, and none from the
        // calculation.
        Assert.Equal(6 + 2, Doc.Objects.Count);
    }

    [Fact]
    public void PunchPatternGridOrOpenBoundary()
    {
        Doc.Objects.AddCurve(Rect(50, 40));
        Doc.Objects.AddLine(new Point3d(0, 0, 0), new Point3d(50, 0, 0));
        // Object 2 is an open line, so the command fails with its closed-curve message.
        Assert.Equal(Result.Failure, Run("PunchPattern", "2"));
        Assert.Contains("PunchPattern: cần closed curve.", Output);
        Assert.Equal(Result.Success, Run("PunchPattern", "1", "", "", "", "Grid"));
        // Defaults give a 3 × 2 grid: X 10, 25, 40 by Y 10, 25, inside the 50 × 40 boundary.
        Assert.Contains("PunchPattern: 6 lỗ Ø6.0  pitch=15.0  Grid", Output);
        Doc.Objects.AddCurve(Rect(10, 10));   // too small for a hole inside the margin
        // The pitch of 0 is asked for again, and Enter then keeps 15; the 10 × 10 boundary leaves
        // no room inside a 10 margin, so 0 holes are reported.
        Assert.Equal(Result.Success, Run("PunchPattern", "3", "", "0", "", "", "Grid"));   // a zero pitch is asked again
        Assert.Contains("PunchPattern: 0 lỗ Ø6.0  pitch=15.0  Grid", Output);
    }
}
