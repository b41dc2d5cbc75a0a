// Plain stand-in for the Rhino host API: the docking panels, which only remember what is registered and open.
namespace Rhino.UI
{
    public static class PanelIds
    {
        public static Guid Layers => new Guid("3610bf83-047d-4f7f-93fd-163ea305b493");
    }

    public static class Panels
    {
        static readonly Dictionary<Guid, Type> s_registered = new Dictionary<Guid, Type>();
        static readonly HashSet<Guid> s_open = new HashSet<Guid>();

        public static void RegisterPanel(PlugIns.PlugIn plugIn, Type panelType, string caption, Icon icon)
        {
            s_registered[panelType.GUID] = panelType;
        }

        public static bool IsPanelVisible(Guid panelId) => s_open.Contains(panelId);

        public static void OpenPanelAsSibling(Guid panelId, Guid siblingPanelId) => s_open.Add(panelId);


        public static void ClosePanel(Guid panelId) => s_open.Remove(panelId);
    }
}
