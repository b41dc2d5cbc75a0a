/*
 * Reports nesting usage by summing the areas of closed curves on two layers: SHEET_BOUNDARY for
 * sheets and NESTED_PROFILES for placed parts. It prints counts, areas, utilization and waste as a
 * table on the command line. It then offers to save the same figures as a CSV file, either next to
 * the saved document or on the desktop when the document is unsaved. Areas are divided by 1e6 and
 * labelled m², a conversion that holds for millimetre models.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoTool.Commands
{
    /// <summary>
    /// NestReport — Tính stats sau nesting: số tờ, diện tích profile, waste %.
    /// Xuất ra Rhino command line + file CSV tóm tắt.
    /// </summary>
    public class CmdNestReport : Command
    {
        public override string EnglishName => "NestReport";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Đếm sheet objects (trên layer SHEET_BOUNDARY)
            int shIdx = doc.Layers.FindByFullPath("SHEET_BOUNDARY", RhinoMath.UnsetIntIndex);
            var sheetObjs = shIdx >= 0 ? doc.Objects.FindByLayer(doc.Layers[shIdx]) : Array.Empty<RhinoObject>();
            double totalSheetArea = 0;
            int totalSheets = 0;

            foreach (var obj in sheetObjs)
            {
                // Deleted objects are skipped so they add neither area nor count.
                if (obj.IsDeleted) continue;
                var geo = obj.Geometry as Curve;
                // Only closed curves count, one sheet per curve. Open curves and non-curve objects
                // are ignored.
                if (geo != null && geo.IsClosed)
                {
                    // When the area computation returns null, that curve is left out of both the
                    // sum and the count.
                    var r = Rhino.Geometry.AreaMassProperties.Compute(geo);
                    if (r != null) { totalSheetArea += r.Area; totalSheets++; }
                }
            }

            // Đếm profile objects trên layer NESTED_PROFILES
            int profIdx = doc.Layers.FindByFullPath("NESTED_PROFILES", RhinoMath.UnsetIntIndex);
            double totalProfArea = 0;
            int totalProfiles = 0;
            if (profIdx >= 0)
            {
                // Profiles are counted the same way as sheets. A null result from the layer lookup
                // is treated as an empty list.
                foreach (var obj in doc.Objects.FindByLayer(doc.Layers[profIdx]) ?? Array.Empty<RhinoObject>())
                {
                    if (obj.IsDeleted) continue;
                    var geo = obj.Geometry as Curve;
                    if (geo != null && geo.IsClosed)
                    {
                        var r = Rhino.Geometry.AreaMassProperties.Compute(geo);
                        if (r != null) { totalProfArea += r.Area; totalProfiles++; }
                    }
                }
            }

            // Utilization is profile area over sheet area, in percent. For example, 2.4 m² of
            // profiles on 3.0 m² of sheet gives 80.00% utilization, 20.00% waste and 0.6 m² waste
            // area. With no sheet area, utilization is 0 and waste is 100% even when profiles
            // exist.
            double utilization = totalSheetArea > 0 ? totalProfArea / totalSheetArea * 100.0 : 0;
            // Waste area is a plain difference and goes negative when the profile area exceeds the
            // sheet area.
            double wasteArea = totalSheetArea - totalProfArea;
            double wastePct = 100.0 - utilization;

            RhinoApp.WriteLine("╔══════════════════════════════════════════╗");
            RhinoApp.WriteLine("║          NESTING REPORT                   ║");
            RhinoApp.WriteLine("╠══════════════════════════════════════════╣");
            // The alignment widths pad the values inside the box-drawing frame. Decimals here
            // follow the current culture.
            RhinoApp.WriteLine($"║  Số tờ tôn      : {totalSheets,4}                  ║");
            RhinoApp.WriteLine($"║  Sheet area     : {totalSheetArea/1e6,10:F4} m²         ║");
            RhinoApp.WriteLine($"║  Profiles placed: {totalProfiles,4}                  ║");
            RhinoApp.WriteLine($"║  Profile area   : {totalProfArea/1e6,10:F4} m²         ║");
            RhinoApp.WriteLine($"║  Waste area     : {wasteArea/1e6,10:F4} m²         ║");
            RhinoApp.WriteLine("╠══════════════════════════════════════════╣");
            RhinoApp.WriteLine($"║  ✓ Utilization  : {utilization,7:F2}%                ║");
            RhinoApp.WriteLine($"║  ✗ Waste        : {wastePct,7:F2}%                ║");
            RhinoApp.WriteLine("╚══════════════════════════════════════════╝");

            // Hỏi có export CSV không
            var gOpt = new GetOption();
            gOpt.SetCommandPrompt("Export báo cáo ra CSV?");
            int optY = gOpt.AddOption("Yes");
            gOpt.AddOption("No");
            gOpt.Get();
            // Option() is null when nothing is chosen. The null-conditional comparison then fails,
            // so no file is written.
            if (gOpt.Option()?.Index == optY)
            {
                string dir = string.IsNullOrEmpty(doc.Path)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    : Path.GetDirectoryName(doc.Path)!;
                // The file name carries a stamp to the minute, so a second export in the same
                // minute overwrites the first.
                string fn = Path.Combine(dir, $"NestReport_{DateTime.Now:yyyyMMdd_HHmm}.csv");
                var csv = new StringBuilder();
                csv.AppendLine("Item,Value,Unit");
                csv.AppendLine($"Sheets,{totalSheets},pcs");
                // Decimal rows are formatted with the invariant culture. The integer rows and the
                // date row use the current culture.
                csv.AppendLine(CultureInfo.InvariantCulture, $"Sheet Area,{totalSheetArea/1e6:F4},m²");
                csv.AppendLine($"Profiles Placed,{totalProfiles},pcs");
                csv.AppendLine(CultureInfo.InvariantCulture, $"Profile Area,{totalProfArea/1e6:F4},m²");
                csv.AppendLine(CultureInfo.InvariantCulture, $"Waste Area,{wasteArea/1e6:F4},m²");
                csv.AppendLine(CultureInfo.InvariantCulture, $"Utilization,{utilization:F2},%");
                csv.AppendLine(CultureInfo.InvariantCulture, $"Waste,{wastePct:F2},%");
                csv.AppendLine($"Report Date,{DateTime.Now:yyyy-MM-dd HH:mm},");
                // The values are written with a point as the decimal mark, so it never clashes
                // with the CSV separator.
                File.WriteAllText(fn, csv.ToString(), Encoding.UTF8);
                RhinoApp.WriteLine($"NestReport → {Path.GetFileName(fn)}");
            }

            return Result.Success;
        }
    }
}
