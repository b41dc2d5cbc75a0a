/*
 * Holds six marking commands, and each hands its fixed name to the inherited RunCmd. The binding's
 * parameter is discarded, and each property read builds a new RelayCommand.
 */
using System.Windows.Input;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class MarkViewModel : PluginViewModelBase
    {
        public ICommand RunMCPCmd => new RelayCommand(_ => RunCmd("MCP"));
        public ICommand RunMGPCmd => new RelayCommand(_ => RunCmd("MGP"));
        public ICommand RunMRefLineCmd => new RelayCommand(_ => RunCmd("MRefLine"));
        public ICommand RunMSectionCmd => new RelayCommand(_ => RunCmd("MSection"));
        public ICommand RunMNorthCmd => new RelayCommand(_ => RunCmd("MNorth"));
        public ICommand RunMScaleCmd => new RelayCommand(_ => RunCmd("MScale"));
    }
}
