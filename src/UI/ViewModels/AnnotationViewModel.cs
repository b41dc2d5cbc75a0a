/*
 * Binds twelve annotation commands, and each forwards its own name literal to the inherited RunCmd
 * while ignoring any command parameter. The view model has no fields.
 */
using System.Windows.Input;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class AnnotationViewModel : PluginViewModelBase
    {
        /// <summary>
        /// Each getter call returns a new RelayCommand, so a binding that reads the property again
        /// gets a different instance that forwards the same "QDim" string.
        /// </summary>
        public ICommand RunQDimCmd => new RelayCommand(_ => RunCmd("QDim"));
        public ICommand RunQDimAllCmd => new RelayCommand(_ => RunCmd("QDimAll"));
        public ICommand RunQLeaderCmd => new RelayCommand(_ => RunCmd("QLeader"));
        public ICommand RunQTagCmd => new RelayCommand(_ => RunCmd("QTag"));
        public ICommand RunQWeldCmd => new RelayCommand(_ => RunCmd("QWeld"));
        public ICommand RunQRevisionCmd => new RelayCommand(_ => RunCmd("QRevision"));
        public ICommand RunQAreaCmd => new RelayCommand(_ => RunCmd("QArea"));
        public ICommand RunQLengthCmd => new RelayCommand(_ => RunCmd("QLength"));
        public ICommand RunQHatchCmd => new RelayCommand(_ => RunCmd("QHatch"));
        public ICommand RunQLineWeightCmd => new RelayCommand(_ => RunCmd("QLineWeight"));
        public ICommand RunQTextFindCmd => new RelayCommand(_ => RunCmd("QTextFind"));
        public ICommand RunQToleranceCmd => new RelayCommand(_ => RunCmd("QTolerance"));
    }
}
