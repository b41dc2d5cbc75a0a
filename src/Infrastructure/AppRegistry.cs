/*
 * Reads per-user settings from two HKCU key paths to resolve the asset server URL and the client
 * username. The tool's own key is tried first and the second key is the fallback.
 */
using System;
using Microsoft.Win32;

namespace RhinoTool.Infrastructure
{
    public static class AppRegistry
    {
        public const string PrimaryRootKey   = @"Software\RalveLio\RhinoTool";
        public const string SecondaryRootKey = @"Software\RalveLio\ZWCAD";

        public static string GetServerUrl()
        {
            string url = GetValue(PrimaryRootKey, "serverurl");
            // Lookup order is primary serverurl, primary serverdir, secondary serverurl, secondary
            // serverdir; the first non-blank value wins.
            if (string.IsNullOrWhiteSpace(url)) url = GetValue(PrimaryRootKey, "serverdir");
            if (string.IsNullOrWhiteSpace(url))
            {
                url = GetValue(SecondaryRootKey, "serverurl");
                if (string.IsNullOrWhiteSpace(url))
                    url = GetValue(SecondaryRootKey, "serverdir");
            }
            if (string.IsNullOrWhiteSpace(url) || !url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                url = "http://assetserver.example:5511";
            return url.Trim().TrimEnd('/');
        }

        public static string GetClientUsername()
        {
            string user = GetValue(PrimaryRootKey, "clientusername");
            if (string.IsNullOrWhiteSpace(user))
                user = GetValue(SecondaryRootKey, "clientusername");
            if (string.IsNullOrWhiteSpace(user))
                user = Environment.UserName;
            return user.Trim();
        }

        private static string GetValue(string rootKey, string name)
        {
            // Checks HKEY_CURRENT_USER only, avoiding HKLM Access Denied exceptions with CA1416 warnings.
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(rootKey);
                // A value that is not a string comes back null through the as-cast. A missing key
                // or any exception also yields null.
                return key?.GetValue(name, null) as string;
            }
            catch { }
            return null;
        }
    }
}
