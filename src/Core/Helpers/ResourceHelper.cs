/*
 * Loads an icon embedded in an assembly as a WPF resource through a pack URI. A missing resource
 * gives null; any exception is written to the command line and also gives null.
 */
using System.Drawing;
using System.Windows.Resources;

namespace RhinoTool.Core.Helpers;

public static class ResourceHelper
{
    // Load Icon từ WPF Resource (dùng cho Path trong assembly)
    public static Icon? GetIconFromWpfResource(string assemblyName, string relativePath)
    {
        try
        {
            var uri = new Uri($"pack://application:,,,/{assemblyName};component/{relativePath}", UriKind.Absolute);
            StreamResourceInfo? info = System.Windows.Application.GetResourceStream(uri);
            using var stream = info?.Stream;
            if (info?.Stream != null)
                return new Icon(info.Stream);
        }
        catch (Exception ex)
        {
            Rhino.RhinoApp.WriteLine($"[ResourceHelper] Không thể tải Icon: {ex.Message}");
        }
        return null;
    }
}
