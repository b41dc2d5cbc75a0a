using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.IO;

namespace RhinoTool.Commands
{
    /// <summary>
    /// ExportPDF – Xuất PDF đóng gói hồ sơ kỹ thuật
    /// Giải quyết: Đóng gói thiết kế đi Site, chốt hồ sơ CAD cuối cùng
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class CmdExportPDF : Command
    {
        public override string EnglishName => "ExportPDF";

        /// <summary>
        /// Paper size, colour mode and the file name all go to the print script and the message.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Chọn paper size
            GetOption go = new GetOption();
            go.SetCommandPrompt("Paper size:");
            int idxA4  = go.AddOption("A4");
            int idxA3  = go.AddOption("A3");
            int idxA2  = go.AddOption("A2");
            int idxA1  = go.AddOption("A1");
            int idxA0  = go.AddOption("A0");
            go.Get();

            // When the prompt is cancelled, Option() is null, so the null-conditional checks fall
            // through to A3.
            string paperSize = "A3"; // default
            if (go.Option()?.Index == idxA4) paperSize = "A4";
            else if (go.Option()?.Index == idxA3) paperSize = "A3";
            else if (go.Option()?.Index == idxA2) paperSize = "A2";
            else if (go.Option()?.Index == idxA1) paperSize = "A1";
            else if (go.Option()?.Index == idxA0) paperSize = "A0";

            // Chọn màu hoặc đen trắng
            GetOption goColor = new GetOption();
            goColor.SetCommandPrompt("In màu hay đen trắng?");
            goColor.AddOption("Color");
            int idxBW = goColor.AddOption("BlackWhite");
            goColor.Get();

            // Cancelling this prompt also gives a null option, which means colour.
            bool blackWhite = goColor.Option()?.Index == idxBW;
            string colorSuffix = blackWhite ? "BW" : "CLR";

            // Xây dựng path với khổ giấy
            string outputFile = Path.Combine(
                string.IsNullOrEmpty(doc.Path)
                    ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    : Path.GetDirectoryName(doc.Path),
                $"{Path.GetFileNameWithoutExtension(doc.Name ?? "Drawing")}_{paperSize}_{colorSuffix}_{DateTime.Now:yyyyMMdd_HHmm}.pdf");

            string colorMode = blackWhite ? "BlackAndWhite" : "Color";

            // Xuất PDF trực tiếp qua _Print command (Rhino in PDF mode)
            RhinoApp.RunScript($"_-Print Printer=\"RhinoPDF\" _PaperSize={paperSize} _ColorMode={colorMode} _Filename=\"{outputFile}\" _Enter", false);

            RhinoApp.WriteLine($"ExportPDF: [{paperSize}] [{colorSuffix}] → {Path.GetFileName(outputFile)}");
            return Result.Success;
        }
    }
}
