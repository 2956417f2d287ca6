/*
 * Holds process-wide settings and logging for the add-in in static fields. The static constructor
 * finds a file named config one folder above the assembly's folder, loads it through ReLoadConfig,
 * then may override some flags from a registry value. ReLoadConfig turns the KEY=value lines
 * returned by ReadConfig into the public static fields that callers read, and may delete an
 * oversized log file. Debug and Error go through WirteLog, which filters by level, sends the text
 * to the Windows debug output and appends a timestamped line to the log file under a lock.
 * SaveConfig writes a table of settings back in the same line format.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SelneVio
{
    /// <summary>
    /// All members are static, so every setting and the log state are shared by the whole process,
    /// and a change made by ReLoadConfig is seen by every caller at once.
    /// </summary>
    internal sealed class Log
    {
        // Config keys
        private const string CONFIG_LOGFILE_KEY = "LOGFILE";
        private const string CONFIG_DEBUG_KEY = "DEBUG";
        private const string CONFIG_MAX_LOG_SIZE = "MAX_LOG_SIZE";
        private const string CONFIG_WRITE_NULL_AS = "WRITE_NULL_AS";
        private const string CONFIG_FILENAME = "config";
        private const string FORCE_ACTIVE_TAB = "FORCE_ACTIVE_TAB";
        private const string DEFAULT_MAX_ROWS = "DEFAULT_MAX_ROWS";
        private const string AUTO_REFRESH = "AUTO_REFRESH";
        private const string SKIP_HIDDEN_ROWS = "SKIP_HIDDEN_ROWS";
        private const string CONTINUE_ON_ERROR = "CONTINUE_ON_ERROR";
        private const string REFRESH_INSERTED_ROW_WITH_LAST_RESULT = "REFRESH_INSERTED_ROW_WITH_LAST_RESULT";
        private const string RESERVE_CELL_FORMAT = "RESERVE_CELL_FORMAT";

        private const string ALLOW_DELETE = "ALLOW_DELETE";
        private const string ALLOW_INSERT = "ALLOW_INSERT";
        private const string ALLOW_UPDATE = "ALLOW_UPDATE";
        private const string ALLOW_REFRESH = "ALLOW_REFRESH";
        private const string ALLOW_REVERT = "ALLOW_REVERT";
        private const string AUTO_REFRESH_INTERVAL = "AUTO_REFRESH_INTERVAL";
        private const string ALLOW_UPDATE_WORKSHEET = "ALLOW_UPDATE_WORKSHEET";
        private const string ALLOW_UPDATE_ALL = "ALLOW_UPDATE_ALL";
        private const string ALLOW_REFRESH_WORKSHEET = "ALLOW_REFRESH_WORKSHEET";
        private const string ALLOW_REFRESH_ALL = "ALLOW_REFRESH_ALL";
        
        //Debug level constants
        private const int ERROR_LEVEL = 1;
        /// <summary>
        /// A message is written only when its level is at most LogLevel, so ERROR (1) always
        /// passes, INFO (2) passes at the default, and DEBUG (3) passes only when the DEBUG key is
        /// TRUE.
        /// </summary>
        private const int INFO_LEVEL = 2;
        private const int DEBUG_LEVEL = 3;


        /// <summary>
        /// Serializes WriteToFile across threads, so two writers never open the log file at the
        /// same time within this process.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Stays String.Empty if the static constructor throws before assigning it; ReadConfig then
        /// finds no file and later reloads change nothing.
        /// </summary>
        private static readonly String ConfigFilePath = String.Empty;

        public static String LogFile = null;
        private static int LogLevel = INFO_LEVEL;
        /// <summary>
        /// Measured in megabytes: the default 10 means the log is deleted on reload once it exceeds
        /// 10 × 1024 × 1024 = 10485760 bytes.
        /// </summary>
        private static int MaxLogSize = 10;

        public static bool ForceActiveTab = false;
        public static int DefaultMaxRows = 100;
        public static String WriteNullValue = String.Empty;
        public static bool AutoRefresh = false;
        public static bool SkipHiddenRows = false;
        public static bool ContinueOnError = false;
        public static bool RefreshInsertedRowWithLastResult = false;
        public static bool ReserveCellFormat = false;

        /// <summary>
        /// All permissions start as allowed and are only turned off by a config key or the registry
        /// override in the static constructor.
        /// </summary>
        public static bool GlobalAllowDelete = true;
        public static bool GlobalAllowInsert = true;
        public static bool GlobalAllowUpdate = true;
        public static bool GlobalAllowRefresh = true;
        public static bool GlobalAllowRevert = true;
        public static bool GlobalAllowUpdateWorksheet = true;
        public static bool GlobalAllowUpdateAll = true;
        public static bool GlobalAllowRefreshWorksheet = true;
        public static bool GlobalAllowRefreshAll = true;
        public static int GlobalAutoRefreshInterval = 0;

        /// <summary>
        /// Runs once before the first use of Log. Config is loaded first and the registry check
        /// second, so a matching registry value overrides whatever the file set for these flags. A
        /// later ReLoadConfig call can set them back from the file's keys.
        /// </summary>
        static Log()
        {
            try
            {
                Assembly asm = typeof(Log).Assembly;
                Uri uri = new Uri(asm.CodeBase);
                // Example: an assembly at C:\App\bin\SelneVio.dll gives C:\App\bin, then C:\App,
                // so the settings file read is C:\App\config.
                ConfigFilePath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(uri.LocalPath)), CONFIG_FILENAME);
                ReLoadConfig();

                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\EvdeFen\\RT\\RDXAA");
                if (registryKey != null)
                {
                    // Reads the key's default (unnamed) value; anything that is not a string skips
                    // the override.
                    Object value = registryKey.GetValue(String.Empty);
                    if ((value is String) && ((String)value).ToUpperInvariant().Contains("FABRIKAM1S"))
                    {
                        ContinueOnError = true;
                        RefreshInsertedRowWithLastResult = true;

                        GlobalAllowDelete = false;
                        GlobalAllowInsert = false;
                        GlobalAllowUpdate = false;
                        GlobalAllowRefresh = false;
                        GlobalAllowRevert = false;
                        GlobalAutoRefreshInterval = 0;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure here, such as a CodeBase that is not a valid URI or a denied
                // registry read, leaves the remaining fields at their defaults and is reported
                // only on the debug output.
                WriteToDebugConsole("SelneVio Init EvdeFen.AddInLog ERROR:" + e.ToString());
            }
        }

        /// <summary>
        /// Each setting changes only when its key is present, so a key removed from the file keeps
        /// its current value rather than returning to the default. Any exception stops the
        /// remaining keys from being applied.
        /// </summary>
        public static void ReLoadConfig()
        {
            try
            {
                // During the first load LogLevel is still INFO and LogFile is null, so this
                // message is dropped.
                Debug("Log.ReloadConfig ReLoad Config");
                Hashtable conf = ReadConfig(ConfigFilePath);
                if (conf.ContainsKey(CONFIG_DEBUG_KEY))
                {
                    // Only a value that uppercases to exactly TRUE counts; the value is not
                    // trimmed, so "true " with a trailing space, or "yes", gives false. The same
                    // test is used for every boolean key below.
                    LogLevel = (conf[CONFIG_DEBUG_KEY] as String).ToUpper().Equals("TRUE") ? DEBUG_LEVEL : INFO_LEVEL;
                }
                if (conf.ContainsKey(FORCE_ACTIVE_TAB))
                {
                    ForceActiveTab = (conf[FORCE_ACTIVE_TAB] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(DEFAULT_MAX_ROWS))
                {
                    String maxRowsStr = conf[DEFAULT_MAX_ROWS] as String;
                    int maxRows = 100;
                    // On a failed parse TryParse sets maxRows to 0, but it is not assigned, so
                    // DefaultMaxRows keeps its previous value.
                    if (Int32.TryParse(maxRowsStr, out maxRows))
                    {
                        DefaultMaxRows = maxRows;
                    }
                }
                // Parsed before LOGFILE so that the size check below uses the newly read limit.
                if (conf.ContainsKey(CONFIG_MAX_LOG_SIZE))
                {
                    int mls;
                    if (Int32.TryParse(conf[CONFIG_MAX_LOG_SIZE] as String, out mls))
                    {
                        MaxLogSize = mls;
                    }
                }
                if (conf.ContainsKey(CONFIG_LOGFILE_KEY))
                {
                    // Environment variables such as %TEMP% in the path are expanded before use.
                    LogFile = Environment.ExpandEnvironmentVariables(conf[CONFIG_LOGFILE_KEY] as String);
                    if ((File.Exists(LogFile)))
                    {
                        FileInfo fi = new FileInfo(LogFile);
                        if (fi.Length > (MaxLogSize * 1024f * 1024f))
                        {
                            // The file is not truncated in place; WriteToFile creates a new one on
                            // the next write.
                            File.Delete(LogFile);
                        }
                    }
                }
                if (conf.ContainsKey(CONFIG_WRITE_NULL_AS))
                {
                    WriteNullValue = conf[CONFIG_WRITE_NULL_AS] as String;
                }

                if (conf.ContainsKey(AUTO_REFRESH))
                {
                    AutoRefresh = (conf[AUTO_REFRESH] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(SKIP_HIDDEN_ROWS))
                {
                    SkipHiddenRows = (conf[SKIP_HIDDEN_ROWS] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(CONTINUE_ON_ERROR))
                {
                    ContinueOnError = (conf[CONTINUE_ON_ERROR] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(REFRESH_INSERTED_ROW_WITH_LAST_RESULT))
                {
                    RefreshInsertedRowWithLastResult = (conf[REFRESH_INSERTED_ROW_WITH_LAST_RESULT] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(RESERVE_CELL_FORMAT))
                {
                    ReserveCellFormat = (conf[RESERVE_CELL_FORMAT] as String).ToUpper().Equals("TRUE");
                }

                if (conf.ContainsKey(ALLOW_DELETE))
                {
                    GlobalAllowDelete = (conf[ALLOW_DELETE] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(ALLOW_INSERT))
                {
                    GlobalAllowInsert = (conf[ALLOW_INSERT] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(ALLOW_UPDATE))
                {
                    GlobalAllowUpdate = (conf[ALLOW_UPDATE] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(ALLOW_REFRESH))
                {
                    GlobalAllowRefresh = (conf[ALLOW_REFRESH] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(ALLOW_REVERT))
                {
                    GlobalAllowRevert = (conf[ALLOW_REVERT] as String).ToUpper().Equals("TRUE");
                }
                // A value that does not parse leaves GlobalAutoRefreshInterval unchanged.
                if (conf.ContainsKey(AUTO_REFRESH_INTERVAL))
                {
                    int autoRefreshInterval = 0;
                    if (Int32.TryParse(conf[AUTO_REFRESH_INTERVAL] as String, out autoRefreshInterval))
                    {
                        GlobalAutoRefreshInterval = autoRefreshInterval;
                    }
                }
                if (conf.ContainsKey(ALLOW_UPDATE_WORKSHEET))
                {
                    GlobalAllowUpdateWorksheet = (conf[ALLOW_UPDATE_WORKSHEET] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(ALLOW_UPDATE_ALL))
                {
                    GlobalAllowUpdateAll = (conf[ALLOW_UPDATE_ALL] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(ALLOW_REFRESH_WORKSHEET))
                {
                    GlobalAllowRefreshWorksheet = (conf[ALLOW_REFRESH_WORKSHEET] as String).ToUpper().Equals("TRUE");
                }
                if (conf.ContainsKey(ALLOW_REFRESH_ALL))
                {
                    GlobalAllowRefreshAll = (conf[ALLOW_REFRESH_ALL] as String).ToUpper().Equals("TRUE");
                }
            }
            catch (Exception e)
            {
                WriteToDebugConsole("Log.ReloadConfig ERROR:" + e.ToString());
            }
        }

        public static void Debug(string message)
        {
            WirteLog(message, DEBUG_LEVEL);
        }

        public static void Error(string message)
        {
            WirteLog(message, ERROR_LEVEL);
        }


        /// <summary>
        /// Win32 call that passes a string to an attached debugger or debug-output viewer; it does
        /// nothing visible without one.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern void OutputDebugString(string message);

        /// <summary>
        /// Opens and closes the file for every message, so other processes can read it between
        /// writes. Exceptions from opening or writing reach WirteLog's catch.
        /// </summary>
        private static void WriteToFile(string message)
        {
            lock (lockObj)
            {
                // With no LOGFILE key in the config, messages go only to the debug output.
                if (string.IsNullOrEmpty(LogFile))
                {
                    return;
                }
                StreamWriter stream = null;
                if (!File.Exists(LogFile))
                {
                    stream = new StreamWriter(File.Create(LogFile));
                }
                else
                {
                    stream = File.AppendText(LogFile);
                }
                try
                {
                    stream.WriteLine(message);
                }
                finally
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// The debug output receives the bare message, while the file line gets a timestamp and
        /// level label in front of it.
        /// </summary>
        private static void WirteLog(string message, int level)
        {
            if (level > LogLevel)
            {
                return;
            }

            String levelStr = String.Empty;
            switch (level)
            {

                case ERROR_LEVEL:
                    levelStr = "ERROR";
                    break;
                case INFO_LEVEL:
                    levelStr = "INFO";
                    break;
                case DEBUG_LEVEL:
                    // The DEBUG label reuses the config key constant, whose value is the same
                    // text.
                    levelStr = CONFIG_DEBUG_KEY;
                    break;
            }

            WriteToDebugConsole(message);

            try
            {

                WriteToFile(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + levelStr + " " + message);
            }
            catch (Exception e)
            {
                // A file write failure is reported on the debug output only, so logging never
                // throws back to the caller.
                WriteToDebugConsole("SelneVio Log ERROR" + e.ToString());
            }
        }

        private static void WriteToDebugConsole(string message)
        {
            OutputDebugString("SelneVio " + message);
        }

        /// <summary>
        /// Returns an empty table if the file is missing; on a read or parse error it returns the
        /// entries collected up to that point. Keys are trimmed and uppercased, so lookups must use
        /// uppercase keys.
        /// </summary>
        public static System.Collections.Hashtable ReadConfig(string filePath)
        {
            Hashtable h = new Hashtable();
            Debug("Log.ReadConfig filePath: " + filePath);
            if (!File.Exists(filePath))
                return h;
            try
            {
                String[] lines = File.ReadAllLines(filePath);

                // The key is everything up to the first '='. The value keeps any trailing spaces;
                // only spaces around the '=' are dropped. Example: "  Debug = true" gives key
                // DEBUG and value "true".
                string pattern = @"^\s*([^=]*)\s*=\s*(.*)$";
                string keyReplace = @"$1";
                string valueReplace = @"$2";
                Regex regex = new Regex(pattern);
                foreach (string line in lines)
                {
                    // Only lines whose first character is '#' are treated as comments; an indented
                    // '#' line containing '=' is parsed as a setting.
                    if (!string.IsNullOrEmpty(line) && !line.StartsWith("#"))
                    {
                        Match match = regex.Match(line);
                        if (match.Success)
                        {
                            // Because the pattern is anchored to the whole line, replacing the
                            // line with $1 leaves just the captured key.
                            string key = regex.Replace(line, keyReplace).Trim().ToUpper();
                            string value = regex.Replace(line, valueReplace);
                            // Hashtable.Add throws on a key that is already present, so a key
                            // repeated in the file ends reading at that line through the catch.
                            h.Add(key, value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Error("Log.ReadConfig ERROR: " + e.ToString());
            }
            return h;
        }

        /// <summary>
        /// Removes each key it writes into an existing line from the caller's table, so the table
        /// is changed after the call. Table keys must be uppercase to match file keys, which are
        /// uppercased before lookup.
        /// </summary>
        public static void SaveConfig(Hashtable table, string filePath)
        {
            try
            {
                Debug("Log.SaveConfig filePath: " + filePath);
                List<string> fileLines = new List<string>();
                if (!File.Exists(filePath))
                {
                    // A new file is created empty first; all entries are then appended below and
                    // written in a single pass.
                    FileStream stream = null;
                    try
                    {
                        stream = File.Create(filePath);
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Close();
                        }
                    }
                }
                else
                {
                    String[] lines = File.ReadAllLines(filePath);
                    fileLines.AddRange(lines);
                    // Groups 1 and 3 keep the original indentation and the spacing around '='.
                    // Because (.*) is greedy, group 5 is always empty, so trailing spaces belong
                    // to the value and are replaced with it.
                    string pattern = @"^(\s*)([^=]*)(\s*=\s*)(.*)(\s*)$";
                    string keyReplace = @"$2";
                    string valueReplace = @"$4";
                    string replaceTemplate = @"$1$2$3{0}$5";
                    Regex regex = new Regex(pattern);
                    for (int i = 0; i < fileLines.Count; i++)
                    {
                        var line = fileLines[i];
                        if (!string.IsNullOrEmpty(line) && !line.StartsWith("#"))
                        {
                            Match match = regex.Match(line);
                            if (match.Success)
                            {
                                string key = regex.Replace(line, keyReplace).Trim().ToUpper();
                                string value = regex.Replace(line, valueReplace);

                                if (table.ContainsKey(key.ToUpper()))
                                {
                                    // Example: "  debug = false" with the table entry DEBUG=TRUE
                                    // becomes "  debug = {0}" after the replace, then "  debug =
                                    // TRUE" after String.Format.
                                    fileLines[i] = String.Format(regex.Replace(line, replaceTemplate), table[key.ToUpper()]);
                                    // Removing the key means only the first line with a given key
                                    // is updated; later duplicates keep their old values.
                                    table.Remove(key.ToUpper());
                                }
                            }
                        }
                    }
                }
                if (table.Count != 0)
                {
                    // Keys with no existing line are appended as KEY=value in the Hashtable's
                    // enumeration order, which is not defined.
                    foreach (string key in table.Keys)
                    {
                        fileLines.Add(String.Format("{0}={1}", key, table[key]));
                    }
                }
                // The whole file is rewritten at once, so on any earlier exception the existing
                // file is left unchanged.
                File.WriteAllLines(filePath, fileLines.ToArray());
            }
            catch (Exception e)
            {
                Error("Log.SaveConfig  ERROR:" + e.ToString());
            }
        }

    }
}
