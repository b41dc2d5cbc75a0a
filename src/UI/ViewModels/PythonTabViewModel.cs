/*
 * Backs a tab that lists Python scripts and 3dm blocks, which can be run or inserted into Rhino.
 * On construction and on reload it fetches approved and pending asset lists from the server URL
 * that AppRegistry returns. It downloads each listed file into a per-type local cache folder, then
 * rebuilds the bound collections on the UI dispatcher, splitting items into all, own, pending and
 * approved sets by the current user's role and group. If any step of the server sync throws, it
 * falls back to scanning a user-chosen local folder, whose path is kept in a roaming settings text
 * file. A separate upload flow fills the UploadAsset properties from chosen files or an existing
 * item; ConfirmUpload, DeleteAsset and ToggleStatusAsset then call AssetService and reload
 * everything.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;
using RhinoTool.Models;
using RhinoTool.UI.Core;
using RhinoTool.Infrastructure;

namespace RhinoTool.UI.ViewModels
{
    public class PythonTabViewModel : ViewModelBase
    {
        /// <summary>
        /// Keys read from a .txt sidecar next to a local script or block. ParseTxtFile builds a
        /// case-insensitive dictionary, so "tooltip=" matches as well. KEY_GROUP is also the
        /// property name that script grouping uses in the collection view.
        /// </summary>
        private const string KEY_TOOLTIP = "ToolTip";
        private const string KEY_GROUP = "Group";
        /// <summary>
        /// Group given to a local script that sits directly in FolderPath and whose sidecar has no
        /// Group value.
        /// </summary>
        private const string DEFAULT_GROUP = "Scripts";

        // ── Constants & Cache ──────────────────────────────────────────
        private readonly string SETTINGS_FILE = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "RhinoTool_PythonPath.txt");

        /// <summary>
        /// Root of the download cache. Files are stored under Cache\&lt;type&gt;\&lt;asset
        /// name&gt;\, where type is "Python" or "Block". The sync code and the cache item builders
        /// derive their paths from this root the same way, so the layouts must stay in step.
        /// </summary>
        private readonly string _cacheDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "RhinoTool", "Cache");

        // ── State ─────────────────────────────────────────────────────

        private string _folderPath = "";
        /// <summary>
        /// Initial status, shown until a folder is restored or a sync finishes and replaces it.
        /// </summary>
        private string _statusText = "📂 Chưa chọn thư mục. Nhấn Browse để chọn.";
        private bool _isLoading;
        /// <summary>
        /// Captured in the constructor so that collection changes made after an await, which may
        /// resume on another thread, are marshalled back to the UI thread. The view model must
        /// therefore be created on the UI thread.
        /// </summary>
        private readonly Dispatcher _uiDispatcher;

        // ── Upload State ──────────────────────────────────────────────
        private bool _isEditingAssetUpload;
        /// <summary>
        /// Upload form state. PrepareUpload and EditAsset fill it and ConfirmUpload reads it, so
        /// these initial defaults are overwritten before the form is shown.
        /// </summary>
        private string _uploadAssetName = "";
        private string _uploadAssetGroup = "Other";
        private string _uploadAssetToolTip = "No description.";
        private string _uploadAssetType = "Python";
        private string _uploadAssetMainPath = "";
        private string _uploadAssetPngPath = "";
        private string _uploadAssetTxtPath = "";

        // ── Collections Holding Cached Data ──────────────────────────
        public ObservableCollection<PythonScriptItem> Scripts { get; } = new ObservableCollection<PythonScriptItem>();
        /// <summary>
        /// Scripts and Blocks are the sources behind GroupedScripts and GroupedBlocks. After a
        /// server sync they hold every approved item that has its main file in the cache, plus the
        /// current user's own pending items.
        /// </summary>
        public ObservableCollection<BlockItem>        Blocks  { get; } = new ObservableCollection<BlockItem>();

        // ── Role-based Filtering Collections ────────────────────────
        public ObservableCollection<PythonScriptItem> MyScripts { get; } = new ObservableCollection<PythonScriptItem>();
        /// <summary>
        /// Items whose CreatedBy equals the current user, compared case-insensitively, whether
        /// approved or pending. A local fallback load leaves these empty.
        /// </summary>
        public ObservableCollection<BlockItem>        MyBlocks  { get; } = new ObservableCollection<BlockItem>();

        /// <summary>
        /// Pending items shown to their creator, to a leader whose group matches the creator's
        /// group, or to any leader whose own group is ADMIN.
        /// </summary>
        public ObservableCollection<PythonScriptItem> PendingScripts { get; } = new ObservableCollection<PythonScriptItem>();
        public ObservableCollection<BlockItem>        PendingBlocks  { get; } = new ObservableCollection<BlockItem>();

        /// <summary>
        /// Every approved item whose main file was found in the cache, whoever created it.
        /// </summary>
        public ObservableCollection<PythonScriptItem> ApprovedScripts { get; } = new ObservableCollection<PythonScriptItem>();
        public ObservableCollection<BlockItem>        ApprovedBlocks  { get; } = new ObservableCollection<BlockItem>();

        // ── Properties ────────────────────────────────────────────────

        public string FolderPath
        {
            get => _folderPath;
            // Also raises CanLoad, because the can-execute check of LoadScriptsCommand reads it.
            set { _folderPath = value; OnPropertyChanged(); OnPropertyChanged(nameof(CanLoad)); }
        }

        public string StatusText
        {
            get => _statusText;
            set { _statusText = value; OnPropertyChanged(); }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set { _isLoading = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Computed with no backing field. Collection changes do not notify it, so every rebuild
        /// path raises IsEmpty explicitly when it finishes.
        /// </summary>
        public bool IsEmpty => Scripts.Count == 0 && Blocks.Count == 0;

        /// <summary>True khi đã chọn folder nào đó.</summary>
        public bool CanLoad => !string.IsNullOrWhiteSpace(FolderPath);

        // ── Role and Admin Properties ───────────────────────────────
        public string CurrentUser => RoleService.CurrentUser;
        public bool IsLeader => RoleService.IsLeader;
        /// <summary>
        /// True when the current user matches either of two fixed names or the current group is
        /// ADMIN, all compared case-insensitively. Only ReloadAllAsync raises change notification
        /// for it, so the UI picks up role changes on reload.
        /// </summary>
        public bool IsSuperAdmin =>
            RoleService.CurrentUser.Equals("USR01", StringComparison.OrdinalIgnoreCase) ||
            RoleService.CurrentUser.Equals("admin", StringComparison.OrdinalIgnoreCase) ||
            RoleService.CurrentGroup.Equals("ADMIN", StringComparison.OrdinalIgnoreCase);

        /// <summary>ICollectionView phục vụ gắn GroupDescription vào ListBox View.</summary>
        public ICollectionView GroupedScripts { get; }
        /// <summary>
        /// Blocks are grouped by "GroupName" because BlockItem stores its group there, while
        /// scripts are grouped by their Group property through KEY_GROUP.
        /// </summary>
        public ICollectionView GroupedBlocks { get; }

        // ── Commands ─────────────────────────────────────────────────

        public ICommand BrowseFolderCommand { get; }
        /// <summary>
        /// LoadScriptsCommand and ReloadScriptsCommand both rescan the local folder only.
        /// ReloadCommand is the one that syncs with the server.
        /// </summary>
        public ICommand LoadScriptsCommand { get; }
        public ICommand ReloadScriptsCommand { get; }
        public ICommand OpenFolderCommand { get; }
        public ICommand ReloadCommand { get; }

        // ── Upload & Asset Admin Properties ─────────────────────────
        public bool IsEditingAssetUpload
        {
            get => _isEditingAssetUpload;
            // Shows or hides the upload and edit form. PrepareUpload and EditAsset set it true;
            // cancelling or a successful upload sets it false.
            set { _isEditingAssetUpload = value; OnPropertyChanged(nameof(IsEditingAssetUpload)); }
        }

        public string UploadAssetName
        {
            get => _uploadAssetName;
            set { _uploadAssetName = value; OnPropertyChanged(); }
        }

        public string UploadAssetGroup
        {
            get => _uploadAssetGroup;
            set { _uploadAssetGroup = value; OnPropertyChanged(); }
        }

        public string UploadAssetToolTip
        {
            get => _uploadAssetToolTip;
            set { _uploadAssetToolTip = value; OnPropertyChanged(); }
        }

        public string UploadAssetType
        {
            get => _uploadAssetType;
            set { _uploadAssetType = value; OnPropertyChanged(); }
        }

        public string UploadAssetMainPath
        {
            get => _uploadAssetMainPath;
            set { _uploadAssetMainPath = value; OnPropertyChanged(); }
        }

        public string UploadAssetPngPath
        {
            get => _uploadAssetPngPath;
            set { _uploadAssetPngPath = value; OnPropertyChanged(); }
        }

        public string UploadAssetTxtPath
        {
            get => _uploadAssetTxtPath;
            set { _uploadAssetTxtPath = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// These commands take a command parameter. SelectUploadFiles reads "Block" to choose the
        /// dialog filter. Edit, delete and toggle expect a PythonScriptItem or BlockItem and do
        /// nothing for any other value.
        /// </summary>
        public ICommand SelectUploadFilesCommand { get; }
        public ICommand ConfirmUploadCommand { get; }
        public ICommand CancelUploadCommand { get; }

        public ICommand EditAssetCommand { get; }
        public ICommand DeleteAssetCommand { get; }
        public ICommand ToggleStatusAssetCommand { get; }

        public PythonTabViewModel()
        {
            // Whatever dispatcher the constructing thread owns becomes the target for every later
            // Invoke.
            _uiDispatcher = Dispatcher.CurrentDispatcher;

            // Build CollectionViews
            var cvsScripts = new CollectionViewSource { Source = Scripts };
            // Grouping is attached before the views are exposed. The rebuild code calls Refresh
            // after bulk changes so groups are recomputed.
            cvsScripts.GroupDescriptions.Add(new PropertyGroupDescription(KEY_GROUP));
            GroupedScripts = cvsScripts.View;

            var cvsBlocks = new CollectionViewSource { Source = Blocks };
            cvsBlocks.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            GroupedBlocks = cvsBlocks.View;

            BrowseFolderCommand   = new RelayCommand(_ => BrowseFolder());
            // Load stays disabled until FolderPath is non-blank. Opening the folder requires the
            // directory to exist when the command is queried.
            LoadScriptsCommand    = new RelayCommand(_ => LoadLocalScriptsFallback(), _ => CanLoad);
            ReloadScriptsCommand  = new RelayCommand(_ => LoadLocalScriptsFallback());
            OpenFolderCommand     = new RelayCommand(_ => OpenInExplorer(), _ => Directory.Exists(FolderPath));
            // ReloadAllAsync catches its own exceptions, so this async lambda does not surface
            // sync errors.
            ReloadCommand         = new RelayCommand(async _ => await ReloadAllAsync());

            // Upload etc
            SelectUploadFilesCommand = new RelayCommand(p => SelectUploadFiles(p));
            ConfirmUploadCommand = new RelayCommand(_ => ConfirmUpload());
            CancelUploadCommand = new RelayCommand(_ => CancelUpload());

            EditAssetCommand = new RelayCommand(p => EditAsset(p));
            DeleteAssetCommand = new RelayCommand(p => DeleteAsset(p));
            ToggleStatusAssetCommand = new RelayCommand(p => ToggleStatusAsset(p));

            // The saved path is restored before the sync starts, so that if the sync fails, the
            // local fallback already has a folder to scan.
            RestoreSavedPath();
            RhinoTool.Infrastructure.RoleService.Refresh();
            // Fire-and-forget: the constructor returns before the sync finishes, and IsLoading
            // signals progress to the view in the meantime.
            _ = ReloadAllAsync();
        }

        // ── Browse Folder ─────────────────────────────────────────────

        private void BrowseFolder()
        {
            // Uses a file dialog as a folder picker. ValidateNames and CheckFileExists are off so
            // that the placeholder file name is accepted, and only the directory part of the
            // result is kept.
            var dialog = new OpenFileDialog
            {
                Title = "Chọn thư mục chứa Python scripts (.py)",
                ValidateNames = false,
                CheckFileExists = false,
                CheckPathExists = true,
                FileName = "Chọn_thư_mục_này"
            };
            if (!string.IsNullOrEmpty(FolderPath) && Directory.Exists(FolderPath))
                dialog.InitialDirectory = FolderPath;

            if (dialog.ShowDialog() == true)
            {
                // Strips the placeholder file name. For example, a result of
                // "D:\Tools\<placeholder>" gives "D:\Tools".
                var dir = Path.GetDirectoryName(dialog.FileName) ?? "";
                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                {
                    FolderPath = dir;
                    // Persisted before the scan, so the choice survives even if scanning the
                    // folder fails.
                    SavePath(FolderPath);
                    LoadLocalScriptsFallback();
                }
            }
        }

        // ── Local Load (Fallback Only) ────────────────────────────────

        private void LoadLocalScriptsFallback()
        {
            // Gọi trên UI thread
            _uiDispatcher.Invoke(() =>
            {
                // All eight collections are cleared, so a local load replaces server results
                // entirely. Local items are only ever added to Scripts and Blocks, never to the
                // My, Pending or Approved sets.
                Scripts.Clear();
                Blocks.Clear();
                MyScripts.Clear();
                MyBlocks.Clear();
                PendingScripts.Clear();
                PendingBlocks.Clear();
                ApprovedScripts.Clear();
                ApprovedBlocks.Clear();

                // When no usable folder is set, the lists stay empty and a prompt is shown. This
                // return comes before the try block, so the finally that raises IsEmpty does not
                // run on this path.
                if (string.IsNullOrWhiteSpace(FolderPath) || !Directory.Exists(FolderPath))
                {
                    StatusText = "📂 Chưa chọn thư mục local fallback. Nhấn Browse để chọn.";
                    return;
                }

                try
                {
                    // Python
                    var pyFiles = Directory.GetFiles(FolderPath, "*.py", SearchOption.AllDirectories)
                                           .OrderBy(f => Path.GetFileNameWithoutExtension(f));
                    // Searches all subfolders and orders files by name without extension rather
                    // than by full path. Same-named files from different subfolders both appear,
                    // next to each other.
                    foreach (var file in pyFiles)
                        Scripts.Add(BuildScriptItem(file));

                    // Blocks
                    var blockFiles = Directory.GetFiles(FolderPath, "*.3dm", SearchOption.AllDirectories)
                                              .OrderBy(f => Path.GetFileNameWithoutExtension(f));
                    foreach (var file in blockFiles)
                        Blocks.Add(BuildBlockItem(file));

                    // Regroups both views once after the bulk adds, instead of once per item.
                    GroupedScripts.Refresh();
                    GroupedBlocks.Refresh();
                    StatusText = $"✓ Local: {Scripts.Count} scripts, {Blocks.Count} blocks.";
                }
                catch (Exception ex)
                {
                    // An exception partway through, such as from a directory that cannot be read,
                    // leaves whatever was already added in place; nothing is rolled back.
                    StatusText = $"✗ Lỗi: {ex.Message}";
                }
                finally
                {
                    // Runs on both the success and the error path of the scan.
                    OnPropertyChanged(nameof(IsEmpty));
                }
            });
        }

        // ── API & Server Sync ─────────────────────────────────────────

        public async Task ReloadAllAsync()
        {
            // Set on the calling thread; the constructor call comes from the UI thread.
            IsLoading = true;
            StatusText = "🔄 Đang đồng bộ với server...";

            try
            {
                // Roles are refreshed first and the dependent properties notified, because the
                // visibility filtering below reads these roles.
                RoleService.Refresh();
                OnPropertyChanged(nameof(CurrentUser));
                OnPropertyChanged(nameof(IsLeader));
                OnPropertyChanged(nameof(IsSuperAdmin));

                // Base URL. The endpoints below append
                // /api/assets/{approved|pending}/RhinoTool/{Python|Block}.
                string serverUrl = AppRegistry.GetServerUrl();

                // 1. Fetch from server
                var approvedScripts = await FetchAssetsAsync($"{serverUrl}/api/assets/approved/RhinoTool/Python");
                // The four requests run one after another. A non-success status throws from
                // FetchAssetsAsync, which jumps straight to the catch and the local fallback, so
                // no partial server result is shown.
                var pendingScripts  = await FetchAssetsAsync($"{serverUrl}/api/assets/pending/RhinoTool/Python");
                var approvedBlocks  = await FetchAssetsAsync($"{serverUrl}/api/assets/approved/RhinoTool/Block");
                var pendingBlocks   = await FetchAssetsAsync($"{serverUrl}/api/assets/pending/RhinoTool/Block");

                // 2. Sync & Download files to Cache
                foreach (var item in approvedScripts) await SyncAssetFilesAsync(item, "Python");
                // Every approved asset is downloaded again on each reload, overwriting cached
                // copies, one file at a time.
                foreach (var item in approvedBlocks)  await SyncAssetFilesAsync(item, "Block");

                // Role values are read once, so the download filter and the list building below
                // both use the same values.
                bool isLeader = RoleService.IsLeader;
                var currentUser = RoleService.CurrentUser;
                var currentGroup = RoleService.CurrentGroup;

                // Only sync pending assets if user is leader of the creator's group or the creator themselves
                foreach (var item in pendingScripts)
                {
                    // Pending visibility rule. A leader in group "G1" sees pending items by users
                    // whose group is "G1"; a leader in "ADMIN" sees all of them; a non-leader sees
                    // only their own. Only the items that pass are downloaded.
                    string creatorGroup = RoleService.GetUserGroup(item.CreatedBy);
                    bool isCreatorInMyGroup = string.Equals(creatorGroup, currentGroup, StringComparison.OrdinalIgnoreCase) || 
                                              string.Equals(currentGroup, "ADMIN", StringComparison.OrdinalIgnoreCase);
                    if ((isLeader && isCreatorInMyGroup) || string.Equals(item.CreatedBy, currentUser, StringComparison.OrdinalIgnoreCase))
                    {
                        await SyncAssetFilesAsync(item, "Python");
                    }
                }
                // Same rule for pending blocks. It has to match the checks made later when the
                // lists are built, or items would be downloaded but not listed.
                foreach (var item in pendingBlocks)
                {
                    string creatorGroup = RoleService.GetUserGroup(item.CreatedBy);
                    bool isCreatorInMyGroup = string.Equals(creatorGroup, currentGroup, StringComparison.OrdinalIgnoreCase) || 
                                              string.Equals(currentGroup, "ADMIN", StringComparison.OrdinalIgnoreCase);
                    if ((isLeader && isCreatorInMyGroup) || string.Equals(item.CreatedBy, currentUser, StringComparison.OrdinalIgnoreCase))
                    {
                        await SyncAssetFilesAsync(item, "Block");
                    }
                }

                // 3. Build view objects UI thread
                _uiDispatcher.Invoke(() =>
                {
                    // All collection changes happen inside Invoke, because after the awaits this
                    // code may be running on a pool thread.
                    Scripts.Clear();
                    Blocks.Clear();
                    MyScripts.Clear();
                    MyBlocks.Clear();
                    PendingScripts.Clear();
                    PendingBlocks.Clear();
                    ApprovedScripts.Clear();
                    ApprovedBlocks.Clear();

                    // Approved scripts (visible to all)
                    foreach (var item in approvedScripts)
                    {
                        // Null means the main .py is not in the cache, because its download failed
                        // or the name was rejected by the folder check. The asset is then skipped
                        // without any message.
                        var scriptItem = BuildScriptItemFromCache(item, "Python", "Approved");
                        if (scriptItem != null)
                        {
                            Scripts.Add(scriptItem);
                            ApprovedScripts.Add(scriptItem);
                            if (string.Equals(item.CreatedBy, currentUser, StringComparison.OrdinalIgnoreCase)) MyScripts.Add(scriptItem);
                        }
                    }

                    // Pending scripts (visible to uploader and group leader/admin)
                    foreach (var item in pendingScripts)
                    {
                        // A pending script can land only in PendingScripts (a leader reviewing
                        // it), or also in Scripts and MyScripts when the current user created it.
                        // Items that were never downloaded return null here because their file is
                        // absent.
                        var scriptItem = BuildScriptItemFromCache(item, "Python", "Pending");
                        if (scriptItem != null)
                        {
                            string creatorGroup = RoleService.GetUserGroup(item.CreatedBy);
                            bool isCreatorInMyGroup = string.Equals(creatorGroup, currentGroup, StringComparison.OrdinalIgnoreCase) || 
                                                      string.Equals(currentGroup, "ADMIN", StringComparison.OrdinalIgnoreCase);
                            if ((isLeader && isCreatorInMyGroup) || string.Equals(item.CreatedBy, currentUser, StringComparison.OrdinalIgnoreCase))
                            {
                                PendingScripts.Add(scriptItem);
                            }
                            if (string.Equals(item.CreatedBy, currentUser, StringComparison.OrdinalIgnoreCase))
                            {
                                Scripts.Add(scriptItem);
                                MyScripts.Add(scriptItem);
                            }
                        }
                    }

                    // Approved blocks (visible to all)
                    foreach (var item in approvedBlocks)
                    {
                        // Same as for scripts: the item is skipped when neither a .3dm nor a .dwg
                        // was cached.
                        var blockItem = BuildBlockItemFromCache(item, "Approved");
                        if (blockItem != null)
                        {
                            Blocks.Add(blockItem);
                            ApprovedBlocks.Add(blockItem);
                            if (string.Equals(item.CreatedBy, currentUser, StringComparison.OrdinalIgnoreCase)) MyBlocks.Add(blockItem);
                        }
                    }

                    // Pending blocks (visible to uploader and group leader/admin)
                    foreach (var item in pendingBlocks)
                    {
                        // Same split as for pending scripts: review visibility goes to
                        // PendingBlocks, and ownership adds the item to Blocks and MyBlocks.
                        var blockItem = BuildBlockItemFromCache(item, "Pending");
                        if (blockItem != null)
                        {
                            string creatorGroup = RoleService.GetUserGroup(item.CreatedBy);
                            bool isCreatorInMyGroup = string.Equals(creatorGroup, currentGroup, StringComparison.OrdinalIgnoreCase) || 
                                                      string.Equals(currentGroup, "ADMIN", StringComparison.OrdinalIgnoreCase);
                            if ((isLeader && isCreatorInMyGroup) || string.Equals(item.CreatedBy, currentUser, StringComparison.OrdinalIgnoreCase))
                            {
                                PendingBlocks.Add(blockItem);
                            }
                            if (string.Equals(item.CreatedBy, currentUser, StringComparison.OrdinalIgnoreCase))
                            {
                                Blocks.Add(blockItem);
                                MyBlocks.Add(blockItem);
                            }
                        }
                    }

                    // Rebuilds groups after all four passes, then reports the totals, which
                    // include the user's own pending items.
                    GroupedScripts.Refresh();
                    GroupedBlocks.Refresh();
                    StatusText = $"✓ Đồng bộ: {Scripts.Count} scripts, {Blocks.Count} blocks.";
                });
            }
            catch (Exception ex)
            {
                // Any exception from fetching, role lookups or cache writes ends up here. The
                // fallback sets StatusText itself, so this message is replaced once the local scan
                // runs.
                StatusText = "⚠ Lỗi đồng bộ: " + ex.Message + ". Dùng Local fallback...";
                LoadLocalScriptsFallback();
            }
            finally
            {
                // In finally, so the busy flag resets and the empty state updates on both the
                // success and the failure path.
                IsLoading = false;
                OnPropertyChanged(nameof(IsEmpty));
            }
        }

        /// <summary>
        /// Returns the parsed list for a success status; otherwise EnsureSuccessStatusCode throws
        /// HttpRequestException to the caller. A new HttpClient is created and disposed for each
        /// call.
        /// </summary>
        private async Task<List<AssetInfo>> FetchAssetsAsync(string url)
        {
            using (HttpClient client = new HttpClient())
            {
                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    return ParseAssetJson(json);
                }
                response.EnsureSuccessStatusCode();
            }
            return new List<AssetInfo>();
        }

        /// <summary>
        /// Reads the response with regular expressions instead of a JSON library. A balancing-group
        /// pattern pulls out each top-level {...} with paired inner braces, and fields are then
        /// extracted from that text.
        /// </summary>
        private List<AssetInfo> ParseAssetJson(string json)
        {
            var list = new List<AssetInfo>();
            // Blank input yields an empty list rather than an error.
            if (string.IsNullOrWhiteSpace(json)) return list;

            try
            {
                // 1. Tìm khối các đối tượng JSON: {...}
                var objectBlocks = Regex.Matches(json, @"\{(?:[^{}]|(?<open>\{)|(?<-open>\}))+(?(open)(?!))\}");

                // Each match is one top-level object; any nested object stays inside its parent's
                // text. If the whole response is a single wrapping object, it becomes one match,
                // and only the first value found for each key is used.
                foreach (Match objMatch in objectBlocks)
                {
                    string block = objMatch.Value;

                    // 2. Trích xuất từng trường trong khối JSON đó
                    string name = RobustExtract(block, "name");
                    // RobustExtract ignores case, so the second lookup on the status, group and
                    // tooltip lines finds the same value as the first. Only "creator" is a
                    // distinct fallback key.
                    string createdBy = RobustExtract(block, "CreatedBy") ?? RobustExtract(block, "creator");
                    string status = RobustExtract(block, "Status") ?? RobustExtract(block, "status");
                    string group = RobustExtract(block, "Group") ?? RobustExtract(block, "group");
                    string tooltip = RobustExtract(block, "Tooltip") ?? RobustExtract(block, "tooltip");

                    // Lấy mảng files
                    List<string> fileList = new List<string>();
                    // Takes the text between "files": [ and the first ], splits it on commas, and
                    // strips quotes and whitespace. For example, ["a.py", "a.png"] gives a.py and
                    // a.png, and empty entries are dropped.
                    var filesMatch = Regex.Match(block, @"""files""\s*:\s*\[(.*?)\]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (filesMatch.Success)
                    {
                        fileList = filesMatch.Groups[1].Value
                            .Split(',')
                            .Select(s => s.Trim('"', ' ', '\r', '\n', '\t'))
                            .Where(s => !string.IsNullOrEmpty(s))
                            .ToList();
                    }

                    // Objects without a name are dropped. Missing fields default to CreatedBy
                    // "Unknown", Status "Pending", Group "Other" when blank, and Tooltip "".
                    if (!string.IsNullOrEmpty(name))
                    {
                        list.Add(new AssetInfo
                        {
                            Name      = name,
                            CreatedBy = createdBy ?? "Unknown",
                            Status    = status ?? "Pending",
                            Group     = string.IsNullOrWhiteSpace(group) ? "Other" : group,
                            Tooltip   = tooltip ?? "",
                            Files     = fileList
                        });
                    }
                }
            }
            catch { /* Ignore parse exceptions safely */ }
            // The catch above swallows parse errors, so objects parsed before a failure are still
            // returned.
            return list;
        }

        /// <summary>
        /// Trích xuất giá trị cặp tên: "Giá trị" bất kể viết hoa hay thường
        /// </summary>
        private string RobustExtract(string json, string key)
        {
            // Matches only a string value in double quotes, and the first occurrence in the block
            // wins. A number or null gives null, and a value holding an escaped quote is cut at
            // that quote. The key is inserted into the pattern as written.
            var match = Regex.Match(json, $@"""{key}""\s*:\s*""([^""]*)""", RegexOptions.IgnoreCase);
            if (match.Success) return match.Groups[1].Value;
            return null;
        }

        /// <summary>
        /// Creates Cache\&lt;type&gt;\&lt;name&gt; and downloads each file of the asset from
        /// /updates/assets/{name}/{file} into it. BuildScriptItemFromCache and
        /// BuildBlockItemFromCache later read from the same folder.
        /// </summary>
        private async Task SyncAssetFilesAsync(AssetInfo item, string type)
        {
            string typeCacheDir = Path.Combine(_cacheDir, type);
            if (!Directory.Exists(typeCacheDir)) Directory.CreateDirectory(typeCacheDir);

            string assetFolder = Path.Combine(typeCacheDir, item.Name);
            // Skips an asset whose name resolves outside the type folder. For example, "..\x" maps
            // to Cache\x, so nothing is created or downloaded.
            if (!IsInsideFolder(typeCacheDir, assetFolder)) return;
            if (!Directory.Exists(assetFolder)) Directory.CreateDirectory(assetFolder);

            string serverUrl = AppRegistry.GetServerUrl();
            string mainExt = type == "Block" ? ".3dm" : ".py";

            // Ensure files list is populated
            if (item.Files == null || item.Files.Count == 0)
            {
                // When the server lists no files, the main, png and txt names are assumed from the
                // asset name. This changes item.Files, which later becomes the built item's Files.
                item.Files = new List<string> { item.Name + mainExt, item.Name + ".png", item.Name + ".txt" };
            }

            foreach (var fileName in item.Files)
            {
                string localPath = Path.Combine(assetFolder, fileName);
                // Checked per file as well, so a listed name such as "..\other.py" is skipped
                // while the rest still download.
                if (!IsInsideFolder(assetFolder, localPath)) continue;
                string downloadUrl = $"{serverUrl}/updates/assets/{item.Name}/{fileName}";
                await DownloadFileAsync(downloadUrl, localPath);
            }
        }

        /// <summary>
        /// GetByteArrayAsync throws on a non-success status, and the catch swallows it. A missing
        /// optional file such as the png is simply absent, and a previously cached copy stays. The
        /// body is fully buffered before being written, so a failed request leaves any existing
        /// file untouched.
        /// </summary>
        private async Task DownloadFileAsync(string url, string dest)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    byte[] data = await client.GetByteArrayAsync(url);
                    File.WriteAllBytes(dest, data);
                }
            }
            catch { /* Ignore download errors safely */ }
        }

        /// <summary>
        /// Compares full paths after adding a trailing separator to the base. For example, base
        /// C:\Cache\Python and path C:\Cache\PythonOld\x give the prefix "C:\Cache\Python\", which
        /// does not match, so the result is false. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        // ── Build Items ───────────────────────────────────────────────

        private PythonScriptItem BuildScriptItem(string pyPath)
        {
            // Builds a local script entry: the tooltip and group come from the folder layout or
            // the .txt sidecar with the same base name, and the icon from the matching .png.
            string fileNameNoExt = Path.GetFileNameWithoutExtension(pyPath);
            string parentDir     = Path.GetDirectoryName(pyPath) ?? "";
            string txt           = Path.Combine(parentDir, fileNameNoExt + ".txt");
            string png           = Path.Combine(parentDir, fileNameNoExt + ".png");

            string toolTip = fileNameNoExt;
            string group   = DEFAULT_GROUP;

            // Nếu file nằm trong sub folder thì có thể dùng tên folder làm Group nếu file txt không có
            if (!string.Equals(parentDir.TrimEnd('\\'), FolderPath.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
            {
                // A subfolder's name becomes the group. For example, FolderPath D:\Tools and file
                // D:\Tools\Walls\make_wall.py give group "Walls", and a Group= line in
                // make_wall.txt overrides it.
                group = new DirectoryInfo(parentDir).Name;
            }

            if (File.Exists(txt))
            {
                var props = ParseTxtFile(txt);
                if (props.TryGetValue(KEY_TOOLTIP, out var tt) && !string.IsNullOrWhiteSpace(tt))
                    toolTip = tt;
                if (props.TryGetValue(KEY_GROUP, out var gr) && !string.IsNullOrWhiteSpace(gr))
                    group = gr;
            }

            BitmapImage? icon = LoadIcon(png);
            // Display only; for example, "make_wall-v2" becomes "make wall v2", while ScriptPath
            // keeps the real path.
            string displayName = fileNameNoExt.Replace("_", " ").Replace("-", " ");

            // Local items are attributed to the current user and marked Approved, and Files holds
            // only the .py file name.
            var item = new PythonScriptItem
            {
                ScriptName  = displayName,
                ScriptPath  = pyPath,
                ToolTip     = toolTip,
                Group       = group,
                Icon        = icon,
                CreatedBy   = RoleService.CurrentUser,
                Status      = "Approved",
                Files       = new List<string> { Path.GetFileName(pyPath) }
            };

            // Assigned after construction because the lambda has to capture the finished item.
            item.RunCommand = new RelayCommand(_ => RunScript(item));
            return item;
        }

        /// <summary>
        /// Mirrors BuildScriptItem, but the default group is "Blocks" and the name is kept
        /// unchanged.
        /// </summary>
        private BlockItem BuildBlockItem(string blockPath)
        {
            string fileNameNoExt = Path.GetFileNameWithoutExtension(blockPath);
            string parentDir     = Path.GetDirectoryName(blockPath) ?? "";
            string txt           = Path.Combine(parentDir, fileNameNoExt + ".txt");
            string png           = Path.Combine(parentDir, fileNameNoExt + ".png");

            string toolTip = fileNameNoExt;
            string group   = "Blocks";

            if (!string.Equals(parentDir.TrimEnd('\\'), FolderPath.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
            {
                group = new DirectoryInfo(parentDir).Name;
            }

            if (File.Exists(txt))
            {
                var props = ParseTxtFile(txt);
                if (props.TryGetValue(KEY_TOOLTIP, out var tt) && !string.IsNullOrWhiteSpace(tt))
                    toolTip = tt;
                if (props.TryGetValue(KEY_GROUP, out var gr) && !string.IsNullOrWhiteSpace(gr))
                    group = gr;
            }

            // A missing or unreadable png leaves the image null.
            BitmapImage? imageSource = LoadIcon(png);

            var item = new BlockItem
            {
                Name      = fileNameNoExt,
                FilePath  = blockPath,
                ImagePath = imageSource,
                ToolTip   = toolTip,
                GroupName = group,
                CreatedBy = RoleService.CurrentUser,
                Status    = "Approved",
                Files     = new List<string> { Path.GetFileName(blockPath) }
            };

            // Captures the item so the command inserts this block's own file.
            item.InsertCommand = new RelayCommand(_ => InsertBlock(item));
            return item;
        }

        /// <summary>
        /// Expects Cache\&lt;type&gt;\&lt;name&gt;\&lt;name&gt;.py and returns null when a folder
        /// check fails or that file is absent; the png is optional. Unlike local items, the display
        /// name is the raw asset name, and the metadata comes from the server, not a sidecar.
        /// </summary>
        private PythonScriptItem? BuildScriptItemFromCache(AssetInfo item, string type, string status)
        {
            string cacheItemDir = Path.Combine(_cacheDir, type, item.Name);
            if (!IsInsideFolder(Path.Combine(_cacheDir, type), cacheItemDir)) return null;
            string pyPath = Path.Combine(cacheItemDir, item.Name + ".py");
            if (!IsInsideFolder(cacheItemDir, pyPath)) return null;
            string pngPath = Path.Combine(cacheItemDir, item.Name + ".png");

            // This check is what hides assets whose download failed.
            if (!File.Exists(pyPath)) return null;

            BitmapImage? icon = LoadIcon(pngPath);

            var scriptItem = new PythonScriptItem
            {
                ScriptName = item.Name,
                ScriptPath = pyPath,
                Icon = icon,
                ToolTip = item.Tooltip,
                Group = item.Group,
                CreatedBy = item.CreatedBy,
                Status = status,
                Files = item.Files
            };

            scriptItem.RunCommand = new RelayCommand(_ => RunScript(scriptItem));
            return scriptItem;
        }

        /// <summary>
        /// Looks in Cache\Block\&lt;name&gt; for &lt;name&gt;.3dm first, then &lt;name&gt;.dwg, and
        /// returns null if neither exists.
        /// </summary>
        private BlockItem? BuildBlockItemFromCache(AssetInfo item, string status)
        {
            string cacheItemDir = Path.Combine(_cacheDir, "Block", item.Name);
            if (!IsInsideFolder(Path.Combine(_cacheDir, "Block"), cacheItemDir)) return null;
            string filePath = Path.Combine(cacheItemDir, item.Name + ".3dm");
            if (!IsInsideFolder(cacheItemDir, filePath)) return null;
            // Falls back to a .dwg with the same base name, which the upload flow also accepts as
            // a block.
            if (!File.Exists(filePath))
            {
                filePath = Path.Combine(cacheItemDir, item.Name + ".dwg");
            }

            if (!File.Exists(filePath)) return null;

            string pngPath = Path.Combine(cacheItemDir, item.Name + ".png");
            BitmapImage? icon = LoadIcon(pngPath);

            var blockItem = new BlockItem
            {
                Name = item.Name,
                FilePath = filePath,
                ImagePath = icon,
                ToolTip = item.Tooltip,
                GroupName = item.Group,
                CreatedBy = item.CreatedBy,
                Status = status,
                Files = item.Files
            };

            blockItem.InsertCommand = new RelayCommand(_ => InsertBlock(blockItem));
            return blockItem;
        }

        // ── Parse metadata .txt ──────────────────────────────────────

        private Dictionary<string, string> ParseTxtFile(string path)
        {
            // Reads key=value lines and skips blank lines and lines starting with #. Later
            // duplicates overwrite earlier ones. For example, "Group = Walls" gives key Group and
            // value Walls. A read failure returns whatever was collected so far.
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (var raw in File.ReadAllLines(path, Encoding.UTF8))
                {
                    var line = raw.Trim();
                    if (string.IsNullOrEmpty(line) || line.StartsWith("#")) continue;

                    int eqIdx = line.IndexOf('=');
                    // An index of -1 means there is no '=', and 0 means the key is empty; both
                    // lines are skipped.
                    if (eqIdx <= 0) continue;

                    var key = line.Substring(0, eqIdx).Trim();
                    var val = line.Substring(eqIdx + 1).Trim();
                    if (!string.IsNullOrEmpty(key))
                        result[key] = val;
                }
            }
            catch { /* continue without metadata */ }
            return result;
        }

        // ── Load Icon PNG ────────────────────────────────────────────

        private BitmapImage? LoadIcon(string pngPath)
        {
            // A missing file returns null, so the item is shown without an icon.
            if (!File.Exists(pngPath)) return null;
            try
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(pngPath, UriKind.Absolute);
                // OnLoad reads the whole file during EndInit, so the png is not held open and a
                // later sync can overwrite it. DecodePixelWidth 48 decodes a small image with its
                // aspect ratio kept. Freeze allows use from any thread.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                bmp.DecodePixelWidth = 48;
                bmp.EndInit();
                bmp.Freeze();
                return bmp;
            }
            catch { return null; }
        }

        // ── Run Script ──────────────────────────────────────────────

        private void RunScript(PythonScriptItem item)
        {
            // A script whose file vanished since listing is ignored without any message.
            if (!File.Exists(item.ScriptPath)) return;
            try
            {
                // Backslashes become forward slashes and the path is quoted so that spaces
                // survive. The trailing space acts as Enter on the Rhino command line, and false
                // turns off command echo.
                string fwdPath = item.ScriptPath.Replace("\\", "/");
                Rhino.RhinoApp.RunScript($"_-RunPythonScript \"{fwdPath}\" ", false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"Lỗi khi chạy [{item.ScriptName}]:\n\n{ex.Message}",
                    "Lỗi", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // ── Insert Block ─────────────────────────────────────────────

        private void InsertBlock(BlockItem item)
        {
            if (!File.Exists(item.FilePath)) return;
            try
            {
                string fwdPath = item.FilePath.Replace("\\", "/");
                // The words after the path answer the Insert prompts in order: insert as a block,
                // pause for the user to pick the point, scale 1.0, rotation 0.
                Rhino.RhinoApp.RunScript($"_-Insert \"{fwdPath}\" _Block _Pause 1.0 0 ", false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"Lỗi khi chèn block [{item.Name}]:\n\n{ex.Message}",
                    "Lỗi", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // ── Utilities ────────────────────────────────────────────────

        private void OpenInExplorer()
        {
            // Quoted so that paths with spaces open correctly.
            if (Directory.Exists(FolderPath))
                Process.Start("explorer.exe", $"\"{FolderPath}\"");
        }

        /// <summary>
        /// Write errors are ignored; the only effect is that the next start does not restore the
        /// folder.
        /// </summary>
        private void SavePath(string path)
        {
            try { File.WriteAllText(SETTINGS_FILE, path); }
            catch { }
        }

        /// <summary>
        /// The saved path is applied only if the directory still exists; setting it also raises
        /// CanLoad.
        /// </summary>
        private void RestoreSavedPath()
        {
            try
            {
                if (File.Exists(SETTINGS_FILE))
                {
                    var saved = File.ReadAllText(SETTINGS_FILE).Trim();
                    if (Directory.Exists(saved))
                    {
                        FolderPath = saved;
                    }
                }
            }
            catch { }
        }

        // ── UPLOAD & ASSET LOGIC ────────────────────────────────────

        private void SelectUploadFiles(object? parameter)
        {
            // "Block" selects the block filter; anything else, including null, gives the script
            // filter.
            var assetType = parameter?.ToString() ?? "Python";
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                Title = assetType == "Block" ? "Chọn bộ file Block (.3dm/.dwg, .png, .txt)" : "Chọn bộ file Script (.py, .png, .txt)",
                Filter = assetType == "Block" ? "Block Files (*.3dm;*.dwg;*.png;*.txt)|*.3dm;*.dwg;*.png;*.txt" : "Script Files (*.py;*.png;*.txt)|*.py;*.png;*.txt"
            };

            if (dialog.ShowDialog() == true)
            {
                PrepareUpload(dialog.FileNames);
            }
        }

        /// <summary>
        /// The first .py, .3dm or .dwg file is the main file, and the type comes from its extension
        /// rather than from the dialog used. For example, [a.png, a.3dm, a.txt] gives main a.3dm,
        /// type Block and name "a".
        /// </summary>
        public void PrepareUpload(string[] files)
        {
            string? mainFile = files.FirstOrDefault(f => 
                f.EndsWith(".py", StringComparison.OrdinalIgnoreCase) || 
                f.EndsWith(".3dm", StringComparison.OrdinalIgnoreCase) || 
                f.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase));

            if (string.IsNullOrEmpty(mainFile))
            {
                MessageBox.Show("❌ Vui lòng chọn ít nhất 1 file .py, .3dm hoặc .dwg để bắt đầu.");
                return;
            }

            UploadAssetType = mainFile.EndsWith(".3dm", StringComparison.OrdinalIgnoreCase) || 
                              mainFile.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase) ? "Block" : "Python";

            UploadAssetMainPath = mainFile;
            // Only the first png and the first txt are kept; any other selected files are ignored.
            UploadAssetPngPath = files.FirstOrDefault(f => f.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) ?? "";
            UploadAssetTxtPath = files.FirstOrDefault(f => f.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)) ?? "";

            UploadAssetName = Path.GetFileNameWithoutExtension(mainFile);
            UploadAssetGroup = "Other";
            UploadAssetToolTip = "No description provided.";

            // Sidecar parsing here differs from ParseTxtFile: Group= and Tooltip= set those
            // fields, a "Group:" prefix also sets the group, lines with other keys are ignored,
            // and lines without '=' build a description. For example, "Group=Walls" followed by
            // "Draws a wall" gives group Walls and tooltip "Draws a wall".
            if (!string.IsNullOrEmpty(UploadAssetTxtPath) && File.Exists(UploadAssetTxtPath))
            {
                try
                {
                    var lines = File.ReadAllLines(UploadAssetTxtPath);
                    string descAccumulated = "";
                    foreach (var line in lines)
                    {
                        if (line.Contains("="))
                        {
                            var parts = line.Split(new[] { '=' }, 2);
                            string key = parts[0].Trim();
                            string val = parts[1].Trim();
                            if (key.Equals("Group", StringComparison.OrdinalIgnoreCase)) UploadAssetGroup = val;
                            else if (key.Equals("Tooltip", StringComparison.OrdinalIgnoreCase)) UploadAssetToolTip = val;
                        }
                        else if (line.StartsWith("Group:", StringComparison.OrdinalIgnoreCase))
                        {
                            UploadAssetGroup = line.Substring(6).Trim();
                        }
                        else
                        {
                            descAccumulated += line + "\n";
                        }
                    }
                    // The free text is used only when no Tooltip= line replaced the default.
                    if ((string.IsNullOrWhiteSpace(UploadAssetToolTip) || UploadAssetToolTip == "No description provided.") && !string.IsNullOrWhiteSpace(descAccumulated))
                    {
                        UploadAssetToolTip = descAccumulated.Trim();
                    }
                }
                catch { }
            }

            // The form is shown only after every field is filled.
            IsEditingAssetUpload = true;
        }

        private async void ConfirmUpload()
        {
            try
            {
                // Blank fields get defaults. A fresh sidecar named after the asset is written to
                // the temp folder, so the upload always carries the current form values;
                // UploadAssetTxtPath is not sent.
                string groupVal = string.IsNullOrWhiteSpace(UploadAssetGroup) ? "Other" : UploadAssetGroup.Trim();
                string tooltipVal = string.IsNullOrWhiteSpace(UploadAssetToolTip) ? "No description." : UploadAssetToolTip.Trim();
                
                string tempTxt = Path.Combine(Path.GetTempPath(), UploadAssetName + ".txt");
                File.WriteAllLines(tempTxt, new[]
                {
                    "Group=" + groupVal,
                    "Tooltip=" + tooltipVal,
                    "CreatedBy=" + RoleService.CurrentUser,
                    "Status=Pending"
                });

                // The outcome is reported as a bool. Because this method is async void, every
                // exception has to be caught here, which the surrounding try does.
                bool success = await AssetService.UploadAssetAsync(UploadAssetMainPath, UploadAssetPngPath, tempTxt, UploadAssetName, UploadAssetType, groupVal, tooltipVal);

                if (success)
                {
                    MessageBox.Show("✅ Đã gửi " + UploadAssetType + " lên Server thành công!");
                    IsEditingAssetUpload = false;
                    // Reload so that the new pending item appears in MyScripts or MyBlocks and the
                    // pending lists.
                    await ReloadAllAsync();
                }
                else
                {
                    MessageBox.Show("❌ Lỗi khi gửi File lên Server.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("❌ Lỗi khi gửi: " + ex.Message);
            }
        }

        private void CancelUpload()
        {
            IsEditingAssetUpload = false;
        }

        /// <summary>
        /// Fills the form from an existing item and locates its cached files, so a confirm
        /// re-uploads them under the same name.
        /// </summary>
        private void EditAsset(object? parameter)
        {
            string name = "";
            string group = "";
            string tooltip = "";
            string type = "";

            if (parameter is PythonScriptItem pyItem)
            {
                name = pyItem.ScriptName;
                group = pyItem.Group;
                tooltip = pyItem.ToolTip;
                type = "Python";
            }
            else if (parameter is BlockItem blockItem)
            {
                name = blockItem.Name;
                group = blockItem.GroupName;
                tooltip = blockItem.ToolTip;
                type = "Block";
            }
            else return;

            UploadAssetName = name;
            UploadAssetGroup = group;
            UploadAssetToolTip = tooltip;
            UploadAssetType = type;

            // The main file is <name>.py, or for blocks <name>.3dm and then <name>.dwg. The png
            // and txt paths are set without checking that they exist.
            string cacheItemDir = Path.Combine(_cacheDir, type, name);
            string ext = type == "Block" ? ".3dm" : ".py";
            string mainFile = Path.Combine(cacheItemDir, name + ext);
            if (!File.Exists(mainFile) && type == "Block") mainFile = Path.Combine(cacheItemDir, name + ".dwg");

            if (File.Exists(mainFile))
            {
                UploadAssetMainPath = mainFile;
                UploadAssetPngPath = Path.Combine(cacheItemDir, name + ".png");
                UploadAssetTxtPath = Path.Combine(cacheItemDir, name + ".txt");
            }
            else
            {
                // Cleared when no cached main file is found, so the form does not carry paths over
                // from an earlier upload.
                UploadAssetMainPath = "";
                UploadAssetPngPath = "";
                UploadAssetTxtPath = "";
            }

            IsEditingAssetUpload = true;
        }

        /// <summary>
        /// Asks for confirmation, then asks the server to delete. A false result shows an error and
        /// the lists are not reloaded.
        /// </summary>
        private async void DeleteAsset(object? parameter)
        {
            string name = "";
            string type = "";

            if (parameter is PythonScriptItem pyItem)
            {
                name = pyItem.ScriptName;
                type = "Python";
            }
            else if (parameter is BlockItem blockItem)
            {
                name = blockItem.Name;
                type = "Block";
            }
            else return;

            // Any answer other than Yes leaves everything unchanged.
            var res = MessageBox.Show($"Bạn có chắc chắn muốn xóa {type} '{name}'?", "Xác nhận xóa", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (res == MessageBoxResult.Yes)
            {
                bool success = await AssetService.DeleteAssetAsync(name, type);
                if (success)
                {
                    await ReloadAllAsync();
                }
                else
                {
                    MessageBox.Show("❌ Lỗi khi xóa: Asset đã được duyệt hoặc không tồn tại.");
                }
            }
        }

        /// <summary>
        /// Asks the server to change the item's status, then reloads so that it moves between the
        /// pending and approved lists.
        /// </summary>
        private async void ToggleStatusAsset(object? parameter)
        {
            string name = "";
            string type = "";

            if (parameter is PythonScriptItem pyItem)
            {
                name = pyItem.ScriptName;
                type = "Python";
            }
            else if (parameter is BlockItem blockItem)
            {
                name = blockItem.Name;
                type = "Block";
            }
            else return;

            bool success = await AssetService.ToggleStatusAsync(name, type);
            if (success)
            {
                await ReloadAllAsync();
            }
            else
            {
                MessageBox.Show("❌ Lỗi khi thay đổi trạng thái.");
            }
        }
    }
}
