/*
 * Wraps Rhino persistent settings. Only the tolerance is stored, and it is read and written
 * straight through the store, so Load and Save have nothing to do.
 */
namespace RhinoTool.Settings
{
    public class PluginSettings
    {
        private readonly Rhino.PersistentSettings _store;

        public PluginSettings(Rhino.PersistentSettings store)
        {
            _store = store;
        }

        // Example: store a simple value
        public double DefaultTolerance
        {
            // Returns 0.01 when no "Tolerance" entry exists.
            get => _store.GetDouble("Tolerance", 0.01);
            set => _store.SetDouble("Tolerance", value);
        }

        public void Load() { }

        public void Save() { }
    }
}
