using System;
using System.Collections;
using System.Text;

namespace rho230R
{
	internal sealed class VAi : VAD
	{
		private VAH connections;
		/// <summary>
		/// Cursors kept between calls; NextEntry advances them and sets them back to null at the
		/// end of the list.
		/// </summary>
		private string currentDataSource;
		private string currentDriver;
		private int odbcVersion;
		private int outputNts;
		private int connectionPooling = 0;
		private int connectionPoolMatch = 0;
		/// <summary>
		/// These are static, so each new instance overwrites them for all instances; F and t come
		/// from x, and kks comes from o.
		/// </summary>
		internal static int F;
		internal static int t;
		internal static int kks;
		private StringBuilder configurationErrors;
		public VAi()
		{
			this.Initialize();
		}
		internal int c()
		{
			int version = this.odbcVersion;
			return version;
		}
		/// <summary>
		/// Logs through base.g without checking for a logger, creates a connection with I, and
		/// writes its handle to outputHandle through VAj.M.
		/// </summary>
		public int g(IntPtr outputHandle)
		{
			base.g(VAU.F, "SQLAllocHandle", "handleType: SQL_HANDLE_DBC(2), outputHandle: {0}", new object[] { outputHandle });
			VAS connection = this.I();
			OdbcDiagnostic value = VAj.M(connection, outputHandle);
			return base.w(value);
		}
		public int N(ushort direction, IntPtr serverName, short bufferLength1, IntPtr nameLength1, IntPtr description, short bufferLength2, IntPtr nameLength2, int encoding)
		{
			VAU log = COq();
			if(log != null)
			{
				log.P(VAU.F, "SQLDataSources", "direction: {0}, serverName: {1}, bufferLength1: {2}, nameLength1: {3}, description: {4}, bufferLength2: {5}, nameLength2: {6}", direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2);
			}
			OdbcDiagnostic error = null;
			VAQ sources = new VAQ();
			// Directions 2, 31 and 32 pass different selectors to VAQ.r before the lookup, 1 sets
			// none, and any other value returns VAB.P.
			switch(direction)
			{
			case 2:
				sources.r(0);
				break;
			case 31:
				sources.r(1);
				break;
			case 32:
				sources.r(2);
				break;
			case 1:
				break;
			default:
				error = VAB.P;
				break;
			}
			if(error == null)
			{
				string text = null;
				string[] names = new string[0];
				bool flag = sources.o(VAQ.B, (string)null, "", out text, VAQ.c) > 0;
				if(flag)
				{
					// The names come back NUL-separated: "A\0B\0\0" trims to "A\0B" and splits
					// into A and B.
					names = text.Trim(new char[1]).Split(new char[1]);
				}
				// Moves currentDataSource to the next name; an empty list or running past the end
				// returns VAB.WG, and nothing is written.
				error = VAi.NextEntry(names, ref this.currentDataSource, direction);
				if(error != null)
				{
					return base.w(error);
				}
				string sourceDescription;
				sources.o(VAQ.B, this.currentDataSource, "", out sourceDescription, VAQ.c);
				error = VAj.o(this.currentDataSource, serverName, (int)bufferLength1, nameLength1, typeof(short), true, encoding);
				if(error != null)
				{
					return base.w(error);
				}
				error = VAj.o(sourceDescription, description, (int)bufferLength2, nameLength2, typeof(short), true, encoding);
				if(error != null)
				{
					return base.w(error);
				}
			}
			return base.w(error);
		}
		public int K(ushort direction, IntPtr driverDescription, short driverDescriptionMax, IntPtr driverDescriptionLength, IntPtr driverAttributes, short driverAttributesMax, IntPtr driverAttributesLength, int encoding)
		{
			VAU log = COq();
			if(log != null)
			{
				log.P(VAU.F, "SQLDrivers", "fDirection: {0}, szDriverDesc: {1}, cbDriverDescMax: {2}, pcbDriverDesc: {3}, szDriverAttributes: {4}, cbDrvrAttrMax: {5}, pcbDrvrAttr: {6}", direction, driverDescription, driverDescriptionMax, driverDescriptionLength, driverAttributes, driverAttributesMax, driverAttributesLength);
			}
			OdbcDiagnostic error = null;
			ushort num = direction;
			if(num != 1 && num != 2)
			{
				error = VAB.P;
			}
			VAQ drivers = new VAQ();
			if(error == null)
			{
				string text = null;
				string[] names = new string[0];
				bool flag = drivers.o(VAQ.kkz, (string)null, "", out text, VAQ.kla) > 0;
				if(flag)
				{
					names = text.Trim(new char[1]).Split(new char[1]);
				}
				error = VAi.NextEntry(names, ref this.currentDriver, direction);
				if(error != null)
				{
					return base.w(error);
				}
				string keysText = null;
				string[] keys = new string[0];
				// The chosen driver's keys come back in the same NUL-separated form, and each key
				// is then looked up for its value.
				bool hasKeys = drivers.o(this.currentDriver, (string)null, "", out keysText, VAQ.kla) > 0;
				if(hasKeys)
				{
					keys = keysText.Trim(new char[1]).Split(new char[1]);
				}
				StringBuilder attributes = new StringBuilder();
				string[] keyArray = keys;
				for(int i = 0; i < keyArray.Length; i++)
				{
					string key = keyArray[i];
					string keyValue = string.Empty;
					drivers.o(this.currentDriver, key, "", out keyValue, VAQ.kla);
					// Each pair is written as key=value followed by NUL, so Setup=x and Usage=1
					// give "Setup=x\0Usage=1\0".
					attributes.Append(key).Append("=").Append(keyValue).Append("\0");
				}
				error = VAj.o(this.currentDriver, driverDescription, (int)driverDescriptionMax, driverDescriptionLength, typeof(short), true, encoding);
				if(error != null)
				{
					return base.w(error);
				}
				error = VAj.o(attributes.ToString(), driverAttributes, (int)driverAttributesMax, driverAttributesLength, typeof(short), true, encoding);
				if(error != null)
				{
					return base.w(error);
				}
			}
			return base.w(error);
		}
		/// <summary>
		/// Ends the transaction on each connection in turn. A connection whose P result fails the
		/// ViW.H check adds its newest diagnostic to this handle's list, and the connections after
		/// it are still processed. The first collected diagnostic becomes the result.
		/// </summary>
		public int J(short completionType)
		{
			VAU log = COq();
			if(log != null)
			{
				log.x(VAU.F, "SQLEndTran", "completionType: {0}", completionType);
			}
			base.M();
			bool flag = this.connections != null;
			if(flag)
			{
				foreach(VAD handle in (IEnumerable)this.connections)
				{
					if(handle != null && !ViW.H(((VAS)((object)handle)).P(completionType)))
					{
						this.h.Add(handle.h[handle.h.Count - 1]);
					}
				}
			}
			return base.w((this.h.Count == 0) ? null : this.h[0]);
		}
		/// <summary>
		/// Replaces configurationErrors first. Freeing is refused while any connection reports s()
		/// as true or a nonzero H(), and the first such connection ends the check with VAB.b.
		/// </summary>
		public int P()
		{
			VAU log = COq();
			if(log != null)
			{
				log.L(VAU.F, "SQLFreeHandle", "handleType: SQL_HANDLE_ENV(1)");
			}
			this.configurationErrors = new StringBuilder();
			bool flag = this.connections != null;
			if(flag)
			{
				foreach(VAS connection in (IEnumerable)this.connections)
				{
					if(connection.s() || connection.H() != IntPtr.Zero)
					{
						OdbcDiagnostic error = VAB.b;
						int result = base.w(error);
						return result;
					}
				}
			}
			return base.COk();
		}
		/// <summary>
		/// Only 200 is stored, taken from value as an integer. 201, 202 and 10001 are rejected with
		/// VAB.O and anything else with VAB.Q, so pooling and the NTS flag keep their Initialize
		/// values.
		/// </summary>
		public int N(long attribute, IntPtr value, long stringLength)
		{
			VAU log = COq();
			if(log != null)
			{
				log.A(VAU.F, "SQLSetEnvAttr", "attribute: {0}, value: {1}, stringLength: {2}", attribute, value, stringLength);
			}
			OdbcDiagnostic error = null;
			switch(attribute)
			{
			case 200L:
				this.odbcVersion = value.ToInt32();
				break;
			case 201L:
			case 202L:
			case 10001L:
				error = VAB.O;
				break;
			default:
				error = VAB.Q;
				break;
			}
			int result = base.w(error);
			return result;
		}
		public int N(long attribute, IntPtr value, long bufferLength, IntPtr stringLength, int encoding)
		{
			VAU log = COq();
			if(log != null)
			{
				log.CC(VAU.F, "SQLGetEnvAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}", attribute, value, bufferLength, stringLength);
			}
			OdbcDiagnostic error = null;
			VAt field = null;
			switch(attribute)
			{
			case 200L:
				field = new VAt((int)attribute, VAL.INT, this.odbcVersion);
				break;
			case 201L:
				field = new VAt((int)attribute, VAL.INT, this.connectionPooling);
				break;
			case 202L:
				field = new VAt((int)attribute, VAL.INT, this.connectionPoolMatch);
				break;
			case 10001L:
				field = new VAt((int)attribute, VAL.INT, this.outputNts);
				break;
			// Derived from the static F: -4 (utf-8) gives 2, -2 (utf-32) gives 3, and anything
			// else, including -1 for utf-16, gives 1.
			case 1065L:
			{
				int unicodeType = 0;
				switch(VAi.F)
				{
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
				field = new VAt((int)attribute, VAL.INT, unicodeType);
				break;
			}
			default:
				error = VAB.Q;
				break;
			}
			if(error != null)
			{
				return base.w(error);
			}
			if(field != null)
			{
				VAj.f(field, value, (int)((short)bufferLength), stringLength, typeof(int), encoding);
			}
			return base.w(error);
		}
		/// <summary>
		/// Maps the DriverManagerEncoding setting, compared without regard to case, to -4, -1 or
		/// -2; an unknown value records a message and falls back to -1. With g as shown, the
		/// default "utf-16" is used, which gives -1.
		/// </summary>
		public int x()
		{
			string defaultEncoding = "utf-16";
			string encoding = this.g("DriverManagerEncoding", defaultEncoding);
			bool flag = encoding.Equals("utf-8", StringComparison.InvariantCultureIgnoreCase);
			int result;
			if(flag)
			{
				result = -4;
			}
			else
			{
				flag = encoding.Equals("utf-16", StringComparison.InvariantCultureIgnoreCase);
				if(flag)
				{
					result = -1;
				}
				else
				{
					flag = encoding.Equals("utf-32", StringComparison.InvariantCultureIgnoreCase);
					if(flag)
					{
						result = -2;
					}
					else
					{
						this.configurationErrors.Append(string.Format("The value '{0}' is invalid for the 'DriverManagerEncoding' property in the {1}, the valid values are 'UTF-8', 'UTF-16' and 'UTF-32'.", encoding, A.T));
						result = -1;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Parses the AnsiCodepage setting with KO.RK; if that throws, result keeps 0 and a message
		/// is recorded.
		/// </summary>
		public int o()
		{
			string text = this.g("AnsiCodepage", "0");
			int result = 0;
			bool invalid = false;
			try
			{
				result = KO.RK(text, 0);
			}
			catch
			{
				invalid = true;
			}
			if(invalid)
			{
				this.configurationErrors.Append(string.Format("The value '{0}' is invalid for the 'AnsiCodepage' property in the {1}.", text, A.T));
			}
			return result;
		}
		/// <summary>
		/// Returns null when nothing was recorded; P discards the constructor's messages by
		/// replacing the builder.
		/// </summary>
		public string M()
		{
			bool flag = this.configurationErrors.Length > 0;
			string result;
			if(flag)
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
		/// Creates the list on first use and returns what connections.g gives back for the new
		/// connection; the as cast turns a non-VAS result into null.
		/// </summary>
		internal VAS I()
		{
			bool flag = this.connections == null;
			if(flag)
			{
				this.connections = new VAH();
			}
			VAS connection = new VAS(this);
			return this.connections.g(connection) as VAS;
		}
		/// <summary>
		/// Returns defaultValue for every name, so x and o see only their defaults.
		/// </summary>
		internal string g(string name, string defaultValue)
		{
			return defaultValue;
		}
		/// <summary>
		/// Borrows the logger of the VAS that connections.g() returns, and is null before any
		/// connection exists.
		/// </summary>
		internal override VAU COq()
		{
			bool flag = this.connections != null && this.connections.g() != null;
			VAU result;
			if (flag)
			{
				VAS connection = this.connections.g() as VAS;
				bool flag2 = connection != null;
				if(flag2)
				{
					result = connection.COq();
					return result;
				}
			}
			result = null;
			return result;
		}
		private void Initialize()
		{
			this.currentDataSource = null;
			this.currentDriver = null;
			this.odbcVersion = 3;
			this.outputNts = 1;
			this.connectionPooling = 0;
			this.connectionPoolMatch = 0;
			// This builder must exist before x and o run, because both append to it when a value
			// is bad.
			this.configurationErrors = new StringBuilder();
			VAi.F = (VAi.t = this.x());
			VAi.kks = this.o();
		}
		/// <summary>
		/// Steps current through entries. An empty list clears current and returns VAB.WG. With
		/// direction 1 and a current value, the next entry is chosen: a current value missing from
		/// the list gives index -1 and so the first entry, and the last entry clears current and
		/// returns VAB.WG. In every other case the first entry is chosen. For example, [A,B]
		/// starting from null gives A, then B, then null with VAB.WG, then A again.
		/// </summary>
		private static OdbcDiagnostic NextEntry(string[] entries, ref string current, ushort direction)
		{
			bool flag = entries.Length == 0;
			OdbcDiagnostic result;
			if (flag)
			{
				current = null;
				result = VAB.WG;
				return result;
			}
			flag = (current != null && direction == 1);
			if(flag)
			{
				int index = Array.IndexOf<string>(entries, current);
				flag = (index == entries.Length - 1);
				if(flag)
				{
					current = null;
					result = VAB.WG;
					return result;
				}
				current = entries[index + 1];
			}
			else
			{
				current = entries[0];
			}
			result = null;
			return result;
		}
	}
}
