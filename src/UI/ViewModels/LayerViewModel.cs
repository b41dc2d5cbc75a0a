/*
 * Supplies ten layer and view commands, and each forwards a fixed name to the inherited RunCmd
 * while ignoring the command parameter.
 */
using System.Windows.Input;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class LayerViewModel : PluginViewModelBase
    {
        /// <summary>
        /// Like every property in this class, this getter builds a new RelayCommand on each access
        /// and passes the literal "LQ" unchanged.
        /// </summary>
        public ICommand RunLQCmd => new RelayCommand(_ => RunCmd("LQ"));
        public ICommand RunLIsoCmd => new RelayCommand(_ => RunCmd("LIso"));
        public ICommand RunLRestoreCmd => new RelayCommand(_ => RunCmd("LRestore"));
        public ICommand RunLColorCmd => new RelayCommand(_ => RunCmd("LColor"));
        public ICommand RunLSortCmd => new RelayCommand(_ => RunCmd("LSort"));
        public ICommand RunVSaveCmd => new RelayCommand(_ => RunCmd("VSave"));
        public ICommand RunVRestoreCmd => new RelayCommand(_ => RunCmd("VRestore"));
        public ICommand RunZFitCmd => new RelayCommand(_ => RunCmd("ZFit"));
        public ICommand RunCPlaneQCmd => new RelayCommand(_ => RunCmd("CPlaneQ"));
        public ICommand RunSnapGridCmd => new RelayCommand(_ => RunCmd("SnapGrid"));
    }
}
