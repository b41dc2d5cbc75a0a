/*
 * Code-behind for the script tab whose drop zone accepts files dragged in from outside and passes
 * their paths to the view model's PrepareUpload.
 */
using System.Windows;
using System.Windows.Controls;

namespace RhinoTool.UI.Views
{
    public partial class PythonTabView : UserControl
    {
        public PythonTabView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the copy cursor only for file drops; marking the event handled keeps later
        /// handlers from resetting Effects.
        /// </summary>
        private void UploadDropZone_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void UploadDropZone_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] droppedPaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (droppedPaths != null && droppedPaths.Length > 0)
                {
                    // With any other DataContext the dropped paths are silently ignored.
                    if (this.DataContext is ViewModels.PythonTabViewModel vm)
                    {
                        vm.PrepareUpload(droppedPaths);
                    }
                }
            }
        }
    }
}
