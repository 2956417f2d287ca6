/*
 * Wraps a configurable bridge object in a session that turns string and numeric settings into
 * bridge calls and passes reply events on to an optional structured writer. It also builds a
 * labelled connection string from a handle. ConnectionSession creates and presets its bridge in
 * the constructor. Every setter then delegates to the bridge or to one of its proxy or
 * authentication settings objects, turning an EdiException into a ConnectionWrapperException.
 * Name-based setters map case-insensitive names to integer codes and then reuse the numeric
 * setters. ConnectionStringBuilder reads a value from a ConnectionHandle for each registered key
 * and joins the non-empty ones as label=value pairs.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Management;
using Microsoft.Win32;
namespace ConnectionProperties
{
    internal partial class ConnectionSession : IExtendedValueWriter, IStringWriter, IValueWriter, IBlockWriter, IDisposable
    {
        /// <summary>
        /// Output sink for the reply methods below. When it is null, as with the parameterless
        /// constructor, every reply call is silently dropped instead of failing.
        /// </summary>
        IStructuredWriter writer = null;
        #region C'tors
        /// <summary>
        /// Chains to the writer constructor with null, so a session built this way configures a
        /// bridge but discards all replies.
        /// </summary>
        public ConnectionSession()
            : this(null)
        {
        }
        public ConnectionSession(IStructuredWriter target)
            : this(target, null)
        {
        }
        /// <summary>
        /// Stores the writer, then creates the bridge and presets it: empty strings for path,
        /// account, prefix and version id, zero for the transfer, request, encryption and signature
        /// modes, strict mode off, a fixed region and a retry timeout of 60. When no owner is
        /// given, the session itself is passed as the owner, so the bridge never receives a null
        /// owner.
        /// </summary>
        public ConnectionSession(IStructuredWriter target, object owner)
        {
            // Cleared first so that if the AuthenticatedBridge constructor throws, the field is
            // left null and Dispose finds nothing to release.
            bridge = null;
            writer = null;
            writer = target;
            // An EdiException from any step ends setup silently. The bridge is then null if its
            // constructor failed, or only partly preset if a later setter failed, and the session
            // is still returned.
            try
            {
                bridge = new AuthenticatedBridge(this, (owner ?? this));
                bridge.SetLocalPath("");
                bridge.SetTransferMode(0);
                bridge.SetAccountString("");
                ((ParameterizedRequest)bridge).SetRequestMode(0);
                bridge.SetEncryptionMode(0);
                bridge.SetPrefix("");
                bridge.SetStrictMode(false);
                bridge.SetRegion("us-east-1");
                bridge.SetVersionId("");
                bridge.SetSignatureVersion(0);
                bridge.SetRetryTimeout(60);
            }
            catch (EdiException)
            {
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Releases the bridge once. Nulling the field makes a repeated Dispose call a no-op.
        /// </summary>
        public void Dispose()
        {
            bool isDisposed = bridge == null;
            if (!isDisposed)
            {
                bridge.Dispose();
                bridge = null;
            }
        }
        #endregion
        /// <summary>
        /// Pattern repeated by the setters below: delegate to the bridge, and rethrow any
        /// EdiException as a ConnectionWrapperException built from the original exception, so
        /// callers only need to handle the wrapper type.
        /// </summary>
        public void SetAccountString(string value)
        {
            try
            {
                bridge.SetAccountString(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Proxy settings live on a separate object returned by GetProxySettings. This setter and
        /// the other proxy setters fetch that object on every call instead of caching it.
        /// </summary>
        public void SetProxyType(int value)
        {
            try
            {
                bridge.GetProxySettings().SetType(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Maps a proxy type name to its code case-insensitively, e.g. "socks5" becomes 3. SOCKS4A
        /// maps to 10, not to the next value 4. A null or unmatched name raises an EdiException,
        /// which the catch below turns into a ConnectionWrapperException just like a bridge
        /// failure.
        /// </summary>
        public void SetProxyTypeName(string value)
        {
            try
            {
                // The null check runs before ToUpper, so a null name produces a descriptive
                // EdiException rather than a NullReferenceException.
                bool hasValue = value != null;
                if (!hasValue)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                else
                {
                    switch (value.ToUpper())
                    {
                        case "NONE":
                            {
                                SetProxyType(0);
                                break;
                            }
                        case "TUNNEL":
                            {
                                SetProxyType(1);
                                break;
                            }
                        case "SOCKS4":
                            {
                                SetProxyType(2);
                                break;
                            }
                        case "SOCKS5":
                            {
                                SetProxyType(3);
                                break;
                            }
                        case "SOCKS4A":
                            {
                                SetProxyType(10);
                                break;
                            }
                        // Any other name, including an empty string, ends here, and the input text
                        // is quoted in the message.
                        default:
                            {
                                throw new EdiException("The Enum string value '" + value + "' is invalid.");
                            }
                    }
                }
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetProxyHostName(string value)
        {
            try
            {
                bridge.GetProxySettings().SetHostName(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetProxyUserName(string value)
        {
            try
            {
                bridge.GetProxySettings().SetUserName(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetProxyPort(int value)
        {
            try
            {
                bridge.GetProxySettings().SetPort(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetProxyDomain(string value)
        {
            try
            {
                bridge.GetProxySettings().SetDomain(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Unlike the other accessors, this has no try/catch, so an EdiException from the bridge
        /// reaches the caller unwrapped.
        /// </summary>
        public byte[] GetSessionData()
        {
            byte[] data = bridge.GetSessionData();
            return data;
        }
        public void SetSessionData(byte[] value)
        {
            try
            {
                bridge.SetSessionData(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        #region Setting-parameter methods
        public void SetStrictMode(bool value)
        {
            try
            {
                bridge.SetStrictMode(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Numeric form used by SetAuthenticationMethod. No range check is made here, so any int
        /// reaches the authentication settings object.
        /// </summary>
        public void SetAuthenticationMethodId(int value)
        {
            try
            {
                bridge.GetAuthenticationSettings().SetMethodId(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Name-to-code table: BASIC 0, DIGEST 1, PROPRIETARY 2, NONE 3, NTLM 4, NEGOTIATE 5. NONE
        /// is 3 here but 0 in the proxy table, so codes must not be mixed between the two tables.
        /// </summary>
        public void SetAuthenticationMethod(string value)
        {
            try
            {
                bool hasValue = value != null;
                if (!hasValue)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                else
                {
                    // ToUpper uses the current culture. Names such as "digest" or "negotiate"
                    // contain a lowercase i, whose upper-case form differs under some cultures, so
                    // whether lowercase input matches can depend on the thread culture.
                    switch (value.ToUpper())
                    {
                        case "BASIC":
                            {
                                SetAuthenticationMethodId(0);
                                break;
                            }
                        case "DIGEST":
                            {
                                SetAuthenticationMethodId(1);
                                break;
                            }
                        case "PROPRIETARY":
                            {
                                SetAuthenticationMethodId(2);
                                break;
                            }
                        case "NONE":
                            {
                                SetAuthenticationMethodId(3);
                                break;
                            }
                        case "NTLM":
                            {
                                SetAuthenticationMethodId(4);
                                break;
                            }
                        case "NEGOTIATE":
                            {
                                SetAuthenticationMethodId(5);
                                break;
                            }
                        default:
                            {
                                throw new EdiException("The Enum string value '" + value + "' is invalid.");
                            }
                    }
                }
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetAuthenticationEnabled(bool value)
        {
            try
            {
                bridge.GetAuthenticationSettings().SetEnabled(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetAuthenticationRealm(string value)
        {
            try
            {
                bridge.GetAuthenticationSettings().SetRealm(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetAuthenticationLevel(int value)
        {
            try
            {
                bridge.GetAuthenticationSettings().SetLevel(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetAuthenticationHeader(string value)
        {
            try
            {
                bridge.GetAuthenticationSettings().SetHeader(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// The SSL mode is stored on the authentication settings object, not on the bridge itself,
        /// as is the certificate file set by SetCertificateFile.
        /// </summary>
        public void SetSslModeCode(int value)
        {
            try
            {
                bridge.GetAuthenticationSettings().SetSslMode(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// AUTOMATIC 0, ALWAYS 1, NEVER 2, TUNNEL 3. "Always" and "ALWAYS" give the same code
        /// because the input is upper-cased before matching.
        /// </summary>
        public void SetSslMode(string value)
        {
            try
            {
                bool hasValue = value != null;
                if (!hasValue)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                else
                {
                    switch (value.ToUpper())
                    {
                        case "AUTOMATIC":
                            {
                                SetSslModeCode(0);
                                break;
                            }
                        case "ALWAYS":
                            {
                                SetSslModeCode(1);
                                break;
                            }
                        case "NEVER":
                            {
                                SetSslModeCode(2);
                                break;
                            }
                        case "TUNNEL":
                            {
                                SetSslModeCode(3);
                                break;
                            }
                        default:
                            {
                                throw new EdiException("The Enum string value '" + value + "' is invalid.");
                            }
                    }
                }
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetCertificateFile(string value)
        {
            try
            {
                bridge.GetAuthenticationSettings().SetCertificateFile(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Replaces the region preset by the constructor. The constructor's value stays in effect
        /// until this is called.
        /// </summary>
        public void SetRegion(string value)
        {
            try
            {
                bridge.SetRegion(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Forwards any int unchanged. SetStorageProvider only ever produces 0 to 12 or 255.
        /// </summary>
        public void SetStorageProviderCode(int value)
        {
            try
            {
                bridge.SetStorageProvider(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// The named providers take codes 0 to 12 in the order listed, and CUSTOM jumps to 255. For
        /// example, "custom" in any letter case gives 255, while an unknown name throws before any
        /// code is set.
        /// </summary>
        public void SetStorageProvider(string value)
        {
            try
            {
                bool hasValue = value != null;
                if (!hasValue)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                else
                {
                    switch (value.ToUpper())
                    {
                        case "AMAZON_S3":
                            {
                                SetStorageProviderCode(0);
                                break;
                            }
                        case "DIGITAL_OCEAN":
                            {
                                SetStorageProviderCode(1);
                                break;
                            }
                        case "GOOGLE_STORAGE":
                            {
                                SetStorageProviderCode(2);
                                break;
                            }
                        case "WASABI":
                            {
                                SetStorageProviderCode(3);
                                break;
                            }
                        case "BACKBLAZE_B2":
                            {
                                SetStorageProviderCode(4);
                                break;
                            }
                        case "HUAWEI":
                            {
                                SetStorageProviderCode(5);
                                break;
                            }
                        case "ALIBABA":
                            {
                                SetStorageProviderCode(6);
                                break;
                            }
                        case "IBM":
                            {
                                SetStorageProviderCode(7);
                                break;
                            }
                        case "ORACLE":
                            {
                                SetStorageProviderCode(8);
                                break;
                            }
                        case "LINODE":
                            {
                                SetStorageProviderCode(9);
                                break;
                            }
                        case "CLOUDFLARE_R2":
                            {
                                SetStorageProviderCode(10);
                                break;
                            }
                        case "SEAGATE_LYVE_CLOUD":
                            {
                                SetStorageProviderCode(11);
                                break;
                            }
                        case "OORT_DSS":
                            {
                                SetStorageProviderCode(12);
                                break;
                            }
                        case "CUSTOM":
                            {
                                SetStorageProviderCode(255);
                                break;
                            }
                        default:
                            {
                                throw new EdiException("The Enum string value '" + value + "' is invalid.");
                            }
                    }
                }
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Wraps a single string in a CertificateEntry and adds it. The overload below instead
        /// builds the entry from store type, store, password and subject.
        /// </summary>
        public void AddServerEntry(string value)
        {
            try
            {
                bridge.AddServerEntry(new CertificateEntry(value));
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void AddServerEntryWithDetails(int storeType, string store, string password, string subject)
        {
            try
            {
                bridge.AddServerEntry(new CertificateEntry(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Replaces the retry timeout of 60 preset in the constructor.
        /// </summary>
        public void SetRetryTimeout(int value)
        {
            try
            {
                bridge.SetRetryTimeout(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        /// <summary>
        /// Returns whatever the bridge reports for the given name. Errors are wrapped the same way
        /// as in the setters.
        /// </summary>
        public String GetConfigValue(String value)
        {
            try
            {
                return bridge.GetConfigValue(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetQueryBand(string value)
        {
            try
            {
                bridge.SetQueryBand(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public String GetSessionId()
        {
            try
            {
                return bridge.GetSessionId();
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        public void SetLogFilePath(String value)
        {
            try
            {
                bridge.SetLogFilePath(value);
            }
            catch (EdiException ex)
            {
                throw new ConnectionWrapperException(ex);
            }
        }
        #endregion Setting-parameter methods

        #region Reply methods
        /// <summary>
        /// The reply methods share one shape: each passes its arguments unchanged to one writer
        /// method and drops them when there is no writer. They are virtual, so a subclass can
        /// intercept replies even when no writer was supplied.
        /// </summary>
        public virtual void WriteQuadString(string first, string second, string third, string fourth)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteQuad(first, second, third, fourth);
            }
        }
        /// <summary>
        /// Forwards the code to WriteIndentCount. The writer-side names differ from the reply
        /// names, so use this code, not the names, to find each pairing when changing either side.
        /// </summary>
        public virtual void ReportCode(int code)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteIndentCount(code);
            }
        }
        public virtual void ReportMessage(int code, string message)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteIndexedName(code, message);
            }
        }
        /// <summary>
        /// The start, count and flags values are passed through unchecked, so it is left to the
        /// writer whether count agrees with flags.Length.
        /// </summary>
        public virtual void WriteBooleanArray(int start, int count, bool[] flags)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteFlagRange(start, count, flags);
            }
        }
        public virtual void ReportPair(string name, string value)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteNamePair(name, value);
            }
        }
        public virtual void ReportDetail(int code, string name, string detail)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteTripleName(code, name, detail);
            }
        }
        public virtual void WritePair(string name, string value)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteNameValue(name, value);
            }
        }
        /// <summary>
        /// The eleven arguments are forwarded by position to WriteFullRecord2. Because most of them
        /// are strings, reordering parameters here would silently swap values rather than fail to
        /// compile.
        /// </summary>
        public virtual void WriteFullRecord(string first, string second, string third, long size, string fourth, string fifth, string sixth, string seventh, string eighth, bool firstFlag, bool secondFlag)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteFullRecord2(first, second, third, size, fourth, fifth, sixth, seventh, eighth, firstFlag, secondFlag);
            }
        }
        public virtual void WriteRecord(int index, string first, string second, long size, string third, string fourth, string fifth)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteRecordEntry(index, first, second, size, third, fourth, fifth);
            }
        }
        public virtual void WriteNamedPair(string name, string value)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteKeyPair(name, value);
            }
        }
        /// <summary>
        /// The done, total and percent values are passed as given. No percentage is computed or
        /// checked here.
        /// </summary>
        public virtual void ReportProgress(int direction, long done, long total, int percent)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteNumberRange3(direction, done, total, percent);
            }
        }
        public virtual void WriteBody(byte[] data, string first, string second, string third, bool[] flags)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteBinaryBlock2(data, first, second, third, flags);
            }
        }
        public virtual void WriteHeader(string name)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteEndName(name);
            }
        }
        public virtual void ReportStatus(int status)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteEndIndex(status);
            }
        }
        /// <summary>
        /// The data array is passed along with offset and length, and no slicing or copying happens
        /// in this method.
        /// </summary>
        public virtual void ReportData(int direction, long offset, int length, byte[] data)
        {
            bool noWriter = writer == null;
            if (!noWriter)
            {
                writer.WriteBinaryEntry(direction, offset, length, data);
            }
        }
        #endregion
    }

    /// <summary>
    /// Obsolete subclass that adds only constructors, so it behaves exactly as ConnectionSession.
    /// </summary>
    [System.Obsolete]
    internal class LegacySession : ConnectionSession
    {
        #region C'tors
        [System.Obsolete]
        public LegacySession()
            : base()
        {
        }
        /// <summary>
        /// The explicit cast to IStructuredWriter throws InvalidCastException during construction
        /// if a non-null target does not also implement that interface. A null target passes
        /// through and gives a session with no writer.
        /// </summary>
        [System.Obsolete]
        public LegacySession(ILegacyWriter target)
            : base((IStructuredWriter)target)
        {
        }
        #endregion
    }

    /// <summary>
    /// Produces a string of semicolon-terminated label=value pairs from a ConnectionHandle, using
    /// the DisplayNames map for the labels.
    /// </summary>
    internal class ConnectionStringBuilder
    {
        /// <summary>
        /// Walks the registered keys, reads each one from the handle, and appends "Label=value;"
        /// for every non-empty value. For example, Database "sales" and Port "1025" give
        /// "Database=sales;Port Number=1025;", with order following the key source. Values are
        /// appended as they are, with no quoting or escaping.
        /// </summary>
        public static string BuildConnectionString(ConnectionHandle handle)
        {
            // Refills the shared static map before every build, so the labels are registered even
            // if nothing else has done so.
            RegisterDisplayNames();
            StringBuilder builder = new StringBuilder();
            IBoxedSource keys = DisplayNames.GetKeys();
            string result;
            while (keys.HasValue())
            {
                string key = (string)keys.GetBoxed();
                string value = handle.GetValue(key);
                // AuthScheme and AuthenticationMechanism share the label "Authentication
                // Mechanism". When AuthenticationMechanism has a value, AuthScheme is skipped, so
                // this pair contributes that label at most once.
                if (StringUtil2.EqualsIgnoreCase("AuthScheme", key))
                {
                    if (!StringUtil2.IsNullOrEmpty(handle.GetValue("AuthenticationMechanism")))
                    {
                        continue;
                    }
                    // AuthScheme is also left out when it equals the built-in default scheme name,
                    // compared ignoring case, so only a non-default scheme is written.
                    if (StringUtil2.EqualsIgnoreCase(value, "TeradataDefault"))
                    {
                        continue;
                    }
                }
                // Keys whose value is null or empty are omitted, so an unset option never produces
                // "Label=;". If every value is empty, the result is an empty string.
                if (!StringUtil2.IsNullOrEmpty(value))
                {
                    builder.Append(DisplayNames.Get(key) + "=" + value + ";");
                }
            }
            result = builder.ToString();
            return result;
        }
        /// <summary>
        /// Public, static and shared by all calls. It maps handle keys to the labels written into
        /// the connection string.
        /// </summary>
        public static ConnectionProperties2<string, string> DisplayNames = new ConnectionProperties2<string, string>();
        private static void RegisterDisplayNames()
        {
            // Most labels split the key into words, but a few rename it: Account becomes "Account
            // String", Port becomes "Port Number" and User becomes "User ID". The SSL and HTTPS
            // keys keep the key itself as their label.
            DisplayNames.Add("Account", "Account String");
            DisplayNames.Add("AuthenticationMechanism", "Authentication Mechanism");
            DisplayNames.Add("AuthenticationString", "Authentication String");
            DisplayNames.Add("AuthScheme", "Authentication Mechanism");
            DisplayNames.Add("CommandTimeout", "Command Timeout");
            DisplayNames.Add("ConnectionPooling", "Connection Pooling");
            DisplayNames.Add("ConnectionPoolingTimeout", "Connection Pooling Timeout");
            DisplayNames.Add("ConnectionTimeout", "Connection Timeout");
            DisplayNames.Add("ConnectMaxRetryCount", "Connect Max Retry Count");
            DisplayNames.Add("Database", "Database");
            DisplayNames.Add("DataEncryption", "Data Encryption");
            DisplayNames.Add("DataIntegrity", "Data Integrity");
            DisplayNames.Add("DataSource", "Data Source");
            DisplayNames.Add("DataSourceDnsEntries", "Data Source Dns Entries");
            DisplayNames.Add("EnableDateTimeOffset", "Enable DateTimeOffset");
            DisplayNames.Add("EnableTdDateTime", "Enable TdDateTime");
            DisplayNames.Add("EnableTdDecimal", "Enable TdDecimal");
            DisplayNames.Add("IntegatedSecurity", "Integated Security");
            DisplayNames.Add("MaxDecimalPrecision", "Max Decimal Precision");
            DisplayNames.Add("MaxPoolSize", "Max Pool Size");
            DisplayNames.Add("MinPoolSize", "Min Pool Size");
            DisplayNames.Add("NewPassword", "New Password");
            DisplayNames.Add("NodeDownTimeout", "Node Down Timeout");
            DisplayNames.Add("Password", "Password");
            DisplayNames.Add("PersistSecurityInfo", "Persist Security Info");
            DisplayNames.Add("Port", "Port Number");
            DisplayNames.Add("ProfileName", "Profile Name");
            DisplayNames.Add("QueryBand", "Query Band");
            DisplayNames.Add("ReadAhead", "Read Ahead");
            DisplayNames.Add("Recovery", "Recovery");
            DisplayNames.Add("RecoveryCommandTimeoutOverride", "Recovery Command Timeout Override");
            DisplayNames.Add("RecoveryIntervalFactor", "Recovery Interval Factor");
            DisplayNames.Add("RecoveryMaximumInterval", "Recovery Maximum Interval");
            DisplayNames.Add("RecoveryStartInterval", "Recovery Start Interval");
            DisplayNames.Add("RecoveryTimeout", "Recovery Timeout");
            DisplayNames.Add("ResponseBufferSize", "Response Buffer Size");
            DisplayNames.Add("RestricttoDefaultDatabase", "Restrict to Default Database");
            DisplayNames.Add("SessionCharacterSet", "Session Character Set");
            DisplayNames.Add("SessionMode", "Session Mode");
            DisplayNames.Add("SslMode", "SslMode");
            DisplayNames.Add("SslCa", "SslCa");
            DisplayNames.Add("SslCaPath", "SslCaPath");
            DisplayNames.Add("HttpsPortNumber", "HttpsPortNumber");
            DisplayNames.Add("SslProtocol", "SslProtocol");
            DisplayNames.Add("UseEnhancedSchemaTable", "Use Enhanced Schema Table");
            DisplayNames.Add("User", "User ID");
            DisplayNames.Add("UseXViews", "UseXViews");
        }
    }
}
