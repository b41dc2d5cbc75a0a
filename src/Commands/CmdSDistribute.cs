/*
 * Spaces three or more objects evenly along X or Y, using the centres of their boxes. Objects are
 * sorted by that coordinate, and the first and last stay put. Each object between them is moved
 * along that axis only, so the gaps between neighbouring centres become equal.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Linq;

namespace RhinoTool.Commands
{
    /// <summary>SDistribute — phân bố đều objects theo trục X hoặc Y.</summary>
    public class CmdSDistribute : Command
    {
        public override string EnglishName => "SDistribute";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn ít nhất 3 objects để distribute");
            go.EnablePreSelect(true, true);
            go.GetMultiple(3, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var gopt = new GetOption();
            gopt.SetCommandPrompt("Distribute theo trục:");
            int opX = gopt.AddOption("X_axis");
            gopt.AddOption("Y_axis");
            gopt.Get();
            // If no option comes back, Option() is null, the comparison is false, and Y is used.
            bool byX = gopt.Option()?.Index == opX;

            var items = go.Objects()
                .Select(r => (Ref: r, Center: r.Geometry()?.GetBoundingBox(accurate: true).Center ?? Point3d.Unset))
                .Where(x => x.Center != Point3d.Unset)
                .OrderBy(x => byX ? x.Center.X : x.Center.Y)
                .ToList();

            // Objects without geometry were dropped above, which can leave fewer than three.
            if (items.Count < 3) return Result.Failure;

            double start = byX ? items.First().Center.X : items.First().Center.Y;
            double end   = byX ? items.Last().Center.X  : items.Last().Center.Y;
            // Centres at X = 0, 3 and 10 give step 5, so the middle object moves from 3 to 5, a
            // shift of +2.
            double step  = (end - start) / (items.Count - 1);

            for (int i = 1; i < items.Count - 1; i++)
            {
                double target = start + step * i;
                double current = byX ? items[i].Center.X : items[i].Center.Y;
                double delta = target - current;
                var v = byX ? new Vector3d(delta, 0, 0) : new Vector3d(0, delta, 0);
                doc.Objects.Transform(items[i].Ref.ObjectId, Transform.Translation(v), deleteOriginal: true);
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine($"SDistribute: {items.Count} objects, step={step:F2}");
            return Result.Success;
        }
    }
}
