/*
 * Checks the layer and view commands: switching, isolating, colouring and listing layers, saving
 * and restoring named views, zooming, and setting the construction plane and snap grid. Vp is the
 * active viewport, read after each run. Layer adds a black layer and returns its index, so Default
 * is 0 and the first added layer is 1.
 */
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

public class LayerViewTests : HostTest
{
    Rhino.Display.RhinoViewport Vp => Doc.Views.ActiveView.ActiveViewport;

    int Layer(string name) => Doc.Layers.Add(name, Color.Black);

    [Fact]
    public void LQSwitchesToTheListedLayerSkippingDeletedOnes()
    {
        Layer("A"); int b = Layer("B");
        // Deleting A leaves Default and B listed, so 2 picks B; 3 is past the list, which cancels
        // without changing the current layer.
        Doc.Layers.Delete(1, true);
        Assert.Equal(Result.Success, Run("LQ", "2"));
        Assert.Equal(b, Doc.Layers.CurrentLayerIndex);
        Assert.Contains("Layer hiện tại: [B]", Output);
        Assert.Equal(Result.Cancel, Run("LQ", "3"));
        Assert.Equal(b, Doc.Layers.CurrentLayerIndex);
    }

    [Fact]
    public void LIsoIsolatesAndItsSecondRunRestoresUnlessLRestoreCame()
    {
        int a = Layer("A"); int h = Layer("H");
        Doc.Layers[h].IsVisible = false;
        Doc.Objects.AddLine(Point3d.Origin, new Point3d(1, 0, 0), new ObjectAttributes { LayerIndex = a });
        // Picking object 1, which is on A, hides every other layer; the second LIso brings back
        // the earlier state, so H stays hidden.
        Assert.Equal(Result.Success, Run("LIso", "1"));
        Assert.Equal(new[] { false, true, false }, Doc.Layers.Select(l => l.IsVisible));
        Assert.Equal(Result.Success, Run("LIso"));
        Assert.Equal(new[] { true, true, false }, Doc.Layers.Select(l => l.IsVisible));
        Assert.Contains("LIso: Đã restore", Output);
        Run("LIso", "1");
        Assert.Equal(Result.Success, Run("LRestore"));
        Assert.True(Doc.Layers.All(l => l.IsVisible));
        Assert.Equal(Result.Success, Run("LIso", "1"));   // LRestore ended the isolation
        Assert.Equal(new[] { false, true, false }, Doc.Layers.Select(l => l.IsVisible));
        Run("LIso");
    }

    [Fact]
    public void LIsoKeepsTheParentsOfANestedLayerAndMakesItCurrent()
    {
        int p = Layer("P"); int c = Doc.Layers.Add(new Layer { Name = "C", ParentLayerId = Doc.Layers[p].Id });
        Doc.Objects.AddLine(Point3d.Origin, new Point3d(1, 0, 0), new ObjectAttributes { LayerIndex = c });
        Assert.Equal(Result.Success, Run("LIso", "1"));
        // P stays visible because it is the parent of C.
        Assert.Equal(new[] { false, true, true }, Doc.Layers.Select(l => l.IsVisible));
        Assert.Equal(c, Doc.Layers.CurrentLayerIndex);   // the Default layer, current before, can then be hidden
        Assert.Equal(Result.Success, Run("LIso"));
        Assert.True(Doc.Layers.All(l => l.IsVisible));
    }

    [Fact]
    public void LColorColoursTheStandardLayersThatExist()
    {
        int o = Layer("OUTLINE"); int x = Layer("X");
        Assert.Equal(Result.Cancel, Run("LColor", "Escape"));
        Assert.Equal(Color.Black, Doc.Layers[o].Color);
        // Only layers with standard names are coloured: OUTLINE turns white for the dark theme
        // while X keeps black.
        Assert.Equal(Result.Success, Run("LColor", "DarkTheme"));
        Assert.Equal(Color.White, Doc.Layers[o].Color);
        Assert.Equal(Color.Black, Doc.Layers[x].Color);
        Assert.Contains("Đã cập nhật màu 1 layers", Output);
    }

    [Fact]
    public void LSortPrintsLayersByNameWithTheirIndex()
    {
        Layer("b"); Layer("A");
        Assert.Equal(Result.Success, Run("LSort"));
        // Names are compared ignoring case, so b falls between A and Default; ordinal order would
        // put Default before b.
        Assert.Contains("  [02] A\n  [01] b\n  [00] Default\nTổng: 3 layers.", Output.Replace("\r", ""));
    }

    [Fact]
    public void VSaveAndVRestoreBringBackTheCPlane()
    {
        Assert.Equal(Result.Success, Run("VSave", "Plan"));
        Assert.Equal("Plan", Doc.NamedViews[0].Name);
        Run("CPlaneQ", "3Points", "0,0,5", "1,0,5", "0,1,5");
        // Restoring view 1 returns the construction plane to the world origin it had when saved.
        Assert.Equal(Result.Success, Run("VRestore", "1"));
        Assert.Equal(Point3d.Origin, Vp.ConstructionPlane().Origin);
        Assert.Contains("VRestore: [Plan]", Output);
    }

    [Fact]
    public void VRestoreWithNoNamedViewFailsAndVSaveCancels()
    {
        Assert.Equal(Result.Failure, Run("VRestore"));
        Assert.Contains("Không có named view nào", Output);
        Assert.Equal(Result.Cancel, Run("VSave", "Escape"));
        Assert.Equal(0, Doc.NamedViews.Count);
    }

    [Fact]
    public void ZFitZoomsToPickedObjectsPaddedOrToAll()
    {
        Doc.Objects.AddLine(Point3d.Origin, new Point3d(100, 0, 0));
        Doc.Objects.AddLine(Point3d.Origin, new Point3d(0, 50, 0));
        Assert.Equal(Result.Success, Run("ZFit", "1"));
        // Picked object 1 gives a box from (0,0,0) to (100,0,0), grown by 5 on every axis; the
        // empty answer zooms to all objects without padding.
        Assert.Equal(new Point3d(-5, -5, -5), Vp.ZoomBox.Min);
        Assert.Equal(new Point3d(105, 5, 5), Vp.ZoomBox.Max);
        Doc.Objects.UnselectAll();
        Assert.Equal(Result.Success, Run("ZFit", ""));
        Assert.Equal(new Point3d(100, 50, 0), Vp.ZoomBox.Max);
    }

    [Fact]
    public void CPlaneQSetsThePlaneThroughThreePoints()
    {
        // The origin is the first point, and X points toward the second, (0,4,0) giving +Y. The
        // third point lies along −X, and +Y × −X = +Z gives the normal.
        Assert.Equal(Result.Success, Run("CPlaneQ", "3Points", "1,1,0", "1,5,0", "0,1,0"));
        var p = Vp.ConstructionPlane();
        Assert.Equal(new Point3d(1, 1, 0), p.Origin);
        Assert.Equal(Vector3d.YAxis, p.XAxis);
        Assert.Equal(Vector3d.ZAxis, p.ZAxis);
    }

    [Fact]
    public void CPlaneQSurfaceAndWorldBranchesAndCancel()
    {
        var rect = new PolylineCurve(new[] { new Point3d(0, 3, 0), new Point3d(10, 3, 0), new Point3d(10, 3, 10), new Point3d(0, 3, 10), new Point3d(0, 3, 0) });
        Doc.Objects.AddCurve(rect);
        Doc.Objects.AddBrep(Brep.CreatePlanarBreps(new[] { rect }, 0.001)[0]);
        // Object 1 is only a curve, so picking it cancels; the planar brep at y = 3 gives a plane
        // whose normal is along Y.
        Assert.Equal(Result.Cancel, Run("CPlaneQ", "Surface", "1"));
        Assert.Equal(Result.Success, Run("CPlaneQ", "Surface", "2"));
        Assert.Equal(3, Vp.ConstructionPlane().Origin.Y, 9);
        Assert.Equal(1, Math.Abs(Vp.ConstructionPlane().ZAxis.Y), 9);
        Assert.Equal(Result.Success, Run("CPlaneQ", "WorldXY"));
        Assert.Equal(Plane.WorldXY.ZAxis, Vp.ConstructionPlane().ZAxis);
        Assert.Equal(Result.Cancel, Run("CPlaneQ", "3Points", "0,0,0", "Escape"));
    }

    [Fact]
    public void SnapGridSetsThePresetInEveryViewAndTurnsSnapOn()
    {
        Rhino.ApplicationSettings.ModelAidSettings.GridSnap = false;
        // Preset 5 sets a 10 mm snap spacing in every view and switches grid snap on.
        Assert.Equal(Result.Success, Run("SnapGrid", "5"));
        Assert.All(Doc.Views, v => Assert.Equal(10.0, v.ActiveViewport.GetConstructionPlane().SnapSpacing));
        Assert.True(Rhino.ApplicationSettings.ModelAidSettings.GridSnap);
        Assert.Contains("spacing 10.0 mm", Output);
    }

    [Theory]
    [InlineData(new[] { "" }, 2.0)]
    [InlineData(new[] { "0", "2.5" }, 2.5)]
    [InlineData(new[] { "0", "Escape" }, 1.0)]
    public void SnapGridDefaultAndCustomSpacing(string[] answers, double spacing)
    {
        Assert.Equal(Result.Success, Run("SnapGrid", answers));
        Assert.Equal(spacing, Vp.GetConstructionPlane().GridSpacing);
    }
}
