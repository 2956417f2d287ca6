/*
 * Reads metadata from the system_schema tables; HLe.K creates this reader when the connection mode
 * is HHv.br. pe and pw list table names, with pe also carrying comments; pN lists views; pk lists
 * user types with their field names and types; uT returns raw column definitions. ub sorts the uT
 * rows by position with ul and turns each remaining row into an ejL column. Keyspace and table
 * names are quote-escaped before they are formatted into the queries.
 */
using System;


namespace rcp200q
{
	internal sealed class HLL : HLe
	{
		private static readonly string TablesQuery = "SELECT table_name, comment FROM system_schema.tables WHERE keyspace_name='{0}'";

		private static readonly string ViewsQuery = "SELECT view_name, comment FROM system_schema.views WHERE keyspace_name='{0}'";

		private static readonly string ColumnsQuery = "SELECT column_name, kind, type, table_name, position FROM system_schema.columns WHERE keyspace_name='{0}' AND table_name = '{1}'";

		private static readonly string TypesQuery = "SELECT type_name, field_names, field_types FROM system_schema.types WHERE keyspace_name='{0}'";

		public HLL(HHL connection, string catalog, string schema) : base(connection, catalog, schema)
		{
		}

		public override ejR[] pe()
		{
			eLv tables = new eLv();
			string format = HLL.TablesQuery;
			string[] args = new string[1];
			args[0] = HLe.EscapeLiteral(this.Y);
			string command = nR.xV(format, args);
			HFD reader = new HFD(this.t, command, false);
			while (reader.FQ())
			{
				string tableName = (string)reader.ur(0);
				string comment = (string)reader.ur(1);
				ejR table = new ejR(this.daf, this.Y, tableName, "TABLE", null, comment, false, null);
				tables.f(table);
			}
			return tables.L();
		}

		public override ejR[] pN()
		{
			eLv views = new eLv();
			string format = HLL.ViewsQuery;
			string[] args = new string[1];
			args[0] = HLe.EscapeLiteral(this.Y);
			string command = nR.xV(format, args);
			HHD reader;
			// When a reader is preset in j, it is read instead of running the views query, and the
			// formatted command goes unused.
			if (this.j != null)
			{
				reader = this.j;
			}
			else
			{
				reader = new HFD(this.t, command, false);
			}
			while (reader.uY())
			{
				string viewName = (string)reader.ur(0);
				string comment = (string)reader.ur(1);
				ejR view = new ejR(this.daf, this.Y, viewName, "VIEW", null, comment, false, null);
				views.f(view);
			}
			return views.L();
		}

		public override eDD[] ub(string tableName)
		{
			jR columns = new jR();
			HFe[] definitions = this.uT(tableName);
			this.ul(definitions);
			// index is the position in the sorted array and becomes the column ordinal, so a
			// skipped definition leaves a gap. With rows a, blank, c, the ordinals are 0 and 2.
			int index = 0;
			while (index < definitions.Length)
			{
				if (!nR.GT(definitions[index].S))
				{
					string kind = definitions[index].t;
					bool isKey = false;
					bool isClustering = false;
					bool isDuration = false;
					if (HLe.k.Equals(kind))
					{
						isKey = true;
					}
					else if (HLe.a.Equals(kind))
					{
						// Unlike HLH, a clustering column is also a key here, so it is reported as
						// not nullable.
						isClustering = true;
						isKey = true;
					}
					string validator = definitions[index].j;
					if (!nR.lF("empty", validator))
					{
						// A validator equal to "duration" adds the m property on top of the type
						// mapping, and uj returns 0 for it.
						if (HLe.e.Equals(validator))
						{
							isDuration = true;
						}
						int sourceType = HLe.uj(validator);
						string typeName = HLR.L(sourceType);
						int dataType = HLR.y(sourceType);
						if (sourceType == 14 && this.t.O().czd)
						{
							dataType = 16;
						}
						bool nullable = !isKey;
						enP typeInfo = this.s.D(dataType, (dataType == 16) ? this.t.O().cyx : -1, -1, -1);
						int columnSize = typeInfo.bqu;
						int length = typeInfo.i;
						int precision = typeInfo.q;
						if (dataType == 7)
						{
							length = this.t.O().O;
							columnSize = this.t.O().O;
							precision = this.t.O().cyy;
						}
						kDc properties = new kDc();
						if (isClustering)
						{
							properties.f(HLe.P, HLe.P);
						}
						if (isDuration)
						{
							properties.f(HLe.m, HLe.m);
						}
						properties.f("SystemDataType", typeName);
						eDD column = new ejL(index, this.daf, this.Y, tableName, tableName, definitions[index].S, definitions[index].S, dataType, 0, columnSize, length, precision, false, false, false, nullable, false, isKey, false, null, null, eje.O(null, properties));
						columns.f(column);
					}
				}
				index++;
			}
			return columns.y();
		}

		public override HFS[] pk()
		{
			string format = HLL.TypesQuery;
			string[] args = new string[1];
			args[0] = HLe.EscapeLiteral(this.Y);
			string command = nR.xV(format, args);
			HFD reader = new HFD(this.t, command, false);
			eLF<HFS> types = new eLF<HFS>();
			// field_names and field_types are cast to object[], so a value of any other type
			// throws InvalidCastException.
			while (reader.uY())
			{
				HFS value = new HFS();
				value.w = (string)reader.ur(0);
				value.B = (object[])reader.ur(1);
				value.u = (object[])reader.ur(2);
				types.Add(value);
			}
			reader.Fb();
			return types.y();
		}

		public override HFe[] uT(string tableName)
		{
			// When cyt is false, the table name goes through nR.Gi before it is quoted into the
			// query.
			bool caseSensitive = this.t.O().cyt;
			if (!caseSensitive)
			{
				tableName = nR.Gi(tableName);
			}
			string schema = this.Y;
			string[] args = new string[2];
			args[0] = HLe.EscapeLiteral(schema);
			args[1] = HLe.EscapeLiteral(tableName);
			string command = nR.xV(HLL.ColumnsQuery, args);
			HFD reader = new HFD(this.t, command, false);
			eLF<HFe> definitions = new eLF<HFe>();
			while (reader.uY())
			{
				HFe value = new HFe();
				value.S = (string)reader.ur(0);
				value.t = (string)reader.ur(1);
				value.j = (string)reader.ur(2);
				// Column 4 is position, unboxed to int; a null or non-int value makes the cast
				// throw. table_name at column 3 is selected but not read.
				value.l = (int)reader.ur(4);
				definitions.Add(value);
			}
			reader.Fb();
			return definitions.y(typeof(HFe));
		}

		public override string[] pw()
		{
			eLF<string> names = new eLF<string>();
			// Reuses the tables query and keeps only column 0, the table name.
			string format = HLL.TablesQuery;
			string[] args = new string[1];
			args[0] = HLe.EscapeLiteral(this.Y);
			string command = nR.xV(format, args);
			HFD reader = new HFD(this.t, command, false);
			while (reader.FQ())
			{
				string value = (string)reader.ur(0);
				names.Add(value);
			}
			return names.y(typeof(string));
		}
	}
}
