/*
 * Repeats the selected panel geometry in a rows-by-columns array and labels every cell with a
 * sequential PNL tag. The source objects stay in cell (0,0) and only receive a label there. Every
 * other cell gets translated copies of a snapshot taken before the loop. The label counter is
 * static, so numbering carries on across runs in the same session.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdAPanel : Command
    {
        /// <summary>
        /// Formatted with D3 in labels, so a value of 7 shows as PNL-007.
        /// </summary>
        static int _panelCount = 1;
        public override string EnglishName => "APanel";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var goSrc = new GetObject();
            goSrc.SetCommandPrompt("Chọn panel gốc để array");
            goSrc.EnablePreSelect(true, true);
            goSrc.GetMultiple(1, 0);
            if (goSrc.CommandResult() != Result.Success) return goSrc.CommandResult();

            var giCol = new GetInteger();
            giCol.SetCommandPrompt("Số cột"); giCol.SetDefaultInteger(4); giCol.SetLowerLimit(1, false);
            giCol.Get(); if (giCol.CommandResult() != Result.Success) return giCol.CommandResult();

            var giRow = new GetInteger();
            giRow.SetCommandPrompt("Số hàng"); giRow.SetDefaultInteger(2); giRow.SetLowerLimit(1, false);
            giRow.Get(); if (giRow.CommandResult() != Result.Success) return giRow.CommandResult();

            var bbox = GeometryHelper.GetBBox(goSrc.Objects());
            // Default spacing is the box size plus 10. A panel 100 wide gives offX=110, so column
            // 2 sits 220 from the source. Only offX is asked for; offY keeps its height-plus-10
            // value.
            double offX = bbox.Diagonal.X + 10, offY = bbox.Diagonal.Y + 10;

            var gnX = new GetNumber();
            gnX.SetCommandPrompt($"Khoảng cách giữa panels theo X (bbox={bbox.Diagonal.X:F1})");
            gnX.SetDefaultNumber(offX); gnX.Get();
            if (gnX.CommandResult() == Result.Success) offX = gnX.Number();

            var attrs = new ObjectAttributes { LayerIndex = LayerHelper.Annotation(doc) };

            // Lưu geometry gốc
            var srcGeoms = new List<(GeometryBase g, ObjectAttributes a)>();
            // Geometry and attributes are duplicated once, up front. The copies keep the source's
            // layer and other attributes, while the labels go to the annotation layer.
            foreach (var objRef in goSrc.Objects())
                srcGeoms.Add((objRef.Geometry().Duplicate(), objRef.Object().Attributes.Duplicate()));

            for (int row = 0; row < giRow.Number(); row++)
            for (int col = 0; col < giCol.Number(); col++)
            {
                if (row == 0 && col == 0) { /* panel gốc */ 
                    var tGoc = DimHelper.MakeText($"PNL-{_panelCount:D3}",
                        new Point3d(bbox.Center.X, bbox.Center.Y, 0), 4, TextJustification.MiddleCenter);
                    doc.Objects.AddText(tGoc, attrs); _panelCount++;
                    continue;
                }
                // The same offsets move both the copies and the label position. The label sits at
                // the box centre shifted by col*offX and row*offY, at Z=0.
                var xform = Transform.Translation(new Vector3d(col * offX, row * offY, 0));
                var newCenter = new Point3d(bbox.Center.X + col * offX, bbox.Center.Y + row * offY, 0);
                foreach (var (g, a) in srcGeoms)
                {
                    var dup = g.Duplicate();
                    dup.Transform(xform);
                    doc.Objects.Add(dup, a);
                }
                var tLabel = DimHelper.MakeText($"PNL-{_panelCount:D3}", newCenter, 4, TextJustification.MiddleCenter);
                doc.Objects.AddText(tLabel, attrs); _panelCount++;
            }

            doc.Views.Redraw();
            // The count includes the source cell, so 4 columns by 2 rows reports 8.
            RhinoApp.WriteLine($"APanel: {giCol.Number()*giRow.Number()} panels");
            return Result.Success;
        }
    }
}
