/*
 * Extends curves at both ends, as straight lines, until they meet a set of boundary curves picked
 * first. Each curve that extends is replaced by the new curve on the same layer. A curve that
 * cannot reach a boundary stays as it is.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoTool.Commands
{
    /// <summary>SExtend — extend curves to boundary (giống Extend nhưng category riêng).</summary>
    public class CmdSExtend : Command
    {
        public override string EnglishName => "SExtend";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var goB = new GetObject();
            goB.SetCommandPrompt("Chọn boundary curves");
            goB.GeometryFilter = ObjectType.Curve;
            // Neither prompt takes a preselection: the boundaries picked here stay selected, and the
            // second prompt would otherwise take them as the curves to extend.
            goB.EnablePreSelect(false, true);
            goB.GetMultiple(1, 0);
            if (goB.CommandResult() != Result.Success) return goB.CommandResult();

            var boundaries = new System.Collections.Generic.List<Curve>();
            foreach (var r in goB.Objects())
            {
                var c = r.Curve();
                if (c != null) boundaries.Add(c);
            }

            var goE = new GetObject();
            goE.SetCommandPrompt("Chọn curves cần extend");
            goE.GeometryFilter = ObjectType.Curve;
            goE.EnablePreSelect(false, true);
            // Takes one or more curves to extend, with no upper limit.
            goE.GetMultiple(1, 0);
            if (goE.CommandResult() != Result.Success) return goE.CommandResult();

            foreach (var r in goE.Objects())
            {
                var c = r.Curve();
                if (c == null) continue;
                var extended = c.Extend(CurveEnd.Both, CurveExtensionStyle.Line, boundaries);
                // A null result means this curve could not be extended to any boundary, so the
                // original is kept untouched.
                if (extended == null) continue;
                // Only the layer carries over to the new curve; the original is deleted before its
                // replacement is added.
                var attr = new ObjectAttributes { LayerIndex = r.Object().Attributes.LayerIndex };
                doc.Objects.Delete(r.Object(), quiet: true);
                doc.Objects.AddCurve(extended, attr);
            }
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
