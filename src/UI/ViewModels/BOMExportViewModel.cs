/*
 * Gives a panel ten commands, and each sends one name literal to RunCmd from PluginViewModelBase.
 * The binding's parameter is thrown away.
 */
using System.Windows.Input;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class BOMExportViewModel : PluginViewModelBase
    {
        /// <summary>
        /// The property is computed again on every read, creating a new RelayCommand around the
        /// same lambda. No shared state links this command to the others.
        /// </summary>
        public ICommand RunAutoBOMCmd => new RelayCommand(_ => RunCmd("AutoBOM"));
        public ICommand RunExportDXFCmd => new RelayCommand(_ => RunCmd("ExportDXF"));
        public ICommand RunExportPDFCmd => new RelayCommand(_ => RunCmd("ExportPDF"));
        public ICommand RunWeightCalcCmd => new RelayCommand(_ => RunCmd("WeightCalc"));
        public ICommand RunCutLengthCmd => new RelayCommand(_ => RunCmd("CutLength"));
        public ICommand RunSheetNestCmd => new RelayCommand(_ => RunCmd("SheetNest"));
        public ICommand RunMake2DFastCmd => new RelayCommand(_ => RunCmd("Make2DFast"));
        public ICommand RunTitleBlockCmd => new RelayCommand(_ => RunCmd("TitleBlock"));
        public ICommand RunPrintPresetCmd => new RelayCommand(_ => RunCmd("PrintPreset"));
        public ICommand RunNestReportCmd => new RelayCommand(_ => RunCmd("NestReport"));
    }
}
