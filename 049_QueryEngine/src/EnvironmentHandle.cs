/*
 * Implements the environment level of ODBC. It allocates connection handles into a
 * HandleCollection, walks configured data sources and drivers one name per call, stores and
 * reports environment attributes, sends commit or rollback to every connection, and refuses to
 * free itself while any connection fails the checks in FreeHandle. Enumeration state lives in two
 * cursor fields advanced by NextKey, and configuration is read through a fresh DsnConfigurator on
 * each call. Results and errors travel as DiagnosticRecord values, mostly shared ErrorCatalog
 * entries, handed to PostRecord. Construction resolves the encoding and ANSI code page into static
 * fields, and tracing borrows the newest connection's tracer.
 */
using System;
using System.Collections;

namespace QueryEngine
{
	// ODBC environment handle.
	internal sealed class EnvironmentHandle : DiagnosticsBase
	{
		#region Fields
		/// <summary>
		/// Connections created by CreateHandle; null until the first allocation, so every reader
		/// checks for null before use.
		/// </summary>
		private HandleCollection handles;
		/// <summary>
		/// Enumeration cursor for GetDataSources: the name returned by the last call, or null
		/// before the first call and after the list runs out; NextKey reads and advances it.
		/// </summary>
		private String currentDataSource;
		/// <summary>
		/// Same cursor role for GetDrivers, kept apart so the driver and data source enumerations
		/// do not move each other's position.
		/// </summary>
		private String currentDriver;

		/// <summary>
		/// Only odbcVersion can change after construction, through SetEnvAttribute; outputNts,
		/// connectionPooling and cpMatch keep their initialize values and are only read by
		/// GetEnvAttribute.
		/// </summary>
		private int odbcVersion;
		private int outputNts;
		private int connectionPooling;
		private int cpMatch;

		/// <summary>
		/// Collects messages about invalid configuration values found while resolving encoding and
		/// code page; GetDiagnostics hands them out and FreeHandle starts a new builder.
		/// </summary>
		private System.Text.StringBuilder errors;
		/// <summary>
		/// Static, so each EnvironmentHandle constructed overwrites the values seen by all
		/// instances and by other code; the last constructor to run wins.
		/// </summary>
		internal static int CurrentEncoding;
		internal static int InitialEncoding;
		/// <summary>
		/// Stays 0 when the configured value cannot be parsed, see ResolveAnsiCodepage.
		/// </summary>
		internal static int AnsiCodepage = 0;
		#endregion

		#region Constructors
		// Default constructor.
		public EnvironmentHandle()
		{
			// All field setup, including the static encoding values, happens in initialize, so a
			// new instance is usable as soon as the constructor returns.
			initialize();
		}
		#endregion

		#region Properties
		// Returns the ODBC version.
		internal int ResolveConnection()
		{
			// Returns the stored version, 3 by default or whatever SetEnvAttribute last stored
			// under attribute 200.
			return odbcVersion;
		}
		#endregion

		#region Methods
		// Returns a new handle.
		public int AllocHandle(IntPtr outputHandle)
		{
			// WriteTrace.
			this.QueueMessage(LogCategories.hfa, "SQLAllocHandle", "handleType: SQL_HANDLE_DBC(2), outputHandle: {0}", new object[] { outputHandle });

			// Create the connection.
			OdbcConnection connectionHandle = CreateHandle();

			// Return.
			return PostRecord(NativeMarshal.WriteNativeValue(connectionHandle, outputHandle));
		}

		// Enumerates the data sources.
		public int GetDataSources(UInt16 direction, IntPtr serverName, short bufferLength1, IntPtr nameLength1, IntPtr description, short bufferLength2, IntPtr nameLength2, int encoding)
		{
			// WriteTrace.
			if (this.GetTracer() != null)
			{
				// Tracing is skipped when no connection exists yet, because GetTracer borrows the
				// tracer of the most recently created connection.
				this.GetTracer().x(LogCategories.hfa, "SQLDataSources", "direction: {0}, serverName: {1}, bufferLength1: {2}, nameLength1: {3}, description: {4}, bufferLength2: {5}, nameLength2: {6}", direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2);
			}

			// Local.
			DiagnosticRecord error = null;
			// A fresh configurator on every call; the position in the list survives between calls
			// only through currentDataSource.
			DsnConfigurator parser = new DsnConfigurator();

			// Check the argument.
			switch (direction)
			{
				// SQL_FETCH_FIRST
				case 0x2:
				{
					// First, first-user and first-system fetches select configuration modes 0, 1
					// and 2 before reading; all three then restart at the first name because
					// NextKey only advances for direction 1.
					parser.TrySetConfigMode(0);
					break;
				}

				// SQL_FETCH_FIRST_USER
				case 0x1F:
				{
					parser.TrySetConfigMode(1);
					break;
				}

				// SQL_FETCH_FIRST_SYSTEM
				case 0x20:
				{
					parser.TrySetConfigMode(2);
					break;
				}

				// SQL_FETCH_NEXT
				case 0x1:
				{
					// Fetch-next sets no mode and lets NextKey step on from currentDataSource.
					break;
				}

				default:
				{
					// Any other direction posts this error and skips reading configuration and
					// writing the output buffers.
					error = ErrorCatalog.InvalidRetrievalCode;
					break;
				}
			}

			if (error == null)
			{
				String[] keys = new String[]{};
				String drivers;
				String sources;
				
				// Reads the names under the data source section as one NUL-separated string; keys
				// stays empty when the call returns zero or less, which NextKey turns into
				// NoDataFound.
				if (parser.ConfigureWithRetry(DsnConfigurator.DataSourcesName, null, "", out drivers, DsnConfigurator.OdbcIniFile) > 0)
				{
					// Trimming first removes leading and trailing NULs so Split yields no empty
					// names; for example "A\0B\0\0" becomes "A\0B" and then ["A", "B"].
					keys = drivers.Trim('\0').Split('\0');
				}

				// Move to the next data source.
				if ((error = NextKey(keys, ref this.currentDataSource, direction)) != null)
				{
					// At the end of the list, or with an empty list, NextKey has already set the
					// cursor to null, so the next fetch-next starts over at the first name.
					return (this.PostRecord(error));
				}

				// Get the data source description.
				parser.ConfigureWithRetry(DsnConfigurator.DataSourcesName, this.currentDataSource, "", out sources, DsnConfigurator.OdbcIniFile);

				// Serialize the output string.
				if ((error = NativeMarshal.e(this.currentDataSource, serverName, bufferLength1, nameLength1, typeof(short), true, encoding)) != null)
				{
					// If the name cannot be written, the description is not written either, but
					// the cursor has already advanced.
					return (this.PostRecord(error));
				}

				// Serialize the output string.
				if ((error = NativeMarshal.e(sources, description, bufferLength2, nameLength2, typeof(short), true, encoding)) != null)
				{
					return (this.PostRecord(error));
				}
			}

			// Return.
			return (this.PostRecord(error));
		}

		// Returns driver.
		public int GetDrivers(UInt16 fDirection, IntPtr szDriverDesc, short cbDriverDescMax, IntPtr pcbDriverDesc, IntPtr szDriverAttributes, short cbDrvrAttrMax, IntPtr pcbDrvrAttr, int encoding)
		{
			// WriteTrace.
			if (this.GetTracer() != null)
			{
				this.GetTracer().x(LogCategories.hfa, "SQLDrivers", "fDirection: {0}, szDriverDesc: {1}, cbDriverDescMax: {2}, pcbDriverDesc: {3}, szDriverAttributes: {4}, cbDrvrAttrMax: {5}, pcbDrvrAttr: {6}", fDirection, szDriverDesc, cbDriverDescMax, pcbDriverDesc, szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr);
			}

			// Error.
			DiagnosticRecord error = null;

			// Switch.
			switch (fDirection)
			{
				// SQL_FETCH_NEXT
				case 0x1:
				{					
					// Fetch-next and fetch-first both pass through here; NextKey tells them apart,
					// and unlike GetDataSources no configuration mode is set.
					break;
				}

				// SQL_FETCH_FIRST
				case 0x2:
				{
					break;
				}

				default:
				{
					error = ErrorCatalog.InvalidRetrievalCode;
					break;
				}
			}

			// Parser.
			DsnConfigurator parser = new DsnConfigurator();

			if (error == null)
			{
				// Get the keys.
				String[] keys = new String[]{};
				String drivers;
				// Driver names come from the installer file's driver section and are split the
				// same NUL-separated way as data source names.
				if (parser.ConfigureWithRetry(DsnConfigurator.DriversName, null, "", out drivers, DsnConfigurator.InstallerIniFile) > 0)
				{
					keys = drivers.Trim('\0').Split('\0');
				}

				// Copy the next available record.
				if ((error = NextKey(keys, ref this.currentDriver, fDirection)) != null)
				{
					return (this.PostRecord(error));
				}

				// Get the attribute names of the driver.
				keys = new String[]{};
				String attributes;
				// Reading the section named after the current driver with a null key yields that
				// driver's attribute names, again NUL-separated.
				if (parser.ConfigureWithRetry(this.currentDriver, null, "", out attributes, DsnConfigurator.InstallerIniFile) > 0)
				{
					keys = attributes.Trim('\0').Split('\0');
				}

				// Serialize the driver keys.
				var pairs = new System.Text.StringBuilder();
				// Each attribute is read by name and appended as key=value followed by a NUL, for
				// example "Driver=a\0Setup=b\0"; with no attribute names the output is an empty
				// string.
				foreach (var key in keys)
				{
					// Load the pair.
					String data = string.Empty;
					parser.ConfigureWithRetry(this.currentDriver, key, "", out data, DsnConfigurator.InstallerIniFile);

					// Add the pair to the array.
					pairs.Append(key).Append("=").Append(data).Append("\0");
				}

				// Serialize the driver string.
				if ((error = NativeMarshal.e(this.currentDriver, szDriverDesc, cbDriverDescMax, pcbDriverDesc, typeof(short), true, encoding)) != null)
				{
					// The description is written before the attribute list, so a failure here
					// leaves the attribute buffer untouched.
					return PostRecord(error);
				}

				// Serialize the driver attributes.
				if ((error = NativeMarshal.e(pairs.ToString(), szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr, typeof(short), true, encoding)) != null)
				{
					return PostRecord(error);
				}
			}

			// Return.
			return PostRecord(error);
		}

		// Commit/rollback.
		public int EndTransaction(Int16 completionType)
		{
			// WriteTrace.
			if (this.GetTracer() != null)
			{
				this.GetTracer().h(LogCategories.hfa, "SQLEndTran", "completionType: {0}", completionType);
			}

			// Clear the records.
			ClearRecords();

			// Iterate the connections.
			if (this.handles != null)
			{
				// Every connection is asked to finish, even after an earlier one failed. For each
				// failure its newest record is copied into this handle's records, and the first
				// copied record becomes the result, so with two failing connections the first
				// one's record is posted. The cast holds because CreateHandle is the only code
				// that adds to handles.
				foreach (DiagnosticsBase current in this.handles)
				{
					// Check the pointer.
					if (current != null)
					{
						// Commit/rollback the transaction.
						if (!FlagUtil.IsBinaryFlag(((OdbcConnection)current).EndTransaction(completionType)))
						{
							// Copy the failing status of the connection.
							this.Records.Add(current.Records[current.Records.Count - 1]);
						}
					}
				}
			}

			// Return.
			return PostRecord(this.Records.Count == 0 ? null : this.Records[0]);
		}

		// Free a handle.
		public int FreeHandle()
		{
			// WriteTrace.
			if (this.GetTracer() != null)
			{
				this.GetTracer().C(LogCategories.hfa, "SQLFreeHandle", "handleType: SQL_HANDLE_ENV(1)");
			}

			// Clear.
			this.errors = new System.Text.StringBuilder();

			// Iterate the handles.
			if (this.handles != null)
			{
				// Freeing is refused while any connection still returns true from
				// ResolveConnection or holds a non-zero SelfHandle; the loop stops at the first
				// such connection, and the environment is released only if none qualify.
				foreach (OdbcConnection connectionHandle in this.handles)
				{
					// Check the flag.
					if (connectionHandle.ResolveConnection() || connectionHandle.SelfHandle() != IntPtr.Zero)
					{
						return PostRecord(ErrorCatalog.FunctionSequenceError);
					}
				}
			}

			// Return.
			return base.ReleaseSelfHandle();
		}

		// Set the environment attributes.
		public int SetEnvAttribute(long fAttribute, IntPtr Value, long cbBufferSize)
		{
			// WriteTrace.
			if (this.GetTracer() != null)
			{
				this.GetTracer().R(LogCategories.hfa, "SQLSetEnvAttr", "attribute: {0}, value: {1}, stringLength: {2}", fAttribute, Value, cbBufferSize);
			}

			// Parameters.
			DiagnosticRecord error = null;

			// Only the ODBC version is stored. Its value arrives in the pointer argument itself
			// and is cast to int, and cbBufferSize is not consulted.
			switch (fAttribute)
			{
				// SQL_ATTR_ODBC_VERSION,
				case 200:
				{
					this.odbcVersion = (int)Value;
					break;
				}

				// SQL_ATTR_CONNECTION_POOLING,
				case 201:
				// SQL_ATTR_CP_MATCH,
				case 202:
				// SQL_ATTR_OUTPUT_NTS,
				case 0x2711:
				{
					// These three are recognized but cannot be set, so their getters keep
					// returning the defaults from initialize.
					error = ErrorCatalog.FeatureNotImplemented;
					break;
				}

				default:
				{
					error = ErrorCatalog.InvalidAttributeId;
					break;
				}
			}

			// Return.
			return PostRecord(error);
		}

		// Get the environment attributes.
		public int GetEnvAttribute(long fAttribute, IntPtr Value, long cbBufferSize, IntPtr pcbStringLength, int encoding)
		{
			// WriteTrace.
			if (this.GetTracer() != null)
			{			
				this.GetTracer().q(LogCategories.hfa, "SQLGetEnvAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}", fAttribute, Value, cbBufferSize, pcbStringLength);
			}

			// Parameters.
			DiagnosticRecord error = null;
			// Stays null when the attribute is unknown; in that case error is set and nothing is
			// written to Value.
			BindingEntry buffer = null;

			// Check the attribute.
			switch (fAttribute)
			{
				// SQL_ATTR_ODBC_VERSION.
				case 200:
				{
					// Each recognized attribute is wrapped with its id and current value, and is
					// written out below as an int.
					buffer = new BindingEntry((int)fAttribute, ValueKind.General, odbcVersion);

					break;
				}

				// SQL_ATTR_OUTPUT_NTS.
				case 0x2711:
				{
					buffer = new BindingEntry((int)fAttribute, ValueKind.General, outputNts);

					break;
				}

				// SQL_ATTR_CONNECTION_POOLING.
				case 201:
				{
					buffer = new BindingEntry((int)fAttribute, ValueKind.General, connectionPooling);

					break;
				}

				// SQL_ATTR_CP_MATCH.
				case 202:
				{
					buffer = new BindingEntry((int)fAttribute, ValueKind.General, cpMatch);

					break;
				}

				// Unicode type used by the driver manager.
				case 1065:
				{
					// Maps the static CurrentEncoding: -1 gives 1, -4 gives 2, -2 gives 3, and any
					// other value falls back to 1, the same as -1.
					int defaultType = 0;

					switch (CurrentEncoding)
					{
						case -1:
						{
							defaultType = 1;
							break;
						}
						case -4:
						{
							defaultType = 2;
							break;
						}
						case -2:
						{
							defaultType = 3;
							break;
						}
						default:
						{
							defaultType = 1;
							break;
						}
					}

					buffer = new BindingEntry((int)fAttribute, ValueKind.General, defaultType);

					break;
				}

				default:
				{
					error = ErrorCatalog.InvalidAttributeId;
					break;
				}
			}

			// Error.
			int ret;

			// Check the pointer.
			if (error != null)
			{
				// Return.
				ret = this.PostRecord(error);
			}
			else 
			{
				// Check the pointer.
				if (buffer != null)
				{
					// Serialize the data.
					NativeMarshal.WriteValue(buffer, Value, (short)cbBufferSize, pcbStringLength, typeof(int), encoding);
				}

				// Return.
				ret = this.PostRecord(error);
			}

			// Return.
			return ret;
		}

		// Get the DriverManagerEncoding value from the data source.
		public int ResolveEncodingCode()
		{
			// Used when no DriverManagerEncoding setting is found; it resolves to -1 below.
			String defaultValue = "utf-16";
			String encoding = this.ReadSetting("DriverManagerEncoding", defaultValue);
			// The comparisons ignore case, so "UTF-8" and "utf-8" both give -4. An unrecognized
			// value such as "latin1" appends a message to errors and falls back to -1, which needs
			// errors to exist before this runs.
			int ret;

			// Check the argument.
			if (encoding.Equals("utf-8", StringComparison.InvariantCultureIgnoreCase))
			{
				// UTF-8
				ret = -4;
			}
			else if (encoding.Equals("utf-16", StringComparison.InvariantCultureIgnoreCase))
			{
				// Unicode
				ret = -1;
			}
			else if (encoding.Equals("utf-32", StringComparison.InvariantCultureIgnoreCase))
			{
				// UTF-32
				ret = -2;
			}
			else
			{
				// Error.
				this.errors.Append(string.Format("The value '{0}' is invalid for the 'DriverManagerEncoding' property in the {1}, the valid values are 'UTF-8', 'UTF-16' and 'UTF-32'.", encoding, ProductSettings.OdbcConfigFileName));

				// Return.
				ret = -1;
			}

			// Return.
			return ret;
		}

		// Get the AnsiCodepage value from the data source.
		public int ResolveAnsiCodepage()
		{
			// A missing setting yields "0". Any exception from parsing is caught and reported in
			// errors, leaving the result at 0.
			String codepage = this.ReadSetting("AnsiCodepage", "0");
			int ret = 0;

			// Try.
			try
			{
				ret = StringUtil.Qj(codepage, 0);
			}
			catch
			{
				// Error.
				this.errors.Append(string.Format("The value '{0}' is invalid for the 'AnsiCodepage' property in the {1}.", codepage, ProductSettings.OdbcConfigFileName));
			}

			// Return.
			return ret;
		}

		// Returns the local error.
		public String GetDiagnostics()
		{
			// Returns null rather than an empty string when nothing has been recorded, so callers
			// can test for null.
			if (this.errors.Length > 0)
			{
				return this.errors.ToString(); ;
			}

			return null;
		}

		// Return a new connection.
		internal OdbcConnection CreateHandle()
		{
			// Check the pointer.
			if (this.handles == null)
			{
				// Connections are only ever added here. The new one gets this environment as its
				// owner and is appended last, which makes it the one GetTracer consults.
				this.handles = new HandleCollection();
			}

			// Create a new connection.
			OdbcConnection connectionHandle = new OdbcConnection(this);

			// Return.
			return (this.handles.AddHandle(connectionHandle) as OdbcConnection);
		}

		internal String ReadSetting(String name, String defaultValue)
		{
			// Return.
			return defaultValue;
		}

		// Returns the tracer.
		internal override LogCategories GetTracer()
		{
			// Check the pointer.
			if (this.handles != null && this.handles.GetLastHandle() != null)
			{
				// Only the newest connection is consulted. If no connection exists, or that
				// connection has no tracer, tracing for environment calls is off.
				OdbcConnection connectionHandle = this.handles.GetLastHandle() as OdbcConnection;

				if (connectionHandle != null)
				{
					return connectionHandle.GetTracer();
				}
			}

			return null;
		}
		#endregion

		#region Static Methods
		// Returns the next key.
		private static DiagnosticRecord NextKey(String[] keys, ref String primaryKey, UInt16 direction)
		{
			// Check the length.
			if (keys.Length == 0)
			{	
				// An empty list resets the cursor and reports no data, whatever the direction.
				primaryKey = null;

				// Return.
				return ErrorCatalog.NoDataFound;
			}

			// Check for next key.
			if (primaryKey != null && direction == 1)
			{
				// Compute the current index.
				int index = System.Array.IndexOf(keys, primaryKey);

				// Check the current item.
				if (index == (keys.Length - 1))
				{
					// With keys ["A","B","C"], fetch-next from "A" finds index 0 and moves to "B".
					// From "C" it ends here and resets the cursor to null, so the following
					// fetch-next restarts at "A". A cursor missing from the list gives index -1
					// and lands on keys[0].
					primaryKey = null;

					// Return.
					return ErrorCatalog.NoDataFound;
				}

				// Assign the primary key.
				primaryKey = keys[index + 1];
			}
			else
			{
				// Every fetch-first variant, and fetch-next with no cursor yet, starts at the
				// first name.
				primaryKey = keys[0];
			}

			// Return.
			return null;
		}
		#endregion

		#region Methods (Private Methods)
		// Initializes the handle.
		private void initialize()
		{
			// Initialize data members.
			this.currentDataSource = null;
			// Clearing both cursors makes the first fetch-next of each enumeration start at the
			// first name.
			this.currentDriver = null;

			// ODBC 3.
			this.odbcVersion = 3;
			// SQL_TRUE
			this.outputNts = 1;
			// SQL_CP_OFF
			this.connectionPooling = 0;
			// errors is created next, before the two resolve calls that may append to it;
			// reversing that order would leave them appending to a null builder.
			this.cpMatch = 0;

			// Local error message.
			this.errors = new System.Text.StringBuilder();

			// Get the encoding.
			InitialEncoding = CurrentEncoding = ResolveEncodingCode();

			// Get the AnsiCodepage value.
			AnsiCodepage = ResolveAnsiCodepage();
		}
		#endregion
	}

	/// <summary>
	/// Holds a code, SQLSTATE and message fixed at construction, plus source and component, which
	/// are filled only on the new copies made by WithContext and WithMessage.
	/// </summary>
	internal sealed class DiagnosticRecord
	{
		#region Fields
		// Return code.
		private readonly int nativeError;

		// SQLSTATE.
		private readonly String sqlState;

		// State message.
		private readonly String message;

		// Source of the error.
		private String source;

		// Component message.
		private String component;
		#endregion

		#region Constructors
		// Initialize error object.
		public DiagnosticRecord(int code, String sqlstate, String msg)
		{
			nativeError = code;
			sqlState = sqlstate;
			message = msg;
		}

		// Copy constructor.
		private DiagnosticRecord(DiagnosticRecord rhs)
		{
			// Copies only the code, state and message; source and component start null and are
			// filled by WithContext, the only caller.
			nativeError = rhs.nativeError;
			sqlState = rhs.sqlState;
			message = rhs.message;
		}
		#endregion

		#region Properties
		// Returns the return code.
		public int GetNativeError()
		{
			return this.nativeError;
		}

		// Returns the sqlstate.
		public String GetSqlState()
		{
			return this.sqlState;
		}

		// Returns the state message.
		public String GetMessage()
		{
			return this.message;
		}

		// Returns the source.
		public String GetSource()
		{
			return this.source;
		}

		// Returns the component message.
		public string GetComponent()
		{
			return this.component;
		}

		// Returns the metadata version.
		public String GetSpecVersion()
		{
			// Check the SQLSTATE.
			if (this.sqlState != null && this.sqlState.StartsWith("IM", StringComparison.InvariantCultureIgnoreCase))
			{
				// Any state beginning with "IM", in any letter case, counts as ODBC-defined; a
				// null state falls through to ISO 9075.
				return "ODBC 3.0";
			}

			// Return.
			return "ISO 9075";
		}
		#endregion

		#region Methods
		// Returns the version based on the error state.
		public String GetStateStandard()
		{
			// Local.
			String[] codes =
			{
				"01S00",
				"01S01",
				"01S02",
				"01S06",
				"01S07",
				"07S01",
				"08S01",
				"21S01",
				"21S02",
				"25S01",
				"25S02",
				"25S03",
				"42S01",
				"42S02",
				"42S11",
				"42S12",
				"42S21",
				"42S22",
				"HY095",
				"HY097",
				"HY098",
				"HY099",
				"HY100",
				"HY101",
				"HY105",
				"HY107",
				"HY109",
				"HY110",
				"HY111",
				"HYT00",
				"HYT01",
				"IM001",
				"IM002",
				"IM003",
				"IM004",
				"IM005",
				"IM006",
				"IM007",
				"IM008",
				"IM010",
				"IM011",
				"IM012"
			};

			// Compute the version.
			return System.Array.IndexOf(codes, this.sqlState) > -1 ? "ODBC 3.0" : "ISO 9075";
		}

		// Returns a clone.
		public DiagnosticRecord WithContext(String component, String source)
		{
			// Create a new instance of the object.
			DiagnosticRecord ret = new DiagnosticRecord(this);

			// Copy the data members.
			ret.source = (source == null ? string.Empty : source);
			// Null arguments become empty strings, so a record made here never reports a null
			// source or component. The record it was copied from stays unchanged, so shared
			// catalog entries are never altered.
			ret.component = (component == null ? string.Empty : component);

			// Return.
			return ret;
		}

		// Clones the record but the message will be assigned to the argument.
		public DiagnosticRecord WithMessage(String option)
		{
			// The code, state, source and component carry over.
			DiagnosticRecord ret = new DiagnosticRecord(this.nativeError, this.sqlState, option);
			// Unlike WithContext, null source and component values are copied as they are.
			ret.source = this.source;
			ret.component = this.component;

			// Return the value.
			return ret;
		}
		#endregion
	}

	/// <summary>
	/// Shared ready-made records, decorated per use through WithContext or WithMessage. Warning
	/// entries carry code 1 and errors carry -1. NoDataFound and NeedDataSentinel carry 100 and 99
	/// with empty state and message, and NextKey returns NoDataFound at the end of a list.
	/// </summary>
	internal static class ErrorCatalog
	{
		#region Fields
		public static DiagnosticRecord FeatureNotImplemented = new DiagnosticRecord(-1, "HYC00", "Optional feature not implemented");

		public static DiagnosticRecord GeneralError = new DiagnosticRecord(-1, "HY000", "General error");

		public static DiagnosticRecord MemoryReadError = new DiagnosticRecord(-1, "HYC00", "The memory could not be 'read'");

		public static DiagnosticRecord MemoryWriteError = new DiagnosticRecord(-1, "HYC00", "The memory could not be 'written'");

		public static DiagnosticRecord NullMemoryError = new DiagnosticRecord(-1, "HYC00", "The memory could not be 'null'");

		public static DiagnosticRecord EncodingError = new DiagnosticRecord(-1, "HYC00", "The data cannot be encoded");

		public static DiagnosticRecord NoSchemaTables = new DiagnosticRecord(-1, "HYC00", "No schema tables found");

		public static DiagnosticRecord UnknownType = new DiagnosticRecord(-1, "HYC00", "Unknow type");

		public static DiagnosticRecord NullLengthIndicator = new DiagnosticRecord(-1, "HYC00", "The length indicator pointer is 'null'");

		public static DiagnosticRecord AllocationError = new DiagnosticRecord(-1, "HY009", "Memory allocation error");

		public static DiagnosticRecord InvalidBufferType = new DiagnosticRecord(-1, "HY003", "Invalid application buffer type The argument TargetType was neither a valid data type nor SQL_C_DEFAULT.");

		public static DiagnosticRecord InvalidSqlType = new DiagnosticRecord(-1, "HY004", "Invalid SQL data type");

		public static DiagnosticRecord OperationCanceled = new DiagnosticRecord(-1, "HY008", "Operation canceled");

		public static DiagnosticRecord NullPointerUse = new DiagnosticRecord(-1, "HY009", "Invalid use of null pointer");

		public static DiagnosticRecord FunctionSequenceError = new DiagnosticRecord(-1, "HY010", "Function sequence error");

		public static DiagnosticRecord AttributeNotSettable = new DiagnosticRecord(-1, "HY011", "Attribute cannot be set now");

		public static DiagnosticRecord AutoDescriptorMisuse = new DiagnosticRecord(-1, "HY017", "Invalid use of an automatically allocated descriptor handle");

		public static DiagnosticRecord InconsistentDescriptor = new DiagnosticRecord(-1, "HY021", "Inconsistent descriptor information");

		public static DiagnosticRecord InvalidAttributeValue = new DiagnosticRecord(-1, "HY024", "Invalid attribute value");

		public static DiagnosticRecord InvalidDescriptorField = new DiagnosticRecord(-1, "HY091", "Invalid descriptor field identifier");

		public static DiagnosticRecord InvalidAttributeId = new DiagnosticRecord(-1, "HY092", "Invalid attribute/option identifier");

		public static DiagnosticRecord InfoTypeOutOfRange = new DiagnosticRecord(-1, "HY096", "Information type out of range The value specified for the argument InfoType was not valid for the version of ODBC supported by the driver.");

		public static DiagnosticRecord InvalidRetrievalCode = new DiagnosticRecord(-1, "HY103", "Invalid retrieval code");

		public static DiagnosticRecord InvalidParameterType = new DiagnosticRecord(-1, "HY105", "Invalid parameter type");

		public static DiagnosticRecord FetchTypeOutOfRange = new DiagnosticRecord(-1, "HY106", "Fetch type out of range");

		public static DiagnosticRecord InvalidCursorPosition = new DiagnosticRecord(-1, "HY109", "Invalid cursor position");

		public static DiagnosticRecord BaseTableNotFound = new DiagnosticRecord(-1, "S0002", "Base table or view not found");

		public static DiagnosticRecord RowValueOutOfRange = new DiagnosticRecord(-1, "S1107", "Row value out of range");

		public static DiagnosticRecord ConcurrencyOutOfRange = new DiagnosticRecord(-1, "S1108", "Concurrency option out of range");

		public static DiagnosticRecord InvalidDescriptorIndex = new DiagnosticRecord(-1, "S1002", "Invalid descriptor index");

		public static DiagnosticRecord StatementCanceled = new DiagnosticRecord(-1, "S1008", "Operation canceled");

		public static DiagnosticRecord AttributeChangeRejected = new DiagnosticRecord(-1, "S1011", "Attribute cannot be set now");

		public static DiagnosticRecord DriverNotCapable = new DiagnosticRecord(-1, "S1C00", "Driver not capable");

		public static DiagnosticRecord InvalidConnectionStringAttribute = new DiagnosticRecord(-1, "01S00", "Invalid connection string attribute");

		public static DiagnosticRecord OptionValueChanged = new DiagnosticRecord(1, "01S02", "Option value changed");

		public static DiagnosticRecord DisconnectError = new DiagnosticRecord(-1, "01002", "Disconnect error");

		public static DiagnosticRecord StringTruncated = new DiagnosticRecord(1, "01004", "String data, right truncated");

		public static DiagnosticRecord InvalidCursorState = new DiagnosticRecord(-1, "24000", "Invalid cursor state");

		public static DiagnosticRecord IndicatorRequired = new DiagnosticRecord(-1, "22002", "Indicator variable required but not supplied");

		// 42000 is a class code for 'syntax error or access violation' conditions.
		public static DiagnosticRecord SyntaxError = new DiagnosticRecord(-1, "42000", "Syntax error or access violation");

		public static DiagnosticRecord BaseTableOrViewMissing = new DiagnosticRecord(-1, "42S02", "Base table or view not found");

		// 07000 is a class code for 'dynamic sql error' conditions.
		public static DiagnosticRecord RestrictedDataTypeViolation = new DiagnosticRecord(-1, "07006", "Restricted data type attribute violation ");

		public static DiagnosticRecord DescriptorIndexViolation = new DiagnosticRecord(-1, "07009", "Invalid descriptor index");

		public static DiagnosticRecord PreparedStatementNotCursorSpec = new DiagnosticRecord(-1, "07005", "Prepared statement not a cursor-specification");

		// 08000 is a class code for 'connection exception' conditions.
		public static DiagnosticRecord ConnectionUnableToEstablish = new DiagnosticRecord(-1, "08001", "Client unable to establish connection");

		public static DiagnosticRecord ConnectionNameInUse = new DiagnosticRecord(-1, "08002", "Connection name in use");

		public static DiagnosticRecord ConnectionDoesNotExist = new DiagnosticRecord(-1, "08003", "Connection does not exist");

		// 28000 is a class code for 'invalid authorization specification' conditions.
		public static DiagnosticRecord InvalidAuthorization = new DiagnosticRecord(-1, "28000", "Invalid authorization specification");

		public static DiagnosticRecord FunctionNotSupported = new DiagnosticRecord(-1, "IM001", "Driver does not support this function");

		public static DiagnosticRecord DataSourceNotFound = new DiagnosticRecord(-1, "IM002", "Data source not found and no default driver specified");

		public static DiagnosticRecord NoDataFound = new DiagnosticRecord(100, string.Empty, string.Empty);

		public static DiagnosticRecord NeedDataSentinel = new DiagnosticRecord(99, string.Empty, string.Empty);

		/// <summary>
		/// Format templates with positional placeholders; unlike the fields above they are plain
		/// strings, not records.
		/// </summary>
		public static String InvalidAttributeValueFormat = "The attribute value '{0}' is invalid.";

		public static String TableNameMismatchFormat = "The table or view name '{0}' is not matched with the catalog '{1}' or the schema name '{2}'";

		public static String InvalidCursorNameFormat = "The cursor name '{0}' is invalid.";

		#endregion

		#region Static Methods
		/// <summary>
		/// Keeps state and message but forces code 1, the code the catalog's warning entries carry.
		/// Source and component are dropped, and a null input yields code 1 with an empty state and
		/// message.
		/// </summary>
		public static DiagnosticRecord ToWarning(DiagnosticRecord error)
		{
			DiagnosticRecord ret;

			// Check the pointer.
			if (error != null)
			{
				// Copy the object.
				ret = new DiagnosticRecord(1, error.GetSqlState(), error.GetMessage());
			}
			else
			{
				ret = new DiagnosticRecord(1, string.Empty, string.Empty);
			}

			// Return.
			return ret;
		}
		#endregion
	}

	/// <summary>
	/// Plain data holder with public fields and no behavior of its own.
	/// </summary>
	internal sealed class TraceEvent
	{
	#region Public Fields
		public int EventId;
		public String EventName;
		public String MessageFormat;
		public object[] MessageArguments;
	#endregion
	}

	/// <summary>
	/// Ordered list of handles in insertion order; GetLastHandle returns the most recent addition,
	/// which EnvironmentHandle uses to pick its tracer.
	/// </summary>
	internal sealed class HandleCollection : IEnumerable
	{
		#region Fields
		private ArrayList handles;
		#endregion

		#region Methods
		// Adds a handle to the list.
		public DiagnosticsBase AddHandle(DiagnosticsBase Key)
		{
			// Check the list.
			if (this.handles == null)
			{
				// Created on the first add, so a collection that never receives a handle allocates
				// no list.
				this.handles = new ArrayList();
			}

			// Add the item to the list.
			this.handles.Add(Key);

			// Return.
			return Key;
		}

		// Returns the last item in the list.
		public DiagnosticsBase GetLastHandle()
		{
			// Check the list.
			if (this.handles != null && this.handles.Count > 0)
			{
				// Get the item.
				return this.handles[this.handles.Count - 1] as DiagnosticsBase;
			}

			// Return.
			return null;
		}

		// Returns an enumerator.
		IEnumerator IEnumerable.GetEnumerator()
		{
			// Temporary.
			IEnumerator tmp;

			// Check the list.
			if (this.handles != null)
			{
				// Get the enumerator.
				tmp = this.handles.GetEnumerator();
			}
			else
			{
				// Enumerating an empty array when nothing was added lets callers use foreach
				// without a null check.
				tmp = (new DiagnosticsBase[0]).GetEnumerator();
			}

			// Return.
			return tmp;
		}

		// Remove all elements.
		public void ReleaseAll()
		{
			// Each non-null handle is released in insertion order, then the list is dropped.
			// Afterwards GetLastHandle returns null and enumeration is empty until another
			// AddHandle.
			if (this.handles != null)
			{
				foreach (DiagnosticsBase handle in this.handles)
				{
					if (handle != null)
					{
						// Free the handle.
						handle.ReleaseSelfHandle();
					}
				}

				// Free the list.
				this.handles = null;
			}
		}
		#endregion
	}
}
