/*
 * Exports the drawing to PDF using one of ten fixed presets, each pairing a paper size, a scale
 * and a colour mode. The user picks a preset by its listed number. A file name is built from the
 * document name, the preset and the current time, and everything is passed to the Print command as
 * a script. The ScriptRunner style lets the command call RunScript.
 */
using System;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoTool.Commands
{
    /// <summary>
    /// PrintPreset — Export PDF theo preset (A4/A3/A2/A1/A0 × tỉ lệ × có màu/B&W).
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class CmdPrintPreset : Command
    {
        public override string EnglishName => "PrintPreset";

        /// <summary>
        /// Each preset holds four values. The label is shown in the list. The suffix is the paper
        /// size, used both in the script and in the file name. The scale is the denominator of
        /// 1:scale. The colour string is passed as-is to _ColorMode and turned into a CLR or BW
        /// file tag.
        /// </summary>
        static readonly (string label, string suffix, int scale, string color)[] Presets =
        {
            ("A4  1:20  Color",    "A4",       20,  "Color"),
            ("A4  1:50  BW",       "A4",       50,  "BlackAndWhite"),
            ("A3  1:50  Color",    "A3",       50,  "Color"),
            ("A3  1:100 Color",    "A3",       100, "Color"),
            ("A3  1:100 BW",       "A3",       100, "BlackAndWhite"),
            ("A2  1:50  Color",    "A2",       50,  "Color"),
            ("A1  1:100 Color",    "A1",       100, "Color"),
            ("A1  1:100 BW",       "A1",       100, "BlackAndWhite"),
            ("A0  1:100 Color",    "A0",       100, "Color"),
            ("A0  1:200 BW",       "A0",       200, "BlackAndWhite"),
        };

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Hiển thị preset list
            RhinoApp.WriteLine("=== PRINT PRESET ===");
            for (int i = 0; i < Presets.Length; i++)
                RhinoApp.WriteLine($"  [{i+1:D2}] {Presets[i].label}");

            var gp = new GetInteger();
            gp.SetCommandPrompt($"Chọn preset (1-{Presets.Length})");
            // Both limits are inclusive, so the input is 1 to Presets.Length and Number() − 1
            // always indexes the array.
            gp.SetLowerLimit(1, false);
            gp.SetUpperLimit(Presets.Length, false);
            // The default of 3 selects "A3 1:50 Color".
            gp.SetDefaultInteger(3);
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();

            var (label, suffix, scale, color) = Presets[gp.Number() - 1];

            string dir  = string.IsNullOrEmpty(doc.Path)
                ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                : Path.GetDirectoryName(doc.Path)!;
            // An unnamed document falls back to "Drawing". Any extension is stripped.
            string baseN = Path.GetFileNameWithoutExtension(doc.Name ?? "Drawing");
            // The name ends in a yyyyMMdd_HHmm stamp, so runs in different minutes get different
            // names.
            string fn   = Path.Combine(dir,
                $"{baseN}_{suffix}_1-{scale}_{(color=="Color"?"CLR":"BW")}_{DateTime.Now:yyyyMMdd_HHmm}.pdf");

            // The file path is quoted so spaces in folder names survive the script parser. The
            // false argument runs the script without echoing it.
            RhinoApp.RunScript(
                $"_-Print Printer=\"RhinoPDF\" _PaperSize={suffix} _Scale=1:{scale} _ColorMode={color} _Filename=\"{fn}\" _Enter", false);

            RhinoApp.WriteLine($"PrintPreset: [{label}] → {Path.GetFileName(fn)}");
            return Result.Success;
        }
    }
}
