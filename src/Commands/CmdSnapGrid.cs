using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using System;

namespace RhinoTool.Commands
{
    /// <summary>
    /// SnapGrid – Đặt bước snap theo các giá trị preset
    /// Giải quyết: Grid snap không chính xác, Object Snap vật lý loạn
    /// </summary>
    public class CmdSnapGrid : Command
    {
        public override string EnglishName => "SnapGrid";

        /// <summary>
        /// Giá trị preset (mm)
        /// </summary>
        private static readonly double[] Presets = new[]
        {
            0.5,
            1.0,
            2.0,
            5.0,
            10.0,
            25.0,
            50.0,
            100.0,
        };

        /// <summary>
        /// Sets grid and snap spacing to the same value in every open view, then turns Grid Snap
        /// on.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Hiển thị menu lựa chọn
            RhinoApp.WriteLine("=== GRID SNAP PRESET ===");
            for (int i = 0; i < Presets.Length; i++)
                RhinoApp.WriteLine($"  [{i + 1}] {Presets[i]:F1} mm");
            RhinoApp.WriteLine("  [0] Nhập tùy ý");

            GetInteger gi = new GetInteger();
            gi.SetCommandPrompt("Chọn grid spacing");
            // Range 0..Presets.Length inclusive: 0 means custom entry and 1..8 map to
            // Presets[n-1].
            gi.SetLowerLimit(0, false);
            gi.SetUpperLimit(Presets.Length, false);
            // Default 3 selects Presets[2], which is 2.0 mm, because the menu numbers start at 1.
            gi.SetDefaultInteger(3); // Mặc định 2mm
            gi.Get();

            if (gi.CommandResult() != Result.Success)
                return gi.CommandResult();

            double spacing;
            if (gi.Number() == 0)
            {
                // Nhập tùy ý
                GetNumber gn = new GetNumber();
                gn.SetCommandPrompt("Nhập khoảng cách grid (mm)");
                gn.SetDefaultNumber(1.0);
                gn.Get();
                // If the custom prompt is cancelled, the command falls back to 1.0 mm instead of
                // aborting; a zero or negative entry is not rejected.
                spacing = gn.CommandResult() == Result.Success ? gn.Number() : 1.0;
            }
            else
            {
                spacing = Presets[gi.Number() - 1];
            }

            // Cập nhật Construction Plane cho TẤT CẢ Viewports hiện tại
            foreach (var view in doc.Views)
            {
                // The construction plane is edited as a copy and must be written back with
                // SetConstructionPlane, or the change is lost.
                ConstructionPlane cplane = view.ActiveViewport.GetConstructionPlane();
                cplane.GridSpacing = spacing;
                cplane.SnapSpacing = spacing;
                view.ActiveViewport.SetConstructionPlane(cplane);
            }

            // Bật Grid Snap
            Rhino.ApplicationSettings.ModelAidSettings.GridSnap = true;
            doc.Views.Redraw();

            RhinoApp.WriteLine($"SnapGrid: Đồng bộ spacing {spacing:F1} mm cho tất cả Views và BẬT Grid Snap.");
            return Result.Success;
        }
    }
}
