using System;
using Rhino;
using Rhino.Commands;
using RhinoTool.UI.Views;

namespace RhinoTool.Commands;

/// <summary>
/// Toggles the tool panel: it opens if hidden and closes if shown, so running the command twice
/// returns to the starting state.
/// </summary>
public class RT_Panel : Command
{
    public override string EnglishName => "RT_Panel";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // Visibility is checked against the panel's registered id, so this command and the panel
        // view must agree on it.
        Guid panelId = MainPanelView.PanelId;

        // 1. Nếu panel CHƯA hiện: Mở ra
        if (!Rhino.UI.Panels.IsPanelVisible(panelId))
        {
            // Mở panel cạnh panel Layer
            Guid targetPanel = Rhino.UI.PanelIds.Layers;
            
            // Mở dạng Sibling
            Rhino.UI.Panels.OpenPanelAsSibling(panelId, targetPanel);
            
            RhinoApp.WriteLine("Đã mở RhinoTool Panel ở cột bên phải.");
        }
        // 2. Nếu panel ĐANG HIỆN: Đóng lại
        else
        {
            Rhino.UI.Panels.ClosePanel(panelId);
            RhinoApp.WriteLine("Đã đóng RhinoTool Panel.");
        }

        return Result.Success;
    }
}
