/*
 * Holds device records, reads registry values, and looks up the proxy for a URL through WinHTTP.
 * DeviceInfo is a value-style record whose text form, equality and hash all use its seven fields.
 * RegistryHelper turns a missing key or a failed read into an empty string or false rather than
 * throwing. WinHttpProxyResolver reads the current user's proxy settings and opens a WinHTTP
 * session. It prefers an asynchronous resolver whose callback writes two static fields that the
 * caller polls, and falls back to a synchronous lookup when no resolver can be created.
 */
namespace QueryEngine {
/// <summary>
/// Mutable record of one device, with every public field set by the constructor; the overrides
/// below treat two instances as equal when all seven fields match.
/// </summary>
internal sealed class DeviceInfo
{
    public int Index;
    public string Path;
    public string Description;
    public bool IsPresent;
    public string Model;
    public string Port;
    public string SerialNumber;

    public DeviceInfo(int index, string path, string description, bool isPresent, string model, string port, string serialNumber)
    {
        Index = index;
        Path = path;
        Description = description;
        IsPresent = isPresent;
        Model = model;
        Port = port;
        SerialNumber = serialNumber;
    }

    /// <summary>
    /// Builds "Index: Model(Port, s/n: SerialNumber, Description)" with no space before the
    /// parenthesis; for index 2, model "M", port "COM3", serial "77" and description "D" the result
    /// is "2: M(COM3, s/n: 77, D)". Null strings concatenate as empty.
    /// </summary>
    public override string ToString()
    {
        string text;
        object[] parts = new object[10];
        parts[0] = Index;
        parts[1] = ": ";
        parts[2] = Model;
        parts[3] = "(";
        parts[4] = Port;
        parts[5] = ", s/n: ";
        parts[6] = SerialNumber;
        parts[7] = ", ";
        parts[8] = Description;
        parts[9] = ")";
        text = string.Concat(parts);
        return text;
    }

    /// <summary>
    /// Returns false for null or any object that is not a DeviceInfo; otherwise compares all seven
    /// fields, strings by value, so two records built from the same arguments are equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        DeviceInfo other = obj as DeviceInfo;
        bool result;
        bool hasOther = !(other == null);
        if (!hasOther)
        {
            result = false;
        }
        else
        {
            result = Index == other.Index && Path == other.Path && Description == other.Description && IsPresent == other.IsPresent && Model == other.Model && Port == other.Port && SerialNumber == other.SerialNumber;
        }
        return result;
    }

    /// <summary>
    /// XORs the hashes of the same seven fields Equals compares, so equal records hash equally;
    /// every string field must be non-null here because each one is dereferenced.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = Index.GetHashCode() ^ Path.GetHashCode() ^ Description.GetHashCode() ^ IsPresent.GetHashCode() ^ Model.GetHashCode() ^ Port.GetHashCode() ^ SerialNumber.GetHashCode();
        return hash;
    }
}

/// <summary>
/// Event payload with a position index and a pending flag.
/// </summary>
internal sealed class ChangeEventArgs : System.EventArgs
{
    public int Index;
    public bool IsPending;
}

internal sealed class RegistryHelper
{
    /// <summary>
    /// Reads a value under HKEY_CURRENT_USER, with the empty-string fallbacks of ReadValue.
    /// </summary>
    public static string ReadUserValue(string keyPath, string valueName)
    {
        string value = ReadValue(Microsoft.Win32.Registry.CurrentUser, keyPath, valueName);
        return value;
    }

    /// <summary>
    /// Yields an empty string when the subkey cannot be opened, when the value is absent (the
    /// GetValue default), or when reading or converting it throws; any other value type becomes
    /// text through ToString.
    /// </summary>
    private static string ReadValue(Microsoft.Win32.RegistryKey root, string keyPath, string valueName)
    {
        string value;
        Microsoft.Win32.RegistryKey key = root.OpenSubKey(keyPath);
        string result;
        bool hasKey = !(key == null);
        if (!hasKey)
        {
            result = string.Empty;
        }
        else
        {
            try
            {
                value = key.GetValue(valueName, string.Empty).ToString();
            }
            catch (System.Exception)
            {
                value = string.Empty;
            }
            result = value;
        }
        return result;
    }

    /// <summary>
    /// Reports true only when the TimeZoneInformation key exists and its
    /// DynamicDaylightTimeDisabled value equals 1; a missing key, or a missing value that defaults
    /// to 0, gives false.
    /// </summary>
    public static bool IsDaylightTimeDisabled()
    {
        Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
        bool disabled = false;
        bool result;
        bool missing = key == null;
        if (!missing)
        {
            // The value is unboxed as int, so it must be stored as a 32-bit number.
            disabled = (int)key.GetValue("DynamicDaylightTimeDisabled", 0) == 1;
            key.Close();
        }
        result = disabled;
        return result;
    }
}

/// <summary>
/// Finds the proxy for a URL through WinHTTP platform calls; the private structs mirror native
/// layouts for marshalling, so their field order must stay as it is.
/// </summary>
internal sealed class WinHttpProxyResolver
{
    [System.Runtime.InteropServices.DllImport("winhttp.dll", EntryPoint = "WinHttpGetIEProxyConfigForCurrentUser", SetLastError = true)]
    private static extern bool GetIeProxyConfigForCurrentUser(ref IeProxyConfig p0);

    [System.Runtime.InteropServices.DllImport("Winhttp.dll", EntryPoint = "WinHttpOpen", SetLastError = true)]
    private static extern System.IntPtr Open(string p0, uint p1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string p2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string p3, uint p4);

    [System.Runtime.InteropServices.DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrl", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    private static extern bool GetProxyForUrl(System.IntPtr p0, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string p1, ref AutoProxyOptions p2, out WinHttpProxyInfo p3);

    [System.Runtime.InteropServices.DllImport("winhttp.dll", EntryPoint = "WinHttpCloseHandle", SetLastError = true)]
    private static extern bool CloseHandle(System.IntPtr p0);

    [System.Runtime.InteropServices.DllImport("winhttp.dll", EntryPoint = "WinHttpCreateProxyResolver", SetLastError = true)]
    private static extern uint CreateProxyResolver(System.IntPtr p0, ref System.IntPtr p1);

    [System.Runtime.InteropServices.DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrlEx", SetLastError = true)]
    private static extern bool GetProxyForUrlEx(System.IntPtr p0, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string p1, ref AutoProxyOptions p2, System.IntPtr p3);

    [System.Runtime.InteropServices.DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyResult", SetLastError = true)]
    private static extern uint GetProxyResult(System.IntPtr p0, out ProxyResult p1);

    [System.Runtime.InteropServices.DllImport("winhttp.dll", EntryPoint = "WinHttpSetStatusCallback", SetLastError = true)]
    private static extern System.IntPtr SetStatusCallback(System.IntPtr p0, StatusCallback p1, uint p2, uint p3);

    /// <summary>
    /// Status callback registered by ResolveProxy. It fetches the result from the resolver, formats
    /// only the first entry and closes the resolver handle. It sets completed last, so by the time
    /// the polling loop sees the flag, resolvedProxy already holds its text.
    /// </summary>
    private static void OnProxyResolved(System.IntPtr resolver, System.IntPtr context, uint status, System.IntPtr statusInfo, uint statusInfoLength)
    {
        ProxyResult result = new ProxyResult();
        ProxyResultEntry entry;
        int scheme;
        bool empty;
        try
        {
            GetProxyResult(resolver, out result);
            empty = !(result.ProxyCount != 0u);
            if (!empty)
            {
                // Only the first entry at the Entries pointer is marshalled; any further entries
                // are ignored.
                entry = (ProxyResultEntry)System.Runtime.InteropServices.Marshal.PtrToStructure(result.Entries, typeof(ProxyResultEntry));
                scheme = (int)entry.Scheme;
                switch (scheme)
                {
                    // Scheme 0 leaves resolvedProxy unchanged, so it keeps the empty value set
                    // before the lookup started.
                    case 0:
                        break;
                    case 1:
                    case 2:
                    case 3:
                        // Schemes 1 to 3 become "PROXY host:port", so host h with port 8080 gives
                        // "PROXY h:8080"; scheme 4 and any unknown value become "SOCKS host:port".
                        resolvedProxy = "PROXY " + entry.Host + ":" + (short)entry.Port;
                        break;
                    case 4:
                    default:
                        resolvedProxy = "SOCKS " + entry.Host + ":" + (short)entry.Port;
                        break;
                }
            }
        }
        finally
        {
            // Runs whether or not reading the result threw, and closes the handle only when it is
            // non-zero.
            empty = !(resolver != System.IntPtr.Zero);
            if (!empty)
            {
                CloseHandle(resolver);
                resolver = System.IntPtr.Zero;
            }
        }
        completed = true;
    }

    /// <summary>
    /// Returns the proxy for url, or an empty string when none is found, the session cannot be
    /// opened, or the asynchronous lookup times out. The asynchronous path returns the
    /// "PROXY"/"SOCKS" text built by OnProxyResolved. The synchronous fallback returns WinHTTP's
    /// proxy string unchanged.
    /// </summary>
    public static string ResolveProxy(string url, PemLineBuffer log)
    {
        IeProxyConfig ieConfig = new IeProxyConfig();
        string autoConfigUrl = "";
        try
        {
            // The return value is ignored. If the call fails, AutoConfigUrl stays null; if it
            // throws, it is reset to empty. Either way the length test below sends control to the
            // second branch.
            GetIeProxyConfigForCurrentUser(ref ieConfig);
            autoConfigUrl = ieConfig.AutoConfigUrl;
        }
        catch (System.Exception)
        {
            autoConfigUrl = "";
        }
        AutoProxyOptions options = new AutoProxyOptions();
        WinHttpProxyInfo proxyInfo = new WinHttpProxyInfo();
        System.IntPtr session = System.IntPtr.Zero;
        System.IntPtr resolver;
        StatusCallback callback;
        System.DateTime deadline;
        try
        {
            // With a configured script URL, the session and options carry that URL; otherwise they
            // carry detection flags, allow automatic logon, and pass no URL.
            if (autoConfigUrl != null && autoConfigUrl.Length > 0)
            {
                log.F("System AutoConfigURL: " + autoConfigUrl);
                session = Open("", 0u, null, null, 268435456u);
                options.Flags = 2u;
                options.AutoConfigUrl = autoConfigUrl;
                options.AutoDetectFlags = 0u;
                options.AutoLogonIfChallenged = false;
                options.ReservedPointer = System.IntPtr.Zero;
                options.ReservedValue = 0u;
            }
            else
            {
                session = Open("", 1u, null, null, 0u);
                options.Flags = 1u;
                options.AutoConfigUrl = "";
                options.AutoDetectFlags = 3u;
                options.AutoLogonIfChallenged = true;
                options.ReservedPointer = System.IntPtr.Zero;
                options.ReservedValue = 0u;
            }
            if (session != System.IntPtr.Zero)
            {
                resolver = System.IntPtr.Zero;
                CreateProxyResolver(session, ref resolver);
                // A created resolver takes the asynchronous path; a zero handle falls back to the
                // synchronous GetProxyForUrl on the session.
                if (resolver != System.IntPtr.Zero)
                {
                    callback = new StatusCallback(OnProxyResolved);
                    SetStatusCallback(resolver, callback, 0x1200000, 0);
                    // Both fields are static and reset here before each lookup, so two overlapping
                    // calls would read and write the same pair.
                    completed = false;
                    resolvedProxy = "";
                    // If starting the asynchronous request fails, control drops to the not-found
                    // log and an empty result.
                    if (GetProxyForUrlEx(resolver, url, ref options, System.IntPtr.Zero))
                    {
                        // The wait is capped at five seconds, polled every 10 ms; after a timeout
                        // this returns resolvedProxy, which was cleared before the lookup started.
                        deadline = System.DateTime.Now.AddSeconds(5);
                        while (!completed && System.DateTime.Now < deadline)
                        {
                            System.Threading.Thread.Sleep(10);
                        }
                        if (!completed)
                        {
                            log.d("\r\nError: PACURL timeout");
                        }
                        return resolvedProxy;
                    }
                }
                else
                {
                    if (GetProxyForUrl(session, url, ref options, out proxyInfo))
                    {
                        // A proxy string is returned only for access type 3 with non-empty text;
                        // every other outcome is logged as not found.
                        if (proxyInfo.AccessType == 3u && proxyInfo.Proxy.Length > 0)
                        {
                            log.d("\r\nFound proxy for \"" + url + "\". Proxy server: " + proxyInfo.Proxy);
                            return proxyInfo.Proxy;
                        }
                    }
                }
                log.d("\r\nDid not find proxy for \"" + url + "\".");
                return "";
            }
        }
        finally
        {
            // Closes the session on every exit path, including the early returns inside the try.
            if (session != System.IntPtr.Zero)
            {
                CloseHandle(session);
                session = System.IntPtr.Zero;
            }
        }
        // Reached only when Open returned a zero handle, and returns empty without logging.
        return "";
    }

    /// <summary>
    /// Shared by ResolveProxy and OnProxyResolved: the callback writes both fields, while
    /// ResolveProxy resets them and polls completed.
    /// </summary>
    private static bool completed = false;
    private static string resolvedProxy = "";

    /// <summary>
    /// Output of the synchronous lookup; only AccessType and Proxy are read.
    /// </summary>
    private struct WinHttpProxyInfo
    {
        public uint AccessType;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string Proxy;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string ProxyBypass;
    }

    /// <summary>
    /// Options passed to both lookup calls, filled by one of the two branches in ResolveProxy.
    /// </summary>
    private struct AutoProxyOptions
    {
        public uint Flags;
        public uint AutoDetectFlags;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string AutoConfigUrl;
        public System.IntPtr ReservedPointer;
        public uint ReservedValue;
        public bool AutoLogonIfChallenged;
    }

    /// <summary>
    /// Callback signature for WinHTTP status notifications, matched by OnProxyResolved.
    /// </summary>
    private delegate void StatusCallback(System.IntPtr p0, System.IntPtr p1, uint p2, System.IntPtr p3, uint p4);

    /// <summary>
    /// Entry count and pointer to the native entry array filled by GetProxyResult.
    /// </summary>
    private struct ProxyResult
    {
        public uint ProxyCount;
        public System.IntPtr Entries;
    }

    private struct ProxyResultEntry
    {
        public bool IsProxy;
        public bool IsBypass;
        public uint Scheme;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string Host;
        public uint Port;
    }

    /// <summary>
    /// The current user's proxy settings; only AutoConfigUrl is read, and it chooses the lookup
    /// mode.
    /// </summary>
    private struct IeProxyConfig
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
        public bool AutoDetect;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string AutoConfigUrl;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string Proxy;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        public string ProxyBypass;
    }
}
}
