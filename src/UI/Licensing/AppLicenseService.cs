using System;
using System.IO;
using RhinoTool.Core.Helpers;
using RhinoTool.Core.Licensing;

namespace RhinoTool.UI.Licensing
{
    /// <summary>
    /// Checks the activation key that LicenseInputViewModel saves (license.lic in the RhinoTool folder
    /// of the user's application data) against the product's public key and this machine's id.
    /// </summary>
    public class AppLicenseService
    {
        public static string LicenseFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RhinoTool", "license.lic");

        /// <summary>
        /// True only for a key that verifies, names this machine and has not expired. Not silent, a
        /// failed check opens the activation window as a dialog and checks again.
        /// </summary>
        public bool CheckLicense(bool silent)
        {
            if (IsValid()) return true;
            if (silent) return false;

            ShowActivationWindow();
            return IsValid();
        }

        // The WPF window is reached only from here, so the silent check runs without WPF.
        private static void ShowActivationWindow() => new Views.LicenseInputWindow().ShowDialog();

        private static bool IsValid()
        {
            if (!File.Exists(LicenseFilePath)) return false;
            string key = File.ReadAllText(LicenseFilePath).Trim();
            LicenseInfo info = LicenseChecker.ValidateLicense(key, Properties.Resources.PublicKey);
            return info != null && info.HardwareID == Fingerprint.GetHardwareID() && !info.IsExpired();
        }
    }
}
