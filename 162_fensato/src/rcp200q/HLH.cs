/*
 * Reads table and column metadata from system.schema_columnfamilies and system.schema_columns;
 * HLe.K creates this reader when the connection mode is HHv.p. pe lists the table names, and ub
 * builds one eDD per column of one table by mapping each validator string through HLe.uj and HLR.
 * pN, pk, uT and pw return empty arrays.
 */
using System;

namespace rcp200q
{
	internal sealed class HLH : HLe
	{
		private static readonly string TablesQuery = "SELECT columnfamily_name FROM system.schema_columnfamilies WHERE keyspace_name='{0}'";

		private static readonly string ColumnsQuery = "SELECT column_name, type, validator, columnfamily_name FROM system.schema_columns WHERE keyspace_name='{0}' AND columnfamily_name = '{1}'";

		public HLH(HHL connection, string catalog, string schema) : base(connection, catalog, schema)
		{
		}

		public override ejR[] pe()
		{
			eLv tables = new eLv();
			string format = HLH.TablesQuery;
			string[] args = new string[1];
			args[0] = HLe.EscapeLiteral(this.Y);
			string command = nR.xV(format, args);
			HFD reader = new HFD(this.t, command, false);
			while (reader.FQ())
			{
				string tableName = reader.q("columnfamily_name").ToString();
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
			// When cyt is false the name goes through nR.Gi first. That changed name is what the
			// rows are matched against and what the columns are reported under.
			bool caseSensitive = this.t.O().cyt;
			if (!caseSensitive)
			{
				tableName = nR.Gi(tableName);
			}
			string schema = this.Y;
			string[] args = new string[2];
			args[0] = HLe.EscapeLiteral(schema);
			args[1] = HLe.EscapeLiteral(tableName);
			string command = nR.xV(HLH.ColumnsQuery, args);
			HFD reader = new HFD(this.t, command, false);
			int ordinal = columns.P();
			while (reader.FQ())
			{
				string columnFamily = reader.q("columnfamily_name").ToString();
				// A row is skipped when its columnfamily_name does not match per nR.lF, when its
				// name is blank, or when its validator is "empty".
				if (!nR.lF(tableName, columnFamily))
				{
					continue;
				}
				string columnName = nR.ll((string)reader.q("column_name"), "");
				if (nR.GT(columnName))
				{
					continue;
				}
				string kind = (reader.q("type") == null) ? null : reader.q("type").ToString();
				bool isKey = false;
				bool isClustering = false;
				// Here only a partition key becomes a non-nullable key. A clustering column keeps
				// isKey false and is marked only by the P property.
				if (HLe.k.Equals(kind))
				{
					isKey = true;
				}
				else if (HLe.a.Equals(kind))
				{
					isClustering = true;
				}
				string validator = reader.q("validator").ToString();
				if (nR.lF("empty", validator))
				{
					continue;
				}
				int sourceType = HLe.uj(validator);
				string typeName = HLR.L(sourceType);
				int dataType = HLR.y(sourceType);
				// With czd set, source type 14 is reported as data type 16. The type mapper then
				// also receives cyx as its size.
				if (sourceType == 14 && this.t.O().czd)
				{
					dataType = 16;
				}
				bool nullable = !isKey;
				enP typeInfo = this.s.D(dataType, (dataType == 16) ? this.t.O().cyx : -1, -1, -1);
				int columnSize = typeInfo.bqu;
				int length = typeInfo.i;
				int precision = typeInfo.q;
				// For data type 7, the mapper's length, size and precision are replaced by the
				// connection settings O and cyy.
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
	}
}
