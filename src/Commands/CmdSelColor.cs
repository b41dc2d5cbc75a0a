/*
 * Selects every object whose effective colour is within a small per-channel RGB distance of a
 * picked object's colour. The colour is resolved the same way for the reference and for each
 * candidate: the object's own colour when its source is by object, otherwise its layer's colour.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoTool.Commands
{
    /// <summary>
    /// SelColor — Chọn tất cả objects cùng màu với 1 object được pick trước.
    /// </summary>
    public class CmdSelColor : Command
    {
        public override string EnglishName => "SelColor";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gN = new GetObject();
            gN.SetCommandPrompt("Chọn 1 object làm màu tham chiếu");
            gN.Get();
            if (gN.CommandResult() != Result.Success) return gN.CommandResult();

            var refObj = gN.Object(0).Object();
            // Any colour source other than by object, such as by material or by parent, falls back
            // to the layer colour here.
            System.Drawing.Color refColor = refObj.Attributes.ColorSource == ObjectColorSource.ColorFromObject
                ? refObj.Attributes.ObjectColor
                : doc.Layers[refObj.Attributes.LayerIndex].Color;

            // The current selection is cleared first, so only matches end up selected.
            doc.Objects.UnselectAll();
            int cnt = 0;
            foreach (var obj in doc.Objects)
            {
                System.Drawing.Color col = obj.Attributes.ColorSource == ObjectColorSource.ColorFromObject
                    ? obj.Attributes.ObjectColor
                    : doc.Layers[obj.Attributes.LayerIndex].Color;

                // Each channel must differ by less than 5. A red of 200 therefore matches 196 to
                // 204, and alpha is ignored. The reference object always matches itself and is
                // counted.
                if (Math.Abs(col.R - refColor.R) < 5 &&
                    Math.Abs(col.G - refColor.G) < 5 &&
                    Math.Abs(col.B - refColor.B) < 5)
                {
                    doc.Objects.Select(obj.Id, true);
                    cnt++;
                }
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine($"SelColor: Chọn {cnt} objects màu RGB({refColor.R},{refColor.G},{refColor.B})");
            return Result.Success;
        }
    }
}
