/*
 * Code-behind for a WPF user control that only loads XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace RhinoTool.UI.Views
{
    public partial class LayerView : UserControl
    {
        public LayerView()
        {
            InitializeComponent();
        }
    }
}
