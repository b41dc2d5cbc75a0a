/*
 * Code-behind for a WPF user control that only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace RhinoTool.UI.Views
{
    public partial class AdvancedView : UserControl
    {
        public AdvancedView()
        {
            InitializeComponent();
        }
    }
}
