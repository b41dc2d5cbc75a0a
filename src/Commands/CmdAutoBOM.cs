using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace RhinoTool.Commands
{
    /// <summary>
    /// AutoBOM – Quét text/text dot có nhãn, trích xuất BOM (Bill of Materials)
    /// Giải quyết: Dữ liệu vật tư cho khách hàng, thuyết minh kỹ thuật
    ///
    /// Quy ước nhãn trong Rhino:
    ///   PNL-001, PNL-002     → Tấm panel
    ///   WP-A01, WP-A02       → Wall Panel
    ///   CP-001               → Ceiling Panel
    ///   FL-01                → Floor panel
    ///   ST-T01               → Stair tread
    ///   HR-H01               → Handrail
    /// </summary>
    public class CmdAutoBOM : Command
    {
        public override string EnglishName => "AutoBOM";

        /// <summary>
        /// Prefixes hợp lệ và phân loại item codes
        /// </summary>
        internal static readonly string[] ItemPrefixes = new[]
        {
            "PNL-",   // Panel
            "WP-",    // Wall Panel
            "CP-",    // Ceiling Panel
            "FL-",    // Floor Panel
            "ST-",    // Stair Tread
            "HR-",    // Handrail
            "RD-",    // Coping (笠木)
            "BD-",    // Bracket (胴縁)
            "CL-",    // Column/Post (支柱)
            "GS-",    // Gusset (ガセット)
        };

        /// <summary>
        /// Kiểm tra xem có dạng "CODE×N" (số lượng x): the last ×, x or X after the prefix with a
        /// whole number after it gives the code and N; otherwise the label is the code, once.
        /// </summary>
        internal static (string Code, int Qty) SplitQuantity(string label, string prefix)
        {
            int sep = label.LastIndexOfAny(new[] { '×', 'x', 'X' });
            return sep > prefix.Length && int.TryParse(label.Substring(sep + 1).Trim(), out int n)
                ? (label.Substring(0, sep).Trim(), n) : (label, 1);
        }

        /// <summary>
        /// Builds a BOM from text objects and text dots whose content starts with a known prefix,
        /// sums quantities per code, writes a UTF-8 CSV next to the file and prints a summary.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // ── Step 1: Collect all objects with text labels ──────────────
            List<string> labels = new List<string>();
            int bomLayer = doc.Layers.FindByFullPath("BOM", RhinoMath.UnsetIntIndex); // bảng BOMTable đã đặt, không đếm
            foreach (RhinoObject obj in doc.Objects)
            {
                if (obj.IsDeleted || obj.Attributes.LayerIndex == bomLayer) continue;

                // Kiểm tra TextObject
                var txt = obj as TextObject;
                if (txt != null)
                {
                    string content = txt.TextGeometry?.PlainText?.Trim();
                    if (!string.IsNullOrEmpty(content))
                        labels.Add(content);
                }

                // Kiểm tra TextDot
                var dot = obj.Geometry as TextDot;
                if (dot != null)
                {
                    string content = dot.Text?.Trim();
                    if (!string.IsNullOrEmpty(content))
                        labels.Add(content);
                }
            }

            // ── Step 2: Filter by prefix and count ───────────────────────
            Dictionary<string, int> bomData = new Dictionary<string, int>();

            foreach (string lbl in labels)
            {
                // Kiểm tra có match prefix không
                foreach (string prefix in ItemPrefixes)
                {
                    // Only the first matching prefix counts, because of the break below, so a
                    // label is never added twice.
                    if (lbl.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        var (normalized, qty) = SplitQuantity(lbl, prefix);

                        // Keys are case-sensitive, so "pnl-001" and "PNL-001" become separate rows
                        // even though prefix matching ignores case.
                        if (bomData.ContainsKey(normalized))
                            bomData[normalized] += qty;
                        else
                            bomData[normalized] = qty;
                        break;
                    }
                }
            }

            // With no matching labels, no file is written and the command fails.
            if (bomData.Count == 0)
            {
                RhinoApp.WriteLine("AutoBOM: Không tìm thấy item nào.");
                RhinoApp.WriteLine("  Cần label dạng: PNL-001, WP-A01, CP-002, FL-01...");
                return Result.Failure;
            }

            // ── Step 3: Write CSV and show BOM in command line ───────────
            string outputPath = string.IsNullOrEmpty(doc.Path)
                ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                : Path.GetDirectoryName(doc.Path);

            // A minute-level timestamp keeps separate runs apart; two runs in the same minute
            // overwrite each other.
            string bomFile = Path.Combine(outputPath,
                $"BOM_{Path.GetFileNameWithoutExtension(doc.Name ?? "Untitled")}_{DateTime.Now:yyyyMMdd_HHmm}.csv");

            // Build CSV
            StringBuilder csv = new StringBuilder();
            csv.AppendLine("No.,品番 (Item No.),品名 (Item Name),数量 (Qty),材質 (Material),板厚 (Thickness),表面処理 (Finish),備考 (Remarks)");

            int row = 1;
            // Ordinal key order gives stable row numbers; the console table below uses the same
            // order.
            foreach (var kv in bomData.OrderBy(x => x.Key))
            {
                // Looks up the prefix again from the normalized code to pick name, material,
                // thickness and finish; PNL- is the fallback.
                string prefix = "PNL-";
                foreach (string p in ItemPrefixes)
                    if (kv.Key.StartsWith(p, StringComparison.OrdinalIgnoreCase)) { prefix = p; break; }

                string itemName  = GetItemName(prefix);
                string material  = GetDefaultMaterial(prefix);
                string thickness = GetDefaultThickness(prefix);
                string finish    = GetDefaultFinish(prefix);

                // Fields are not quoted, so a code containing a comma would shift the columns.
                csv.AppendLine($"{row},{kv.Key},{itemName},{kv.Value},{material},{thickness},{finish},");
                row++;
            }

            csv.AppendLine("");
            csv.AppendLine($"作成日 (Created):,{DateTime.Now:yyyy-MM-dd HH:mm}");
            csv.AppendLine($"図面番号 (Drawing No.):,{Path.GetFileNameWithoutExtension(doc.Name ?? "")}");
            csv.AppendLine($"合計点数 (Total Items):,{bomData.Values.Sum(v => v)}");

            // UTF-8 with a byte-order mark, so the Japanese headers can be read in spreadsheet
            // tools.
            File.WriteAllText(bomFile, csv.ToString(), Encoding.UTF8);

            // Hiển thị tóm tắt
            RhinoApp.WriteLine("╔════════════════════════════════════════════╗");
            RhinoApp.WriteLine("║                AUTO BOM                     ║");
            RhinoApp.WriteLine("╠═══╦══════════════╦═════╦══════════╦════════╣");
            RhinoApp.WriteLine("║No.║ Item         ║ Qty ║ Material ║Remarks ║");
            RhinoApp.WriteLine("╠═══╬══════════════╬═════╬══════════╬════════╣");

            int r = 1;
            foreach (var kv in bomData.OrderBy(x => x.Key))
                RhinoApp.WriteLine($"║{r++,3}║ {kv.Key,-12} ║ {kv.Value,3} ║          ║        ║");

            RhinoApp.WriteLine("╠═══╩══════════════╩═════╩══════════╩════════╣");
            RhinoApp.WriteLine($"║ TOTAL: {bomData.Values.Sum(v => v)} items → {Path.GetFileName(bomFile)}");
            RhinoApp.WriteLine("╚═════════════════════════════════════════════╝");

            return Result.Success;
        }

        /// <summary>
        /// Maps an exact prefix string; the value is the ItemPrefixes entry, so the case matches
        /// the table.
        /// </summary>
        private string GetItemName(string prefix)
        {
            return prefix switch
            {
                "PNL-" => "パネル Panel",
                "WP-"  => "壁パネル Wall Panel",
                "CP-"  => "天井パネル Ceiling Panel",
                "FL-"  => "床パネル Floor Panel",
                "ST-"  => "段板 Stair Tread",
                "HR-"  => "手摺 Handrail",
                "RD-"  => "笠木 Coping",
                "BD-"  => "胴縁 Bracket",
                "CL-"  => "支柱 Column",
                "GS-"  => "ガセット Gusset",
                _      => "部品 Part"
            };
        }

        private string GetDefaultMaterial(string prefix)
        {
            // Materials: SPCC (Cold Rolled Steel) / SUS304
            return prefix == "HR-" || prefix == "CL-" ? "SUS304" : "SPCC";
        }

        private string GetDefaultThickness(string prefix)
        {
            return prefix == "CL-" ? "□-60×60×3.0" : "t=1.5";
        }

        private string GetDefaultFinish(string prefix)
        {
            if (prefix == "WP-" || prefix == "CP-")
                return "ヘアライン";
            return "メラミン焼付";
        }
    }
}
