/*
 * Offers six commands whose only work is to pass a fixed name such as "AGrid" to the inherited
 * RunCmd. The parameter supplied by the binding is discarded.
 */
using System.Windows.Input;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class ArrayPatternViewModel : PluginViewModelBase
    {
        public ICommand RunAGridCmd => new RelayCommand(_ => RunCmd("AGrid"));
        public ICommand RunACurveCmd => new RelayCommand(_ => RunCmd("ACurve"));
        public ICommand RunARadialCmd => new RelayCommand(_ => RunCmd("ARadial"));
        public ICommand RunAPanelCmd => new RelayCommand(_ => RunCmd("APanel"));
        public ICommand RunAHoleCmd => new RelayCommand(_ => RunCmd("AHole"));
        public ICommand RunAMirrorCmd => new RelayCommand(_ => RunCmd("AMirror"));
    }
}
