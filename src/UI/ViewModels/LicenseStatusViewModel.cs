/*
 * Backs the licence status tab. Each load command builds a fresh CloudZooService.CloudZooConfig
 * from the current AuthToken and a copy of the Entities rows, then awaits one of the service's
 * three queries. It copies the result into the bound collections. Owned-licence results fill
 * OwnedLicenses and TotalSeats, while live and historical usage results both go through ShowUsage,
 * which refills Summaries and Entries. Every query ends by setting StatusText through Status, so
 * the query that finishes last decides what is shown. The log commands only read or clear the file
 * behind LicenseStatusLogger and mirror it in LogText.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RhinoTool.Models;
using RhinoTool.UI.Core;
using RhinoTool.UI.Licensing;

namespace RhinoTool.UI.ViewModels
{
    /// <summary>
    /// Licence status tab: queries CloudZoo with the token and entity rows entered here, and shows
    /// the licence log. Touches no WPF type at run time.
    /// </summary>
    public class LicenseStatusViewModel : ViewModelBase
    {
        private readonly CloudZooService _service = new CloudZooService();
        private string _authToken = string.Empty;
        private int _totalSeats;
        private string _statusText = string.Empty;
        private string _logText = string.Empty;

        public LicenseStatusViewModel()
        {
            LoadOwnedCommand = new RelayCommand(async _ => await LoadOwnedAsync());
            LoadLiveCommand = new RelayCommand(async _ => await LoadLiveAsync());
            LoadHistoricalCommand = new RelayCommand(async _ => await LoadHistoricalAsync());
            ShowLogCommand = new RelayCommand(_ => LogText = LicenseStatusLogger.ReadAll());
            // Clearing the file and then the text keeps LogText matching the emptied log without
            // reading the file again.
            ClearLogCommand = new RelayCommand(_ => { LicenseStatusLogger.Clear(); LogText = string.Empty; });
        }

        public string AuthToken { get => _authToken; set => SetProperty(ref _authToken, value); }
        public ObservableCollection<CloudZooService.EntityGroup> Entities { get; } = new ObservableCollection<CloudZooService.EntityGroup>();

        public ObservableCollection<CloudZooService.OwnedLicense> OwnedLicenses { get; } = new ObservableCollection<CloudZooService.OwnedLicense>();
        /// <summary>
        /// Set only by the owned-licence query; the usage queries leave it as it was.
        /// </summary>
        public int TotalSeats { get => _totalSeats; set => SetProperty(ref _totalSeats, value); }
        public ObservableCollection<LicenseSummary> Summaries { get; } = new ObservableCollection<LicenseSummary>();
        public ObservableCollection<LicenseEntry> Entries { get; } = new ObservableCollection<LicenseEntry>();

        /// <summary>The service's error text, or "OK" after a query that fully succeeded.</summary>
        public string StatusText { get => _statusText; set => SetProperty(ref _statusText, value); }

        public string LogText { get => _logText; set => SetProperty(ref _logText, value); }
        public string LogPath => LicenseStatusLogger.LogPath;

        public ICommand LoadOwnedCommand { get; }
        public ICommand LoadLiveCommand { get; }
        public ICommand LoadHistoricalCommand { get; }
        public ICommand ShowLogCommand { get; }
        public ICommand ClearLogCommand { get; }

        public async Task LoadOwnedAsync()
        {
            // Config copies Entities with ToList, so rows added or removed while this query awaits
            // do not change what was sent.
            var result = await _service.GetOwnedLicensesAsync(Config());
            // The old rows are cleared only after the await, so they stay visible while the query
            // runs and are then replaced by whatever the result holds.
            OwnedLicenses.Clear();
            foreach (var l in result.Licenses) OwnedLicenses.Add(l);
            TotalSeats = result.TotalSeats;
            StatusText = Status(result.Success, result.Error);
        }

        public async Task LoadLiveAsync() => ShowUsage(await _service.GetLiveUsageAsync(Config()));

        public async Task LoadHistoricalAsync() => ShowUsage(await _service.GetHistoricalUsageAsync(Config()));

        private CloudZooService.CloudZooConfig Config() => new CloudZooService.CloudZooConfig
        {
            AuthToken = AuthToken,
            Entities = Entities.ToList(),
        };

        /// <summary>
        /// Live and historical results both land here, so the two queries overwrite each other's
        /// Summaries and Entries.
        /// </summary>
        private void ShowUsage(CloudZooService.CloudZooResult result)
        {
            Summaries.Clear();
            foreach (var s in result.Summaries) Summaries.Add(s);
            Entries.Clear();
            foreach (var e in result.Entries) Entries.Add(e);
            StatusText = Status(result.Success, result.Error);
        }

        // A success may still carry a "Partial: ..." error, which is shown as is.
        private static string Status(bool success, string error) =>
            success && string.IsNullOrEmpty(error) ? "OK" : error;
    }
}
