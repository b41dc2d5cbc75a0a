using System.IO.Compression;
using System.Net.Http;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.UI;

namespace RhinoTool
{
    public  class RHTool : PlugIn
    {
        public static RHTool Instance { get; private set; }
        public RhinoTool.Settings.PluginSettings PluginSettings { get; private set; }

        public RHTool()
        {
            Instance = this;
        }

        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // Kiểm tra kích hoạt bản quyền trước tiên
            var licenseService = new UI.Licensing.AppLicenseService();
            // Runs silently at startup, so an unlicensed install fails the load with a message
            // instead of opening the licence prompt.
            bool isLicensed = licenseService.CheckLicense(silent: true);

            if (!isLicensed)
            {
                errorMessage = "Plugin chưa được kích hoạt bản quyền.";
                // Returning here skips settings load and panel registration, so no panel exists
                // without a licence.
                return LoadReturnCode.ErrorShowDialog;
            }

            // Khởi tạo PluginSettings
            PluginSettings = new RhinoTool.Settings.PluginSettings(this.Settings);
            // Settings must load before the panel registers, since panel views may read them when
            // created.
            PluginSettings.Load();

            // Register the Main Panel
            RegisterMainPanel();
            
            RhinoApp.WriteLine($"[{Name}] Tải thành công!");

            return LoadReturnCode.Success;
        }

        // Kept out of OnLoad, so that the licence check runs where the WPF and icon types can't load.
        private void RegisterMainPanel()
        {
            // Note: Use RegisterPanel instead of RegisterDockBarPanel in recent Rhino versions
            var icon = RhinoTool.Core.Helpers.ResourceHelper.GetIconFromWpfResource("RhinoTool", "Icons/RHTool.ico");
            Rhino.UI.Panels.RegisterPanel(this, typeof(RhinoTool.UI.Views.MainPanelView), "XTool", icon);
        }

        protected override void OnShutdown()
        {
            // Null-conditional because shutdown can follow a failed load where settings were never
            // created.
            PluginSettings?.Save();
        }

        public override PlugInLoadTime LoadTime
        {
            // Loads at startup so the licence check and panel registration happen before the panel
            // is first requested.
            get { return PlugInLoadTime.AtStartup; }
        }
    }
}
