/*
 * Serves environment-level ODBC calls. AllocHandle creates and registers child connections.
 * DataSources and Drivers walk NUL-separated name lists read through OdbcIniStore and keep a
 * cursor between calls. The attribute calls read and write a few integer settings, and
 * FindDiagnosticRoot releases the handle only when no child is still in use. The constructor runs
 * Initialize, which sets defaults and resolves the encoding and codepage into static fields that
 * every instance shares. Invalid settings are collected for GetDiagnostics. Each public call
 * traces through the newest connection and passes its outcome to RecordReturnCode.
 */
namespace DataProviderSettings
{
	using System;
	using System.Text;

	internal sealed class OdbcEnvironment : OdbcHandle
	{
		#region Private Fields

		private const long AttributeOdbcVersion = 200;

		private const long AttributeConnectionPooling = 201;

		private const long AttributeCpMatch = 202;

		private const long AttributeDriverUnicodeType = 1065;

		private const long AttributeOutputNts = 10001;

		/// <summary>
		/// Null until the first AllocHandle. TraceCall writes through its last entry, and
		/// FindDiagnosticRoot scans all entries before releasing.
		/// </summary>
		private HandleList handles;

		/// <summary>
		/// Name returned by the previous DataSources call, or null. MoveToNextEntry reads it to
		/// choose the next name and resets it at the end of the list.
		/// </summary>
		private string currentDataSource;

		/// <summary>
		/// Same cursor role as currentDataSource, for Drivers.
		/// </summary>
		private string currentDriver;

		private int odbcVersion;

		private int outputNts;

		private int connectionPooling;

		private int cpMatch;

		/// <summary>
		/// Collects messages about invalid settings while the encoding and codepage are resolved;
		/// GetDiagnostics hands them out.
		/// </summary>
		private StringBuilder configurationErrors;

		#endregion

		#region Internal Fields

		/// <summary>
		/// Static, so the value resolved by the most recently constructed environment is seen by
		/// every instance. GetEnvAttr maps it to the reported unicode type.
		/// </summary>
		internal static int driverEncoding;

		internal static int initialEncoding;

		internal static int ansiCodepage = 0;

		#endregion

		#region Public Constructors

		public OdbcEnvironment()
		{
			this.Initialize();
		}

		#endregion

		#region Internal Properties

		internal int OdbcVersion
		{
			get { return this.odbcVersion; }
		}

		#endregion

		#region Public Methods

		public int AllocHandle(nint outputHandle)
		{
			// Traced before the child exists, so the trace goes to the previously created
			// connection, or nowhere for the first one.
			TraceCall(OdbcHandle.LogApiCall, "SQLAllocHandle", "handleType: SQL_HANDLE_DBC(2), outputHandle: {0}",
				outputHandle
			);

			DriverConnection connection = this.CreateChildHandle();
			// The connection is registered before HandleInvoker.d runs, so it stays in handles
			// whatever that call returns.
			return this.RecordReturnCode(HandleInvoker.d((OdbcHandle)connection, outputHandle));
		}

		public int DataSources(ushort direction, nint serverName, short serverNameBufferLength, nint serverNameLength,
			nint description, short descriptionBufferLength, nint descriptionLength, int encoding)
		{
			TraceCall(OdbcHandle.LogApiCall, "SQLDataSources", "direction: {0}, serverName: {1}, bufferLength1: {2}, nameLength1: {3}, description: {4}, bufferLength2: {5}, nameLength2: {6}",
				direction, serverName, serverNameBufferLength, serverNameLength, description, descriptionBufferLength, descriptionLength
			);

			DiagnosticRecord error = null;
			// A fresh store per call, so the config mode set below applies only to this
			// enumeration step.
			OdbcIniStore store = new OdbcIniStore();

			// Directions 2, 31 and 32 set config modes 0, 1 and 2 and then restart from the first
			// name. Direction 1 keeps the mode and continues after currentDataSource. Any other
			// direction records InvalidRetrievalCode and reads nothing.
			switch (direction)
			{
				case 2:
					store.SetConfigMode((short)0);
					break;
				case 31:
					store.SetConfigMode((short)1);
					break;
				case 32:
					store.SetConfigMode((short)2);
					break;
				case 1:
					break;
				default:
					error = OdbcErrors.InvalidRetrievalCode;
					break;
			}

			if (error == null)
			{
				string[] names = new string[0];
				string nameList = string.Empty;
				// With a null key the result is handled as a NUL-separated list of names. Trimming
				// the outer NULs before splitting avoids an empty first or last name. An empty
				// section leaves names empty, which MoveToNextEntry turns into NoDataFound.
				if (store.ReadSettingAuto(OdbcIniStore.DataSourcesSection, null, "", out nameList, OdbcIniStore.IniFileName) > 0)
				{
					names = nameList.Trim('\x0').Split('\x0');
				}

				// At an empty or finished list this returns NoDataFound and the cursor is back at
				// null, so the next direction-1 call starts again at the first name.
				if ((error = OdbcEnvironment.MoveToNextEntry(names, ref this.currentDataSource, direction)) != null) { return this.RecordReturnCode(error); }

				string driverDescription = null;
				// The data source name is looked up as a key in the same section to get its driver
				// description.
				store.ReadSettingAuto(OdbcIniStore.DataSourcesSection, this.currentDataSource, "", out driverDescription, OdbcIniStore.IniFileName);

				// Name and description go to HandleInvoker.G with the caller's buffer, its length,
				// the length pointer and the encoding; the first non-null record it returns ends
				// the call.
				if ((error = HandleInvoker.G(this.currentDataSource, serverName, (int)serverNameBufferLength, serverNameLength, typeof(short), true, encoding)) != null) { return this.RecordReturnCode(error); }
				if ((error = HandleInvoker.G(driverDescription, description, (int)descriptionBufferLength, descriptionLength, typeof(short), true, encoding)) != null) { return this.RecordReturnCode(error); }
			}

			return this.RecordReturnCode(error);
		}

		public int Drivers(ushort direction, nint driverDescription, short driverDescriptionMax, nint driverDescriptionLength,
			nint driverAttributes, short driverAttributesMax, nint driverAttributesLength, int encoding)
		{
			TraceCall(OdbcHandle.LogApiCall, "SQLDrivers", "fDirection: {0}, szDriverDesc: {1}, cbDriverDescMax: {2}, pcbDriverDesc: {3}, szDriverAttributes: {4}, cbDrvrAttrMax: {5}, pcbDrvrAttr: {6}",
				direction, driverDescription, driverDescriptionMax, driverDescriptionLength, driverAttributes, driverAttributesMax, driverAttributesLength
			);

			DiagnosticRecord error = null;

			// Only directions 1 and 2 are accepted: 1 continues after currentDriver and 2 restarts
			// from the first driver.
			switch (direction)
			{
				case 1:
				case 2:
					break;
				default:
					error = OdbcErrors.InvalidRetrievalCode;
					break;
			}

			OdbcIniStore store = new OdbcIniStore();
			if (error == null)
			{
				string[] drivers = new string[0];
				string driverList = string.Empty;
				if (store.ReadSettingAuto(OdbcIniStore.DriversSection, null, "", out driverList, OdbcIniStore.DriverIniFileName) > 0)
				{
					drivers = driverList.Trim('\x0').Split('\x0');
				}

				if ((error = OdbcEnvironment.MoveToNextEntry(drivers, ref this.currentDriver, direction)) != null) { return this.RecordReturnCode(error); }

				string[] keys = new string[0];
				string keyList = string.Empty;
				// The chosen driver name serves as a section of the driver file, and its keys come
				// back NUL-separated like the driver list.
				if (store.ReadSettingAuto(this.currentDriver, null, "", out keyList, OdbcIniStore.DriverIniFileName) > 0)
				{
					keys = keyList.Trim('\x0').Split('\x0');
				}

				StringBuilder attributes = new StringBuilder();

				foreach (string key in keys)
				{
					string value = string.Empty;
					store.ReadSettingAuto(this.currentDriver, key, "", out value, OdbcIniStore.DriverIniFileName);

					// Each pair ends with NUL: keys Driver and Setup with values a.dll and b.dll
					// give "Driver=a.dll\0Setup=b.dll\0".
					attributes.Append(key).Append("=").Append(value).Append("\0");
				}

				if ((error = HandleInvoker.G(this.currentDriver, driverDescription, (int)driverDescriptionMax, driverDescriptionLength, typeof(short), true, encoding)) != null) { return this.RecordReturnCode(error); }
				if ((error = HandleInvoker.G(attributes.ToString(), driverAttributes, (int)driverAttributesMax, driverAttributesLength, typeof(short), true, encoding)) != null) { return this.RecordReturnCode(error); }
			}

			return this.RecordReturnCode(error);
		}

		public int EndTransaction(short completionType)
		{
			TraceCall(OdbcHandle.LogApiCall, "SQLEndTran", "completionType: {0}",
				completionType
			);

			// Only clears this handle's diagnostics and reports success; no work is done on any
			// connection.
			base.ClearDiagnostics();
			return this.RecordReturnCode(null);
		}

		/// <summary>
		/// Traced as SQLFreeHandle. Returns FunctionSequenceError while any child reports
		/// IsConnected or a non-zero GcHandle; otherwise the release goes through the base class.
		/// </summary>
		public new int FindDiagnosticRoot()
		{
			TraceCall(OdbcHandle.LogApiCall, "SQLFreeHandle", "handleType: SQL_HANDLE_ENV(1)");

			// Reset before the checks, so earlier configuration messages are gone even when the
			// release is refused, and GetDiagnostics then returns null.
			configurationErrors = new StringBuilder();

			if (handles != null)
			{
				foreach (DriverConnection connection in handles)
				{
					if (connection.IsConnected() || connection.GcHandle() != IntPtr.Zero)
					{
						return this.RecordReturnCode(OdbcErrors.FunctionSequenceError);
					}
				}
			}

			return base.ReleaseHandle();
		}

		public int SetEnvAttr(long attribute, nint value, long stringLength)
		{
			TraceCall(OdbcHandle.LogApiCall, "SQLSetEnvAttr", "attribute: {0}, value: {1}, stringLength: {2}",
				attribute, value, stringLength
			);

			DiagnosticRecord error = null;

			// Only the ODBC version can be set; the pointer-sized value is the number itself, so a
			// value of 3 stores 3. Pooling, pool matching and NTS output return
			// FeatureNotImplemented. Every other identifier, the unicode type included, returns
			// InvalidAttributeIdentifier.
			switch (attribute)
			{
				case AttributeOdbcVersion:
					this.odbcVersion = ((IntPtr)value).ToInt32();
					break;
				case AttributeConnectionPooling:
				case AttributeCpMatch:
				case AttributeOutputNts:
					error = OdbcErrors.FeatureNotImplemented;
					break;
				default:
					error = OdbcErrors.InvalidAttributeIdentifier;
					break;
			}

			return this.RecordReturnCode(error);
		}

		public int GetEnvAttr(long attribute, nint value, long bufferLength, nint stringLength, int encoding)
		{
			TraceCall(OdbcHandle.LogApiCall, "SQLGetEnvAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}",
				attribute, value, bufferLength, stringLength
			);

			DiagnosticRecord error = null;
			ParameterBinding binding = null;
			switch (attribute)
			{
				case AttributeOdbcVersion:
					binding = new ParameterBinding((int)attribute, AttributeKind.Integer, this.odbcVersion);
					break;
				case AttributeOutputNts:
					binding = new ParameterBinding((int)attribute, AttributeKind.Integer, this.outputNts);
					break;
				case AttributeConnectionPooling:
					binding = new ParameterBinding((int)attribute, AttributeKind.Integer, this.connectionPooling);
					break;
				case AttributeCpMatch:
					binding = new ParameterBinding((int)attribute, AttributeKind.Integer, this.cpMatch);
					break;
				// Maps the static driverEncoding to a type: -1 gives 1, -4 gives 2, -2 gives 3 and
				// anything else gives 1. A utf-8 setting makes ClearDiagnostics yield -4, so 2
				// would be reported.
				case AttributeDriverUnicodeType:
					int unicodeType = 0;
					switch (OdbcEnvironment.driverEncoding)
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

					binding = new ParameterBinding((int)attribute, AttributeKind.Integer, unicodeType);
					break;
				default:
					error = OdbcErrors.InvalidAttributeIdentifier;
					break;
			}

			int result;

			if (error != null)
			{
				result = RecordReturnCode(error);
			}
			else
			{
				if (binding != null)
				{
					// bufferLength is narrowed to short before HandleInvoker.d writes the value;
					// that call's result is not examined, so the attribute call reports success.
					HandleInvoker.d(binding, value, (int)((short)bufferLength), stringLength, typeof(int), encoding);
				}

				result = RecordReturnCode(error);
			}

			return result;
		}

		/// <summary>
		/// Resolves the DriverManagerEncoding setting, compared case-insensitively, to an encoding
		/// code: utf-8 gives -4, utf-16 gives -1 and utf-32 gives -2. Any other value is recorded
		/// in configurationErrors and falls back to -1.
		/// </summary>
		public new int ClearDiagnostics()
		{
			const string driverManagerEncodingDefaultValue = "utf-16";
			string driverManagerEncoding = ReadSetting("DriverManagerEncoding", driverManagerEncodingDefaultValue);

			if (driverManagerEncoding.Equals("utf-8", StringComparison.InvariantCultureIgnoreCase))
			{
				return -4;
			}

			if (driverManagerEncoding.Equals("utf-16", StringComparison.InvariantCultureIgnoreCase))
			{
				return -1;
			}

			if (driverManagerEncoding.Equals("utf-32", StringComparison.InvariantCultureIgnoreCase))
			{
				return -2;
			}

			// configurationErrors must exist before this runs; Initialize creates it before
			// calling here.
			configurationErrors.Append(string.Format("The value '{0}' is invalid for the 'DriverManagerEncoding' property in the {1}, the valid values are 'UTF-8', 'UTF-16' and 'UTF-32'.", driverManagerEncoding, AppConstants.G));

			return -1;
		}

		public int ResolveAnsiCodepage()
		{
			const string ansiCodepageDefaultValue = "0";
			string ansiCodepage = ReadSetting("AnsiCodepage", ansiCodepageDefaultValue);

			int intAnsiCodepage = 0;

			try
			{
				// KeywordHelper.nm converts the text; if it throws, the bad value is recorded and
				// the method returns 0.
				intAnsiCodepage = KeywordHelper.nm(ansiCodepage, 0);
			}
			catch
			{
				configurationErrors.Append(string.Format("The value '{0}' is invalid for the 'AnsiCodepage' property in the {1}.", ansiCodepage, AppConstants.G));
			}

			return intAnsiCodepage;
		}

		public string GetDiagnostics()
		{
			// Null rather than an empty string when nothing was recorded.
			return configurationErrors.Length > 0 ? configurationErrors.ToString() : null;
		}

		#endregion

		#region Internal Methods

		internal DriverConnection CreateChildHandle()
		{
			if (handles == null)
			{
				handles = new HandleList();
			}

			// Register returns its argument, so the cast yields the connection just created.
			return handles.Register(new DriverConnection(this)) as DriverConnection;
		}

		internal string ReadSetting(string name, string defaultValue)
		{
			// Returns defaultValue for every name, so the encoding resolves from "utf-16" to -1
			// and the codepage from "0".
			return defaultValue;
		}

		internal void TraceCall(int level, string function, string format, params object[] arguments)
		{
			// Only the newest child connection writes traces, and with no children the call does
			// nothing. The arguments pass through unchanged.
			if (handles != null && handles.LastHandle != null)
			{
				DriverConnection connection = handles.LastHandle as DriverConnection;
				if (connection != null)
				{
					connection.WriteTrace(this, level, function, format, arguments);
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Advances a name cursor. With entries {A, B, C}: direction 1 and current B gives C, and
		/// current C gives null plus NoDataFound. A null current, a name not in the list (IndexOf
		/// -1, so index + 1 is 0) or any other direction gives A. An empty list always gives null
		/// and NoDataFound.
		/// </summary>
		private static DiagnosticRecord MoveToNextEntry(string[] entries, ref string current, ushort direction)
		{
			if (entries.Length == 0)
			{
				current = null;
				return OdbcErrors.NoDataFound;
			}

			if (current != null && direction == 1)
			{
				int index = Array.IndexOf(entries, current);
				if (index == entries.Length - 1)
				{
					current = null;
					return OdbcErrors.NoDataFound;
				}

				current = entries[index + 1];
			}
			else
			{
				current = entries[0];
			}

			return null;
		}

		private void Initialize()
		{
			this.currentDataSource = null;
			this.currentDriver = null;
			// Defaults reported by GetEnvAttr; only the version can later change, through
			// SetEnvAttr.
			this.odbcVersion = 3;
			this.outputNts = 1;
			this.connectionPooling = 0;
			this.cpMatch = 0;

			configurationErrors = new StringBuilder();

			// Must come after configurationErrors is created, since both resolvers append to it.
			// The results overwrite the static fields left by any earlier environment.
			OdbcEnvironment.initialEncoding = OdbcEnvironment.driverEncoding = this.ClearDiagnostics();
			OdbcEnvironment.ansiCodepage = this.ResolveAnsiCodepage();
		}

		#endregion
	}
}
