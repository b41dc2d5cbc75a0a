/*
 * Runs the utility commands for selection, counting, blocks, macros, checks, grouping and clean-up
 * against small hand-built documents. Line adds a flat line, Selected reads the selected objects'
 * serial numbers, Obj finds an object by serial, and Idef adds a one-point block definition at the
 * origin. Assertions rely on serial numbers given in creation order. They also rely on the printed
 * report and on objects placed on check layers such as CLASH_DETECTED and GAP_ERRORS. Selection
 * state matters: some tests clear it between runs because a pre-selection is taken instead of a
 * pick.
 */
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

public class UtilityTests : HostTest
{
    Guid Line(double x0, double y0, double x1, double y1, ObjectAttributes a = null) =>
        Doc.Objects.AddLine(new Point3d(x0, y0, 0), new Point3d(x1, y1, 0), a);

    uint[] Selected => Doc.Objects.GetSelectedObjects(false, false).Select(o => o.RuntimeSerialNumber).ToArray();

    RhinoObject Obj(uint n) => Doc.Objects.FindByNumber(n);

    /// <summary>
    /// The definition holds a single point at the origin, so an instance's bounding box starts at
    /// its insertion point. The returned value is the definition's index.
    /// </summary>
    int Idef(string name) => Doc.InstanceDefinitions.Add(name, "", Point3d.Origin, new GeometryBase[] { new Rhino.Geometry.Point(Point3d.Origin) }, new ObjectAttributes[0]);

    [Fact]
    public void SelLayerSelectsOnlyTheChosenLayersObjects()
    {
        int a = Doc.Layers.Add("A", Color.Red);
        Line(0, 0, 1, 0); Line(0, 0, 2, 0, new ObjectAttributes { LayerIndex = a }); Line(0, 0, 3, 0, new ObjectAttributes { LayerIndex = a });
        // Object 1 starts selected and ends up unselected, so the command replaces the selection
        // rather than adding to it.
        Doc.Objects.Select(Obj(1).Id);
        // Picking object 2 chooses its layer A, and both objects on A are selected.
        Assert.Equal(Result.Success, Run("SelLayer", "2"));
        Assert.Equal(new uint[] { 2, 3 }, Selected);
        Assert.Contains("SelLayer: Chọn 2 objects trong layer [A]", Output);
    }

    [Fact]
    public void SelColorSelectsObjectsWithinFourOfThePickedColour()
    {
        // Object 1 takes this grey from its layer, while the other two carry their own colour.
        Doc.Layers[0].Color = Color.FromArgb(100, 100, 100);
        Line(0, 0, 1, 0);
        foreach (int c in new[] { 104, 105 })
            Line(0, 0, 2, 0, new ObjectAttributes { ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.FromArgb(c, 100, 100) });
        Assert.Equal(Result.Success, Run("SelColor", "1"));
        // Red 104 lies within 4 of the picked 100 and is selected; 105 is just outside that range.
        Assert.Equal(new uint[] { 1, 2 }, Selected);
        Assert.Equal(Result.Cancel, Run("SelColor", "Escape"));
    }

    [Fact]
    public void CountObjCountsByTypeAndLayer()
    {
        Line(0, 0, 1, 0); Line(0, 0, 2, 0);
        Doc.Objects.AddPoint(Point3d.Origin);
        Assert.Equal(Result.Success, Run("CountObj"));
        Assert.Matches(@"Curve\s+:\s+2", Output);
        Assert.Matches(@"TOTAL :\s+3", Output);
        Assert.Matches(@"Default\s+:\s+3", Output);
    }

    [Fact]
    public void RenameBlockReplacesTheTextInEveryMatchingName()
    {
        Idef("Door_A_Door"); Idef("door"); Idef("Win");
        // Matching is case-sensitive and replaces every occurrence. "Door_A_Door" becomes
        // "Gate_A_Gate", "door" is untouched, and only 1 block is counted.
        Assert.Equal(Result.Success, Run("RenameBlock", "Door", "Gate"));
        Assert.Equal(new[] { "Gate_A_Gate", "door", "Win" }, Enumerable.Range(0, 3).Select(i => Doc.InstanceDefinitions[i].Name));
        Assert.Contains("Đổi tên 1 blocks", Output);
        // An empty replacement deletes the text, turning "Gate_A_Gate" into "Gate_Gate".
        Assert.Equal(Result.Success, Run("RenameBlock", "_A", ""));
        Assert.Equal("Gate_Gate", Doc.InstanceDefinitions[0].Name);
        Assert.Equal(Result.Cancel, Run("RenameBlock", "Gate", "Escape"));
        Assert.Equal("Gate_Gate", Doc.InstanceDefinitions[0].Name);
    }

    [Fact]
    public void InsertBlockPlacesScaledInstancesUntilEnter()
    {
        // With no definitions the command only prints a notice and still returns Success.
        Assert.Equal(Result.Success, Run("InsertBlock"));
        Assert.Contains("Không có block nào", Output);
        Idef("A"); Idef("B");
        // The answers pick the second block, B, at scale 2, then place two instances until Enter.
        Assert.Equal(Result.Success, Run("InsertBlock", "2", "2", "10,0,0", "0,20,0", ""));
        var refs = Doc.Objects.Select(o => (InstanceReferenceGeometry)o.Geometry).ToArray();
        Assert.All(refs, r => Assert.Equal(Doc.InstanceDefinitions[1].Id, r.ParentIdefId));
        // The block's only point is at its origin, so scaling leaves it there and each bounding
        // box minimum equals the insertion point.
        Assert.Equal(new[] { new Point3d(10, 0, 0), new Point3d(0, 20, 0) }, refs.Select(r => r.GetBoundingBox(true).Min));
        Assert.Contains("InsertBlock: Chèn 2× [B]", Output);
    }

    [Fact]
    public void MacroRunStoresAMacroAndRunsItsCommands()
    {
        Line(0, 0, 1, 0);
        // Slot 5 is given a macro of two commands, and the second run plays it back by number.
        Assert.Equal(Result.Success, Run("MacroRun", "0", "5", "_CountObj _SelDup"));
        Assert.Equal(Result.Success, Run("MacroRun", "5"));
        Assert.Matches(@"TOTAL :\s+1", Output);
        Assert.Contains("SelDup: Chọn 0", Output);
        Assert.Contains("MacroRun: Chạy [Macro5]", Output);
    }

    [Fact]
    public void MacroRunsBuiltInMacrosThroughRhinosOwnCommands()
    {
        int outline = Doc.Layers.Add("OUTLINE", Color.White);
        Line(0, 0, 10, 5);
        // Built-in macro 1 moves the line onto OUTLINE, and it must be added first so the command
        // finds it.
        Assert.Equal(Result.Success, Run("MacroRun", "1"));
        Assert.Equal(outline, Obj(1).Attributes.LayerIndex);
        Assert.Equal(Result.Success, Run("MacroRun", "4"));
        Assert.Empty(Selected);
        Assert.Equal(Result.Success, Run("MacroRun", "2"));
        // Macro 2 zooms to the line, so the zoom box ends at the line's far corner (10, 5).
        Assert.Equal(new Point3d(10, 5, 0), Doc.Views.ActiveView.ActiveViewport.ZoomBox.Max);
        Doc.Layers[0].IsVisible = false;
        // Macro 3 makes every layer visible again, including the hidden default layer.
        Assert.Equal(Result.Success, Run("MacroRun", "3"));
        Assert.All(Doc.Layers, l => Assert.True(l.IsVisible));
        Assert.DoesNotContain("Unknown command", Output);
    }

    [Fact]
    public void ClashCheckMarksCrossingsAndCountsOverlaps()
    {
        Line(0, 0, 10, 0); Line(5, -5, 5, 5); Line(8, 0, 20, 0);
        Assert.Equal(Result.Success, Run("ClashCheck", "1 2"));
        int clash = Doc.Layers.FindByFullPath("CLASH_DETECTED", -1);
        Assert.Equal(2, Doc.Objects.Count(o => o.Attributes.LayerIndex == clash));
        Assert.Contains("Không phát hiện clash nào", Output);
        Doc.Objects.UnselectAll();
        Assert.Equal(Result.Success, Run("ClashCheck", "1 3"));
        Assert.Contains("Phát hiện 1 clash", Output);
        Doc.Objects.UnselectAll();
        // A single pick is not enough to compare, so the command cancels.
        Assert.Equal(Result.Cancel, Run("ClashCheck", "1"));
    }

    [Fact]
    public void ToleranceCheckFlagsGapsAboveJoinedUpToTheTolerance()
    {
        // The ends are 0.05 and 0.0005 apart. Only the 0.05 gap gets a GAP label at the default
        // tolerance, and the 0.0005 one is treated as joined.
        Line(0, 0, 10, 0); Line(10.05, 0, 20, 0); Line(20.0005, 0, 30, 0);
        Assert.Equal(Result.Success, Run("ToleranceCheck", "1 2 3", ""));
        int gap = Doc.Layers.FindByFullPath("GAP_ERRORS", -1);
        Assert.Single(Doc.Objects.OfType<TextObject>(), t => t.Attributes.LayerIndex == gap && t.TextGeometry.PlainText == "GAP 0.050");
        Assert.Contains("Phát hiện 1 gap", Output);
        Doc.Objects.UnselectAll();
        // At a tolerance of 0.01 the 0.05 gap is larger than the tolerance and is not reported.
        Assert.Equal(Result.Success, Run("ToleranceCheck", "1 2", "0.01"));
        Assert.Contains("Không có gap nào < 0.010mm", Output);
    }

    [Fact]
    public void GroupFastGroupsAndUngroups()
    {
        Line(0, 0, 1, 0); Line(0, 0, 2, 0);
        Assert.Equal(Result.Success, Run("GroupFast", "Group", "1 2", "G1"));
        Assert.Equal(1, Doc.Groups.Count);
        Assert.All(Doc.Objects, o => Assert.Equal(1, o.Attributes.GroupCount));
        Assert.Empty(Selected);   // the objects picked at the prompt are unselected when it ends
        foreach (var o in Doc.Objects) o.Select(true);
        // Here the objects are already selected, so "G2" answers the name prompt directly and the
        // selection is kept afterwards.
        Assert.Equal(Result.Success, Run("GroupFast", "Group", "G2"));
        Assert.Equal(new uint[] { 1, 2 }, Selected);   // a pre-selection stays
        Assert.Equal(Result.Success, Run("GroupFast", "Ungroup"));
        Assert.All(Doc.Objects, o => Assert.Equal(0, o.Attributes.GroupCount));
        Assert.Contains("Ungroup 2 objects", Output);
    }

    [Fact]
    public void BlockFastReplacesPickedObjectsWithAnInstance()
    {
        Line(0, 0, 1, 0); Line(0, 0, 2, 0);
        Assert.Equal(Result.Success, Run("BlockFast", "1 2", "B1", "5,5,0"));
        var d = Doc.InstanceDefinitions.Find("B1");
        Assert.Equal(2, d.ObjectCount);
        var r = Assert.IsType<InstanceReferenceGeometry>(Assert.Single(Doc.Objects).Geometry);
        // The base point (5, 5) does not move the geometry, so the instance still covers the
        // original 0..2 span.
        var bb = r.GetBoundingBox(true);   // the picked objects stay where they were
        Assert.Equal((P(0, 0), P(2, 0)), (bb.Min, bb.Max));
        Line(0, 0, 3, 0);
        // A second definition named B1 is refused, and the picked object 4 stays in the document.
        Assert.Equal(Result.Failure, Run("BlockFast", "4", "B1", "0,0"));
        Assert.NotNull(Obj(4));
        Assert.Equal(Result.Success, Run("CountObj"));
        Assert.Matches(@"InstanceReference\s+:\s+1", Output);
        // Object 3 is the instance reference, and the colour selection accepts it as the source.
        Assert.Equal(Result.Success, Run("SelColor", "3"));
    }

    [Fact]
    public void ProHelpListsEveryUtilityCommand()
    {
        Assert.Equal(Result.Success, Run("ProHelp"));
        // Each name must appear in the help text and also be registered as a command.
        foreach (var n in "SelLayer SelColor CountObj RenameBlock InsertBlock MacroRun ClashCheck ToleranceCheck GroupFast BlockFast CleanDoc FixCurve SelDup".Split(' '))
            Assert.True(Output.Contains(n) && Command.Find(n) != null, n);
    }

    [Fact]
    public void CleanDocDeletesInvalidZeroLengthAndEmptyText()
    {
        Line(0, 0, 1, 0); Line(0, 0, 0.0005, 0); Line(0, 0, 2, 0);
        // Replacing object 3 with a zero-length line keeps its serial number but makes it invalid,
        // while object 2's 0.0005 length is counted as zero-length.
        Doc.Objects.Replace(Obj(3).Id, new LineCurve(Point3d.Origin, Point3d.Origin));
        Doc.Objects.AddText(new TextEntity { PlainText = " " });
        Doc.Objects.AddText(new TextEntity { PlainText = "A" });
        Doc.Objects.Add(new TextDot("", Point3d.Origin));
        Assert.Equal(Result.Success, Run("CleanDoc"));
        // Objects 1 (a real line) and 5 (text "A") remain. The blank text " " and the empty dot
        // are both counted as empty text.
        Assert.Equal(new uint[] { 1, 5 }, Doc.Objects.Select(o => o.RuntimeSerialNumber));
        Assert.Contains("Xóa 1 object lỗi, 1 curve dài 0, 2 text rỗng", Output);
    }

    [Fact]
    public void FixCurveDropsShortSegmentsAndClosesNearlyClosedCurves()
    {
        // The polyline has a 0.0002 segment at (10, 0) and ends 0.0005 short of its start.
        Doc.Objects.AddPolyline(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 0.0002, 0), new Point3d(10, 10, 0), new Point3d(0, 0.0005, 0) });
        Line(0, 0, 5, 0);
        Assert.Equal(Result.Success, Run("FixCurve", "1 2"));
        var c = (Curve)Obj(1).Geometry;
        Assert.True(c.IsClosed);
        Assert.True(c.TryGetPolyline(out var pl));
        // After the short segment is dropped and the curve closed, the polyline has three corners
        // plus the repeated start point, 4 points in all.
        Assert.Equal(4, pl.Count);
        // The plain 5-long line has nothing to fix and keeps its length.
        Assert.Equal(5, ((Curve)Obj(2).Geometry).GetLength());
        Assert.Contains("Đóng 1 curves, bỏ đoạn dài 0 ở 1 curves", Output);
        Doc.Objects.UnselectAll();
        Assert.Equal(Result.Cancel, Run("FixCurve", "Escape"));
    }

    [Fact]
    public void SelDupSelectsRepeatsWithinTolerance()
    {
        // Lengths 10 and 10.0005 count as repeats, while 10.1 does not.
        Line(0, 0, 10, 0); Line(0, 0, 10.0005, 0); Line(0, 0, 10.1, 0);
        Doc.Objects.AddText(new TextEntity { PlainText = "A" });
        Doc.Objects.AddText(new TextEntity { PlainText = "B" });
        Doc.Objects.Add(new TextDot("A", Point3d.Origin)); Doc.Objects.Add(new TextDot("A", Point3d.Origin));
        // The third line is the first one reversed, so it repeats it although its ends are
        // swapped.
        Run("QLine", "200,0", "210,10", ""); Run("QLine", "200,10", "210,0", ""); Run("QLine", "210,10", "200,0", "");
        Run("QCircle", "300,0", "10", ""); Run("QRect", "300,0", "20", "20"); Run("QRect", "300,0", "20", "20");
        // The circle and two identical rectangles (11–13) give three planar surfaces, 14 to 16, of
        // which 16 repeats 15.
        Run("QSurface", "PlanarClosedCurve", "11 12 13");
        Doc.Objects.Select(Obj(1).Id);
        Assert.Equal(Result.Success, Run("SelDup"));
        Assert.Equal(new uint[] { 2, 7, 10, 13, 16 }, Selected);
        Assert.Contains("SelDup: Chọn 5 objects trùng lặp.", Output);
    }
}
