/*
 * Three Rhino commands for sheet-metal fabrication work, with no shared state between them.
 * WeightCalc turns the area of picked objects into mass using area × thickness × density ×
 * quantity. CutLength sums curve lengths per layer name across the whole document. SheetNest lays
 * picked curves out row by row on repeated sheet rectangles, using only their bounding boxes. Each
 * command first prints a box-drawn table to the command line, then offers to add text to the
 * drawing or write a CSV file. Densities, layers and text objects come from the MaterialDatabase,
 * LayerHelper and DimHelper helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text;
using System.IO;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    // ==========================================
    // WEIGHTCALC - Tính trọng lượng từng profile
    // Chọn closed curves → lấy area (mm²) × chiều dày → × density
    // ==========================================
    public class CmdWeightCalc : Command
    {
        public override string EnglishName => "WeightCalc";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // STEP 1: Chọn curves/surfaces/breps
            var go = new GetObject();
            go.SetCommandPrompt("Chọn closed curves / surfaces / breps");
            go.GeometryFilter = ObjectType.Curve | ObjectType.Surface | ObjectType.Brep;
            go.EnablePreSelect(true, true);
            // At least one object is required and there is no upper limit; objects already
            // selected before the command runs are accepted.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            // STEP 2: Chọn vật liệu & thickness
            RhinoApp.WriteLine("=== VẬT LIỆU ===");
            for (int i = 0; i < MaterialDatabase.Materials.Length; i++)
                RhinoApp.WriteLine($"  [{i + 1}] {MaterialDatabase.Materials[i]}  " +
                    $"ρ={MaterialDatabase.GetDensity(MaterialDatabase.Materials[i]) * 1e6:F2} g/cm³");

            var matOpt = new GetInteger();
            matOpt.SetCommandPrompt($"Chọn vật liệu (1-{MaterialDatabase.Materials.Length})");
            // The false argument makes the limit inclusive, so both 1 and Materials.Length are
            // valid entries.
            matOpt.SetLowerLimit(1, false);
            matOpt.SetUpperLimit(MaterialDatabase.Materials.Length, false);
            matOpt.SetDefaultInteger(1);
            matOpt.Get();
            if (matOpt.CommandResult() != Result.Success) return matOpt.CommandResult();

            string material = MaterialDatabase.Materials[matOpt.Number() - 1];
            double density = MaterialDatabase.GetDensity(material);

            // Thickness input
            double[] commonThick = { 0.8, 1.0, 1.2, 1.5, 2.0, 2.3, 3.0, 4.5, 6.0, 9.0, 12.0 };
            RhinoApp.WriteLine("=== CHIỀU DÀY (mm) ===");
            for (int i = 0; i < commonThick.Length; i++)
                RhinoApp.WriteLine($"  [{i + 1}] t = {commonThick[i]:F1}");
            RhinoApp.WriteLine("  [0] Nhập tùy ý");

            var thickOpt = new GetInteger();
            thickOpt.SetCommandPrompt("Chọn chiều dày");
            thickOpt.SetLowerLimit(0, false);
            thickOpt.SetUpperLimit(commonThick.Length, false);
            // Entry 4 maps to commonThick[3], which is 1.5 mm; entry 0 asks for a free value
            // instead.
            thickOpt.SetDefaultInteger(4); // default 1.5
            thickOpt.Get();

            double thickness;
            if (thickOpt.Number() == 0)
            {
                var gn = new GetNumber();
                gn.SetCommandPrompt("Nhập chiều dày (mm)");
                gn.SetDefaultNumber(1.5);
                gn.Get();
                // A cancelled or failed free entry falls back to 1.5 mm rather than ending the
                // command.
                thickness = gn.CommandResult() == Result.Success ? gn.Number() : 1.5;
            }
            else
            {
                thickness = commonThick[thickOpt.Number() - 1];
            }

            // Quantity
            var qtyOpt = new GetInteger();
            qtyOpt.SetCommandPrompt("Số lượng tấm (Qty)");
            qtyOpt.SetDefaultInteger(1);
            qtyOpt.SetLowerLimit(1, false);
            qtyOpt.Get();
            // Quantity multiplies every row and the total; a cancelled prompt counts as 1.
            int qty = qtyOpt.CommandResult() == Result.Success ? qtyOpt.Number() : 1;

            // STEP 3: Tính toán
            double totalAreaMm2 = 0;
            var results = new List<(string label, double areaMm2, double massKg)>();

            foreach (var obj in go.Objects())
            {
                double areaMm2 = 0;
                string label = "Unknown";

                // An open curve fails this test and has no surface or brep, so it keeps the label
                // "Unknown" with zero area: it still prints a row but adds no mass.
                if (obj.Curve() != null && obj.Curve().IsClosed)
                {
                    // A null result from AreaMassProperties leaves the area at zero instead of
                    // stopping the loop.
                    var amp = AreaMassProperties.Compute(obj.Curve());
                    if (amp != null) { areaMm2 = amp.Area; label = "Curve"; }
                }
                else if (obj.Surface() != null)
                {
                    var amp = AreaMassProperties.Compute(obj.Surface());
                    if (amp != null) { areaMm2 = amp.Area; label = "Surface"; }
                }
                else if (obj.Brep() != null)
                {
                    var amp = AreaMassProperties.Compute(obj.Brep());
                    if (amp != null) { areaMm2 = amp.Area; label = "Brep"; }
                }

                // mm² × mm gives mm³, and multiplying by a density in kg/mm³ gives kg. Example:
                // 100000 mm² at t=1.5, density 7.85e-6 and qty 2 gives 100000 × 1.5 × 7.85e-6 × 2
                // = 2.355 kg.
                double massKg = areaMm2 * thickness * density * qty;

                results.Add((label, areaMm2, massKg));
                // The total is kept as area, which the TOTAL row and the text print; it becomes kg
                // only once, below.
                totalAreaMm2 += areaMm2;
            }

            // The formula is linear, so this equals the sum of the row masses.
            double totalMassKg = totalAreaMm2 * thickness * density * qty;

            // Output
            RhinoApp.WriteLine("╔══════════════════════════════════════════════╗");
            RhinoApp.WriteLine($"║  WEIGHT CALC: {material}  t={thickness:F1}mm  ×{qty}pcs         ");
            RhinoApp.WriteLine($"║  ρ = {density * 1e6:F3} g/cm³                        ");
            RhinoApp.WriteLine("╠═══════════════════════════╦═════════╦════════╣");
            RhinoApp.WriteLine("║  Object                   ║ Area mm²║  kg    ║");
            RhinoApp.WriteLine("╠═══════════════════════════╬═════════╬════════╣");

            for (int i = 0; i < results.Count; i++)
            {
                // The label is left-aligned in 20 characters, the area is whole mm² in 9, and the
                // mass has three decimals of kg in 8.
                RhinoApp.WriteLine($"║  #{i+1:D2} {results[i].label,-20} ║{results[i].areaMm2,9:F0}║{results[i].massKg,8:F3}║");
            }

            RhinoApp.WriteLine("╠═══════════════════════════╬═════════╬════════╣");
            RhinoApp.WriteLine($"║  TOTAL                    ║{totalAreaMm2,9:F0}║{totalMassKg,8:F3}║");
            // This is the same total in grams, so 2.355 kg prints as 2355.0 g.
            RhinoApp.WriteLine($"║  = {totalMassKg * 1000:F1} g                                ║");
            RhinoApp.WriteLine("╚══════════════════════════════════════════════╝");

            // Ask to place result in document
            var resultOpt = new GetOption();
            resultOpt.SetCommandPrompt("Đặt kết quả vào bản vẽ?");
            int idx = resultOpt.AddOption("Yes");
            resultOpt.AddOption("No");
            resultOpt.Get();

            // Option() is null when the prompt is cancelled, so text is placed only after an
            // explicit Yes.
            if (resultOpt.Option()?.Index == idx)
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt("Vị trí đặt text");
                gp.Get();
                if (gp.CommandResult() == Result.Success)
                {
                    string txt = $"{material} t={thickness:F1}mm ×{qty}\n" +
                                 $"Area = {totalAreaMm2:F0} mm²\n" +
                                 $"Weight = {totalMassKg:F3} kg";

                    // The text is 3.5 units high and anchored by its bottom-left corner at the
                    // picked point. It goes on the layer that LayerHelper.Annotation returns.
                    var t = DimHelper.MakeText(txt, gp.Point(), 3.5, TextJustification.Left | TextJustification.Bottom);
                    var attr = new ObjectAttributes
                    {
                        LayerIndex = LayerHelper.Annotation(doc)
                    };
                    doc.Objects.AddText(t, attr);
                    doc.Views.Redraw();
                }
            }

            // Success is returned even when no text is placed, because the report is already
            // printed.
            return Result.Success;
        }
    }


    // ==========================================
    // CUTLENGTH - Tổng chiều dài cắt
    // Đếm tổng path length trên các layer
    // ==========================================
    public class CmdCutLength : Command
    {
        public override string EnglishName => "CutLength";

        /// <summary>
        /// Scans every object in the document, not a selection.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Both dictionaries are keyed by layer Name, so layers that share a name merge into
            // one row. results holds length and counts holds the number of curves; keys are always
            // added to both together.
            var results = new Dictionary<string, double>();
            var counts = new Dictionary<string, int>();
            double grandTotal = 0;

            // Iterate all curves
            foreach (RhinoObject obj in doc.Objects)
            {
                // Deleted objects and any object that is not a curve object are skipped.
                if (obj.IsDeleted || obj.ObjectType != ObjectType.Curve) continue;
                var curve = obj.Geometry as Curve;
                if (curve == null) continue;

                string layerName = doc.Layers[obj.Attributes.LayerIndex].Name;
                // The whole length is taken in model units, which the report treats as mm; a
                // closed curve contributes its full perimeter once.
                double len = curve.GetLength();

                // The first curve on a layer creates both entries at zero before the additions
                // below.
                if (!results.ContainsKey(layerName))
                { results[layerName] = 0; counts[layerName] = 0; }
                results[layerName] += len;
                counts[layerName]++;
                grandTotal += len;
            }

            // Output
            RhinoApp.WriteLine("╔══════════════════════════════════════════════════╗");
            RhinoApp.WriteLine("║           CUT LENGTH REPORT BY LAYER             ║");
            RhinoApp.WriteLine("╠══════════════════════╦══════════╦════════╦══════╣");
            RhinoApp.WriteLine("║  Layer               ║  mm      ║  m     ║  pcs ║");
            RhinoApp.WriteLine("╠══════════════════════╬══════════╬════════╬══════╣");

            // Longest layers are listed first, and the CSV reuses the same order.
            foreach (var kv in results.OrderByDescending(x => x.Value))
            {
                // Dividing by 1000 turns mm into m, e.g. 12345.6 mm shows as 12.346.
                RhinoApp.WriteLine($"║  {kv.Key,-20} ║{kv.Value,10:F1}║{kv.Value / 1000,8:F3}║{counts[kv.Key],6}║");
            }

            RhinoApp.WriteLine("╠══════════════════════╬══════════╬════════╬══════╣");
            // The summed counts equal the number of curves added into grandTotal.
            RhinoApp.WriteLine($"║  TOTAL               ║{grandTotal,10:F1}║{grandTotal / 1000,8:F3}║{counts.Values.Sum(),6}║");
            RhinoApp.WriteLine("╚══════════════════════╩══════════╩════════╩══════╝");

            // Ask to write to file
            var csvGo = new GetOption();
            csvGo.SetCommandPrompt("Export ra CSV?");
            int yesIdx = csvGo.AddOption("Yes");
            csvGo.AddOption("No");
            csvGo.Get();

            if (csvGo.Option()?.Index == yesIdx)
            {
                // An unsaved document has an empty Path, so the CSV goes to the desktop; otherwise
                // it is written beside the document file.
                string dir = string.IsNullOrEmpty(doc.Path)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    : Path.GetDirectoryName(doc.Path);
                // The name has minute resolution, and WriteAllText replaces an existing file, so a
                // second export in the same minute overwrites the first.
                string filePath = Path.Combine(dir, $"CutLength_{DateTime.Now:yyyyMMdd_HHmm}.csv");

                var sb = new StringBuilder();
                sb.AppendLine("Layer,Length(mm),Length(m),Count");
                foreach (var kv in results.OrderByDescending(x => x.Value))
                {
                    // A layer name with a comma or quote is quoted, so it stays one column.
                    string layer = kv.Key.IndexOfAny(new[] { ',', '"' }) < 0 ? kv.Key : "\"" + kv.Key.Replace("\"", "\"\"") + "\"";
                    // InvariantCulture keeps the decimal separator a dot, so a comma-decimal
                    // locale does not split numbers into extra columns.
                    sb.AppendLine(CultureInfo.InvariantCulture, $"{layer},{kv.Value:F1},{kv.Value / 1000:F3},{counts[kv.Key]}");
                }
                sb.AppendLine(CultureInfo.InvariantCulture, $"TOTAL,{grandTotal:F1},{grandTotal / 1000:F3},{counts.Values.Sum()}");

                // Encoding.UTF8 writes a byte order mark ahead of the text.
                File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
                RhinoApp.WriteLine($"CutLength → {Path.GetFileName(filePath)}");
            }

            return Result.Success;
        }
    }


    // ==========================================
    // SHEET NESTING - Tối ưu sắp xếp trên khổ tôn
    // Greedy bottom-left fill
    // ==========================================
    public class CmdSheetNest : Command
    {
        public override string EnglishName => "SheetNest";

        // Standard sheet sizes (mm)
        static readonly (string name, double w, double h)[] SheetSizes = {
            ("3'×6'  (914×1829)", 914, 1829),
            ("3'×8'  (914×2438)", 914, 2438),
            ("4'×8'  (1219×2438)", 1219, 2438),
            ("4'×10' (1219×3048)", 1219, 3048),
            ("5'×10' (1524×3048)", 1524, 3048),
            ("1000×2000", 1000, 2000),
            ("1219×3000", 1219, 3000),
            ("1500×3000", 1500, 3000),
        };

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Select sheet size
            RhinoApp.WriteLine("=== KHỔ TÔN CHUẨN ===");
            for (int i = 0; i < SheetSizes.Length; i++)
                RhinoApp.WriteLine($"  [{i+1}] {SheetSizes[i].name}");

            var opt = new GetInteger();
            opt.SetCommandPrompt($"Chọn khổ tôn (1-{SheetSizes.Length})");
            opt.SetLowerLimit(1, false);
            opt.SetUpperLimit(SheetSizes.Length, false);
            // Entry 3 maps to index 2, the 1219×2438 sheet.
            opt.SetDefaultInteger(3);
            opt.Get();
            if (opt.CommandResult() != Result.Success) return opt.CommandResult();

            // On every sheet, w runs along world X and h along world Y.
            var (sheetName, sheetW, sheetH) = SheetSizes[opt.Number() - 1];

            // Select profiles to nest
            var go = new GetObject();
            go.SetCommandPrompt("Chọn các profiles cần nest (closed curves)");
            go.GeometryFilter = ObjectType.Curve;
            go.EnablePreSelect(true, true);
            // Only curves can be picked, but nothing checks that they are closed, so open curves
            // are nested by their bounding box too.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            // Gap between parts
            var gapGn = new GetNumber();
            gapGn.SetCommandPrompt("Khoảng cách giữa profiles (gap mm)");
            gapGn.SetDefaultNumber(10.0);
            gapGn.Get();
            // The gap separates neighbours within a row and also successive rows; the margin below
            // keeps parts off the sheet edges.
            double gap = gapGn.CommandResult() == Result.Success ? gapGn.Number() : 10;

            // Margin from sheet edge
            var marginGn = new GetNumber();
            marginGn.SetCommandPrompt("Margin mép tôn (mm)");
            marginGn.SetDefaultNumber(15.0);
            marginGn.Get();
            double margin = marginGn.CommandResult() == Result.Success ? marginGn.Number() : 15;

            // Get base point
            var gp = new GetPoint();
            gp.SetCommandPrompt("Góc trái dưới tôn đầu tiên");
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();

            // Sheets are drawn at Z = 0 whatever the picked Z. Parts are moved only in X and Y, so
            // they keep their own Z.
            var sheetOrigin = gp.Point();

            // Collect profiles with bounding boxes
            var profiles = new List<(Curve curve, BoundingBox bbox, ObjectAttributes attr)>();
            foreach (var r in go.Objects())
            {
                var c = r.Curve();
                if (c == null) continue;
                // The accurate box (true) fits curved parts tightly. Nesting uses only this
                // world-aligned box, never the curve's shape, and parts are never rotated.
                var bb = c.GetBoundingBox(true);
                profiles.Add((c, bb, r.Object().Attributes.Duplicate()));
            }

            // Sort by area descending (bigger parts first)
            profiles = profiles.Where(x => x.curve != null && x.bbox.IsValid)
                .OrderByDescending(x => x.bbox.Diagonal.X * x.bbox.Diagonal.Y)
                .ToList();

            // Create destination layer
            var oaSheet = new ObjectAttributes
            {
                LayerIndex = LayerHelper.GetOrCreate(doc, "SHEET_BOUNDARY", Color.Yellow)
            };
            // Placed copies go to NESTED_PROFILES; the selected originals stay where they are.
            var oaNested = new ObjectAttributes
            {
                LayerIndex = LayerHelper.GetOrCreate(doc, "NESTED_PROFILES", Color.Cyan)
            };
            var oaLabel = new ObjectAttributes
            {
                LayerIndex = LayerHelper.Annotation(doc)
            };

            // DrawSheet captures currentSheet and sheetOffsetX, so both must be updated before
            // each call for the rectangle and label to land on the new sheet.
            int currentSheet = 0;
            double sheetOffsetX = 0; // Offset for multi-sheet layout

            // Draw sheet boundary
            void DrawSheet()
            {
                // The rectangle spans from the sheet's lower-left corner (the origin shifted right
                // by sheetOffsetX) to that corner plus (sheetW, sheetH).
                var rect = new Rectangle3d(Plane.WorldXY,
                    new Point3d(sheetOrigin.X + sheetOffsetX, sheetOrigin.Y, 0),
                    new Point3d(sheetOrigin.X + sheetOffsetX + sheetW, sheetOrigin.Y + sheetH, 0));
                doc.Objects.AddCurve(rect.ToPolyline().ToPolylineCurve(), oaSheet);

                // Sheet label
                var t = DimHelper.MakeText($"Sheet #{currentSheet+1}\n{sheetName}",
                    new Point3d(sheetOrigin.X + sheetOffsetX + sheetW / 2, sheetOrigin.Y - 30, 0),
                    6, TextJustification.Center | TextJustification.Middle);
                // The label is centred 30 units below the sheet's bottom edge, outside the area
                // parts fill.
                doc.Objects.AddText(t, oaLabel);
            }

            // The first sheet is drawn before any part is placed, so the layout and the report
            // always show at least one sheet.
            DrawSheet();

            // Greedy bottom-left fill
            double curX = sheetOrigin.X + sheetOffsetX + margin;
            // curX and curY are the lower-left corner for the next part. rowMaxH is the tallest
            // part in the current row and sets how far the next row steps up.
            double curY = sheetOrigin.Y + margin;
            double rowMaxH = 0;
            int placed = 0;
            double totalArea = 0;
            // sheetArea grows by one sheet each time a new sheet starts and is the denominator for
            // utilization.
            double sheetArea = sheetW * sheetH;

            // Parts fill a row left to right, largest boxes first. When a part would cross the
            // right margin, the row wraps upward; when it would cross the top margin, a new sheet
            // starts. Example on 1219×2438 with margin 15, gap 10 and parts 500 wide: x = 15, then
            // 525, then 1035 + 500 = 1535 > 1204, so the third part opens a new row.
            foreach (var (curve, bbox, attr) in profiles)
            {
                double pw = bbox.Diagonal.X; // profile width
                double ph = bbox.Diagonal.Y; // profile height
                // Utilization sums bounding-box areas, not true part areas, and every part adds
                // its box area.
                totalArea += pw * ph;

                // Check if fits in current row
                if (curX + pw > sheetOrigin.X + sheetOffsetX + sheetW - margin)
                {
                    // New row
                    curX = sheetOrigin.X + sheetOffsetX + margin;
                    // The row steps by its tallest part plus the gap, so shorter parts leave empty
                    // space above them.
                    curY += rowMaxH + gap;
                    rowMaxH = 0;
                }

                // Check if fits in current sheet
                if (curY + ph > sheetOrigin.Y + sheetH - margin)
                {
                    // New sheet
                    currentSheet++;
                    // Each new sheet sits sheetW + 50 to the right of the previous one, keeping
                    // the rectangles and labels apart.
                    sheetOffsetX += sheetW + 50; // 50mm gap between sheets
                    curX = sheetOrigin.X + sheetOffsetX + margin;
                    curY = sheetOrigin.Y + margin;
                    rowMaxH = 0;
                    sheetArea += sheetW * sheetH;
                    // Called after currentSheet and sheetOffsetX change, so the new rectangle and
                    // its "Sheet #" label use the new offset.
                    DrawSheet();
                }

                // Move profile: translate so bbox.Min moves to (curX, curY)
                var xform = Transform.Translation(new Vector3d(
                    curX - bbox.Min.X,
                    curY - bbox.Min.Y,
                    0));
                // The translation moves the box corner onto the cursor: a box starting at (200,
                // 80) placed at (15, 15) moves by (−185, −65).
                var movedCurve = curve.Duplicate() as Curve;
                // Duplicating a Curve yields a Curve, so the cast is not null; the selected
                // original is left unchanged and only the moved copy is added.
                movedCurve!.Transform(xform);
                doc.Objects.AddCurve(movedCurve, oaNested);

                // Part number label
                var tp = DimHelper.MakeText($"{placed+1}",
                    new Point3d(curX + pw/2, curY + ph/2, 0),
                    3, TextJustification.Center | TextJustification.Middle);
                // The part number is placed + 1 in sorted order, centred on the part's box.
                doc.Objects.AddText(tp, oaLabel);

                // The cursor advances by width plus gap. rowMaxH is updated after placement so
                // this part counts toward the row height.
                curX += pw + gap;
                rowMaxH = Math.Max(rowMaxH, ph);
                placed++;
            }

            // Utilization
            double util = sheetArea > 0 ? totalArea / sheetArea * 100 : 0;

            // Redraw once, after all sheets, parts and labels have been added.
            doc.Views.Redraw();

            RhinoApp.WriteLine($"╔═════════════════════════════════════╗");
            RhinoApp.WriteLine($"║         NESTING RESULT               ║");
            RhinoApp.WriteLine($"║  Khổ tôn : {sheetName,-24}║");
            // currentSheet is zero-based, hence +1.
            RhinoApp.WriteLine($"║  Số tờ   : {currentSheet+1,3}                          ║");
            RhinoApp.WriteLine($"║  Placed  : {placed,3} profiles                    ║");
            // Waste is 100 minus utilization. With two 1000×2000 sheets and 3000000 mm² of boxes,
            // utilization is 75.0% and waste is 25.0%.
            RhinoApp.WriteLine($"║  Utilization: {util,6:F1}%                  ║");
            RhinoApp.WriteLine($"║  Waste      : {100-util,6:F1}%                  ║");
            RhinoApp.WriteLine($"╚═════════════════════════════════════╝");

            return Result.Success;
        }
    }
}
