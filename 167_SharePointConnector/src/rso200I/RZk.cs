/*
 * Backs an ODBC environment handle. It creates and tracks connection objects, walks data source
 * and driver names read through RZE for SQLDataSources and SQLDrivers, and stores or reports
 * environment attributes. Each entry point traces through the connection the list returns from R()
 * and returns N applied to its error. The constructor sets defaults and evaluates the encoding and
 * codepage settings into static fields shared by every instance. Any invalid-setting messages are
 * collected in configErrors for X to return.
 */
using System;
using System.Collections;
using System.Text;

namespace rso200I
{
	internal sealed class RZk : RsZ
	{
		private RZl connections;

		/// <summary>
		/// Remembered between SQLDataSources calls so that direction 1 can continue after it;
		/// driverName does the same for SQLDrivers.
		/// </summary>
		private string dataSourceName;

		private string driverName;

		private int odbcVersion;

		private int outputNts;

		private int connectionPooling;

		private int cpMatch;

		/// <summary>
		/// These are static, so each new environment overwrites the values for all instances. gor
		/// and gos receive the encoding code from f, and got receives the codepage from L.
		/// </summary>
		internal static int gor;

		internal static int gos;

		internal static int got = 0;

		private StringBuilder configErrors;

		[System.Runtime.CompilerServices.SpecialName]
		internal int P()
		{
			int result = odbcVersion;
			return result;
		}

		public int f(IntPtr outputHandle)
		{
			M(RsZ.gmi, "SQLAllocHandle", "handleType: SQL_HANDLE_DBC(2), outputHandle: {0}", new object[1]
			{
				outputHandle
			});
			RZj connection = Y();
			// The connection is created and added to the list before its handle is written out, so
			// it exists even if RZD.Q reports an error.
			int result = N(RZD.Q(connection, outputHandle));
			return result;
		}

		public int Y(ushort direction, IntPtr serverName, short bufferLength1, IntPtr nameLength1, IntPtr description, short bufferLength2, IntPtr nameLength2, int iliOemType)
		{
			Y(RsZ.gmi, "SQLDataSources", "direction: {0}, serverName: {1}, bufferLength1: {2}, nameLength1: {3}, description: {4}, bufferLength2: {5}, nameLength2: {6}", new object[7]
			{
				direction,
				serverName,
				bufferLength1,
				nameLength1,
				description,
				bufferLength2,
				nameLength2
			});
			DiagnosticRecord error = null;
			RZE registry = new RZE();
			switch (direction)
			{
			// Directions 2, 31 and 32 select a registry mode and restart at the first name.
			// Direction 1 keeps the RZE default and continues from the remembered name. Any other
			// value is rejected before the registry is read.
			case 2:
				registry.b(0);
				break;
			case 31:
				registry.b(1);
				break;
			case 32:
				registry.b(2);
				break;
			case 1:
				break;
			default:
				error = RZW.I;
				break;
			}
			int result;
			if (error == null)
			{
				string[] keys = new string[0];
				// Names come back as one null-separated block, and trailing nulls are trimmed
				// before splitting.
				if (registry.L(RZE.o, null, "", out string names, RZE.y) > 0)
				{
					names = names.Trim('\0');
					string[] parts = names.Split('\0');
					keys = parts;
				}
				if ((error = NextKey(keys, ref dataSourceName, direction)) != null)
				{
					result = N(error);
				}
				else
				{
					// The description is read under the chosen name. It is written only if writing
					// the name succeeded.
					registry.L(RZE.o, dataSourceName, "", out string descriptionText, RZE.y);
					if ((error = RZD.l(dataSourceName, serverName, bufferLength1, nameLength1, typeof(short), true, iliOemType)) != null)
					{
						result = N(error);
					}
					else if ((error = RZD.l(descriptionText, description, bufferLength2, nameLength2, typeof(short), true, iliOemType)) != null)
					{
						result = N(error);
					}
					else
					{
						result = N(error);
					}
				}
			}
			else
			{
				result = N(error);
			}
			return result;
		}

		public int U(ushort direction, IntPtr driverDescription, short bufferLength, IntPtr stringLength, IntPtr attributes, short cbDrvrAttrMax, IntPtr pcbDrvrAttr, int iliOemType)
		{
			Y(RsZ.gmi, "SQLDrivers", "fDirection: {0}, szDriverDesc: {1}, cbDriverDescMax: {2}, pcbDriverDesc: {3}, szDriverAttributes: {4}, cbDrvrAttrMax: {5}, pcbDrvrAttr: {6}", new object[7]
			{
				direction,
				driverDescription,
				bufferLength,
				stringLength,
				attributes,
				cbDrvrAttrMax,
				pcbDrvrAttr
			});
			DiagnosticRecord error = null;
			// Only directions 1 and 2 are accepted.
			switch (direction)
			{
			case 1:
			case 2:
				break;
			default:
				error = RZW.I;
				break;
			}
			RZE registry = new RZE();
			int result;
			if (error == null)
			{
				string[] driverKeys = new string[0];
				if (registry.L(RZE.E, null, "", out string driverList, RZE.gpb) > 0)
				{
					driverList = driverList.Trim('\0');
					string[] driverParts = driverList.Split('\0');
					driverKeys = driverParts;
				}
				if ((error = NextKey(driverKeys, ref driverName, direction)) != null)
				{
					result = N(error);
				}
				else
				{
					string[] attributeNames = new string[0];
					if (registry.L(driverName, null, "", out string attributeList, RZE.gpb) > 0)
					{
						attributeList = attributeList.Trim('\0');
						string[] attributeParts = attributeList.Split('\0');
						attributeNames = attributeParts;
					}
					StringBuilder attributeBuilder = new StringBuilder();
					string attributeValue;
					foreach (string attributeName in attributeNames)
					{
						attributeValue = string.Empty;
						registry.L(driverName, attributeName, "", out attributeValue, RZE.gpb);
						// Builds "name=value\0" pairs; for example, names a and b with values 1
						// and 2 give "a=1\0b=2\0".
						attributeBuilder.Append(attributeName).Append("=")
							.Append(attributeValue)
							.Append('\0');
					}
					if ((error = RZD.l(driverName, driverDescription, bufferLength, stringLength, typeof(short), true, iliOemType)) != null)
					{
						result = N(error);
					}
					else if ((error = RZD.l(attributeBuilder.ToString(), attributes, cbDrvrAttrMax, pcbDrvrAttr, typeof(short), true, iliOemType)) != null)
					{
						result = N(error);
					}
					else
					{
						result = N(error);
					}
				}
			}
			else
			{
				result = N(error);
			}
			return result;
		}

		public int u(short completionType)
		{
			Y(RsZ.gmi, "SQLEndTran", "completionType: {0}", new object[1]
			{
				completionType
			});
			// Nothing is committed or rolled back here, and the call always reports success.
			t();
			int result = N(null);
			return result;
		}

		public int K()
		{
			Y(RsZ.gmi, "SQLFreeHandle", "handleType: SQL_HANDLE_ENV(1)", new object[0]);
			// The error text collected at construction is discarded first.
			configErrors = new StringBuilder();
			if (connections != null)
			{
				foreach (RZj connection in (IEnumerable)connections)
				{
					// Freeing is refused with RZW.m while any listed connection reports M() as
					// true or still has a non-zero handle from b().
					if (connection.M() || ((RsZ)connection).b() != IntPtr.Zero)
					{
						return N(RZW.m);
					}
				}
			}
			int result = GyD();
			return result;
		}

		public int X(long attribute, IntPtr value, long stringLength)
		{
			Y(RsZ.gmi, "SQLSetEnvAttr", "attribute: {0}, value: {1}, stringLength: {2}", new object[3]
			{
				attribute,
				value,
				stringLength
			});
			DiagnosticRecord error = null;
			switch (attribute)
			{
			// Attributes 201, 202 and 10001 are rejected with RZW.gox, and their stored values
			// stay at the defaults. Only 200 is stored, read as the integer carried in value
			// itself.
			case 201L:
			case 202L:
			case 10001L:
				error = RZW.gox;
				break;
			case 200L:
				odbcVersion = value.ToInt32();
				break;
			default:
				error = RZW.J;
				break;
			}
			int result = N(error);
			return result;
		}

		public int f(long attribute, IntPtr value, long bufferLength, IntPtr stringLength, int iliOemType)
		{
			Y(RsZ.gmi, "SQLGetEnvAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}", new object[4]
			{
				attribute,
				value,
				bufferLength,
				stringLength
			});
			DiagnosticRecord error = null;
			Rst attributeValue = null;
			switch (attribute)
			{
			case 200L:
				attributeValue = new Rst((int)attribute, Rsc.SQL_C_SLONG, odbcVersion);
				break;
			case 10001L:
				attributeValue = new Rst((int)attribute, Rsc.SQL_C_SLONG, outputNts);
				break;
			case 201L:
				attributeValue = new Rst((int)attribute, Rsc.SQL_C_SLONG, connectionPooling);
				break;
			case 202L:
				attributeValue = new Rst((int)attribute, Rsc.SQL_C_SLONG, cpMatch);
				break;
			case 1065L:
			{
				int encodingType = 0;
				// Maps the static encoding code to the reported value: -1 gives 1, -4 gives 2, -2
				// gives 3, and anything else gives 1. With f's mapping, "utf-8" yields -4 and so
				// reports 2.
				switch ((int)gor)
				{
				case -1:
					encodingType = 1;
					break;
				case -4:
					encodingType = 2;
					break;
				case -2:
					encodingType = 3;
					break;
				default:
					encodingType = 1;
					break;
				}
				attributeValue = new Rst((int)attribute, Rsc.SQL_C_SLONG, encodingType);
				break;
			}
			default:
				error = RZW.J;
				break;
			}
			int result;
			if (error != null)
			{
				result = N(error);
			}
			else
			{
				if (attributeValue != null)
				{
					RZD.V(attributeValue, value, (short)bufferLength, stringLength, typeof(int), iliOemType);
				}
				result = N(error);
			}
			return result;
		}

		public int f()
		{
			string defaultEncoding = "utf-16";
			// Y returns the default for every item, so as shown this resolves to "utf-16" and -1.
			string encoding = Y("DriverManagerEncoding", defaultEncoding);
			int result;
			if (encoding.Equals("utf-8", StringComparison.InvariantCultureIgnoreCase))
			{
				result = -4;
			}
			else if (encoding.Equals("utf-16", StringComparison.InvariantCultureIgnoreCase))
			{
				result = -1;
			}
			else if (encoding.Equals("utf-32", StringComparison.InvariantCultureIgnoreCase))
			{
				result = -2;
			}
			else
			{
				configErrors.Append(string.Format("The value '{0}' is invalid for the 'DriverManagerEncoding' property in the {1}, the valid values are 'UTF-8', 'UTF-16' and 'UTF-32'.", encoding, s.t));
				result = -1;
			}
			return result;
		}

		public int L()
		{
			string codepage = Y("AnsiCodepage", "0");
			int result = 0;
			try
			{
				// A parse failure appends a message and leaves the result at 0.
				result = AM.lg(codepage, 0);
			}
			catch
			{
				configErrors.Append(string.Format("The value '{0}' is invalid for the 'AnsiCodepage' property in the {1}.", codepage, s.t));
			}
			return result;
		}

		public string X()
		{
			string result;
			// A null result means no configuration problems were recorded.
			if (configErrors.Length > 0)
			{
				result = configErrors.ToString();
			}
			else
			{
				result = null;
			}
			return result;
		}

		internal RZj Y()
		{
			if (connections == null)
			{
				connections = new RZl();
			}
			// The new connection is added to the list, and the instance that N returns is handed
			// back.
			RZj result = (connections.N(new RZj(this)) as RZj);
			return result;
		}

		internal string Y(string itemName, string defaultValue)
		{
			string result = defaultValue;
			return result;
		}

		internal void Y(int lsPosition, string value, string message, params object[] parameters)
		{
			// Trace lines go through the connection returned by R(); with no connections they are
			// dropped.
			if (connections != null && connections.R() != null)
			{
				RZj connection = (connections.R() as RZj);
				if (connection != null)
				{
					connection.L(this, lsPosition, value, message, parameters);
				}
			}
		}

		private static DiagnosticRecord NextKey(string[] keys, ref string dsnName, ushort direction)
		{
			DiagnosticRecord result;
			// An empty list clears the remembered name and reports RZW.UI.
			if (keys.Length == 0)
			{
				dsnName = null;
				result = RZW.UI;
			}
			else
			{
				if (dsnName != null && direction == 1)
				{
					// With keys {A, B}, a remembered A gives B. A remembered B, the last key,
					// clears the name and returns RZW.UI, and the next call then starts again at
					// A. A remembered name that is not in the list gives index -1 and so restarts
					// at keys[0].
					int index = Array.IndexOf(keys, dsnName);
					if (index == keys.Length - 1)
					{
						dsnName = null;
						return RZW.UI;
					}
					dsnName = keys[index + 1];
				}
				else
				{
					dsnName = keys[0];
				}
				result = null;
			}
			return result;
		}

		private void Initialize()
		{
			dataSourceName = null;
			driverName = null;
			odbcVersion = 3;
			outputNts = 1;
			connectionPooling = 0;
			cpMatch = 0;
			// configErrors must exist before f and L run, because both append to it.
			configErrors = new StringBuilder();
			gos = (gor = f());
			got = L();
		}

		public RZk()
		{
			Initialize();
		}
	}
}
