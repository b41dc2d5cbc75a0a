/*
 * Lists every layer that is not deleted, numbered from 1 by full path, and asks for a number. It
 * then clears the selection and selects the objects found on the chosen layer, printing how many
 * were selected.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoTool.Commands
{
    /// <summary>
    /// SelLayer — Chọn tất cả objects trên 1 layer cụ thể.
    /// </summary>
    public class CmdSelLayer : Command
    {
        public override string EnglishName => "SelLayer";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Liệt kê layers
            var layers = new List<(int idx, string path)>();
            // Deleted layers are left out of the list, while each entry keeps its real table
            // index. For example, if layer 1 is deleted, choice [02] maps to table index 2.
            for (int i = 0; i < doc.Layers.Count; i++)
            {
                if (doc.Layers[i].IsDeleted) continue;
                layers.Add((i, doc.Layers[i].FullPath));
            }

            RhinoApp.WriteLine("=== LAYERS ===");
            for (int i = 0; i < layers.Count; i++)
                RhinoApp.WriteLine($"  [{i+1:D2}] {layers[i].path}");

            var gl = new GetInteger();
            gl.SetCommandPrompt($"Chọn layer để select objects (1-{layers.Count})");
            // Both limits are inclusive, so Number() − 1 is a valid list position.
            gl.SetLowerLimit(1, false);
            gl.SetUpperLimit(layers.Count, false);
            gl.Get();
            if (gl.CommandResult() != Result.Success) return gl.CommandResult();

            int selIdx = layers[gl.Number() - 1].idx;
            var layer = doc.Layers[selIdx];
            // A null result leaves the count at zero and selects nothing.
            var objs = doc.Objects.FindByLayer(layer);

            doc.Objects.UnselectAll();
            int cnt = 0;
            if (objs != null)
            {
                foreach (var obj in objs)
                {
                    doc.Objects.Select(obj.Id, true);
                    cnt++;
                }
            }
            doc.Views.Redraw();
            // The message shows the layer's short name, not the full path used in the list.
            RhinoApp.WriteLine($"SelLayer: Chọn {cnt} objects trong layer [{layer.Name}]");
            return Result.Success;
        }
    }
}
