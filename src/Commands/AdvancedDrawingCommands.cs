/*
 * Implements six independent Rhino commands: projecting a brep's edges onto a chosen plane with a
 * size label, unrolling many breps side by side with optional per-panel DXF export, baseline and
 * chained linear dimensions, a stair section profile, and a BOM table built from item labels
 * already in the document. Each command prompts the user, builds geometry with RhinoCommon, puts
 * it on layers found through LayerHelper, and redraws the views. The BOM table reuses the label
 * prefixes and the quantity parser of CmdAutoBOM, so it counts the same labels. The only state
 * kept between runs is the static panel counter in UnrollBatch.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    // ============================================================
    // PANEL PROFILE
    // ============================================================

    /// <summary>
    /// PanelProfile — chiếu các edges của Brep panel lên mặt phẳng.
    /// Chọn surface/brep → chiếu tất cả edges lên XY, XZ, YZ hoặc CPlane hiện tại.
    /// </summary>
    public class CmdPanelProfile : Command
    {
        public override string EnglishName => "PanelProfile";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // --- 1. Chọn surface/brep ---
            var go = new GetObject();
            go.SetCommandPrompt("Chọn brep surface cần lấy profile");
            go.GeometryFilter = ObjectType.Surface | ObjectType.Brep;
            go.Get();
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            // --- 1b. Hỏi hướng chiếu ---
            var goProj = new GetOption();
            goProj.SetCommandPrompt("Chiếu về:");
            goProj.AddOption("Top_WorldXY");
            int iFront  = goProj.AddOption("Front_WorldXZ");
            int iRight  = goProj.AddOption("Right_WorldYZ");
            int iCustom = goProj.AddOption("CurrentCPlane");
            // If the user presses Enter or cancels, Option() is null, no index matches, and the
            // plane stays WorldXY.
            goProj.Get();

            Plane projPlane = Plane.WorldXY;
            // The Front plane's normal is X × Z = −Y, and the Right plane's normal is Y × Z = +X.
            if (goProj.Option()?.Index == iFront)
                projPlane = new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis);
            else if (goProj.Option()?.Index == iRight)
                projPlane = new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis);
            else if (goProj.Option()?.Index == iCustom)
                projPlane = doc.Views.ActiveView?.ActiveViewport.ConstructionPlane()
                    ?? Plane.WorldXY;

            // --- 2. Lấy Brep ---
            var brep = go.Object(0).Brep();
            // When the picked object yields no brep, its surface is converted instead; if that
            // also fails, the command ends with Failure.
            if (brep == null)
            {
                // Surface đơn → convert sang Brep
                var surf = go.Object(0).Surface();
                brep = surf?.ToBrep();
            }
            if (brep == null) return Result.Failure;

            // --- 3. Chiếu edges ---
            var attr = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            var dimAttr = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            var mainEdges  = brep.Edges;
            int count = 0;

            // Project tất cả edges → flatten về projPlane
            foreach (var edge in mainEdges)
            {
                var crv = edge.DuplicateCurve();
                var projected = Curve.ProjectToPlane(crv, projPlane);
                if (projected != null)
                {
                    doc.Objects.AddCurve(projected, attr);
                    count++;
                }
            }

            // --- 4. Ghi kích thước bao ---
            var bbox = BoundingBox.Empty;
            var size = BoundingBox.Empty; // theo trục X, Y của projPlane
            foreach (var edge in brep.Edges)
            {
                var crv = Curve.ProjectToPlane(edge.DuplicateCurve(), projPlane);
                if (crv != null) { bbox.Union(crv.GetBoundingBox(true)); size.Union(crv.GetBoundingBox(projPlane)); }
            }
            if (bbox.IsValid)
            {
                // Width and height are measured along the projection plane's own X and Y axes, and
                // the label lies in that plane, 12 below the profile.
                double w = size.Diagonal.X;
                double h = size.Diagonal.Y;
                // Example: a front profile spanning plane X 0..600 and Y 0..300 gets "Profile:
                // 600.0×300.0", with its anchor at plane point (0, −12).
                var txt = DimHelper.MakeText($"Profile: {w:F1}×{h:F1}",
                    projPlane.PointAt(size.Min.X, size.Min.Y - 12), 4, TextJustification.BottomLeft);
                txt.Plane = new Plane(txt.Plane.Origin, projPlane.XAxis, projPlane.YAxis);
                doc.Objects.AddText(txt, dimAttr);
            }

            doc.Views.Redraw();
            // The reported count is the number of curves added, not the number of edges.
            RhinoApp.WriteLine($"PanelProfile: {count} curves projected.");
            return Result.Success;
        }
    }

    // ============================================================
    // UNROLL BATCH
    // ============================================================

    /// <summary>
    /// UnrollBatch — unroll nhiều Brep panel cùng lúc.
    /// Chọn nhiều surfaces → đặt lên grid, xuất DXF từng cái.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class CmdUnrollBatch : Command
    {
        public override string EnglishName => "UnrollBatch";

        /// <summary>
        /// The counter is static, so it persists across runs in a session: a second run continues
        /// from PNL-004 after PNL-001..003. It is only ever incremented, never reset.
        /// </summary>
        private static int _counter = 1;

        /// <summary>
        /// The ScriptRunner style on this class is what allows the RhinoApp.RunScript export call
        /// inside this command.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Chọn panels
            var go = new GetObject();
            go.SetCommandPrompt("Chọn tất cả surfaces/breps cần unroll batch");
            go.GeometryFilter = ObjectType.Surface | ObjectType.Brep;
            go.EnablePreSelect(true, true);
            // At least one object is required, with no upper limit; preselected objects are
            // accepted.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            // Hỏi điểm gốc đặt unrolled panels
            var gp = new GetPoint();
            gp.SetCommandPrompt("Điểm gốc đặt kết quả unroll");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            Point3d origin = gp.Point();

            // Hỏi có xuất DXF không
            var goExport = new GetOption();
            goExport.SetCommandPrompt("Sau khi unroll:");
            goExport.AddOption("StayInDoc");
            int iExport = goExport.AddOption("ExportEachDXF");
            goExport.Get();
            // Any answer other than ExportEachDXF, including Enter or cancel, keeps the results in
            // the document only.
            bool doExport = goExport.Option()?.Index == iExport;

            string exportFolder = "";
            if (doExport)
            {
                // An unsaved document exports to the Desktop. A saved one exports to an Unroll_DXF
                // folder beside the file, which CreateDirectory makes if it is missing.
                exportFolder = string.IsNullOrEmpty(doc.Path)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    : System.IO.Path.Combine(System.IO.Path.GetDirectoryName(doc.Path)!, "Unroll_DXF");
                System.IO.Directory.CreateDirectory(exportFolder);
            }

            // spacingX is the running X offset where the next panel starts. With panel widths 100
            // and 200, the panels begin at origin.X, origin.X+125 and origin.X+350.
            double spacingX = 0;
            int processed = 0;

            var attr = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            var attrBend = new ObjectAttributes { LayerIndex = LayerHelper.BendLine(doc) };
            var attrText = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            foreach (var objRef in go.Objects())
            {
                var brep = objRef.Brep();
                if (brep == null) continue;

                // Unroll
                var unroller = new Unroller(brep)
                {
                    AbsoluteTolerance = doc.ModelAbsoluteTolerance,
                };

                // The unrolled breps are kept, the out curves go to the bend-line layer, and the
                // out points and text dots are discarded.
                var flatCrvs = unroller.PerformUnroll(
                    out Curve[] unrolledCurves, out Point3d[] _, out TextDot[] __);

                // A panel that does not unroll is skipped without using a counter number or
                // shifting the grid.
                if (flatCrvs == null || flatCrvs.Length == 0) continue;

                // Bounding box của các unrolled breps
                var bboxAll = BoundingBox.Empty;
                foreach (var fb in flatCrvs)
                    bboxAll.Union(fb.GetBoundingBox(true));

                // The translation moves the bounding box's min corner to (origin.X + spacingX,
                // origin.Y) and leaves Z unchanged, since the vector's Z is 0.
                var xfm = Transform.Translation(
                    new Vector3d(origin.X + spacingX - bboxAll.Min.X,
                                 origin.Y       - bboxAll.Min.Y, 0));

                // The ids collect only this panel's breps and curves. The name text is not added,
                // so it is not part of the exported DXF.
                var addedIds = new List<System.Guid>();
                foreach (var fb in flatCrvs) { fb.Transform(xfm); addedIds.Add(doc.Objects.AddBrep(fb, attr)); }

                // Curves unroll kèm theo → layer bend line
                foreach (var c in unrolledCurves) { c.Transform(xfm); addedIds.Add(doc.Objects.AddCurve(c, attrBend)); }

                // Text tên panel
                string name = $"PNL-{_counter:D3}";
                // The label is centred on the panel's placed bounding box, at half its width and
                // height from that box's min corner.
                var txt = DimHelper.MakeText(name,
                    new Point3d(origin.X + spacingX + bboxAll.Diagonal.X / 2,
                                origin.Y + bboxAll.Diagonal.Y / 2, 0), 5, TextJustification.MiddleCenter);
                doc.Objects.AddText(txt, attrText);

                // Export DXF từng panel
                if (doExport && addedIds.Count > 0)
                {
                    // Select just unrolled objects
                    doc.Objects.UnselectAll();
                    foreach (var id in addedIds) doc.Objects.Select(id, true);
                    string path = System.IO.Path.Combine(exportFolder, name + ".dxf");
                    RhinoApp.RunScript($"_-Export \"{path}\" _Enter", false);
                    doc.Objects.UnselectAll();
                    RhinoApp.WriteLine("  Export: " + name + ".dxf");
                }

                RhinoApp.WriteLine($"UnrollBatch: [{name}] {bboxAll.Diagonal.X:F1}×{bboxAll.Diagonal.Y:F1}mm");
                _counter++;
                // The next panel starts after this one's width plus a 25-unit gap.
                spacingX += bboxAll.Diagonal.X + 25;
                processed++;
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"UnrollBatch: {processed} panels done." +
                (doExport ? $" → {exportFolder}" : ""));
            return Result.Success;
        }
    }

    // ============================================================
    // DIMENSION QUICK
    // ============================================================

    /// <summary>
    /// DimBaseline — dim từ điểm gốc (baseline) - tất cả kích thước so vs origin.
    /// </summary>
    public class CmdDimBaseline : Command
    {
        public override string EnglishName => "DimBaseline";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Điểm gốc Baseline (0)");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            Point3d origin = gp.Point();

            // Hỏi hướng
            var go = new GetOption();
            go.SetCommandPrompt("Hướng:");
            go.AddOption("Horizontal");
            int iVert = go.AddOption("Vertical");
            go.Get();
            // Anything other than Vertical, including Enter or cancel, gives horizontal
            // dimensions.
            bool isHoriz = go.Option()?.Index != iVert;

            // Each new dimension line is placed a further gap outward, so the lines stack. With
            // origin.Y = 0, horizontal dimensions sit at Y = −15, −25, −35 and so on.
            double offset = 15;
            double gap    = 10;
            var attr = new ObjectAttributes { LayerIndex = LayerHelper.Dim(doc) };
            int count = 0;

            while (true)
            {
                var gp2 = new GetPoint();
                gp2.SetCommandPrompt($"Điểm thứ {count + 1} (Enter kết thúc)");
                gp2.AcceptNothing(true);
                gp2.Get();
                // Enter ends the loop, and so does a cancel; the dimensions already added stay in
                // the document.
                if (gp2.CommandResult() == Result.Nothing ||
                    gp2.CommandResult() != Result.Success) break;

                Point3d pt = gp2.Point();
                Point3d dimPt;
                if (isHoriz)
                    dimPt = new Point3d(pt.X, origin.Y - offset - count * gap, 0);
                else
                    dimPt = new Point3d(origin.X - offset - count * gap, pt.Y, 0);

                // Every dimension is measured from the same origin. count is incremented even when
                // the helper returns null, so the prompt number and the stacking still advance.
                var dim = DimHelper.MakeLinearDim(origin, pt, dimPt, doc);
                if (dim != null) doc.Objects.AddLinearDimension(dim, attr);
                count++;
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"DimBaseline: {count} dimensions từ baseline.");
            return Result.Success;
        }
    }

    /// <summary>
    /// DimContinue — dim liên tiếp, mỗi dim bắt đầu từ điểm cuối của dim trước.
    /// </summary>
    public class CmdDimContinue : Command
    {
        public override string EnglishName => "DimContinue";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Điểm đầu tiên");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();

            var go = new GetOption();
            go.SetCommandPrompt("Hướng:");
            go.AddOption("Horizontal");
            int iVert = go.AddOption("Vertical");
            go.Get();
            bool isHoriz = go.Option()?.Index != iVert;

            var gn = new GetNumber();
            gn.SetCommandPrompt("Khoảng cách dim line từ object");
            gn.SetDefaultNumber(20);
            gn.Get();
            // A cancelled entry falls back to an offset of 20.
            double offset = gn.CommandResult() == Result.Success ? gn.Number() : 20;

            Point3d prev = gp.Point();
            var attr = new ObjectAttributes { LayerIndex = LayerHelper.Dim(doc) };
            int count = 0;

            while (true)
            {
                var gp2 = new GetPoint();
                gp2.SetCommandPrompt($"Điểm tiếp theo #{count + 1} (Enter kết thúc)");
                gp2.AcceptNothing(true);
                // A rubber-band line from the previous point shows the segment about to be
                // dimensioned.
                gp2.DrawLineFromPoint(prev, true);
                gp2.Get();
                if (gp2.CommandResult() == Result.Nothing ||
                    gp2.CommandResult() != Result.Success) break;

                Point3d pt = gp2.Point();
                // The dimension-line point is offset from the previous point, not from a fixed
                // baseline. Example: prev (0,0), pt (500,0), offset 20 gives a dimension at Y =
                // −20.
                Point3d dimPt = isHoriz
                    ? new Point3d(prev.X, prev.Y - offset, 0)
                    : new Point3d(prev.X - offset, prev.Y, 0);

                var dim = DimHelper.MakeLinearDim(prev, pt, dimPt, doc);
                if (dim != null) doc.Objects.AddLinearDimension(dim, attr);
                // Each new dimension starts where the last one ended.
                prev = pt;
                count++;
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"DimContinue: {count} chain dimensions.");
            return Result.Success;
        }
    }

    // ============================================================
    // STAIR SKETCH
    // ============================================================

    /// <summary>
    /// QStairSection — vẽ mặt cắt cầu thang sketch từ params.
    /// </summary>
    public class CmdQStairSection : Command
    {
        public override string EnglishName => "QStairSection";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt("Điểm gốc cầu thang (bottom-left)");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            // The section is drawn at Z = 0, as its other points, dimensions and text are.
            Point3d origin = new Point3d(gp.Point().X, gp.Point().Y, 0);

            var gi = new GetInteger();
            gi.SetCommandPrompt("Số bậc");
            gi.SetDefaultInteger(10);
            // At least 2 steps are required; strictly false means 2 itself is allowed.
            gi.SetLowerLimit(2, false);
            gi.Get();

            var gn = new GetNumber();
            gn.SetCommandPrompt("Chiều ngang bậc - Tread (mm)");
            gn.SetDefaultNumber(270);
            gn.Get();
            var gn2 = new GetNumber();
            gn2.SetCommandPrompt("Chiều cao bậc - Riser (mm)");
            gn2.SetDefaultNumber(175);
            gn2.Get();

            // All three values are asked for before any is checked, and cancelling any one of them
            // fails the command.
            if (gi.CommandResult() != Result.Success ||
                gn.CommandResult() != Result.Success ||
                gn2.CommandResult() != Result.Success) return Result.Failure;

            int nSteps   = gi.Number();
            double tread = gn.Number();
            double riser = gn2.Number();

            // Tính điểm profile
            var pts = new List<Point3d> { origin };
            double x = origin.X;
            double y = origin.Y;
            for (int i = 0; i < nSteps; i++)
            {
                y += riser;  // up
                pts.Add(new Point3d(x, y, 0));
                x += tread;  // across
                pts.Add(new Point3d(x, y, 0));
            }

            var attr = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            var attrDim = new ObjectAttributes { LayerIndex = LayerHelper.Dim(doc) };
            var attrAnno = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            // Vẽ profile
            var profile = new Polyline(pts);
            doc.Objects.AddPolyline(profile, attr);

            // Đường nối điểm gốc và điểm cuối
            var collarline = new Line(origin, pts.Last());
            doc.Objects.AddLine(collarline, attrAnno);

            // Dimension
            var dimW = DimHelper.MakeLinearDim(pts[1], pts[2], new Point3d(pts[1].X, pts[1].Y - 20, 0), doc);
            var dimH = DimHelper.MakeLinearDim(pts[0], pts[1], new Point3d(pts[0].X - 20, pts[0].Y, 0), doc);

            if (dimW != null) doc.Objects.AddLinearDimension(dimW, attrDim);
            if (dimH != null) doc.Objects.AddLinearDimension(dimH, attrDim);

            // Total info
            double totalH = riser * nSteps;
            double totalW = tread * nSteps;
            // Both totals scale by n, so the angle equals atan(riser/tread): 175/270 gives about
            // 32.9°.
            double slope  = Math.Atan2(totalH, totalW) * 180.0 / Math.PI;

            // The block is centred over the flight, 30 above its top. The totals are divided by
            // 1000 to show metres when the inputs are in millimetres.
            var info = DimHelper.MakeText(
                $"STAIR: {nSteps} bậc\nTread={tread:F0}  Riser={riser:F0}\nAngle={slope:F1}°\nTotal: {totalW/1000:F2}m × {totalH/1000:F2}m",
                new Point3d(origin.X + totalW / 2, origin.Y + totalH + 30, 0), 4, TextJustification.MiddleCenter);
            doc.Objects.AddText(info, attrAnno);

            doc.Views.Redraw();
            RhinoApp.WriteLine($"QStairSection: {nSteps} bậc  {tread:F0}×{riser:F0}  Góc={slope:F1}°");
            return Result.Success;
        }
    }
    // ============================================================
    // BOM TABLE
    // ============================================================

    /// <summary>
    /// BOMTable — đặt bảng vật tư (lines + text, layer BOM) vào bản vẽ từ các nhãn item
    /// (text / text dot dạng PNL-001 hoặc PNL-001×N) như AutoBOM đọc.
    /// </summary>
    public class CmdBOMTable : Command
    {
        public override string EnglishName => "BOMTable";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // --- 1. Gom nhãn item và cộng số lượng (bỏ qua các bảng BOM đã đặt, trên layer BOM) ---
            var attr = new ObjectAttributes { LayerIndex = doc.Layers.FindByFullPath("BOM", RhinoMath.UnsetIntIndex) };
            // Ordinal ordering sets the row order and is case-sensitive, so "pnl-001" and
            // "PNL-001" become separate rows even though prefix matching ignores case.
            var items = new SortedDictionary<string, int>(StringComparer.Ordinal);
            foreach (var obj in doc.Objects)
            {
                if (obj.Attributes.LayerIndex == attr.LayerIndex) continue;
                // Only text entities and text dots give a label; any other geometry leaves it null
                // and is skipped.
                string label = (obj.Geometry as TextEntity)?.PlainText ?? (obj.Geometry as TextDot)?.Text;
                label = label?.Trim();
                string prefix = string.IsNullOrEmpty(label) ? null :
                    CmdAutoBOM.ItemPrefixes.FirstOrDefault(p => label.StartsWith(p, StringComparison.OrdinalIgnoreCase));
                if (prefix == null) continue;

                // Quantities for the same code are summed. Two labels parsed as (X,1) and (X,3)
                // make one row with 4.
                var (code, qty) = CmdAutoBOM.SplitQuantity(label, prefix);   // "CODE×N" như AutoBOM
                items[code] = items.TryGetValue(code, out int q) ? q + qty : qty;
            }

            if (items.Count == 0)
            {
                RhinoApp.WriteLine("BOMTable: Không tìm thấy item nào (cần nhãn dạng PNL-001, WP-A01...).");
                // Without items, nothing is drawn and no placement point is asked for.
                return Result.Nothing;
            }
            attr.LayerIndex = LayerHelper.BOM(doc);

            // --- 2. Điểm đặt bảng (góc trên trái) ---
            var gp = new GetPoint();
            gp.SetCommandPrompt("Điểm đặt bảng BOM (góc trên trái)");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            var origin = gp.Point();

            // --- 3. Vẽ bảng: No. | Item | Qty ---
            double rowH = 8.0;
            // The column boundaries are No. 0–15, Item 15–75 and Qty 75–95, so the table is 95
            // wide.
            double[] colX = { 0, 15, 75, 95 };
            int rows = items.Count + 1;
            double height = rows * rowH;

            // The table has rows+1 horizontal lines because r runs through rows inclusive. For 3
            // items: 4 rows, 5 lines, height 32.
            for (int r = 0; r <= rows; r++)
                doc.Objects.AddLine(new Point3d(origin.X, origin.Y - r * rowH, 0),
                                    new Point3d(origin.X + colX[3], origin.Y - r * rowH, 0), attr);
            foreach (double x in colX)
                doc.Objects.AddLine(new Point3d(origin.X + x, origin.Y, 0),
                                    new Point3d(origin.X + x, origin.Y - height, 0), attr);

            // Text is centred in the cell between colX[col] and colX[col+1], so col must be 0–2.
            // The text height is 0.45 × 8 = 3.6.
            void Cell(int row, int col, string text) =>
                doc.Objects.AddText(DimHelper.MakeText(text,
                    new Point3d(origin.X + (colX[col] + colX[col + 1]) / 2, origin.Y - (row + 0.5) * rowH, 0),
                    rowH * 0.45, TextJustification.MiddleCenter), attr);

            Cell(0, 0, "No.");
            Cell(0, 1, "Item");
            Cell(0, 2, "Qty");
            // Item rows start at 1 because row 0 is the header.
            int no = 1;
            foreach (var kv in items)
            {
                Cell(no, 0, no.ToString());
                Cell(no, 1, kv.Key);
                Cell(no, 2, kv.Value.ToString());
                no++;
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"BOMTable: {items.Count} items, tổng {items.Values.Sum()} cái.");
            return Result.Success;
        }
    }
}
