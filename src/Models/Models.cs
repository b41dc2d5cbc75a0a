/*
 * Data and view-model classes for the plugin's panels: script and block gallery items with their
 * asset metadata and bound commands, a license seat summary, a per-machine license entry, and a
 * bare asset record. Only LicenseEntry raises change notifications, and only for Computer,
 * ComputerNickName and DisplayComputer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RhinoTool.Models
{
    public class PythonScriptItem
    {
        public string ScriptName { get; set; }
        public string ScriptPath { get; set; }
        public ImageSource Icon { get; set; }
        public string ToolTip { get; set; }
        public ICommand RunCommand { get; set; }

        public string Group { get; set; }
        public string CreatedBy { get; set; }
        public string Status { get; set; }
        public List<string> Files { get; set; }
        /// <summary>
        /// The match on "Approved" ignores case; a null status or any other value is not approved.
        /// </summary>
        public bool IsApproved => string.Equals(Status, "Approved", StringComparison.OrdinalIgnoreCase);
    }

    public class LicenseSummary
    {
        public string ProductName { get; set; } = "";
        public string Edition { get; set; } = "";
        public string Aud { get; set; } = "";
        public int TotalSeats { get; set; }
        public int UsedSeats { get; set; }
        /// <summary>
        /// Clamped at zero so over-allocation shows 0 rather than a negative count. Example: 5
        /// total and 7 used gives 0.
        /// </summary>
        public int AvailableSeats => Math.Max(0, TotalSeats - UsedSeats);
        public DateTime? ExpirationDate { get; set; }
    }

    public class LicenseEntry : System.ComponentModel.INotifyPropertyChanged
    {
        private string _computer = "";
        private string _computerNickName = "";

        public string Computer
        {
            get => _computer;
            // Setting Computer also raises DisplayComputer, because that text is derived from it.
            set { if (_computer != value) { _computer = value; OnPropertyChanged(nameof(Computer)); OnPropertyChanged(nameof(DisplayComputer)); } }
        }
        public string ComputerNickName
        {
            get => _computerNickName;
            set { if (_computerNickName != value) { _computerNickName = value; OnPropertyChanged(nameof(ComputerNickName)); OnPropertyChanged(nameof(DisplayComputer)); } }
        }
        public string DisplayComputer
        {
            get
            {
                var nick = ComputerNickName;
                // Example: nickname "Lab-3" with computer "PC042" shows "Lab-3(PC042)". A blank
                // nickname shows the computer name alone.
                if (!string.IsNullOrWhiteSpace(nick)) return nick + "(" + Computer + ")";
                return Computer;
            }
        }
        /// <summary>
        /// These auto-properties raise no change notification, so bound UI will not refresh when
        /// they are reassigned.
        /// </summary>
        public string User { get; set; } = "";
        public string IpAddress { get; set; } = "";
        public string Serial { get; set; } = "";
        public string OS { get; set; } = "";
        public string CpuCores { get; set; } = "";
        public string Product { get; set; } = "";
        public string Status { get; set; } = "";
        public DateTime? IssuedAt { get; set; }
        public DateTime? ExpiresAt { get; set; }

        public string EntityId { get; set; } = "";

        public string EntityLabel { get; set; } = "";

        public string RawData { get; set; } = "";

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

        /// <summary>
        /// No notification is raised for this property, so the text changes only when a binding
        /// re-reads it.
        /// </summary>
        public string UsageTimeText
        {
            get
            {
                if (!IssuedAt.HasValue) return "-";
                // IssuedAt is treated as UTC, so a local-time value would be off by the UTC
                // offset.
                TimeSpan ts = DateTime.UtcNow - IssuedAt.Value;
                // An issue time in the future shows "0m".
                if (ts.TotalSeconds < 0) return "0m";
                // Units are truncated, not rounded. Examples: 1 day 3.5 hours gives "1d 3h", 2
                // hours 5 minutes gives "2h 5m", and 45 minutes gives "45m".
                if (ts.TotalDays >= 1) return $"{(int)ts.TotalDays}d {ts.Hours}h";
                if (ts.TotalHours >= 1) return $"{(int)ts.TotalHours}h {ts.Minutes}m";
                return $"{(int)ts.TotalMinutes}m";
            }
        }
    }

    public class BlockItem
    {
        public string Name { get; set; }
        public string FilePath { get; set; }
        public ImageSource ImagePath { get; set; }
        public string ToolTip { get; set; }
        public ICommand InsertCommand { get; set; }
        public string GroupName { get; set; }
        public string CreatedBy { get; set; }
        public string Status { get; set; }
        public List<string> Files { get; set; }
        public bool IsApproved => string.Equals(Status, "Approved", StringComparison.OrdinalIgnoreCase);
    }

    public class AssetInfo
    {
        public string Name { get; set; }
        public string CreatedBy { get; set; }
        public string Status { get; set; }
        public string Group { get; set; }
        public string Tooltip { get; set; }
        public List<string> Files { get; set; }
    }
}
