/*
 * Implements the ODBC connection handle. It provides the entry points an outer driver calls for a
 * connection (connect, browse, disconnect, attributes, info, native SQL), plus helpers used by
 * configuration dialogs and statement handles. Keys from connection strings, the DSN profile or
 * SQLConnect arguments all pass through AddConnAttribute, which fills connAttributes and sets the
 * dsn, driver, user, logging and behavior fields. OpenDataConnection runs the license checks,
 * copies builder defaults and then those attributes into a CalendarEvents.DataConnection, and
 * opens it; CloseDataConnection reverses this and drops the local table cache. Statement and
 * descriptor handles live in two lazily created Handlers lists, and each public entry point logs
 * its call and clears the previous error first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.FileIO;

using CalendarEvents;

namespace TorreDex
{
	// ODBC connection handle, corresponding to an ODBC connection.
	internal sealed class OdbcConnHandle : OdbcHandle
	{
        // Connection attributes, keyed by the upper-case property name.
        private Dictionary<string, ConnAttr> connAttributes;

        // Attribute items of the connection.
		private ConnInfomation infomation;

        // Counter used to build cursor names.
        private int cursorNameCounter;

        // The function currently being logged.
        private string currentFunction;

        // The owning environment.
        private OdbcEnvHandle env;

        // The statement handles of this connection.
        private Handlers stmts;

        // The descriptor handles of this connection.
        private Handlers descs;

        /// <summary>
        /// SQLSetConnectAttr stores these values and SQLGetConnectAttr reports them back, but only
        /// when behaviorSettings does not handle the attribute. Init gives their defaults.
        /// </summary>
        private int attrAnsiApp;
        private int attrAccessMode;
        private int attrAsyncEnable;
        private int attrAutocommit;
        private int attrConnectionTimeout;
        private string attrCurrentCatalog;
        private int attrOdbcCursors;

        // Behavior settings of the connection.
        private BehaviorSetting behaviorSettings;

        // The data source connection.
        private CalendarEvents.DataConnection dataConnection = null;

        // Indicate whether the connection is connected.
		private bool connected = false;

        // The User-Defined DSN or in Connection string.
		private string dsn = "";

        // The FDSN, only used by ODBC management 
		private string fileDsn = "";
		
        // The Save File DSN.
        private string saveFile = "";

        // The driver name.
		private string driver = "";

        // The server attribute
		private string serverName = "";

        // The user attribute.
		private string user = "";

        // The password attribute.
		private string password = "";
		
        // The log file path.
        private string logfile = "";

		// Increase output information level if current level is great than this:
		// 0 - Off
		// 1 - error
		// 2 - warning
		// 3 - informational
		// 4 - call trace
		// 5 - table of the outputted buffer
		internal int verbosity = 1;

		// The run time key.
		private string rtk = null;

        // Indicate it the rtk key has passed varification and license checking.
        private bool rtk_pass = false;

		// The limited number of rows to retrieve.
		private int rowsLimit = -1;

        // The crosspond log.
        private CalendarEvents.FileLogger logger = null;
		
        // Used in SQLDriverConnect.
        private int driverCompletion = SqlConst.SQL_DRIVER_NOPROMPT;

        // The local cache of tables.
        private CalendarEvents.TableCache localCache = null;

        /// <summary>
        /// Init runs first and sets env to null, so the owner must be assigned after it. If these
        /// two lines were swapped, Env would stay null.
        /// </summary>
        public OdbcConnHandle(OdbcEnvHandle env) : base()
		{
			Init();
			this.env = env;
		}

        public bool Connected
        {
            get { return connected; }
        }

        internal CalendarEvents.DataConnection DataConnection
        {
            get { return dataConnection; }
        }

        internal OdbcEnvHandle Env
        {
            get { return env; }
        }

        internal string DSN
        {
            get { return dsn; }
        }

        internal string ServerName
        {
            get { return serverName; }
        }

        /// <summary>
        /// Stays -1 until OpenDataConnection sees between 1 and 30 license days left. It then
        /// becomes OdbcConfig.ROWS_LIMIT.
        /// </summary>
        internal int RowsLimit
        {
            get { return rowsLimit; }
        }

        internal BehaviorSetting BehaviorSettings
        {
            get { return behaviorSettings; }
        }

        // Called by outer driver.
        public int SQLAllocHandle(short handleType, IntPtr outputHandle)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLAllocHandle", "handleType: {0}, outputHandle: {1}", handleType, outputHandle);
            ClearError();
            OdbcError error = null;

            // Child handles can only be allocated after a successful connect; otherwise 08003 is
            // returned. The new handle is pushed onto its Handlers list before its pointer is
            // written to outputHandle.
            if (connected)
            {
                if (handleType == SqlConst.SQL_HANDLE_STMT)
                {
                    OdbcStmtHandle stmt = AllocateStmt();
                    Log(LOG_LEVEL_DEBUG, null, "outputHandle: {0}", stmt.Handle);
                    error = OdbcMarshal.WriteMemory(stmt, outputHandle);
                }
                else if (handleType == SqlConst.SQL_HANDLE_DESC)
                {
                    OdbcDescHandle desc = AllocateDesc();

                    // Change to allocated.
                    desc.AllocType = SqlConst.SQL_DESC_ALLOC_USER;

                    Log(LOG_LEVEL_DEBUG, null, "outputHandle: {0}", desc.Handle);
                    error = OdbcMarshal.WriteMemory(desc, outputHandle);
                }
                else
                {
                    // Any handle type other than statement or descriptor is rejected with HY092.
                    error = OdbcErrors.HY092;
                }
            }
            else
            {
                error = OdbcErrors._08003;
            }

            return Result(error);
        }

		public string GetSchemaName()
		{
			// Opens the data connection on demand and leaves it open for later calls. If it still
			// cannot be created, the configured driver schema name is returned instead.
			if (dataConnection==null || !Connected)
			{
				OpenDataConnection();
			}

			return (dataConnection!=null) 
                ? DataConnection.aH() 
                : OdbcConfig.DRIVER_SCHEMA_NAME;
		}

		public string GetCatalogName()
		{
			// Same lazy open as GetSchemaName, falling back to the configured catalog name when no
			// data connection exists.
			if (dataConnection==null || !Connected)
			{
				OpenDataConnection();
			}

			return (dataConnection!=null) 
                ? DataConnection.aC() 
                : OdbcConfig.DRIVER_CATALOG_NAME;
		}

        private string[] GetNecessaryAttrs()
        {
            // Builds one "PropertyName:DisplayName" entry for each public instance property of the
            // connection builder whose first Category attribute matches "Data" or "Authentication"
            // through StringUtil2.NT. A property without a DisplayName attribute repeats its own
            // name on both sides of the colon.
            Type connBuilder = OdbcConfig.RSB_ODBC_CONNNECTION_BUILDER;
            List<string> necessary = new List<string>();

            // add null data or empty data for aprt of need attrbuites
            foreach (PropertyInfo property in connBuilder.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                CategoryAttribute[] category = property.GetCustomAttributes(typeof(CategoryAttribute), true) as CategoryAttribute[];
                if (category.Length > 0 && 
                    (StringUtil2.NT("Data", category[0].Category) || 
                    StringUtil2.NT("Authentication", category[0].Category)))
                {
                    DisplayNameAttribute[] nameAttrs = property.GetCustomAttributes(typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];
                    string name = property.Name;

                    if (nameAttrs.Length > 0)
                    {
                        name = nameAttrs[0].DisplayName;
                    }

                    necessary.Add(property.Name + ":" + name);
                }
            }

            return necessary.ToArray();
        }

        public int SQLBrowseConnect(IntPtr szConnStrIn, short cbConnStrIn, IntPtr szConnStrOut, short cbConnStrOutMax, IntPtr pcbConnStrOut, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLBrowseConnect", "szConnStrIn: {0}, cbConnStrIn: {1}, szConnStrOut: {2}, cbConnStrOutMax: {3}, pcbConnStrOut: {4}",
                szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut);
            ClearError();
            string connectionString;
            OdbcError error = OdbcMarshal.ReadMemory(szConnStrIn, cbConnStrIn, out connectionString, codepage);
            if (error != null)
            {
                return Result(error);
            }

            // Attributes accumulate across browse rounds because connAttributes is not cleared
            // here. The DSN profile is read only while no DSN is known yet. Once dsn is set, later
            // rounds skip the registry, so profile values no longer overwrite what the application
            // has just supplied.
            if (string.IsNullOrEmpty(dsn))
            {
                LoadConnAttrsFromCS(connectionString, false);
            }
            else
            {
                LoadConnAttrsFromCS(connectionString, true);
            }

            driverCompletion = SqlConst.SQL_DRIVER_PROMPT;

            StringBuilder szOut = new StringBuilder();

            string[] necessaryAttrs = GetNecessaryAttrs();

            // Each missing attribute is reported back as "Prop:Display=?" and the entries are
            // joined with ';', so two missing entries give "A:Alpha=?;B:Beta=?". An entry counts
            // as present only when its value is non-empty. The lookup uses the upper-cased
            // property name that AddConnAttribute uses as the dictionary key. Entries whose
            // display name contains ':' split into more than two parts and are skipped.
            foreach (string attrWithName in necessaryAttrs)
            {
                string[] splits = attrWithName.Split(':');

                if (splits.Length == 2)
                {
                    string key = splits[0].ToUpper();
                    bool bHave = false;

                    if (connAttributes.ContainsKey(key))
                    {
                        ConnAttr val = connAttributes[splits[0].ToUpper()];
                        bHave = !string.IsNullOrEmpty(val.Value);
                    }

                    if (!bHave)
                    {
                        if (szOut.Length > 0)
                        {
                            szOut.Append(";");
                        }
                        szOut.Append(attrWithName).Append("=?");
                    }
                }
            }

            // While anything is missing, the method returns SQL_NEED_DATA without connecting. Only
            // when the list is empty is an empty output string written and the connection opened.
            if (szOut.Length > 0)
            {
                // Write Out
                if ((error = OdbcMarshal.WriteMemory(szOut.ToString(), szConnStrOut, (int)cbConnStrOutMax, pcbConnStrOut, typeof(Int16), true, codepage)) != null)
                {
                    return Result(error);
                }
                else
                {
                    return SqlConst.SQL_NEED_DATA;
                }
            }
            else
            {
                if ((error = OdbcMarshal.WriteMemory("", szConnStrOut, (int)cbConnStrOutMax, pcbConnStrOut, typeof(Int16), true, codepage)) != null)
                {
                    return Result(error);
                }

                if ((error = OpenDataConnection()) != null)
                {
                    return Result(error);
                }
            }

            return Result(null);
        }
		
        public int SQLConnect(IntPtr serverName, short nameLength1, IntPtr userName, short nameLength2, IntPtr authentication, short nameLength3, int codepage)
		{
            Log(LOG_LEVEL_FUNCTION, "SQLConnect", "serverName: {0}, nameLength1: {1}, userName: {2}, nameLength2: {3}, authentication: {4}, nameLength3: {5}", 
                serverName, nameLength1, userName, nameLength2, authentication, nameLength3);
			ClearError();
            // A second connect on the same handle fails with 08002 before any state is touched.
            if (connected)
            {
                return Result(OdbcErrors._08002);
            }

            OdbcError error = null;

			// The identity fields are reset first, so values from an earlier attempt cannot
			// survive when an argument pointer is null.
			dsn = string.Empty;
			user = string.Empty;
			password = string.Empty;
			this.serverName = string.Empty;

            // The serverName parameter shadows the field, so the field is addressed with this.
            // when it receives the text read from native memory.
            if (serverName != IntPtr.Zero &&
                (error = OdbcMarshal.ReadMemory(serverName, nameLength1, out this.serverName, codepage)) != null)
			{
				return Result(error);
			}
			
            if (userName != IntPtr.Zero &&
                (error = OdbcMarshal.ReadMemory(userName, nameLength2, out user, codepage)) != null)
            {
				return Result(error);
			}

            if (authentication != IntPtr.Zero &&
				(error = OdbcMarshal.ReadMemory(authentication, nameLength3, out password, codepage)) != null)
			{
				return Result(error);
			}

			driverCompletion = SqlConst.SQL_DRIVER_PROMPT;

			// The attribute set is rebuilt from scratch: user and password first, then the server
			// name is taken as the DSN. That step also loads the DSN's profile from the registry.
			connAttributes.Clear();
			AddConnAttribute("User", user);
			AddConnAttribute("Password", password);
			AddConnAttribute("Dsn", dsn);
			LoadConnAttrFromServer(this.serverName);

			if ((error = OpenDataConnection())!=null)
			{
				return Result(error);
			}

			return Result(error);
		}

        public int SQLDriverConnect(IntPtr hwnd, IntPtr szConnStrIn, short cbConnStrIn, IntPtr szConnStrOut, short cbConnStrOutMax, IntPtr pcbConnStrOut, ushort fDriverCompletion, int codepage)
		{
            Log(LOG_LEVEL_FUNCTION, "SQLDriverConnect", "hwnd: {0}, szConnStrIn: {1}, cbConnStrIn: {2}, szConnStrOut: {3}, cbConnStrOutMax: {4}, pcbConnStrOut: {5}, fDriverCompletion: {6}",
                hwnd, szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, fDriverCompletion);
            ClearError();

            string connectionString;
            OdbcError error = OdbcMarshal.ReadMemory(szConnStrIn, (int)cbConnStrIn, out connectionString, codepage);
            if (error != null)
            {
                return Result(error);
            }

            // User and Password are seeded empty so they exist even when the connection string
            // omits them. Later keys from the string overwrite them.
            connAttributes.Clear();
			AddConnAttribute("User", "");
			AddConnAttribute("Password", "");

			LoadConnAttrsFromCS(connectionString, false);

			driverCompletion = fDriverCompletion;
			Int32 dc = fDriverCompletion;

			string outputConnectionString = connectionString;

			// Without SAVEFILE, the handle connects through a DSN, a FILEDSN or a driver-only
			// string. With SAVEFILE, it shows the dialog that creates a new file DSN.
			if (string.IsNullOrEmpty(saveFile))
			{
				bool bNoDsnNoFdsn = string.IsNullOrEmpty(dsn) && string.IsNullOrEmpty(fileDsn);
				
                // SQL_DRIVER_COMPLETE with a DRIVER keyword and more than two entries in
                // connAttributes suppresses the dialog. This holds even though dc is turned into
                // SQL_DRIVER_PROMPT below when there is no DSN, because bNoDsnNoFdsn is now false.
                if (dc == SqlConst.SQL_DRIVER_COMPLETE && !string.IsNullOrEmpty(driver) && connAttributes.Count > 2)
				{
					// Has enough information, do not prompt.
					bNoDsnNoFdsn = false;
				}

				// SQL_DRIVER_COMPLETE & SQL_DRIVER_COMPLETE_REQUIRED without a DSN fall back to prompting.
                if (dc == SqlConst.SQL_DRIVER_COMPLETE || dc == SqlConst.SQL_DRIVER_COMPLETE_REQUIRED)
				{
					if (string.IsNullOrEmpty(dsn))
					{
						dc = SqlConst.SQL_DRIVER_PROMPT;
					}
				}

                if (dc == SqlConst.SQL_DRIVER_PROMPT)
				{
					// Show current "Data Source Configuration" dialog.
					if (string.IsNullOrEmpty(dsn) && bNoDsnNoFdsn)
					{
						DSNConfigDlg dlg = new DSNConfigDlg();
                        dlg.InitializeWithCS(OdbcConfig.SQL_DRIVER_NAME,  GetConnectionString());
						// Cancelling returns 100, the ODBC SQL_NO_DATA code, without connecting or
						// writing any output string.
						if (dlg.ShowDialog() == DialogResult.OK)
						{
							LoadConnAttrsFromCS(dlg.GetConnectionString(), true);
                            if (!string.IsNullOrEmpty(driver))
                            {
                                // The string returned to the caller carries the dialog's encrypted
                                // form, not the plain values just loaded, prefixed with the driver
                                // name.
                                outputConnectionString = string.Format("DRIVER={0};{1}", driver, dlg.GetEncryptedConnectionString());
                            }
                        }
                        else
						{
							// The user cancelled.
							return 100;
						}
					}
				}

				// A file DSN replaces whatever output string was built above with just the driver
				// and the file name.
				if (!string.IsNullOrEmpty(fileDsn))
				{
					outputConnectionString = string.Format("DRIVER={0};FILEDSN={1}", driver, fileDsn);
				}
			}
			else
			{
				// dialog for creating a new DSN;
				if (dc == SqlConst.SQL_DRIVER_PROMPT || dc == SqlConst.SQL_DRIVER_COMPLETE ||
					dc == SqlConst.SQL_DRIVER_COMPLETE_REQUIRED)
				{
					// Show current "Data Source Configuration" dialog.
					DSNConfigDlg dlg = new DSNConfigDlg();
                    // Only the prompting completion modes reach this dialog; with
                    // SQL_DRIVER_NOPROMPT the input connection string is echoed back unchanged. On
                    // OK, the output records DRIVER, SAVEFILE and the encrypted settings.
                    dlg.InitializeWithDSNFile(driver, fileDsn, saveFile);

					if (dlg.ShowDialog() == DialogResult.OK)
					{
						LoadConnAttrsFromCS(dlg.GetConnectionString(), true);
                        outputConnectionString = string.Format("DRIVER={0};SAVEFILE={1};{2}", driver, saveFile, dlg.GetEncryptedConnectionString());
                    }
                    else
					{
						// The user cancelled.
						return 100;
					}
				}
			}

            // The output string is written before connecting, so the caller receives it even when
            // OpenDataConnection then fails.
            if (szConnStrOut != IntPtr.Zero &&
                (error = OdbcMarshal.WriteMemory(outputConnectionString, szConnStrOut, (int)cbConnStrOutMax, pcbConnStrOut, typeof(Int16), true, codepage)) != null)
            {
                return Result(error);
            }

            if ((error = OpenDataConnection()) != null)
            {
                return Result(error);
            }
			else
			{
				return Result(null);
			}
		}

        public int SQLDisconnect()
        {
            Log(LOG_LEVEL_FUNCTION, "SQLDisconnect", "");
            ClearError();
            // If closing fails, child handles are left in place and the state is not reset. This
            // includes the 08003 returned for a handle that was never connected.
            OdbcError error = CloseDataConnection();

            if (error == null)
            {
                // Statements are freed before descriptors. The finally block clears the connection
                // state even when freeing throws, in which case 01002 is reported.
                try
                {
                    if (stmts != null)
                    {
                        stmts.Free();
                    }

                    if (descs != null)
                    {
                        descs.Free();
                    }
                }
                catch
                {
                    error = OdbcErrors._01002;
                }
                finally
                {
                    dataConnection = null;
                    connected = false;
                }
            }

            return Result(error);
        }

        public int SQLEndTran(Int16 completionType)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLEndTran", "completionType: {0}", completionType);
            ClearError();

            // No commit or rollback is performed; each call reports success with the IM001 info
            // record.
            return Result(OdbcErrors.SuccessWithInfo(OdbcErrors.IM001));
        }

        public int SQLFreeHandle()
        {
            Log(LOG_LEVEL_FUNCTION, "SQLFreeHandle", "");
            ClearError();

            // A connected handle cannot be freed (HY010), so SQLDisconnect must run first. The
            // child handles are freed here before the handle itself.
            if (Connected)
            {
                return Result(OdbcErrors.HY010);
            }

            // Free all children.
            if (stmts != null)
            {
                stmts.Free();
            }

            if (descs != null)
            {
                descs.Free();
            }

            return FreeHandle();
        }

        public int SQLSetConnectAttr(Int32 attribute, IntPtr value, Int32 stringLength, int codepage)
		{
            Log(LOG_LEVEL_FUNCTION, "SQLSetConnectAttr", "attribute: {0}, value: {1}, stringLength: {2}",
                attribute, value, stringLength);
            ClearError();
			OdbcError error = null;

            // BehaviorSetting gets the first chance at the attribute. If it accepts it, the switch
            // below is skipped and success is returned.
            if (behaviorSettings.Set(attribute, value, codepage))
            {
                return Result(error);
            }

            switch (attribute)
            {
                case SqlConst.SQL_ATTR_ANSI_APP:
                    attrAnsiApp = OdbcMarshal.PtrToInt32(value);
					break;

                case SqlConst.SQL_ATTR_ACCESS_MODE:
                    attrAccessMode = OdbcMarshal.PtrToInt32(value);
					break;
							
                case SqlConst.SQL_ATTR_ASYNC_ENABLE:
                    attrAsyncEnable = OdbcMarshal.PtrToInt32(value);
					break;
							
				case SqlConst.SQL_ATTR_AUTO_IPD:
                    error = OdbcErrors.HYC00; // Optional feature not implemented
					break;

                case SqlConst.SQL_ATTR_AUTOCOMMIT:
                    attrAutocommit = OdbcMarshal.PtrToInt32(value);
					break;
							
				case 1209: // SQL_ATTR_CONNECTION_DEAD
                    error = OdbcErrors.HYC00; // Optional feature not implemented
					break;
							
                case SqlConst.SQL_ATTR_CONNECTION_TIMEOUT:
                    attrConnectionTimeout = OdbcMarshal.PtrToInt32(value);
					break;
							
				case SqlConst.SQL_ATTR_METADATA_ID:
                    error = OdbcErrors.HYC00; // Optional feature not implemented
					break;

                case SqlConst.SQL_ATTR_CURRENT_CATALOG:
                    // Reads the catalog text from value using stringLength. A read failure becomes
                    // the call's result.
                    error = OdbcMarshal.ReadMemory(value, 0, stringLength, true, out attrCurrentCatalog, codepage);
					break;
							
				case SqlConst.SQL_ATTR_LOGIN_TIMEOUT:
                    error = OdbcErrors.HYC00; // Optional feature not implemented
					break;

                case SqlConst.SQL_ODBC_CURSORS:
                    attrOdbcCursors = OdbcMarshal.PtrToInt32(value);
					break;

				case 20000: // runtime license key
					// The runtime key is read as a null-terminated string regardless of
					// stringLength. OpenDataConnection checks it on the next connect.
					error = OdbcMarshal.ReadMemory(value, SqlConst.NTS, out rtk, codepage); // null-terminated
					break;

					// Unsupported. Setting these attributes can generate errors or alter the behavior of the driver.
                case SqlConst.SQL_ATTR_PACKET_SIZE:
                case SqlConst.SQL_ATTR_QUIET_MODE:
                case SqlConst.SQL_ATTR_TRACE:
                case SqlConst.SQL_ATTR_TRACEFILE:
                case SqlConst.SQL_ATTR_TRANSLATE_LIB:
                case SqlConst.SQL_ATTR_TRANSLATE_OPTION:
                case SqlConst.SQL_ATTR_TXN_ISOLATION:
                    error = OdbcErrors.HYC00; // Optional feature not implemented
                    break;

                // Unknown attributes are only logged. error stays null, so the call still returns
                // success.
                default:
					// Unsupported.
                    Log(LOG_LEVEL_INFO, " -- Error", OdbcErrors.ERRMSG_VALID_ATTR, attribute);
					break;
			}

			return Result(error);
		}

        public int SQLGetConnectAttr(Int32 attribute, IntPtr value, Int32 bufferLength, IntPtr stringLength, int codepage)
		{
            Log(LOG_LEVEL_FUNCTION, "SQLGetConnectAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}",
                attribute, value, bufferLength, stringLength);
            ClearError();

            // For the catalog, a negative buffer length is replaced by the encoded size of the
            // value plus its terminator, so "abc" in a single-byte code page gives 4. The length
            // is then capped at 256 bytes.
            if (attribute == SqlConst.SQL_ATTR_CURRENT_CATALOG)
            {
                if (bufferLength < 0 && attrCurrentCatalog != null)
                {
                    Encoding encoding = OdbcMarshal.GetEncoding(codepage);
                    string writeStr = attrCurrentCatalog + "\0";
                    bufferLength = encoding.GetByteCount(writeStr);
                }

                bufferLength = Math.Min(bufferLength, 256);
            }

			OdbcError error = null;
            // Values from BehaviorSetting take precedence. The switch only supplies the
            // connection-level values and the fixed answers.
            OdbcAttribute connAttr = behaviorSettings.Get(attribute);

			if (connAttr == null)
			{
				switch (attribute)
				{
                    case SqlConst.SQL_ATTR_ANSI_APP:
                        connAttr = new OdbcAttribute(attribute, AttrValType.Long, attrAnsiApp);
						break;

                    case SqlConst.SQL_ATTR_ACCESS_MODE:
                        connAttr = new OdbcAttribute(attribute, AttrValType.Long, attrAccessMode);
						break;
							
					case SqlConst.SQL_ATTR_ASYNC_ENABLE:
                        connAttr = new OdbcAttribute(attribute, AttrValType.Long, attrAsyncEnable);
						break;

                    case SqlConst.SQL_ATTR_AUTO_IPD:
						connAttr = new OdbcAttribute(attribute, AttrValType.Long, (Int32)SqlConst.SQL_TRUE);
						break;
							
                    case SqlConst.SQL_ATTR_AUTOCOMMIT:
                        connAttr = new OdbcAttribute(attribute, AttrValType.Long, attrAutocommit);
						break;

                    case 1209: // SQL_ATTR_CONNECTION_DEAD
                        connAttr = new OdbcAttribute(attribute, AttrValType.Long, (uint)0);
                        break;
							
                    case SqlConst.SQL_ATTR_CONNECTION_TIMEOUT:
                        connAttr = new OdbcAttribute(attribute, AttrValType.Long, attrConnectionTimeout);
						break;
							
                    case SqlConst.SQL_ATTR_CURRENT_CATALOG: 
                        connAttr = new OdbcAttribute(attribute, AttrValType.String, attrCurrentCatalog);
						break;

                    case SqlConst.SQL_ATTR_METADATA_ID:
                        connAttr = new OdbcAttribute(attribute, AttrValType.Long, 0);
                        break;
							
                    case SqlConst.SQL_ODBC_CURSORS:
                        connAttr = new OdbcAttribute(attribute, AttrValType.Long, attrOdbcCursors);
						break;

                    case 20000: // runtime license key
						// If no key was set, the configured runtime license is fetched and kept in
						// rtk for later calls.
						if (string.IsNullOrEmpty(rtk))
							rtk = OdbcConfig.GetRuntimeLicense();
						connAttr = new OdbcAttribute(attribute, AttrValType.String, rtk);
						break;

                    // These unsupported attributes, and any attribute not listed, all return
                    // HYC00.
                    case SqlConst.SQL_ATTR_LOGIN_TIMEOUT:
                    case SqlConst.SQL_ATTR_PACKET_SIZE:
                    case SqlConst.SQL_ATTR_QUIET_MODE:
                    case SqlConst.SQL_ATTR_TRACE:
                    case SqlConst.SQL_ATTR_TRACEFILE:
                    case SqlConst.SQL_ATTR_TRANSLATE_LIB:
                    case SqlConst.SQL_ATTR_TRANSLATE_OPTION:
                    case SqlConst.SQL_ATTR_TXN_ISOLATION:
                    default:
						error = OdbcErrors.HYC00;// Optional feature not implemented
						break;
				}
			}

			if (error != null)
            {
                return Result(error);
            }

            if (connAttr != null)
            {
                Log(LOG_LEVEL_DEBUG, null, "value: {0}", connAttr != null ? connAttr.Value : "N/A");
				error = OdbcMarshal.WriteMemory(connAttr, value, (Int16)bufferLength, stringLength, typeof(int), codepage);
			}

            // A truncation result (01004) from WriteMemory is reported as success with info rather
            // than as a failure.
            if (error == OdbcErrors._01004)
            {
                return Result(OdbcErrors.SuccessWithInfo(OdbcErrors._01004));
            }

			return Result(error);
		}
		
        public int SQLNativeSql(IntPtr szSqlStrIn, int cchSqlStrIn, IntPtr szSqlStr, int cchSqlStrMax, IntPtr pcbSqlStr, int codepage)
        {
            Log(LOG_LEVEL_FUNCTION, "SQLNativeSql", "szSqlStrIn: {0}, cchSqlStrIn: {1}, szSqlStr: {2}, cchSqlStrMax: {3}, pcbSqlStr: {4}",
                szSqlStrIn, cchSqlStrIn, szSqlStr, cchSqlStrMax, pcbSqlStr);
            ClearError();
            OdbcError error = null;

            // Requires an open connection. A failed read of the input is reported as
            // HY000MemoryRead instead of the read error itself.
            if (!connected)
            {
                return Result(OdbcErrors._08003);
            }

            string inStr;
            if ((error = OdbcMarshal.ReadMemory(szSqlStrIn, cchSqlStrIn, out inStr, codepage)) != null)
            {
                return Result(OdbcErrors.HY000MemoryRead);
            }

            string outStr = inStr;

            // If translation throws, the SQL is returned exactly as given.
            try
            {
                outStr = SqlNative.ToNativeSql(inStr);
            }
            catch
            {
            }

            // The full length is taken before truncation and written to pcbSqlStr last, so the
            // caller sees the untruncated size. bufLen from TryTruncateStr limits the bytes
            // actually copied.
            int length = outStr.Length;
            int bufLen;

            OdbcError tError = TryTruncateStr(ref outStr, cchSqlStrMax, codepage, out bufLen);

            error = OdbcMarshal.WriteMemory(outStr, szSqlStr, bufLen, pcbSqlStr, typeof(int), true, codepage);
            if (pcbSqlStr != IntPtr.Zero)
            {
                OdbcMarshal.WriteMemory_int(length, pcbSqlStr, 0);
            }
            // A truncation reported either by WriteMemory or by TryTruncateStr yields success with
            // info 01004.
            if (error == OdbcErrors._01004 || tError != null)
            {
                return Result(OdbcErrors.SuccessWithInfo(OdbcErrors._01004));
            }

            return Result(error);
        }

        public int SQLGetInfo(UInt16 infoType, IntPtr infoValue, Int16 bufferLength, IntPtr stringLength, int codepage)
		{
            Log(LOG_LEVEL_FUNCTION, "SQLGetInfo", "infoType: {0}, infoValue: {1}, bufferLength: {2}, stringLength: {3}",
                infoType, infoValue, bufferLength, stringLength);
            ClearError();
            // The static answers in ConnInfomation are consulted first. The switch only covers
            // values that depend on this connection, and anything unmatched ends in HY096.
            OdbcAttribute attribute = infomation.FindAttr((ConnInfoType)infoType);

			if (attribute==null)
			{
                switch ((ConnInfoType)infoType)
                {
                    case ConnInfoType.SQL_DATA_SOURCE_NAME:
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.String, dsn);
                        break;
                    }

                    case ConnInfoType.SQL_DRIVER_HDBC:
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.Pointer, Handle);
                        break;
                    }

                    case ConnInfoType.SQL_DRIVER_HENV:
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.Pointer, Env.Handle);
                        break;
                    }

                    case ConnInfoType.SQL_SERVER_NAME:
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.String, OdbcConfig.SQL_SERVER_NAME);
                        break;
                    }

                    // These call GetCatalogName, which may open the data connection as a side
                    // effect.
                    case ConnInfoType.SQL_DATABASE_NAME:
                    case ConnInfoType.SQL_DBMS_NAME:
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.String, GetCatalogName());
                        break;
                    }

                    case ConnInfoType.SQL_DATA_SOURCE_READ_ONLY:        // "N"
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.Char, "N");
                        break;
                    }

                    case ConnInfoType.SQL_MAX_SCHEMA_NAME_LEN:
                    {
                        // returns the current driver schema.
                        string schemaName = GetSchemaName();

                        // A non-empty schema name reports a maximum length of 100; otherwise 0 is
                        // reported.
                        int outValue = 0;
                        if (!string.IsNullOrEmpty(schemaName))
                        {
                            outValue = 100;
                        }

                        attribute = new OdbcAttribute(infoType, AttrValType.Short, outValue);
                        break;
                    }

                    case ConnInfoType.SQL_OWNER_TERM:                   // "schema"
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.String, GetSchemaName());
                        break;
                    }

                    case ConnInfoType.SQL_PROCEDURE_TERM:               // ""
                    case ConnInfoType.SQL_TABLE_TERM:                   // ""
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.String, "");
                        break;
                    }

                    case ConnInfoType.SQL_QUALIFIER_TERM:               // "database"
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.String, GetCatalogName());
                        break;
                    }

                    case ConnInfoType.SQL_USER_NAME:
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.String, this.user);
                        break;
                    }

                    // No conversions supported.
                    case ConnInfoType.SQL_CONVERT_BIGINT:
                    case ConnInfoType.SQL_CONVERT_BINARY:
                    case ConnInfoType.SQL_CONVERT_BIT:
                    case ConnInfoType.SQL_CONVERT_CHAR:
                    case ConnInfoType.SQL_CONVERT_DATE:
                    case ConnInfoType.SQL_CONVERT_DECIMAL:
                    case ConnInfoType.SQL_CONVERT_DOUBLE:
                    case ConnInfoType.SQL_CONVERT_FLOAT:
                    case ConnInfoType.SQL_CONVERT_INTEGER:
                    case ConnInfoType.SQL_CONVERT_LONGVARCHAR:
                    case ConnInfoType.SQL_CONVERT_NUMERIC:
                    case ConnInfoType.SQL_CONVERT_REAL:
                    case ConnInfoType.SQL_CONVERT_SMALLINT:
                    case ConnInfoType.SQL_CONVERT_TIME:
                    case ConnInfoType.SQL_CONVERT_TIMESTAMP:
                    case ConnInfoType.SQL_CONVERT_TINYINT:
                    case ConnInfoType.SQL_CONVERT_VARBINARY:
                    case ConnInfoType.SQL_CONVERT_VARCHAR:
                    case ConnInfoType.SQL_CONVERT_LONGVARBINARY:
                    case ConnInfoType.SQL_CONVERT_INTERVAL_DAY_TIME:
                    case ConnInfoType.SQL_CONVERT_INTERVAL_YEAR_MONTH:
                    case ConnInfoType.SQL_CONVERT_GUID:
                    {
                        attribute = new OdbcAttribute(infoType, AttrValType.Long, 0);
                        break;
                    }
                }
            }

            Log(LOG_LEVEL_DEBUG, null, "infoValue: {0}", attribute == null ? "N/A" : attribute.Value);

			if (attribute != null)
			{
                // The typeof(Int16) argument selects a 16-bit length output, matching the
                // SQLSMALLINT length that SQLGetInfo returns.
                return Result(OdbcMarshal.WriteMemory(attribute, infoValue, (Int16)bufferLength, stringLength, typeof(Int16), codepage));
            }
			else
			{
                return Result(OdbcErrors.HY096);
			}
		}

        public string[] GetTablesNames(DbConnectionStringBuilder csBuilder)
        {
            List<string> tnames = new List<string>();

            string csString = csBuilder.ConnectionString;

            // Works on a separate handle that shares this environment, so this connection's own
            // state is untouched. The temporary handle is closed only if it actually connected.
            OdbcConnHandle conn = new OdbcConnHandle(env);
            conn.LoadConnAttrsFromCS(csString, false);
            conn.OpenDataConnection();

            if (conn.dataConnection != null && conn.connected)
            {
                try
                {
                    IList<AttributeItemBase> tables = conn.dataConnection.ae(SchemaKind.Default, null);

                    // Unnamed tables get numbered placeholders. The counter is reset before the
                    // views, so a table and a view can both use index 0.
                    int i = 0;
                    foreach (AttributeItemBase table in tables)
                    {
                        string tName = table.GetAttr("TableName");
                        if (string.IsNullOrEmpty(tName))
                        {
                            tName = "UnknowTableName_" + i++;
                        }

                        tnames.Add(tName);
                    }

                    i = 0;
                    IList<AttributeItemBase> views = conn.dataConnection.ae(SchemaKind.View, null);

                    foreach (AttributeItemBase view in views)
                    {
                        string tName = view.GetAttr("TableName");
                        if (string.IsNullOrEmpty(tName))
                        {
                            tName = "UnknowViewName_" + i++;
                        }

                        tnames.Add(tName);
                    }
                }
                finally
                {
                    conn.CloseDataConnection();
                }
            }

            return tnames.ToArray();
        }

        public bool ExecuteSP(DbConnectionStringBuilder csBuilder, string proc, List<QueryParameter> parameters, out string message, string persist)
        {
            message = "";
            // An empty procedure name fails at once with a message. A data connection that cannot
            // be created also fails with a message.
            if (!string.IsNullOrEmpty(proc))
            {
                // Persisted token values are appended to the builder's string so the temporary
                // connection can reuse them; see AppendConnectionString.
                string csString = AppendConnectionString(csBuilder.ConnectionString, persist);

                OdbcConnHandle conn = new OdbcConnHandle(env);
                conn.LoadConnAttrsFromCS(csString, false);
                conn.OpenDataConnection();

                if (conn.dataConnection != null)
                {
                    QueryContext cmd = new QueryContext(conn.DataConnection);
                    cmd.t = new DataCommandBuilder();
                    cmd.t.j(4);
                    cmd.t.u(conn.DataConnection);
                    cmd.bnp = 4;
                    cmd.bnq = 0;
                    cmd.y((ItemList<QueryParameter>)parameters);

                    try
                    {
                        // Success only means the call did not throw; the returned reader is never
                        // read. An exception's message is passed back, and the temporary
                        // connection is closed in every case.
                        ReaderBase data = cmd.u(SqlParser.F(proc));

                        return true;
                    }
                    catch (Exception ex)
                    {
                        message = ex.Message;
                        return false;
                    }
                    finally
                    {
                        conn.CloseDataConnection();
                    }
                }
                else
                {
                    message = "Can't open connection.";
                    return false;
                }
            }
            else
            {
                message = "The procedure name can't be empty.";
                return false;
            }
        }

        public List<string[]> GetTablesSchema(DbConnectionStringBuilder csBuilder, string tablename)
        {
            List<string[]> schemas = new List<string[]>();

            string csString = csBuilder.ConnectionString;

            OdbcConnHandle conn = new OdbcConnHandle(env);
            conn.LoadConnAttrsFromCS(csString, false);
            conn.OpenDataConnection();

            if (conn.dataConnection != null)
            {
                try
                {
                    // Each row holds six strings: column name, data type (default "string"), size
                    // (default empty), IsKey and IsReadOnly (default "False"), and description.
                    // Unnamed columns are numbered UnknowColumn_0, UnknowColumn_1 and so on.
                    IList<AttributeItemBase> columnInfoOfTablename = conn.dataConnection.Nw(tablename);

                    int i = 0;
                    foreach (AttributeItemBase columnInfo in columnInfoOfTablename)
                    {
                        string columnName = columnInfo.GetAttr("ColumnName");
                        if (string.IsNullOrEmpty(columnName))
                        {
                            columnName = "UnknowColumn_" + i++;
                        }

                        string dataType = columnInfo.GetAttr("DataType");
                        if (string.IsNullOrEmpty(dataType))
                        {
                            dataType = "string";
                        }

                        string size = columnInfo.GetAttr("ColumnSize");
                        if (string.IsNullOrEmpty(size))
                        {
                            size = "";
                        }

                        string isKey = columnInfo.GetAttr("IsKey");
                        if (string.IsNullOrEmpty(isKey))
                        {
                            isKey = "False";
                        }

                        string isReadOnly = columnInfo.GetAttr("IsReadOnly");
                        if (string.IsNullOrEmpty(isReadOnly))
                        {
                            isReadOnly = "False";
                        }

                        string Description = columnInfo.GetAttr("Description");
                        if (string.IsNullOrEmpty(Description))
                        {
                            Description = "";
                        }

                        schemas.Add(new string[6] { 
							columnName, 
							dataType, 
							size,
							isKey,
							isReadOnly,
							Description});
                    }
                }
                finally
                {
                    conn.CloseDataConnection();
                }
            }

            return schemas;
        }

        public bool TestConnection(DbConnectionStringBuilder csBuilder, string dsn, out string message, ref string persist)
        {
            // The temporary handle is closed in the finally block on every path. persist is
            // replaced with the connection's current token string only after aZ() succeeds, and it
            // can become null when there are no tokens.
            string csString = AppendConnectionString(csBuilder.ConnectionString, persist);

            OdbcConnHandle conn = new OdbcConnHandle(env);
            message = string.Empty;

            conn.LoadConnAttrsFromCS(csString, false);

            try
            {
                OdbcError error = conn.OpenDataConnection();

                if (error != null)
                {
                    message = error.Message;
                    return false;
                }

                try
                {
                    conn.dataConnection.aZ();
                    persist = GetOAuthPersist(conn.dataConnection);
                    return true;
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                }
            }
            finally
            {
                conn.CloseDataConnection();
            }

            return false;
        }

        internal static string AppendConnectionString(string connectionString1, string connectionString2)
        {
            // Joins two connection strings with a single ';', trimming trailing spaces and
            // semicolons from the first, so "A=1; " and "B=2" give "A=1;B=2". If the first trims
            // to nothing, no separator is added. When one side is empty, the other is returned
            // unchanged.
            if (!string.IsNullOrEmpty(connectionString1) && !string.IsNullOrEmpty(connectionString2))
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(connectionString1.TrimEnd(' ', ';'));
                if (sb.Length > 0)
                {
                    sb.Append(";");
                }

                sb.Append(connectionString2);

                return sb.ToString();
            }
            else if (!string.IsNullOrEmpty(connectionString1) && string.IsNullOrEmpty(connectionString2))
            {
                return connectionString1;
            }
            else if (string.IsNullOrEmpty(connectionString1) && !string.IsNullOrEmpty(connectionString2))
            {
                return connectionString2;
            }
            else
            {
                return string.Empty;
            }
        }

        internal void SaveOAuthPersist()
        {
            // Nothing is written when the connection holds no persisted values. For a registry
            // DSN, the whole string is stored under one "_persist_" key. For a file DSN, each
            // _persist_ entry is written as its own key in the ODBC section.
            string persistStr = GetOAuthPersist(dataConnection);
            if (!string.IsNullOrEmpty(persistStr))
            {
                if (!string.IsNullOrEmpty(dsn))
                {
                    OdbcInstaller.SQLWritePrivateProfileString(dsn, "_persist_", persistStr, OdbcInstaller.REGISTRY_DNS_FILE);
                }

                if (!string.IsNullOrEmpty(fileDsn))
                {
                    // The persist string has the "name=value;..." shape built by GetOAuthPersist,
                    // so the connection-string reader can parse it back.
                    ConnectionStringReader csBuilder = ConnectionStringCodec.n(persistStr);

                    KeyEnumerator vi = csBuilder.d();

                    while (vi.kM())
                    {
                        string key = vi.kU() as string;

                        if (!string.IsNullOrEmpty(key) && key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
                        {
                            string value = csBuilder.L(key) as string;

                            if (!string.IsNullOrEmpty(value))
                            {
                                OdbcInstaller.SQLWriteFileDSN(fileDsn, "ODBC", key, value);
                            }
                        }
                    }
                }
            }
        }

        internal string AllocCursorName()
        {
			// Names run SQL_CUR0, SQL_CUR1 and so on for each connection. Only Init resets the
			// counter.
			return string.Format("SQL_CUR{0}", cursorNameCounter++);
		}

		internal OdbcDescHandle AllocateDesc() 
		{
            // The list is created on first use, so any code that iterates descs or stmts must
            // allow for null.
            if (descs == null)
            {
                descs = new Handlers();
            }

            OdbcDescHandle desc = new OdbcDescHandle(this);

			return descs.Push(desc) as OdbcDescHandle;
		}
		
		internal OdbcStmtHandle AllocateStmt()
		{
            if (stmts == null)
            {
                stmts = new Handlers();
            }

            OdbcStmtHandle stmt = new OdbcStmtHandle(this);

			return stmts.Push(stmt) as OdbcStmtHandle;
		}
		
		internal void Log(int verbose, string title, string format, params object[] args)
		{
			Log(this, verbose, title, format, args);
		}

		internal void Log(OdbcHandle sender, int verbose, string title, string format, params object[] args)
		{
            // Early exit: when verbosity is below LOG_LEVEL_INFO, only LOG_LEVEL_2 messages
            // continue. Nothing is written unless a log file was given, and the logger is created
            // on the first message that gets this far.
            if (verbosity < LOG_LEVEL_INFO && verbose != LOG_LEVEL_2)
            {
                return;
            }

            if (!string.IsNullOrEmpty(logfile))
            {
                if (logger == null)
                {
                    logger = FileLogger.m(logfile, verbosity, BehaviorSettings.MaximumLogSize);
                }

                string message = null;

                try
                {
                    bool addContinued = false;

                    // A function-level call with a title records it as currentFunction and is
                    // written at LOG_LEVEL_INFO as "Title(Handler: h, args)". With a null title,
                    // the last recorded function name is logged. Other levels are kept only when
                    // they do not exceed verbosity.
                    if (verbose == LOG_LEVEL_FUNCTION)
                    {
                        if (title == null)
                        {
                            message = currentFunction;
                        }
                        else
                        {
                            currentFunction = title;

                            if (format != null)
                            {
                                // the [null] will write to the log as "<NULL>"
                                for (int i = 0; i < args.Length; ++i)
                                {
                                    if (args[i] == null)
                                    {
                                        args[i] = "<NULL>";
                                    }
                                }

                                StringBuilder sb = new StringBuilder();
                                sb.Append(title).Append("(Handler: ").Append(sender.Handle.ToString());

                                string tmp = string.Format(format, args);
                                if (tmp.Length > 0)
                                {
                                    sb.Append(", ").Append(tmp);
                                }

                                sb.Append(")");

                                message = sb.ToString();
                                verbose = LOG_LEVEL_INFO;
                                addContinued = true;
                            }
                        }
                    }
                    else if (verbose <= verbosity)
                    {
                        for (int i = 0; i < args.Length; ++i)
                        {
                            if (args[i] == null)
                            {
                                args[i] = "<NULL>";
                            }
                            else if (args[i] is System.Byte[])
                            {
                                // Byte arrays are printed as hex and stop at the second zero byte
                                // in a row, so bytes 41 00 00 42 give "0x4100...".
                                StringBuilder sb = new StringBuilder("0x");
                                bool bZero = false;
                                foreach (byte v in (args[i] as byte[]))
                                {
                                    if (v == 0 && bZero)
                                    {
                                        sb.Append("...");
                                        break;
                                    }

                                    sb.Append(string.Format("{0:x2}", v));

                                    bZero = (v == 0);
                                }

                                args[i] = sb.ToString().TrimEnd(',');
                            }
                            else if (args[i] is System.IntPtr && i + 1 < args.Length)
                            {
                                // An IntPtr followed by a length is read as bytes, and stepping i
                                // back makes the next pass format those bytes as hex. If the next
                                // argument is not an Int32, or the read throws, a fixed
                                // placeholder text is used instead.
                                try
                                {
                                    // parse the memory string to string args.
                                    byte[] value = null;
                                    OdbcError cError = OdbcMarshal.ReadMemory((IntPtr)args[i], (Int32)args[i + 1], out value, -2);
                                    args[i] = value;
                                    --i;
                                }
                                catch
                                {
                                    // throw away all exception.
                                    // just write the agrs direct.
                                    args[i] = "(Reading memory failure)";
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(format))
                        {
                            if (title == null)
                            {
                                message = string.Format(format, args);
                            }
                            else
                            {
                                message = title + " -- " + string.Format(format, args);
                            }

                            addContinued = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A formatting error replaces the message with the exception text instead of
                    // reaching the ODBC caller.
                    message = ex == null ? "" : ex.Message;
                }

                if (logger != null && !string.IsNullOrEmpty(message))
                {
                    logger.g(verbose, message, null);
                }
            }
		}

		internal OdbcAttribute findInfo(ConnInfoType type)
		{
            return infomation.FindAttr(type);
		}
		
		internal void OnDescDeleted(OdbcDescHandle desc)
		{
            // Each statement is told about the removed descriptor. An exception from any statement
            // is swallowed, which also ends the loop for the remaining statements.
            if (stmts != null && desc != null)
            {
                try
                {
                    foreach (OdbcStmtHandle stmt in stmts)
                    {
                        stmt.OnDescDeleted(desc);
                    }
                }
                catch
                {
                }
            }
		}

        internal string FindProcedureScript(string procedureName, DbConnectionStringBuilder csBuilder)
        {
            if (csBuilder == null)
            {
                return null;
            }

            string csString = csBuilder.ConnectionString;

            // Unlike the helpers above, this method loads the attributes into this handle and
            // opens and closes this handle's own data connection.
            LoadConnAttrsFromCS(csString, false);
            OpenDataConnection();

            try
            {
                string server = dataConnection == null ? null : dataConnection.aH();
                if (!string.IsNullOrEmpty(server))
                {
                    // A non-empty aH() value selects that provider's script set; otherwise the
                    // Google Apps set is used. The procedure name is upper-cased for the lookup.
                    return ScriptRegistry.ForProvider(server).GetScript(procedureName.ToUpper());
                }
                else
                {
                    return ScriptRegistry.ForGoogleApps().GetScript(procedureName.ToUpper());
                }
            }
            finally
            {
                CloseDataConnection();
            }
        }

        private void Init()
        {
            connAttributes = new Dictionary<string, ConnAttr>();           // Attrbutes collection.

			infomation = new ConnInfomation();

			cursorNameCounter = 0;
			currentFunction = null;

			env = null;
			stmts = null;
			descs = null;

			attrAnsiApp = SqlConst.SQL_TRUE;
            attrAccessMode = 0; // SQL_MODE_READ_WRITE
			attrAsyncEnable = SqlConst.SQL_ASYNC_ENABLE_OFF;
			attrAutocommit = SqlConst.SQL_AUTOCOMMIT_ON;
			attrConnectionTimeout = 0;
            attrCurrentCatalog = OdbcConfig.DRIVER_CATALOG_NAME;
			attrOdbcCursors = 2; // SQL_CUR_USE_DRIVER

            // BehaviorSetting must exist before any attribute is added, because AddConnAttribute
            // passes unrecognised keys to it.
            behaviorSettings = new BehaviorSetting();
            behaviorSettings.Init();

			dataConnection = null;
			connected = false;
			dsn = string.Empty;
			fileDsn = string.Empty;
            saveFile = string.Empty;
			driver = string.Empty;
			serverName = string.Empty;
			user = string.Empty;
			password = string.Empty;
            logfile = string.Empty;
			verbosity = 1;
			rtk = null;
            rtk_pass = false;

			rowsLimit = -1;
			driverCompletion = SqlConst.SQL_DRIVER_PROMPT;
        }

		private void LoadConnAttrsFromCS(string connectionString, bool ignoreDSN)
		{
            // Each non-empty key goes through AddConnAttribute with its value trimmed; a null
            // value is passed on as null.
            ConnectionStringReader reader = ConnectionStringCodec.n(connectionString);

            KeyEnumerator keys = reader.d();

            while (keys.kM())
            {
                string key = keys.kU() as string;

                if (!string.IsNullOrEmpty(key))
                {
                    string value = reader.L(key) as string;
                    if (value != null)
                    {
                        value = value.Trim();
                    }
                    AddConnAttribute(key, value);
                }
            }

            // The DSN profile is loaded after the string, so its values overwrite keys the string
            // also set. ignoreDSN turns this off, and the registry loader relies on that so it
            // does not read the same profile again in a loop.
            if (!ignoreDSN && !string.IsNullOrEmpty(dsn))
            {
                LoadConnAttrsFromRegistry(dsn);
            }
        }
		
        // Get attributes fromthe registry
		private void LoadConnAttrsFromRegistry(string dsn)
		{
            if (!string.IsNullOrEmpty(dsn))
            {
                string allKeys = null;
                // Passing a null key returns all key names of the section as one '\0'-separated
                // list. Each name is then read and added in turn.
                OdbcInstaller.SQLGetPrivateProfileString(dsn, null, "", out allKeys, OdbcInstaller.REGISTRY_DNS_FILE);

                string[] keys = allKeys.Split('\0');

                string connectionString = string.Empty;
                foreach (string key in keys)
                {
                    if (!string.IsNullOrEmpty(key))
                    {
                        string value = null;
                        OdbcInstaller.SQLGetPrivateProfileString(dsn, key, "", out value, OdbcInstaller.REGISTRY_DNS_FILE);

                        AddConnAttribute(key, value);

                        // save the connection string.
                        if (StringUtil2.NT("ConnectionString", key))
                        {
                            connectionString = value;
                        }
                    }
                }

                // Prepare to connect the data base
                if (!string.IsNullOrEmpty(connectionString))
                {
                    LoadConnAttrsFromCS(connectionString, true);
                }
            }
		}
		
        // Get attributes from server name or dsn
		private void LoadConnAttrFromServer(string serverName)
		{
			// The server name given to SQLConnect is treated as a DSN. When a DSN is known, its
			// profile is loaded.
			if (!string.IsNullOrEmpty(serverName))
			{
				AddConnAttribute("Dsn", serverName);
			}

            if (!string.IsNullOrEmpty(dsn))
            {
                LoadConnAttrsFromRegistry(dsn);
            }
		}
		
        private string GetConnAttributeValue(string keyName)
		{
			// keyName must already be the upper-cased property name used as the dictionary key.
			// Unknown keys and null entries both give null.
			if(connAttributes.ContainsKey(keyName))
			{
				ConnAttr attr = connAttributes[keyName];

				return (attr == null) ? null : attr.Value;
			}
			else
			{
				return null; 
			}
		}

		/// <summary>
		/// Immutable record of one connection attribute: its builder property name, display name
		/// and value.
		/// </summary>
		private sealed class ConnAttr
		{
			private string propName;
			private string displayName;
			private string value;

			public ConnAttr(string propName, string displayName, string value)
			{
				this.propName = propName;
				this.displayName = displayName;
				this.value = value;
			}

			public string PropName
			{
				get { return propName; }
			}

			public string DisplayName
			{
				get { return displayName; }
			}

			public string Value
			{
				get { return value; }
			}
		}

        private void AddConnAttribute(string key, string value)
        {
            // UID and PWD are aliases and are renamed before the lookup.
            if (StringUtil2.NT("UID", key))
            {
                key = "User";
            }

            if (StringUtil2.NT("PWD", key))
            {
                key = "Password";
            }

            Type t = OdbcConfig.RSB_ODBC_CONNNECTION_BUILDER;

            // The key is matched against the display names of the builder properties. On a match,
            // the value is decrypted if the key is a security key and Decrypt succeeds, then
            // stored under the upper-cased property name, replacing any earlier value. Keys that
            // match no property are not stored in this loop.
            foreach (PropertyInfo p in t.GetProperties())
            {
                DisplayNameAttribute[] attrs = p.GetCustomAttributes(typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];

                if (attrs.Length > 0 && StringUtil2.NT(key, attrs[0].DisplayName))
                {
                    if (ODBCSecurity.IsSecurityKey(key))
                    {
                        string decryption;
                        if (ODBCSecurity.Decrypt(value, out decryption))
                        {
                            value = decryption;
                        }
                    }

                    string fullKeyName = p.Name.ToUpper();

                    if (connAttributes.ContainsKey(fullKeyName))
                    {
                        connAttributes[fullKeyName] = new ConnAttr(p.Name, attrs[0].DisplayName, value);
                    }
                    else
                    {
                        connAttributes.Add(fullKeyName, new ConnAttr(p.Name, attrs[0].DisplayName, value));
                    }

                    break;
                }
            }

            // Independently of the lookup above, some keys also set dedicated fields, and only the
            // first matching branch runs. A key such as User is therefore both stored and copied
            // to its field. Keys named in no branch, including ones stored above, are passed to
            // behaviorSettings.Set.
            if (StringUtil2.NT("User", key))
            {
                user = value;
            }
            else if (StringUtil2.NT("Password", key))
            {
                password = value;
            }
            else if (StringUtil2.NT("DSN", key))
            {
                dsn = value;
            }
            else if (StringUtil2.NT("driver", key))
            {
                driver = value;
            }
            else if (StringUtil2.NT("filedsn", key))
            {
                fileDsn = value;
            }
            else if (StringUtil2.NT("savefile", key))
            {
                saveFile = value;
            }
            else if (StringUtil2.NT("logfile", key))
            {
                logfile = value;
            }
            else if (StringUtil2.NT("verbosity", key))
            {
                try
                {
                    // If Convert cannot parse the value, verbosity is reset to 1.
                    verbosity = Convert.ToInt32(value);
                }
                catch
                {
                    verbosity = 1;
                }
            }
            else if (StringUtil2.NT("RTK", key) || StringUtil2.NT("OEMKey", key))
            {
                rtk = value;
            }
            else if (StringUtil2.NT("OTHER", key) || StringUtil2.NT("OEMKey", key))
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // The value holds nested settings such as "A=1;B=2", and each one is passed to
                    // BehaviorSetting. Pieces that do not split into exactly two parts on '=' are
                    // dropped.
                    string[] settings = value.Split(';');

                    foreach (string setting in settings)
                    {
                        string tmp = setting == null ? "" : setting.Trim(' ');
                        if (!string.IsNullOrEmpty(tmp))
                        {
                            string[] parts = tmp.Split('=');
                            if (parts.Length == 2)
                            {
                                behaviorSettings.Set(parts[0].Trim(' '), parts[1].Trim(' '));
                            }
                        }
                    }
                }
            }
            else if (StringUtil2.NT("_persist_", key))
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // A combined persist string is unpacked into one attribute per pair, keyed by
                    // the upper-cased name. Pairs that do not split into exactly two parts are
                    // skipped.
                    string[] odbcPersistStrs = value.Split(';');

                    foreach (string odbcPersistStr in odbcPersistStrs)
                    {
                        string[] odbcPersistKeyValue = odbcPersistStr.Split('=');

                        if (odbcPersistKeyValue.Length == 2)
                        {
                            string odbcFullKeyName = odbcPersistKeyValue[0].ToUpper();

                            if (connAttributes.ContainsKey(odbcFullKeyName))
                            {
                                connAttributes[odbcFullKeyName] = new ConnAttr(odbcPersistKeyValue[0], odbcPersistKeyValue[0], odbcPersistKeyValue[1]);
                            }
                            else
                            {
                                connAttributes.Add(odbcFullKeyName, new ConnAttr(odbcPersistKeyValue[0], odbcPersistKeyValue[0], odbcPersistKeyValue[1]));
                            }
                        }
                    }
                }
            }
            else if (key.StartsWith("_persist_", StringComparison.CurrentCultureIgnoreCase))
            {
                // Individual _persist_ keys are stored as given, with the upper-cased name as the
                // dictionary key.
                connAttributes[key.ToUpper()] = new ConnAttr(key, key, value);
            }
            else
            {
                behaviorSettings.Set(key, value);
            }
        }

		private string GetRTK()
		{
			// An explicit key wins. Otherwise the OEMKey environment variable is tried before RTK,
			// and null is returned when neither exists.
			if (rtk == null)
            {
                try
                {
                    string nativeRTK = Environment.GetEnvironmentVariable("OEMKey");
                    if (nativeRTK == null)
                    {
                        nativeRTK = Environment.GetEnvironmentVariable("RTK");
                    }

                    return nativeRTK;
                }
                catch
                {
                    return null;
                }
			}
            else
            {
                return rtk;
            }
		}

		private void CheckLicense(ref int daysLeft)
		{
            int findEnd = 0;
            bool trial = false;
            string key = "";

            // When w fails, the text left in key becomes the exception message, or a default
            // message when key is empty. The caller turns the exception into 08001.
            if (!LicenseChecker.w(out key, out findEnd, ref daysLeft, ref trial))
            {
                if (string.IsNullOrEmpty(key))
                {
                    key = "The license for this product has already expired or is not valid";
                }

                throw new Exception(key);
            }

            // On a server operating system, a non-trial license whose daysLeft is zero or less, or
            // above 60, must be read-only according to LicenseInfo.p or of type PRO or ENT
            // according to sW. Anything else throws.
            if (!trial && (daysLeft <= 0 || daysLeft > 60) && Interop.IsServerOS())
            {
                string license = key;
                bool isOnlyReadLicense = LicenseInfo.p(license);
                string licenseType = LicenseInfo.sW(license);

                if (isOnlyReadLicense || "PRO".Equals(licenseType) || "ENT".Equals(licenseType))
				{
					return;
				}
				else
				{
                    throw new Exception("A Professional or Enterprise license is required to use the " + OdbcConfig.SQL_DRIVER_NAME + " on a server operating system.");
				}
			}
		}

		private OdbcError OpenDataConnection()
		{
			// License checks run before the connected test, so even a call on an open handle
			// repeats them. A key accepted by LicenseChecker.g skips CheckLicense. An exception
			// from either check becomes 08001 carrying its message.
			rtk = GetRTK();
            rtk_pass = false;

            int dl = -1;
			
            if (rtk != null && !rtk_pass)
            {
                try
                {
                    // Set RTK value
                    if (
                        LicenseChecker.g(typeof(OdbcConnHandle), rtk, ref dl)
                        )
                    {
                        rtk_pass = true;
                    }
                }
                catch (Exception ex)
                {
                    return OdbcErrors._08001.Create(ex.Message);
                }
            }

            if (!rtk_pass)
            {
                // Check License
                try
                {
                    CheckLicense(ref dl);
                }
                catch (Exception ex)
                {
                    return OdbcErrors._08001.Create(ex.Message);
                }
            }

            // dl holds the days left reported by the checks, and 1 to 30 days imposes the row
            // limit. For example, 12 sets rowsLimit, while 45 or -1 leaves it unchanged.
            if (dl > 0 && dl <= 30)
            {
                rowsLimit = OdbcConfig.ROWS_LIMIT;
            }
			
            if (connected)
            {
                return OdbcErrors._08002;
            }

            // The DataConnection object is reused across reconnects, and driverCompletion is
            // copied into it again on each call.
            if (dataConnection == null)
            {
                dataConnection = new CalendarEvents.DataConnection("ODBC Driver");
            }
            // Used to determine dialog when stream error.
            dataConnection.bmj = driverCompletion;

            // Set attribute with default vaules defined by DefaultValueAttribute.
            if (OdbcConfig.RSB_ODBC_CONNNECTION_BUILDER != null)
            {
                foreach (PropertyInfo propInfo in OdbcConfig.RSB_ODBC_CONNNECTION_BUILDER.GetProperties())
                {
                    object[] defaults = propInfo.GetCustomAttributes(typeof(DefaultValueAttribute), false);

                    // Defaults are applied first so that the attribute values set next override
                    // them.
                    if (defaults != null && defaults.Length > 0)
                    {
                        foreach (DefaultValueAttribute defValue in defaults)
                        {
                            string value = defValue.Value == null ? "" : defValue.Value.ToString();

                            dataConnection.x(propInfo.Name, value);
                        }
                    }
                }
            }

            // Set attributes by value from connnection attrbiutes collection
            if (connAttributes != null)
            {
                // Each stored attribute is passed under its builder property name, after the
                // defaults.
                foreach (string propName in connAttributes.Keys)
                {
                    ConnAttr v = connAttributes[propName];

                    dataConnection.x(v.PropName, v.Value);
                }
            }
            
            // This max size only allow to set at connection level.
            if (!string.IsNullOrEmpty(BehaviorSettings.MaximumLogSize))
            {
                dataConnection.x("MaxLogFileSize ", BehaviorSettings.MaximumLogSize);
            }

            if (behaviorSettings.QueryCache > 0)
            {
                dataConnection.x("QueryCache", behaviorSettings.QueryCache.ToString());
            }

            // The existing Other value is kept and Internalconfig=GUIAvailable=false is appended,
            // separated by ';' when Other was not empty.
            StringBuilder otherSettings = new StringBuilder();
            otherSettings.Append(dataConnection.c("Other"));

            if (otherSettings.Length > 0)
            {
                otherSettings.Append(";");
            }

            otherSettings.Append("Internalconfig=GUIAvailable=false");

            dataConnection.x("Other", otherSettings.ToString());

            OdbcError error = null;

            // If rO() already returns true, the handle is just marked connected. Otherwise the
            // timeout is applied when positive and tO() is called. Any exception becomes 08001,
            // with connected left false.
            if (dataConnection.rO())
            {
                connected = true;
            }
            else
            {
                try
                {
                    if (attrConnectionTimeout > 0)
                    {
                        dataConnection.i(attrConnectionTimeout);
                    }

                    dataConnection.tO();
                    connected = true;
                }
                catch
                {
                    error = OdbcErrors._08001;
                }
            }

            // Property values are logged whenever a log file is set; secret values are masked.
            if (!string.IsNullOrEmpty(logfile) && connAttributes != null)
            {
                // Log the connection property and value
                foreach (string propName in connAttributes.Keys)
                {
                    ConnAttr v = connAttributes[propName];
                    string shown = (ODBCSecurity.IsSecurityKey(v.DisplayName)
                        || v.PropName.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
                        ? "******" : v.Value;
                    Log(LOG_LEVEL_DEBUG, null, "Connection Property: {0} = {1}", v.PropName, shown);
                }
            }

            return error;
		}

        public void LocalCache_Refresh(string table)
        {
            // Action 0 removes the table's cached data and reloads it using the default SELECT
            // built in CacheAccessTable.
            CacheAccessTable(0, table, null, null);
        }

        public void LocalCache_Upsert(string table)
        {
            ItemList<QueryParameter> pNs;

            SqlParser parsed = null;
            ItemList<AttributeItemBase> pkSchemas = DataConnection.rt();

            // The criteria come from the primary-key values of the rows returned by
            // DataConnection.rt(). With no primary key the criteria is empty, parsed stays null,
            // and action 2 runs with the default full-table query.
            string criteria = BuildPKCriteria(table, null, null, out pNs);

            if (criteria.Length > 0)
            {
                parsed = SqlParser.F(string.Format("SELECT * FROM [{0}] WHERE {1}", table, criteria));
            }

            CacheAccessTable(2, table, parsed, pNs);
        }
        public void LocalCache_Delete(string table, Condition orgCriteria, ItemList<QueryParameter> orgParams)
        {
            Dictionary<string, string> paramNameMapping = new Dictionary<string, string>();

            // Parameter names are taken from the original WHERE clause, keyed by column, so
            // BuildPKCriteria can find the deleted row's key values in orgParams. Action 3 then
            // runs with that criteria.
            ParseParameters(orgCriteria, paramNameMapping);

            ItemList<QueryParameter> pNs;
            string criteria = BuildPKCriteria(table, paramNameMapping, orgParams, out pNs);

            SqlParser parsed = null;
            if (criteria.Length > 0)
            {
                parsed = SqlParser.F(string.Format("SELECT * FROM [{0}] WHERE {1}", table, criteria));
            }

            CacheAccessTable(3, table, parsed, pNs);
        }

        public void LocalCache_Invalidate(string table)
        {
            // Drops only a table the cache reports as present; no query is run.
            if (localCache != null && localCache.s(table))
            {
                localCache.H(table);
            }
        }

        internal Dictionary<string, string> GetPrimaryKeys(string table)
        {
            // Maps each key column's upper-cased name to its original name, read from the IsKey
            // and ColumnName attributes of the schema returned for SELECT * on the table. An empty
            // table name or any exception yields an empty map, which in turn makes the cache
            // criteria empty.
            QueryContext cmd = new QueryContext(DataConnection);
            Dictionary<string, string> PKs = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(table))
            {
                try
                {
                    List<AttributeItemBase> schemas = cmd.d(SqlParser.F(string.Format("SELECT * FROM [{0}]", table))) as List<AttributeItemBase>;
                    foreach (AttributeItemBase schema in schemas)
                    {
                        string isKey = schema.GetAttr("IsKey");
                        if (StringUtil2.NT(isKey, "true"))
                        {
                            string columnName = schema.GetAttr("ColumnName");
                            if (columnName != null)
                            {
                                string upperName = columnName.ToUpper();
                                if (!PKs.ContainsKey(upperName))
                                {
                                    PKs.Add(upperName, columnName);
                                }
                            }
                        }
                    }
                }
                catch
                {
                    return new Dictionary<string, string>();
                }
            }

            return PKs;
        }

        private void ParseParameters(Condition criteria, Dictionary<string, string> paramNames)
        {
            // Walks the condition tree, recursing into both sides of a CompositeCriteria. Each
            // comparison whose right side passes X.x() is recorded as upper-cased column name to
            // parameter name without its first character, so a right side whose text is "@key"
            // gives key. Dictionary.Add throws if the same column appears twice.
            if (criteria is ComparisonCondition)
            {
                ComparisonCondition eq = criteria as ComparisonCondition;
                if (eq.H != null && eq.X != null && eq.X.x())
                {
                    string columnName = eq.H.s;
                    string param = eq.X.s.Substring(1);

                    if (columnName != null)
                    {
                        paramNames.Add(columnName.ToUpper(), param);
                    }
                }
            }
            else if (criteria is CompositeCriteria)
            {
                Condition left = ((CompositeCriteria)criteria).t;
                Condition right = ((CompositeCriteria)criteria).d;

                ParseParameters(left, paramNames);
                ParseParameters(right, paramNames);
            }
        }

        private string BuildPKCriteria(string table, Dictionary<string, string> paramNameMapping, ItemList<QueryParameter> paramValues, out ItemList<QueryParameter> parameters)
        {
            parameters = new ItemList<QueryParameter>();

            Dictionary<string, string> PKs = GetPrimaryKeys(table);
            if (PKs.Count <= 0)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            ItemList<AttributeItemBase> rows = DataConnection.rt();

            // Upsert mode (no mapping) builds one group per row from DataConnection.rt(); delete
            // mode builds a single group whose values come from the parameters. Groups are joined
            // with OR and columns with AND, and parameters are numbered across all groups. Two
            // rows with keys Id and Region give "([Id]=@p0 AND [Region]=@p1) OR ([Id]=@p2 AND
            // [Region]=@p3)".
            int rowCount = 0;
            if (paramNameMapping == null)
            {
                rowCount = rows == null ? 0 : rows.get_Count();
            }
            else
            {
                rowCount = 1;
            }

            for (int r = 0; r < rowCount; r++)
            {
                AttributeItemBase row = (rows == null || r >= rows.get_Count()) ? null : rows.get_Item(r);

                StringBuilder rb = new StringBuilder();
                rb.Append("(");

                foreach (string key in PKs.Keys)
                {
                    string col = PKs[key];

                    if (rb.Length > 1)
                    {
                        rb.Append(" AND ");
                    }

                    string parName = string.Format("p{0}", parameters.get_Count());

                    rb.Append(string.Format("[{0}]=@{1}", col, parName));

                    // A column with no mapped parameter or no matching value still gets a
                    // parameter, with value null.
                    object value = null;
                    if (paramNameMapping == null)
                    {
                        value = row == null ? null : row.GetAttr(col);
                    }
                    else
                    {
                        if (paramNameMapping.ContainsKey(key) && paramValues != null)
                        {
                            string tName = paramNameMapping[key];

                            ItemEnumerator<QueryParameter> vEnu = paramValues.m();
                            try
                            {
                                while (vEnu.MoveNext())
                                {
                                    QueryParameter param = vEnu.get_Current();
                                    if (StringUtil2.NT(tName, param.C))
                                    {
                                        value = param.m;
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                if (vEnu != null)
                                {
                                    ((IDisposable)vEnu).Dispose();
                                }
                            }
                        }
                    }

                    parameters.Add(new QueryParameter(parName, value));
                }

                rb.Append(")");

                if (sb.Length > 0)
                {
                    sb.Append(" OR ");
                }

                sb.Append(rb.ToString());
            }

            return sb.ToString(); ;
        }

        private void CacheAccessTable(int action, string table, SqlParser parsed, ItemList<QueryParameter> parameters)
        {
            QueryContext cmd = new QueryContext(DataConnection);
            DataCommandBuilder csct = new DataCommandBuilder();
            csct.u(DataConnection);

            // Without criteria, the query selects every row, using the table-name format from
            // DataConnection.m().K().
            if (parsed == null)
            {
                parsed = SqlParser.F("SELECT * from " + string.Format(DataConnection.m().K(), table));
            }

            csct.r(parsed);
            csct.j(1);

            cmd.y(parameters);
            cmd.t = csct;
            cmd.bnm = parsed;
            cmd.bnq = 0;

            // There is one cache per connection. It is created lazily under a name derived from
            // Nf(true) and discarded by CloseDataConnection. u(-1) is applied before every action,
            // and action 0 first removes the table with H.
            if (localCache == null)
            {
                localCache = TableCache.c("LocalCache:" + dataConnection.Nf(true));
            }

            localCache.u(-1);
            if (action == 0)
            {
                localCache.H(table);
            }

            localCache.d(action, cmd);
        }

        public bool IsLocalCached(string table)
        {
            if (localCache != null)
            {
                return localCache.s(table);
            }
            else
            {
                return false;
            }
        }

        public ReaderBase ExecuteFromLocalCache(QueryContext ctx)
        {
            // Without a cache there is nothing to serve, so the call throws instead of querying
            // the source.
            if (localCache == null)
            {
                throw new Exception("The requested table does not exist in the cache.");
            }

            return localCache.V(ctx);
        }

        private OdbcError CloseDataConnection()
		{
            // Closing a closed handle returns 08003. tZ() is only called while rO() is true. If it
            // throws, 01002 is returned and connected stays true, but the local cache is still
            // dropped.
            if (!connected)
			{
				return OdbcErrors._08003;
			}

            OdbcError error = null;

			if (dataConnection==null)
			{
				connected = false;
			}
			else if (!dataConnection.rO())
			{
				connected = false;
			}
			else
			{
				try
				{
                    dataConnection.tZ();
                    connected = false;
				}
				catch
				{
					error = OdbcErrors._01002;
				}
            }

            if (localCache != null)
            {
                localCache = null;
            }

            return error;
		}

        // Connection attributes
        // User=...
        // Password=...
        private string GetConnectionString()
        {
            // Renders each attribute as "Display=Value;", giving for example "User=a;Password=b;",
            // to seed the configuration dialog.
            StringBuilder csb = new StringBuilder();

            foreach (ConnAttr attr in connAttributes.Values)
            {
                csb.Append(attr.DisplayName).Append("=").Append(attr.Value).Append(";");
            }

            return csb.ToString();
        }

        private string GetOAuthPersist(CalendarEvents.DataConnection connection)
        {
            // The oauth persist value
            StringBuilder persistSb = new StringBuilder();

            // copy the persit attribute from connection string to connection
            // The token attributes are prefixed with "_persist_"
            ItemEnumerator<string> attrNames = connection.tL().m();
            try
            {
                while (attrNames.MoveNext())
                {
                    string attrName = attrNames.get_Current();
                    // Only names starting with _persist_ and having a non-empty value are kept.
                    // They are encoded with ConnectionStringCodec.r and joined with ';'. Null is
                    // returned when there are none, which SaveOAuthPersist treats as nothing to
                    // save.
                    if (attrName != null && attrName.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string attrResult = connection.c(attrName);
                        if (!string.IsNullOrEmpty(attrResult))
                        {
                            if (persistSb.Length > 0)
                            {
                                persistSb.Append(";");
                            }
                            persistSb.Append(attrName).Append("=").Append(ConnectionStringCodec.r(attrResult));
                        }
                    }
                }
            }
            finally
            {
                if (attrNames != null)
                {
                    ((IDisposable)attrNames).Dispose();
                }
            }

            return persistSb.Length > 0 ? persistSb.ToString() : null;
        }

		private sealed class Interop
		{
			/// <summary>
			/// Product types reported by GetVersionEx; only the workstation value is compared
			/// below.
			/// </summary>
			internal const byte VER_NT_WORKSTATION = 0x0000001;
			internal const byte VER_NT_DOMAIN_CONTROLLER = 0x0000002;
			internal const byte VER_NT_SERVER = 0x0000003;

			internal struct OSVersionInfoEx
			{
				// The SizeOf of this structure.
				public int VersionInfoSize;

				// The major version number of the operating system.
				public int MajorVersion;

				// The minor version number of the operating system.
				public int MinorVersion;

				// The build number of the operating system.
				public int BuildNumber;

				// The operating system platform.
				public int PlatformId;

				// A null terminated string, such as "Service Pack 3", indicating the
				// latest Service Pack installed on the system. If no Service Pack has
				// been installed, the string is empty.
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
                public string CSDVersion;

				// The major version number of the latest Service Pack installed on the
				// system. For example, for Service Pack 3, the major version number is 3.
				// If no Service Pack has been installed, the value is zero.
				public short ServicePackMajor;

				// The minor version number of the latest Service Pack installed on the
				// system. For example, for Service Pack 3, the minor version number is 0.
				// If no Service Pack has been installed, the value is zero.
				public short ServicePackMinor;

				// A bit mask that identifies the product suites available on the system.
				public short SuiteMask;

				// Any additional information about the system.
				public byte ProductType;

				// Reserved for future use.
				public byte Reserved;
			}

			/// <summary>
			/// Binds to GetVersionEx. The structure's field order and sizes must match the native
			/// OSVERSIONINFOEX layout, because it is passed by reference.
			/// </summary>
			[DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
			internal static extern bool GetVersionExNT(ref OSVersionInfoEx osvi);

			internal static bool IsServerOS()
			{
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					OSVersionInfoEx osVersionInfo = new OSVersionInfoEx();
					// GetVersionEx requires the size field to be filled in before the call.
					osVersionInfo.VersionInfoSize = Marshal.SizeOf(typeof(OSVersionInfoEx));

					if (GetVersionExNT(ref osVersionInfo))
					{
						// Server and domain controller both count as a server. If the API call
						// fails, the method still returns true; a non-NT platform throws instead.
						return osVersionInfo.ProductType != VER_NT_WORKSTATION;
					}
				}
				else
				{
					string msg = string.Format("FormatMessage not supported on current operating system ({0}).", Environment.OSVersion.ToString());

					throw new System.SystemException(msg);
				}
                return true;
			}
		}
	}
}
