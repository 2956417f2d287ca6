/*
 * Base class for the metadata readers. It holds the connection t, the catalog daf, the schema Y,
 * an optional preset reader j and the type mapper s, and it declares the per-layout listing
 * methods. K picks HLL, HLH or HLk from the connection mode. The subclasses share uj to turn a
 * validator or CQL type name into a source type code, ul to order column definitions, and
 * EscapeLiteral to build queries. V describes a select's result columns by running the select,
 * which q builds with a row limit.
 */
using System;


namespace rcp200q
{
	internal abstract class HLe
	{
		protected internal HHL t;
		protected internal string daf;
		protected internal string Y;
		protected internal HHD j;

		public abstract ejR[] pe();
		public abstract ejR[] pN();
		public abstract eDD[] ub(string tableName);
		public abstract HFS[] pk();
		public abstract HFe[] uT(string tableName);
		public abstract string[] pw();

		/// <summary>
		/// Starts as a tS built with null. uc replaces it, and every later size and precision
		/// lookup goes through the new mapper.
		/// </summary>
		protected internal vz s = new tS(null);

		public static readonly string P = "CLUSTERING COLUMN";
		public static readonly string m = "DURATION COLUMN";
		public static string k = "partition_key";
		public static readonly string a = "clustering";
		public static readonly string e = "duration";
		public static readonly string U = "CQL_COLUMN_NAME";

		protected internal HLe(HHL connection, string catalog, string schema)
		{
			this.t = connection;
			this.daf = catalog;
			this.Y = schema;
		}

		public void uc(vz typeMapper)
		{
			this.s = typeMapper;
		}

		public string C()
		{
			string schema = this.Y;
			return schema;
		}

		/// <summary>
		/// Runs the select once. The first loop scans every row only to collect, through HLw.h,
		/// extra names found inside object[] or kDc values. The second loop builds one ejL per
		/// result field. Each collected name that i accepts is then added as a nullable column of
		/// type 16.
		/// </summary>
		public eDD[] V(HHR settings, eIv select, ewH<ewc> selectColumns)
		{
			eLF<eDD> columns = new eLF<eDD>();
			eLF<string> extraNames = new eLF<string>();
			string tableName = ((enu)select).g();
			string query = HLe.q(settings, select, this.t.O().cyt, this.t.O().cyu);
			HFD reader = new HFD(this.t, query, false);
			HLI[] fields = reader.U();
			while (reader.FQ())
			{
				for (int index = 0; index < fields.Length; index++)
				{
					object value = reader.ur(index);
					ewc column = select.jY().q(index);
					if (value is object[] || value is kDc)
					{
						HLw.h(settings, column.f(), value, extraNames);
					}
				}
			}
			for (int index = 0; index < fields.Length; index++)
			{
				HLI field = fields[index];
				string fieldTable = field.S();
				ewc column;
				kDc properties = new kDc();
				// When selectColumns holds an ecH at the same index, that column supplies the name
				// and label, and the raw field name is kept under CQL_COLUMN_NAME. Otherwise the
				// column is looked up by table and field name; when that lookup finds nothing, the
				// field name is used.
				if (selectColumns != null && index < selectColumns.n() && selectColumns.q(index) is ecH)
				{
					column = selectColumns.q(index);
					properties.f(HLe.U, field.L());
				}
				else
				{
					column = select.h(tableName, field.L());
				}
				string name = column != null ? column.f() : field.L();
				string label = column != null && column.lT() ? column.L() : name;
				int sourceType = field.n();
				string typeName = HLR.L(sourceType);
				int dataType = HLR.y(sourceType);
				if (sourceType == 14 && this.t.O().czd)
				{
					dataType = 16;
				}
				enP typeInfo = this.s.D(dataType, -1, -1, -1);
				int columnSize = typeInfo.bqu;
				int length = typeInfo.i;
				int precision = typeInfo.q;
				if (dataType == 7)
				{
					length = this.t.O().O;
					columnSize = this.t.O().O;
					precision = this.t.O().cyy;
				}
				bool nullable = true;
				properties.f("SystemDataType", typeName);
				eDD result = new ejL(index, this.daf, this.Y, fieldTable, fieldTable, name, label, dataType, 0, columnSize, length, precision, false, false, false, nullable, false, false, false, null, null, eje.O(null, properties));
				columns.Add(result);
			}
			// Extra columns continue the numbering after the fields. With 3 fields, ordinal starts
			// at 2 and the pre-increment gives the first extra 3; with no fields it starts at -1,
			// so the first extra gets 0.
			int ordinal = columns.jN() > 0 ? columns.jN() - 1 : -1;
			kDv<string> enumerator = extraNames.f();
			try
			{
				while (enumerator.MoveNext())
				{
					string extraName = enumerator.Current;
					if (HLe.i(selectColumns, extraName))
					{
						ewc column = select.h(tableName, extraName);
						string label = (column != null && column.lT()) ? column.L() : extraName;
						string typeName = "string";
						int dataType = 16;
						enP typeInfo = this.s.D(dataType, this.t.O().cyx, -1, -1);
						int columnSize = typeInfo.bqu;
						int length = typeInfo.i;
						int precision = typeInfo.q;
						bool nullable = true;
						kDc properties = new kDc();
						properties.f("SystemDataType", typeName);
						eDD extra = new ejL(++ordinal, this.daf, this.Y, tableName, tableName, extraName, label, dataType, 0, columnSize, length, precision, false, false, false, nullable, false, false, false, null, null, eje.O(null, properties));
						columns.Add(extra);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return columns.y(typeof(eDD));
		}

		/// <summary>
		/// Returns the first column whose name matches per kDP.O, or null when none does, including
		/// for an empty array.
		/// </summary>
		public static eDD L(eDD[] columns, string name)
		{
			int index = 0;
			eDD column;
			string columnName;
			eDD result;
			while (index < columns.Length)
			{
				column = columns[index];
				columnName = column.g();
				if (kDP.O(columnName, name))
				{
					result = column;
					return result;
				}
				index++;
			}
			result = null;
			return result;
		}

		/// <summary>
		/// The prefix tests run in order and the first match wins. "timeuuid" and "timestamp" are
		/// tested before the bare "time" prefix, which would otherwise give 18 for both, and
		/// "frozen&lt;tuple" is tested before "frozen&lt;". Each test accepts a marshal class name
		/// or a CQL type name. Anything unmatched gets 13, the same code as text. A null argument
		/// throws.
		/// </summary>
		public static int uj(string b)
		{
			int result;
			if (b.StartsWith("org.apache.cassandra.db.marshal.AsciiType") || b.StartsWith("ascii"))
			{
				result = 1;
				return result;
			}
            if (b.StartsWith("org.apache.cassandra.db.marshal.LongType") || b.StartsWith("bigint"))
			{
				result = 2;
				return result;
			}
			if (b.StartsWith("counter"))
			{
				result = 5;
				return result;
			}
			if (b.StartsWith("smallint"))
			{
				result = 19;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.BytesType") || b.StartsWith("blob"))
			{
				result = 3;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.BooleanType") || b.StartsWith("boolean"))
			{
				result = 4;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.DecimalType") || b.StartsWith("decimal"))
			{
				result = 6;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.DoubleType") || b.StartsWith("double"))
			{
				result = 7;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.FloatType") || b.StartsWith("float"))
			{
				result = 8;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.InetAddressType") || b.StartsWith("inet"))
			{
				result = 16;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.Int32Type") || b.StartsWith("int"))
			{
				result = 9;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.UTF8Type") || b.StartsWith("text"))
			{
				result = 13;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.TimestampType") || b.StartsWith("timestamp"))
			{
				result = 11;
				return result;
			}
			if (b.StartsWith("date"))
			{
				result = 17;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.TimeUUIDType") || b.StartsWith("timeuuid"))
			{
				result = 15;
				return result;
			}
			if (b.StartsWith("time"))
			{
				result = 18;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.UUIDType") || b.StartsWith("uuid"))
			{
				result = 12;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.IntegerType") || b.StartsWith("varint"))
			{
				result = 14;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.MapType") || b.StartsWith("map"))
			{
				result = 33;
				return result;
			}
            if (b.StartsWith("org.apache.cassandra.db.marshal.ListType") || b.StartsWith("list<"))
			{
				result = 32;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.SetType") || b.StartsWith("set<"))
			{
				result = 34;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.TupleType") || b.StartsWith("frozen<tuple"))
			{
				result = 49;
				return result;
			}
			if (b.StartsWith("org.apache.cassandra.db.marshal.UserType") || b.StartsWith("frozen<"))
			{
				result = 48;
				return result;
			}
			if (b.StartsWith("tinyint"))
			{
				result = 20;
				return result;
			}
			if (b.StartsWith("duration"))
			{
				result = 0;
				return result;
			}
			result = 13;
			return result;
		}

		/// <summary>
		/// The row limit is the smaller of the settings limit B and the select's own limit g; a
		/// non-positive select limit counts as none. With limit 1000, a select limit of 50 gives
		/// 50, 5000 gives 1000 and 0 gives 1000. " ALLOW FILTERING" is appended to the generated
		/// text when requested.
		/// </summary>
		protected internal static string q(HHR settings, eIv select, bool caseSensitive, bool allowFiltering)
		{
			int limit = settings.B();
			int requested = select.g();
			limit = ((requested > 0) ? ((requested >= limit) ? limit : requested) : limit);
			enM builder = HHx.q(caseSensitive, false);
			builder.i(select);
			builder.J(new evL(new evH(evF.Number, limit.ToString())), null);
			string text = builder.D();
			if (allowFiltering)
			{
				text += " ALLOW FILTERING";
			}
			return text;
		}

		/// <summary>
		/// Returns true for a null or empty list, so every name is accepted in that case. Otherwise
		/// it returns true only when some element is an ecH that Equals the name.
		/// </summary>
		protected internal static bool i(ewH<ewc> selectColumns, string name)
		{
			bool found = false;
			bool noColumns = selectColumns == null || selectColumns.n() == 0;
			if (noColumns)
			{
				found = true;
			}
			else
			{
				ewF<ewc> enumerator = selectColumns.L();
				try
				{
					while (enumerator.MoveNext())
					{
						ewc current = enumerator.Current;
						if (current is ecH && current.Equals(name))
						{
							found = true;
							break;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return found;
		}

		/// <summary>
		/// HHv.br gives HLL, HHv.p gives HLH, and any other mode, including HHv.at, gives HLk.
		/// </summary>
		public static HLe K(HHL connection, string catalog, string schema)
		{
			HLe result;
			if (connection.O().K == HHv.br)
			{
				result = new HLL(connection, catalog, schema);
			}
			else if (connection.O().K == HHv.p)
			{
				result = new HLH(connection, catalog, schema);
			}
			else
			{
				result = new HLk(connection, catalog, schema);
			}
			return result;
		}

		/// <summary>
		/// Bubble sort in place into descending order of position l. Each pass carries larger
		/// values toward the front and stops early once a pass makes no swap. Positions 0, 2, 1
		/// become 2, 1, 0. Equal positions keep their order, and arrays of length 0 or 1 are left
		/// as they are.
		/// </summary>
		protected internal void ul(HFe[] columns)
		{
			for (int pass = 0; pass < columns.Length - 1; pass++)
			{
				bool swapped = false;
				for (int index = columns.Length - 1; index > pass; index--)
				{
					if (columns[index].l > columns[index - 1].l)
					{
						HFe temp = columns[index];
						columns[index] = columns[index - 1];
						columns[index - 1] = temp;
						swapped = true;
					}
				}
				if (!swapped)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Doubles single quotes so a name can sit inside a quoted literal: it's becomes it''s.
		/// Null stays null.
		/// </summary>
		protected internal static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
