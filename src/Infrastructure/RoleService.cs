/*
 * Resolves the current user's leader flag and group from a roles list and caches the parsed table
 * in static state. The list is downloaded from the server's /api/roles endpoint, or read from
 * Roles.txt when the server value is not an http(s) URL. The static constructor runs Refresh once
 * on first use of the type. Refresh resets the state, reloads the table, then applies the built-in
 * admin names before consulting the table. GetUserGroup reads the same cache for any username.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;

namespace RhinoTool.Infrastructure
{
    public static class RoleService
    {
        /// <summary>
        /// The username is re-read from the registry on every access, so it is never cached.
        /// </summary>
        public static string CurrentUser => AppRegistry.GetClientUsername();
        public static bool IsLeader { get; private set; }
        public static string CurrentGroup { get; private set; } = "ALL";

        private static Dictionary<string, (UserRole Role, string Group)> _cachedConfig;

        static RoleService()
        {
            // LoadConfig swallows its own errors, so a failed load leaves an empty table instead
            // of breaking type initialization.
            Refresh();
        }

        public static void Refresh()
        {
            // Resetting first means a user removed from the roles list loses leader status on the
            // next Refresh.
            IsLeader = false;
            CurrentGroup = "ALL";
            _cachedConfig = LoadConfig();

            // Two built-in usernames are always leaders in group ADMIN, whatever the table says.
            // This check ignores case.
            if (CurrentUser.Equals("operator01", StringComparison.OrdinalIgnoreCase) ||
                CurrentUser.Equals("admin", StringComparison.OrdinalIgnoreCase))
            {
                IsLeader = true;
                CurrentGroup = "ADMIN";
                return;
            }

            // The dictionary uses the default case-sensitive comparer, so the username must match
            // the roles entry exactly.
            if (_cachedConfig != null && _cachedConfig.TryGetValue(CurrentUser, out var config))
            {
                IsLeader = config.Role == UserRole.Leader;
                CurrentGroup = config.Group;
            }
        }

        private static Dictionary<string, (UserRole Role, string Group)> LoadConfig()
        {
            var dict = new Dictionary<string, (UserRole, string)>();
            try
            {
                string serverDir = AppRegistry.GetServerUrl();
                string content = "";
                if (serverDir.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || serverDir.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using var c = new WebClient();
                    c.Encoding = System.Text.Encoding.UTF8;
                    // DownloadString is synchronous and blocks the calling thread, including the
                    // first touch of RoleService through the static constructor.
                    content = c.DownloadString(serverDir + "/api/roles");
                }
                else
                {
                    string filePath = Path.Combine(serverDir, "Roles.txt");
                    if (File.Exists(filePath)) content = File.ReadAllText(filePath, System.Text.Encoding.UTF8);
                }

                if (!string.IsNullOrWhiteSpace(content))
                {
                    // Each line has the form user=Role;Group, for example user1=Leader;TEAM_A, and
                    // the group defaults to ALL when omitted. Lines without exactly one '=' or
                    // with an unparsable role are skipped, and later duplicates overwrite earlier
                    // ones. Enum.TryParse here is case-sensitive.
                    foreach (var line in content.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (string.IsNullOrWhiteSpace(line)) continue;
                        var parts = line.Split('=');
                        if (parts.Length == 2)
                        {
                            string user = parts[0].Trim();
                            var roleGroup = parts[1].Split(';');
                            if (Enum.TryParse(roleGroup[0].Trim(), out UserRole parsedRole))
                            {
                                string grp = roleGroup.Length > 1 ? roleGroup[1].Trim() : "ALL";
                                dict[user] = (parsedRole, grp);
                            }
                        }
                    }
                }
            }
            catch { }
            // An exception returns whatever entries were parsed before it, which after a failed
            // download is none.
            return dict;
        }

        public static string GetUserGroup(string username)
        {
            // Applies the same built-in-name, table and ALL fallback rules as Refresh, without
            // touching the leader flag.
            if (string.IsNullOrEmpty(username)) return "ALL";
            if (username.Equals("operator01", StringComparison.OrdinalIgnoreCase) || username.Equals("admin", StringComparison.OrdinalIgnoreCase)) return "ADMIN";
            if (_cachedConfig != null && _cachedConfig.TryGetValue(username, out var config))
                return config.Group;
            return "ALL";
        }
    }
}
