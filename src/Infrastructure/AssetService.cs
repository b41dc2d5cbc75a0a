/*
 * Client for the asset server's upload, toggle-status and delete endpoints, with every request
 * tagged with the software name "RhinoTool". The server base URL comes from AppRegistry. Each call
 * creates its own HttpClient and reports only success or failure as a bool. File, argument and
 * network errors become false instead of being thrown.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace RhinoTool.Infrastructure
{
    public static class AssetService
    {
        public static string GetServerUrl()
        {
            return AppRegistry.GetServerUrl();
        }

        public static async Task<bool> UploadAssetAsync(string mainFile, string pngFile, string txtFile, string name, string type, string group, string tooltip)
        {
            try
            {
                using var client = new HttpClient();
                var content = new MultipartFormDataContent();

                // The main file is mandatory: if it is missing, the method returns false before
                // any request is sent. The PNG and text files are optional and are skipped when
                // absent.
                if (!string.IsNullOrEmpty(mainFile) && File.Exists(mainFile))
                {
                    var bytes = File.ReadAllBytes(mainFile);
                    // All files share the form field name "files", so the server can only tell
                    // them apart by file name.
                    content.Add(new ByteArrayContent(bytes), "files", Path.GetFileName(mainFile));
                }
                else return false;

                if (!string.IsNullOrEmpty(pngFile) && File.Exists(pngFile))
                {
                    var bytes = File.ReadAllBytes(pngFile);
                    content.Add(new ByteArrayContent(bytes), "files", Path.GetFileName(pngFile));
                }

                if (!string.IsNullOrEmpty(txtFile) && File.Exists(txtFile))
                {
                    var bytes = File.ReadAllBytes(txtFile);
                    content.Add(new ByteArrayContent(bytes), "files", Path.GetFileName(txtFile));
                }

                // creator is the client username from the registry, not a parameter. A null type,
                // name, group or tooltip makes StringContent throw, and the catch turns that into
                // false.
                content.Add(new StringContent(RoleService.CurrentUser), "creator");
                content.Add(new StringContent(type), "type");
                content.Add(new StringContent("RhinoTool"), "software");
                content.Add(new StringContent(name), "name");
                content.Add(new StringContent(group), "group");
                content.Add(new StringContent(tooltip), "tooltip");

                string url = GetServerUrl() + "/api/assets/upload";
                var response = await client.PostAsync(url, content);
                // Any non-2xx status yields false, and the response body is never read.
                return response.IsSuccessStatusCode;
            }
            catch { return false; }
        }

        public static async Task<bool> ToggleStatusAsync(string name, string type)
        {
            try
            {
                using var client = new HttpClient();
                string url = GetServerUrl() + "/api/assets/toggle-status";
                // The JSON is assembled by hand, so name and type go through EscapeJson to keep
                // quotes and newlines from breaking the string.
                var json = $"{{\"Name\":\"{EscapeJson(name)}\",\"Type\":\"{EscapeJson(type)}\",\"TargetSoftware\":\"RhinoTool\"}}";
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, content);
                return response.IsSuccessStatusCode;
            }
            catch { return false; }
        }

        public static async Task<bool> DeleteAssetAsync(string name, string type)
        {
            try
            {
                using var client = new HttpClient();
                string url = GetServerUrl() + "/api/assets/delete";
                var json = $"{{\"Name\":\"{EscapeJson(name)}\",\"Type\":\"{EscapeJson(type)}\",\"TargetSoftware\":\"RhinoTool\"}}";
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, content);
                return response.IsSuccessStatusCode;
            }
            catch { return false; }
        }

        private static string EscapeJson(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            // Backslashes are replaced first so the ones added for quotes and newlines are not
            // doubled. Example: a"b becomes a\"b, and null or empty input becomes "".
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r");
        }
    }
}
