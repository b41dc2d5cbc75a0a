/*
 * Supplies the modify-tool buttons with commands; every property wraps a fixed command name in a
 * RelayCommand that forwards it to the inherited RunCmd helper when executed.
 */
using System.Windows;
using System.Windows.Input;
using Rhino;
using Rhino.Commands;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class ModifySmartViewModel : PluginViewModelBase
    {
        /// <summary>
        /// Expression-bodied getters return a fresh RelayCommand on each access rather than a
        /// cached one; the binding parameter p is discarded, so renaming a string here changes
        /// which command name RunCmd receives.
        /// </summary>
        public ICommand RunSOffsetCmd => new RelayCommand(p => RunCmd("SOffset"));
        public ICommand RunSFilletCmd => new RelayCommand(p => RunCmd("SFillet"));
        public ICommand RunSChamferCmd => new RelayCommand(p => RunCmd("SChamfer"));
        public ICommand RunSTrimCmd => new RelayCommand(p => RunCmd("STrim"));
        public ICommand RunSExtendCmd => new RelayCommand(p => RunCmd("SExtend"));
        public ICommand RunSScaleCmd => new RelayCommand(p => RunCmd("SScale"));
        public ICommand RunSMoveCmd => new RelayCommand(p => RunCmd("SMove"));
        public ICommand RunSAlignCmd => new RelayCommand(p => RunCmd("SAlign"));
        public ICommand RunSDistributeCmd => new RelayCommand(p => RunCmd("SDistribute"));
        public ICommand RunSFlipCmd => new RelayCommand(p => RunCmd("SFlip"));
        public ICommand RunSMatchLayerCmd => new RelayCommand(p => RunCmd("SMatchLayer"));
        public ICommand RunSCopyToLayerCmd => new RelayCommand(p => RunCmd("SCopyToLayer"));
        public ICommand RunSScaleToFitCmd => new RelayCommand(p => RunCmd("SScaleToFit"));
        public ICommand RunSCrvBooleanCmd => new RelayCommand(p => RunCmd("SCrvBoolean"));
    }
}
