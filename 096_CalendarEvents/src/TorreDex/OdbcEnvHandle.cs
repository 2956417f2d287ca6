/*
 * Implements an ODBC environment handle. It allocates connection handles into a Handlers
 * collection, holds environment attributes of which only the ODBC version can be changed, and
 * lists data sources and drivers read from installer profile strings. SQLDataSources and
 * SQLDrivers each keep a name cursor that Fetch moves forward across calls. Logging goes through
 * the collection's current connection, so nothing is logged before a connection exists.
 */
using System;

using Microsoft.Win32;

namespace TorreDex
{
	internal sealed class OdbcEnvHandle : OdbcHandle
	{
		/// <summary>
		/// Created by the first AllocateConn; SQLFreeHandle scans it to refuse freeing while any
		/// connection is active.
		/// </summary>
		private Handlers conns;
		/// <summary>
		/// Enumeration cursors; null means the next fetch starts from the first entry.
		/// </summary>
		private string currentDataSource;
		private string currentDriver;
		private int sqlAttrOdbcVersion;
		private int sqlAttrOutputNts;
		private int sqlAttrConnectionPolling;
		private int sqlAttrCPMatch;

		public OdbcEnvHandle()
		{
			Init();
		}

		internal int SqlAttrOdbcVersion
		{
			get
			{
				return sqlAttrOdbcVersion;
			}
		}

		public int SQLAllocHandle(IntPtr outputHandle)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLAllocHandle", "outputHandle: {0}", outputHandle);
			// The new connection is added to conns before its handle is written to outputHandle.
			return Result(OdbcMarshal.WriteMemory(AllocateConn(), outputHandle));
		}
		public int SQLDataSources(
			ushort direction,
			IntPtr serverName,
			short bufferLength1,
			IntPtr nameLength1,
			IntPtr description,
			short bufferLength2,
			IntPtr nameLength2,
			int codepage
		)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLDataSources", "direction: {0}, serverName: {1}, bufferLength1: {2}, nameLength1: {3}, description: {4}, bufferLength2: {5}, nameLength2: {6}", direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2);
			OdbcError err = null;
			// The first-fetch directions choose which DSN scope the installer reads;
			// SQL_FETCH_NEXT keeps the scope set by the last call; anything else is HY103.
			switch (direction)
			{
				case SQL_FETCH_FIRST:
					OdbcInstaller.SQLSetConfigMode(0); //ODBC_BOTH_DSN
					break;
				case SQL_FETCH_FIRST_USER:
					OdbcInstaller.SQLSetConfigMode(1); //ODBC_USER_DSN
					break;
				case SQL_FETCH_FIRST_SYSTEM:
					OdbcInstaller.SQLSetConfigMode(2); //ODBC_SYSTEM_DSN
					break;
				case SQL_FETCH_NEXT:
					// nothing to do
					break;
				default:
					err = OdbcErrors.HY103;
					break;
			}
			if (err == null)
			{
				// get the list of data sources
				string[] metadata = new string[0];
				string mbuffer;
				// The installer returns names as one NUL-separated buffer; trimming and splitting
				// turns "A\0B\0\0" into ["A","B"].
				if (OdbcInstaller.SQLGetPrivateProfileString(OdbcInstaller.REGISTRY_DNS, null, "", out mbuffer, OdbcInstaller.REGISTRY_DNS_FILE) > 0)
				{
					mbuffer = mbuffer.Trim('\0');
					metadata = mbuffer.Split('\0');
				}
				if ((err = Fetch(metadata, ref currentDataSource, direction)) != null)
					return Result(err);
				string description2;
				// The description is the value stored under the current data source name.
				OdbcInstaller.SQLGetPrivateProfileString(OdbcInstaller.REGISTRY_DNS, currentDataSource, "", out description2, OdbcInstaller.REGISTRY_DNS_FILE);
				if ((err = OdbcMarshal.WriteMemory(currentDataSource, serverName, bufferLength1, nameLength1, typeof(short), true, codepage)) != null)
					return Result(err);
				if ((err = OdbcMarshal.WriteMemory(description2, description, bufferLength2, nameLength2, typeof(short), true, codepage)) != null)
					return Result(err);
			}
			return Result(err);
		}
		public int SQLDrivers(
			ushort fDirection,
			IntPtr szDriverDesc,
			short cbDriverDescMax,
			IntPtr pcbDriverDesc,
			IntPtr szDriverAttributes,
			short cbDrvrAttrMax,
			IntPtr pcbDrvrAttr,
			int codepage
		)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLDrivers", "fDirection: {0}, szDriverDesc: {1}, cbDriverDescMax: {2}, pcbDriverDesc: {3}, szDriverAttributes: {4}, cbDrvrAttrMax: {5}, pcbDrvrAttr: {6}", fDirection, szDriverDesc, cbDriverDescMax, pcbDriverDesc, szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr);
			OdbcError err = null;
			switch (fDirection)
			{
				case SQL_FETCH_FIRST:
				case SQL_FETCH_NEXT:
					break;
				default:
					err = OdbcErrors.HY103;
					break;
			}
			if (err == null)
			{
				// get the list of drivers
				string[] metadata1 = new string[0];
				string mbuffer;
				// Driver names arrive in the same NUL-separated form as the data source names.
				if (OdbcInstaller.SQLGetPrivateProfileString(OdbcInstaller.REGISTRY_DRIVER, null, "", out mbuffer, OdbcInstaller.REGISTRY_DRIVER_FILE) > 0)
				{
					mbuffer = mbuffer.Trim('\0');
					metadata1 = mbuffer.Split('\0');
				}
				if ((err = Fetch(metadata1, ref currentDriver, fDirection)) != null)
					return Result(err);
				// get metadata
				string[] metadata2 = new string[0];
				string mbuffervalue;
				// Keys of the current driver's section; each key is written as key=value followed
				// by NUL, for example "Driver=x\0Setup=y\0".
				if (OdbcInstaller.SQLGetPrivateProfileString(currentDriver, null, "", out mbuffervalue, OdbcInstaller.REGISTRY_DRIVER_FILE) > 0)
				{
					mbuffervalue = mbuffervalue.Trim('\0');
					metadata2 = mbuffervalue.Split('\0');
				}
				System.Text.StringBuilder drivers = new System.Text.StringBuilder();
				foreach (string description in metadata2)
				{
					string value = string.Empty;
					OdbcInstaller.SQLGetPrivateProfileString(currentDriver, description, "", out value, OdbcInstaller.REGISTRY_DRIVER_FILE);
					drivers.Append(description).Append("=").Append(value).Append("\0");
				}
				if ((err = OdbcMarshal.WriteMemory(currentDriver, szDriverDesc, cbDriverDescMax, pcbDriverDesc, typeof(short), true, codepage)) != null)
					return Result(err);
				if ((err = OdbcMarshal.WriteMemory(drivers.ToString(), szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr, typeof(short), true, codepage)) != null)
					return Result(err);
			}
			return Result(err);
		}
		/// <summary>
		/// Always reports success with info IM001; no commit or rollback is performed.
		/// </summary>
		public int SQLEndTran(short completionType)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLEndTran", "completionType: {0}", completionType);
			ClearError();
			// This means we don't bother to implement transactions.
			return Result(OdbcErrors.SuccessWithInfo(OdbcErrors.IM001));
		}
		public int SQLFreeHandle()
		{
			Log(LOG_LEVEL_FUNCTION, "SQLFreeHandle", "");

			if (conns != null)
			{
				foreach (OdbcConnHandle conn2 in conns)
				{
					// Any connection that is still connected or still holds a non-zero handle
					// blocks freeing with HY010.
					if (conn2.Connected || conn2.Handle != IntPtr.Zero)
					{
						return Result(OdbcErrors.HY010);
					}
				}
			}
			return FreeHandle();
		}
		/// <summary>
		/// Only SQL_ATTR_ODBC_VERSION is accepted, and its value is the pointer argument itself,
		/// not memory it points to; the other known attributes give HYC00 and unknown ones HY092.
		/// </summary>
		public int SQLSetEnvAttr(long attribute, IntPtr value, long stringLength)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLSetEnvAttr", "attribute: {0}, value: {1}, stringLength: {2}", attribute, value, stringLength);
			OdbcError err = null;

			switch (attribute)
			{
				case SQL_ATTR_ODBC_VERSION:
					// SQL_OV_ODBC2 | SQL_OV_ODBC3
					sqlAttrOdbcVersion = value.ToInt32();
					break;
				case SQL_ATTR_OUTPUT_NTS:
				case SQL_ATTR_CONNECTION_POOLING:
				case SQL_ATTR_CP_MATCH:
					err = OdbcErrors.HYC00;
					break;
				default:
					err = OdbcErrors.HY092;
					break;
			}
			return Result(err);
		}
		public int SQLGetEnvAttr(long attribute, IntPtr value, long bufferLength, IntPtr stringLength, int codepage)
		{
			Log(LOG_LEVEL_FUNCTION, "SQLGetEnvAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}", attribute, value, bufferLength, stringLength);
			OdbcError err = null;
			OdbcAttribute attr = null;
			// Output into an OdbcAttribute first...
			switch (attribute)
			{
				case SQL_ATTR_ODBC_VERSION:
					attr = new OdbcAttribute((int)attribute, OdbcHandle.AttrValType.Long, sqlAttrOdbcVersion);
					break;
				case SQL_ATTR_OUTPUT_NTS:
					attr = new OdbcAttribute((int)attribute, OdbcHandle.AttrValType.Long, sqlAttrOutputNts);
					break;
				case SQL_ATTR_CONNECTION_POOLING:
					attr = new OdbcAttribute((int)attribute, OdbcHandle.AttrValType.Long, sqlAttrConnectionPolling);
					break;
				case SQL_ATTR_CP_MATCH:
					attr = new OdbcAttribute((int)attribute, OdbcHandle.AttrValType.Long, sqlAttrCPMatch);
					break;
				default:
					err = OdbcErrors.HY092;
					break;
			}
			// See if we got an error from the above; if not, write the OdbcAttribute to
			// our unmanaged buffers.
			if (err != null)
				return Result(err);

			if (attr != null)
				OdbcMarshal.WriteMemory(attr, value, (int)(short)bufferLength, stringLength, typeof(int), codepage);

			return Result(err);
		}
		internal OdbcConnHandle AllocateConn()
		{
			if (conns == null)
				conns = new Handlers();
			return conns.Push(new OdbcConnHandle(this)) as OdbcConnHandle;
		}
		/// <summary>
		/// Logs only through conns.Current, so logging does nothing while there is no connection.
		/// </summary>
		internal void Log(int verbose, string title, string format, params object[] args)
		{
			OdbcConnHandle currentConn;

			if (conns != null && conns.Current != null)
			{
				currentConn = conns.Current as OdbcConnHandle;
				if (currentConn != null)
				{
					currentConn.Log(this, verbose, title, format, args);
				}
			}
		}

		/// <summary>
		/// Moves the cursor for one fetch. With ["A","B"], a first fetch gives "A", NEXT gives "B",
		/// and another NEXT sets null and returns NoData, so the following NEXT starts again at
		/// "A". A cursor that is no longer in the list gets index -1, so it restarts at the first
		/// entry.
		/// </summary>
		private static OdbcError Fetch(string[] metadata, ref string current, ushort direction)
		{
			if (metadata.Length == 0)
			{
				current = null;
				return OdbcErrors.NoData;
			}
			if (current != null && direction == SQL_FETCH_NEXT)
			{
				int i = Array.IndexOf(metadata, current);
				if (i == (metadata.Length - 1))
				{
					current = null;
					return OdbcErrors.NoData;
				}
				current = metadata[i + 1];
			}
			else
				current = metadata[0];

			return null;
		}
		/// <summary>
		/// Defaults: ODBC 3 behaviour, NUL-terminated output, pooling off with strict matching, and
		/// both cursors at the start.
		/// </summary>
		private void Init()
		{
			currentDataSource = null;
			currentDriver = null;
			sqlAttrOdbcVersion = SQL_OV_ODBC3;
			sqlAttrOutputNts = SQL_TRUE;
			sqlAttrConnectionPolling = SQL_CP_OFF;
			sqlAttrCPMatch = SQL_CP_STRICT_MATCH;
		}
	}
}
