/*
 * Derives a machine identifier by joining machine name and user name with a hyphen,
 * Base64-encoding the UTF-8 bytes, dropping '=' padding and uppercasing the result.
 */
using System;
using System.Text;

namespace RhinoTool.Core.Helpers
{
    public static class Fingerprint
    {
        public static string GetHardwareID()
        {
            string rawId = Environment.MachineName + "-" + Environment.UserName;
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(rawId))
                          .Replace("=", "")
                          .ToUpper();
        }
    }
}
