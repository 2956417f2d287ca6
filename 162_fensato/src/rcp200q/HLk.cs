/*
 * Reads metadata for any connection mode that HLe.K does not map to HLL or HLH, using
 * system.schema_columnfamilies and system.schema_columns. ub first builds key columns through
 * GetKeyColumns from the alias and validator fields of the table's schema_columnfamilies row. It
 * then appends the columns listed in schema_columns. Views, user types, raw definitions and pw
 * names come back empty.
 */
using System;


namespace rcp200q
{
	internal sealed class HLk : HLe
	{
		private static readonly string ColumnsQuery = "SELECT column_name, index_name, validator, columnfamily_name FROM system.schema_columns WHERE keyspace_name='{0}' AND columnfamily_name = '{1}'";

		private static readonly string TablesQuery = "SELECT columnfamily_name FROM system.schema_columnfamilies WHERE keyspace_name='{0}'";

		private static readonly string KeysQuery = "SELECT key_aliases, key_validator, column_aliases, comparator FROM system.schema_columnfamilies WHERE keyspace_name='{0}' AND columnfamily_name = '{1}'";

		public HLk(HHL connection, string catalog, string schema) : base(connection, catalog, schema)
		{
		}

		public override ejR[] pe()
		{
			eLv tables = new eLv();
			string format = HLk.TablesQuery;
			string[] args = new string[1];
			args[0] = HLe.EscapeLiteral(this.Y);
			string command = nR.xV(format, args);
			HFD reader = new HFD(this.t, command, false);
			while (reader.FQ())
			{
				string tableName = reader.ur(0).ToString();
				ejR table = new ejR(this.daf, this.Y, tableName, "TABLE", null, null, false, null);
				tables.f(table);
			}
			return tables.L();
		}

		public override ejR[] pN()
		{
			ejR[] result = new ejR[0];
			return result;
		}

		public override eDD[] ub(string tableName)
		{
			jR columns = new jR();
			// Key columns come first, numbered from 0: partition keys, then clustering columns.
			eDD[] keyColumns = this.GetKeyColumns(tableName, 0);
			for (int index = 0; index < keyColumns.Length; index++)
			{
				eDD keyColumn = keyColumns[index];
				columns.f(keyColumn);
			}
			bool caseSensitive = this.t.O().cyt;
			if (!caseSensitive)
			{
				tableName = nR.Gi(tableName);
			}
			string schema = this.Y;
			string[] args = new string[3];
			args[0] = HLe.EscapeLiteral(schema);
			args[1] = HLe.EscapeLiteral(tableName);
			string command = nR.xV(HLk.ColumnsQuery, args);
			HHD reader;
			// A preset reader j replaces the columns query here, and GetKeyColumns also reads j
			// when it is set.
			if (this.j != null)
			{
				reader = this.j;
			}
			else
			{
				reader = new HFD(this.t, command, false);
			}
			// Numbering of the regular columns continues from columns.P(), taken after the key
			// columns were added.
			int ordinal = columns.P();
			while (reader.uY())
			{
				// Rows are matched to the requested table by columnfamily_name at column 3 via
				// nR.lF; rows with blank names or "empty" validators are then skipped.
				string columnFamily = reader.ur(3).ToString();
				if (!nR.lF(tableName, columnFamily))
				{
					continue;
				}
				string columnName = nR.ll((string)reader.ur(0), "");
				if (nR.GT(columnName))
				{
					continue;
				}
				// Column 1 is index_name, compared with k and a. A clustering match also makes the
				// column a non-nullable key.
				string kind = (reader.ur(1) == null) ? null : reader.ur(1).ToString();
				bool isKey = false;
				bool isClustering = false;
				if (HLe.k.Equals(kind))
				{
					isKey = true;
				}
				else if (HLe.a.Equals(kind))
				{
					isClustering = true;
					isKey = true;
				}
				string validator = reader.ur(2).ToString();
				if (nR.lF("empty", validator))
				{
					continue;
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
				properties.f("SystemDataType", typeName);
				eDD column = new eDD(ordinal++, this.daf, this.Y, tableName, tableName, columnName, columnName, dataType, columnSize, length, precision, false, false, false, nullable, false, isKey, false, null, null, properties);
				columns.f(column);
			}
			reader.Fb();
			return columns.y();
		}

		public override HFS[] pk()
		{
			HFS[] result = new HFS[0];
			return result;
		}

		public override HFe[] uT(string tableName)
		{
			HFe[] result = new HFe[0];
			return result;
		}

		public override string[] pw()
		{
			string[] result = new string[0];
			return result;
		}

		/// <summary>
		/// Each row gives partition key names from key_aliases, paired by index with the parts of
		/// key_validator. It then gives clustering names from column_aliases, paired with the
		/// comparator parts. The type array must have at least as many entries as there are names.
		/// </summary>
		private eDD[] GetKeyColumns(string tableName, int startOrdinal)
		{
			bool caseSensitive = this.t.O().cyt;
			if (!caseSensitive)
			{
				tableName = nR.Gi(tableName);
			}
			string schema = this.Y;
			string[] args = new string[2];
			args[0] = HLe.EscapeLiteral(schema);
			args[1] = HLe.EscapeLiteral(tableName);
			string command = nR.xV(HLk.KeysQuery, args);
			HHD reader;
			if (this.j != null)
			{
				reader = this.j;
			}
			else
			{
				reader = new HFD(this.t, command, false);
			}
			jR columns = new jR();
			int ordinal = startOrdinal;
			while (reader.uY())
			{
				bool isPartitionKey = true;
				string keyAliases = (string)reader.ur(0);
				keyAliases = HLk.StripBrackets(keyAliases);
				// After StripBrackets, splitting on "," between quotes turns ["id","ts"] into id
				// and ts.
				string[] keyNames = nR.lr(keyAliases, "\",\"");
				string keyValidator = (string)reader.ur(1);
				string[] keyTypes = HLk.SplitComposite(keyValidator);
				int index = 0;
				while (index < keyNames.Length)
				{
					columns.f(HLk.CreateKeyColumn(this.t, ordinal++, keyTypes[index], this.daf, this.Y, tableName, keyNames[index], isPartitionKey, this.s));
					index++;
				}
				// Every name from column_aliases is added with isPartitionKey false.
				isPartitionKey = false;
				string columnAliases = (string)reader.ur(2);
				columnAliases = HLk.StripBrackets(columnAliases);
				string[] columnNames = null;
				// A blank alias list yields no clustering columns, though the comparator is still
				// split.
				if (nR.GT(columnAliases))
				{
					columnNames = new string[0];
				}
				else
				{
					columnNames = nR.lr(columnAliases, "\",\"");
				}
				string comparator = (string)reader.ur(3);
				string[] comparatorTypes = HLk.SplitComposite(comparator);
				// For a composite comparator the last component is dropped, so CompositeType(A,B,C)
				// leaves A and B for the clustering names.
				string[] columnTypes = new string[nR.z(comparator, "org.apache.cassandra.db.marshal.CompositeType(", true) ? comparatorTypes.Length - 1 : comparatorTypes.Length];
				int typeIndex = 0;
				while (typeIndex < columnTypes.Length)
				{
					columnTypes[typeIndex] = comparatorTypes[typeIndex];
					typeIndex++;
				}
				index = 0;
				while (index < columnNames.Length)
				{
					columns.f(HLk.CreateKeyColumn(this.t, ordinal++, columnTypes[index], this.daf, this.Y, tableName, columnNames[index], isPartitionKey, this.s));
					index++;
				}
			}
			reader.Fb();
			return columns.y();
		}

		/// <summary>
		/// Null, empty or "[]" becomes empty. A value wrapped in [" and "] is cut through kDP.D at
		/// 2 and Length - 2; anything else is returned unchanged.
		/// </summary>
		private static string StripBrackets(string value)
		{
			string result;
			if (nR.GT(value) || nR.lF(value, "[]"))
			{
				result = "";
			}
			else
			{
				if (value.StartsWith("[\"") && value.EndsWith("\"]"))
				{
					value = kDP.D(value, 2, value.Length - 2);
				}
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Splits CompositeType(A,B) into A and B, using the text between the first "(" and the
		/// last ")". Any other validator comes back as a one-element array.
		/// </summary>
		private static string[] SplitComposite(string validator)
		{
			bool isComposite = nR.z(validator, "org.apache.cassandra.db.marshal.CompositeType(", true);
			string[] result;
			if (isComposite)
			{
				validator = kDP.D(validator, validator.IndexOf("(") + 1, validator.LastIndexOf(")"));
				string[] parts = nR.lr(validator, ",");
				result = parts;
			}
			else
			{
				result = new string[]
				{
					validator
				};
			}
			return result;
		}

		/// <summary>
		/// Builds one key column that is never nullable, with the flag after nullable passed as
		/// true; isPartitionKey separates partition columns from clustering columns. Its properties
		/// are a flat list of a name followed by its value, not the kDc used elsewhere.
		/// </summary>
		private static eDD CreateKeyColumn(HHL connection, int ordinal, string validator, string catalog, string schema, string tableName, string columnName, bool isPartitionKey, vz typeMapper)
		{
			int sourceType = HLe.uj(validator);
			string typeName = HLR.L(sourceType);
			int dataType = HLR.y(sourceType);
			// Source type 14 becomes 16 when czd is set, as in the other readers. For type 16 the
			// mapper then gets cyx both as the size and as its last argument.
			bool useString = connection.O().czd && sourceType == 14;
			if (useString)
			{
				dataType = 16;
			}
			bool nullable = false;
			enP typeInfo = typeMapper.D(dataType, (dataType == 16) ? connection.O().cyx : -1, -1, (dataType == 16) ? connection.O().cyx : -1);
			int columnSize = typeInfo.bqu;
			int length = typeInfo.i;
			int precision = typeInfo.q;
			if (dataType == 7)
			{
				length = connection.O().O;
				columnSize = connection.O().O;
				precision = connection.O().cyy;
			}
			eLF<string> properties = new eLF<string>();
			properties.Add("SystemDataType");
			properties.Add(typeName);
			return new eDD(ordinal, catalog, schema, tableName, columnName, dataType, 0, columnSize, length, precision, false, false, false, nullable, true, isPartitionKey, false, null, null, properties);
		}
	}
}
