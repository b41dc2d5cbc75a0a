/*
 * The payload signed into a license key: the bound machine ID, expiry, customer name and license
 * type, plus an expiry check.
 */
using System;

namespace RhinoTool.Core.Licensing
{
    public class LicenseInfo
    {
        public string HardwareID { get; set; } = string.Empty;
        public DateTime ExpirationDate { get; set; }
        public string CustomerName { get; set; } = string.Empty;
        public LicenseType Type { get; set; }

        public bool IsExpired()
        {
            // The comparison uses the local clock. An ExpirationDate left at its default value
            // counts as already expired.
            return DateTime.Now > ExpirationDate;
        }
    }
}
