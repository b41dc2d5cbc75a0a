/*
 * Runs the BOM, export, weight, cut-length, nesting, title-block and print commands against a
 * document saved as part.3dm in a fresh temp folder. Each test then reads back the files written
 * beside it and the text the command prints. Tests that switch to a comma-decimal culture rely on
 * Dispose to put the saved culture back. Read insists that exactly one file matches its pattern,
 * so a stray or missing file fails the test.
 */
using System.Drawing;
using System.Globalization;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace RhinoTool.Tests;

/// <summary>The BOM &amp; Export tab's commands, typed on the command line; the document is saved in a temp folder.</summary>
public class BOMExportTests : HostTest
{
    readonly string _dir = Directory.CreateTempSubdirectory("rt-bom").FullName;

    readonly CultureInfo _culture = CultureInfo.CurrentCulture;

    public BOMExportTests() => Doc.Path = Path.Combine(_dir, "part.3dm");

    public override void Dispose() { CultureInfo.CurrentCulture = _culture; base.Dispose(); }

    string List => string.Join("\n", Doc.Objects.Select(o => o.Describe()));

    string Read(string pattern) => File.ReadAllText(Directory.GetFiles(_dir, pattern).Single());

    void Text(string s) => Doc.Objects.AddText(new TextEntity { PlainText = s, Plane = Plane.WorldXY });

    [Fact]
    public void AutoBOMCountsLabelsIntoACsvBesideTheDocument()
    {
        // Only coded labels count: NOTE is skipped, the two PNL-001 add 2, and the ×3 suffix gives
        // WP-A01 three. With the HR-H01 dot that makes 1 + 2 + 3 = 6, and the rows come out sorted
        // by code.
        foreach (var s in new[] { "PNL-001", "PNL-001", "WP-A01×3", "NOTE" }) Text(s);
        Doc.Objects.Add(new TextDot("HR-H01", Point3d.Origin));
        Assert.Equal(Result.Success, Run("AutoBOM"));
        var csv = Read("BOM_part_*.csv");
        Assert.Contains("1,HR-H01,手摺 Handrail,1,SUS304,t=1.5,メラミン焼付,", csv);
        Assert.Contains("2,PNL-001,パネル Panel,2,SPCC,t=1.5,メラミン焼付,", csv);
        Assert.Contains("3,WP-A01,壁パネル Wall Panel,3,SPCC,t=1.5,ヘアライン,", csv);
        Assert.Contains("合計点数 (Total Items):,6", csv);
        Assert.Contains("TOTAL: 6 items", Output);
        // The tables BOMTable draws are not counted as items, so running AutoBOM again prints
        // TOTAL: 6 items a second time.
        Run("BOMTable", "0,0"); Run("BOMTable", "0,-50");
        Assert.Equal(Result.Success, Run("AutoBOM"));
        Assert.Equal(2, Output.Split("TOTAL: 6 items").Length - 1);
        Text("PNL-001X2"); Text("CP-Box");   // a quantity after an uppercase X; an x with no number after it
        Assert.Equal(Result.Success, Run("AutoBOM"));
        Assert.Contains("║ CP-Box       ║   1 ║", Output);
        // PNL-001X2 adds two to the earlier two, giving 4.
        Assert.Contains("║ PNL-001      ║   4 ║", Output);
    }

    [Fact]
    public void ExportDXFWritesOneFilePerLayer()
    {
        Doc.Objects.AddCurve(Rect(10, 10));
        Doc.Objects.AddLine(new Point3d(0, 0, 0), new Point3d(5, 5, 0), new ObjectAttributes { LayerIndex = Doc.Layers.Add("CUT", Color.Red) });
        // Writes one file per layer, named part_<layer>_*, and leaves nothing selected afterwards.
        Assert.Equal(Result.Success, Run("ExportDXF", "EachLayer_SeparateFile", "DXF2000"));
        Assert.StartsWith("1 PolylineCurve layer=Default", Read("part_Default_*.dxf"));
        Assert.StartsWith("2 LineCurve layer=CUT", Read("part_CUT_*.dxf"));
        Assert.Contains("ExportDXF: Xuất 2 file(s)", Output);
        Assert.Empty(Doc.Objects.GetSelectedObjects(false, false));
    }

    [Fact]
    public void ExportPDFPrintsInTheChosenColourMode()
    {
        Text("A");
        // BlackWhite is printed as _ColorMode=BlackAndWhite and tagged BW in the file name.
        Assert.Equal(Result.Success, Run("ExportPDF", "A4", "BlackWhite"));
        Assert.Contains("_-Print Printer=\"RhinoPDF\" _PaperSize=A4 _ColorMode=BlackAndWhite _Filename=", Output);
        Assert.Contains("ExportPDF: [A4] [BW] → part_A4_BW_", Output);
        Assert.Contains("text=\"A\"", Read("part_A4_BW_*.pdf"));   // the file the message names
    }

    [Fact]
    public void WeightCalcMeasuresCurvesAndPolysurfaces()
    {
        Doc.Objects.AddCurve(Rect(1000, 500));
        Doc.Objects.AddBrep(Extrusion.Create(Rect(100, 100), 10, true).ToBrep());
        // At 1.5 mm, ×2, the numbers match 7850 kg/m³. The 1000×500 outline is 500000 mm², so
        // 0.00075 m³ × 7850 × 2 = 11.775 kg. The 100×100×10 box's surface is 2×10000 + 4×1000 =
        // 24000 mm², giving 0.565 kg, for 12.340 kg in all.
        Assert.Equal(Result.Success, Run("WeightCalc", "1 2", "1", "4", "2", "Yes", "0,0"));
        Assert.Contains("#01 Curve                ║   500000║  11.775║", Output);
        Assert.Contains("#02 Brep                 ║    24000║   0.565║", Output);
        Assert.Contains("text=\"SPCC t=1.5mm ×2\nArea = 524000 mm²\nWeight = 12.340 kg\"", List);
    }

    [Fact]
    public void CutLengthSumsCurvesByLayerIntoACsv()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a comma as the decimal mark
        Doc.Objects.AddCurve(Rect(1000, 500));
        Doc.Objects.AddLine(new Point3d(0, 0, 0), new Point3d(300, 0, 0), new ObjectAttributes { LayerIndex = Doc.Layers.Add("CUT", Color.Red) });
        Text("PNL-001");
        Assert.Equal(Result.Success, Run("CutLength", "Yes"));
        // Numbers are written with a dot despite the comma culture. The text is not a curve, so
        // only the 3000 perimeter and the 300 line are summed. The byte order mark and carriage
        // returns are stripped before comparing.
        Assert.Equal("Layer,Length(mm),Length(m),Count\nDefault,3000.0,3.000,1\nCUT,300.0,0.300,1\nTOTAL,3300.0,3.300,2\n",
            Read("CutLength_*.csv").TrimStart('\uFEFF').Replace("\r", ""));
    }

    [Fact]
    public void SheetNestPlacesBiggestPartsFirstInRows()
    {
        Doc.Objects.AddCurve(Rect(500, 400));
        Doc.Objects.AddCurve(Rect(800, 600));
        Doc.Objects.AddCurve(Rect(460, 300));   // 525 + 460 = 985 = 1000 - 15: fits beside the 500
        // The sheet is 1000×2000 (perimeter 6000), with gap 10 and margin 15, and the biggest part
        // goes first. 800×600 is placed at (15, 15), 500×400 on the next row at y = 15 + 600 + 10
        // = 625, and 460×300 beside it. 818000 of 2000000 mm² is 40.9%.
        Assert.Equal(Result.Success, Run("SheetNest", "6", "1 2 3", "10", "15", "0,0"));
        Assert.Contains("layer=SHEET_BOUNDARY name= start=(0,0,0) end=(0,0,0) length=6000 closed", List);
        Assert.Contains("layer=NESTED_PROFILES name= start=(15,15,0) end=(15,15,0) length=2800", List);
        Assert.Contains("layer=NESTED_PROFILES name= start=(15,625,0) end=(15,625,0) length=1800", List);
        Assert.Contains("layer=NESTED_PROFILES name= start=(525,625,0) end=(525,625,0) length=1520", List);
        Assert.Contains("Utilization:   40.9%", Output);
    }

    [Fact]
    public void Make2DFastSkipsViewsTheKernelCannotDraw()
    {
        Doc.Objects.AddBrep(Extrusion.Create(Rect(100, 60), 10, true).ToBrep());
        Assert.Equal(Result.Success, Run("Make2DFast", "1", "0,0"));
        Assert.Contains("Make2DFast: 4 views", Output);
        Assert.Equal(1, Doc.Objects.Count);
    }

    [Fact]
    public void TitleBlockGrowsLeftAndUpFromTheCorner()
    {
        Assert.Equal(Result.Success, Run("TitleBlock", "A1_Landscape", "500,0", "ACME", "", "", "DWG-1", "", "", "", ""));
        Assert.Contains("1 PolylineCurve layer=TITLE_BLOCK name= start=(230,-55,0) end=(230,-55,0) length=650 closed", List);
        Assert.Contains("text=\"ACME\" at=(232,-16.5,0)", List);
        Assert.Contains("text=\"会社名 Company\" at=(232,-13,0)", List);   // above its 3.5 high value
        Assert.Contains("text=\"1:50\" at=(380.5,-18.333,0)", List);
        Assert.Contains("TitleBlock: [DWG-1] hoàn thành.", Output);
    }

    [Fact]
    public void PrintPresetPrintsThePickedPreset()
    {
        Text("A");
        Assert.Equal(Result.Success, Run("PrintPreset", "2"));
        // Preset 2 prints A4 at 1:50 in black and white; the colon of the scale becomes a hyphen
        // in the file name.
        Assert.Contains("_PaperSize=A4 _Scale=1:50 _ColorMode=BlackAndWhite _Filename=", Output);
        Assert.Contains("text=\"A\"", Read("part_A4_1-50_BW_*.pdf"));
        Assert.Contains("PrintPreset: [A4  1:50  BW] → part_A4_1-50_BW_", Output);
    }

    [Fact]
    public void NestReportReadsTheNestedLayersIntoACsv()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a comma as the decimal mark
        Doc.Objects.AddCurve(Rect(500, 400));
        Doc.Objects.AddCurve(Rect(800, 600));
        // Default gap and margin put both parts on one sheet: 0.48 + 0.20 = 0.68 m² of the 2 m²
        // sheet is 34.00%, written with dots despite the comma culture.
        Run("SheetNest", "6", "1 2", "", "", "0,0");
        Assert.Equal(Result.Success, Run("NestReport", "Yes"));
        var csv = Read("NestReport_*.csv");
        Assert.Contains("Sheets,1,pcs", csv);
        Assert.Contains("Profile Area,0.6800,m²", csv);
        Assert.Contains("Utilization,34.00,%", csv);
    }

    // --- rules and branches ---

    [Fact]
    public void NoLabelsOrNoLayersGiveNoFile()
    {
        // NOTE is not a BOM label, so AutoBOM fails. With nothing nested, NestReport reports 100%
        // waste, and the No and Escape answers keep both it and CutLength from writing a CSV.
        Text("NOTE");
        Assert.Equal(Result.Failure, Run("AutoBOM"));
        Assert.Contains("AutoBOM: Không tìm thấy item nào.", Output);
        Assert.Equal(Result.Success, Run("NestReport", "No"));
        Assert.Contains("Waste        :  100.00%", Output);
        Assert.Equal(Result.Success, Run("CutLength", "Escape"));
        Assert.Empty(Directory.GetFiles(_dir));
    }

    [Fact]
    public void ExportDXFSelectedObjectsOrCancel()
    {
        Assert.Equal(Result.Cancel, Run("ExportDXF", "Escape"));
        Doc.Objects.AddCurve(Rect(10, 10));
        Doc.Objects.AddCurve(Rect(20, 20));
        // The empty answer takes the default version; only object 2 is picked, so the single
        // SELECTED file starts with it.
        Assert.Equal(Result.Success, Run("ExportDXF", "SelectedObjects", "", "2"));
        Assert.StartsWith("2 PolylineCurve", Read("part_SELECTED_*.dxf"));
        Assert.Single(Directory.GetFiles(_dir));
    }

    [Fact]
    public void WeightCalcOtherShapesAndFreeThickness()
    {
        Assert.Equal(Result.Cancel, Run("WeightCalc", "Escape"));
        Doc.Objects.AddLine(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
        Doc.Objects.AddBrep(Brep.CreatePlanarBreps(new[] { Rect(100, 100) }, 0.001)[0]);
        // Material 5 is AL; 0 asks for a free thickness, where 2.5 is typed, an empty quantity is
        // 1, and No places no label. The line has no area, while the 100×100 surface gives 25000
        // mm³, matching 2700 kg/m³ for 0.068 kg.
        Assert.Equal(Result.Success, Run("WeightCalc", "1 2", "5", "0", "2.5", "", "No"));
        Assert.Contains("AL  t=2.5mm  ×1pcs", Output);
        Assert.Contains("#01 Unknown              ║        0║   0.000║", Output);
        Assert.Contains("#02 Surface              ║    10000║   0.068║", Output);
        Assert.Equal(2, Doc.Objects.Count);
    }

    [Fact]
    public void SheetNestStartsANewSheetForAPartThatDoesNotFit()
    {
        Doc.Objects.AddCurve(Rect(900, 2000));
        // A second sheet is started at x = 1050: its label sits at 1050 + 500 and the part at its
        // margin, 1050 + 15.
        Assert.Equal(Result.Success, Run("SheetNest", "6", "1", "", "", "0,0"));
        Assert.Contains("Số tờ   :   2", Output);
        Assert.Contains("text=\"Sheet #2\n1000×2000\" at=(1550,-30,0)", List);
        Assert.Contains("layer=NESTED_PROFILES name= start=(1065,15,0)", List);
    }

    [Fact]
    public void CancelledPromptsEndOrFallBack()
    {
        Assert.Equal(Result.Cancel, Run("TitleBlock", "Escape"));
        Assert.Equal(Result.Cancel, Run("PrintPreset", "Escape"));
        Assert.Equal(Result.Cancel, Run("Make2DFast", "Escape"));
        Assert.DoesNotContain("_-Print", Output);
        Assert.Equal(Result.Success, Run("ExportPDF", "Escape", "Escape"));
        Assert.Contains("_PaperSize=A3 _ColorMode=Color", Output);
        Assert.Contains("ExportPDF: [A3] [CLR]", Output);
        // Escaping every field keeps the defaults, such as A3 and colour for ExportPDF above, and
        // placeholders like YOUR COMPANY NAME here.
        Assert.Equal(Result.Success, Run("TitleBlock", "A4_Portrait", "0,0", "Escape", "Escape", "Escape", "Escape", "Escape", "Escape", "Escape", "Escape"));
        Assert.Contains("1 PolylineCurve layer=TITLE_BLOCK name= start=(-130,-40,0)", List);
        Assert.Contains("text=\"YOUR COMPANY NAME\"", List);
    }
}
