/*
 * Provides twelve sheet-metal commands that do nothing themselves. Each passes a constant name to
 * the inherited RunCmd and ignores the command parameter, so the same button always sends the same
 * string.
 */
using System.Windows.Input;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class SheetMetalViewModel : PluginViewModelBase
    {
        /// <summary>
        /// A new RelayCommand is built each time this property is read. Renaming the literal
        /// "FPanel" changes which name RunCmd receives.
        /// </summary>
        public ICommand RunFPanelCmd => new RelayCommand(_ => RunCmd("FPanel"));
        public ICommand RunBendLineCmd => new RelayCommand(_ => RunCmd("BendLine"));
        public ICommand RunBendCalcCmd => new RelayCommand(_ => RunCmd("BendCalc"));
        public ICommand RunPanelGridCmd => new RelayCommand(_ => RunCmd("PanelGrid"));
        public ICommand RunPanelLabelCmd => new RelayCommand(_ => RunCmd("PanelLabel"));
        public ICommand RunSeamLineCmd => new RelayCommand(_ => RunCmd("SeamLine"));
        public ICommand RunCornerDetailCmd => new RelayCommand(_ => RunCmd("CornerDetail"));
        public ICommand RunFoldSymbolCmd => new RelayCommand(_ => RunCmd("FoldSymbol"));
        public ICommand RunGussetCalcCmd => new RelayCommand(_ => RunCmd("GussetCalc"));
        public ICommand RunPunchPatternCmd => new RelayCommand(_ => RunCmd("PunchPattern"));
        public ICommand RunKFactorCmd => new RelayCommand(_ => RunCmd("KFactor"));
        public ICommand RunGrainDirCmd => new RelayCommand(_ => RunCmd("GrainDir"));
    }
}
