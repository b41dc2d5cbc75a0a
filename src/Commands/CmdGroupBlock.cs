/*
 * Two commands that reorganise a selection. GroupFast either puts the selected objects into one
 * new named group or strips them out of every group they belong to. BlockFast turns the selection
 * into a block definition and swaps the originals for one instance of it. Both accept preselected
 * objects and stop at the first prompt that does not succeed. BlockFast stores the geometry
 * relative to a picked base point and then places the instance back at that point, so the objects
 * appear unmoved.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoTool.Commands;

// ─── GROUP MANAGER ───────────────────────────────────────────────
public class CmdGroupFast : Command
{
    public override string EnglishName => "GroupFast";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var go = new GetOption();
        go.SetCommandPrompt("Group hoặc Ungroup?");
        // AddOption returns the index of the option it added; that index is kept so the chosen
        // branch can be identified after the selection prompt.
        int iGroup = go.AddOption("Group");
        go.AddOption("Ungroup");
        go.Get();
        if (go.CommandResult() != Result.Success) return go.CommandResult();

        var goSel = new GetObject();
        goSel.SetCommandPrompt("Chọn objects");
        goSel.EnablePreSelect(true, true);
        // GetMultiple(1, 0) requires at least one object and sets no upper bound.
        goSel.GetMultiple(1, 0);
        if (goSel.CommandResult() != Result.Success) return goSel.CommandResult();

        if (go.Option().Index == iGroup)
        {
            // Get group name
            var goName = new GetString();
            goName.SetCommandPrompt("Tên group (Enter=tự động)");
            goName.SetDefaultString($"Group_{DateTime.Now:HHmmss}");
            goName.AcceptNothing(true);
            goName.Get();
            // Any non-success at the name prompt, whether Enter or cancel, falls back to a fresh
            // time-based name, so the group is still created.
            string name = goName.CommandResult() == Result.Success ? goName.StringResult() : $"Group_{DateTime.Now:HHmmss}";

            var ids = goSel.Objects().Select(r => r.ObjectId).ToArray();
            doc.Groups.Add(name, ids);
            RhinoApp.WriteLine($"GroupFast: Tạo group [{name}] với {ids.Length} objects.");
        }
        else
        {
            foreach (var objRef in goSel.Objects())
            {
                var obj = objRef.Object();
                // Walking from the last membership down keeps gc valid while each removal shortens
                // the list that GetGroupList reads again on every pass.
                for (int gc = obj.Attributes.GroupCount - 1; gc >= 0; gc--)
                    obj.Attributes.RemoveFromGroup(obj.Attributes.GetGroupList()[gc]);
                // The attribute edits affect only this object's copy until CommitChanges writes
                // them back to the document.
                obj.CommitChanges();
            }
            RhinoApp.WriteLine($"GroupFast: Ungroup {goSel.ObjectCount} objects.");
        }

        doc.Views.Redraw();
        return Result.Success;
    }
}

// ─── BLOCK CREATOR ───────────────────────────────────────────────
public class CmdBlockFast : Command
{
    public override string EnglishName => "BlockFast";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var goSel = new GetObject();
        goSel.SetCommandPrompt("Chọn objects để tạo block");
        goSel.EnablePreSelect(true, true);
        goSel.GetMultiple(1, 0);
        if (goSel.CommandResult() != Result.Success) return goSel.CommandResult();

        var goName = new GetString();
        goName.SetCommandPrompt("Tên block");
        goName.SetDefaultString($"Block_{DateTime.Now:HHmmss}");
        goName.Get();
        if (goName.CommandResult() != Result.Success) return goName.CommandResult();
        string blockName = goName.StringResult();

        // Pick insertion point
        var goPt = new GetPoint();
        goPt.SetCommandPrompt("Điểm gốc của block (insertion point)");
        goPt.Get();
        if (goPt.CommandResult() != Result.Success) return goPt.CommandResult();
        Point3d basePt = goPt.Point();

        var geos  = new List<GeometryBase>();
        var attrs = new List<ObjectAttributes>();

        foreach (var objRef in goSel.Objects())
        {
            var g = objRef.Geometry();
            if (g == null) continue;
            var dup = g.Duplicate();
            // Shifting by origin minus basePt stores each copy relative to the base point: with
            // basePt at (5,5,0), a point at (6,5,0) is stored at (1,0,0).
            dup.Transform(Transform.Translation(Point3d.Origin - basePt));
            geos.Add(dup);
            // geos and attrs grow together, so each geometry keeps its own attributes at the same
            // position. Objects with no geometry are skipped in both lists.
            attrs.Add(objRef.Object().Attributes.Duplicate());
        }

        int idx = doc.InstanceDefinitions.Add(blockName,
            $"Block tạo bởi BlockFast lúc {DateTime.Now:HH:mm}",
            Point3d.Origin, geos, attrs);

        // A negative index means the definition was not added; returning here leaves the original
        // objects in place.
        if (idx < 0)
        {
            RhinoApp.WriteLine("BlockFast: Không tạo được block.");
            return Result.Failure;
        }

        // Delete originals and insert block instance
        foreach (var objRef in goSel.Objects())
            doc.Objects.Delete(objRef.ObjectId, true);

        // Translating by basePt reverses the earlier shift, so (1,0,0) in the definition lands
        // back at (6,5,0).
        doc.Objects.AddInstanceObject(idx, Transform.Translation(basePt - Point3d.Origin));
        doc.Views.Redraw();
        RhinoApp.WriteLine($"BlockFast: Block [{blockName}] tạo xong ({geos.Count} objects).");
        return Result.Success;
    }
}
