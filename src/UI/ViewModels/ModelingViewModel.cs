/*
 * Exposes ten modeling commands, and each wraps a lambda that forwards one name literal to RunCmd
 * from PluginViewModelBase. Whatever parameter the binding supplies is ignored, and the class adds
 * no fields.
 */
using System.Windows.Input;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class ModelingViewModel : PluginViewModelBase
    {
        /// <summary>
        /// Being expression-bodied, the property constructs a new RelayCommand per read.
        /// "ExtrudePanel" is the only data the command carries.
        /// </summary>
        public ICommand RunExtrudePanelCmd => new RelayCommand(_ => RunCmd("ExtrudePanel"));
        public ICommand RunShellSolidCmd => new RelayCommand(_ => RunCmd("ShellSolid"));
        public ICommand RunSurfaceCheckCmd => new RelayCommand(_ => RunCmd("SurfaceCheck"));
        public ICommand RunZebraQCmd => new RelayCommand(_ => RunCmd("ZebraQ"));
        public ICommand RunDraftAngleCmd => new RelayCommand(_ => RunCmd("DraftAngle"));
        public ICommand RunClipSectionCmd => new RelayCommand(_ => RunCmd("ClipSection"));
        public ICommand RunProjectToCPlaneCmd => new RelayCommand(_ => RunCmd("ProjectToCPlane"));
        public ICommand RunSolidBooleanCmd => new RelayCommand(_ => RunCmd("SolidBoolean"));
        public ICommand RunMeshToBrepCmd => new RelayCommand(_ => RunCmd("MeshToBrep"));
        public ICommand RunThicknessMapCmd => new RelayCommand(_ => RunCmd("ThicknessMap"));
    }
}
