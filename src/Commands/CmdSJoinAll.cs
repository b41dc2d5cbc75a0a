/*
 * Joins curves with a user-given gap tolerance, keeping each result on its source layer. The
 * curves come from a manual selection, from the current layer, or from the whole document. Each
 * source curve is recorded with its layer and id; the curves are grouped by layer and joined per
 * group, and the joined results are added before every collected original is deleted. Joins never
 * cross layers.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    /// <summary>
    /// SJoinAll — join tất cả curves cùng layer bị break.
    /// Workflow: Polyline → OffsetSurface (tạo 2 curve offset) → SJoinAll (nối lại)
    /// </summary>
    public class CmdSJoinAll : Command
    {
        public override string EnglishName => "SJoinAll";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var goScope = new GetOption();
            goScope.SetCommandPrompt("Join curves trong:");
            goScope.AddOption("EntireDoc");
            // The variable named iDoc is the CurrentLayer option's index, and iSel is the
            // Selection option's index.
            int iDoc   = goScope.AddOption("CurrentLayer");
            int iSel   = goScope.AddOption("Selection");
            goScope.Get();
            if (goScope.CommandResult() != Result.Success) return goScope.CommandResult();

            var gn = new GetNumber();
            gn.SetCommandPrompt("Gap tolerance (mm)");
            gn.SetDefaultNumber(0.1);
            gn.Get();
            // A cancelled entry falls back to 0.1; Enter accepts the default.
            double tolerance = gn.CommandResult() == Result.Success ? gn.Number() : 0.1;

            // Each curve keeps its source layer so it can be grouped and the joined results placed
            // back on that layer.
            var curves = new List<(Curve crv, int layer)>();
            // Every collected curve's id goes here, so all of them are removed after joining.
            var toDelete = new List<System.Guid>();

            if (goScope.Option().Index == iSel)
            {
                var goSel = new GetObject();
                goSel.SetCommandPrompt("Chọn curves cần join");
                goSel.GeometryFilter = ObjectType.Curve;
                goSel.EnablePreSelect(true, true);
                goSel.GetMultiple(1, 0);
                if (goSel.CommandResult() != Result.Success) return goSel.CommandResult();

                foreach (var objRef in goSel.Objects())
                {
                    var crv = objRef.Curve();
                    if (crv != null)
                    {
                        curves.Add((crv, objRef.Object().Attributes.LayerIndex));
                        toDelete.Add(objRef.ObjectId);
                    }
                }
            }
            else
            {
                // Lấy từ doc/layer
                int filterLayer = goScope.Option().Index == iDoc
                    ? doc.Layers.CurrentLayerIndex : -1;

                foreach (var obj in doc.Objects)
                {
                    if (obj.ObjectType != ObjectType.Curve) continue;
                    if (filterLayer >= 0 && obj.Attributes.LayerIndex != filterLayer) continue;

                    var crv = obj.Geometry as Curve;
                    if (crv != null)
                    {
                        curves.Add((crv, obj.Attributes.LayerIndex));
                        toDelete.Add(obj.Id);
                    }
                }
            }

            if (curves.Count == 0)
            {
                RhinoApp.WriteLine("SJoinAll: Không có curve nào.");
                return Result.Success;
            }

            // Group theo layer, join từng group
            var byLayer = curves.GroupBy(x => x.layer);
            int totalJoined = 0;

            foreach (var group in byLayer)
            {
                var crvArray = group.Select(x => x.crv).ToArray();
                // The tolerance is the largest endpoint gap that is still closed by a join.
                var joined   = Curve.JoinCurves(crvArray, tolerance);

                var attr = new ObjectAttributes { LayerIndex = group.Key };
                if (joined != null)
                {
                    foreach (var jcrv in joined)
                    {
                        doc.Objects.AddCurve(jcrv, attr);
                        totalJoined++;
                    }
                }
            }

            // Xóa original
            foreach (var id in toDelete) doc.Objects.Delete(id, true);

            doc.Views.Redraw();
            RhinoApp.WriteLine(
                $"SJoinAll: {curves.Count} curves → {totalJoined} joined curves.");
            return Result.Success;
        }
    }
}
