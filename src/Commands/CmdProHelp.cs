/*
 * Prints a fixed help card to the Rhino command line. The card is a box drawn with line-drawing
 * characters that lists command names in ten numbered groups. No input is read and the document is
 * not touched.
 */
using Rhino;
using Rhino.Commands;

namespace RhinoTool.Commands;

/// <summary>
/// Derives from Command directly rather than BaseCommand, so no undo record is opened, no redraw
/// follows and an exception is not caught here, which suits a command that only prints text.
/// </summary>
public class CmdProHelp : Command
{
    /// <summary>
    /// This is the name typed at the Rhino command line to show the card, and the card's last row
    /// refers to it.
    /// </summary>
    public override string EnglishName => "ProHelp";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // Each element is one output line. Adding or renaming a command means editing these
        // literals by hand. Divider rows separate the groups, and the spaces before each right
        // border are padded manually, because nothing measures width or aligns the frame. The rows
        // only list names, and nothing here checks that a listed command exists.
        var lines = new[]
        {
            "╔══════════════════════════════════════════════════════╗",
            "║        RHINO PRO TOOLS – 106 COMMANDS                ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 1 – DRAW FAST                                   ║",
            "║  QFrame   QRect    QCircle  QLine    QSlot   QHole   ║",
            "║  QArc     QCloud   QSpline  QEllipse QPolygon        ║",
            "║  QConstLine                                           ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 2 – MODIFY SMART                                ║",
            "║  SOffset  SFillet  SChamfer STrim    SExtend SScale  ║",
            "║  SMove    SAlign   SDistribute SFlip SMatchLayer     ║",
            "║  SCopyToLayer  SScaleToFit  SCrvBoolean              ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 3 – ARRAY & PATTERN                            ║",
            "║  AGrid    ACurve   ARadial  APanel   AHole  AMirror  ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 4 – ANNOTATION & DIMENSION                     ║",
            "║  QDim     QDimAll  QLeader  QTag     QWeld  QRevision║",
            "║  QArea    QLength  QHatch   QLineWeight QTextFind    ║",
            "║  QTolerance                                           ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 5 – SHEET METAL                                 ║",
            "║  FPanel   BendLine BendCalc PanelGrid PanelLabel     ║",
            "║  SeamLine CornerDetail FoldSymbol GussetCalc         ║",
            "║  PunchPattern KFactor GrainDir                       ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 6 – LAYER & VIEW                               ║",
            "║  LQ   LIso  LRestore LColor LSort VSave VRestore     ║",
            "║  ZFit CPlaneQ SnapGrid                               ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 7 – MARK & REFERENCE                           ║",
            "║  MCP   MGP   MRefLine  MSection  MNorth  MScale      ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 8 – BOM & EXPORT                               ║",
            "║  AutoBOM  ExportDXF  ExportPDF  WeightCalc CutLength ║",
            "║  SheetNest Make2DFast TitleBlock PrintPreset         ║",
            "║  NestReport                                           ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 9 – UTILITY                                     ║",
            "║  CleanDoc FixCurve SelDup   SelLayer  SelColor       ║",
            "║  CountObj RenameBlock InsertBlock MacroRun           ║",
            "║  ClashCheck ToleranceCheck GroupFast BlockFast       ║",
            "╠══════════════════════════════════════════════════════╣",
            "║ NHÓM 10 – 3D MODELING                               ║",
            "║  ExtrudePanel ShellSolid SurfaceCheck ZebraQ         ║",
            "║  DraftAngle   ClipSection ProjectToCPlane            ║",
            "║  SolidBoolean MeshToBrep  ThicknessMap               ║",
            "╠══════════════════════════════════════════════════════╣",
            "║  Gõ ProHelp bất kỳ lúc nào để xem danh sách này     ║",
            "╚══════════════════════════════════════════════════════╝"
        };
        // Writes the lines in array order with one WriteLine each, so the frame only lines up when
        // the command-line font is monospaced.
        foreach (var l in lines)
            RhinoApp.WriteLine(l);
        // Always succeeds, since there is no prompt to cancel.
        return Result.Success;
    }
}
