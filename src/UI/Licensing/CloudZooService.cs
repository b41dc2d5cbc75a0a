/*
 * Queries the CloudZoo web service for licenses owned by configured entities and for live or
 * historical seat usage, and turns the JSON replies into bindable model objects. A caller fills a
 * CloudZooConfig with a bearer token and entity/product pairs, then calls GetOwnedLicensesAsync,
 * GetLiveUsageAsync or GetHistoricalUsageAsync. Each method checks its input, sends GET requests
 * through one shared static HttpClient, and parses the body with JsonDocument. Owned mode sends
 * one request per distinct entity and usage mode one per entity+product pair. Per-query failures
 * are gathered as text instead of thrown, so a result is a full failure, a success, or a success
 * carrying a "Partial:" error string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using RhinoTool.Models;

namespace RhinoTool.UI.Licensing
{
    // CloudZoo（cloudzoo.rhino3d.com）许可查询服务
    // Authorization 走 PAT（由调用方提供）。
    public class CloudZooService
    {
        /// <summary>
        /// Shared by every call for the life of the process; requests use relative paths resolved
        /// against BaseAddress, and a call that takes longer than 15 seconds fails with an
        /// exception, which the query loops record as an error for that entity.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient
        {
            BaseAddress = new Uri("https://cloudzoo.rhino3d.com/"),
            Timeout = TimeSpan.FromSeconds(15),
        };

        // 实体项（用户视角）——按 EntityId + ProductId 组合
        public class EntityGroup : INotifyPropertyChanged
        {
            private string _entityId = "";
            private string _productId = "";
            private string _label = "";
            /// <summary>
            /// Each setter raises PropertyChanged only when the new value differs by ordinal
            /// comparison, so assigning the same string again does not refresh bound views.
            /// </summary>
            public string EntityId { get => _entityId; set { if (_entityId != value) { _entityId = value; OnPropertyChanged(nameof(EntityId)); } } }
            public string ProductId { get => _productId; set { if (_productId != value) { _productId = value; OnPropertyChanged(nameof(ProductId)); } } }
            public string Label { get => _label; set { if (_label != value) { _label = value; OnPropertyChanged(nameof(Label)); } } }
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // 入参：AuthToken + Entities（每条 = 实体+产品 组合）
        public class CloudZooConfig
        {
            /// <summary>
            /// Both defaults are non-null, but the query methods still guard a null Entities list
            /// by treating it as empty.
            /// </summary>
            public string AuthToken { get; set; } = "";
            public List<EntityGroup> Entities { get; set; } = new List<EntityGroup>();
        }

        // 所有权模式输出的一条 license cluster（1 Serial 各 Aud 各 seats）
        public class OwnedLicense : INotifyPropertyChanged
        {
            private string _computer = "";
            private string _computerNickName = "";
            
            /// <summary>
            /// Unlike Computer and ComputerNickName, these are plain auto-properties and raise no
            /// change notification when set after binding.
            /// </summary>
            public string EntityId { get; set; } = "";
            public string EntityLabel { get; set; } = "";
            public string ClusterId { get; set; } = "";
            public string Serial { get; set; } = "";
            public string Aud { get; set; } = "";
            public string Product { get; set; } = "";
            public string Kind { get; set; } = "";
            public int NumberOfSeats { get; set; } = 0;
            /// <summary>
            /// ParseOwnedLicenses never changes this or Computer, so licenses from the owned query
            /// keep "Available" and an empty computer unless a caller sets them.
            /// </summary>
            public string Status { get; set; } = "Available";  // Available | In use | Unknown

            // 使用中时所在的计算机
            public string Computer
            {
                get => _computer;
                set
                {
                    // Besides its own name, DisplayComputer is also notified, because its text is
                    // derived from this value.
                    if (_computer != value)
                    {
                        _computer = value;
                        OnPropertyChanged(nameof(Computer));
                        OnPropertyChanged(nameof(DisplayComputer));
                    }
                }
            }
            
            // 别名（如果存在则显示在括号前面）
            public string ComputerNickName
            {
                get => _computerNickName;
                set 
                {
                    if (_computerNickName != value)
                    {
                        _computerNickName = value;
                        OnPropertyChanged(nameof(ComputerNickName));
                        OnPropertyChanged(nameof(DisplayComputer));
                    }
                }
            }

            // 格式化显示属性：如果存在别名，显示 别名(计算机名)，否则显示 计算机名
            public string DisplayComputer
            {
                get
                {
                    // With nickname "Lab-1" and computer "PC01" this yields "Lab-1(PC01)"; a blank
                    // or whitespace nickname yields just "PC01".
                    if (!string.IsNullOrWhiteSpace(ComputerNickName))
                        return ComputerNickName + "(" + Computer + ")";
                    return Computer;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Success is false with Error set when nothing was returned and at least one entity
        /// failed; TotalSeats is the sum of NumberOfSeats over Licenses.
        /// </summary>
        public class OwnedLicensesResult
        {
            public bool Success { get; set; }
            public string Error { get; set; } = "";
            public List<OwnedLicense> Licenses { get; set; } = new List<OwnedLicense>();
            public int TotalSeats { get; set; }
        }

        /// <summary>
        /// Logs the requested labels, rejects a blank token or an empty entity list, then queries
        /// each distinct EntityId once and merges the clusters from all entities into one result.
        /// </summary>
        public async Task<OwnedLicensesResult> GetOwnedLicensesAsync(CloudZooConfig cfg)
        {
            var result = new OwnedLicensesResult();
            LicenseStatusLogger.Info("GetOwnedLicensesAsync entities=[" + string.Join(",",
                (cfg.Entities?.Select(e => e.Label ?? e.EntityId) ?? new List<string>())) + "]");

            if (string.IsNullOrWhiteSpace(cfg.AuthToken))
            {
                result.Error = "Auth token is empty.";
                LicenseStatusLogger.Warn("Auth token empty");
                return result;
            }

            // Only EntityId is required here; entries with a blank ProductId are kept, unlike in
            // GetUsageAsync, because ProductId is used only to pick a label.
            var entities = (cfg.Entities ?? new List<EntityGroup>())
                .Where(e => !string.IsNullOrWhiteSpace(e.EntityId))
                .ToList();
            if (entities.Count == 0)
            {
                result.Error = "No entity configured.";
                LicenseStatusLogger.Warn("Entities list empty");
                return result;
            }

            // 每个 EntityId 只查询一次
            var uniqueEntityIds = entities.Select(e => e.EntityId).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            var errors = new List<string>();

            foreach (var entityId in uniqueEntityIds)
            {
                // The first configured entry with this ID, compared case-insensitively, supplies
                // the ID for the request and the fallback label for errors and unmatched clusters.
                var representativeEnt = entities.First(e => string.Equals(e.EntityId, entityId, StringComparison.OrdinalIgnoreCase));
                try
                {
                    // This call does not catch its own exceptions, so HTTP timeouts and JSON parse
                    // errors land in the catch below and count as this entity's error.
                    var (seats, licenses, err) = await QueryOwnedForEntityAsync(cfg.AuthToken, representativeEnt);
                    if (!string.IsNullOrEmpty(err))
                    {
                        errors.Add($"[{representativeEnt.Label ?? entityId}] {err}");
                        LicenseStatusLogger.Warn($"Entity {entityId} owned error: {err}");
                        continue;
                    }
                    foreach (var l in licenses)
                    {
                        // The ID is written as configured, not in the normalized form used for the
                        // request URL.
                        l.EntityId = entityId;
                        // Entity Label 取「这条 license 对应 Aud 的那个 Entity 元素」的 Label，
                        // 而不是「发起 API 调用时用的那个 element」的 Label。
                        // 因此这里按 (EntityId, Aud) 精确匹配后写入。
                        var matchedEnt = entities.FirstOrDefault(e =>
                            string.Equals(e.EntityId, entityId, StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(e.ProductId, l.Aud, StringComparison.OrdinalIgnoreCase));
                        // Example: entries (E, A, "Office") and (E, B, "Lab") share one request; a
                        // cluster with Aud B gets "Lab", and a cluster whose Aud matches neither
                        // falls back to "Office".
                        if (matchedEnt == null) matchedEnt = representativeEnt;
                        l.EntityLabel = matchedEnt.Label;
                        result.Licenses.Add(l);
                        // Seats are summed per cluster here rather than taken from the per-entity
                        // total returned above, which is used only for logging.
                        result.TotalSeats += l.NumberOfSeats;
                    }
                    LicenseStatusLogger.Info($"Entity {entityId} owned ok: {licenses.Count} clusters, {seats} seats");
                }
                catch (Exception ex)
                {
                    LicenseStatusLogger.Error($"GetOwnedLicenses entity={entityId} exception", ex);
                    errors.Add($"[{representativeEnt.Label ?? entityId}] {ex.Message}");
                }
            }

            // Failure only when no cluster came back and some entity failed; if every entity
            // succeeded with zero clusters the result is still a success with an empty list.
            if (result.Licenses.Count == 0 && errors.Count > 0)
            {
                result.Error = string.Join(" | ", errors);
                return result;
            }
            result.Success = true;
            // Some entities failed but at least one cluster came back: Success stays true and
            // Error carries the joined messages.
            if (errors.Count > 0) result.Error = "Partial: " + string.Join(" | ", errors);
            return result;
        }

        /// <summary>
        /// Sends GET v1/license for one entity and returns its clusters and seat total, or an error
        /// string such as "HTTP 401: &lt;first 200 chars of body&gt;" on a non-success status.
        /// </summary>
        private async Task<(int totalSeats, List<OwnedLicense> licenses, string error)> QueryOwnedForEntityAsync(string token, EntityGroup ent)
        {
            var licenses = new List<OwnedLicense>();
            var totalSeats = 0;
            // Normalizing first keeps an ID stored as "a%7Cb" from being escaped again into
            // "a%257Cb"; it becomes "a|b" and EscapeDataString then encodes the '|' once.
            var entityId = NormalizeEntityId(ent.EntityId);
            var path = "v1/license?entityId=" + Uri.EscapeDataString(entityId);
            LicenseStatusLogger.Request("GET", "https://cloudzoo.rhino3d.com/" + path, token);
            using var req = new System.Net.Http.HttpRequestMessage(HttpMethod.Get, path);
            req.Headers.Add("Authorization", "Bearer " + token);
            req.Headers.Add("Accept", "application/json");

            // The body is read and logged before the status is checked, so error replies are
            // recorded too.
            using var resp = await _http.SendAsync(req);
            var body = await resp.Content.ReadAsStringAsync();
            LicenseStatusLogger.Response("GET", (int)resp.StatusCode, body);
            if (!resp.IsSuccessStatusCode)
                return (0, licenses, $"HTTP {(int)resp.StatusCode}: {Truncate(body, 200)}");

            // A body that is not valid JSON throws here, and that exception reaches the caller.
            ParseOwnedLicenses(body, licenses, ref totalSeats);
            return (totalSeats, licenses, null);
        }

        /// <summary>
        /// Lookup is case-insensitive; null or empty gives "", and an unknown ID is returned
        /// unchanged so the UI still shows something.
        /// </summary>
        private static string ResolveProductName(string productId)
        {
            if (string.IsNullOrEmpty(productId)) return "";
            return _productIdToName.TryGetValue(productId, out var name) ? name : productId;
        }

        private static void ParseOwnedLicenses(string body, List<OwnedLicense> licenses, ref int totalSeats)
        {
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;
            // A root that is not an array adds nothing and leaves the seat total at zero, which
            // the caller treats as success with no clusters.
            if (root.ValueKind != JsonValueKind.Array) return;

            foreach (var item in root.EnumerateArray())
            {
                // Each array item becomes exactly one OwnedLicense; JsonElement.ToString gives the
                // raw text for a string value, so "id":"c1" yields "c1".
                var l = new OwnedLicense
                {
                    ClusterId = item.TryGetProperty("id", out var ci) ? ci.ToString() : "",
                    Kind = item.TryGetProperty("Kind", out var ck) ? ck.ToString() : "",
                };
                // ProductIds 是集群级扁平数据；取第一个作为 Aud，缺失时从 licenses 子列表补充
                if (item.TryGetProperty("ProductIds", out var pi) && pi.ValueKind == JsonValueKind.Array && pi.GetArrayLength() > 0)
                {
                    // Only the first product ID is kept even if the cluster lists several.
                    var firstPid = pi[0].ToString();
                    l.Aud = firstPid;
                    l.Product = ResolveProductName(firstPid);
                }
                if (item.TryGetProperty("licenses", out var lics) && lics.ValueKind == JsonValueKind.Array)
                {
                    foreach (var lic in lics.EnumerateArray())
                    {
                        // This loop always stops after the first element: it takes Serial from the
                        // first license, Aud from it when ProductIds gave none, and its seat
                        // count.
                        if (string.IsNullOrEmpty(l.Serial))
                            l.Serial = lic.TryGetProperty("id", out var s) ? s.ToString() : "";
                        if (string.IsNullOrEmpty(l.Aud))
                        {
                            var aud = lic.TryGetProperty("aud", out var aud2) ? aud2.ToString() : "";
                            l.Aud = aud;
                            l.Product = ResolveProductName(aud);
                        }
                        // Example:
                        // {"id":"c1","ProductIds":["p"],"licenses":[{"id":"s1","numberOfSeats":5}]}
                        // gives ClusterId c1, Aud p, Serial s1 and 5 seats; without a usable
                        // integer the seat count becomes 1.
                        if (lic.TryGetProperty("numberOfSeats", out var ns) && ns.TryGetInt32(out var n))
                        {
                            l.NumberOfSeats = n;
                            break;
                        }
                        // 只取首个 license；未给出座位数时按 1 计
                        l.NumberOfSeats = 1;
                        break;
                    }
                }
                // A cluster with no licenses array, or an empty one, keeps NumberOfSeats at 0 and
                // adds nothing to the total.
                totalSeats += l.NumberOfSeats;
                licenses.Add(l);
            }
        }

        /// <summary>
        /// Same success rules as OwnedLicensesResult: Summaries gets one element per entity+product
        /// pair that succeeded, and Entries holds every session from those pairs.
        /// </summary>
        public class CloudZooResult
        {
            public bool Success { get; set; }
            public string Error { get; set; } = "";
            public List<LicenseSummary> Summaries { get; set; } = new List<LicenseSummary>();
            public List<LicenseEntry> Entries { get; set; } = new List<LicenseEntry>();
        }

        // Aud → Rhino 产品名映射；未知 ID 时退回显示原 ID
        private static readonly Dictionary<string, string> _productIdToName =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["00000000-0000-0000-0000-000000000000"] = "Rhino 6",
                ["55500d41-3a41-4474-99b3-684032a4f4df"] = "Rhino 6",
                ["59ff75c9-9c71-4ef8-a290-6b590f3fc63a"] = "Rhino 7",
                ["868c63f5-3760-4a45-8600-5399cc57b47c"] = "Rhino 8",
                ["licensing@vendor.example_ce1f43c0-83b7-4ea9-b8a5-7e3c6d2c7e91"] = "Rhino Inside",
            };

        /// <summary>
        /// The mode string becomes the last path segment, giving v1/usage/live or
        /// v1/usage/historical.
        /// </summary>
        public async Task<CloudZooResult> GetLiveUsageAsync(CloudZooConfig cfg) => await GetUsageAsync(cfg, "live");
        public async Task<CloudZooResult> GetHistoricalUsageAsync(CloudZooConfig cfg) => await GetUsageAsync(cfg, "historical");

        /// <summary>
        /// Checks the token and requires both EntityId and ProductId, then queries each remaining
        /// pair in turn and merges the per-pair summaries and session entries.
        /// </summary>
        private async Task<CloudZooResult> GetUsageAsync(CloudZooConfig cfg, string mode)
        {
            var result = new CloudZooResult();
            LicenseStatusLogger.Info($"GetUsageAsync mode={mode} entities=[" + string.Join(",",
                (cfg.Entities?.Select(e => e.Label ?? e.EntityId) ?? new List<string>())) + "]");

            if (string.IsNullOrWhiteSpace(cfg.AuthToken))
            {
                result.Error = "Auth token is empty.";
                LicenseStatusLogger.Warn("Auth token empty");
                return result;
            }

            // No de-duplication here: two identical pairs produce two requests and two summaries.
            var entities = (cfg.Entities ?? new List<EntityGroup>())
                .Where(e => !string.IsNullOrWhiteSpace(e.EntityId) && !string.IsNullOrWhiteSpace(e.ProductId))
                .ToList();
            if (entities.Count == 0)
            {
                result.Error = "No entity+product configured.";
                LicenseStatusLogger.Warn("Entities list empty (with productId)");
                return result;
            }

            // 直接按 (EntityId, ProductId) 组合逐条查询
            var errors = new List<string>();
            // Pairs are queried one after another, so total time grows with the number of pairs,
            // up to the client timeout for each.
            foreach (var ent in entities)
            {
                SingleQuery q;
                try
                {
                    q = await QueryOneUsageAsync(cfg.AuthToken, ent.EntityId, ent.ProductId, mode, ent.Label);
                }
                catch (Exception ex)
                {
                    LicenseStatusLogger.Error($"QueryOneUsage threw for entity={ent.EntityId} product={ent.ProductId}", ex);
                    errors.Add($"[{ent.Label ?? ent.EntityId}] {ex.Message}");
                    continue;
                }

                // All messages for the pair are logged, but only the first goes into the combined
                // error text, and the pair's summary and entries are discarded.
                if (q.ErrorList.Count > 0)
                {
                    foreach (var e in q.ErrorList)
                        LicenseStatusLogger.Warn($"entity={ent.EntityId} product={ent.ProductId} error: {e}");
                    errors.Add($"[{ent.Label ?? ent.EntityId}] {q.ErrorList[0]}");
                    continue;
                }
                LicenseStatusLogger.Info($"entity={ent.EntityId} product={ent.ProductId} ok: used={q.Summary.UsedSeats} entries={q.Entries.Count}");

                result.Summaries.Add(q.Summary);
                result.Entries.AddRange(q.Entries);
            }

            // Same rule as the owned query: failure only when no pair produced a summary and at
            // least one pair failed.
            if (result.Summaries.Count == 0 && errors.Count > 0)
            {
                result.Error = string.Join(" | ", errors);
                LicenseStatusLogger.Error("All entities failed: " + result.Error);
                return result;
            }

            result.Success = true;
            if (errors.Count > 0)
            {
                result.Error = "Partial: " + string.Join(" | ", errors);
                LicenseStatusLogger.Warn("Partial success: " + result.Error);
            }

            return result;
        }

        // 单个 (Entity,Aud) 查询的结果
        private class SingleQuery
        {
            /// <summary>
            /// Filled by ParseUsage on success; when ErrorList is non-empty the caller ignores
            /// Summary and Entries.
            /// </summary>
            public LicenseSummary Summary { get; set; } = new LicenseSummary();
            public List<LicenseEntry> Entries { get; set; } = new List<LicenseEntry>();
            public List<string> ErrorList { get; set; } = new List<string>();
        }

        private async Task<SingleQuery> QueryOneUsageAsync(string token, string entityId, string productId, string mode, string label)
        {
            var q = new SingleQuery();
            // The normalized ID is used both in the URL and as the EntityId written on every
            // session entry.
            entityId = NormalizeEntityId(entityId);
            var path = $"v1/usage/{mode}?entityId={Uri.EscapeDataString(entityId)}&productId={Uri.EscapeDataString(productId)}";
            LicenseStatusLogger.Request("GET", "https://cloudzoo.rhino3d.com/" + path, token);

            try
            {
                using var req = new System.Net.Http.HttpRequestMessage(HttpMethod.Get, path);
                req.Headers.Add("Authorization", "Bearer " + token);
                req.Headers.Add("Accept", "application/json");

                // Timeouts, network errors and JSON parse errors are all caught below and turned
                // into ErrorList messages, so this method returns normally on failure.
                using var resp = await _http.SendAsync(req);
                var body = await resp.Content.ReadAsStringAsync();
                LicenseStatusLogger.Response("GET", (int)resp.StatusCode, body);
                if (!resp.IsSuccessStatusCode)
                {
                    q.ErrorList.Add($"HTTP {(int)resp.StatusCode}: {Truncate(body, 200)}");
                    return q;
                }

                // productId is passed as the hint that sets the summary product name and Aud,
                // since sessions are not read for a product ID.
                ParseUsage(body, q.Summary, q.Entries, productId, label, entityId);
            }
            catch (Exception ex)
            {
                LicenseStatusLogger.Error("QueryOneUsage exception", ex);
                q.ErrorList.Add(ex.Message);
            }

            return q;
        }

        private static void ParseUsage(string body, LicenseSummary summary, List<LicenseEntry> entries, string productIdHint, string label, string entityId)
        {
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;

            JsonElement usage;
            // TryGetProperty is case-sensitive: on an object the first of "usage", "entries",
            // "items" or "licenses" that exists is used, otherwise the whole root object is
            // treated as one session.
            if (root.ValueKind == JsonValueKind.Array) usage = root;
            else if (root.ValueKind == JsonValueKind.Object)
            {
                if (!root.TryGetProperty("usage", out usage) &&
                    !root.TryGetProperty("entries", out usage) &&
                    !root.TryGetProperty("items", out usage) &&
                    !root.TryGetProperty("licenses", out usage))
                    usage = root;
            }
            else return;

            var productName = ResolveProductName(productIdHint);

            // Edition holds the entity label, not an edition read from the reply.
            summary.ProductName = productName;
            summary.Edition = label ?? "";
            summary.Aud = productIdHint ?? "";

            // A single object is counted as one seat in use; any other non-array value (for
            // example "usage": null) adds no entries and leaves UsedSeats unset.
            if (usage.ValueKind != JsonValueKind.Array)
            {
                if (usage.ValueKind == JsonValueKind.Object)
                {
                    AppendSession(usage, entries, productName, productIdHint, entityId, label);
                    summary.UsedSeats = 1;
                }
                return;
            }

            var count = 0;
            foreach (var item in usage.EnumerateArray())
            {
                // Non-object items are skipped and not counted: [{...},{...},5] gives two entries
                // and UsedSeats 2.
                if (item.ValueKind != JsonValueKind.Object) continue;
                AppendSession(item, entries, productName, productIdHint, entityId, label);
                count++;
            }
            summary.UsedSeats = count;
        }

        private static void AppendSession(JsonElement s, List<LicenseEntry> entries, string productName, string productIdHint, string entityId, string label)
        {
            DateTime? issuedAt = null;
            // Keys are tried in this order and the first string value that DateTime.TryParse
            // accepts wins; a value parsed without an offset has Unspecified kind and
            // ToUniversalTime treats it as local time.
            var candKeys = new[] { "issuedAt", "IssuedAt", "created", "Created", "issued", "Issued", "timestamp", "Timestamp", "time", "Time", "heartbeat", "Heartbeat" };
            foreach (var key in candKeys)
            {
                if (s.TryGetProperty(key, out var issued) && issued.ValueKind == JsonValueKind.String && DateTime.TryParse(issued.GetString(), out var dt))
                {
                    issuedAt = dt.ToUniversalTime();
                    break;
                }
            }

            // Serial starts as the product name and is replaced below only when the device reports
            // an executable version that can be read.
            var entry = new LicenseEntry
            {
                User = s.TryGetProperty("BorrowerId", out var u) ? u.ToString() : "",
                Product = productName,
                Serial = productName,  // 默认取产品名，下面按可执行文件版本覆盖
                IssuedAt = issuedAt,
                EntityId = entityId,
                EntityLabel = label ?? "",
                Status = "In use",
            };

            // Device 子对象（顶层字段优先于 Device 对象）
            if (s.TryGetProperty("Device", out var device) && device.ValueKind == JsonValueKind.Object)
            {
                // Device 里也可能有 issuedAt（仅当顶层没取到时用）
                if (!issuedAt.HasValue)
                {
                    // Reached only when no top-level key gave a time; it writes entry.IssuedAt
                    // directly because the initializer has already copied the null.
                    foreach (var key in candKeys)
                    {
                        if (device.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String
                            && DateTime.TryParse(v.GetString(), out var d))
                        {
                            entry.IssuedAt = d.ToUniversalTime();
                            break;
                        }
                    }
                }
                // IpAddress is filled from the device's "Id" field as it stands; missing fields
                // give empty strings.
                entry.Computer = device.TryGetProperty("Name", out var n) ? n.ToString() : "";
                entry.IpAddress = device.TryGetProperty("Id", out var ip) ? ip.ToString() : "";

                var osName = device.TryGetProperty("OSName", out var onv) ? onv.ToString() : "";
                var osVer = device.TryGetProperty("OSVersion", out var ov) ? ov.ToString() : "";
                // Both parts give "name (version)"; only one gives that part alone; neither gives
                // "".
                entry.OS = !string.IsNullOrEmpty(osName) && !string.IsNullOrEmpty(osVer) ? $"{osName} ({osVer})" : (!string.IsNullOrEmpty(osName) ? osName : osVer);

                // An integer count is stored as its digits; any other JSON value is stored as its
                // raw text.
                if (device.TryGetProperty("ProcessorCount", out var cc))
                {
                    if (cc.ValueKind == JsonValueKind.Number && cc.TryGetInt32(out var ccInt)) entry.CpuCores = ccInt.ToString();
                    else entry.CpuCores = cc.ToString();
                }

                // TopLevelExecutableVersion 通常是 {Major,Minor,Build,Revision} 对象；
                // 保险起见也兼容直接是字符串（如 "8.31.1234.0"）的情况
                JsonElement exeVer = default;
                bool hasExeVer = false;
                // Searched by hand so the property name matches case-insensitively, which
                // TryGetProperty does not do.
                foreach (var prop in device.EnumerateObject())
                {
                    if (string.Equals(prop.Name, "TopLevelExecutableVersion", StringComparison.OrdinalIgnoreCase))
                    {
                        exeVer = prop.Value;
                        hasExeVer = true;
                        break;
                    }
                }
                if (hasExeVer)
                {
                    if (exeVer.ValueKind == JsonValueKind.Object)
                    {
                        // A missing or non-integer Minor stays 0, and a failed TryGetInt32 also
                        // resets the value to 0.
                        int major = 0, minor = 0;
                        foreach (var prop in exeVer.EnumerateObject())
                        {
                            if (string.Equals(prop.Name, "Major", StringComparison.OrdinalIgnoreCase))
                            {
                                if (prop.Value.ValueKind == JsonValueKind.Number) prop.Value.TryGetInt32(out major);
                            }
                            else if (string.Equals(prop.Name, "Minor", StringComparison.OrdinalIgnoreCase))
                            {
                                if (prop.Value.ValueKind == JsonValueKind.Number) prop.Value.TryGetInt32(out minor);
                            }
                        }
                        // Example: {"Major":8,"Minor":1} gives Serial with "8.1" after the fixed
                        // prefix; Major missing or 0 keeps the product name.
                        if (major > 0)
                        {
                            entry.Serial = $"Rhino {major}.{minor}";
                        }
                    }
                    else if (exeVer.ValueKind == JsonValueKind.String)
                    {
                        var s2 = exeVer.GetString();
                        if (!string.IsNullOrWhiteSpace(s2))
                        {
                            // Example: "8.31.1234.0" gives "8.31" after the prefix and "8" gives
                            // "8.0"; only the first two parts are used.
                            var parts = s2.Split('.');
                            if (parts.Length >= 1 && int.TryParse(parts[0], out var major))
                            {
                                var minor = parts.Length >= 2 && int.TryParse(parts[1], out var minorVal) ? minorVal : 0;
                                entry.Serial = $"Rhino {major}.{minor}";
                            }
                            else
                            {
                                // A string whose first part is not an integer is kept whole and
                                // gets the prefix added unless it already starts with it, ignoring
                                // case.
                                entry.Serial = s2.StartsWith("Rhino", StringComparison.OrdinalIgnoreCase) ? s2 : "Rhino " + s2;
                            }
                        }
                    }
                }
            }

            // The whole session object's JSON text is kept so details not mapped above can still
            // be shown.
            entry.RawData = s.ToString();
            entries.Add(entry);
        }

        /// <summary>
        /// Keeps the first max characters and appends "..."; for max 200, a 250-character body
        /// becomes 200 characters plus "...", and null or empty gives "".
        /// </summary>
        private static string Truncate(string s, int max) => string.IsNullOrEmpty(s) ? "" : (s.Length > max ? s.Substring(0, max) + "..." : s);

        /// <summary>
        /// 把 entityId 里百分号编码的 '|'（%7C）还原为 '|'，与存储的实体 ID 保持一致。
        /// </summary>
        private static string NormalizeEntityId(string entityId)
        {
            // Blank input becomes "", so the request still goes out with an empty entityId
            // parameter.
            if (string.IsNullOrWhiteSpace(entityId)) return "";
            return entityId.Replace("%7C", "|", StringComparison.OrdinalIgnoreCase);
        }
    }
}
