/*
 * Lays out a pattern of drill holes. It asks for a diameter, a pattern type (Grid, Stagger or
 * Radial) and a start point, then computes every hole centre into holePts before adding anything
 * to the document. Each centre then gets a circle on the outline layer and a pair of crosshair
 * lines on the center layer. All centres are placed at Z=0, whatever the height of the picked
 * point.
 */
using System;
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
    public class CmdAHole : Command
    {
        public override string EnglishName => "AHole";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var gnDia = new GetNumber();
            gnDia.SetCommandPrompt("Đường kính lỗ (Ø)"); gnDia.SetDefaultNumber(8);
            gnDia.Get(); if (gnDia.CommandResult() != Result.Success) return gnDia.CommandResult();
            double dia = gnDia.Number();

            var goOpt = new GetOption();
            goOpt.SetCommandPrompt("Kiểu pattern lỗ:");
            int gridIdx    = goOpt.AddOption("Grid");
            int staggerIdx = goOpt.AddOption("Stagger");
            int radialIdx  = goOpt.AddOption("Radial");
            goOpt.Get();
            // If no option is chosen, Option() is null and the pattern falls back to Grid.
            int optResult = goOpt.Option()?.Index ?? gridIdx;

            var gpStart = new GetPoint();
            gpStart.SetCommandPrompt("Điểm bắt đầu (góc trái trên)"); gpStart.Get();
            if (gpStart.CommandResult() != Result.Success) return gpStart.CommandResult();
            var start = gpStart.Point();

            var attrs     = new ObjectAttributes { LayerIndex = LayerHelper.Outline(doc) };
            var attrsCtr  = new ObjectAttributes { LayerIndex = LayerHelper.Center(doc) };
            var holePts   = new List<Point3d>();

            if (optResult == gridIdx || optResult == staggerIdx)
            {
                // A row or column count of zero or less leaves the loops empty, so no holes are
                // drawn.
                var giRow = new GetInteger(); giRow.SetCommandPrompt("Số hàng"); giRow.SetDefaultInteger(3); giRow.Get();
                var giCol = new GetInteger(); giCol.SetCommandPrompt("Số cột"); giCol.SetDefaultInteger(5); giCol.Get();
                var gnX = new GetNumber(); gnX.SetCommandPrompt("Pitch X"); gnX.SetDefaultNumber(25); gnX.Get();
                var gnY = new GetNumber(); gnY.SetCommandPrompt("Pitch Y"); gnY.SetDefaultNumber(25); gnY.Get();
                int rows = giRow.Number(), cols = giCol.Number();
                double px = gnX.Number(), py = gnY.Number();
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < cols; c++)
                    {
                        // Stagger shifts every odd row by half the X pitch. With px=25, row 1
                        // starts 12.5 to the right, while rows 0 and 2 line up with start.X.
                        double stagger = optResult == staggerIdx && r % 2 == 1 ? px / 2 : 0;
                        holePts.Add(new Point3d(start.X + c * px + stagger, start.Y + r * py, 0));
                    }
            }
            else
            {
                var giN = new GetInteger(); giN.SetCommandPrompt("Số lỗ trên vòng tròn"); giN.SetDefaultInteger(8); giN.Get();
                var gnR = new GetNumber(); gnR.SetCommandPrompt("Bán kính vòng tròn"); gnR.SetDefaultNumber(50); gnR.Get();
                int n = giN.Number(); double r = gnR.Number();
                for (int i = 0; i < n; i++)
                {
                    // Holes are spaced evenly around start as the centre. With n=8 the step is
                    // 45°, so i=2 lands at 90°, directly r above start. With n=0 the loop does not
                    // run, so the division is never reached.
                    double angle = 2 * Math.PI * i / n;
                    holePts.Add(new Point3d(start.X + r * Math.Cos(angle), start.Y + r * Math.Sin(angle), 0));
                }
            }

            foreach (var pt in holePts)
            {
                // The circle radius is half the diameter and the crosshair size is 0.7 of it. For
                // Ø8 that gives a radius of 4 and a size of 5.6 passed to MakeCrosshair.
                doc.Objects.AddCircle(new Circle(pt, dia / 2), attrs);
                var (ch, cv) = GeometryHelper.MakeCrosshair(pt, dia * 0.7);
                doc.Objects.AddLine(ch, attrsCtr);
                doc.Objects.AddLine(cv, attrsCtr);
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"AHole: {holePts.Count} lỗ Ø{dia:F1}");
            return Result.Success;
        }
    }
}
