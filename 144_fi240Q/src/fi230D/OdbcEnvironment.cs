/*
 * Holds ODBC environment state: the ODBC version and other attributes, the connections it creates,
 * and cursors for walking data sources and drivers read through HDz. Construction reads the
 * encoding and ANSI code page settings into static fields shared by every instance, and records
 * invalid values as text for GetConfigurationErrors. DataSources and Drivers share NextEntry,
 * which moves a stored cursor to the first or the following entry on each call. EndTran and
 * FreeHandle walk the connection list, and logging goes through the connection that
 * connections.T() returns.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
namespace fi230D {
internal sealed class OdbcEnvironment : HDo
{
    /// <summary>
    /// Created by the first CreateConnection and null until then. EndTran, FreeHandle and vLt each
    /// check for that.
    /// </summary>
    private HDu connections;
    /// <summary>
    /// Cursors for DataSources and Drivers. Each holds the last name returned, and is null before
    /// the first call and after a list is exhausted.
    /// </summary>
    private string currentDataSource;
    private string currentDriver;
    /// <summary>
    /// Set by SetEnvAttr 200 and reported by GetEnvAttr 200; it starts at 3.
    /// </summary>
    private int odbcVersion;
    private int outputNts;
    private int connectionPooling;
    private int connectionPoolMatch;
    /// <summary>
    /// These are static, so every new environment's Initialize overwrites them for all instances.
    /// initialUnicodeEncoding receives the same value as unicodeEncoding at that moment, and no
    /// code in this class changes either one afterwards.
    /// </summary>
    internal static int unicodeEncoding;
    internal static int initialUnicodeEncoding;
    internal static int ansiCodePage = 0;
    /// <summary>
    /// Collects messages from ReadUnicodeEncoding and ReadAnsiCodePage, so it must exist before
    /// they run. FreeHandle replaces it with an empty builder.
    /// </summary>
    private StringBuilder configurationErrors;
    public OdbcEnvironment()
    {
        this.Initialize();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal int GetOdbcVersion()
    {
        int value = this.odbcVersion;
        return value;
    }
    /// <summary>
    /// Logs through b without a null check, creates and registers the connection, then passes it
    /// and outputHandle to HyL.O. That call's diagnostic, or null, decides the result through O.
    /// </summary>
    public int AllocConnection(IntPtr outputHandle)
    {
        int level = HDf.lmm;
        string function = "SQLAllocHandle";
        string format = "handleType: SQL_HANDLE_DBC(2), outputHandle: {0}";
        object[] args = new object[1];
        args[0] = outputHandle;
        this.b(level, function, format, args);
        HDE connection = this.CreateConnection();
        int result;
        result = this.O(HyL.O((HDo) connection, outputHandle));
        return result;
    }
    /// <summary>
    /// The direction values follow ODBC: 2 is fetch first, 31 first user, 32 first system and 1
    /// next. The three first-kind values pass scope 0, 1 or 2 to registry.J. Any other value
    /// returns HDR.M without reading anything.
    /// </summary>
    public int DataSources(ushort direction, IntPtr serverName, short serverNameMax, IntPtr serverNameLength, IntPtr description, short descriptionMax, IntPtr descriptionLength, int characterMode)
    {
        OdbcDiagnostic error;
        HDz registry;
        string[] names;
        string list, descriptionText;
        int result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().a(HDf.lmm, "SQLDataSources", "direction: {0}, serverName: {1}, bufferLength1: {2}, nameLength1: {3}, description: {4}, bufferLength2: {5}, nameLength2: {6}", direction, serverName, serverNameMax, serverNameLength, description, descriptionMax, descriptionLength);
        }
        error = null;
        registry = new HDz();
        switch (direction)
        {
        case 2:
            registry.J(0);
            break;
        case 31:
            registry.J(1);
            break;
        case 32:
            registry.J(2);
            break;
        case 1:
            break;
        default:
            error = HDR.M;
            break;
        }
        bool failed = !(error == null);
        if (!failed) 
        {
            names = new string[0];
            // The separator array holds one '\0', so trimming and splitting turn "A\0B\0\0" into A
            // and B. A non-positive return leaves names empty, and NextEntry reports that as
            // HDR.WS.
            bool empty = registry.a(HDz.A, (string) null, "", out list, HDz.lmp) <= 0;
            if (!empty) 
            {
                char[] separators = new char[1];
                list = list.Trim(separators);
                names = list.Split(separators);
            }
            // failed is true here when NextEntry returned null. So the else branch is the success
            // path, with currentDataSource holding the name to write. A diagnostic from NextEntry
            // ends the call.
            failed = (error = OdbcEnvironment.NextEntry(names, ref this.currentDataSource, direction)) == null;
            if (!failed) 
            {
                result = this.O(error);
            }
            else
            {
                // descriptionText is the out value of this lookup, keyed by the current name.
                registry.a(HDz.A, this.currentDataSource, "", out descriptionText, HDz.lmp);
                // The name is written first. If that copy reports a diagnostic, the description is
                // not written.
                failed = (error = HyL.E(this.currentDataSource, serverName, (int) serverNameMax, serverNameLength, typeof(short), true, characterMode)) == null;
                if (!failed) 
                {
                    result = this.O(error);
                }
                else
                {
                    error = HyL.E(descriptionText, description, (int) descriptionMax, descriptionLength, typeof(short), true, characterMode);
                    result = this.O(error);
                }
            }
        }
        else
        {
            result = this.O(error);
        }
        return result;
    }
    /// <summary>
    /// Accepts only directions 1 (next) and 2 (first); any other gives HDR.M. Driver names are read
    /// like data source names, but under HDz.P with HDz.lmq, and go through the same NextEntry
    /// cursor logic.
    /// </summary>
    public int Drivers(ushort direction, IntPtr driverDescription, short driverDescriptionMax, IntPtr driverDescriptionLength, IntPtr driverAttributes, short driverAttributesMax, IntPtr driverAttributesLength, int characterMode)
    {
        OdbcDiagnostic error;
        HDz registry;
        string[] drivers;
        string list;
        string[] keys;
        string keyList;
        StringBuilder attributes;
        int result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().a(HDf.lmm, "SQLDrivers", "fDirection: {0}, szDriverDesc: {1}, cbDriverDescMax: {2}, pcbDriverDesc: {3}, szDriverAttributes: {4}, cbDrvrAttrMax: {5}, pcbDrvrAttr: {6}", direction, driverDescription, driverDescriptionMax, driverDescriptionLength, driverAttributes, driverAttributesMax, driverAttributesLength);
        }
        error = null;
        switch (direction)
        {
        case 1:
        case 2:
            break;
        default:
            error = HDR.M;
            break;
        }
        registry = new HDz();
        bool failed = !(error == null);
        if (!failed) 
        {
            char[] separators = new char[1];
            drivers = new string[0];
            bool empty = registry.a(HDz.P, (string) null, "", out list, HDz.lmq) <= 0;
            if (!empty) 
            {
                list = list.Trim(separators);
                drivers = list.Split(separators);
            }
            failed = (error = OdbcEnvironment.NextEntry(drivers, ref this.currentDriver, direction)) == null;
            if (!failed) 
            {
                result = this.O(error);
            }
            else
            {
                keys = new string[0];
                empty = registry.a(this.currentDriver, (string) null, "", out keyList, HDz.lmq) <= 0;
                if (!empty) 
                {
                    keyList = keyList.Trim(separators);
                    keys = keyList.Split(separators);
                }
                // Each attribute key of the current driver is looked up and appended as key=value
                // plus '\0'. For example, keys K1 and K2 with values v1 and v2 give
                // "K1=v1\0K2=v2\0".
                attributes = new StringBuilder();
                foreach (string key in keys)
                {
                    string value = string.Empty;
                    registry.a(this.currentDriver, key, "", out value, HDz.lmq);
                    attributes.Append(key).Append("=").Append(value).Append("\0");
                }
                failed = (error = HyL.E(this.currentDriver, driverDescription, (int) driverDescriptionMax, driverDescriptionLength, typeof(short), true, characterMode)) == null;
                if (!failed) 
                {
                    result = this.O(error);
                }
                else
                {
                    error = HyL.E(attributes.ToString(), driverAttributes, (int) driverAttributesMax, driverAttributesLength, typeof(short), true, characterMode);
                    result = this.O(error);
                }
            }
        }
        else
        {
            result = this.O(error);
        }
        return result;
    }
    /// <summary>
    /// Calls a(completionType) on every non-null connection. For each one that HRH.vmc rejects,
    /// that connection's last diagnostic is added to this environment's c list. A failure does not
    /// stop the loop. The result is O of the first entry in c, or of null when c is empty.
    /// </summary>
    public int EndTran(short completionType)
    {
        int result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().a(HDf.lmm, "SQLEndTran", "completionType: {0}", completionType);
        }
        this.p();
        bool noConnections = this.connections == null;
        if (!noConnections) 
        {
            foreach (HDo handle in (System.Collections.IEnumerable) this.connections)
            {
                bool noHandle = handle == null;
                if (!noHandle) 
                {
                    bool succeeded = HRH.vmc(((HDE) ((object) handle)).a(completionType));
                    if (!succeeded) 
                    {
                        // This needs the failing connection to hold at least one entry in its c
                        // list; with none, index -1 throws.
                        this.c.Add(handle.c[handle.c.Count - 1]);
                    }
                }
            }
        }
        result = this.O(this.c.Count == 0 ? null : this.c[0]);
        return result;
    }
    /// <summary>
    /// Refuses with HDR.O as soon as one connection has Y() true or a non-zero S(). Otherwise,
    /// including when no connection was ever created, base.vLu gives the result.
    /// configurationErrors is emptied first, so GetConfigurationErrors returns null afterwards
    /// whichever way this ends.
    /// </summary>
    public int FreeHandle()
    {
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().k(HDf.lmm, "SQLFreeHandle", "handleType: SQL_HANDLE_ENV(1)");
        }
        this.configurationErrors = new StringBuilder();
        bool noConnections = this.connections == null;
        if (!noConnections) 
        {
            foreach (HDE connection in (System.Collections.IEnumerable) this.connections)
            {
                bool idle = !connection.Y() && !(connection.S() != System.IntPtr.Zero);
                if (!idle) 
                {
                    return this.O(HDR.O);
                }
            }
        }
        return base.vLu();
    }
    /// <summary>
    /// Only attribute 200, the ODBC version, is stored, taken from the pointer's own value by
    /// ToInt32, so a value of 3 stores 3. Attributes 201, 202 and 10001 give HDR.k, every other
    /// attribute gives HDR.D, and neither changes any state.
    /// </summary>
    public int SetEnvAttr(long attribute, IntPtr value, long stringLength)
    {
        OdbcDiagnostic error;
        int result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().k(HDf.lmm, "SQLSetEnvAttr", "attribute: {0}, value: {1}, stringLength: {2}", attribute, value, stringLength);
        }
        error = null;
        switch (attribute)
        {
        case 200:
            this.odbcVersion = value.ToInt32();
            break;
        case 201:
        case 202:
        case 10001:
            error = HDR.k;
            break;
        default:
            error = HDR.D;
            break;
        }
        result = this.O(error);
        return result;
    }
    /// <summary>
    /// Wraps the requested value as an lgb field and writes it out with HyL.f. Attributes 200, 201,
    /// 202 and 10001 report stored fields, and 1065 reports a number derived from the static
    /// unicodeEncoding. Anything else gives HDR.D.
    /// </summary>
    public int GetEnvAttr(long attribute, IntPtr value, long bufferLength, IntPtr stringLength, int characterMode)
    {
        OdbcDiagnostic error;
        HDs field;
        int unicodeType, result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().k(HDf.lmm, "SQLGetEnvAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}", attribute, value, bufferLength, stringLength);
        }
        error = null;
        field = null;
        switch (attribute)
        {
        case 200:
            field = new HDs((int) attribute, HDC.lgb, (object) this.odbcVersion);
            break;
        case 201:
            field = new HDs((int) attribute, HDC.lgb, (object) this.connectionPooling);
            break;
        case 202:
            field = new HDs((int) attribute, HDC.lgb, (object) this.connectionPoolMatch);
            break;
        case 1065:
            unicodeType = 0;
            // The encoding codes map to reported numbers: -1 gives 1, -4 gives 2, -2 gives 3, and
            // anything else gives 1. So a "utf-8" setting, read as -4, is reported as 2.
            switch (OdbcEnvironment.unicodeEncoding)
            {
            case -1:
                unicodeType = 1;
                break;
            case -4:
                unicodeType = 2;
                break;
            case -2:
                unicodeType = 3;
                break;
            default:
                unicodeType = 1;
                break;
            }
            field = new HDs((int) attribute, HDC.lgb, (object) unicodeType);
            break;
        case 10001:
            field = new HDs((int) attribute, HDC.lgb, (object) this.outputNts);
            break;
        default:
            error = HDR.D;
            break;
        }
        bool noError = error == null;
        if (!noError) 
        {
            result = this.O(error);
        }
        else
        {
            bool noField = field == null;
            if (!noField) 
            {
                HyL.f(field, value, (short) bufferLength, stringLength, typeof(int), characterMode);
            }
            result = this.O(error);
        }
        return result;
    }
    /// <summary>
    /// Compares the setting case-insensitively: "UTF-8" gives -4, "utf-16" gives -1 and "Utf-32"
    /// gives -2. Any other text, such as "latin1", adds a message to configurationErrors and falls
    /// back to -1, so a bad value never stops construction.
    /// </summary>
    public int ReadUnicodeEncoding()
    {
        string defaultEncoding = "utf-16";
        string encoding = this.GetSetting("DriverManagerEncoding", defaultEncoding);
        int result;
        bool other = !encoding.Equals("utf-8", System.StringComparison.InvariantCultureIgnoreCase);
        if (!other) 
        {
            result = -4;
        }
        else
        {
            other = !encoding.Equals("utf-16", System.StringComparison.InvariantCultureIgnoreCase);
            if (!other) 
            {
                result = -1;
            }
            else
            {
                other = !encoding.Equals("utf-32", System.StringComparison.InvariantCultureIgnoreCase);
                if (!other) 
                {
                    result = -2;
                }
                else
                {
                    this.configurationErrors.Append(string.Format("The value '{0}' is invalid for the 'DriverManagerEncoding' property in the {1}, the valid values are 'UTF-8', 'UTF-16' and 'UTF-32'.", encoding, fi230D.D.k));
                    result = -1;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// If Kj.ti throws, the message is recorded and 0 is returned. Otherwise its result is
    /// returned.
    /// </summary>
    public int ReadAnsiCodePage()
    {
        string setting = this.GetSetting("AnsiCodepage", "0");
        int codePage = 0;
        try
        {
            codePage = Kj.ti(setting, 0);
        }
        catch
        {
            this.configurationErrors.Append(string.Format("The value '{0}' is invalid for the 'AnsiCodepage' property in the {1}.", setting, fi230D.D.k));
        }
        int result = codePage;
        return result;
    }
    /// <summary>
    /// Returns null, not an empty string, when nothing has been recorded.
    /// </summary>
    public string GetConfigurationErrors()
    {
        string result;
        bool empty = this.configurationErrors.Length <= 0;
        if (!empty) 
        {
            result = this.configurationErrors.ToString();
        }
        else
        {
            result = null;
        }
        return result;
    }
    /// <summary>
    /// The new HDE is given this environment. The return value is whatever connections.R gives
    /// back, cast with as, so a non-HDE result yields null.
    /// </summary>
    internal HDE CreateConnection()
    {
        HDE connection, result;
        bool exists = !(this.connections == null);
        if (!exists) 
        {
            this.connections = new HDu();
        }
        connection = new HDE(this);
        result = (object) this.connections.R(connection) as HDE;
        return result;
    }
    internal string GetSetting(string name, string defaultValue)
    {
        string result = defaultValue;
        return result;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override HDf vLt()
    {
        HDE connection;
        HDf log;
        bool noConnection = this.connections == null || this.connections.T() == null;
        if (!noConnection) 
        {
            connection = (object) this.connections.T() as HDE;
            noConnection = connection == null;
            if (!noConnection) 
            {
                log = connection.vLt();
                return log;
            }
        }
        log = null;
        return log;
    }
    /// <summary>
    /// Moves current to the first entry, unless direction is 1 and current is already set; then it
    /// moves to the entry after current. With entries [A, B], the first call gives A, and direction
    /// 1 then gives B. Another direction-1 call sets current to null and returns HDR.WS, and the
    /// call after that starts over at A. An empty list also clears current and returns HDR.WS.
    /// </summary>
    private static OdbcDiagnostic NextEntry(string[] entries, ref string current, ushort direction)
    {
        int index;
        OdbcDiagnostic result;
        bool hasEntries = !(entries.Length == 0);
        if (!hasEntries) 
        {
            current = null;
            result = HDR.WS;
        }
        else
        {
            bool fromStart = current == null || !(direction == 1);
            if (!fromStart) 
            {
                // A current value that is no longer in the list gives index -1, so the walk
                // restarts at entries[0].
                index = System.Array.IndexOf<string>(entries, current);
                bool hasNext = !(index == entries.Length - 1);
                if (!hasNext) 
                {
                    current = null;
                    result = HDR.WS;
                    return result;
                }
                current = entries[index + 1];
            }
            else
            {
                current = entries[0];
            }
            result = null;
        }
        return result;
    }
    /// <summary>
    /// configurationErrors must be created before the two Read calls, because both may append to
    /// it. Their results go to the static fields shared by all instances.
    /// </summary>
    private void Initialize()
    {
        this.currentDataSource = null;
        this.currentDriver = null;
        this.odbcVersion = 3;
        this.outputNts = 1;
        this.connectionPooling = 0;
        this.connectionPoolMatch = 0;
        this.configurationErrors = new StringBuilder();
        OdbcEnvironment.initialUnicodeEncoding = OdbcEnvironment.unicodeEncoding = this.ReadUnicodeEncoding();
        OdbcEnvironment.ansiCodePage = this.ReadAnsiCodePage();
    }
}
}
