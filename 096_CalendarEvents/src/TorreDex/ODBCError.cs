/*
 * Defines ODBC-style error records and a container of handles. OdbcError carries a numeric code, a
 * five-character state and a message. OdbcErrors holds shared template instances. Callers get new
 * objects from GetInstance, which adds server and data source names, or from Create, which swaps
 * the message, so the templates stay unchanged. Origin and SubOrigin classify the state by prefix
 * and by a fixed list. Handlers collects handles in push order, exposes the newest as Current, and
 * Free releases them all and resets the collection.
 */
using System;

namespace TorreDex{
	internal sealed class OdbcError
	{
		private int code;
		private string state;
		private string message;
		private string dsn;
		private string serverName;

		public OdbcError(int code, string state, string message)
		{
			this.code = code;
			this.state = state;
			this.message = message;
		}

		/// <summary>
		/// Copies only code, state and message, leaving dsn and serverName null; GetInstance is the
		/// caller that fills them in afterwards.
		/// </summary>
		private OdbcError(OdbcError error)
		{
			this.code = error.code;
			this.state = error.state;
			this.message = error.message;
		}

		public int Code
		{
			get { return code; }
		}
		public string State
		{
			get { return state; }
		}
		public string Message
		{
			get { return message; }
		}
		public string DSN
		{
			get { return dsn; }
		}
		public string ServerName
		{
			get { return serverName; }
		}
		public string Origin
		{
			get
			{
				// A null state falls through to "ISO 9075". The prefix test ignores case, so
				// "im002" also counts as "ODBC 3.0".
				if(state != null && state.StartsWith("IM", StringComparison.InvariantCultureIgnoreCase))
				{
					return "ODBC 3.0";
				}
				else
				{
					return "ISO 9075";
				}
			}
		}
		public string SubOrigin
		{
			get
			{
				// The array is rebuilt on every read of the property.
				string[] subStates ={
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

				// Array.IndexOf needs an exact, case-sensitive match. For example, "08S01" gives
				// "ODBC 3.0", while "08001" or a null state gives "ISO 9075". Origin and SubOrigin
				// can disagree: "IM009" starts with IM but is not listed, so Origin says "ODBC
				// 3.0" and SubOrigin says "ISO 9075".
				return Array.IndexOf(subStates, state) >-1 ? "ODBC 3.0" : "ISO 9075" ;
			}
		}
		/// <summary>
		/// Returns a new object and leaves the receiver untouched. Null names become empty strings,
		/// so DSN and ServerName on the result are never null.
		/// </summary>
		public OdbcError GetInstance(string serverName, string dsn)
		{
			OdbcError odbcError = new OdbcError(this);
			odbcError.dsn = dsn ?? string.Empty;
			odbcError.serverName = serverName ?? string.Empty;
			return odbcError;
		}

		/// <summary>
		/// Keeps this error's code, state, dsn and serverName but replaces the message.
		/// </summary>
		public OdbcError Create(string message)
		{
			OdbcError odbcError = new OdbcError(code, state, message);
			// Carries dsn and serverName over as they are, so they stay null when the receiver was
			// not produced by GetInstance.
			odbcError.dsn = dsn;
			odbcError.serverName = serverName;
			return odbcError;
		}
	}

	/// <summary>
	/// The fields are public static and not readonly, so every caller shares the same instances and
	/// any assignment replaces them for all callers. GetInstance or Create are the ways to get a
	/// separate object.
	/// </summary>
	internal static class OdbcErrors {

		public static OdbcError HYC00 = new OdbcError(-1, "HYC00", "Optional feature not implemented");
		public static OdbcError HY000 = new OdbcError(-1, "HY000", "General error");

		public static OdbcError HY000MemoryRead = new OdbcError(-1, "HYC00", "The memory could not be 'read'");
		public static OdbcError HY000MemoryWrite = new OdbcError(-1, "HYC00", "The memory could not be 'written'");
		public static OdbcError HY000MemoryNull = new OdbcError(-1, "HYC00", "The memory could not be 'null'");
		public static OdbcError HY000Encode = new OdbcError(-1, "HYC00", "The data cannot be encoded");

		public static OdbcError HY000NoSchema = new OdbcError(-1, "HYC00", "No schema table's found");

		public static OdbcError HY000UnknownType = new OdbcError(-1, "HYC00", "Unknow type");

		public static OdbcError HY000NullLengthIndicatorPtr = new OdbcError(-1, "HYC00", "The length indicator pointer is 'null'");

		public static OdbcError HY001 = new OdbcError(-1, "HY009", "Memory allocation error");
		public static OdbcError HY003 = new OdbcError(-1, "HY003", "Invalid application buffer type " + "The argument TargetType was neither a valid data type nor SQL_C_DEFAULT.");
		public static OdbcError HY004 = new OdbcError(-1, "HY004", "Invalid SQL data type");
		public static OdbcError HY009 = new OdbcError(-1, "HY009", "Invalid use of null pointer");

		public static OdbcError HY010 = new OdbcError(-1, "HY010", "Function sequence error");
		public static OdbcError HY017 = new OdbcError(-1, "HY017", "Invalid use of an automatically allocated descriptor handle");
		public static OdbcError HY021 = new OdbcError(-1, "HY021", "Inconsistent descriptor information");
		public static OdbcError HY024 = new OdbcError(-1, "HY024", "Invalid attribute value");
		public static OdbcError HY091 = new OdbcError(-1, "HY091", "Invalid descriptor field identifier");
		public static OdbcError HY092 = new OdbcError(-1, "HY092", "Invalid attribute/option identifier");

		public static OdbcError HY096 = new OdbcError(-1, "HY096",  "Information type out of range " +
				"The value specified for the argument InfoType " +
				"was not valid for the version of ODBC supported by the driver.");

		public static OdbcError HY103 = new OdbcError(-1, "HY103", "Invalid retrieval code");
		public static OdbcError HY105 = new OdbcError(-1, "HY105", "Invalid parameter type");

		public static OdbcError HY106 = new OdbcError(-1, "HY106", "Fetch type out of range");
		public static OdbcError S1107 = new OdbcError(-1, "S1107", "Row value out of range");
		public static OdbcError S1108 = new OdbcError(-1, "S1108", "Concurrency option out of range");
		public static OdbcError S1008 = new OdbcError(-1, "S1008", "Operation canceled");
		public static OdbcError S1C00 = new OdbcError(-1, "S1C00", "Driver not capable");

		public static OdbcError _01S00 = new OdbcError(-1, "01S00", "Invalid connection string attribute");

		public static OdbcError _01002 = new OdbcError(-1, "01002", "Disconnect error");
		public static OdbcError _01004 = new OdbcError(-1, "01004", "String data, right truncated");

		public static OdbcError _24000 = new OdbcError(-1, "24000", "Invalid cursor state");
		public static OdbcError _22002 = new OdbcError(-1, "22002", "Indicator variable required but not supplied");

		public static OdbcError _42000 = new OdbcError(-1, "42000", "Syntax error or access violation");

		public static OdbcError _07006 = new OdbcError(-1, "07006", "Restricted data type attribute violation ");
		public static OdbcError _07009 = new OdbcError(-1, "07009", "Invalid descriptor index");

		public static OdbcError _07005 = new OdbcError(-1, "07005", "Prepared statement not a cursor-specification");

		public static OdbcError _08001 = new OdbcError(-1, "08001", "Client unable to establish connection");
		public static OdbcError _08002 = new OdbcError(-1, "08002", "Connection name in use");
		public static OdbcError _08003 = new OdbcError(-1, "08003", "Connection does not exist");

		public static OdbcError IM001 = new OdbcError(-1, "IM001", "Driver does not support this function");
		public static OdbcError IM002 = new OdbcError(-1, "IM002",	"Data source not found and no default driver specified");

		/// <summary>
		/// These two carry codes 100 and 99 with empty state and message, unlike the -1 code used
		/// by every other template here.
		/// </summary>
		public static OdbcError NoData = new OdbcError(100, string.Empty, string.Empty);
		public static OdbcError NeedData = new OdbcError(99, string.Empty, string.Empty);

		/// <summary>
		/// These are composite format strings whose {0}, {1} and {2} placeholders are meant to be
		/// filled by string.Format, for example before passing the text to Create.
		/// </summary>
		public static string ERRMSG_VALID_ATTR = "The attribute value '{0}' is invalid.";

		public static string ERRMSG_NOT_MATCHED = "The table or view name '{0}' is not matched with the catalog '{1}' or the schema name '{2}'";
		public static string ERRMSG_INVALID_CURSOR_NAME = "The cursor name '{0}' is invalid.";

		/// <summary>
		/// Builds an error with code 1 that keeps the given error's state and message. A null
		/// argument yields empty state and message instead of throwing.
		/// </summary>
		public static OdbcError SuccessWithInfo(OdbcError error)
		{
			OdbcError returnError;

            if (error != null)
            {
                returnError = new OdbcError(1, error.State, error.Message);
            }
            else
            {
                returnError = new OdbcError(1, string.Empty, string.Empty);
            }

			return returnError;
		}
	}

	/// <summary>
	/// Handles are kept in push order. Enumeration returns them oldest first, while Current gives
	/// the newest.
	/// </summary>
	internal sealed class Handlers : System.Collections.IEnumerable
	{
		private System.Collections.ArrayList innerList;

		/// <summary>
		/// The list is created on first push, so an unused Handlers allocates nothing. Null is
		/// accepted and stored like any other entry. The same handle is returned so the call can be
		/// chained.
		/// </summary>
		public OdbcHandle Push(OdbcHandle handle)
		{
            
            if (innerList == null)
            {
                innerList = new System.Collections.ArrayList();
            }

			innerList.Add(handle);
			return handle;
		}

		public OdbcHandle Current
		{
			get
			{
				
                // Returns null both when nothing has been pushed and when the last pushed entry is
                // null.
                if (innerList != null && innerList.Count > 0)
                {
                    return innerList[innerList.Count - 1] as OdbcHandle;
                }
                else
                {
                    return null;
                }
		
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Before any push, or after Free, this enumerates an empty array instead of
			// dereferencing the null list.
			return innerList == null ? (new OdbcHandle[0]).GetEnumerator() : innerList.GetEnumerator();
		}


		public void Free()
		{
			if(innerList != null)
			{
				// Calls FreeHandle in push order and skips null entries.
				foreach(OdbcHandle handle in innerList)
				{
					if(handle != null)
					{
						handle.FreeHandle();
					}
				}
				// Dropping the list makes a second Free a no-op and lets a later Push start a
				// fresh list.
				innerList = null;
			}
		}
	}



}
