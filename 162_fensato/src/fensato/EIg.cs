using fensato;
using System;

namespace fensato
{
	/// <summary>
	/// Parses column type declarations into EdN descriptors and keeps a per-instance registry of
	/// user-defined types, which frozen&lt;...&gt; can name.
	/// </summary>
	internal sealed class EIg
	{
		private string databaseName = null;
		private OJM<string, EdN> userTypes = new OJM<string, EdN>();

		public EIg(string database)
		{
			databaseName = database;
		}

		/// <summary>
		/// Parses one complete type declaration such as "map&lt;text,
		/// frozen&lt;list&lt;int&gt;&gt;&gt;"; the whole string is read through a single VMJ.
		/// </summary>
		public EdN b(string str)
		{
			EdN v = ParseType(new VMJ(str));
			return v;
		}

		/// <summary>
		/// Registers a user-defined type under table.b, with one field for each entry of C and B,
		/// which are read as parallel arrays. A later type with the same name goes through
		/// userTypes.n.
		/// </summary>
		private void AddUserType(UserType table)
		{
			int[] types = new int[table.C.Length];
			EdN[] colTypes = new EdN[table.C.Length];
			string[] names = new string[table.C.Length];

			for (int i = 0; i < table.C.Length; i++)
			{
				// Field types are parsed in the order given, so a field may name a user type only
				// if that type was registered earlier.
				EdN type = ParseType(new VMJ((string)table.B[i]));
				colTypes[i] = type;
				// A field whose type has no code in bb, such as a user type or "empty", is stored
				// as 0.
				types[i] = bb(type.m());
				names[i] = (string)table.C[i];
			}

			this.userTypes.n(table.b, new EdN(databaseName, table.b, types, colTypes, names));
		}

		private EdN ParseType(VMJ tk)
		{
			// U looks at the next token without taking it, so the native-type path can still read
			// the name with o().
			VMb t = tk.U();
			EdN n;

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
				// Anything that is not a collection keyword is taken as a native type name. A user
				// type name used outside frozen<...> throws here.
				n = ParseNativeType(tk);
			}

			return n;
		}

		private EdN ParseNativeType(VMJ tk)
		{
			VMb t = tk.o();
			EdN z = GetNativeType(t.h);

			if (z == null)
			{
				// Unknown names fail the whole parse rather than producing a null descriptor.
				throw new Exception(t + " is not native type.");
			}

			EdN n = z;
			return n;
		}

		private EdN ParseFrozen(VMJ tk)
		{
			tk.e("<");
			VMb t = tk.U();

			// Inside frozen<...> a registered user type name is matched first, so a user type is
			// never looked up as a native type. Any other content is parsed as an ordinary type
			// and the frozen wrapper leaves no trace in the result.
			if (userTypes.ContainsKey(t.h))
			{
				tk.o();
				tk.e(">");
				EdN z = userTypes.m(t.h);
				EdN n = z;
				return n;
			}

			else
			{
				EdN type = ParseType(tk);
				tk.e(">");

				EdN n = type;
				return n;
			}
		}

		/// <summary>
		/// Returns the shared static descriptor for a native name, or null when none matches. The
		/// match uses each descriptor's m(), which is compared with the name exactly, case
		/// included.
		/// </summary>
		private EdN GetNativeType(string cass_type)
		{
			if (AsciiType.m().Equals(cass_type))
			{
				EdN n = AsciiType;
				return n;
			}

			else
			if (BigintType.m().Equals(cass_type))
			{
				EdN n = BigintType;
				return n;
			}

			else
			if (BlobType.m().Equals(cass_type))
			{
				EdN n = BlobType;
				return n;
			}

			else
			if (BooleanType.m().Equals(cass_type))
			{
				EdN n = BooleanType;
				return n;
			}

			else
			if (CounterType.m().Equals(cass_type))
			{
				EdN n = CounterType;
				return n;
			}

			else
			if (DateType.m().Equals(cass_type))
			{
				EdN n = DateType;
				return n;
			}

			else
			if (DecimalType.m().Equals(cass_type))
			{
				EdN n = DecimalType;
				return n;
			}

			else
			if (DoubleType.m().Equals(cass_type))
			{
				EdN n = DoubleType;
				return n;
			}

			else
			if (FloatType.m().Equals(cass_type))
			{
				EdN n = FloatType;
				return n;
			}

			else
			if (InetType.m().Equals(cass_type))
			{
				EdN n = InetType;
				return n;
			}

			else
			if (IntType.m().Equals(cass_type))
			{
				EdN n = IntType;
				return n;
			}

			else
			if (SmallintType.m().Equals(cass_type))
			{
				EdN n = SmallintType;
				return n;
			}

			else
			if (TextType.m().Equals(cass_type))
			{
				EdN n = TextType;
				return n;
			}

			else
			if (TimeType.m().Equals(cass_type))
			{
				EdN n = TimeType;
				return n;
			}

			else
			if (TimestampType.m().Equals(cass_type))
			{
				EdN n = TimestampType;
				return n;
			}

			else
			if (TimeuuidType.m().Equals(cass_type))
			{
				EdN n = TimeuuidType;
				return n;
			}

			else
			if (TinyintType.m().Equals(cass_type))
			{
				EdN n = TinyintType;
				return n;
			}

			else
			if (UuidType.m().Equals(cass_type))
			{
				EdN n = UuidType;
				return n;
			}
			else
			if (VarcharType.m().Equals(cass_type))
			{
				EdN n = VarcharType;
				return n;
			}

			else
			if (VarintType.m().Equals(cass_type))
			{
				EdN n = VarintType;
				return n;
			}

			else
			if (EmptyType.m().Equals(cass_type))
			{
				EdN n = EmptyType;
				return n;
			}

			else
			if (DurationType.m().Equals(cass_type))
			{
				EdN n = DurationType;
				return n;
			}

			else
			{
				return null;
			}
		}

		private EdN ParseTuple(VMJ tk)
		{
			tk.e("<");

			VJI<EdN> v = new VJI<EdN>();
			EdN type;
			VMb t;

			// Reads one or more element types separated by commas. An empty "tuple<>" fails,
			// because ParseType is always called before a comma is checked for.
			while (true)
			{
				type = ParseType(tk);
				v.Add(type);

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

			int[] types = new int[v.dH()];
			EdN[] colTypes = new EdN[v.dH()];
			string[] names = new string[v.dH()];

			for (int i = 0; i < v.dH(); i++)
			{
				EdN e = v.AR(i);
				colTypes[i] = e;
				types[i] = bb(e.m());
				// Tuple elements have no names of their own, so each one is named by its type
				// name. "tuple<int, int>" gives two elements both named "int".
				names[i] = e.m();
			}

			EdN n = new EdN(databaseName, "tuple", types, colTypes, names);
			return n;
		}

		private EdN ParseList(VMJ tk)
		{
			tk.e("<");
			EdN type = ParseType(tk);
			tk.e(">");

			EdN n = new EdN(databaseName, "list", new int[]{ bb(type.m()) }, new EdN[]{ type }, null);
			return n;
		}

		private EdN ParseSet(VMJ tk)
		{
			tk.e("<");
			EdN type = ParseType(tk);
			tk.e(">");

			EdN n = new EdN(databaseName, "set", new int[]{ bb(type.m()) }, new EdN[]{ type }, null);
			return n;
		}

		private EdN ParseMap(VMJ tk)
		{
			tk.e("<");
			// Map keys go through ParseNativeType, so a collection or frozen key such as
			// map<frozen<list<int>>, int> throws.
			EdN key = ParseNativeType(tk);
			tk.e(",");
			EdN val = ParseType(tk);
			tk.e(">");

			EdN n = new EdN(databaseName, "map", new int[]{ bb(key.m()), bb(val.m()) }, new EdN[]{ key, val }, null);
			return n;
		}

		/// <summary>
		/// Maps a type name to its numeric type code and returns 0 for unknown names. "text" and
		/// "varchar" share 0x0D. "empty", "duration" and user types also give 0.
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

		public void bD(UserType ti)
		{
			AddUserType(ti);
		}

		/// <summary>
		/// Native descriptors are shared by every instance and every parse, so callers must not
		/// change them.
		/// </summary>
		private static readonly EdN AsciiType = new EdN("ascii");
		private static readonly EdN BigintType = new EdN("bigint");
		private static readonly EdN BlobType = new EdN("blob");
		private static readonly EdN BooleanType = new EdN("boolean");
		private static readonly EdN CounterType = new EdN("counter");
		private static readonly EdN DateType = new EdN("date");
		private static readonly EdN DecimalType = new EdN("decimal");
		private static readonly EdN DoubleType = new EdN("double");
		private static readonly EdN FloatType = new EdN("float");
		private static readonly EdN InetType = new EdN("inet");
		private static readonly EdN IntType = new EdN("int");
		private static readonly EdN SmallintType = new EdN("smallint");
		private static readonly EdN TextType = new EdN("text");
		private static readonly EdN TimeType = new EdN("time");
		private static readonly EdN TimestampType = new EdN("timestamp");
		private static readonly EdN TimeuuidType = new EdN("timeuuid");
		private static readonly EdN TinyintType = new EdN("tinyint");
		private static readonly EdN UuidType = new EdN("uuid");
		private static readonly EdN VarcharType = new EdN("varchar");
		private static readonly EdN VarintType = new EdN("varint");
		private static readonly EdN EmptyType = new EdN("empty");
		private static readonly EdN DurationType = new EdN("duration");
	}
}
