/*
 * Exposes a set of parameterless button commands, one per drawing tool, each of which hands a
 * fixed command name string to the inherited RunCmd helper.
 */
using System.Windows;
using System.Windows.Input;
using Rhino;
using Rhino.Commands;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class DrawFastViewModel : PluginViewModelBase
    {
        /// <summary>
        /// Each getter builds a new RelayCommand on every read, and the parameter p is ignored, so
        /// the name string alone decides what RunCmd receives.
        /// </summary>
        public ICommand RunQFrameCmd => new RelayCommand(p => RunCmd("QFrame"));
        public ICommand RunQRectCmd => new RelayCommand(p => RunCmd("QRect"));
        public ICommand RunQCircleCmd => new RelayCommand(p => RunCmd("QCircle"));
        public ICommand RunQLineCmd => new RelayCommand(p => RunCmd("QLine"));
        public ICommand RunQSlotCmd => new RelayCommand(p => RunCmd("QSlot"));
        public ICommand RunQHoleCmd => new RelayCommand(p => RunCmd("QHole"));
        public ICommand RunQArcCmd => new RelayCommand(p => RunCmd("QArc"));
        public ICommand RunQCloudCmd => new RelayCommand(p => RunCmd("QCloud"));
        public ICommand RunQSplineCmd => new RelayCommand(p => RunCmd("QSpline"));
        public ICommand RunQEllipseCmd => new RelayCommand(p => RunCmd("QEllipse"));
        public ICommand RunQPolygonCmd => new RelayCommand(p => RunCmd("QPolygon"));
        public ICommand RunQConstLineCmd => new RelayCommand(p => RunCmd("QConstLine"));
    }
}
