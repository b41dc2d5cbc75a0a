/*
 * Window code-behind that loads its XAML and attaches a LicenseInputViewModel as data context.
 */
using System.ComponentModel;
using System.Windows;
using RhinoTool.UI.ViewModels;

namespace RhinoTool.UI.Views
{
    public partial class LicenseInputWindow : Window
    {
        public LicenseInputWindow()
        {
            InitializeComponent();
            // Skipped at design time so no view model is built.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = new LicenseInputViewModel();
            }
        }
    }
}
