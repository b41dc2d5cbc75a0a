/*
 * Exercises the modelling commands end to end: each test adds geometry to the document, runs a
 * command with its prompt answers, and then checks the objects placed on result layers and the
 * report text. Geometry is built from one 100 × 50 rectangle, either as a curve or as a 10-high
 * box. Objects are passed to pick prompts as runtime serial numbers, typed as text. Several tests
 * deliberately drive a failing or cancelled path. They then check that the document keeps its
 * original objects.
 */
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

public class ModelingTests : HostTest
{
    /// <summary>
    /// A closed polyline from the origin to (100, 50) in world XY; the areas, volumes and bounding
    /// boxes asserted below all derive from these two sizes.
    /// </summary>
    static Curve Rect() => new Rectangle3d(Plane.WorldXY, Point3d.Origin, new Point3d(100, 50, 0)).ToPolyline().ToPolylineCurve();
    /// <summary>
    /// Returns the new object's runtime serial number as text, because pick prompts in these tests
    /// are answered with serial numbers rather than ids.
    /// </summary>
    string Add(GeometryBase g) => Doc.Objects.FindId(Doc.Objects.Add(g)).RuntimeSerialNumber.ToString();
    string Box() => Add(Extrusion.Create(Rect(), 10, true).ToBrep());

    [Fact]
    public void ExtrudePanelMakesSolidsOfClosedCurves()
    {
        Assert.Equal(Result.Success, Run("ExtrudePanel", Add(Rect()), "", "Along_Z"));
        var b = (Brep)On("OUTLINE").Single().Geometry;
        Assert.True(b.IsSolid);
        // 100 × 50 outline at the default thickness of 1.2 gives 100 × 50 × 1.2 = 6000, compared
        // to six decimals.
        Assert.Equal(6000, b.GetVolume(), 6);
        Assert.Contains("1 solids  t=1.2mm", Output);
    }

    [Fact]
    public void ExtrudePanelTypedThicknessDirectionAndOpenCurves()
    {
        string r = Add(Rect()), l = Add(new LineCurve(Point3d.Origin, new Point3d(9, 0, 0)));
        // Both the closed rectangle and an open line are picked, but only one solid lands on
        // OUTLINE, so the open curve is passed over.
        Run("ExtrudePanel", $"{r} {l}", "0", "2.5", "NegZ");
        var bb = On("OUTLINE").Single().Geometry.GetBoundingBox(true);
        Assert.True(bb.Min.DistanceTo(new Point3d(0, 0, -2.5)) < 1e-9 && bb.Max.DistanceTo(new Point3d(100, 50, 0)) < 1e-9, $"{bb.Min} {bb.Max}");   // under its outline
        Doc.Objects.UnselectAll();
        // With "0" and then Escape at the thickness prompts, the report shows t=1.5 rather than
        // the 1.2 of the first test. The Custom direction, cancelled at its second point, still
        // extrudes toward +Z.
        Run("ExtrudePanel", r, "0", "Escape", "Custom", "0,0", "Escape");
        Assert.Contains("1 solids  t=1.5mm", Output);
        Assert.Equal(1.5, On("OUTLINE")[1].Geometry.GetBoundingBox(true).Max.Z, 6);
        Run("ExtrudePanel", r, "0", "6", "Custom", "0,0", "1,0");   // turned to +X at its outline
        // The outline is stood up in the plane X = 50 through its centre and then extruded 6 along
        // +X. That gives X 50..56, Y 0..50, and Z ±50 from its 100 width.
        bb = On("OUTLINE")[2].Geometry.GetBoundingBox(true);
        Assert.True(bb.Min.DistanceTo(new Point3d(50, 0, -50)) < 1e-9 && bb.Max.DistanceTo(new Point3d(56, 50, 50)) < 1e-9, $"{bb.Min} {bb.Max}");
        Run("ExtrudePanel", Add(new PolylineCurve(new[] { P(0, 0), P(100, 0), P(0, 50), P(0, 0) })), "0", "2.5", "NegZ");   // a triangle is not turned over
        Assert.Contains(((Brep)On("OUTLINE")[3].Geometry).Vertices, v => v.Location.DistanceTo(new Point3d(0, 50, -2.5)) < 1e-9);
    }

    [Fact]
    public void ShellSolidReportsNoShellWhenTheOffsetFails()
    {
        Assert.Equal(Result.Success, Run("ShellSolid", Box(), "-2", ""));
        // An inward thickness of -2 makes no shell, yet the command still reports Success with a
        // count of 0 and adds nothing.
        Assert.Contains("ShellSolid: t=-2.00mm  0 breps created.", Output);
        Assert.Single(Doc.Objects);
        Assert.Equal(Result.Cancel, Run("ShellSolid", "1", "Escape"));
    }

    [Fact]
    public void SurfaceCheckCopiesNakedEdges()
    {
        Run("SurfaceCheck", Box());
        Assert.Contains("✓ Tất cả surfaces CLEAN!", Output);
        Doc.Objects.UnselectAll();
        Run("SurfaceCheck", Add(Brep.CreatePlanarBreps(new[] { Rect() }, 0.001)[0]));
        Assert.Contains("Naked edges    :     4", Output);
        // The open planar face's four naked edges are copied out; their lengths add up to 2 × (100
        // + 50) = 300.
        Assert.Equal(300, On("NAKED_EDGES").Sum(o => ((Curve)o.Geometry).GetLength()), 6);
    }

    [Fact]
    public void ZebraQRunsZebraOnAPickedSurface()
    {
        string c = Add(Rect());
        Assert.Equal(Result.Success, Run("ZebraQ", Box()));
        Assert.Contains("_Zebra", Output);
        Assert.Equal(Result.Cancel, Run("ZebraQ", c));
        Assert.Contains($"Không hiểu \"{c}\"", Output);
    }

    [Fact]
    public void DraftAngleSortsFacesByDraft()
    {
        Assert.Equal(Result.Success, Run("DraftAngle", Box(), "", "MinusZ"));
        // With pull direction MinusZ the top and bottom faces of the box pass and its four
        // vertical walls fail.
        Assert.Equal(2, On("DRAFT_OK").Length);
        Assert.Equal(4, On("DRAFT_FAIL").Length);
        Assert.Contains("✓ 2 faces OK  ✗ 4 faces FAIL", Output);
    }

    [Fact]
    public void ClipSectionRunsItsSectionsAndStopsOnACancelledPlane()
    {
        Box();
        // A section plane through X = 50 still reports 0 curves, and the document keeps only the
        // box.
        Assert.Equal(Result.Success, Run("ClipSection", "Section_X", "50,0", ""));
        Assert.Contains("ClipSection: 0 section curves", Output);
        Assert.Single(Doc.Objects);
        Assert.Equal(Result.Cancel, Run("ClipSection", "Custom_Plane", "0,0", "Escape", "0,1"));
        Assert.Equal(Result.Cancel, Run("ClipSection", "Section_Y", "50,0", "Escape"));   // no section of every brep
    }

    [Fact]
    public void ProjectToCPlaneFlattensOntoTheActiveCPlane()
    {
        Doc.Views.ActiveView.ActiveViewport.SetConstructionPlane(new Plane(new Point3d(0, 0, 5), Vector3d.ZAxis));
        string ids = $"{Add(new LineCurve(new Point3d(0, 0, 1), new Point3d(10, 0, 9)))} {Add(new Point(new Point3d(1, 2, 3)))} {Box()}";
        Assert.Equal(Result.Success, Run("ProjectToCPlane", ids));
        var outl = On("OUTLINE");
        // Ten outlines on the plane Z = 5 come from 1 for the line, 1 for the point and 8 for the
        // box. The line's 10-unit run in X survives while its Z span is flattened.
        Assert.Equal(10, outl.Length);
        Assert.All(outl, o => Assert.Equal(5, o.Geometry.GetBoundingBox(true).Max.Z, 6));
        Assert.Equal(10, ((Curve)outl[0].Geometry).GetLength(), 6);
        Assert.Equal(Result.Success, Run("ProjectToCPlane", Add(Extrusion.Create(Rect(), 10, true))));   // a solid kept as an extrusion
        // The extrusion adds the same 8 outlines as the brep box, taking the count from 10 to 18.
        Assert.Equal(18, On("OUTLINE").Length);
    }

    [Fact]
    public void SolidBooleanFailsAndLeavesTheSolidsPickedOrPreselected()
    {
        string a = Box(), b = Box();
        // Two identical coincident boxes are used, so every boolean fails and both must remain in
        // the document.
        Assert.Equal(Result.Failure, Run("SolidBoolean", "Union", $"{a} {b}"));
        Assert.Contains("SolidBoolean: Không thực hiện được.", Output);
        Assert.Equal(Result.Failure, Run("SolidBoolean", "Difference", a, b));
        Assert.Contains("Difference thất bại.", Output);
        Assert.Equal(2, Doc.Objects.Count);
        foreach (var o in Doc.Objects) o.Select(true);
        // With no pick answers the two pre-selected boxes are taken as the operands.
        Assert.Equal(Result.Failure, Run("SolidBoolean", "Intersection"));
        Doc.Objects.UnselectAll();
        // A single picked solid is not enough, so the command cancels instead of failing.
        Assert.Equal(Result.Cancel, Run("SolidBoolean", "Intersection", a));
    }

    [Fact]
    public void MeshToBrepKeepsMeshesThatDoNotConvert()
    {
        // An empty mesh cannot be converted; it is left as a Mesh and the count reads 0.
        Assert.Equal(Result.Success, Run("MeshToBrep", Add(new Mesh()), "QuadFace"));
        Assert.Contains("MeshToBrep: 0 mesh → brep.", Output);
        Assert.IsType<Mesh>(Doc.Objects.Single().Geometry);
    }

    [Fact]
    public void ThicknessMapFailsWhenTheBrepCannotBeMeshed()
    {
        // The box cannot be meshed here, so the command fails before printing its summary or
        // adding anything to THICKNESS_MAP.
        Assert.Equal(Result.Failure, Run("ThicknessMap", Box(), "2", ""));
        Assert.Empty(On("THICKNESS_MAP"));
        Assert.DoesNotContain("ThicknessMap:", Output);
    }
}
