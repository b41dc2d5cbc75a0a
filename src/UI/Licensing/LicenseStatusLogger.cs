/*
 * Appends timestamped, level-tagged lines to one text file, with helpers for tracing HTTP requests
 * and responses and for reading or clearing the file from the UI. Writes, reads and deletes all go
 * through one lock, so concurrent calls within this process never interleave partial lines.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace RhinoTool.UI.Licensing
{
    /// <summary>
    /// Centralized file logger for remote license / entitlement code paths.
    /// Writes to %APPDATA%\RhinoTool\license_status.log (plugin data
    /// folder, not AppData\Roaming root) so the developer can always inspect it.
    ///
    /// Opened lazily on every call (no singleton writer) - we want flush-per-write and the
    /// call volume (a handful of all-panel refreshes) is tiny.
    /// Log-only -- does not surface through RhinoApp output.
    /// </summary>
    public static class LicenseStatusLogger
    {
        /// <summary>
        /// The lock only serializes callers in this process; another process can still open the
        /// file.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Resolved once, when the type is initialized; the folder is created on first write.
        /// </summary>
        private static readonly string _logPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "RhinoTool", "license_status.log");

        /// <summary>Absolute path to the log file, for "open in Explorer" UI.</summary>
        public static string LogPath => _logPath;

        public static void Info(string message)  { Write("INFO", message, null); }
        public static void Warn(string message, Exception ex = null)  { Write("WARN", message, ex); }
        public static void Error(string message, Exception ex = null) { Write("ERROR", message, ex); }

        /// <summary>Log an HTTP request (label, url). Never logs Bearer tokens --
        /// only their length.</summary>
        public static void Request(string label, string url, string token, HttpRequestMessage req = null)
        {
            // Only the token's length is written, so a 40-character token logs "(token len=40)". A
            // null token leaves that part out.
            Write("REQ", $"{label} {url}{(token != null ? $" (token len={token.Length})" : "")}", null);
        }

        public static void Response(string label, int statusCode, string body)
        {
            // A null body logs body_len=0 with an empty excerpt. Longer bodies are cut to 500
            // characters plus "...".
            Write("RESP", $"{label} HTTP {statusCode} body_len={body?.Length ?? 0} body[:500]={Truncate(body, 500)}", null);
        }

        // ------------------------------------------------------------------

        private static void Write(string level, string message, Exception ex)
        {
            try
            {
                var dir = Path.GetDirectoryName(_logPath);
                // The directory check runs on every write, so logging keeps working if the folder
                // is deleted while running.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                var sb = new StringBuilder();
                // Local time to the millisecond.
                sb.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                sb.Append(" [").Append(level).Append("] ");
                sb.Append(message);
                if (ex != null)
                {
                    // Exception details go on the same line: type and message, one level of inner
                    // exception, then the stack trace. The stack trace can contain line breaks, so
                    // one entry may span several lines.
                    sb.Append(" | ").Append(ex.GetType().Name).Append(": ").Append(ex.Message);
                    if (ex.InnerException != null)
                        sb.Append(" -> Inner: ").Append(ex.InnerException.GetType().Name)
                          .Append(": ").Append(ex.InnerException.Message);
                    sb.Append(" | Stack: ").Append(ex.StackTrace);
                }
                sb.AppendLine();

                // The line is built outside the lock so the critical section covers only the
                // append.
                lock (_lock)
                {
                    File.AppendAllText(_logPath, sb.ToString(), Encoding.UTF8);
                }
            }
            catch
            {
                // Logger itself must never throw into callers
            }
        }

        private static string Truncate(string s, int max)
        {
            if (string.IsNullOrEmpty(s)) return "";
            // Example: a 600-character body becomes its first 500 characters plus "...".
            return s.Length <= max ? s : s.Substring(0, max) + "...";
        }

        /// <summary>Read whole log (for the "Open Log" UI to display).</summary>
        public static string ReadAll()
        {
            try
            {
                lock (_lock)
                {
                    // Returns "" when no log exists. Read errors come back as a readable message
                    // instead of an exception.
                    return File.Exists(_logPath) ? File.ReadAllText(_logPath) : "";
                }
            }
            catch (Exception ex)
            {
                return "Cannot read log: " + ex.Message;
            }
        }

        public static void Clear()
        {
            try
            {
                lock (_lock)
                {
                    // The file is deleted rather than emptied; the next Write creates it again.
                    if (File.Exists(_logPath)) File.Delete(_logPath);
                }
            }
            catch { }
        }
    }
}
