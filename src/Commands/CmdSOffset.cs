/*
 * Offsets one selected curve by a typed distance, on one side or both, and adds the results on the
 * offset layer. The options are read in the same prompt as the distance, before the number is
 * accepted.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoTool.Core.Helpers;

namespace RhinoTool.Commands
{
    public class CmdSOffset : Command
    {
        public override string EnglishName => "SOffset";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var go = new GetObject();
            go.SetCommandPrompt("Chọn curve để offset");
            // Only curves can be picked, so Curve() on the selected object has a curve to return.
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            go.Get();
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            var curve = go.Object(0).Curve();

            var gn = new GetNumber();
            gn.SetCommandPrompt("Khoảng cách offset");
            gn.SetDefaultNumber(5);
            gn.AddOption("OneSide");
            int opDouble = gn.AddOption("BothSides");
            // Any choice but BothSides, including no option, offsets on one side only; an option
            // picked gives no number, and the distance is asked for again.
            bool bothSides = false;
            while (gn.Get() == GetResult.Option) bothSides = gn.Option().Index == opDouble;
            if (gn.CommandResult() != Result.Success) return gn.CommandResult();

            double dist = gn.Number();
            var attr = new Rhino.DocObjects.ObjectAttributes { LayerIndex = LayerHelper.Offset(doc) };

            // Shares curve, doc, and attr with the outer method. Each call offsets in the world XY
            // plane with sharp corners at the model tolerance.
            void AddOffsets(double d)
            {
                var offsets = curve.Offset(Plane.WorldXY, d, doc.ModelAbsoluteTolerance,
                    CurveOffsetCornerStyle.Sharp);
                // The offset can give several curves, and each one is added. A null result adds
                // nothing and raises no error.
                if (offsets != null)
                    foreach (var o in offsets) doc.Objects.AddCurve(o, attr);
            }

            AddOffsets(dist);
            // The second side is the same offset with the sign flipped. A distance of 5 gives
            // curves at +5 and −5.
            if (bothSides) AddOffsets(-dist);

            doc.Views.Redraw();
            RhinoApp.WriteLine($"SOffset: ±{dist:F2}mm  {(bothSides ? "BothSides" : "OneSide")}");
            return Result.Success;
        }
    }
}
