/*
 * Implements the connection handle of an ODBC driver. It turns connection strings, DSN entries and
 * dialog input into a table of connection properties, opens a backing session through a driver
 * factory after a license check, and answers the connection-level ODBC calls: connect, browse and
 * driver connect, disconnect, attributes, info, native SQL and end of transaction. Properties
 * enter through ParseConnectionString, LoadDsn and SetProperty, which fill both the properties
 * dictionary and scalar fields such as dsn, user and logFile; OpenSession later folds them into
 * one sorted string for the factory. Each public ODBC entry point clears diagnostics first and
 * ends by passing a DiagnosticRecord, null meaning success, through RecordReturnCode. Statement
 * and descriptor handles live in per-connection lists that disconnect and free release, and
 * settings whose names begin with _persist_ are copied from the session back into the DSN store or
 * returned to callers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using ZenraRa;
using System.Runtime.InteropServices;

namespace DataProviderSettings
{
    /// <summary>
    /// Holds every piece of per-connection state. The helper entry points such as GetTables and
    /// GetColumns construct their own instances, so their parsing and sessions never alter the
    /// fields of the instance the application is using.
    /// </summary>
    internal sealed class DriverConnection : OdbcHandle
    {
        /// <summary>
        /// Keyed by the upper-cased property name, so every lookup elsewhere must upper-case too;
        /// each entry keeps the original name, a display name and the value. SetProperty fills it,
        /// Connect and DriverConnect clear it, and BuildSessionConnectionString,
        /// BuildPropertyString and BrowseConnect read it.
        /// </summary>
        private Dictionary<string, ConnectionProperty> properties;

        private ConnectionInfo connectionInfo;
        /// <summary>
        /// Counts the names handed out by the hidden ClearDiagnostics overload, which yields
        /// SQL_CUR0, SQL_CUR1 and so on in call order.
        /// </summary>
        private int cursorCounter;
        /// <summary>
        /// Remembered by WriteTrace so that a later API-call trace with a null API name can log
        /// that name again.
        /// </summary>
        private string lastApiName;
        /// <summary>
        /// Reads DSN and driver sections and receives the _persist_ values written by
        /// PersistSettings.
        /// </summary>
        private OdbcIniStore iniStore;

        private OdbcEnvironment environment;
        /// <summary>
        /// Both lists stay null until the first statement or descriptor is allocated, which is why
        /// every release path checks for null first.
        /// </summary>
        private HandleList statements;
        private HandleList descriptors;

        /// <summary>
        /// These scalars are only stored by SetConnectAttr and echoed back by GetConnectAttr;
        /// Initialize starts ansiApp at 1 and odbcCursors at 2.
        /// </summary>
        private int ansiApp;
        private int accessMode;
        private int asyncEnable;
        /// <summary>
        /// Null means the application never set SQL_ATTR_AUTOCOMMIT: GetConnectAttr then reports 1,
        /// OpenSession leaves the session's own mode alone, and EndTransaction does nothing. A
        /// value of 0 is the only state in which EndTransaction commits or rolls back.
        /// </summary>
        private int? autoCommit;
        private int connectionTimeout;
        private string currentCatalog;
        private int odbcCursors;
        /// <summary>
        /// Filled by keys that SetProperty does not claim and by the entries inside OTHER;
        /// SetConnectAttr and GetConnectAttr consult it before their own switch.
        /// </summary>
        private ConnectionOptions options;

        /// <summary>
        /// Created on the first OpenSession and then reused for every later session of this
        /// instance; CloseSession hands the session back to it.
        /// </summary>
        private DriverFactory factory;
        private SageConnection session;
        /// <summary>
        /// Set only when OpenSession gets a session that reports itself open. It gates
        /// AllocateHandle and NativeSql, makes a second connect fail with ConnectionNameInUse, and
        /// makes FreeConnectionHandle refuse.
        /// </summary>
        private bool connected;

        /// <summary>
        /// Set through SetProperty when the matching keyword arrives, whether from a connection
        /// string, a DSN entry or the configuration dialog.
        /// </summary>
        private string dsn;
        private string fileDsn;
        private string saveFile;
        private string driver;
        private string serverName;

        private string user;
        private string password;
        /// <summary>
        /// Tracing writes nothing while this is empty, so traces issued before the connection
        /// string or DSN supplies a log file are dropped.
        /// </summary>
        private string logFile;

        /// <summary>
        /// Trace threshold compared against each message level in WriteTrace; set from the
        /// verbosity keyword, with 1 as the default and as the value used when the text cannot be
        /// converted.
        /// </summary>
        internal int Verbosity;
        /// <summary>
        /// Taken from the RTK or OEMKey keyword, then replaced on every OpenSession by
        /// ResolveRuntimeKey, which keeps it when it is already set.
        /// </summary>
        private string runtimeKey;
        /// <summary>
        /// Becomes true only after a license check succeeds, so a failed check is repeated on the
        /// next OpenSession of the same instance while a passed one is not.
        /// </summary>
        private bool licenseChecked;
        /// <summary>
        /// Stays -1 unless OpenSession learns that between 1 and 30 days remain, in which case it
        /// takes AppConstants.M.
        /// </summary>
        private int expiryNotice;

        private TraceLogger logger;
        /// <summary>
        /// ODBC driver-completion value from 0 to 3; GetPromptModeName turns it into the promptmode
        /// entry of the session string.
        /// </summary>
        private int promptMode;

        /// <summary>
        /// Created lazily by GetCatalogHelper around whatever session is current at that moment.
        /// </summary>
        private RowCache rowCache;

        /// <summary>
        /// Receives the license failure when OpenSession is told to keep opening despite it.
        /// </summary>
        private DiagnosticRecord lastError;

        /// <summary>
        /// Every field is reset by Initialize before the environment is stored;
        /// FromConnectionString passes null here.
        /// </summary>
        public DriverConnection(OdbcEnvironment environment)
        {
            this.Initialize();

            // Assigned after Initialize because Initialize sets environment back to null.
            this.environment = environment;
        }

        public bool IsConnected()
        {
            return connected;
        }

        internal SageConnection GetSession()
        {
            return session;
        }

        internal OdbcEnvironment GetContext()
        {
            return environment;
        }

        internal string GetDsn()
        {
            return dsn;
        }

        internal string GetServerAddress()
        {
            return serverName;
        }

        /// <summary>
        /// Only OpenSession writes this, with a license failure; ordinary call errors are passed
        /// through RecordReturnCode instead.
        /// </summary>
        internal DiagnosticRecord GetLastError()
        {
            return lastError;
        }

        internal ConnectionOptions GetAttributes()
        {
            return options;
        }

        /// <summary>
        /// Builds a standalone connection from a connection string and opens it with the license
        /// check. The error record from OpenSession is discarded, so callers must test IsConnected
        /// on the result. persistedValues is written only when the factory produced a session
        /// object; otherwise the caller's value is left as it was.
        /// </summary>
        internal static DriverConnection FromConnectionString(string connectionString, ref string persistedValues)
        {
            DriverConnection connection = new DriverConnection(null);
            connection.ParseConnectionString(connectionString, false);

            connection.OpenSession();

            if (connection.session != null)
            {
                persistedValues = connection.GetPersistedProperties(connection.session);
            }

            return connection;
        }

        /// <summary>
        /// Handles SQLAllocHandle for child handles of this connection: type 3 yields a statement
        /// and type 4 a descriptor. Any other type gives InvalidAttributeIdentifier, and a
        /// connection that is not open gives ConnectionDoesNotExist without allocating anything.
        /// </summary>
        public int AllocateHandle(Int16 handleType, System.IntPtr outputHandle)
        {
            base.ClearDiagnostics();

            DiagnosticRecord result = null;
            if (connected)
            {
                if (handleType == 3) // SQL_HANDLE_STMT
                {
                    Trace(OdbcHandle.LogApiCall, "SQLAllocHandle", "handleType: SQL_HANDLE_STMT(3), outputHandle: {0}",
                        outputHandle);
                    // Registration through AllocateStatement is what lets disconnect and
                    // SQLFreeHandle release the statement later.
                    OdbcStatement statement = AllocateStatement();
                    Trace(OdbcHandle.LogDataDump, null, "outputHandle: {0}", statement.GcHandle());
                    result = HandleInvoker.d(statement, outputHandle);
                }
                else if (handleType == 4) // SQL_HANDLE_DESC
                {
                    Trace(OdbcHandle.LogApiCall, "SQLAllocHandle", "handleType: SQL_HANDLE_DESC(4), outputHandle: {0}",
                        outputHandle);
                    DescriptorHandle descriptor = AllocateDescriptor();
                    descriptor.T(2);
                    Trace(OdbcHandle.LogDataDump, null, "outputHandle: {0}", descriptor.GcHandle());
                    result = HandleInvoker.d(descriptor, outputHandle);
                }
                else
                {
                    result = OdbcErrors.InvalidAttributeIdentifier;
                }
            }
            else
            {
                result = OdbcErrors.ConnectionDoesNotExist;
            }

            return RecordReturnCode(result);
        }

        /// <summary>
        /// Opens a session on demand when none is open. As coded it returns the session's GetSchema
        /// value, while GetServerVersion returns its GetCatalog value; when opening fails the
        /// AppConstants.J fallback is returned.
        /// </summary>
        public String GetCatalogName()
        {
            if (session == null || !IsConnected())
            {
                OpenSession();
            }

            // OpenSession may fail and leave session null, so the null test is repeated after the
            // open.
            return session != null ? this.GetSession().GetSchema() : AppConstants.J;
        }

        /// <summary>
        /// Same on-demand open as GetCatalogName, with AppConstants.E as the fallback; GetInfo
        /// calls this for SQL_DATABASE_NAME, so that info request can open a session by itself.
        /// </summary>
        public String GetServerVersion()
        {
            if (session == null || !IsConnected())
            {
                OpenSession();
            }

            return session != null ? this.GetSession().GetCatalog() : AppConstants.E;
        }

        /// <summary>
        /// Returns the list of connection properties whose value must 
        /// be specified in conn.
        /// </summary>
        private string[] GetRequiredProperties()
        {
            // Reflects over the public instance properties of the settings type held in
            // AppConstants.aau. Each result has the form Name:DisplayName, and the property name
            // fills both parts when no DisplayName attribute exists, for example Server:Server.
            // BrowseConnect splits these on the colon.
            Type settingsType = AppConstants.aau;
            List<string> required = new List<string>();

            foreach (PropertyInfo property in settingsType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only include properties in the Data and Authentication
                // categories in the list.
                CategoryAttribute[] categories =
                        property.GetCustomAttributes(typeof(CategoryAttribute), true) as CategoryAttribute[];
                // Only the first Category attribute is examined, and a property without any is
                // skipped.
                if (categories.Length > 0 && (
                        KeywordHelper.nF("Data", categories[0].Category) ||
                        KeywordHelper.nF("Authentication", categories[0].Category)))
                {
                    DisplayNameAttribute[] displayNames =
                            property.GetCustomAttributes(typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];

                    String displayName = property.Name;
                    if (displayNames.Length > 0)
                    {
                        displayName = displayNames[0].DisplayName;
                    }

                    required.Add(property.Name + ":" + displayName);
                }
            }

            return required.ToArray();
        }

        /// <summary>
        /// Implements SQLBrowseConnect in rounds. Each round parses the new input into the property
        /// table, then lists every required property still empty; if any remain it writes them as
        /// Name:Display=? pairs joined by semicolons and returns 99. When none remain it writes an
        /// empty output string, opens the session and persists _persist_ settings. Pending
        /// environment diagnostics abort the call before anything is read.
        /// </summary>
        public int BrowseConnect(IntPtr connStrIn, short connStrInLength, IntPtr connStrOut, short connStrOutMax, IntPtr connStrOutLength, int encoding)
        {
            Trace(OdbcHandle.LogApiCall, "SQLBrowseConnect",
                "szConnStrIn: {0}, cbConnStrIn: {1}, szConnStrOut: {2}, cbConnStrOutMax: {3}, pcbConnStrOut: {4}",
                connStrIn, connStrInLength, connStrOut, connStrOutMax, connStrOutLength);

            base.ClearDiagnostics();

            DiagnosticRecord result = null;

            // A non-empty diagnostics text from the environment is reported as a general error for
            // this call.
            string diagnostics = GetContext().GetDiagnostics();
            if (!String.IsNullOrEmpty(diagnostics))
            {
                result = OdbcErrors.GeneralError.WithMessage(diagnostics);
                return RecordReturnCode(result);
            }

            String connectionString = string.Empty;
            if (connStrIn != IntPtr.Zero && (result = HandleInvoker.n(connStrIn, connStrInLength, out connectionString, encoding)) != null)
            {
                return RecordReturnCode(result);
            }

            try
            {
                // The DSN is loaded only while dsn is still empty; once an earlier round has set
                // it, later rounds parse with skipDsn so the DSN entries are not re-applied over
                // values the application has since supplied.
                if (String.IsNullOrEmpty(dsn))
                {
                    ParseConnectionString(connectionString, false);
                }
                else
                {
                    ParseConnectionString(connectionString, true);
                }
            }
            catch (Exception ex)
            {
                result = OdbcErrors.InvalidConnectionStringAttribute.WithMessage(String.Format("{0}:", ex.Message, connectionString));
                return RecordReturnCode(result);
            }

            // Browse connects always hand the session promptmode=prompt, whatever an earlier
            // DriverConnect set.
            promptMode = 2;
            StringBuilder missing = new StringBuilder();

            // Build a semi-colon delimited list of required items to present 
            // the user.

            String[] requiredProperties = GetRequiredProperties();
            // Example: with required entries Server:Server and User:User, and only User holding a
            // value, the output is Server:Server=?; a second missing entry would follow after a
            // semicolon.
            foreach (String required in requiredProperties)
            {
                string[] parts = required.Split(':');
                if (parts.Length == 2)
                {
                    // Upper-casing matches the keys SetProperty stores; an entry that is present
                    // but has an empty value still counts as missing.
                    String key = parts[0].ToUpper();
                    bool hasValue = false;
                    if (properties.ContainsKey(key))
                    {
                        ConnectionProperty property = properties[parts[0].ToUpper()];
                        hasValue = !String.IsNullOrEmpty(property.GetValue());
                    }
                    if (!hasValue)
                    {
                        if (missing.Length > 0)
                        {
                            missing.Append(";");
                        }
                        missing.Append(required).Append("=?");
                    }
                }
            }


            if (missing.Length > 0)
            {
                // A non-null record from writing the output buffer is returned as the result of
                // the call.
                if ((result = HandleInvoker.G(missing.ToString(), connStrOut, connStrOutMax, connStrOutLength, typeof(Int16), true, encoding)) != null)
                {
                    return RecordReturnCode(result);
                }
                else
                {
                    return 99; /*SQL_NEED_DATA*/
                }
            }
            else
            {
                if ((result = HandleInvoker.G("", connStrOut, connStrOutMax, connStrOutLength, typeof(Int16), true, encoding)) != null)
                {
                    return RecordReturnCode(result);
                }
                else
                {
                    // Opening happens only after the empty output string is written, so a failed
                    // open still leaves that string in the buffer.
                    if ((result = OpenSession()) != null)
                    {
                        return RecordReturnCode(result);
                    }

                    // Persistence errors are only traced; the connect result stays success.
                    try
                    {
                        PersistSettings();
                    }
                    catch (Exception ex)
                    {
                        Trace(OdbcHandle.LogApiCall, null, "Save OAuth failed. Error: {0}", ex.Message);
                    }
                    return RecordReturnCode(result);
                }
            }
        }


        /// <summary>
        /// Implements SQLConnect, treating the server name as a DSN name. Any of the three pointers
        /// may be IntPtr.Zero, which leaves that value empty. A connection that is already open is
        /// rejected with ConnectionNameInUse before anything is read.
        /// </summary>
        public int Connect(IntPtr serverNamePtr, short serverNameLength, IntPtr userNamePtr, short userNameLength, IntPtr authenticationPtr, short authenticationLength, int encoding)
        {
            base.ClearDiagnostics();

            DiagnosticRecord result = null;
            string diagnostics = GetContext().GetDiagnostics();
            if (!String.IsNullOrEmpty(diagnostics))
            {
                result = OdbcErrors.GeneralError.WithMessage(diagnostics);
                return RecordReturnCode(result);
            }

            if (connected)
            {
                return RecordReturnCode(OdbcErrors.ConnectionNameInUse);
            }

            // Cleared first so that values from an earlier connect or parse cannot carry over when
            // a pointer is absent.
            dsn = string.Empty;
            user = string.Empty;
            password = string.Empty;
            serverName = string.Empty;

            if (serverNamePtr != IntPtr.Zero && (result = HandleInvoker.n(serverNamePtr, serverNameLength, out serverName, encoding)) != null)
            {
                return RecordReturnCode(result);
            }
            else if (userNamePtr != IntPtr.Zero && (result = HandleInvoker.n(userNamePtr, userNameLength, out user, encoding)) != null)
            {
                return RecordReturnCode(result);
            }
            else if (authenticationPtr != IntPtr.Zero && (result = HandleInvoker.n(authenticationPtr, authenticationLength, out password, encoding)) != null)
            {
                return RecordReturnCode(result);
            }
            else
            {
                promptMode = 2;

                // The property table is rebuilt from scratch. User and Password from the arguments
                // are stored first and the DSN entries are applied after them, so a User or
                // Password stored in the DSN replaces the arguments. Dsn is stored empty here and
                // then set by LoadServerDsn.
                properties.Clear();
                SetProperty("User", user);
                SetProperty("Password", password);
                SetProperty("Dsn", dsn);

                try
                {
                    // Exceptions while reading the DSN are reported as an invalid
                    // connection-string attribute.
                    LoadServerDsn(serverName);
                }
                catch (Exception ex)
                {
                    result = OdbcErrors.InvalidConnectionStringAttribute.WithMessage(ex.Message);
                    return RecordReturnCode(result);
                }

                // Traced only after the DSN is loaded, because WriteTrace writes nothing until
                // logFile is known, and the log file may come from the DSN.
                Trace(OdbcHandle.LogApiCall, "SQLConnect", "serverName: {0}, nameLength1: {1}, userName: {2}, nameLength2: {3}, authentication: {4}, nameLength3: {5}",
                    serverNamePtr, serverNameLength, userNamePtr, userNameLength, authenticationPtr, authenticationLength);

                if (!String.IsNullOrEmpty(dsn))
                {
                    Trace(OdbcHandle.LogMinimal, "", "DSN: {0}", dsn);
                }

                // Persistence runs only after a successful open, and its failures are traced
                // without changing the result.
                if ((result = OpenSession()) != null)
                {
                    return RecordReturnCode(result);
                }

                try
                {
                    PersistSettings();
                }
                catch (Exception ex)
                {
                    Trace(OdbcHandle.LogApiCall, null, "Save OAuth failed. Error: {0}", ex.Message);
                }
                return RecordReturnCode(result);
            }
        }

        /// <summary>
        /// Implements SQLDriverConnect. The input string is parsed, loading any named DSN first,
        /// and driverCompletion decides whether the configuration dialog appears. Mode 0 never
        /// prompts. Modes 1 and 3 prompt only when no DSN is named, and mode 1 not even then when a
        /// DRIVER and more than two properties are given. Mode 2 prompts when neither DSN nor
        /// FILEDSN is named. With SAVEFILE present every mode except 0 shows the dialog preset for
        /// that file. After the session opens, the completed string is written to connStrOut, with
        /// _persist_ pairs appended or stripped according to ReturnPersist.
        /// </summary>
        public int DriverConnect(IntPtr windowHandle, IntPtr connStrIn, short connStrInLength, IntPtr connStrOut, short connStrOutMax, IntPtr connStrOutLength, ushort driverCompletion, int encoding)
        {
            base.ClearDiagnostics();

            DiagnosticRecord result = null;

            string diagnostics = GetContext().GetDiagnostics();
            if (!String.IsNullOrEmpty(diagnostics))
            {
                result = OdbcErrors.GeneralError.WithMessage(diagnostics);
                return RecordReturnCode(result);
            }

            string connectionString = String.Empty;
            if (connStrIn != IntPtr.Zero && (result = HandleInvoker.n(connStrIn, connStrInLength, out connectionString, encoding)) != null)
            {
                return RecordReturnCode(result);
            }

            // Cleared so a reused handle does not keep properties from its previous connect.
            properties.Clear();

            try
            {
                ParseConnectionString(connectionString, false);
            }
            catch (Exception ex)
            {
                result = OdbcErrors.InvalidConnectionStringAttribute.WithMessage(String.Format("{0}:", ex.Message, connectionString));
                return RecordReturnCode(result);
            }

            // As in Connect, tracing waits until parsing has supplied the log file.
            Trace(OdbcHandle.LogApiCall, "SQLDriverConnect", "hwnd: {0}, szConnStrIn: {1}, cbConnStrIn: {2}, szConnStrOut: {3}, cbConnStrOutMax: {4}, pcbConnStrOut: {5}, fDriverCompletion: {6}",
                windowHandle, connStrIn, connStrInLength, connStrOut, connStrOutMax, connStrOutLength, driverCompletion);

            // WriteTrace takes the pointer, length and encoding passed after the format as one
            // group and logs the bytes behind the pointer.
            Trace(OdbcHandle.LogDataDump, null, "szConnStrIn: {0}", connStrIn, connStrInLength, encoding);

            if (!String.IsNullOrEmpty(dsn))
            {
                Trace(OdbcHandle.LogMinimal, null, "DSN: {0}", dsn);
            }

            // promptMode keeps the application's value for the session string, while completion is
            // a local copy that may be raised to SQL_DRIVER_PROMPT below.
            promptMode = driverCompletion;
            int completion = driverCompletion;
            String outConnectionString = connectionString;

            if (String.IsNullOrEmpty(saveFile))
            {
                bool needsPrompt = String.IsNullOrEmpty(dsn) && String.IsNullOrEmpty(fileDsn);
                // Example: DRIVER=X;User=u;Password=p;Server=s with SQL_DRIVER_COMPLETE connects
                // without a dialog when these keys produce more than two property entries, even
                // though no DSN is named; with fewer entries the dialog is shown.
                if (completion == (Int32)SQL_DRIVER.SQL_DRIVER_COMPLETE &&
                    !String.IsNullOrEmpty(driver) && properties.Count > 2)
                {
                    needsPrompt = false;
                }
                // Without a DSN both complete modes behave as prompt from here on; with a DSN they
                // stay as they are and no dialog appears.
                if (completion == (Int16)SQL_DRIVER.SQL_DRIVER_COMPLETE || completion == (Int16)SQL_DRIVER.SQL_DRIVER_COMPLETE_REQUIRED)
                {
                    if (String.IsNullOrEmpty(dsn))
                    {
                        completion = (Int32)SQL_DRIVER.SQL_DRIVER_PROMPT;
                    }
                }
                if (completion == (Int32)SQL_DRIVER.SQL_DRIVER_PROMPT)
                {
                    // A PROMPT request that names a DSN does not open the dialog; the DSN values
                    // are used as loaded.
                    if (String.IsNullOrEmpty(dsn) && needsPrompt)
                    {
                        string[] excluded = null;
                        // For a driver whose driver section has OEM set to TRUE, the rtk property
                        // is kept out of the values shown in the dialog.
                        if (IsOemDriver(driver, dsn))
                        {
                            excluded = new String[] { "rtk" };
                        }

                        DsnConfigDialog dialog = new DsnConfigDialog();
                        dialog.InitFromConnectionString(driver, BuildPropertyString(excluded));

                        DialogResult dialogResult;
                        if (windowHandle != IntPtr.Zero)
                        {
                            // The application's window handle, when given, becomes the dialog
                            // owner.
                            dialogResult = dialog.ShowDialog(new OwnerWindow(windowHandle));
                        }
                        else
                        {
                            dialogResult = dialog.ShowDialog();
                        }

                        bool accepted = (dialogResult == DialogResult.OK);
                        if (accepted)
                        {
                            // Dialog output is parsed with skipDsn so it is applied over the
                            // current properties without reloading a DSN.
                            ParseConnectionString(dialog.GetConnectionString(), true);
                            if (!String.IsNullOrEmpty(driver))
                            {
                                outConnectionString = String.Format("DRIVER={0};{1}",
                                    driver, dialog.GetResultConnectionString());
                            }
                        }
                        else
                        {
                            return 100; // SQLDRIVERCONNECT_USER_CANCELED;
                        }
                    }
                }

                // A FILEDSN replaces the whole output string, including any text built from the
                // dialog, with just the driver and the file DSN.
                if (!String.IsNullOrEmpty(fileDsn))
                {
                    outConnectionString = String.Format("DRIVER={0};FILEDSN={1}",
                        driver, fileDsn);
                }
            }
            else
            {
                // In SAVEFILE mode the dialog is always shown for the three prompting modes and
                // never gets an owner window; SQL_DRIVER_NOPROMPT connects with the parsed values
                // alone.
                if (completion == (Int32)SQL_DRIVER.SQL_DRIVER_COMPLETE ||
                    completion == (Int32)SQL_DRIVER.SQL_DRIVER_COMPLETE_REQUIRED ||
                    completion == (Int32)SQL_DRIVER.SQL_DRIVER_PROMPT)
                {
                    DsnConfigDialog dialog = new DsnConfigDialog();
                    dialog.InitFromDsnWithPreset(driver, fileDsn, saveFile);

                    Boolean accepted = (dialog.ShowDialog() == DialogResult.OK);
                    if (accepted)
                    {
                        ParseConnectionString(dialog.GetConnectionString(), true);
                        outConnectionString = String.Format("DRIVER={0};SAVEFILE={1};{2}",
                                driver, saveFile, dialog.GetResultConnectionString());
                    }
                    else
                    {
                        return 100;
                    }
                }
            }

            // Opening happens after any dialog, so values entered there reach the session string.
            if ((result = OpenSession()) != null)
            {
                return RecordReturnCode(result);
            }

            // Persisted pairs are appended only when ReturnPersist is on and the session reports
            // ConnectOnOpen as true. With ReturnPersist off, any _persist_ pairs are removed
            // instead, and otherwise the string passes unchanged.
            if (GetAttributes().ReturnPersist && session != null && session.GetBoolSetting("ConnectOnOpen", false))
            {
                outConnectionString = AppendPersistedProperties(outConnectionString);
            }
            if (!GetAttributes().ReturnPersist)
            {
                outConnectionString = StripPersistedProperties(outConnectionString);
            }

            // If the completed string cannot be written, the original input is written in its
            // place without setting the length, and the record is returned through
            // OdbcErrors.WithSuccessCode; this early return also skips PersistSettings.
            if (connStrOut != IntPtr.Zero &&
                (result = HandleInvoker.G(outConnectionString, connStrOut, connStrOutMax, connStrOutLength, typeof(Int16), true, encoding)) != null)
            {
                HandleInvoker.G(connectionString, connStrOut, connStrOutMax, IntPtr.Zero, typeof(Int16), true, encoding);
                return RecordReturnCode(OdbcErrors.WithSuccessCode(result));
            }

            try
            {
                PersistSettings();
            }
            catch (Exception ex)
            {
                Trace(OdbcHandle.LogApiCall, null, "Save OAuth failed. Error: {0}", ex.Message);
            }

            return RecordReturnCode(result);
        }

        /// <summary>
        /// Handles SQLDisconnect, as its trace shows. Settings are persisted first while the
        /// session still exists, and then the session is closed. Only when closing succeeds are
        /// statement and descriptor handles released and the session reference dropped. A failed
        /// close returns its error and leaves connected true, and a call while not connected
        /// returns ConnectionDoesNotExist from CloseSession.
        /// </summary>
        public int ResultCount()
        {
            Trace(OdbcHandle.LogApiCall, "SQLDisconnect", "");

            base.ClearDiagnostics();

            try
            {
                PersistSettings();
            }
            catch (Exception ex)
            {
                Trace(OdbcHandle.LogApiCall, null, "Save OAuth failed. Error: {0}", ex.Message);
            }

            DiagnosticRecord result = CloseSession();
            if (result == null)
            {
                try
                {
                    if (statements != null) { statements.ReleaseAll(); }
                    if (descriptors != null) { descriptors.ReleaseAll(); }
                }
                catch
                {
                    result = OdbcErrors.DisconnectError;
                }
                finally
                {
                    session = null;
                    connected = false;
                }
            }

            return RecordReturnCode(result);
        }

        /// <summary>
        /// Commits when completionType is 0 and rolls back when it is 1, the ODBC SQL_COMMIT and
        /// SQL_ROLLBACK codes, but only when autocommit was explicitly set to 0. In any other
        /// state, or for any other completion type, it returns success without touching the
        /// session. Exceptions from the session become a general error carrying their message.
        /// </summary>
        public int EndTransaction(Int16 completionType)
        {
            Trace(OdbcHandle.LogApiCall, "SQLEndTran", "completionType: {0}", completionType);

            base.ClearDiagnostics();

            if (autoCommit.HasValue && autoCommit.Value == 0)
            {
                try
                {
                    if (0 == completionType)
                    {
                        this.GetSession().CommitTransaction();
                    }
                    else if (1 == completionType)
                    {
                        this.GetSession().RollbackTransaction();
                    }
                }
                catch (Exception ex)
                {
                    return RecordReturnCode(OdbcErrors.GeneralError.WithMessage(ex.Message));
                }
            }

            return RecordReturnCode(null);
        }

        /// <summary>
        /// SQLFreeHandle for the connection is refused with a function sequence error while
        /// connected, so the application must disconnect first. Otherwise the remaining statements
        /// and descriptors are released and the base class result is returned directly, not through
        /// RecordReturnCode.
        /// </summary>
        public int FreeConnectionHandle()
        {
            Trace(OdbcHandle.LogApiCall, "SQLFreeHandle", "handleType: SQL_HANDLE_DBC(2)");

            base.ClearDiagnostics();

            if (IsConnected())
            {
                return RecordReturnCode(OdbcErrors.FunctionSequenceError);
            }
            else
            {
                if (statements != null) { statements.ReleaseAll(); }
                if (descriptors != null) { descriptors.ReleaseAll(); }

                return base.ReleaseHandle();
            }
        }

        /// <summary>
        /// Applies SQLSetConnectAttr. ConnectionOptions gets the first chance, and if it accepts
        /// the attribute the call succeeds at once. Otherwise the switch stores the value or
        /// refuses it as not implemented; an unknown attribute is traced as an error line and still
        /// returns success.
        /// </summary>
        public Int32 SetConnectAttr(Int32 attribute, System.IntPtr value, Int32 stringLength, Int32 encoding)
        {
            Trace(OdbcHandle.LogApiCall, "SQLSetConnectAttr", "attribute: {0}, value: {1}, stringLength: {2}", attribute, value, stringLength);

            base.ClearDiagnostics();

            DiagnosticRecord result = null;
            if (options.TryReadNativeOption(attribute, value, encoding))
            {
                return RecordReturnCode(result);
            }

            switch (attribute)
            {
                case 115: ansiApp = HandleInvoker.T(value); break; // SQL_ATTR_ANSI_APP
                case 101: accessMode = HandleInvoker.T(value); break; // SQL_ATTR_ACCESS_MODE
                case 4: asyncEnable = HandleInvoker.T(value); break; // SQL_ATTR_ASYNC_ENABLE
                case 10001: result = OdbcErrors.FeatureNotImplemented; break; // SQL_ATTR_AUTO_IPD
                case 102: // SQL_ATTR_AUTOCOMMIT
                    // The new mode is applied to an open session immediately; when not yet
                    // connected it is only stored and OpenSession applies it. Any value other than
                    // 1 turns autocommit off.
                    autoCommit = HandleInvoker.T(value);
                    if (connected && session != null)
                    {
                        try
                        {
                            this.GetSession().SetAutoCommit(autoCommit.Value == 1);
                        }
                        catch (Exception ex)
                        {
                            result = OdbcErrors.GeneralError.WithMessage(ex.Message);
                        }
                    }
                    break;
                case 1209: result = OdbcErrors.FeatureNotImplemented; break; // SQL_ATTR_CONNECTION_DEAD
                case 113: connectionTimeout = HandleInvoker.T(value); break; // SQL_ATTR_CONNECTION_TIMEOUT
                case 10014: result = OdbcErrors.FeatureNotImplemented; break; // SQL_ATTR_METADATA_ID
                // Stored as given and not sent to the session here; GetConnectAttr returns it
                // before asking the session.
                case 109: result = HandleInvoker.R(value, 0, stringLength, true, out currentCatalog, encoding); break; // SQL_ATTR_CURRENT_CATALOG
                // Login timeout is accepted and ignored.
                case 103: break; // SQL_ATTR_LOGIN_TIMEOUT
                case 110: odbcCursors = HandleInvoker.T(value); break; // SQL_ATTR_ODBC_CURSORS
                // The -3 length is the ODBC SQL_NTS marker, so the application's stringLength is
                // not used for this attribute.
                case 20000: result = HandleInvoker.n(value, -3, out runtimeKey, encoding); break; // SQL_CLOUD_RUNTIME_KEY 
                case 1051: SetProtocol(default(ConnectionAttribute)); break;
                case 1061:
                    int applicationEncoding = HandleInvoker.T(value);
                    // The codes -1, -4 and -2 are the ones GetStringLength counts as UCS-2, UTF-8
                    // and UCS-4. initialEncoding is static on OdbcEnvironment, so this setting
                    // affects every connection in the process; any other value is rejected with
                    // InvalidAttributeIdentifier.
                    switch (applicationEncoding)
                    {
                        case 1: OdbcEnvironment.initialEncoding = -1; break;
                        case 2: OdbcEnvironment.initialEncoding = -4; break;
                        case 3: OdbcEnvironment.initialEncoding = -2; break;
                        default: result = OdbcErrors.InvalidAttributeIdentifier; break;
                    }
                    Trace(OdbcHandle.LogDataDump, null, "Encoding Setting: Application Unicode = {0}", OdbcEnvironment.initialEncoding);
                    break;

                case 104: /* SQL_ATTR_TRACE            */
                case 105: /* SQL_ATTR_TRACEFILE        */
                case 106: /* SQL_ATTR_TRANSLATE_LIB    */
                case 107: /* SQL_ATTR_TRANSLATE_OPTION */
                case 108: /* SQL_ATTR_TXN_ISOLATION    */
                case 111: /* SQL_ATTR_QUIET_MODE       */
                case 112: /* SQL_ATTR_PACKET_SIZE      */
                    result = OdbcErrors.FeatureNotImplemented;
                    break;

                default:
                    Trace(OdbcHandle.LogError, " -- Error", OdbcErrors.AttributeValueMessageFormat, attribute);
                    result = null;
                    break;
            }

            return RecordReturnCode(result);
        }

        /// <summary>
        /// Answers SQLGetConnectAttr. ConnectionOptions is asked first through CreateOptionValue,
        /// and only when it has no value does the switch build one from this connection's fields.
        /// Unknown attributes give FeatureNotImplemented, SQL_ATTR_LOGIN_TIMEOUT writes nothing and
        /// succeeds, and truncation of a string result is returned through WithSuccessCode.
        /// </summary>
        public Int32 GetConnectAttr(Int32 attribute, IntPtr value, Int32 bufferLength, IntPtr stringLength, Int32 encoding)
        {
            Trace(OdbcHandle.LogApiCall, "SQLGetConnectAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}",
                attribute, value, bufferLength, stringLength);

            Trace(OdbcHandle.LogDataDump, null, "Memory Dump(value): {0}", value, bufferLength, encoding);

            base.ClearDiagnostics();

            // need to determine actual length of string being returned.
            switch (attribute)
            {
                case 109: // SQL_ATTR_CURRENT_CATALOG
                    // The current catalog is fetched from the session once and then cached in
                    // currentCatalog; later calls skip the fetch.
                    if (currentCatalog == null && session != null)
                    {
                        currentCatalog = session.GetCatalog();
                    }
                    // A negative buffer length is replaced by the byte size of the catalog plus
                    // its terminator, so catalog abc in a single-byte encoding gives 4. The result
                    // is then capped at 256, which also keeps the later Int16 cast in range.
                    if (bufferLength < 0 && currentCatalog != null)
                    {
                        Encoding textEncoding = HandleInvoker.S(encoding);
                        string terminated = currentCatalog + "\0";
                        bufferLength = textEncoding.GetByteCount(terminated);
                    }
                    bufferLength = Math.Min(bufferLength, 256);
                    break;
            }

            DiagnosticRecord result = null;
            ParameterBinding binding = options.CreateOptionValue(attribute);
            if (binding == null)
            {
                switch (attribute)
                {
                    case 115: binding = new ParameterBinding(attribute, AttributeKind.UInt, ansiApp); break; // SQL_ATTR_ANSI_APP
                    case 101: binding = new ParameterBinding(attribute, AttributeKind.UInt, accessMode); break; // SQL_ATTR_ACCESS_MODE
                    case 4: binding = new ParameterBinding(attribute, AttributeKind.UInt, asyncEnable); break; // SQL_ATTR_ASYNC_ENABLE
                    // Reports 1 when autocommit was never set.
                    case 102: binding = new ParameterBinding(attribute, AttributeKind.UInt, autoCommit != null ? autoCommit.Value : 1); break; // SQL_ATTR_AUTOCOMMIT
                    // Connection dead is always reported as 0.
                    case 1209: binding = new ParameterBinding(attribute, AttributeKind.UInt, 0u); break; // SQL_ATTR_CONNECTION_DEAD
                    case 113: binding = new ParameterBinding(attribute, AttributeKind.UInt, connectionTimeout); break; // SQL_ATTR_CONNECTION_TIMEOUT
                    case 10014: binding = new ParameterBinding(attribute, AttributeKind.UInt, 0); break; // SQL_ATTR_METADATA_ID
                    case 109: binding = new ParameterBinding(attribute, AttributeKind.String, currentCatalog); break; // SQL_ATTR_CURRENT_CATALOG
                    case 103: break; // SQL_ATTR_LOGIN_TIMEOUT
                    case 110: binding = new ParameterBinding(attribute, AttributeKind.UInt, odbcCursors); break; // SQL_ATTR_ODBC_CURSORS
                    case 10001: binding = new ParameterBinding(attribute, AttributeKind.UInt, 1); break; // SQL_ATTR_AUTO_IPD
                    case 20000: /* SQL_CLOUD_RUNTIME_KEY */
                        // When no runtime key is resolved yet, AppConstants.V() supplies one, and
                        // it stays in runtimeKey for later calls.
                        if (String.IsNullOrEmpty(runtimeKey))
                        {
                            runtimeKey = AppConstants.V();
                        }
                        binding = new ParameterBinding(attribute, AttributeKind.String, runtimeKey);
                        break;
                    case 22000:
                        // Reports 1 exactly when EditionInfo.H returns 0 for the current runtime
                        // key, otherwise 0.
                        bool noEdition = (0 == EditionInfo.H(runtimeKey));
                        binding = new ParameterBinding(attribute, AttributeKind.UInt, noEdition ? 1 : 0);
                        break;
                    default:
                        result = OdbcErrors.FeatureNotImplemented;
                        break;
                }
            }

            if (result != null)
            {
                return RecordReturnCode(result);
            }

            if (binding != null)
            {
                Trace(OdbcHandle.LogDataDump, null, "value: {0}", binding != null ? binding.Value() : "N/A");

                // The cast to Int16 limits bufferLength to the short range; only the catalog case
                // is capped above.
                result = HandleInvoker.d(binding, value, (Int16)bufferLength, stringLength, typeof(Int32), encoding);
            }

            if ((result == OdbcErrors.StringDataRightTruncated))
            {
                return RecordReturnCode(OdbcErrors.WithSuccessCode(OdbcErrors.StringDataRightTruncated));
            }

            return RecordReturnCode(result);
        }

        /// <summary>
        /// Implements SQLNativeSql. It requires an open connection, reads the input text, passes it
        /// through OdbcStatement.f and copies the result into sqlOut. Any exception from that step
        /// leaves the original text unchanged, and a failed read of the input returns
        /// MemoryReadError.
        /// </summary>
        public Int32 NativeSql(System.IntPtr sqlIn, Int32 sqlInLength, System.IntPtr sqlOut, Int32 sqlOutMax, System.IntPtr sqlOutLength, Int32 encoding)
        {
            Trace(OdbcHandle.LogApiCall, "SQLNativeSql", "szSqlStrIn: {0}, cchSqlStrIn: {1}, szSqlStr: {2}, cchSqlStrMax: {3}, pcbSqlStr: {4}",
                sqlIn, sqlInLength, sqlOut, sqlOutMax, sqlOutLength);

            base.ClearDiagnostics();

            DiagnosticRecord result = null;

            if (!connected)
            {
                return RecordReturnCode(OdbcErrors.ConnectionDoesNotExist);
            }

            string sql;
            if ((result = HandleInvoker.n(sqlIn, sqlInLength, out sql, encoding)) != null)
            {
                return RecordReturnCode(OdbcErrors.MemoryReadError);
            }

            string nativeSql = sql;
            try
            {
                nativeSql = OdbcStatement.f(this, sql);
            }
            catch { }

            // The full length is taken before truncation and written to sqlOutLength after the
            // copy, so the application learns how much space the whole text needs.
            int length = nativeSql.Length;
            int outputLength;
            // TruncateForBuffer may change nativeSql through ref and supplies the length to copy.
            // A non-null record from it, or a truncation reported by the copy, turns the result
            // into StringDataRightTruncated passed through WithSuccessCode.
            DiagnosticRecord truncation = TruncateForBuffer(ref nativeSql, sqlOutMax, encoding, out outputLength);
            result = HandleInvoker.G(nativeSql, sqlOut, outputLength, sqlOutLength, typeof(Int32), true, encoding);
            if (sqlOutLength != IntPtr.Zero) HandleInvoker.R(length, sqlOutLength, 0);
            if ((result == OdbcErrors.StringDataRightTruncated) || (truncation != null))
            {
                return RecordReturnCode(OdbcErrors.WithSuccessCode(OdbcErrors.StringDataRightTruncated));
            }

            return RecordReturnCode(result);
        }

        /// <summary>
        /// Answers SQLGetInfo. ConnectionInfo supplies most values through connectionInfo.n, and
        /// the switch covers only the types for which it returns null; a type neither knows gives
        /// InfoTypeOutOfRange. Several answers depend on the catalog and schema modes or on the
        /// session, so they can differ before and after connecting.
        /// </summary>
        public Int32 GetInfo(UInt16 infoType, System.IntPtr infoValue, Int16 bufferLength, System.IntPtr stringLength, Int32 encoding)
        {
            Trace(OdbcHandle.LogApiCall, "SQLGetInfo", "infoType: {0}, infoValue: {1}, bufferLength: {2}, stringLength: {3}",
                infoType, infoValue, bufferLength, stringLength);

            base.ClearDiagnostics();

            ParameterBinding info = connectionInfo.n((InfoType)infoType);
            if (info == null)
            {
                switch (infoType)
                {
                    case 25: info = new ParameterBinding(infoType, AttributeKind.Char, "N"); break; // SQL_DATA_SOURCE_READ_ONLY
                    // Y whenever the catalog mode is non-zero, so the default mode 3 reports
                    // catalog support.
                    case 10003: info = new ParameterBinding(infoType, AttributeKind.Char, this.GetReturnCatalogMode() > 0 ? "Y" : "N"); break; // SQL_CATALOG_NAME 
                    // GetServerVersion may open a session just to answer this.
                    case 16: info = new ParameterBinding(infoType, AttributeKind.String, this.GetServerVersion()); break; // SQL_DATABASE_NAME
                    case 2: info = new ParameterBinding(infoType, AttributeKind.String, dsn); break; // SQL_DATA_SOURCE_NAME 
                    case 13: info = new ParameterBinding(infoType, AttributeKind.String, AppConstants.P); break; // SQL_SERVER_NAME
                    case 42: info = new ParameterBinding(infoType, AttributeKind.String, this.GetReturnCatalogMode() > 0 ? AppConstants.E : ""); break; // SQL_CATALOG_TERM
                    case 40: info = new ParameterBinding(infoType, AttributeKind.String, ""); break; // SQL_PROCEDURE_TERM
                    case 39: info = new ParameterBinding(infoType, AttributeKind.String, this.GetReturnSchemaMode() > 0 ? GetAttributes().SqlSchemaTerm : ""); break; // SQL_SCHEMA_TERM
                    case 92: info = new ParameterBinding(infoType, AttributeKind.UInt, this.GetReturnCatalogMode()); break; // SQL_CATALOG_USAGE
                    case 91: info = new ParameterBinding(infoType, AttributeKind.UInt, this.GetReturnSchemaMode()); break; // SQL_SCHEMA_USAGE
                    case 45: info = new ParameterBinding(infoType, AttributeKind.String, ""); break; // SQL_TABLE_TERM
                    case 47: info = new ParameterBinding(infoType, AttributeKind.String, user); break; // SQL_USER_NAME
                    // This connection's own handle and its environment's handle are returned as
                    // pointers from GcHandle.
                    case 3: info = new ParameterBinding(infoType, AttributeKind.Pointer, GcHandle()); break; // SQL_DRIVER_HDBC
                    case 4: info = new ParameterBinding(infoType, AttributeKind.Pointer, GetContext().GcHandle()); break; // SQL_DRIVER_HENV

                    case 53: /* SQL_CONVERT_BIGINT */
                    case 58: /* SQL_CONVERT_DECIMAL */
                    case 59: /* SQL_CONVERT_DOUBLE */
                    case 60: /* SQL_CONVERT_FLOAT */
                    case 61: /* SQL_CONVERT_INTEGER */
                    case 63: /* SQL_CONVERT_NUMERIC */
                    case 64: /* SQL_CONVERT_REAL */
                    case 65: /* SQL_CONVERT_SMALLINT */
                    case 68: /* SQL_CONVERT_TINYINT */
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 14705663); break;

                    case 55: /* SQL_CONVERT_BIT */
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 14709529); break;

                    case 54: /* SQL_CONVERT_BINARY */
                    case 69: /* SQL_CONVERT_VARBINARY */
                    case 71: /* SQL_CONVERT_LONGVARBINARY */
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 14946049); break;

                    case 56:  /* SQL_CONVERT_CHAR */
                    case 62:  /* SQL_CONVERT_LONGVARCHAR */
                    case 70:  /* SQL_CONVERT_VARCHAR */
                    case 122: /* SQL_CONVERT_WCHAR */
                    case 125: /* SQL_CONVERT_WLONGVARCHAR */
                    case 126: /* SQL_CONVERT_WVARCHAR */
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 33554431); break;

                    case 57:  /* SQL_CONVERT_DATE */
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 14844673); break;

                    case 66:  /* SQL_CONVERT_TIME */
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 14746369); break;

                    case 67:  /* SQL_CONVERT_TIMESTAMP */
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 14910209); break;

                    case 173:  /* SQL_CONVERT_GUID */
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 31458049); break;

                    case 123: /* SQL_CONVERT_INTERVAL_DAY_TIME */
                    case 124: /* SQL_CONVERT_INTERVAL_YEAR_MONTH */
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 0); break;

                    case 180:
                        info = new ParameterBinding(infoType, AttributeKind.UInt, 0); break;

                    // Bit 0 of the catalog mode decides the limit: the default mode 3 has it set
                    // and gives 100, while mode 0 or 2 gives 0.
                    case 34: /* SQL_MAX_CATALOG_NAME_LEN */
                        int catalogNameLength = 0;
                        if ((this.GetReturnCatalogMode() & 1) > 0)
                        {
                            catalogNameLength = 100;
                        }
                        info = new ParameterBinding(infoType, AttributeKind.UShort, catalogNameLength);
                        break;

                    case 32: /* SQL_MAX_SCHEMA_NAME_LEN */
                        int schemaNameLength = 0;
                        if ((this.GetReturnSchemaMode() & 1) > 0)
                        {
                            schemaNameLength = 100;
                        }
                        info = new ParameterBinding(infoType, AttributeKind.UShort, schemaNameLength);
                        break;

                    case 35: /* SQL_MAX_TABLE_NAME_LEN */
                        info = new ParameterBinding(infoType, AttributeKind.UShort, GetMaxNameLength());
                        break;

                    case 29: /* SQL_IDENTIFIER_QUOTE_CHAR */
                        info = new ParameterBinding(infoType, AttributeKind.Char, GetIdentifierQuote());
                        break;

                    // ConnectionInfo.S, T, L, c and y receive the session, which is null before
                    // connecting.
                    case 169: info = new ParameterBinding(infoType, AttributeKind.UInt, ConnectionInfo.S(session)); break; /* SQL_AGGREGATE_FUNCTIONS */
                    case 88: info = new ParameterBinding(infoType, AttributeKind.UShort, ConnectionInfo.T(session)); break; /* SQL_GROUP_BY */
                    // 65003 and SQL_OJ_CAPABILITIES both take their value from ConnectionInfo.L.
                    case 65003: info = new ParameterBinding(infoType, AttributeKind.UInt, ConnectionInfo.L(session)); break;
                    case 115: info = new ParameterBinding(infoType, AttributeKind.UInt, ConnectionInfo.L(session)); break; /* SQL_OJ_CAPABILITIES */
                    case 95: info = new ParameterBinding(infoType, AttributeKind.UInt, ConnectionInfo.c(session)); break; /* SQL_SUBQUERIES */
                    case 31001: info = new ParameterBinding(infoType, AttributeKind.String, ConnectionInfo.y(session)); break;
                    case 8: /* SQL_FETCH_DIRECTION */
                        // Defaults to 1 unless the SqlFetchDirection option is set.
                        int fetchDirection = 1;
                        if (GetAttributes().SqlFetchDirection.HasValue)
                        {
                            fetchDirection = GetAttributes().SqlFetchDirection.Value;
                        }
                        info = new ParameterBinding(infoType, AttributeKind.UInt, fetchDirection);
                        break;

                }
            }

            Trace(OdbcHandle.LogDataDump, null, "infoValue: {0}", info == null ? "N/A" : info.Value());

            if (info != null)
            {
                // Info string lengths are written as Int16.
                return RecordReturnCode(HandleInvoker.d(info, infoValue, (Int16)bufferLength, stringLength, typeof(Int16), encoding));
            }

            return RecordReturnCode(OdbcErrors.InfoTypeOutOfRange);
        }

        /// <summary>
        /// Lists table names for the given connection string on a separate instance that shares
        /// this environment. The query reads sys_tables and keeps column 2, TABLE_NAME. If no
        /// session object is created the result is empty and persistedValues keeps the caller's
        /// value; otherwise the session is closed in finally even when the query throws.
        /// </summary>
        public String[] GetTables(String connectionString, ref String persistedValues)
        {
            List<String> tables = new List<String>();
            DriverConnection connection = new DriverConnection(environment);
            connection.ParseConnectionString(connectionString, false);

            connection.OpenSession();
            if (connection.session != null)
            {
                try
                {
                    String query = @"SELECT CatalogName AS TABLE_CAT, SchemaName AS TABLE_SCHEM, TableName AS TABLE_NAME, TableType AS TABLE_TYPE, Description AS REMARKS FROM sys_tables";
                    StatementBase statement = QueryExecutor.L(connection.session, query);
                    IRowSet rows = statement.Execute(statement.GetParameters());
                    while (rows.MoveNext())
                    {
                        tables.Add((String)rows.GetValue(2));
                    }
                    // Read before the close because the values come from the live session.
                    persistedValues = connection.GetPersistedProperties(connection.session);
                }
                finally
                {
                    connection.CloseSession();
                }
            }

            return tables.ToArray();
        }

        /// <summary>
        /// Runs a stored procedure on a separate instance and reports failure through error instead
        /// of exceptions. persistedValues is merged into the connection string first so stored
        /// _persist_ settings reach the session, and on success it is replaced by the session's
        /// current values. OdbcStatement.aY must return null before the statement is built with
        /// kind 4 and the given parameters.
        /// </summary>
        public Boolean ExecuteProcedure(String connectionString, String procedureName, ColumnBinder parameters, out String error, ref String persistedValues)
        {
            if (String.IsNullOrEmpty(procedureName))
            {
                error = "The procedure name can't be empty.";
                return false;
            }

            DiagnosticRecord result = null;

            DriverConnection connection = null;
            StatementBase statement = null;
            IRowSet rows = null;
            String combined = CombineConnectionStrings(connectionString, persistedValues);

            try
            {
                connection = new DriverConnection(environment);
                connection.ParseConnectionString(combined, false);

                // With both flags true, a license failure is recorded in lastError and the open
                // continues, so only connection failures stop the call here.
                if ((result = connection.OpenSession(true, true)) != null)
                {
                    error = result.Message();
                    return false;
                }

                ParsedStatement parsed = new ParsedStatement(procedureName, null, ParameterKind.StoredProcedure);
                if ((result = OdbcStatement.aY(connection, parsed)) != null)
                {
                    error = result.Message();
                    return false;
                }

                IParser parser = connection.session.CreateDatabaseAccess();

                statement = parser.Vz(connection.session, 4, procedureName);
                statement.SetParameters(parameters);
                rows = statement.BuildStatement();

                persistedValues = connection.GetPersistedProperties(connection.session);
                error = "";
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
            finally
            {
                // Each cleanup step swallows its own exception so that a failure in one does not
                // prevent the next; rows are closed first, the statement is reset next and the
                // session is closed last.
                if (rows != null)
                {
                    try { rows.CloseSource(); }
                    catch { }
                }

                if (statement != null)
                {
                    try { statement.Reset(); }
                    catch { }
                }

                if (connection != null)
                {
                    try { connection.CloseSession(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Lists the columns of one table on a separate instance by filtering sys_tablecolumns on
        /// TableName. Each row becomes six strings: name, type, size, key flag, read-only flag and
        /// remarks. A missing name becomes UnknowColumn_0, UnknowColumn_1 and so on in row order, a
        /// missing type becomes string, and a missing size or missing remarks become empty.
        /// </summary>
        public List<String[]> GetColumns(String connectionString, String tableName, ref String persistedValues)
        {
            List<String[]> columns = new List<String[]>();
            DriverConnection connection = new DriverConnection(environment);
            connection.ParseConnectionString(connectionString, false);

            connection.OpenSession();
            if (connection.session != null)
            {
                try
                {
                    StatementBase statement = QueryExecutor.L(connection.GetSession(),
                        "SELECT ColumnName AS COLUMN_NAME, DataTypeName AS TYPE_NAME, Length AS COLUMN_SIZE, IsKey AS IS_KEY, IsReadOnly AS IS_READONLY, Description AS REMARKS FROM sys_tablecolumns",
                        "TableName", tableName);
                    IRowSet rows = statement.Execute(statement.GetParameters());
                    int unnamedCount = 0;
                    while (rows.MoveNext())
                    {
                        String columnName = (String)rows.GetValue(0);
                        if (String.IsNullOrEmpty(columnName))
                        {
                            columnName = "UnknowColumn_" + (unnamedCount++);
                        }

                        String typeName = (String)rows.GetValue(1);
                        if (String.IsNullOrEmpty(typeName))
                        {
                            typeName = "string";
                        }

                        // Concatenating with an empty string turns a null size into an empty
                        // string and a number into its decimal text.
                        String columnSize = "" + rows.GetValue(2);
                        if (String.IsNullOrEmpty(columnSize))
                        {
                            columnSize = "";
                        }

                        // Both flags are cast directly to bool and later written as True or False;
                        // a value of another type throws, and the finally block still closes the
                        // session.
                        bool isKey = (bool)rows.GetValue(3);
                        bool isReadOnly = (bool)rows.GetValue(4);

                        String remarks = (String)rows.GetValue(5);
                        if (String.IsNullOrEmpty(remarks))
                        {
                            remarks = "";
                        }

                        columns.Add(new String[] { columnName, typeName, columnSize, "" + (isKey), "" + (isReadOnly), remarks });
                    }
                    persistedValues = connection.GetPersistedProperties(connection.session);
                }
                finally
                {
                    connection.CloseSession();
                }
            }

            return columns;
        }

        /// <summary>
        /// Tests connection settings on a separate instance. For a driver marked OEM=TRUE the
        /// license check is skipped; otherwise a license failure is returned as the error at once.
        /// After the open, session.Connect is called explicitly and any exception message becomes
        /// error. On success the session's _persist_ values are returned.
        /// </summary>
        public bool ConfigureDataSource(String connectionString, String driverName, String dsnName, out String error, ref String persistedValues)
        {
            String combined = CombineConnectionStrings(connectionString, persistedValues);
            DriverConnection connection = new DriverConnection(environment);
            error = string.Empty;
            connection.ParseConnectionString(combined, false);
            try
            {
                bool isOem = false;
                isOem = IsOemDriver(driverName, dsnName);

                DiagnosticRecord result = connection.OpenSession(!isOem, false);
                if (result != null)
                {
                    error = result.Message();
                    return false;
                }

                try
                {
                    connection.session.Connect();
                    persistedValues = connection.GetPersistedProperties(connection.session);
                    return true;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
            }
            finally
            {
                connection.CloseSession();
            }

            return false;
        }

        /// <summary>
        /// Joins two connection strings with a single semicolon. The first loses trailing spaces
        /// and semicolons before the join, so "A=1; " and "B=2" give "A=1;B=2"; if the first trims
        /// to nothing, no separator is added. When only one input is non-empty it is returned
        /// unchanged, and two empty inputs give an empty string.
        /// </summary>
        internal static String CombineConnectionStrings(String first, String second)
        {
            StringBuilder builder;
            if (!String.IsNullOrEmpty(first) && !String.IsNullOrEmpty(second))
            {
                builder = new StringBuilder();
                builder.Append(first.TrimEnd(' ', ';'));
                if (builder.Length > 0)
                {
                    builder.Append(";");
                }
                builder.Append(second);
                return builder.ToString();
            }
            else if (!String.IsNullOrEmpty(first) && String.IsNullOrEmpty(second))
            {
                return first;
            }
            else if (String.IsNullOrEmpty(first) && !String.IsNullOrEmpty(second))
            {
                return second;
            }

            return String.Empty;
        }

        /// <summary>
        /// Copies the session's _persist_ settings to where they are kept. For a DSN the whole set
        /// is written as one _persist_ entry after ExpandValue. For a file DSN each _persist_ key
        /// is passed separately to iniStore.RemoveEntry under the ODBC section. Nothing happens
        /// when the session has no such settings, and callers catch any exception and only trace
        /// it.
        /// </summary>
        internal void PersistSettings()
        {
            String persisted = GetPersistedProperties(session);
            if (!String.IsNullOrEmpty(persisted))
            {
                // save OAuth
                if (!String.IsNullOrEmpty(dsn))
                {
                    iniStore.WriteSetting(dsn, "_persist_", ExpandValue(persisted), OdbcIniStore.IniFileName);
                }
                if (!String.IsNullOrEmpty(fileDsn))
                {
                    ConfigSection values = ConnectionParser.v(persisted);
                    IMetaObject keys = values.y();
                    while (keys.wV())
                    {
                        String key = keys.wj() as String;
                        if (!String.IsNullOrEmpty(key) && key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
                        {
                            String value = values.v(key) as String;
                            if (!String.IsNullOrEmpty(value))
                            {
                                iniStore.RemoveEntry(fileDsn, "ODBC", key, ExpandValue(value));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the base ClearDiagnostics, which is why the ODBC entry points call
        /// base.ClearDiagnostics() explicitly. This overload clears nothing; it returns a generated
        /// cursor name, SQL_CUR0 on the first call for a connection and SQL_CUR1 on the next.
        /// </summary>
        internal new string ClearDiagnostics()
        {
            return string.Format("SQL_CUR{0}", cursorCounter++);
        }

        internal DescriptorHandle AllocateDescriptor()
        {
            // Creates the descriptor list on first use; the object returned by Register is the one
            // handed out.
            if (descriptors == null)
            {
                descriptors = new HandleList();
            }

            DescriptorHandle descriptor = new DescriptorHandle(this);
            return (DescriptorHandle)(descriptors.Register(descriptor));
        }

        internal OdbcStatement AllocateStatement()
        {
            // Creates the statement list on first use; the object returned by Register is the one
            // handed out.
            if (statements == null)
            {
                statements = new HandleList();
            }

            OdbcStatement statement = new OdbcStatement(this);
            return (OdbcStatement)(statements.Register(statement));
        }

        internal void Trace(int level, string apiName, string format, params object[] args)
        {
            // Traces with this connection as the handle shown in the log line.
            WriteTrace((OdbcHandle)this, level, apiName, format, args);
        }

        /// <summary>
        /// Writes one trace line to the log file. Nothing is written unless Verbosity reaches
        /// LogError or the level is LogVerbose, and only when a log file is configured; the logger
        /// is created on first use with the Verbosity and MaxLogFileSize current at that time.
        /// API-call traces are formatted as Name(Handler: h, args) and logged at LogError. Other
        /// levels are written only when they do not exceed Verbosity.
        /// </summary>
        internal unsafe void WriteTrace(OdbcHandle handle, int level, string apiName, string format, params object[] args)
        {
            if (Verbosity >= LogError || level == LogVerbose)
            {
                if (!string.IsNullOrEmpty(logFile))
                {
                    if (logger == null)
                    {
                        logger = TraceLogger.L(logFile, Verbosity, GetAttributes().MaxLogFileSize);
                    }

                    String message = null;
                    try
                    {
                        if (level == LogApiCall)
                        {
                            if (apiName == null)
                            {
                                // An API-call trace without a name repeats the last recorded API
                                // name and ignores the format.
                                message = lastApiName;
                            }
                            else
                            {
                                lastApiName = apiName;

                                // With a name but a null format, only lastApiName is updated and
                                // nothing is written.
                                if (format != null)
                                {
                                    int i;
                                    for (i = 0; i < args.Length; i++)
                                    {
                                        if (args[i] == null)
                                        {
                                            // Null arguments are replaced in the caller's array so
                                            // string.Format prints <NULL> in their place.
                                            args[i] = "<NULL>";
                                        }
                                    }

                                    StringBuilder builder = new StringBuilder();
                                    builder.Append(apiName).Append("(Handler: ").Append(handle.GcHandle().ToString());

                                    string formatted = string.Format(format, args);
                                    if (formatted.Length > 0)
                                    {
                                        builder.Append(", ").Append(formatted);
                                    }

                                    builder.Append(")");
                                    message = builder.ToString();
                                    level = LogError;
                                }
                            }
                        }
                        else if (level <= Verbosity)
                        {
                            int i;
                            for (i = 0; i < args.Length; i++)
                            {
                                if (args[i] == null)
                                {
                                    args[i] = "<NULL>";
                                }
                                else if (args[i] is Byte[])
                                {
                                    // Byte arrays are written as hex after 0x, stopping with an
                                    // ellipsis at the second zero byte in a row: bytes 61 62 00 00
                                    // 63 give 0x616200...
                                    StringBuilder builder = new StringBuilder("0x");
                                    Boolean previousZero = false;
                                    foreach (Byte current in ((Byte[])args[i]))
                                    {
                                        if (current == 0 && previousZero)
                                        {
                                            builder.Append("...");
                                            break;
                                        }

                                        builder.Append(String.Format("{0:x2}", current));

                                        previousZero = (current == 0);
                                    }

                                    args[i] = (builder.ToString()).TrimEnd(new char[] { ',' });
                                }
                                else if (args[i] is IntPtr && i + 2 < args.Length)
                                {
                                    // An IntPtr followed by at least two more arguments is taken
                                    // as pointer, length and encoding. The bytes behind the
                                    // pointer replace it, and i is stepped back so that the same
                                    // slot is formatted again as a byte array. The length and
                                    // encoding stay in the array and appear only if the format
                                    // refers to them.
                                    IntPtr pointer = (IntPtr)args[i];
                                    List<Byte> bytes = null;
                                    if (pointer != IntPtr.Zero)
                                    {
                                        int length = Convert.ToInt32(args[i + 1]);
                                        int encoding = Convert.ToInt32(args[i + 2]);

                                        try
                                        {
                                            // A length of -3, the ODBC null-terminated marker, is
                                            // measured with GetStringLength; any other negative
                                            // length reads nothing.
                                            int count = Math.Max(0, (length == (-3)) ?
                                                GetStringLength(pointer, length, encoding) : length);
                                            bytes = new List<Byte>();

                                            Byte* current = (Byte*)pointer.ToPointer();
                                            for (Byte* end = current + count; current < end; current++)
                                            {
                                                bytes.Add(*current);
                                            }
                                        }
                                        catch
                                        {
                                            args[i] = "(Reading memory failure)";
                                        }
                                    }

                                    // A null pointer leaves null in the slot, which the repeated
                                    // pass then prints as <NULL>.
                                    args[i] = (bytes == null ? null : bytes.ToArray());
                                    i--;
                                }
                            }

                            if (!String.IsNullOrEmpty(format))
                            {
                                if (apiName == null)
                                {
                                    message = String.Format(format, args);
                                }
                                else
                                {
                                    message = apiName + " -- " + String.Format(format, args);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A formatting or memory failure logs the exception text in place of the
                        // message.
                        message = (ex == null ? "" : ex.Message);
                    }

                    if (logger != null && !string.IsNullOrEmpty(message))
                    {
                        logger.q(level, message, null);
                    }
                }
            }
        }

        internal void ReleaseDescriptor(DescriptorHandle descriptor)
        {
            // Every statement on this connection is given the descriptor being freed.
            if (statements != null && descriptor != null)
            {
                try
                {
                    foreach (OdbcStatement statement in statements)
                    {
                        statement.L(descriptor);
                    }
                }
                catch
                {
                    // blank as this is essentially background work.
                }
            }
        }

        /// <summary>
        /// Unlike GetTables, this works on the current instance: it parses into this object's
        /// properties, opens this object's session and closes it in finally. For every name in the
        /// catalog's DataTypeNames list it adds the script registered for that name in upper case.
        /// It uses the registry for the session's schema when one is known and the default registry
        /// otherwise, so the result keeps the order and length of the names.
        /// </summary>
        internal RowList<String> GetDataTypeNames(string connectionString, ref String persistedValues)
        {
            RowList<String> names = new RowList<String>();
            ParseConnectionString(connectionString, false);

            OpenSession();
            try
            {
                String[] typeNames = ProviderSetup.LicenseCatalog.y(CacheFeature.DataTypeNames);
                for (Int32 i = 0; i < typeNames.Length; i++)
                {
                    String typeName = typeNames[i];
                    string script = null;

                    String schema = this.session != null ? this.session.GetSchema() : null;
                    if (!string.IsNullOrEmpty(schema))
                    {
                        script = ScriptRegistry.GetForProduct(schema).GetScript(typeName.ToUpper());
                    }
                    else
                    {
                        script = ScriptRegistry.GetDefault().GetScript(typeName.ToUpper());
                    }
                    names.Add(script);
                }

                if (this.session != null)
                {
                    persistedValues = GetPersistedProperties(session);
                }
            }
            finally
            {
                CloseSession();
            }

            return names;
        }

        private void Initialize()
        {
            // Sets every field to its starting state; the constructor relies on this running
            // before the environment is assigned.
            properties = new Dictionary<string, ConnectionProperty>();
            connectionInfo = new ConnectionInfo();

            cursorCounter = 0;
            lastApiName = null;
            iniStore = new OdbcIniStore();

            environment = null;
            statements = null;
            descriptors = null;

            ansiApp = 1;
            accessMode = 0;
            asyncEnable = 0;
            autoCommit = null;
            connectionTimeout = 0;
            currentCatalog = null;
            odbcCursors = 2; // SQL_CUR_USE_DRIVER
            options = new ConnectionOptions();
            options.ReloadDefaults();

            factory = null;
            session = null;
            connected = false;

            dsn = string.Empty;
            fileDsn = string.Empty;
            saveFile = string.Empty;
            driver = string.Empty;
            serverName = string.Empty;

            user = string.Empty;
            password = string.Empty;
            logFile = string.Empty;
            Verbosity = 1;
            runtimeKey = null;
            licenseChecked = false;
            expiryNotice = -1;
            // Prompt mode starts at 2, so a session opened without an explicit completion mode
            // gets promptmode=prompt.
            promptMode = 2;

            rowCache = null;
        }

        /// <summary>
        /// Parses a connection string into the property table. Only the first occurrence of a key
        /// is kept. A named DSN is loaded before the string's own keys are applied, so explicit
        /// keys override the DSN. skipDsn stops that load; LoadDsn uses it when it re-parses a
        /// stored ConnectionString, and callers use it when the DSN has already been applied.
        /// </summary>
        private void ParseConnectionString(String connectionString, bool skipDsn)
        {
            ConfigSection values = new ConfigSection();

            ConnectionStringParser parser = new ConnectionStringParser(connectionString);
            parser.d(true);
            for (ConnectionStringPair pair; (pair = parser.h()) != null;)
            {
                if (pair.L != null && !values.ContainsKey(pair.L))
                {
                    // A key without a value is stored as an empty string.
                    values.d(pair.L, pair.y == null ? "" : pair.y);
                }
            }

            if (values.ContainsKey("dsn"))
            {
                dsn = (values.v("dsn")) as String;
            }

            if (!skipDsn && !string.IsNullOrEmpty(dsn))
            {
                LoadDsn(dsn);
            }

            IMetaObject keys = values.y();
            while (keys.wV())
            {
                String key = keys.wj() as String;
                if (!String.IsNullOrEmpty(key))
                {
                    String value = values.v(key) as String;
                    if (value != null)
                    {
                        // Values are trimmed before SetProperty sees them, so surrounding spaces
                        // never reach the session.
                        value = value.Trim();
                    }

                    SetProperty(key, value);
                }
            }

            // With DefaultDomain set, the user becomes user@domain unless it already ends with the
            // domain: user u and domain d give u@d, and parsing again leaves u@d unchanged. Only
            // the property changes; the user field keeps the bare name.
            if (properties.ContainsKey("DefaultDomain".ToUpper()))
            {
                ConnectionProperty domainProperty;
                properties.TryGetValue("DefaultDomain".ToUpper(), out domainProperty);
                ConnectionProperty userProperty;
                properties.TryGetValue("user".ToUpper(), out userProperty);
                if (domainProperty != null && userProperty != null)
                {
                    String domain = domainProperty.GetValue().ToString();
                    String userName = userProperty.GetValue().ToString();
                    if (!String.IsNullOrEmpty(domain) && !userName.EndsWith(domain))
                    {
                        properties["user".ToUpper()] = new ConnectionProperty(userProperty.GetName(), userProperty.GetDisplayName(), (userName + "@" + domain));
                    }
                }
            }
        }

        private void SetProtocol(ConnectionAttribute attribute)
        {
            iniStore.SetProtocol(attribute);
        }

        /// <summary>
        /// Reads one value with the store switched to config mode 0 and restores the previous mode
        /// in finally, even when the read throws. An empty section or file name returns an empty
        /// string without reading.
        /// </summary>
        private String ReadIniValue(String section, String key, String fileName)
        {
            String value = string.Empty;
            if (!String.IsNullOrEmpty(section) && !String.IsNullOrEmpty(fileName))
            {
                Int16 configMode = iniStore.GetConfigMode();

                try
                {
                    iniStore.SetConfigMode(0);
                    iniStore.ReadSettingAuto(section, key, "", out value, fileName);
                }
                finally
                {
                    iniStore.SetConfigMode(configMode);
                }
            }

            return value;
        }

        /// <summary>
        /// Finds the driver, looking up the DSN's entry in the data-sources section when only a DSN
        /// is known, then checks whether that driver's section holds OEM set to TRUE in any letter
        /// case. Returns false when no driver can be found.
        /// </summary>
        private bool IsOemDriver(String driverName, String dsnName)
        {
            if (String.IsNullOrEmpty(driverName) && !String.IsNullOrEmpty(dsnName))
            {
                driverName = ReadIniValue(OdbcIniStore.DataSourcesSection, dsnName, OdbcIniStore.IniFileName);
            }

            if (!String.IsNullOrEmpty(driverName))
            {
                String oem = this.ReadIniValue(driverName, "OEM", OdbcIniStore.DriverIniFileName);
                return oem.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        /// <summary>
        /// Applies every entry of a DSN section. Reading with a null key returns the section's key
        /// names separated by '\0' characters. Each entry goes through SetProperty, and a stored
        /// ConnectionString entry is parsed last with skipDsn, so its pairs override the separately
        /// stored keys and a DSN named inside it is not loaded again.
        /// </summary>
        private void LoadDsn(String dsnName)
        {
            if (!String.IsNullOrEmpty(dsnName))
            {
                String keyList = null;

                iniStore.ReadSettingAuto(dsnName, null, "", out keyList, OdbcIniStore.IniFileName);
                String[] keys = keyList.Split(new char[] { '\0' });

                String storedConnectionString = String.Empty;

                foreach (String key in keys)
                {
                    if (!String.IsNullOrEmpty(key))
                    {
                        String value = null;

                        iniStore.ReadSettingAuto(dsnName, key, "", out value, OdbcIniStore.IniFileName);
                        SetProperty(key, value);

                        if (KeywordHelper.nF("ConnectionString", key))
                        {
                            storedConnectionString = value;
                        }
                    }
                }

                if (!String.IsNullOrEmpty(storedConnectionString))
                {
                    ParseConnectionString(storedConnectionString, true);
                }
            }
        }

        /// <summary>
        /// Stores the name as the Dsn property, which also sets the dsn field through SetProperty,
        /// and then loads that DSN. With an empty name it loads whatever dsn already holds; Connect
        /// clears dsn first, so nothing is loaded there.
        /// </summary>
        private void LoadServerDsn(String name)
        {
            if (!String.IsNullOrEmpty(name))
            {
                SetProperty("Dsn", name);
            }
            if (!String.IsNullOrEmpty(dsn))
            {
                this.LoadDsn(dsn);
            }
        }

        /// <summary>
        /// Central entry point for every key and value. UID and PWD become User and Password, and
        /// one surrounding pair of braces is removed, so PWD={a;b} stores a;b as Password. The key
        /// is matched against the display and property names of the settings type and against the
        /// extra names from AppConstants.O(), and each match is stored under the upper-cased name.
        /// The key-specific branch below then updates a field, and keys that no branch claims go to
        /// ConnectionOptions.TrySetOption.
        /// </summary>
        private void SetProperty(string key, string value)
        {
            if (KeywordHelper.nF("UID", key))
            {
                key = "User";
            }
            if (KeywordHelper.nF("PWD", key))
            {
                key = "Password";
            }
            if ((value != null) && (value.StartsWith("{")) && (value.EndsWith("}")))
            {
                value = value.Substring(1, value.Length - 2);
            }


            Type settingsType = AppConstants.aau;

            foreach (PropertyInfo property in settingsType.GetProperties())
            {
                foreach (DisplayNameAttribute displayName in property.GetCustomAttributes(typeof(DisplayNameAttribute), true))
                {
                    if (KeywordHelper.ne(key, displayName.DisplayName) || KeywordHelper.ne(key, property.Name))
                    {
                        //处理解密问题，避免DSN解码出错
                        if (ConnectionValues.W(value))
                        {
                            // The value is decoded before it is stored, so the property table and
                            // the session string built from it hold the decoded form.
                            value = DecodeValue(value);
                        }

                        string upperName = property.Name.ToUpper();
                        if (properties.ContainsKey(upperName))
                        {
                            properties[upperName] = new ConnectionProperty(property.Name, displayName.DisplayName, value);
                        }
                        else
                        {
                            properties.Add(upperName, new ConnectionProperty(property.Name, displayName.DisplayName, value));
                        }
                        // Only the first matching DisplayName of a settings property is used, but
                        // the outer loop continues, so one key can update more than one property.
                        break;
                    }
                }
            }

            string[] extraNames = AppConstants.O();

            foreach (String extraName in extraNames)
            {
                if (KeywordHelper.ne(key, extraName))
                {
                    String upperName = extraName.ToUpper();
                    if (properties.ContainsKey(upperName))
                    {
                        properties[upperName] = new ConnectionProperty(extraName, extraName, value);
                    }
                    else
                    {
                        properties.Add(upperName, new ConnectionProperty(extraName, extraName, value));
                    }
                }
            }

            if (KeywordHelper.nF("User", key))
            {
                user = value;
            }
            else if (KeywordHelper.nF("Password", key))
            {
                password = value;
            }
            else if (KeywordHelper.nF("DSN", key))
            {
                dsn = value;
            }
            else if (KeywordHelper.nF("driver", key))
            {
                driver = value;
            }
            else if (KeywordHelper.nF("filedsn", key))
            {
                fileDsn = value;
            }
            else if (KeywordHelper.nF("savefile", key))
            {
                saveFile = value;
            }
            else if (KeywordHelper.nF("logfile", key))
            {
                logFile = value;
            }
            else if (KeywordHelper.nF("verbosity", key))
            {
                try
                {
                    // Text that does not convert falls back to 1, while a null value converts to
                    // 0.
                    Verbosity = Convert.ToInt32(value);
                }
                catch
                {
                    Verbosity = 1;
                }
            }
            else if (KeywordHelper.nF("RTK", key) || KeywordHelper.nF("OEMKey", key))
            {
                runtimeKey = value;
            }
            else if (KeywordHelper.nF("OTHER", key))
            {
                if (!String.IsNullOrEmpty(value))
                {
                    // OTHER holds its own semicolon-separated name=value list, and each pair is
                    // handed to ConnectionOptions. Example: "A = 1; B=2" sets A to 1 and B to 2,
                    // while an entry such as C=1=2, which splits into three parts, is skipped.
                    string[] entries = value.Split(';');
                    foreach (string entry in entries)
                    {
                        String trimmed = (entry == null ? "" : entry.Trim(' '));
                        if (!String.IsNullOrEmpty(trimmed))
                        {
                            String[] parts = trimmed.Split('=');
                            if (parts.Length == 2)
                            {
                                options.TrySetOption(parts[0].Trim(' '), parts[1].Trim(' '));
                            }
                        }
                    }
                }
            }
            else if (KeywordHelper.nF("_persist_", key))
            {
                if (!String.IsNullOrEmpty(value))
                {
                    // The whole _persist_ value is decoded and parsed as a connection string, and
                    // each pair is stored under its upper-cased name with its own value decoded
                    // again.
                    ConnectionStringParser parser = new ConnectionStringParser(DecodeValue(value));
                    for (ConnectionStringPair pair = null; (pair = parser.h()) != null;)
                    {
                        String upperName = pair.L.ToUpper();
                        if (properties.ContainsKey(upperName))
                        {
                            properties[upperName] = new ConnectionProperty(pair.L, pair.L, DecodeValue(pair.y));
                        }
                        else
                        {
                            properties.Add(upperName, new ConnectionProperty(pair.L, pair.L, DecodeValue(pair.y)));
                        }
                    }
                }
            }
            else if (key.StartsWith("_persist_", StringComparison.CurrentCultureIgnoreCase))
            {
                // Other keys beginning with _persist_ are kept as properties of their own with the
                // decoded value.
                properties.Add(key.ToUpper(), new ConnectionProperty(key, key, DecodeValue(value)));
            }
            else
            {
                // No field branch matched, so the key is offered to ConnectionOptions as an
                // option.
                options.TrySetOption(key, value);
            }
        }

        /// <summary>
        /// Finds the runtime key from the first source that yields a non-empty value. The sources
        /// are tried in this order: the value already in runtimeKey, an RTK value under a fixed
        /// HKLM subkey, the WOW6432Node copy of that subkey in a 64-bit process, the OEMKey
        /// environment variable and the RTK environment variable. Read failures are ignored and the
        /// next source is tried. The result is null when no source has a value.
        /// </summary>
        private string ResolveRuntimeKey()
        {
            string key = runtimeKey;
            if (key == null)
            {
                try
                {
                    Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\EvdeFen\\RT\\CSDFA", false);
                    if (!(registryKey == null || string.IsNullOrEmpty(registryKey.GetValue("RTK") as string)))
                    {
                        key = registryKey.GetValue("RTK") as string;
                    }
                }
                catch { }
            }

            if (key == null)
            {
                bool is64Bit = (IntPtr.Size == 8);
                if (is64Bit)
                {
                    try
                    {
                        Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\EvdeFen\\RT\\CSDFA", false);
                        if (!(registryKey == null || string.IsNullOrEmpty(registryKey.GetValue("RTK") as string)))
                        {
                            key = registryKey.GetValue("RTK") as string;
                        }
                    }
                    catch { }
                }
            }

            if (key == null)
            {
                try
                {
                    string variable = Environment.GetEnvironmentVariable("OEMKey");
                    if (string.IsNullOrEmpty(variable))
                    {
                        variable = Environment.GetEnvironmentVariable("RTK");
                    }
                    if (!string.IsNullOrEmpty(variable))
                    {
                        key = variable;
                    }
                }
                catch { }
            }

            return key;
        }

        /// <summary>
        /// Immutable record of one property; updates replace the whole object in the dictionary.
        /// </summary>
        private sealed class ConnectionProperty
        {
            private string name;
            private string displayName;
            private string value;

            public ConnectionProperty(String name, String displayName, String value)
            {
                this.name = name;
                this.displayName = displayName;
                this.value = value;
            }

            public String GetName()
            {
                return name;
            }

            public String GetDisplayName()
            {
                return displayName;
            }

            public String GetValue()
            {
                return value;
            }
        }

        /// <summary>
        /// Throws when LicenseManager.W reports that the license does not allow use, using its text
        /// or a default message. The remaining days come back through daysLeft by reference. A
        /// license that is neither unrestricted nor a server edition is accepted on a workstation
        /// system. On a server system it also needs LicenseManager.d to return true or an edition
        /// of PRO or ENT.
        /// </summary>
        private void CheckLicense(ref int daysLeft)
        {
            int licenseCode = 0;
            bool unrestricted = false;
            bool serverEdition;
            string licenseText = "";
            if (!LicenseManager.W(out licenseText, out licenseCode, ref daysLeft, ref unrestricted, out serverEdition))
            {
                if (string.IsNullOrEmpty(licenseText))
                    licenseText = "The license for this product has already expired or is not valid";
                throw new Exception(licenseText);
            }
            if (!(unrestricted || serverEdition))
            {
                string license = licenseText;
                // IsServerOperatingSystem can itself throw on a non-NT platform, which OpenSession
                // handles like any other license failure.
                if (OsVersionCheck.IsServerOperatingSystem())
                {
                    bool serverAllowed = LicenseManager.d(license);
                    string edition = LicenseManager.f(license);
                    if (serverAllowed || "PRO".Equals(edition) || "ENT".Equals(edition))
                    {
                        return;
                    }
                    throw new Exception("A server license is required to use the " + AppConstants.t + " on a server operating system.");
                }
            }
        }

        private DiagnosticRecord OpenSession()
        {
            // Both flags are true: the license is verified, and a failure is kept in lastError
            // while the open continues.
            DiagnosticRecord result = OpenSession(true, true);
            return result;
        }

        /// <summary>
        /// Opens the backing session. The license is checked until a check passes, then no more for
        /// this instance: without a runtime key through CheckLicense, with one through
        /// LicenseManager.C. keepLicenseError decides whether a failure is only recorded in
        /// lastError or returned at once. The factory then builds the session from
        /// BuildSessionConnectionString, and connected becomes true only when the session reports
        /// itself open.
        /// </summary>
        private DiagnosticRecord OpenSession(bool checkLicense, bool keepLicenseError)
        {
            runtimeKey = ResolveRuntimeKey();
            int daysLeft = -1;
            if (checkLicense && !licenseChecked)
            {
                try
                {
                    if (runtimeKey == null)
                    {
                        CheckLicense(ref daysLeft);
                    }
                    else if (!LicenseManager.C(runtimeKey))
                    {
                        throw new Exception("Invalid runtime key license.");
                    }

                    licenseChecked = true;
                }
                catch (System.Exception ex)
                {
                    if (keepLicenseError)
                    {
                        lastError = OdbcErrors.ConnectionEstablishFailed.WithMessage(ex.Message);
                    }
                    else
                    {
                        return OdbcErrors.ConnectionEstablishFailed.WithMessage(ex.Message);
                    }
                }
            }

            // daysLeft stays -1 when no check ran on this call, so only a check reporting 1 to 30
            // days sets the notice.
            if (daysLeft > 0 && daysLeft <= 30)
            {
                expiryNotice = AppConstants.M;
            }

            // Checked after the license step, so an already connected instance still resolves its
            // key before refusing.
            if (connected)
            {
                return OdbcErrors.ConnectionNameInUse;
            }

            // The name carries the process bitness, for example WIN ODBC Driver 64-bit in a 64-bit
            // process, and is used both to build the factory and to request the session.
            String driverName = "WIN ODBC Driver";
            if (IntPtr.Size == 4)
            {
                driverName += " 32-bit";
            }
            else if (IntPtr.Size == 8)
            {
                driverName += " 64-bit";
            }

            DiagnosticRecord result = null;
            if (factory == null)
            {
                factory = DriverFactory.O(new SessionFactory(driverName));
            }

            try
            {
                // A session that the factory returns but that reports itself not open leaves
                // connected false without setting an error record.
                session = (SageConnection)(factory.Cs(driverName, BuildSessionConnectionString()));

                if (session.IsOpen())
                {
                    // An autocommit value set before connecting is applied here: 1 turns it on and
                    // any other value turns it off.
                    if (autoCommit.HasValue)
                    {
                        this.GetSession().SetAutoCommit(autoCommit.Value == 1 ? true : false);
                    }

                    connected = true;
                }
            }
            catch (DriverException ex)
            {
                // DriverException failures become an authorization error; every other exception
                // becomes a connection-establish failure.
                result = OdbcErrors.InvalidAuthorization.WithMessage(ex.Message);
            }
            catch (System.Exception ex)
            {
                result = OdbcErrors.ConnectionEstablishFailed.WithMessage(ex.Message);
            }

            // Messages deferred before the log file was known are written now, first from the root
            // found by FindDiagnosticRoot and then from this connection.
            if (!String.IsNullOrEmpty(logFile))
            {
                if (FindDiagnosticRoot() != null)
                {
                    FindDiagnosticRoot().ReplayDeferredMessages(this);
                }

                this.ReplayDeferredMessages(this);
            }


            if (!String.IsNullOrEmpty(logFile) && properties != null)
            {
                foreach (String key in properties.Keys)
                {
                    ConnectionProperty property = properties[key];
                    // Each property is traced unless the session reports it as hidden, and its
                    // value is passed through KeywordHelper.vG before writing.
                    if (session == null || !session.IsHiddenProperty(property.GetName()))
                    {
                        Trace(OdbcHandle.LogDataDump, null, "Connection Property: {0} = {1}", property.GetName(), KeywordHelper.vG(property.GetName(), property.GetValue(), AppSettings.s()));
                    }
                }
            }
            Trace(OdbcHandle.LogDataDump, null, "Encoding Setting: Driver Unicode = {0}", (object)OdbcEnvironment.driverEncoding);
            Trace(OdbcHandle.LogDataDump, null, "Encoding Setting: Application Unicode = {0}", (object)OdbcEnvironment.initialEncoding);
            Trace(OdbcHandle.LogDataDump, null, "Encoding Setting: Ansi Codepage = {0}", (object)OdbcEnvironment.ansiCodepage);
            return result;
        }

        public RowCache GetCatalogHelper()
        {
            // Created on the first call around the session current at that time and returned
            // unchanged afterwards.
            if (rowCache == null)
            {
                rowCache = new RowCache(session);
            }

            return rowCache;
        }

        /// <summary>
        /// Resolves the catalog mode in priority order: the SqlCatalogUsage option, then 0 when the
        /// session reports ReturnCatalog as false, otherwise 3. Example: with no option and
        /// ReturnCatalog=false the mode is 0, so GetInfo reports no catalog name, an empty catalog
        /// term and a maximum name length of 0.
        /// </summary>
        internal int GetReturnCatalogMode()
        {
            int? mode = GetAttributes().SqlCatalogUsage;
            if (!mode.HasValue)
            {
                if (session != null && !session.GetBoolSetting("ReturnCatalog", true))
                {
                    mode = 0;
                }
            }

            if (!mode.HasValue)
            {
                if (ProviderSetup.LicenseCatalog.E(CacheFeature.SupportsCatalogs))
                {
                    mode = 3;
                }
            }

            if (!mode.HasValue)
            {
                mode = 3;
            }

            return mode.Value;
        }

        /// <summary>
        /// Same resolution for schemas, using SqlSchemaUsage and the ReturnSchema setting; 0 makes
        /// GetInfo report an empty schema term and a maximum schema name length of 0.
        /// </summary>
        internal int GetReturnSchemaMode()
        {
            int? mode = GetAttributes().SqlSchemaUsage;
            if (!mode.HasValue)
            {
                if (session != null && !session.GetBoolSetting("ReturnSchema", true))
                {
                    mode = 0;
                }
            }

            if (!mode.HasValue)
            {
                if (ProviderSetup.LicenseCatalog.E(CacheFeature.SupportsSchemas))
                {
                    mode = 3;
                }
            }

            if (!mode.HasValue)
            {
                mode = 3;
            }

            return mode.Value;
        }

        /// <summary>
        /// An explicit SqlQuoteCharacter option wins, and only its first character is used.
        /// Otherwise the catalog's open and close quote values, each defaulting to a double quote,
        /// are compared with KeywordHelper.nF; the open quote is returned when they pass and a
        /// double quote when they do not.
        /// </summary>
        internal string GetIdentifierQuote()
        {
            if (!string.IsNullOrEmpty(options.SqlQuoteCharacter))
            {
                return options.SqlQuoteCharacter.Substring(0, 1);
            }

            String openQuote = ProviderSetup.LicenseCatalog.y(CacheFeature.IdentifierQuoteOpen, "\"");
            String closeQuote = ProviderSetup.LicenseCatalog.y(CacheFeature.IdentifierQuoteClose, "\"");
            if (KeywordHelper.nF(openQuote, closeQuote))
            {
                return openQuote;
            }
            else
            {
                return "\"";
            }
        }

        /// <summary>
        /// Returns the SqlMaxTableNameLen option, or 0, which ODBC uses for a table name length
        /// with no stated limit.
        /// </summary>
        internal int GetMaxNameLength()
        {
            if (GetAttributes().SqlMaxTableNameLen != null)
            {
                return GetAttributes().SqlMaxTableNameLen.Value;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Passes a value through ConnectionValues.i with the configured EncryptionAlgorithm; it is
        /// applied to _persist_ values before they are written to the DSN store or the output
        /// string. Empty input and a false result both return the input unchanged.
        /// </summary>
        public string ExpandValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                string expanded;
                if (ConnectionValues.i(value, GetAttributes().EncryptionAlgorithm, out expanded))
                {
                    return expanded;
                }
                else
                {
                    return value;
                }
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Counterpart applied when values are read back in SetProperty: ConnectionValues.q
        /// produces the result, and empty input or a false result returns the input unchanged.
        /// </summary>
        public string DecodeValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                string decoded;
                if (ConnectionValues.q(value, out decoded))
                {
                    return decoded;
                }
                else
                {
                    return value;
                }
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Returns ConnectionDoesNotExist when not connected. Without a factory it only clears
        /// connected. Otherwise factory.YP receives the session and connected is cleared only when
        /// that call returns, so a throw leaves connected true and yields DisconnectError. The
        /// session field itself is left for the caller to clear.
        /// </summary>
        private DiagnosticRecord CloseSession()
        {
            DiagnosticRecord error, result;
            if (!connected)
            {
                result = OdbcErrors.ConnectionDoesNotExist;
            }
            else
            {
                error = null;
                if (factory == null)
                {
                    connected = false;
                }
                else
                {
                    try
                    {
                        factory.YP(session);
                        connected = false;
                    }
                    catch
                    {
                        error = OdbcErrors.DisconnectError;
                    }
                }
                result = error;
            }

            return result;
        }

        /// <summary>
        /// Maps the ODBC driver-completion codes 0 to 3 to their names for the session string; any
        /// other value is sent as prompt.
        /// </summary>
        private string GetPromptModeName(int mode)
        {
            switch (mode)
            {
                case 0: return "noprompt";
                case 1: return "complete";
                case 2: return "prompt";
                case 3: return "complete required";
                default: return "prompt";
            }
        }

        /// <summary>
        /// Builds Display=Value; pairs for the configuration dialog in dictionary order. Any
        /// property whose display or property name KeywordHelper.ne matches an excluded name is
        /// skipped. An empty table gives an empty string.
        /// </summary>
        private string BuildPropertyString(string[] excluded)
        {
            StringBuilder builder = new StringBuilder();

            foreach (ConnectionProperty property in properties.Values)
            {
                bool skip = false;
                if (excluded != null && excluded.Length > 0)
                {
                    foreach (string name in excluded)
                    {
                        if (KeywordHelper.ne(name, property.GetDisplayName()) || KeywordHelper.ne(name, property.GetName()))
                        {
                            skip = true;
                            break;
                        }
                    }
                }

                if (!skip)
                {
                    builder.Append(property.GetDisplayName()).Append("=").Append(property.GetValue()).Append(";");
                }
            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Builds the string the factory receives, with every key in lower case. Defaults come
        /// first from the DefaultValue attributes of the settings type. Property values, the log
        /// size, the query cache when above 0 and the prompt mode then override them. The keys are
        /// sorted, so the same settings always produce the same string.
        /// </summary>
        private string BuildSessionConnectionString()
        {
            // Get a list of all of the default values, keyed by the property name.
            ColumnMap<string, string> values = new ColumnMap<string, string>();
            if (AppConstants.aau != (Type)null)
            {
                foreach (PropertyInfo property in AppConstants.aau.GetProperties())
                {
                    foreach (DefaultValueAttribute defaultValue in property.GetCustomAttributes(typeof(DefaultValueAttribute), false))
                    {
                        string value = defaultValue.Value == null ? "" : defaultValue.Value.ToString();
                        values.L(property.Name.ToLower(), value);
                    }
                }
            }

            if (properties != null)
            {
                foreach (ConnectionProperty property in properties.Values)
                {
                    values.L(property.GetName().ToLower(), property.GetValue());
                }
            }

            if (!string.IsNullOrEmpty(GetAttributes().MaxLogFileSize))
            {
                values.L("maxlogfilesize", GetAttributes().MaxLogFileSize);
            }

            if (options.QueryCache > 0)
            {
                values.L("querycache", options.QueryCache.ToString());
            }

            values.L("promptmode", GetPromptModeName(promptMode));

            string other = null;
            if (values.ContainsKey("other"))
            {
                other = values.L("other");
            }
            // IntConfigGUIAvailable=false is always appended to OTHER: an existing A=1 becomes
            // A=1;IntConfigGUIAvailable=false, and an empty one becomes just that pair.
            if (string.IsNullOrEmpty(other))
            {
                other = "";
            }
            else
            {
                other += ";";
            }
            other += "IntConfigGUIAvailable=false";
            values.L("other", other);

            // Alphabetize the keys.
            List<string> keys = new List<string>();
            for (IMetaObject iterator = values.k(); iterator.wV();)
            {
                keys.Add(iterator.wj().ToString());
            }
            // List<string>.Sort without arguments uses the default, culture-sensitive string
            // comparer.
            keys.Sort();

            ConnectionStringBuilder builder = new ConnectionStringBuilder();
            foreach (String key in keys)
            {
                builder.d(key, values.L(key).ToString());
            }

            string result = builder.O();
            return result;
        }

        /// <summary>
        /// Collects the session's settings whose names start with _persist_ in any letter case and
        /// whose values are non-empty. They become name=value pairs joined by semicolons, each
        /// value passed through ConnectionParser.G. Returns null rather than an empty string when
        /// there are none, and callers test with IsNullOrEmpty.
        /// </summary>
        private string GetPersistedProperties(SageConnection connection)
        {
            StringBuilder builder = new StringBuilder();

            ColumnEnumerator<String> names = connection.GetAllNames().k();
            try
            {
                while (names.MoveNext())
                {
                    string name = names.Current;
                    if (name != null && name.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string value = connection.GetStringSetting(name);
                        if (!string.IsNullOrEmpty(value))
                        {
                            if (builder.Length > 0)
                            {
                                builder.Append(";");
                            }
                            builder.Append(name).Append("=").Append(ConnectionParser.G(value));
                        }
                    }
                }
            }
            finally
            {
                // The enumerator is disposed in finally even when reading a setting throws.
                if (names != null)
                {
                    ((IDisposable)names).Dispose();
                }
            }

            string result = (builder.Length > 0) ? builder.ToString() : null;
            return result;
        }

        /// <summary>
        /// Rebuilds the string without _persist_ pairs, writing every other pair as pair.N=pair.y
        /// with a trailing semicolon, for example DRIVER=X;User=u;. The prefix test here is
        /// case-sensitive, unlike the one in GetPersistedProperties, and pairs with an empty name
        /// are dropped.
        /// </summary>
        private String StripPersistedProperties(String connectionString)
        {
            ConnectionStringParser parser = new ConnectionStringParser(connectionString);
            parser.d(true);

            StringBuilder builder = new StringBuilder();
            for (ConnectionStringPair pair = null; (pair = parser.h()) != null;)
            {
                if (!String.IsNullOrEmpty(pair.L))
                {
                    if (pair.L.StartsWith("_persist_")) continue;
                    builder.Append(pair.N).Append("=").Append(pair.y).Append(";");
                }
            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Same rebuild as StripPersistedProperties. The session's current _persist_ values are
        /// then appended once, as a single quoted _persist_ pair after ExpandValue, so stale pairs
        /// from the input are not repeated.
        /// </summary>
        private String AppendPersistedProperties(String connectionString)
        {
            ConnectionStringParser parser = new ConnectionStringParser(connectionString);
            parser.d(true);

            StringBuilder builder = new StringBuilder();
            for (ConnectionStringPair pair = null; (pair = parser.h()) != null;)
            {
                if (!String.IsNullOrEmpty(pair.L))
                {
                    if (pair.L.StartsWith("_persist_")) continue;
                    builder.Append(pair.N).Append("=").Append(pair.y).Append(";");
                }
            }

            String persisted = GetPersistedProperties(session);
            if (!String.IsNullOrEmpty(persisted))
            {
                builder.Append("_persist_=\"").Append(ExpandValue(persisted)).Append("\"");
            }

            String result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Measures a string whose length is given as negative, counting by the encoding code; a
        /// null pointer gives 0. Non-negative lengths return 0, and WriteTrace calls this only for
        /// -3.
        /// </summary>
        private static int GetStringLength(IntPtr pointer, int length, int encoding)
        {
            if (length < 0)
            {
                if (pointer == IntPtr.Zero)
                {
                    return 0;
                }
                else if (encoding == -1)
                {
                    // UTF-16
                    return OdbcEncoding.GetCharCountUCS2(pointer);
                }
                else if (encoding == -2)
                {
                    // UTF-32
                    return OdbcEncoding.GetCharCountUCS4(pointer);
                }
                else if (encoding == -4)
                {
                    // UTF-8
                    return OdbcEncoding.GetCharCountUTF8(pointer, -3);
                }
                else
                {
                    return OdbcEncoding.GetCharCountA(pointer);
                }
            }

            return 0;
        }

        /// <summary>
        /// Detects a server edition of Windows through GetVersionEx with the extended version
        /// structure.
        /// </summary>
        private sealed class OsVersionCheck
        {
            /// <summary>
            /// Field order and sizes must match the native extended version structure, because the
            /// marshaler copies it by position; CsdVersion occupies a fixed 128-character buffer.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            internal struct OsVersionData
            {
                public int Size;
                public int MajorVersion;
                public int MinorVersion;
                public int BuildNumber;
                public int PlatformId;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string CsdVersion;
                public Int16 ServicePackMajor;
                public Int16 ServicePackMinor;
                public Int16 SuiteMask;
                public byte ProductType;
                public byte Reserved;
            }

            [DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
            internal static extern bool GetVersionEx(ref OsVersionData versionData);

            internal static bool IsServerOperatingSystem()
            {
                bool isServer;
                string message;
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    OsVersionData versionData = new OsVersionData();
                    // The native call requires Size to hold the structure size so that it knows
                    // which form of the structure it was given.
                    versionData.Size = Marshal.SizeOf(typeof(OsVersionData));
                    if (GetVersionEx(ref versionData))
                    {
                        // ProductType 1 is the Win32 workstation value, so any other value, such
                        // as a server or domain controller, counts as a server system.
                        isServer = (versionData.ProductType != 1);
                    }
                    else
                    {
                        // When the call fails, the system is treated as a server, which is the
                        // stricter case in CheckLicense.
                        isServer = true;
                    }
                }
                else
                {
                    // Platforms other than Win32NT throw here, and OpenSession turns that
                    // exception into a connection-establish failure.
                    message = String.Format(
                        "GetVersionEx not supported on current operating system ({0}).",
                        Environment.OSVersion.ToString());
                    throw new SystemException(message);
                }

                return isServer;
            }
        }

    }
}
