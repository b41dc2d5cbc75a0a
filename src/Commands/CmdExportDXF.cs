/*
 * Writes DXF files to the document's folder, or to the Desktop for an unsaved document, by
 * selecting objects and running Rhino's scripted -Export command once for each file. There are
 * three modes: the whole document in one file, one file for each non-empty layer, or objects the
 * user picks. Every export clears the selection before and after itself, because -Export writes
 * only what is selected. The ScriptRunner style lets this command run another command through
 * RunScript. File names combine the document name, an optional layer name or SELECTED tag, and the
 * current date, so a second run on the same day produces the same names.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.IO;

namespace RhinoTool.Commands
{
    /// <summary>
    /// ExportDXF – Xuất DXF: tất cả layers, từng layer riêng, hoặc objects được chọn
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class CmdExportDXF : Command
    {
        public override string EnglishName => "ExportDXF";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Xác định thư mục xuất
            string outputPath = string.IsNullOrEmpty(doc.Path)
                ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                : Path.GetDirectoryName(doc.Path);

            // Menu lựa chọn mode export
            GetOption go = new GetOption();
            go.SetCommandPrompt("Export DXF theo:");
            int idxAllLayers  = go.AddOption("AllLayers_OneFile");
            int idxEachLayer  = go.AddOption("EachLayer_SeparateFile");
            int idxSelected   = go.AddOption("SelectedObjects");
            go.Get();
            if (go.CommandResult() != Rhino.Commands.Result.Success)
                return go.CommandResult();

            // Chọn DXF Version
            GetOption goVersion = new GetOption();
            goVersion.SetCommandPrompt("DXF Version:");
            goVersion.AddOption("R14_AutoCAD14");
            goVersion.AddOption("DXF2000");
            goVersion.AddOption("DXF2010");
            goVersion.Get();

            // The export mode comes from the first prompt, whose result has already been checked
            // for success.
            int optMode = go.Option().Index;
            // Counts files, adding one after each RunScript call whether or not the script
            // produced a file.
            int exported = 0;

            if (optMode == idxAllLayers)
            {
                string fileName = Path.Combine(outputPath,
                    $"{Path.GetFileNameWithoutExtension(doc.Name ?? "Drawing")}_{DateTime.Now:yyyyMMdd}.dxf");

                // Export tất cả objects từ Tất cả layers vào 1 file DXF
                doc.Objects.UnselectAll();
                // Every object in the document table is selected, so this one file covers all
                // layers.
                foreach (RhinoObject obj in doc.Objects)
                    doc.Objects.Select(obj.Id, true);

                // The path is quoted so that spaces in folder or document names stay a single
                // script argument, and _Enter accepts the export options without further prompts.
                RhinoApp.RunScript($"_-Export \"{fileName}\" _Enter", false);
                doc.Objects.UnselectAll();

                exported++;
                RhinoApp.WriteLine($"ExportDXF → {Path.GetFileName(fileName)}");
            }
            else if (optMode == idxEachLayer)
            {
                // Export TỪNG layer thành file riêng
                for (int i = 0; i < doc.Layers.Count; i++)
                {
                    // Deleted layers still hold an index in the table, so they are skipped
                    // explicitly.
                    if (doc.Layers[i].IsDeleted) continue;

                    RhinoObject[] objsOnLayer = doc.Objects.FindByLayer(doc.Layers[i]);
                    // Layers that have no objects produce no file and are not counted.
                    if (objsOnLayer == null || objsOnLayer.Length == 0) continue;

                    // Slashes and double quotes are replaced so that a layer name cannot add path
                    // segments or close the quoted script argument. For example, "A/B" becomes
                    // "A_B".
                    string safeName = doc.Layers[i].Name.Replace("/", "_").Replace("\\", "_").Replace("\"", "_");
                    string fileName = Path.Combine(outputPath,
                        $"{Path.GetFileNameWithoutExtension(doc.Name ?? "Drawing")}_{safeName}_{DateTime.Now:yyyyMMdd}.dxf");

                    // Clearing the selection first keeps objects from the previous layer out of
                    // this layer's file.
                    doc.Objects.UnselectAll();
                    foreach (RhinoObject obj in objsOnLayer)
                        doc.Objects.Select(obj.Id, true);

                    RhinoApp.RunScript($"_-Export \"{fileName}\" _Enter", false);
                    doc.Objects.UnselectAll();

                    exported++;
                    RhinoApp.WriteLine($"  Layer [{doc.Layers[i].Name}] → {Path.GetFileName(fileName)}");
                }
            }
            else
            {
                // Export SELECTED objects
                GetObject go2 = new GetObject();
                go2.SetCommandPrompt("Chọn objects để export DXF");
                go2.EnablePreSelect(true, true);
                // Accepts one or more objects with no upper limit, and objects that were already
                // selected count as the pick.
                go2.GetMultiple(1, 0);
                if (go2.CommandResult() != Rhino.Commands.Result.Success)
                    return go2.CommandResult();

                string fileName = Path.Combine(outputPath,
                    $"{Path.GetFileNameWithoutExtension(doc.Name ?? "Drawing")}_SELECTED_{DateTime.Now:yyyyMMdd}.dxf");

                doc.Objects.UnselectAll();
                // Each picked reference is reselected by its object id, so the pick becomes
                // exactly the selection that -Export writes.
                foreach (ObjRef objRef in go2.Objects())
                    doc.Objects.Select(objRef.ObjectId, true);

                RhinoApp.RunScript($"_-Export \"{fileName}\" _Enter", false);
                doc.Objects.UnselectAll();

                exported++;
                RhinoApp.WriteLine($"ExportDXF → {Path.GetFileName(fileName)}");
            }

            // The number of files is reported together with the folder they were written to.
            RhinoApp.WriteLine($"ExportDXF: Xuất {exported} file(s) → {outputPath}");
            return Result.Success;
        }
    }
}
