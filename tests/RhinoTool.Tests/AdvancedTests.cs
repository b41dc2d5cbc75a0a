/*
 * Runs the advanced commands end to end against the in-memory document. Each test adds geometry,
 * then runs a command with a scripted list of prompt answers. It then checks the objects on named
 * layers, their texts and sizes, and the printed output. Typed selections are runtime serial
 * numbers, which the Add helper returns as text, and several tests rely on the order in which
 * objects were added.
 */
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

public class AdvancedTests : HostTest
{
    /// <summary>
    /// A closed 100 by 50 rectangle on the world XY plane with one corner at the origin, so its
    /// area is 5000; extruded by 10 it becomes the box used by the panel tests.
    /// </summary>
    static Curve Rect() => new Rectangle3d(Plane.WorldXY, Point3d.Origin, new Point3d(100, 50, 0)).ToPolyline().ToPolylineCurve();
    /// <summary>
    /// On invalid geometry Objects.Add returns Guid.Empty, FindId then gives null and this line
    /// throws, so a bad shape fails the test at once.
    /// </summary>
    string Add(GeometryBase g, ObjectAttributes a = null) => Doc.Objects.FindId(Doc.Objects.Add(g, a)).RuntimeSerialNumber.ToString();
    string Line(double x0, double x1, double y = 0) => Add(new LineCurve(new Point3d(x0, y, 0), new Point3d(x1, y, 0)));

    [Fact]
    public void QMeasureDistanceLabelsTheTotal()
    {
        // The distance from (0,0,0) to (3,4,12) is √(9 + 16 + 144) = 13, with ΔY = 4.
        Assert.Equal(Result.Success, Run("QMeasure", "Distance", "0,0,0", "3,4,12"));
        Assert.Contains("Total = 13.000 mm", Output);
        Assert.Contains("ΔY    = 4.000 mm", Output);
        Assert.Equal(new[] { "13.00" }, Texts("ANNOTATION"));
        Assert.Equal(13, ((Curve)On("ANNOTATION")[1].Geometry).GetLength(), 6);
    }

    [Fact]
    public void QMeasureOtherModesAndCancel()
    {
        // c is a circle of radius 7, with circumference 2π·7 ≈ 43.982; adding the 10-long line l
        // gives the 53.982 expected from the Length run.
        string c = Add(new ArcCurve(new Circle(Point3d.Origin, 7))), l = Line(0, 10);
        Run("QMeasure", "Radius", c);
        Run("QMeasure", "Angle", "0,0", "10,0", "0,10");
        Run("QMeasure", "PointCoords", "1,2,3", "");
        // Clears any selection left by the earlier runs, so that only the serials typed on the
        // next line are measured.
        Doc.Objects.UnselectAll();
        Run("QMeasure", "Length", $"{c} {l}");
        // Radius gives R7, the rays to (10,0) and (0,10) from the origin meet at 90°, and the
        // coordinate label shows only X and Y.
        Assert.Equal(new[] { "R7.00", "90.00°", "(1.00,2.00)" }, Texts("ANNOTATION"));
        Assert.Contains("QMeasure Length: 53.982 mm", Output);
        Assert.Equal(Result.Cancel, Run("QMeasure", "Escape"));
    }

    [Fact]
    public void QBreakLineDrawsZigZagOrTwoWaves()
    {
        Assert.Equal(Result.Success, Run("QBreakLine", "Straight_ZigZag", "0,0", "100,0"));
        var z = (Curve)On("OUTLINE").Single().Geometry;
        Assert.Equal(new Point3d(100, 0, 0), z.PointAtEnd);
        // The zigzag ends exactly on (100,0) and spans 8 in Y overall.
        Assert.Equal(8, z.GetBoundingBox(true).Diagonal.Y, 6);
        Run("QBreakLine", "Cylindrical", "0,0", "100,0");
        // Three outline objects: the zigzag from the first run, then the two waves, which the
        // Skip(1) below isolates.
        Assert.Equal(3, On("OUTLINE").Length);
        // The two waves stay ±4 apart from end to end.
        var ends = On("OUTLINE").Skip(1).Select(o => (Curve)o.Geometry).Select(c => (Math.Round(c.PointAtStart.Y, 6), Math.Round(c.PointAtEnd.Y, 6)));
        Assert.Equal(new[] { (-4.0, -4.0), (4.0, 4.0) }, ends);
    }

    [Fact]
    public void QSurfaceMakesPlanarFacesAndNothingWhereTheKernelIsNeeded()
    {
        string r = Add(Rect()), a = Line(0, 10), b = Line(0, 10, 5);
        // One planar face of area 100 × 50 = 5000.
        Assert.Equal(Result.Success, Run("QSurface", "PlanarClosedCurve", r));
        Assert.Equal(5000, AreaMassProperties.Compute((Brep)On("SURFACES").Single().Geometry).Area, 6);
        Doc.Objects.UnselectAll();
        // Lofting the two lines is expected to fail, and the following assert checks that it adds
        // no surface.
        Assert.Equal(Result.Failure, Run("QSurface", "Loft_Sections", $"{a} {b}"));
        Assert.Single(On("SURFACES"));
    }

    [Fact]
    public void SJoinAllJoinsPerScope()
    {
        // The two Default lines meet at (10,0); the third line, on OTHER, starts at (20,0).
        Line(0, 10); Line(10, 20);
        int other = Doc.Layers.Add("OTHER", System.Drawing.Color.Red);
        Add(new LineCurve(new Point3d(20, 0, 0), new Point3d(30, 0, 0)), new ObjectAttributes { LayerIndex = other });
        Assert.Equal(Result.Success, Run("SJoinAll", "CurrentLayer", ""));
        // The CurrentLayer scope joins only the two Default lines; the OTHER line stays out.
        Assert.Contains("SJoinAll: 2 curves → 1 joined curves.", Output);
        Run("SJoinAll", "EntireDoc", "");
        // After EntireDoc the lengths are still 10 and 20: the OTHER line and the 20-long joined
        // curve stay apart, listed in the order they were added.
        Assert.Equal(new[] { 10.0, 20.0 }, Doc.Objects.Select(o => ((Curve)o.Geometry).GetLength()));
    }

    [Fact]
    public void PanelProfileProjectsEdgesAndLabelsTheSize()
    {
        Assert.Equal(Result.Success, Run("PanelProfile", Add(Extrusion.Create(Rect(), 10, true).ToBrep()), "Top_WorldXY"));
        // Eight curves match the four top and four bottom edges of the 100 × 50 × 10 box; its
        // vertical edges project to points.
        Assert.Contains("PanelProfile: 8 curves projected.", Output);
        Assert.All(On("OUTLINE"), o => Assert.Equal(0, o.Geometry.GetBoundingBox(true).Max.Z, 6));
        Assert.Equal(new[] { "Profile: 100.0×50.0" }, Texts("ANNOTATION"));
        // "1" is the serial number of the box added by the first run, now seen in the YZ plane: 50
        // along Y by 10 along Z.
        Assert.Equal(Result.Success, Run("PanelProfile", "1", "Right_WorldYZ"));   // along the plane's own axes
        Assert.Equal("Profile: 50.0×10.0", Texts("ANNOTATION")[1]);
        var label = (TextEntity)On("ANNOTATION")[1].Geometry;   // in the YZ plane, below the profile
        // The label lies 12 below the profile's base, on a plane facing along X.
        Assert.Equal((new Point3d(0, 0, -12), Vector3d.XAxis), (label.Plane.Origin, label.Plane.ZAxis));
    }

    [Fact]
    public void UnrollBatchSkipsPanelsThatDoNotUnroll()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        // Setting Path places the Unroll_DXF folder beside a document file in a fresh temporary
        // folder.
        Doc.Path = Path.Combine(dir, "a.3dm");
        Assert.Equal(Result.Success, Run("UnrollBatch", Add(Extrusion.Create(Rect(), 10, true).ToBrep()), "0,0", "ExportEachDXF"));
        Assert.Contains("UnrollBatch: 0 panels done. → " + Path.Combine(dir, "Unroll_DXF"), Output);
        Assert.True(Directory.Exists(Path.Combine(dir, "Unroll_DXF")));
        // The closed box gives no unrolled panel, yet the folder is created and the box stays the
        // only object.
        Assert.Single(Doc.Objects);
    }

    [Fact]
    public void DimBaselineStepsEachDimensionDown()
    {
        Assert.Equal(Result.Success, Run("DimBaseline", "0,0", "Horizontal", "50,0", "120,0", ""));
        Assert.Equal(new[] { "50", "120" }, Texts("DIMENSIONS"));
        // Each baseline dimension sits 10 lower than the previous one: -15, then -25.
        Assert.Equal(new[] { -15.0, -25.0 }, On("DIMENSIONS").Select(o => o.Geometry.GetBoundingBox(true).Min.Y));
    }

    [Fact]
    public void DimContinueChainsFromEachPoint()
    {
        Assert.Equal(Result.Success, Run("DimContinue", "0,0", "Vertical", "", "0,30", "0,70", "Escape"));
        // A vertical chain from (0,0) to (0,30) and then to (0,70) gives 30 and 40, both placed at
        // x = -20.
        Assert.Equal(new[] { "30", "40" }, Texts("DIMENSIONS"));
        Assert.All(On("DIMENSIONS"), o => Assert.Equal(-20, o.Geometry.GetBoundingBox(true).Min.X, 6));
        Assert.Contains("DimContinue: 2 chain dimensions.", Output);
    }

    [Fact]
    public void QStairSectionDrawsTheProfileOrFailsOnACancelledPrompt()
    {
        Assert.Equal(Result.Success, Run("QStairSection", "0,0", "3", "", ""));
        // Three steps of 270 tread plus 175 riser give a profile 3 × 445 = 1335 long.
        Assert.Equal(1335, ((Curve)On("OUTLINE").Single().Geometry).GetLength(), 6);
        Assert.Equal(new[] { "270", "175" }, Texts("DIMENSIONS"));
        // atan(175 / 270) ≈ 32.948°, shown as 32.9.
        Assert.Contains("Angle=32.9°", Texts("ANNOTATION").Single());
        // Escape at the step-count prompt gives Failure here, not Cancel.
        Assert.Equal(Result.Failure, Run("QStairSection", "0,0", "Escape", "", ""));
    }

    [Fact]
    public void BOMTableTabulatesItemLabels()
    {
        Assert.Equal(Result.Nothing, Run("BOMTable"));
        // With no labels, the command adds nothing, not even the BOM layer.
        Assert.Equal(-1, Doc.Layers.FindByFullPath("BOM", -1));
        // The x and X suffixes both multiply, so CP-002 totals 2 + 3 = 5, and "×2" gives PNL-001 a
        // quantity of 2. pnl-001 stays a separate item because names keep their case, and the bare
        // "7" is not counted as an item.
        Add(new TextEntity { PlainText = "CP-002x2" }); Add(new TextEntity { PlainText = "PNL-001×2" }); Add(new TextEntity { PlainText = "pnl-001" }); Add(new TextEntity { PlainText = "CP-002X3" });
        Add(new TextDot("WP-A01", Point3d.Origin)); Add(new TextEntity { PlainText = "7" });
        Assert.Equal(Result.Success, Run("BOMTable", "0,0"));
        // Ten lines make a grid of 5 rows (header plus 4 items) by 3 columns: 6 horizontal and 4
        // vertical.
        Assert.Equal(10, On("BOM").Count(o => o.Geometry is Curve));
        // Items are listed in ordinal order, so the upper-case names come before pnl-001; the
        // quantities sum to 5 + 2 + 1 + 1 = 9.
        Assert.Equal(new[] { "No.", "Item", "Qty", "1", "CP-002", "5", "2", "PNL-001", "2", "3", "WP-A01", "1", "4", "pnl-001", "1" }, Texts("BOM"));
        Assert.Contains("BOMTable: 4 items, tổng 9 cái.", Output);
        Run("BOMTable", "0,-50");
        // The output holds the total twice, once per run, so the second run still counts 9 and
        // does not read the first table's own texts as items.
        Assert.Equal(2, Output.Split("tổng 9 cái").Length - 1);
    }

    [Fact]
    public void LayerSnapshotRestoresVisibilityAndLocks()
    {
        Run("LayerSnapshot", "Save");
        var l = Doc.Layers[0];
        l.IsVisible = false; l.IsLocked = true;
        Assert.Equal(Result.Success, Run("LayerSnapshot", "Restore"));
        Assert.True(l.IsVisible && !l.IsLocked);
        Run("LayerSnapshot", "ViewSaved");
        Assert.Contains("Default                        Vis=True Lock=False", Output);
    }

    [Fact]
    public void QViewSwitchSetsTheProjectionAndZooms()
    {
        Line(0, 10);
        // Answer 6 selects the Back projection; the zoom box ends at the line's far end, x = 10.
        Assert.Equal(Result.Success, Run("QViewSwitch", "6"));
        var vp = Doc.Views.ActiveView.ActiveViewport;
        Assert.Equal(DefinedViewportProjection.Back, vp.Projection);
        Assert.Equal(10, vp.ZoomBox.Max.X);
        Assert.Equal(Result.Cancel, Run("QViewSwitch", "8"));
    }

    [Fact]
    public void SMatchPropCopiesTheChosenProperties()
    {
        var a = new ObjectAttributes { LayerIndex = Doc.Layers.Add("SRC", System.Drawing.Color.Red), ObjectColor = System.Drawing.Color.Red, ColorSource = ObjectColorSource.ColorFromObject, PlotWeight = 0.5 };
        string s = Add(Rect(), a), t = Line(0, 1);
        // tgt is read once, before the runs, so these asserts hold only while the command edits
        // that attributes object in place; ModifyAttributes in the stub would swap in a copy.
        var tgt = Doc.Objects.FindByNumber(uint.Parse(t)).Attributes;
        Assert.Equal(Result.Success, Run("SMatchProp", s, "ColorOnly", t));
        // ColorOnly copies the colour and its source, but leaves the layer at 0 and the plot
        // weight at 0.
        Assert.Equal((System.Drawing.Color.Red, ObjectColorSource.ColorFromObject, 0, 0.0), (tgt.ObjectColor, tgt.ColorSource, tgt.LayerIndex, tgt.PlotWeight));
        Run("SMatchProp", s, "", t);
        // The default answer also copies the layer and the 0.5 plot weight.
        Assert.Equal((a.LayerIndex, 0.5), (tgt.LayerIndex, tgt.PlotWeight));
    }

    [Fact]
    public void HangerCalcSpacesHangersEvenly()
    {
        Assert.Equal(Result.Success, Run("HangerCalc", "3100", "", "", "", "0,0"));
        Assert.Contains("Hangers needed: 5", Output);
        Assert.Contains("Load/hanger   : 9.30 kg", Output);
        Assert.Equal(new[] { "H1", "H2", "H3", "H4", "H5", "700" }, Texts("ANNOTATION"));
        // The last mark at 2950 matches hangers at 150, 850, 1550, 2250 and 2950: four gaps of
        // 700, with 150 left at each end of 3100.
        Assert.Equal(2950, On("MARKS").Last().Geometry.GetBoundingBox(true).Center.X, 6);
        Assert.Equal(Result.Cancel, Run("HangerCalc", "Escape", "", "", ""));
        Assert.Equal(Result.Cancel, Run("HangerCalc", "3000", "", "Escape", "", "0,0"));
        // The single outline is the one from the first run.
        Assert.Single(On("OUTLINE"));   // nothing drawn after the cancelled spacing prompt
    }

    [Fact]
    public void DrawingCompareSelectsWhatWasAdded()
    {
        string gone = Line(0, 1); Line(0, 2);
        Run("DrawingCompare", "TakeSnapshot");
        // The first line is deleted after the snapshot and a third is added, which gives one
        // removed and one added.
        Doc.Objects.Delete(Doc.Objects.FindByNumber(uint.Parse(gone)), true);
        string added = Line(0, 3);
        Assert.Equal(Result.Success, Run("DrawingCompare", "CompareWithSnapshot"));
        Assert.Contains("ADDED   (green)  :     1", Output);
        Assert.Contains("REMOVED (red)    :     1", Output);
        // Only the added line is left selected.
        Assert.Equal(added, Doc.Objects.GetSelectedObjects(false, false).Single().RuntimeSerialNumber.ToString());
    }
}
