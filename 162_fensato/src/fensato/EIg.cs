/*
 * Parses a type declaration by wrapping the string in a VMJ token reader. ParseType peeks with U()
 * and consumes with o(), and it dispatches on the keyword to the tuple, list, set, map or frozen
 * parser, or else to a native lookup. The composite parsers call ParseType recursively. Each
 * builds a descriptor carrying databaseName, a kind name, the child descriptors and their bb
 * codes. User types registered through bD are stored in userTypes and are reachable only as
 * frozen<name>, so a type must be registered before any declaration that names it is parsed.
 */
using fensato;
using System;

namespace fensato
{
	/// <summary>
	/// Parses column type declarations into DataTypeDescriptor descriptors and keeps a per-instance registry of
	/// user-defined types, which frozen&lt;...&gt; can name.
	/// </summary>
	internal sealed class EIg
	{
		private string databaseName = null;
		/// <summary>
		/// Filled only by AddUserType and read only by ParseFrozen, keyed by the user type's name
		/// b.
		/// </summary>
		private OJM<string, DataTypeDescriptor> userTypes = new OJM<string, DataTypeDescriptor>();

		public EIg(string database)
		{
			databaseName = database;
		}

		/// <summary>
		/// Returns after one complete type has been read; any tokens left in the reader are not
		/// examined.
		/// </summary>
		public DataTypeDescriptor b(string str)
		{
			DataTypeDescriptor v = ParseType(new VMJ(str));
			return v;
		}

		private void AddUserType(UserType table)
		{
			// C and B are read as parallel arrays: C[i] is a field name and B[i] is its type text,
			// so B must be at least as long as C. For example, C = {"x", "y"} and B = {"int",
			// "text"} give the codes {0x09, 0x0D}.
			int[] types = new int[table.C.Length];
			DataTypeDescriptor[] colTypes = new DataTypeDescriptor[table.C.Length];
			string[] names = new string[table.C.Length];

			for (int i = 0; i < table.C.Length; i++)
			{
				// Field types go through the full parser, so a field can refer to an earlier
				// registered user type, but only in the frozen<...> form.
				DataTypeDescriptor type = ParseType(new VMJ((string)table.B[i]));
				colTypes[i] = type;
				types[i] = bb(type.m());
				names[i] = (string)table.C[i];
			}

			// The registered descriptor is named after the user type itself, not a kind such as
			// "tuple", and its field names come from C.
			this.userTypes.n(table.b, new DataTypeDescriptor(databaseName, table.b, types, colTypes, names));
		}

		private DataTypeDescriptor ParseType(VMJ tk)
		{
			// The keyword is only peeked here. Each branch consumes it before its sub-parser
			// expects "<". Any other token, including a bare user type name, falls through to the
			// native lookup and throws there.
			VMb t = tk.U();
			DataTypeDescriptor n;

			if ("tuple".Equals(t.h))
			{
				tk.o(); // tuple
				n = ParseTuple(tk);
			}

			else
			if ("list".Equals(t.h))
			{
				tk.o(); // list
				n = ParseList(tk);
			}

			else
			if ("set".Equals(t.h))
			{
				tk.o(); // set
				n = ParseSet(tk);
			}

			else
			if ("map".Equals(t.h))
			{
				tk.o(); // map
				n = ParseMap(tk);
			}

			else
			if ("frozen".Equals(t.h))
			{
				tk.o(); // [frozen]
				n = ParseFrozen(tk);
			}

			else
			{
				n = ParseNativeType(tk);
			}

			return n;
		}

		private DataTypeDescriptor ParseNativeType(VMJ tk)
		{
			// The token is consumed before the lookup, so on failure it is already gone from the
			// reader. The message is built from t's string form.
			VMb t = tk.o();
			DataTypeDescriptor z = GetNativeType(t.h);

			if (z == null)
			{
				throw new Exception(t + " is not native type.");
			}

			DataTypeDescriptor n = z;
			return n;
		}

		private DataTypeDescriptor ParseFrozen(VMJ tk)
		{
			// If the next token names a registered user type, that shared descriptor is returned
			// and the token is consumed. Otherwise the inner type is parsed normally, so
			// frozen<list<int>> yields the same kind of descriptor as list<int> and the frozen
			// wrapper leaves no trace. A user type name is checked before native names, so it wins
			// over a native name of the same spelling.
			tk.e("<");
			VMb t = tk.U();

			if (userTypes.ContainsKey(t.h))
			{
				tk.o();
				tk.e(">");
				DataTypeDescriptor z = userTypes.m(t.h);
				DataTypeDescriptor n = z;
				return n;
			}

			else
			{
				DataTypeDescriptor type = ParseType(tk);
				tk.e(">");

				DataTypeDescriptor n = type;
				return n;
			}
		}

		/// <summary>
		/// Uses an exact, case-sensitive comparison of the token against each cached descriptor's
		/// m(). Because it matched on m(), the descriptor returned has m() equal to the token, and
		/// bb can then code it. Every use of a native type shares one static instance. The method
		/// returns null when nothing matches.
		/// </summary>
		private DataTypeDescriptor GetNativeType(string cass_type)
		{
			if (AsciiType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = AsciiType;
				return n;
			}

			else
			if (BigintType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = BigintType;
				return n;
			}

			else
			if (BlobType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = BlobType;
				return n;
			}

			else
			if (BooleanType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = BooleanType;
				return n;
			}

			else
			if (CounterType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = CounterType;
				return n;
			}

			else
			if (DateType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = DateType;
				return n;
			}

			else
			if (DecimalType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = DecimalType;
				return n;
			}

			else
			if (DoubleType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = DoubleType;
				return n;
			}

			else
			if (FloatType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = FloatType;
				return n;
			}

			else
			if (InetType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = InetType;
				return n;
			}

			else
			if (IntType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = IntType;
				return n;
			}

			else
			if (SmallintType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = SmallintType;
				return n;
			}

			else
			if (TextType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = TextType;
				return n;
			}

			else
			if (TimeType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = TimeType;
				return n;
			}

			else
			if (TimestampType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = TimestampType;
				return n;
			}

			else
			if (TimeuuidType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = TimeuuidType;
				return n;
			}

			else
			if (TinyintType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = TinyintType;
				return n;
			}

			else
			if (UuidType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = UuidType;
				return n;
			}
			else
			if (VarcharType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = VarcharType;
				return n;
			}

			else
			if (VarintType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = VarintType;
				return n;
			}

			else
			if (EmptyType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = EmptyType;
				return n;
			}

			else
			if (DurationType.m().Equals(cass_type))
			{
				DataTypeDescriptor n = DurationType;
				return n;
			}

			else
			{
				return null;
			}
		}

		/// <summary>
		/// At least one element is required. In tuple&lt;&gt;, ParseType meets "&gt;" first, and
		/// the native lookup throws.
		/// </summary>
		private DataTypeDescriptor ParseTuple(VMJ tk)
		{
			tk.e("<");

			VJI<DataTypeDescriptor> v = new VJI<DataTypeDescriptor>();
			DataTypeDescriptor type;
			VMb t;

			while (true)
			{
				type = ParseType(tk);
				v.Add(type);

				// Any token other than "," ends the element list and is left in the reader for the
				// closing e(">").
				t = tk.U();
				if (t.b(","))
				{
					tk.o();
				}
				else
				{
					break;
				}
			}

			tk.e(">");

			// Each element's name is its own m(). For example, tuple<int,text> gives the names
			// {"int", "text"} and the codes {0x09, 0x0D}.
			int[] types = new int[v.dH()];
			DataTypeDescriptor[] colTypes = new DataTypeDescriptor[v.dH()];
			string[] names = new string[v.dH()];

			for (int i = 0; i < v.dH(); i++)
			{
				DataTypeDescriptor e = v.AR(i);
				colTypes[i] = e;
				types[i] = bb(e.m());
				names[i] = e.m();
			}

			DataTypeDescriptor n = new DataTypeDescriptor(databaseName, "tuple", types, colTypes, names);
			return n;
		}

		private DataTypeDescriptor ParseList(VMJ tk)
		{
			tk.e("<");
			DataTypeDescriptor type = ParseType(tk);
			tk.e(">");

			// A list holds a single element code and descriptor, and its names array is null. The
			// same holds for set below.
			DataTypeDescriptor n = new DataTypeDescriptor(databaseName, "list", new int[]{ bb(type.m()) }, new DataTypeDescriptor[]{ type }, null);
			return n;
		}

		private DataTypeDescriptor ParseSet(VMJ tk)
		{
			tk.e("<");
			DataTypeDescriptor type = ParseType(tk);
			tk.e(">");

			DataTypeDescriptor n = new DataTypeDescriptor(databaseName, "set", new int[]{ bb(type.m()) }, new DataTypeDescriptor[]{ type }, null);
			return n;
		}

		private DataTypeDescriptor ParseMap(VMJ tk)
		{
			tk.e("<");
			// The key goes through ParseNativeType, so a collection, tuple or frozen key throws.
			// The value may be any type. The codes come out ordered key first, then value.
			DataTypeDescriptor key = ParseNativeType(tk);
			tk.e(",");
			DataTypeDescriptor val = ParseType(tk);
			tk.e(">");

			DataTypeDescriptor n = new DataTypeDescriptor(databaseName, "map", new int[]{ bb(key.m()), bb(val.m()) }, new DataTypeDescriptor[]{ key, val }, null);
			return n;
		}

		/// <summary>
		/// Maps a type name to the code stored in descriptors. text and varchar share 0x0D. Names
		/// not listed here, such as empty, duration, frozen or any user type name, give 0.
		/// </summary>
		public static int bb(string str)
		{
			if ("ascii".Equals(str))
			{
				return 0x01;
			}

			else
			if ("bigint".Equals(str))
			{
				return 0x02;
			}

			else
			if ("blob".Equals(str))
			{
				return 0x03;
			}

			else
			if ("boolean".Equals(str))
			{
				return 0x04;
			}

			else
			if ("counter".Equals(str))
			{
				return 0x05;
			}

			else
			if ("date".Equals(str))
			{
				return 0x11;
			}

			else
			if ("decimal".Equals(str))
			{
				return 0x06;
			}

			else
			if ("double".Equals(str))
			{
				return 0x07;
			}

			else
			if ("float".Equals(str))
			{
				return 0x08;
			}

			else
			if ("inet".Equals(str))
			{
				return 0x10;
			}

			else
			if ("int".Equals(str))
			{
				return 0x09;
			}

			else
			if ("smallint".Equals(str))
			{
				return 0x13;
			}

			else
			if ("text".Equals(str))
			{
				return 0x0D;
			}

			else
			if ("time".Equals(str))
			{
				return 0x12;
			}

			else
			if ("timestamp".Equals(str))
			{
				return 0x0B;
			}

			else
			if ("timeuuid".Equals(str))
			{
				return 0x0F;
			}

			else
			if ("tinyint".Equals(str))
			{
				return 0x14;
			}
			else
			if ("uuid".Equals(str))
			{
				return 0x0C;
			}

			else
			if ("varchar".Equals(str))
			{
				return 0x0D;
			}

			else
			if ("varint".Equals(str))
			{
				return 0x0E;
			}

			else
			if ("list".Equals(str))
			{
				return 0x20;
			}

			else
			if ("set".Equals(str))
			{
				return 0x22;
			}

			else
			if ("map".Equals(str))
			{
				return 0x21;
			}

			else
			if ("tuple".Equals(str))
			{
				return 0x31;
			}

			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Public entry for registering a user type. It must run before parsing any declaration
		/// that uses frozen&lt;name&gt; for that type.
		/// </summary>
		public void bD(UserType ti)
		{
			AddUserType(ti);
		}

		/// <summary>
		/// These single-name descriptors are static and shared across every EIg instance. Unlike
		/// the composite ones, they carry no databaseName.
		/// </summary>
		private static readonly DataTypeDescriptor AsciiType = new DataTypeDescriptor("ascii");
		private static readonly DataTypeDescriptor BigintType = new DataTypeDescriptor("bigint");
		private static readonly DataTypeDescriptor BlobType = new DataTypeDescriptor("blob");
		private static readonly DataTypeDescriptor BooleanType = new DataTypeDescriptor("boolean");
		private static readonly DataTypeDescriptor CounterType = new DataTypeDescriptor("counter");
		private static readonly DataTypeDescriptor DateType = new DataTypeDescriptor("date");
		private static readonly DataTypeDescriptor DecimalType = new DataTypeDescriptor("decimal");
		private static readonly DataTypeDescriptor DoubleType = new DataTypeDescriptor("double");
		private static readonly DataTypeDescriptor FloatType = new DataTypeDescriptor("float");
		private static readonly DataTypeDescriptor InetType = new DataTypeDescriptor("inet");
		private static readonly DataTypeDescriptor IntType = new DataTypeDescriptor("int");
		private static readonly DataTypeDescriptor SmallintType = new DataTypeDescriptor("smallint");
		private static readonly DataTypeDescriptor TextType = new DataTypeDescriptor("text");
		private static readonly DataTypeDescriptor TimeType = new DataTypeDescriptor("time");
		private static readonly DataTypeDescriptor TimestampType = new DataTypeDescriptor("timestamp");
		private static readonly DataTypeDescriptor TimeuuidType = new DataTypeDescriptor("timeuuid");
		private static readonly DataTypeDescriptor TinyintType = new DataTypeDescriptor("tinyint");
		private static readonly DataTypeDescriptor UuidType = new DataTypeDescriptor("uuid");
		private static readonly DataTypeDescriptor VarcharType = new DataTypeDescriptor("varchar");
		private static readonly DataTypeDescriptor VarintType = new DataTypeDescriptor("varint");
		private static readonly DataTypeDescriptor EmptyType = new DataTypeDescriptor("empty");
		private static readonly DataTypeDescriptor DurationType = new DataTypeDescriptor("duration");
	}
}
