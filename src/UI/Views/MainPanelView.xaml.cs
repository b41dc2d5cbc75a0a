/*
 * Panel control that the plugin registers by type; it loads its XAML and binds a
 * MainPanelViewModel outside the designer.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using RhinoTool.UI.ViewModels;

namespace RhinoTool.UI.Views
{
    [Guid("78F31944-7B77-4D81-85B3-8BE8003642E9")]
    public partial class MainPanelView : UserControl
    {
        /// <summary>
        /// Reads the fixed Guid attribute above, so the id is stable across builds.
        /// </summary>
        public static Guid PanelId => typeof(MainPanelView).GUID;

        public MainPanelView()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = new MainPanelViewModel();
            }
        }
    }
}
