/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace RhinoTool.UI.Views
{
    public partial class AnnotationView : UserControl
    {
        public AnnotationView()
        {
            InitializeComponent();
        }
    }
}
