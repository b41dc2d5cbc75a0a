/*
 * Builds one instance of each of thirteen child view models when the panel view model is created,
 * and exposes them through get-only properties, so the set of children is fixed for the object's
 * lifetime.
 */
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels;

public class MainPanelViewModel : ViewModelBase
{
    /// <summary>
    /// Each property has no setter and is assigned only in the constructor, so it is non-null after
    /// construction and never replaced by another instance.
    /// </summary>
    public DrawFastViewModel DrawFastVM { get; }
    public ModifySmartViewModel ModifySmartVM { get; }
    public ArrayPatternViewModel ArrayPatternVM { get; }
    public AnnotationViewModel AnnotationVM { get; }
    public SheetMetalViewModel SheetMetalVM { get; }
    public LayerViewModel LayerVM { get; }
    public MarkViewModel MarkVM { get; }
    public BOMExportViewModel BOMExportVM { get; }
    public UtilityViewModel UtilityVM { get; }
    public ModelingViewModel ModelingVM { get; }
    public AdvancedViewModel AdvancedVM { get; }
    public PythonTabViewModel PythonTabVM { get; }
    public LicenseStatusViewModel LicenseStatusVM { get; }

    /// <summary>
    /// Creates each child with its parameterless constructor, in the listed order; no child is
    /// given a reference to another child or to this object here.
    /// </summary>
    public MainPanelViewModel()
    {
        DrawFastVM    = new DrawFastViewModel();
        ModifySmartVM = new ModifySmartViewModel();
        ArrayPatternVM = new ArrayPatternViewModel();
        AnnotationVM  = new AnnotationViewModel();
        SheetMetalVM  = new SheetMetalViewModel();
        LayerVM = new LayerViewModel();
        MarkVM        = new MarkViewModel();
        BOMExportVM   = new BOMExportViewModel();
        UtilityVM     = new UtilityViewModel();
        ModelingVM = new ModelingViewModel();
        AdvancedVM    = new AdvancedViewModel();
        PythonTabVM   = new PythonTabViewModel();
        LicenseStatusVM = new LicenseStatusViewModel();
    }
}
