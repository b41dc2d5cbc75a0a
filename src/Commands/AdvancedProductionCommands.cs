/*
 * Eight Rhino commands for production drafting, each reading its input through the standard Get*
 * prompts and writing geometry, attribute changes or a console report into the active document.
 * HangerCalc computes hanger count, spacing and load per hanger and can draw the layout.
 * SMatchProp copies layer, colour or plot weight from one object to others. LayerSnapshot and
 * DrawingCompare keep a baseline in a static field, so it lasts across runs of that command for
 * the whole session and for every document, and the save step must run before restore or compare.
 * QViewSwitch, QFrame, QRect and QCircle are quick view and drawing shortcuts.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands;

// ─────────────────────────────────────────────────────────────
// COMMAND: Tính hanger nhanh
// ─────────────────────────────────────────────────────────────
public class CmdHangerCalc : Command
{
    public override string EnglishName => "HangerCalc";

    /// <summary>
    /// Asks in order for length, load per metre, maximum spacing and edge distance; cancelling any
    /// prompt returns that prompt's result before anything is computed or drawn.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gs = new GetNumber();
        gs.SetCommandPrompt("Chiều dài panel/cấu kiện (mm)");
        gs.SetDefaultNumber(3000);
        gs.Get();
        if (gs.CommandResult() != Result.Success) return gs.CommandResult();

        var gw = new GetNumber();
        gw.SetCommandPrompt("Chiều rộng/trọng lượng phân bổ (kg/m)");
        gw.SetDefaultNumber(15);
        gw.Get();
        if (gw.CommandResult() != Result.Success) return gw.CommandResult();

        var gmax = new GetNumber();
        gmax.SetCommandPrompt("Khoảng cách tối đa cho phép (mm)");
        gmax.SetDefaultNumber(900);
        gmax.Get();
        if (gmax.CommandResult() != Result.Success) return gmax.CommandResult();

        var ged = new GetNumber();
        ged.SetCommandPrompt("Khoảng cách mép đầu (mm)");
        ged.SetDefaultNumber(150);
        ged.Get();
        if (ged.CommandResult() != Result.Success) return ged.CommandResult();

        double length   = gs.Number();
        double kgPerM   = gw.Number();
        double maxSpan  = gmax.Number();
        double edgeDist = ged.Number();

        // Hangers sit only inside the span left after both edge distances. With the defaults:
        // usable = 3000 - 300 = 2700, intervals = ceil(2700 / 900) = 3, hangers = 4, spacing =
        // 2700 / 3 = 900, load = 15 * 3000 / 1000 / 4 = 11.25 kg.
        double usable  = length - 2 * edgeDist;
        // Rounding the interval count up keeps the real spacing at or below maxSpan; for example,
        // 2800 / 900 = 3.11 gives 4 intervals of 700.
        int    hangers = (int)Math.Ceiling(usable / maxSpan);
        // N intervals need N + 1 hangers, one at each end of the usable span.
        int    totalH  = hangers + 1;
        double spacing = usable / hangers;
        // The whole panel weight, with the edge zones included, is shared equally among all
        // hangers; the mm length is turned into metres by the division by 1000.
        double loadEa  = kgPerM * length / 1000.0 / totalH;

        RhinoApp.WriteLine($"╔══════════════════════════════════════════╗");
        RhinoApp.WriteLine($"║         HANGER CALCULATION                ║");
        RhinoApp.WriteLine($"║  Panel length  : {length:F0} mm                  ║");
        RhinoApp.WriteLine($"║  Edge distance : {edgeDist:F0} mm                  ║");
        RhinoApp.WriteLine($"║  Max spacing   : {maxSpan:F0} mm                  ║");
        RhinoApp.WriteLine($"╠══════════════════════════════════════════╣");
        RhinoApp.WriteLine($"║  Hangers needed: {totalH}                        ║");
        RhinoApp.WriteLine($"║  Actual spacing: {spacing:F1} mm              ║");
        RhinoApp.WriteLine($"║  Load/hanger   : {loadEa:F2} kg                  ║");
        RhinoApp.WriteLine($"╚══════════════════════════════════════════╝");

        // Vẽ hanger positions
        var gp = new GetPoint();
        // The drawing step is optional: Enter returns Nothing instead of Success, so the report
        // above is all that is produced.
        gp.SetCommandPrompt("Điểm đầu panel để vẽ hanger layout (Enter bỏ qua)");
        gp.AcceptNothing(true);
        gp.Get();

        if (gp.CommandResult() == Result.Success)
        {
            var origin  = gp.Point();
            var atLine  = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            var atMark  = new ObjectAttributes { LayerIndex = LayerHelper.Mark(doc) };
            var atAnno  = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            // The panel line and all marks are placed at Z = 0, whatever the Z of the picked
            // point.
            doc.Objects.AddLine(new Line(origin, new Point3d(origin.X + length, origin.Y, 0)), atLine);

            for (int i = 0; i < totalH; i++)
            {
                // The first hanger is edgeDist from the origin, and the last one (i = totalH - 1)
                // is at origin.X + edgeDist + usable, which is edgeDist before the panel's end.
                double x = origin.X + edgeDist + spacing * i;
                var pt = new Point3d(x, origin.Y, 0);
                var (h1, h2) = GeometryHelper.MakeCrosshair(pt, 8);
                doc.Objects.AddLine(h1, atMark);
                doc.Objects.AddLine(h2, atMark);
                doc.Objects.AddCircle(new Circle(pt, 5), atMark);
                // Each label sits 15 units above its hanger and is numbered from 1.
                var t = DimHelper.MakeText($"H{i + 1}", new Point3d(x, origin.Y + 15, 0), 3.5,
                    Rhino.Geometry.TextJustification.MiddleCenter);
                doc.Objects.AddText(t, atAnno);
            }

            // Dim khoảng cách hangers
            if (totalH > 1)
            {
                // Only the first interval is dimensioned, placed 20 units below the panel line,
                // because every interval has the same length.
                var dimLin = DimHelper.MakeLinearDim(
                    new Point3d(origin.X + edgeDist, origin.Y, 0),
                    new Point3d(origin.X + edgeDist + spacing, origin.Y, 0),
                    new Point3d(origin.X + edgeDist, origin.Y - 20, 0), doc);
                // The dimension is added only when DimHelper returns a non-null object.
                if (dimLin != null) doc.Objects.AddLinearDimension(dimLin, atAnno);
            }

            doc.Views.Redraw();
        }

        return Result.Success;
    }
}

// ─────────────────────────────────────────────────────────────
// COMMAND: Copy properties từ object nguồn (MatchProperties mở rộng)
// ─────────────────────────────────────────────────────────────
public class CmdSMatchProp : Command
{
    public override string EnglishName => "SMatchProp";

    /// <summary>
    /// Attributes from a single source object go onto any number of target objects; the option
    /// picked decides which attribute groups are copied.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // Chọn object nguồn (template properties)
        var go = new GetObject();
        go.SetCommandPrompt("Chọn object NGUỒN (lấy properties)");
        go.Get();
        if (go.CommandResult() != Result.Success) return go.CommandResult();

        var srcObj  = go.Object(0).Object();
        // The source attributes are duplicated, so the values that are copied stay fixed while
        // targets are being changed, even if the source is also picked as a target.
        var srcAttr = srcObj.Attributes.Duplicate();

        // Chọn properties muốn copy
        var goptMatch = new GetOption();
        goptMatch.SetCommandPrompt("Match những gì?");
        int optAll    = goptMatch.AddOption("All");
        int optLayer  = goptMatch.AddOption("LayerOnly");
        int optColor  = goptMatch.AddOption("ColorOnly");
        int optWeight = goptMatch.AddOption("LineWeightOnly");
        goptMatch.Get();
        // The result of Get is not checked: if no option was picked, Option() is null and the mode
        // falls back to All.
        int matchMode = goptMatch.Option()?.Index ?? optAll;

        // Chọn targets
        var gt = new GetObject();
        gt.SetCommandPrompt("Chọn objects ĐÍCH");
        // Preselected objects are not taken as targets, so the targets are always picked after the
        // source.
        gt.EnablePreSelect(false, true);
        // At least one target is needed and there is no upper limit.
        gt.GetMultiple(1, 0);
        if (gt.CommandResult() != Result.Success) return gt.CommandResult();

        foreach (var objRef in gt.Objects())
        {
            var tgt = objRef.Object();
            if (matchMode == optAll || matchMode == optLayer)
                tgt.Attributes.LayerIndex = srcAttr.LayerIndex;
            if (matchMode == optAll || matchMode == optColor)
            {
                // The colour source goes with the colour, so a target that took its colour from
                // its layer starts using the copied object colour when the source does, and the
                // reverse.
                tgt.Attributes.ColorSource = srcAttr.ColorSource;
                tgt.Attributes.ObjectColor  = srcAttr.ObjectColor;
            }
            if (matchMode == optAll || matchMode == optWeight)
            {
                tgt.Attributes.PlotWeightSource = srcAttr.PlotWeightSource;
                tgt.Attributes.PlotWeight       = srcAttr.PlotWeight;
            }
            // Attribute edits reach the document only through CommitChanges, once for each target.
            tgt.CommitChanges();
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"SMatchProp: {gt.ObjectCount} objects updated.");
        return Result.Success;
    }
}

// ─────────────────────────────────────────────────────────────
// COMMAND: Layer snapshot (lưu và khôi phục visibility)
// ─────────────────────────────────────────────────────────────
public class CmdLayerSnapshot : Command
{
    public override string EnglishName => "LayerSnapshot";

    /// <summary>
    /// Keyed by layer full path, holding the visibility and lock state from the most recent Save;
    /// it stays null until the first Save.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, (bool vis, bool locked)>? _snapshot;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var opt = new GetOption();
        opt.SetCommandPrompt("Layer Snapshot:");
        int optSave    = opt.AddOption("Save");
        int optRestore = opt.AddOption("Restore");
        opt.AddOption("ViewSaved");
        opt.Get();
        if (opt.CommandResult() != Result.Success) return opt.CommandResult();
        // The null-forgiving operator holds because Option() is only read after Get returned
        // Success.
        int choice = opt.Option()!.Index;

        if (choice == optSave)
        {
            // Every Save replaces the earlier snapshot completely instead of merging into it.
            _snapshot = new System.Collections.Generic.Dictionary<string, (bool, bool)>();
            for (int i = 0; i < doc.Layers.Count; i++)
            {
                var lyr = doc.Layers[i];
                if (!lyr.IsDeleted)
                    _snapshot[lyr.FullPath] = (lyr.IsVisible, lyr.IsLocked);
            }
            RhinoApp.WriteLine($"LayerSnapshot: Lưu {_snapshot.Count} layers.");
        }
        else if (choice == optRestore)
        {
            if (_snapshot == null) { RhinoApp.WriteLine("LayerSnapshot: Chưa có snapshot."); return Result.Success; }
            // Layers are matched by full path, so layers added or renamed after the Save are left
            // as they are, and saved paths that no longer exist are ignored.
            for (int i = 0; i < doc.Layers.Count; i++)
            {
                var lyr = doc.Layers[i];
                if (lyr.IsDeleted) continue;
                if (_snapshot.TryGetValue(lyr.FullPath, out var state))
                {
                    lyr.IsVisible = state.vis;
                    lyr.IsLocked  = state.locked;
                }
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine("LayerSnapshot: Restored.");
        }
        else
        {
            // Any choice other than Save or Restore lands here, which is the ViewSaved listing.
            if (_snapshot == null) { RhinoApp.WriteLine("LayerSnapshot: Chưa có snapshot."); return Result.Success; }
            RhinoApp.WriteLine("=== SAVED SNAPSHOT ===");
            foreach (var kv in _snapshot)
                RhinoApp.WriteLine($"  {kv.Key,-30} Vis={kv.Value.vis} Lock={kv.Value.locked}");
        }
        return Result.Success;
    }
}

// ─────────────────────────────────────────────────────────────
// COMMAND: QViewSwitch — chuyển view nhanh bằng số
// ─────────────────────────────────────────────────────────────
public class CmdQViewSwitch : Command
{
    public override string EnglishName => "QViewSwitch";

    /// <summary>
    /// The order of this array is the numbering shown to the user: entry 1 is Top and entry 7 is
    /// Bottom.
    /// </summary>
    static readonly string[] Views = { "Top", "Front", "Right", "Perspective", "Left", "Back", "Bottom" };

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        RhinoApp.WriteLine("=== QUICK VIEW SWITCH ===");
        for (int i = 0; i < Views.Length; i++)
            RhinoApp.WriteLine($"  [{i + 1}] {Views[i]}");

        var gi = new GetInteger();
        gi.SetCommandPrompt($"Chọn view (1-{Views.Length})");
        // Passing false makes both limits inclusive, so 1 and Views.Length are accepted and the
        // index below stays in range.
        gi.SetLowerLimit(1, false);
        gi.SetUpperLimit(Views.Length, false);
        gi.Get();
        if (gi.CommandResult() != Result.Success) return gi.CommandResult();

        // The number shown is 1-based and the array index is 0-based, so entering 4 picks
        // Perspective.
        int idx = gi.Number() - 1;
        string viewName = Views[idx];

        var activeView = doc.Views.ActiveView;
        if (activeView == null) return Result.Failure;
        // Each name maps to the matching projection, with no view name and with the construction
        // plane updated; a name in Views that has no case would still zoom and report without
        // changing the projection.
        switch (viewName)
        {
            case "Top":         activeView.ActiveViewport.SetProjection(Rhino.Display.DefinedViewportProjection.Top,         null, true); break;
            case "Front":       activeView.ActiveViewport.SetProjection(Rhino.Display.DefinedViewportProjection.Front,       null, true); break;
            case "Right":       activeView.ActiveViewport.SetProjection(Rhino.Display.DefinedViewportProjection.Right,       null, true); break;
            case "Perspective": activeView.ActiveViewport.SetProjection(Rhino.Display.DefinedViewportProjection.Perspective, null, true); break;
            case "Left":        activeView.ActiveViewport.SetProjection(Rhino.Display.DefinedViewportProjection.Left,        null, true); break;
            case "Back":        activeView.ActiveViewport.SetProjection(Rhino.Display.DefinedViewportProjection.Back,        null, true); break;
            case "Bottom":      activeView.ActiveViewport.SetProjection(Rhino.Display.DefinedViewportProjection.Bottom,      null, true); break;
        }
        activeView.ActiveViewport.ZoomExtents();
        doc.Views.Redraw();
        RhinoApp.WriteLine("QViewSwitch: → " + viewName);
        return Result.Success;
    }
}

// ─────────────────────────────────────────────────────────────
// COMMAND: DrawingCompare — so sánh bản vẽ hiện tại với snapshot
// ─────────────────────────────────────────────────────────────
public class CmdDrawingCompare : Command
{
    public override string EnglishName => "DrawingCompare";

    /// <summary>
    /// Object IDs stored as strings from the last TakeSnapshot; comparing does not change them, so
    /// several comparisons can run against the same baseline.
    /// </summary>
    private static System.Collections.Generic.List<string>? _snapshot;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var opt = new GetOption();
        opt.SetCommandPrompt("Drawing Compare:");
        int optSnap = opt.AddOption("TakeSnapshot");
        opt.AddOption("CompareWithSnapshot");
        opt.Get();
        if (opt.CommandResult() != Result.Success) return opt.CommandResult();

        // Any option other than TakeSnapshot runs the comparison.
        if (opt.Option()!.Index == optSnap)
        {
            _snapshot = new System.Collections.Generic.List<string>();
            foreach (var obj in doc.Objects)
                _snapshot.Add(obj.Id.ToString());
            RhinoApp.WriteLine($"DrawingCompare: Snapshot = {_snapshot.Count} objects.");
        }
        else
        {
            if (_snapshot == null) { RhinoApp.WriteLine("DrawingCompare: Chưa có snapshot."); return Result.Success; }
            var current = System.Linq.Enumerable.Select(doc.Objects, o => o.Id.ToString());
            var snapshotSet  = new System.Collections.Generic.HashSet<string>(_snapshot);
            var currentSet   = new System.Collections.Generic.HashSet<string>(current);

            // These are set differences on ID strings. With snapshot {A, B} and current {B, C},
            // added = {C} and removed = {A}.
            var added   = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Except(currentSet, snapshotSet));
            var removed = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Except(snapshotSet, currentSet));

            var atAdd = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "COMPARE_NEW", System.Drawing.Color.LimeGreen) };
            var atDel = new ObjectAttributes { LayerIndex = LayerHelper.GetOrCreate(doc, "COMPARE_DELETED", System.Drawing.Color.Red) };

            // The selection is cleared first, so afterwards only the objects added since the
            // snapshot are selected.
            doc.Objects.UnselectAll();
            foreach (var id in added)
            {
                // IDs come from Guid.ToString, so parsing them back gives the same object ID;
                // removed objects can only be counted, since they are no longer in the document.
                if (System.Guid.TryParse(id, out var guid))
                    doc.Objects.Select(guid, true);
            }
            RhinoApp.WriteLine($"╔══════════════════════════════════╗");
            RhinoApp.WriteLine($"║       DRAWING COMPARE RESULT      ║");
            RhinoApp.WriteLine($"║  Snapshot objects : {_snapshot.Count,5}         ║");
            RhinoApp.WriteLine($"║  Current objects  : {currentSet.Count,5}         ║");
            RhinoApp.WriteLine($"║  ADDED   (green)  : {added.Count,5}         ║");
            RhinoApp.WriteLine($"║  REMOVED (red)    : {removed.Count,5}         ║");
            RhinoApp.WriteLine($"╚══════════════════════════════════╝");
            if (added.Count > 0)
                RhinoApp.WriteLine($"  → Đã chọn {added.Count} objects mới thêm.");
            doc.Views.Redraw();
        }
        return Result.Success;
    }
}

// ─────────────────────────────────────────────────────────────
// COMMAND: QFrame — vẽ khung nhanh bằng 2 click góc + đường tâm
// ─────────────────────────────────────────────────────────────
[CommandStyle(Style.ScriptRunner)]
public class CmdQFrame : Command
{
    public override string EnglishName => "QFrame";

    /// <summary>
    /// The two corner points can be picked in any order; the result is an axis-aligned rectangle on
    /// world XY with two centre lines and a centre point.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gp1 = new GetPoint();
        gp1.SetCommandPrompt("Góc đầu tiên của khung");
        gp1.Get();
        if (gp1.CommandResult() != Result.Success) return gp1.CommandResult();

        var gp2 = new GetPoint();
        gp2.SetCommandPrompt("Góc đối diện");
        // Draws a rubber-band line from the first corner while the second corner is being picked.
        gp2.DrawLineFromPoint(gp1.Point(), true);
        gp2.Get();
        if (gp2.CommandResult() != Result.Success) return gp2.CommandResult();

        var p1 = gp1.Point();
        var p2 = gp2.Point();
        // Min and max sort the corners into lower-left and upper-right, and the Z values are
        // dropped, so clicks from any diagonal give the same rectangle.
        double x1 = Math.Min(p1.X, p2.X), y1 = Math.Min(p1.Y, p2.Y);
        double x2 = Math.Max(p1.X, p2.X), y2 = Math.Max(p1.Y, p2.Y);

        var rect  = new Rectangle3d(Plane.WorldXY, new Point3d(x1, y1, 0), new Point3d(x2, y2, 0));
        var curve = rect.ToPolyline().ToPolylineCurve();

        double cx = (x1 + x2) / 2, cy = (y1 + y2) / 2;
        double d  = 10;
        // The centre lines run d = 10 past each side. For corners (0,0) and (100,40), the centre
        // is (50,20) and the horizontal line runs from x = -10 to 110.
        var crossH = new Line(new Point3d(x1 - d, cy, 0), new Point3d(x2 + d, cy, 0));
        var crossV = new Line(new Point3d(cx, y1 - d, 0), new Point3d(cx, y2 + d, 0));

        var atOL = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
        var atCL = new ObjectAttributes { LayerIndex = LayerHelper.Center(doc) };
        var atPL = new ObjectAttributes { LayerIndex = LayerHelper.Points(doc) };

        doc.Objects.AddCurve(curve, atOL);
        doc.Objects.AddLine(crossH, atCL);
        doc.Objects.AddLine(crossV, atCL);
        doc.Objects.AddPoint(new Point3d(cx, cy, 0), atPL);

        doc.Views.Redraw();
        RhinoApp.WriteLine($"QFrame: {x2 - x1:F1} x {y2 - y1:F1}  Tâm({cx:F2}, {cy:F2})");
        return Result.Success;
    }
}

// ─────────────────────────────────────────────────────────────
// COMMAND: QRect — vẽ chữ nhật W×H cho trước tại điểm chỉ định
// ─────────────────────────────────────────────────────────────
public class CmdQRect : Command
{
    public override string EnglishName => "QRect";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var gp = new GetPoint();
        gp.SetCommandPrompt("Điểm tâm của rectangle");
        gp.Get();
        if (gp.CommandResult() != Result.Success) return gp.CommandResult();

        var gw = new GetNumber();
        gw.SetCommandPrompt("Chiều rộng (Width)");
        gw.SetDefaultNumber(100);
        gw.Get();
        if (gw.CommandResult() != Result.Success) return gw.CommandResult();

        var gh = new GetNumber();
        gh.SetCommandPrompt("Chiều cao (Height)");
        gh.SetDefaultNumber(50);
        gh.Get();
        if (gh.CommandResult() != Result.Success) return gh.CommandResult();

        // The rectangle is centred on the picked point: a width of 100 and a height of 50 at (0,0)
        // give corners (-50,-25) and (50,25) at Z = 0.
        double hw = gw.Number() / 2, hh = gh.Number() / 2;
        var origin = gp.Point();
        var rect = new Rectangle3d(Plane.WorldXY, new Point3d(origin.X - hw, origin.Y - hh, 0), new Point3d(origin.X + hw, origin.Y + hh, 0));
        var at = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
        doc.Objects.AddCurve(rect.ToPolyline().ToPolylineCurve(), at);
        doc.Views.Redraw();
        RhinoApp.WriteLine($"QRect: {gw.Number():F1} x {gh.Number():F1}  Tâm({origin.X:F2}, {origin.Y:F2})");
        return Result.Success;
    }
}

// ─────────────────────────────────────────────────────────────
// COMMAND: QCircle — vẽ nhiều circle liên tiếp, dùng lại radius
// ─────────────────────────────────────────────────────────────
public class CmdQCircle : Command
{
    public override string EnglishName => "QCircle";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // The loop draws circles until the user presses Enter or cancels; each radius becomes the
        // default for the next circle, and the first default is 10.
        var at = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
        double lastRadius = 10;
        int count = 0;

        while (true)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt($"Tâm circle #{count + 1} (Enter để kết thúc)");
            gp.AcceptNothing(true);
            gp.Get();
            // Enter gives Nothing and cancel gives Cancel, and both end the loop; circles already
            // added stay in the document and the command still returns Success.
            if (gp.CommandResult() == Result.Nothing || gp.CommandResult() != Result.Success) break;

            var gn = new GetNumber();
            gn.SetCommandPrompt("Bán kính (Radius)");
            gn.SetDefaultNumber(lastRadius);
            gn.Get();
            // Cancelling the radius prompt also ends the loop without drawing that circle.
            if (gn.CommandResult() != Result.Success) break;

            lastRadius = gn.Number();
            // The circle is centred at the picked point with its plane parallel to world XY, so
            // the picked Z is kept, unlike in the other drawing commands.
            var c = new Circle(gp.Point(), lastRadius);
            doc.Objects.AddCircle(c, at);
            count++;
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"QCircle: đã vẽ {count} circle.");
        return Result.Success;
    }
}
