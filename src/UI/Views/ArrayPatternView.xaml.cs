/*
 * Code-behind for a WPF user control; the constructor just loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace RhinoTool.UI.Views
{
    public partial class ArrayPatternView : UserControl
    {
        public ArrayPatternView()
        {
            InitializeComponent();
        }
    }
}
