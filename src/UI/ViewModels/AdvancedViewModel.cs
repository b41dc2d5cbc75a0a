/*
 * Gives a tool panel fifteen commands, and each one only hands a fixed command name string to
 * RunCmd, inherited from PluginViewModelBase. The command parameter is discarded, so a binding's
 * CommandParameter has no effect. The class keeps no state of its own.
 */
using System.Windows.Input;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class AdvancedViewModel : PluginViewModelBase
    {
        /// <summary>
        /// The getter is expression-bodied, so each read of the property builds a fresh
        /// RelayCommand. The string literal is the only thing that tells one command from another,
        /// so a typo in it changes which name reaches RunCmd.
        /// </summary>
        public ICommand RunQMeasureCmd => new RelayCommand(_ => RunCmd("QMeasure"));
        public ICommand RunQBreakLineCmd => new RelayCommand(_ => RunCmd("QBreakLine"));
        public ICommand RunQSurfaceCmd => new RelayCommand(_ => RunCmd("QSurface"));
        public ICommand RunSJoinAllCmd => new RelayCommand(_ => RunCmd("SJoinAll"));
        public ICommand RunPanelProfileCmd => new RelayCommand(_ => RunCmd("PanelProfile"));
        public ICommand RunUnrollBatchCmd => new RelayCommand(_ => RunCmd("UnrollBatch"));
        public ICommand RunBOMTableCmd => new RelayCommand(_ => RunCmd("BOMTable"));
        public ICommand RunLayerSnapshotCmd => new RelayCommand(_ => RunCmd("LayerSnapshot"));
        public ICommand RunQViewSwitchCmd => new RelayCommand(_ => RunCmd("QViewSwitch"));
        public ICommand RunSMatchPropCmd => new RelayCommand(_ => RunCmd("SMatchProp"));
        public ICommand RunDimBaselineCmd => new RelayCommand(_ => RunCmd("DimBaseline"));
        public ICommand RunDimContinueCmd => new RelayCommand(_ => RunCmd("DimContinue"));
        public ICommand RunQStairSectionCmd => new RelayCommand(_ => RunCmd("QStairSection"));
        public ICommand RunHangerCalcCmd => new RelayCommand(_ => RunCmd("HangerCalc"));
        public ICommand RunDrawingCompareCmd => new RelayCommand(_ => RunCmd("DrawingCompare"));
    }
}
