/*
 * Four Rhino commands that report on and edit a document through command-line prompts. CountObj
 * tallies every object by type and by layer name and prints both tables. RenameBlock does
 * find-and-replace on block definition names, and InsertBlock places instances of a chosen
 * definition at picked points. MacroRun lists a static table of script strings and either runs one
 * or edits it. Each command asks its questions in a fixed order and returns as soon as a key
 * prompt does not succeed, and the block commands pass over definitions whose IsDeleted flag is
 * set.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace RhinoTool.Commands;

// ─── OBJECT COUNTER ──────────────────────────────────────────────
public class CmdCountObj : Command
{
    public override string EnglishName => "CountObj";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // Both tallies are keyed by name, so two layers that share a name fold into one row, and
        // each object type appears once whatever its count.
        var typeCounts  = new Dictionary<string, int>();
        var layerCounts = new Dictionary<string, int>();

        foreach (var obj in doc.Objects)
        {
            string type  = obj.ObjectType.ToString();
            // The layer is looked up through the object's layer index into the document layer
            // table, and only its Name is kept.
            string layer = doc.Layers[obj.Attributes.LayerIndex].Name;

            if (typeCounts.ContainsKey(type)) typeCounts[type]++;
            else typeCounts[type] = 1;

            if (layerCounts.ContainsKey(layer)) layerCounts[layer]++;
            else layerCounts[layer] = 1;
        }

        RhinoApp.WriteLine("╔══════════════════════════════════════╗");
        RhinoApp.WriteLine("║        OBJECT COUNT BY TYPE           ║");
        RhinoApp.WriteLine("╠══════════════════════════════════════╣");

        // Rows are sorted by count, highest first. The -22 and 5 widths left-align names and
        // right-align counts, and a name longer than 22 characters pushes the right border out.
        foreach (var kv in typeCounts.OrderByDescending(x => x.Value))
            RhinoApp.WriteLine($"║  {kv.Key,-22} : {kv.Value,5}       ║");

        RhinoApp.WriteLine("╠══════════════════════════════════════╣");
        // Every object adds one to exactly one type entry, so this sum equals the number of
        // objects the loop visited.
        RhinoApp.WriteLine($"║  TOTAL : {typeCounts.Values.Sum(),5}                     ║");
        RhinoApp.WriteLine("╠══════════════════════════════════════╣");
        RhinoApp.WriteLine("║        BY LAYER                       ║");
        RhinoApp.WriteLine("╠══════════════════════════════════════╣");

        foreach (var kv in layerCounts.OrderByDescending(x => x.Value))
            RhinoApp.WriteLine($"║  {kv.Key,-22} : {kv.Value,5}       ║");

        RhinoApp.WriteLine("╚══════════════════════════════════════╝");
        return Result.Success;
    }
}

// ─── BLOCK RENAMER ───────────────────────────────────────────────
public class CmdRenameBlock : Command
{
    public override string EnglishName => "RenameBlock";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var idefs = doc.InstanceDefinitions;
        if (idefs.Count == 0)
        {
            RhinoApp.WriteLine("RenameBlock: Không có block nào trong file.");
            return Result.Success;
        }

        RhinoApp.WriteLine("=== BLOCKS ===");
        // The bracketed number is the raw definition table index, so the list has gaps where
        // deleted definitions are skipped.
        for (int i = 0; i < idefs.Count; i++)
        {
            var d = idefs[i];
            if (!d.IsDeleted)
                RhinoApp.WriteLine($"  [{i}] {d.Name}");
        }

        var goFind = new GetString();
        goFind.SetCommandPrompt("Tìm text trong tên block (Find)");
        goFind.Get();
        if (goFind.CommandResult() != Result.Success) return goFind.CommandResult();

        var goReplace = new GetString();
        goReplace.SetCommandPrompt("Thay thế bằng (Replace with)");
        goReplace.AcceptNothing(true);
        goReplace.Get();
        // Only an explicit cancel stops here; any other non-success result falls through to the
        // empty replacement below.
        if (goReplace.CommandResult() == Result.Cancel) return Result.Cancel;
        // Pressing Enter at the replace prompt replaces with an empty string, so the find text is
        // removed from the names.
        string replace = goReplace.CommandResult() == Result.Success ? goReplace.StringResult() : "";

        string find = goFind.StringResult();
        int count = 0;

        // Contains and Replace compare ordinally and case-sensitively, and Replace changes every
        // occurrence: with find "A" and replace "B", a block named "A_A" becomes "B_B".
        for (int i = 0; i < idefs.Count; i++)
        {
            var d = idefs[i];
            if (d.IsDeleted) continue;
            if (d.Name.Contains(find))
            {
                string oldName = d.Name;
                string newName = oldName.Replace(find, replace);
                // Modify keeps the existing description and changes only the name; the final true
                // asks for a quiet change.
                idefs.Modify(i, newName, d.Description, true);
                RhinoApp.WriteLine($"  Đổi: [{oldName}] → [{newName}]");
                count++;
            }
        }

        RhinoApp.WriteLine($"RenameBlock: Đổi tên {count} blocks.");
        return Result.Success;
    }
}

// ─── INSERT BLOCK ────────────────────────────────────────────────
public class CmdInsertBlock : Command
{
    public override string EnglishName => "InsertBlock";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var idefs = doc.InstanceDefinitions;
        if (idefs.Count == 0)
        {
            RhinoApp.WriteLine("InsertBlock: Không có block nào. Hãy tạo block trước.");
            return Result.Success;
        }

        RhinoApp.WriteLine("=== BLOCK LIBRARY ===");
        // Each entry pairs the definition table index with its name. Deleted definitions are left
        // out, so menu numbers run from 1 to Count with no gaps: with definitions 0, 1 (deleted)
        // and 2, menu item 2 maps to table index 2.
        var blockList = new List<(int Index, string Name)>();

        for (int i = 0; i < idefs.Count; i++)
        {
            var d = idefs[i];
            if (!d.IsDeleted)
            {
                blockList.Add((i, d.Name));
                RhinoApp.WriteLine($"  [{blockList.Count}] {d.Name}  ({d.ObjectCount} objs)");
            }
        }

        var goSel = new GetInteger();
        goSel.SetCommandPrompt($"Chọn block để chèn (1-{blockList.Count})");
        // The inclusive limits keep the chosen number inside the menu, so Number() - 1 below is
        // always a valid list position.
        goSel.SetLowerLimit(1, false);
        goSel.SetUpperLimit(blockList.Count, false);
        goSel.Get();
        if (goSel.CommandResult() != Result.Success) return goSel.CommandResult();

        int blockIdx  = blockList[goSel.Number() - 1].Index;
        string blockName = blockList[goSel.Number() - 1].Name;

        var goScale = new GetNumber();
        goScale.SetCommandPrompt("Scale (1.0 = giữ nguyên)");
        goScale.SetDefaultNumber(1.0);
        goScale.Get();
        // A skipped or cancelled scale prompt falls back to 1.0, so insertion goes on at full
        // size.
        double scale = goScale.CommandResult() == Result.Success ? goScale.Number() : 1.0;

        int inserted = 0;
        while (true)
        {
            var gpt = new GetPoint();
            gpt.SetCommandPrompt($"Điểm chèn [{blockName}] #{inserted + 1} (Enter kết thúc)");
            gpt.AcceptNothing(true);
            gpt.Get();

            // Enter ends the loop normally, and any other non-success such as a cancel also ends
            // it; instances placed so far are kept.
            if (gpt.CommandResult() == Result.Nothing) break;
            if (gpt.CommandResult() != Result.Success) break;

            var pt = gpt.Point();
            var xform = Transform.Scale(pt, scale);
            var xform2 = Transform.Translation(pt - Point3d.Origin);
            // xform * xform2 applies the translation first and then scales about the picked point.
            // A definition point at (1,0,0) with pick (10,0,0) and scale 2 moves to (11,0,0), then
            // to (12,0,0).
            doc.Objects.AddInstanceObject(blockIdx, xform * xform2);
            inserted++;
        }

        doc.Views.Redraw();
        RhinoApp.WriteLine($"InsertBlock: Chèn {inserted}× [{blockName}]");
        return Result.Success;
    }
}

// ─── MACRO RUNNER ────────────────────────────────────────────────
[CommandStyle(Style.ScriptRunner)]
public class CmdMacroRun : Command
{
    public override string EnglishName => "MacroRun";

    // Custom macros defined by user
    private static readonly Dictionary<string, string> MacroStore = new()
    {
        { "Macro1", "_SelAll _-Properties _Layer OUTLINE _Enter _Enter" },
        { "Macro2", "_ZoomExtents" },
        { "Macro3", "_-Layer _On * _Enter" },
        { "Macro4", "_SelNone" },
        { "Macro5", "" },
    };

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        RhinoApp.WriteLine("=== MACRO LIST ===");
        // The keys are captured once, so the printed numbers, the prompt limits and the lookups
        // below all follow the same order within a run.
        var keys = MacroStore.Keys.ToList();
        for (int i = 0; i < keys.Count; i++)
            RhinoApp.WriteLine($"  [{i+1}] {keys[i]}: {MacroStore[keys[i]]}");
        RhinoApp.WriteLine("  [0] Thêm / Sửa macro");

        var goNum = new GetInteger();
        goNum.SetCommandPrompt($"Chạy macro (1-{keys.Count}) hoặc 0=sửa");
        goNum.SetLowerLimit(0, false);
        goNum.SetUpperLimit(keys.Count, false);
        goNum.Get();
        if (goNum.CommandResult() != Result.Success) return goNum.CommandResult();

        // Choosing 0 switches to editing; any other accepted number picks a macro to run.
        if (goNum.Number() == 0)
        {
            var goKey = new GetInteger();
            goKey.SetCommandPrompt("Số macro muốn sửa (1-5)");
            goKey.SetLowerLimit(1, false);
            // The upper limit is the number of keys in MacroStore, so keys[n-1] stays in range.
            goKey.SetUpperLimit(keys.Count, false);
            goKey.Get();
            if (goKey.CommandResult() != Result.Success) return goKey.CommandResult();

            string key = keys[goKey.Number() - 1];
            var goScript = new GetString();
            goScript.SetCommandPrompt($"Nhập lệnh mới cho [{key}]");
            // The current script is offered as the default, so pressing Enter leaves it as it was.
            goScript.SetDefaultString(MacroStore[key]);
            goScript.Get();
            if (goScript.CommandResult() == Result.Success)
            {
                MacroStore[key] = goScript.StringResult();
                RhinoApp.WriteLine($"MacroRun: Đã lưu [{key}] = {goScript.StringResult()}");
            }
        }
        else
        {
            string key = keys[goNum.Number() - 1];
            string script = MacroStore[key];
            // Blank or whitespace-only scripts are reported and never passed to RunScript.
            if (string.IsNullOrWhiteSpace(script))
            {
                RhinoApp.WriteLine($"MacroRun: [{key}] chưa có script.");
                return Result.Success;
            }
            // The false argument asks RunScript not to echo the script; the ScriptRunner style on
            // the class is what lets a command call RunScript.
            RhinoApp.RunScript(script, false);
            RhinoApp.WriteLine($"MacroRun: Chạy [{key}]");
        }

        return Result.Success;
    }
}
