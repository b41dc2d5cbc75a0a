// Plain stand-in for the Rhino host API: the plug-in base class that Rhino creates and loads.
namespace Rhino.PlugIns
{
    public enum LoadReturnCode { Success = 1, ErrorShowDialog = 0, ErrorNoDialog = -1 }

    public enum PlugInLoadTime { Disabled = 0, AtStartup = 1, WhenNeeded = 2, WhenNeededIgnoreDockingBars = 6, WhenNeededOrOptionsDialog = 10, WhenNeededOrTabbedDockBar = 18 }

    public abstract class PlugIn
    {
        PersistentSettings _settings;

        public string Name => GetType().Assembly.GetName().Name;
        public PersistentSettings Settings => _settings ??= new PersistentSettings();
        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
        protected virtual void OnShutdown() { }

        /// <summary>What Rhino does when it loads the plug-in.</summary>
        public LoadReturnCode Load(out string errorMessage)
        {
            string message = string.Empty;
            var code = OnLoad(ref message);
            errorMessage = message;
            return code;
        }

        /// <summary>What Rhino does when it closes.</summary>
        public void Shutdown() => OnShutdown();
    }
}
