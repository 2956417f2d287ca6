/*
 * Stores connection option values and converts them between three forms: name/value strings,
 * numeric attribute codes with raw pointer values, and typed BOk results. BOd starts from fixed
 * defaults and can be reset by l. It is filled by g from option strings or by C from attribute
 * codes, and X returns each stored value tagged Integer or String. BOW keeps descriptor header
 * values and a BqS record set created on first use, reads and writes them by numeric field
 * identifier, and sends its traces and its release to its owner BOa. Two of BOd's option values
 * are static, so every instance shares them.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace eo160p
{
	/// <summary>
	/// Per-connection option store. g matches names against the spaced upper-case strings and, for
	/// some options, also against the upper-cased CamelCase strings; l uses Q and B as property
	/// names.
	/// </summary>
	sealed class BOd
	{
		#region Constants

		public static string S = "LIMIT KEY SIZE";
		public static string dcd = "MAXIMUM COLUMN SIZE";
		public static string E = "QUERY CACHE";
		public static string R = "MAP TO LONG VARCHAR";
		public static string Y = "MAP TO WVARCHAR";
		public static string N = "MAP TO INT";
		public static string o = "RETURN PERSIST";
		public static string c = "CLIENT CULTURE";
		public static string dce = "IGNORE SCHEMA";
		public static string k = "EXECUTE STORED PROC FOR SCHEMA";
		public static string W = "MAX LOG FILE SIZE";
		public static string dcf = "MSACCESS LINKED MODE";
		public static string I = "SQL SCHEMA USAGE";
		public static string f = "SQL SCHEMA TERM";
		public static string dcg = "ENCRYPTION ALGORITHM";

		public static string Q = "LimitKeySize";
		public static string B = "MaximumColumnSize";
		public static string d = "QueryCache";
		public static string H = "MapToLongVarchar";
		public static string u = "MapToWVarchar";
		public static string L = "ReturnPersist";
		public static string dch = "ClientCulture";
		public static string dci = "IgnoreSchema";
		public static string dcj = "ExecuteStoredProcForSchema";
		public static string dck = "MaxLogFileSize";
		public static string z = "MSAccessLinkedMode";
		public static string gS = "SqlSchemaUsage";
		public static string gg = "SqlSchemaTerm";
		public static string gE = "EncryptionAlgorithm";

		#endregion

		public static int O = 60;

		#region Fields

		private int limitKeySize;
		private int maximumColumnSize;
		private int queryCache;
		private int mapToLongVarchar;
		private bool mapToWVarchar;
		private bool mapToInt;
		private bool returnPersist;
		private bool ignoreSchema;
		private bool executeStoredProcForSchema;
		private string clientCulture;
		private string maxLogFileSize;
		private int sqlSchemaUsage;
		private string sqlSchemaTerm;
		/// <summary>
		/// Static, so there is one value for all BOd instances, read by Gl and written by P; it
		/// starts null, and neither the constructor nor l resets it.
		/// </summary>
		private static bool? sharedSetting = null;
		private string encryptionAlgorithm;
		/// <summary>
		/// Static like sharedSetting, so setting it through g or C on any instance changes what
		/// every instance reports; when it is null, X reports it as 0.
		/// </summary>
		private static bool? msAccessLinkedMode;

		#endregion

		#region Class Constructors
		/// <summary>
		/// queryCache and mapToLongVarchar start at -1 rather than 0; encryptionAlgorithm stays
		/// null and the static values keep whatever they hold.
		/// </summary>
		public BOd()
			: base()
		{
			limitKeySize = 0;
			maximumColumnSize = 0;
			queryCache = -1;
			mapToLongVarchar = -1;
			mapToWVarchar = true;
			mapToInt = false;
			returnPersist = true;
			ignoreSchema = false;
			executeStoredProcForSchema = false;
			maxLogFileSize = null;
			clientCulture = null;
			sqlSchemaUsage = 0;
			sqlSchemaTerm = "schema";
		}
		#endregion

		#region Methods

		/// <summary>
		/// Restores defaults, except that limitKeySize and maximumColumnSize come from the LJ.bba
		/// properties (0 if missing or unparsable); maxLogFileSize, sqlSchemaUsage and
		/// encryptionAlgorithm keep their current values.
		/// </summary>
		public void l()
		{
			limitKeySize = ReadDefaultInt(Q, 0);
			maximumColumnSize = ReadDefaultInt(B, 0);
			queryCache = -1;
			mapToLongVarchar = -1;
			mapToWVarchar = true;
			mapToInt = false;
			returnPersist = true;
			ignoreSchema = false;
			executeStoredProcForSchema = false;
			clientCulture = null;
			sqlSchemaTerm = "schema";
		}

		public int C()
		{
			return limitKeySize;
		}

		public int V()
		{
			return maximumColumnSize;
		}

		public int X()
		{
			return queryCache;
		}

		public int j()
		{
			return mapToLongVarchar;
		}

		public bool A()
		{
			return mapToWVarchar;
		}

		public bool F()
		{
			return mapToInt;
		}

		public bool s()
		{
			return returnPersist;
		}

		public bool m()
		{
			return ignoreSchema;
		}

		public bool t()
		{
			return executeStoredProcForSchema;
		}

		public string K()
		{
			return maxLogFileSize;
		}

		public string Z()
		{
			return clientCulture;
		}

		public bool? Gl()
		{
			return sharedSetting;
		}

		public void P(bool? value)
		{
			sharedSetting = value;
		}

		public bool? GC()
		{
			return msAccessLinkedMode;
		}

		public void b(bool? value)
		{
			msAccessLinkedMode = value;
		}

		public int GV()
		{
			return sqlSchemaUsage;
		}

		public string GX()
		{
			return sqlSchemaTerm;
		}

		public string Gj()
		{
			return encryptionAlgorithm;
		}

		/// <summary>
		/// Upper-cases the name so matching ignores case, stores the parsed value and returns true;
		/// an unknown name returns false and changes nothing, and a null name throws at ToUpper.
		/// Unparsable numbers fall back per option, e.g. MAP TO LONG VARCHAR with "abc" stores 60
		/// while QUERY CACHE with "abc" stores -1.
		/// </summary>
		public bool g(string name, string value)
		{
			name = name.ToUpper();
			if (S.Equals(name) == true)
			{
				limitKeySize = ToInt(value, 0);
				return true;
			}
			else if (dcd.Equals(name) == true)
			{
				maximumColumnSize = ToInt(value, 0);
				return true;
			}
			else if (E.Equals(name) == true)
			{
				queryCache = ToInt(value, -1);
				return true;
			}
			else if (R.Equals(name) == true)
			{
				mapToLongVarchar = ToInt(value, 60);
				return true;
			}
			else if (Y.Equals(name) == true)
			{
				mapToWVarchar = ToBool(value, true);
				return true;
			}
			else if (N.Equals(name) == true)
			{
				mapToInt = ToBool(value, false);
				return true;
			}
			else if (o.Equals(name) == true || L.ToUpper().Equals(name) == true)
			{
				returnPersist = ToBool(value, true);
				return true;
			}
			else if (dce.Equals(name) == true || dci.ToUpper().Equals(name) == true)
			{
				// An unparsable value turns this option on, because the fallback here is true
				// while the constructor default is false.
				ignoreSchema = ToBool(value, true);
				return true;
			}
			else if (k.Equals(name) == true || dcj.ToUpper().Equals(name) == true)
			{
				executeStoredProcForSchema = ToBool(value, true);
				return true;
			}
			else if (W.Equals(name) == true || dck.ToUpper().Equals(name) == true)
			{
				maxLogFileSize = value;
				return true;
			}
			else if (c.Equals(name) == true)
			{
				clientCulture = value;
				return true;
			}
			else if (dcf.Equals(name) == true)
			{
				// Writes the static field, so the change is seen by all instances.
				msAccessLinkedMode = ToBool(value, true);
				return true;
			}
			else if (I.Equals(name) == true || gS.ToUpper().Equals(name) == true)
			{
				sqlSchemaUsage = ToInt(value, 0);
				return true;
			}
			else if (f.Equals(name) == true || gg.ToUpper().Equals(name) == true)
			{
				sqlSchemaTerm = value;
				return true;
			}
			else if (dcg.Equals(name) == true || gE.ToUpper().Equals(name) == true)
			{
				// A null value reaches Trim and throws; the other string options store null
				// unchanged.
				encryptionAlgorithm = value.Trim();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets an option from an attribute code. Numeric and boolean codes read value through
		/// BqM.I, and booleans count only 1 as true (2 gives false). String codes succeed only when
		/// the BqM string read returns null. Unknown codes, and string reads that return a non-null
		/// result, return false and leave the option unchanged.
		/// </summary>
		public bool C(long attribute, nint value, int encoding)
		{
			string text;
			switch (attribute)
			{
				case 20001:
					limitKeySize = BqM.I(value);
					return true;
				case 20002:
					maximumColumnSize = BqM.I(value);
					return true;
				case 20003:
					queryCache = BqM.I(value);
					return true;
				case 20004:
					mapToLongVarchar = BqM.I(value);
					return true;
				case 20005:
					mapToWVarchar = BqM.I(value) == 1;
					return true;
				case 20006:
					if (BqM.I(value, 0, -3, out text, encoding) == null)
					{
						clientCulture = text;
						return true;
					}
					return false;
				case 20007:
					mapToInt = BqM.I(value) == 1;
					return true;
				case 20008:
					returnPersist = BqM.I(value) == 1;
					return true;
				case 21001:
					ignoreSchema = BqM.I(value) == 1;
					return true;
				case 21002:
					executeStoredProcForSchema = BqM.I(value) == 1;
					return true;
				case 21003:
					if (BqM.I(value, 0, -3, out text, encoding) == null)
					{
						maxLogFileSize = text;
						return true;
					}
					return false;
				case 21004:
					// Writes the static field, so every instance sees the new value.
					msAccessLinkedMode = BqM.I(value) == 1;
					return true;
				case 21005:
					if (BqM.I(value, 0, -3, out text, encoding) == null)
					{
						encryptionAlgorithm = text.Trim();
						return true;
					}
					return false;
			}
			return false;
		}

		/// <summary>
		/// Returns the option for an attribute code as a BOk tagged Integer or String, for the same
		/// codes C accepts; booleans become 1 or 0, and an unknown code returns null.
		/// </summary>
		public BOk X(long attribute)
		{
			switch (attribute)
			{
				case 20001:
					return new BOk((int)attribute, BOE.Integer, limitKeySize);
				case 20002:
					return new BOk((int)attribute, BOE.Integer, maximumColumnSize);
				case 20003:
					return new BOk((int)attribute, BOE.Integer, queryCache);
				case 20004:
					return new BOk((int)attribute, BOE.Integer, mapToLongVarchar);
				case 20005:
					return new BOk((int)attribute, BOE.Integer, mapToWVarchar ? 1 : 0);
				case 20006:
					return new BOk((int)attribute, BOE.String, clientCulture);
				case 20007:
					return new BOk((int)attribute, BOE.Integer, mapToInt ? 1 : 0);
				case 20008:
					return new BOk((int)attribute, BOE.Integer, returnPersist ? 1 : 0);
				case 21001:
					return new BOk((int)attribute, BOE.Integer, ignoreSchema ? 1 : 0);
				case 21002:
					return new BOk((int)attribute, BOE.Integer, executeStoredProcForSchema ? 1 : 0);
				case 21003:
					return new BOk((int)attribute, BOE.String, maxLogFileSize);
				case 21004:
					return new BOk((int)attribute, BOE.Integer, (msAccessLinkedMode != null && (bool)msAccessLinkedMode == true) ? 1 : 0);
				case 21005:
					return new BOk((int)attribute, BOE.String, encryptionAlgorithm);
			}
			return null;
		}

		/// <summary>
		/// Convert.ToInt32 throws on non-numeric or out-of-range text such as "3000000000"; any
		/// such failure, like a null value, yields defaultValue.
		/// </summary>
		private int ToInt(string value, int defaultValue)
		{
			if (value != null)
			{
				try
				{
					return System.Convert.ToInt32(value);
				}
				catch
				{
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// When yM.bR returns true for "YES" and value, the result is true. Otherwise
		/// Convert.ToBoolean accepts only "True" or "False" in any case, with surrounding spaces
		/// allowed, and anything else, such as "1", falls back to defaultValue.
		/// </summary>
		private bool ToBool(string value, bool defaultValue)
		{
			if (value != null)
			{
				try
				{
					if (yM.bR("YES", value))
					{
						return true;
					}
					return System.Convert.ToBoolean(value);
				}
				catch
				{
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// Creates an instance of the type held in LJ.bba and reads the named property by
		/// reflection. A missing property or any exception yields defaultValue, while a property
		/// whose value is not a string yields null.
		/// </summary>
		private string ReadDefault(string propertyName, string defaultValue)
		{
			try
			{
				object settings = System.Activator.CreateInstance(LJ.bba);
				PropertyInfo property = LJ.bba.GetProperty(propertyName);
				if (property != null)
				{
					return property.GetValue(settings, null) as string;
				}
			}
			catch
			{
			}
			return defaultValue;
		}

		/// <summary>
		/// Passing null as the string fallback means a missing property and bad text both end in
		/// defaultValue through ToInt.
		/// </summary>
		private int ReadDefaultInt(string propertyName, int defaultValue)
		{
			return ToInt(ReadDefault(propertyName, null), defaultValue);
		}
		#endregion
	}

	/// <summary>
	/// Descriptor that keeps its header values here and its records in a set created on first use.
	/// P, e, D, S, U and a each first trace through the owner and then call N().
	/// </summary>
	sealed class BOW : BOn
	{
		#region Fields

		/// <summary>
		/// May be null; tracing and the owner notification in e are then skipped.
		/// </summary>
		private BOa owner;
		/// <summary>
		/// Created by R() or R(int, bool) on first use; V reports 0 while it is null and does not
		/// create it.
		/// </summary>
		private BqS records;
		private short allocType;
		private int arraySize;
		private int bindType;
		private nint arrayStatusPtr;
		private nint bindOffsetPtr;
		private nint rowsProcessedPtr;

		#endregion

		#region Class Constructors
		public BOW(BOa owner)
			: base()
		{
			this.owner = owner;

			SetDefaults();
		}
		#endregion

		#region Properties

		public short K()
		{
			return allocType;
		}

		public void t(short value)
		{
			allocType = value;
		}

		public int o()
		{
			return arraySize;
		}

		public void H(int value)
		{
			arraySize = value;
		}

		public int P()
		{
			return bindType;
		}

		public void N(int value)
		{
			bindType = value;
		}

		public int V()
		{
			return records == null ? 0 : records.e();
		}

		public nint H()
		{
			return arrayStatusPtr;
		}

		public void V(nint value)
		{
			arrayStatusPtr = value;
		}

		public nint l()
		{
			return bindOffsetPtr;
		}

		public void X(nint value)
		{
			bindOffsetPtr = value;
		}

		public nint m()
		{
			return rowsProcessedPtr;
		}

		public void F(nint value)
		{
			rowsProcessedPtr = value;
		}

		/// <summary>
		/// Unlike V, creates the record set if it is missing, so callers can always enumerate it,
		/// even when it is empty.
		/// </summary>
		public IEnumerable R()
		{
			if (records == null)
			{
				records = new BqS(this);
			}
			return records;
		}
		#endregion

		#region Methods

		internal BOa j()
		{
			return owner;
		}

		/// <summary>
		/// Copies this descriptor into target, including the same owner and a clone of the records;
		/// a null target copies nothing and still passes null to H.
		/// </summary>
		public int P(BOW target)
		{
			N(w, "SQLCopyDesc", "targetDescHandle: {0}",
				target);

			N();
			m(this, target);

			return H(null);
		}

		/// <summary>
		/// Calls owner.F with this descriptor before the base release through K, whose result is
		/// returned.
		/// </summary>
		public int e()
		{
			N(w, "SQLFreeHandle", "");

			N();
			if (owner != null)
			{
				owner.F(this);
			}
			return base.K();
		}

		/// <summary>
		/// Fetches record recNumber, creating it if missing, before the switch, so header
		/// identifiers such as 20 also create that record. Each identifier wraps one stored value
		/// in a BOk with its type tag, which BqM.y writes out. An unknown identifier passes Bqv.Q
		/// to H and writes nothing.
		/// </summary>
		public int D(short recNumber, short fieldIdentifier, nint value, long bufferLength, nint stringLength, int encoding)
		{
			N(w, "SQLGetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}, stringLength: {4}",
				recNumber, fieldIdentifier, value, bufferLength, stringLength);

			N();

			BOz error = null;
			BOk field = null;
			Bqc record = R(recNumber, true);
			switch (fieldIdentifier)
			{
				case 1099:
					field = new BOk(fieldIdentifier, BOE.Short, allocType);
					break;
				case 20:
					field = new BOk(fieldIdentifier, BOE.Integer, arraySize);
					break;
				case 21:
					field = new BOk(fieldIdentifier, BOE.Pointer, arrayStatusPtr);
					break;
				case 24:
					field = new BOk(fieldIdentifier, BOE.Pointer, bindOffsetPtr);
					break;
				case 25:
					field = new BOk(fieldIdentifier, BOE.Integer, bindType);
					break;
				case 1001:
					// records is non-null here because R(recNumber, true) above created it.
					field = new BOk(fieldIdentifier, BOE.Short, records.e());
					break;
				case 34:
					field = new BOk(fieldIdentifier, BOE.Pointer, rowsProcessedPtr);
					break;
				case 11:
					field = new BOk(fieldIdentifier, BOE.Integer, record.ddf);
					break;
				case 22:
					field = new BOk(fieldIdentifier, BOE.String, record.ddg);
					break;
				case 23:
					field = new BOk(fieldIdentifier, BOE.String, record.ddh);
					break;
				case 12:
					field = new BOk(fieldIdentifier, BOE.Integer, record.q);
					break;
				case 17:
					field = new BOk(fieldIdentifier, BOE.String, record.ddi);
					break;
				case 2:
					field = new BOk(fieldIdentifier, BOE.Short, record.n);
					break;
				case 1010:
					field = new BOk(fieldIdentifier, BOE.Pointer, record.ddk);
					break;
				case 1007:
					field = new BOk(fieldIdentifier, BOE.Short, record.D);
					break;
				case 26:
					field = new BOk(fieldIdentifier, BOE.Short, record.g());
					break;
				case 6:
					field = new BOk(fieldIdentifier, BOE.Integer, record.C);
					break;
				case 9:
					field = new BOk(fieldIdentifier, BOE.Short, record.ddm);
					break;
				case 1009:
					field = new BOk(fieldIdentifier, BOE.Pointer, record.V());
					break;
				case 18:
					field = new BOk(fieldIdentifier, BOE.String, record.ddn);
					break;
				case 1003:
					field = new BOk(fieldIdentifier, BOE.Integer, record.p);
					break;
				case 27:
					field = new BOk(fieldIdentifier, BOE.String, record.i);
					break;
				case 28:
					field = new BOk(fieldIdentifier, BOE.String, record.ddo);
					break;
				case 29:
					field = new BOk(fieldIdentifier, BOE.String, record.ddp);
					break;
				case 1011:
					field = new BOk(fieldIdentifier, BOE.String, record.ddq);
					break;
				case 1008:
					field = new BOk(fieldIdentifier, BOE.Short, record.ddr);
					break;
				case 32:
					field = new BOk(fieldIdentifier, BOE.Integer, record.X());
					break;
				case 1013:
					field = new BOk(fieldIdentifier, BOE.Integer, record.S);
					break;
				case 1004:
					field = new BOk(fieldIdentifier, BOE.Pointer, record.ddt);
					break;
				case 33:
					field = new BOk(fieldIdentifier, BOE.Short, record.ddu);
					break;
				case 1005:
					field = new BOk(fieldIdentifier, BOE.Short, record.l());
					break;
				case 35:
					field = new BOk(fieldIdentifier, BOE.Short, record.ddw);
					break;
				case 1006:
					field = new BOk(fieldIdentifier, BOE.Short, record.x);
					break;
				case 16:
					field = new BOk(fieldIdentifier, BOE.String, record.ddx);
					break;
				case 13:
					field = new BOk(fieldIdentifier, BOE.Short, record.ddy);
					break;
				case 15:
					field = new BOk(fieldIdentifier, BOE.String, record.d);
					break;
				case 1002:
					field = new BOk(fieldIdentifier, BOE.Short, record.ddz);
					break;
				case 14:
					field = new BOk(fieldIdentifier, BOE.String, record.dea);
					break;
				case 1012:
					field = new BOk(fieldIdentifier, BOE.Short, record.deb);
					break;
				case 8:
					field = new BOk(fieldIdentifier, BOE.Short, record.j());
					break;
				case 10:
					field = new BOk(fieldIdentifier, BOE.Short, record.A);
					break;
				default:
					error = Bqv.Q;
					break;
			}
			if (error != null)
			{
				return H(error);
			}
			else if (field != null)
			{
				// The double cast keeps only the low 16 bits: 70000 becomes 4464 and 40000 becomes
				// -25536.
				error = BqM.y(field, value, (int)(short)bufferLength, stringLength, typeof(int), encoding);
			}
			return H(error);
		}

		/// <summary>
		/// Writes name, type, subtype, length, precision, scale and nullable in that order and
		/// stops at the first error, so outputs written before that point keep their values.
		/// </summary>
		public int S(short recNumber, nint name, short bufferLength, nint stringLength, nint type, nint subType, nint length, nint precision, nint scale, nint nullable, int encoding)
		{
			N(w, "SQLGetDescRec", "recNumber: {0}, name: {1}, bufferLength: {2}, stringLength: {3}, type: {4}, subType: {5}, length: {6}, precision: {7}, scale: {8}, nullable: {9}",
				recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable);

			N();

			BOz error = null;
			Bqc record = R(recNumber, true);
			if ((error = BqM.y(record.ddq, name, (int)bufferLength, stringLength, typeof(int), true, encoding)) != null)
			{
				return H(error);
			}
			if ((error = BqM.w(record.ddz, type)) != null)
			{
				return H(error);
			}
			if ((error = BqM.w(record.D, subType)) != null)
			{
				return H(error);
			}
			if ((error = BqM.V(record.S, length)) != null)
			{
				return H(error);
			}
			if ((error = BqM.w(record.l(), precision)) != null)
			{
				return H(error);
			}
			if ((error = BqM.w(record.x, scale)) != null)
			{
				return H(error);
			}
			if ((error = BqM.w(record.ddr, nullable)) != null)
			{
				return H(error);
			}
			return H(null);
		}

		/// <summary>
		/// Identifiers with a bare break are accepted with no change and no error, as is any
		/// identifier the switch does not list; only a name write can return an error, the one from
		/// BqM.X.
		/// </summary>
		public int U(short recNumber, short fieldIdentifier, nint value, long bufferLength, int encoding)
		{
			N(w, "SQLSetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}",
				recNumber, fieldIdentifier, value, bufferLength);

			N();

			BOz error = null;
			Bqc record = R(recNumber, true);
			switch (fieldIdentifier)
			{
				// The alloc type is not changed here; t sets it.
				case 1099:
					break;
				case 20:
					arraySize = BqM.I(value);
					break;
				case 21:
					arrayStatusPtr = value;
					break;
				case 24:
					bindOffsetPtr = value;
					break;
				case 25:
					bindType = BqM.I(value);
					break;
				case 1001:
					records.P(BqM.N(value));
					break;
				case 34:
					rowsProcessedPtr = value;
					break;
				case 11:
				case 12:
				case 17:
				case 22:
				case 23:
					break;
				case 2:
					record.o(BqM.N(value));
					break;
				case 1010:
					record.ddk = value;
					break;
				case 1007:
					record.D = BqM.N(value);
					break;
				case 26:
					record.j(BqM.N(value));
					break;
				case 6:
				case 9:
					break;
				case 1009:
					record.V(value);
					break;
				case 18:
				case 27:
				case 28:
				case 29:
				case 1003:
					break;
				case 1011:
					error = BqM.X(value, (int)bufferLength, out record.ddq, encoding);
					// deb is cleared whenever a name is set, even when the conversion reported an
					// error.
					record.deb = 0;
					break;
				case 1008:
					break;
				case 32:
					record.Y(BqM.I(value));
					break;
				case 1013:
					record.S = BqM.I(value);
					break;
				case 1004:
					record.ddt = value;
					break;
				case 33:
					record.ddu = BqM.N(value);
					break;
				case 1005:
					record.Q(BqM.N(value));
					break;
				case 35:
					record.ddw = BqM.N(value);
					break;
				case 1006:
					record.x = BqM.N(value);
					break;
				case 13:
				case 15:
				case 16:
					break;
				case 1002:
					record.ddz = BqM.N(value);
					break;
				case 14:
					break;
				case 3:
				case 4:
				case 5:
				case 7:
				case 8:
				case 10:
				case 19:
				case 30:
				case 31:
				case 1012:
					break;
			}
			// Setting any field other than 1004, 1009 or 1010 clears the record's ddk pointer. For
			// example, a new type set through 1002 drops a pointer set earlier through 1010, and
			// header identifiers such as 20 clear it too.
			switch (fieldIdentifier)
			{
				case 1004:
				case 1009:
				case 1010:
					break;
				default:
					record.ddk = IntPtr.Zero;
					break;
			}
			return H(error);
		}

		/// <summary>
		/// Sets all the record's values in one step and, unlike U, leaves ddk holding data; length
		/// is narrowed to int.
		/// </summary>
		public int a(short recNumber, short type, short subType, long length, short precision, short scale, nint data, nint stringLength, nint indicator, int encoding)
		{
			N(w, "SQLSetDescRec", "recNumber: {0}, type: {1}, subType: {2}, length: {3}, precision: {4}, scale: {5}, data: {6}, stringLength: {7}, indicator: {8}",
				recNumber, type, subType, length, precision, scale, data, stringLength, indicator);

			N();

			Bqc record = R(recNumber, true);
			record.ddz = type;
			record.D = subType;
			record.S = (int)length;
			record.Q(precision);
			record.x = scale;
			record.ddk = data;
			record.ddt = stringLength;
			record.V(indicator);
			return H(null);
		}

		/// <summary>
		/// Does nothing while no record set exists.
		/// </summary>
		public void t()
		{
			if (records != null)
			{
				records.o();
			}
		}

		/// <summary>
		/// Copies source into target; nothing happens when target is null.
		/// </summary>
		public static void m(BOW source, BOW target)
		{
			if (target != null)
			{
				target.m(source);
			}
		}

		/// <summary>
		/// Shares the owner and pointer values with source but takes a clone of its record set; if
		/// Clone returns something that is not a BqS, records becomes null.
		/// </summary>
		public void m(BOW source)
		{
			owner = source.owner;
			records = source.records != null ? source.records.Clone() as BqS : null;
			allocType = source.allocType;
			arraySize = source.arraySize;
			bindType = source.bindType;
			arrayStatusPtr = source.arrayStatusPtr;
			bindOffsetPtr = source.bindOffsetPtr;
			rowsProcessedPtr = source.rowsProcessedPtr;
		}

		/// <summary>
		/// Passes count on only when a record set already exists; it does not create one.
		/// </summary>
		internal void b(int count)
		{
			if (records != null)
			{
				records.V(count);
			}
		}

		/// <summary>
		/// Creates the record set on first use, then asks it for record recNumber, passing create
		/// through unchanged.
		/// </summary>
		internal Bqc R(int recNumber, bool create)
		{
			if (records == null)
			{
				records = new BqS(this);
			}
			return records.g(recNumber, create);
		}

		/// <summary>
		/// The trace is dropped when there is no owner.
		/// </summary>
		internal void N(int level, string function, string format, params object[] args)
		{
			if (owner != null)
			{
				owner.b(this, level, function, format, args);
			}
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// allocType and arraySize start at 1, bindType at 0, and the three pointers at zero.
		/// </summary>
		private void SetDefaults()
		{
			allocType = 1;
			arraySize = 1;
			bindType = 0;
			arrayStatusPtr = IntPtr.Zero;
			bindOffsetPtr = IntPtr.Zero;
			rowsProcessedPtr = IntPtr.Zero;
		}
		#endregion
	}
}
