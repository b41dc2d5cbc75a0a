/*
 * Exposes fourteen utility commands, from selection and counting to cleanup, and each only
 * forwards its fixed name to RunCmd from PluginViewModelBase. The binding parameter is discarded,
 * and the class keeps no state.
 */
using System.Windows.Input;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class UtilityViewModel : PluginViewModelBase
    {
        /// <summary>
        /// Every property here is expression-bodied, so each read yields a new RelayCommand whose
        /// lambda passes one string literal unchanged. To add a command, a new property of the same
        /// shape is enough.
        /// </summary>
        public ICommand RunSelLayerCmd => new RelayCommand(_ => RunCmd("SelLayer"));
        public ICommand RunSelColorCmd => new RelayCommand(_ => RunCmd("SelColor"));
        public ICommand RunCountObjCmd => new RelayCommand(_ => RunCmd("CountObj"));
        public ICommand RunRenameBlockCmd => new RelayCommand(_ => RunCmd("RenameBlock"));
        public ICommand RunInsertBlockCmd => new RelayCommand(_ => RunCmd("InsertBlock"));
        public ICommand RunMacroRunCmd => new RelayCommand(_ => RunCmd("MacroRun"));
        public ICommand RunClashCheckCmd => new RelayCommand(_ => RunCmd("ClashCheck"));
        public ICommand RunToleranceCheckCmd => new RelayCommand(_ => RunCmd("ToleranceCheck"));
        public ICommand RunGroupFastCmd => new RelayCommand(_ => RunCmd("GroupFast"));
        public ICommand RunBlockFastCmd => new RelayCommand(_ => RunCmd("BlockFast"));
        public ICommand RunProHelpCmd => new RelayCommand(_ => RunCmd("ProHelp"));
        public ICommand RunCleanDocCmd => new RelayCommand(_ => RunCmd("CleanDoc"));
        public ICommand RunFixCurveCmd => new RelayCommand(_ => RunCmd("FixCurve"));
        public ICommand RunSelDupCmd => new RelayCommand(_ => RunCmd("SelDup"));
    }
}
