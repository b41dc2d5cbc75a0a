/*
 * Backs a license entry window. The constructor fills HardwareId for display and copying. The
 * activate command writes the typed key to license.lic under the user's application data folder,
 * then closes the window passed as the parameter.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using RhinoTool.Core.Helpers;
using RhinoTool.UI.Core;

namespace RhinoTool.UI.ViewModels
{
    public class LicenseInputViewModel : ViewModelBase
    {
        private string _hardwareId = string.Empty;
        private string _licenseKey = string.Empty;

        public LicenseInputViewModel()
        {
            HardwareId = Fingerprint.GetHardwareID();
            CopyIdCommand = new RelayCommand(_ => { Clipboard.SetText(HardwareId); MessageBox.Show("Đã copy ID!"); });
            ActivateCommand = new RelayCommand(ExecuteActivate);
        }

        public string HardwareId { get => _hardwareId; set => SetProperty(ref _hardwareId, value); }
        public string LicenseKey { get => _licenseKey; set => SetProperty(ref _licenseKey, value); }

        public ICommand CopyIdCommand { get; }
        public ICommand ActivateCommand { get; }

        private void ExecuteActivate(object parameter)
        {
            // A blank or whitespace-only key returns without any message. A padded key such as "
            // AB12  " passes this check and is saved as "AB12".
            if (string.IsNullOrWhiteSpace(LicenseKey)) return;

            try
            {
                string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RhinoTool");
                if (!Directory.Exists(appData)) Directory.CreateDirectory(appData);

                // WriteAllText replaces any existing license.lic.
                File.WriteAllText(Path.Combine(appData, "license.lic"), LicenseKey.Trim());
                MessageBox.Show("Đã lưu mã kích hoạt!");

                // The window closes only when the view passes itself as the parameter; otherwise
                // it stays open after saving.
                if (parameter is Window window)
                {
                    window.DialogResult = true;
                    window.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure from creating the folder or writing the file lands here, and the
                // window stays open.
                MessageBox.Show("Lỗi lưu file: " + ex.Message);
            }
        }
    }
}
