/*
 * Presents a Kz reader and its statement as an OuS result set. The reader's schema table is
 * fetched once when the object is built, and it supplies the column count and the metadata for
 * each column. Advancing rows and reading values go straight to the reader. Table information
 * comes from the statement's U value when there is one.
 */
namespace ck150I
{
	using System;
	using System.Data;

	sealed class OuX : OuS
	{
		private fy statement;

		private Kz reader;

		private DataTable schemaTable;

		private long options;

		public OuX(fy a, Kz b, long c)
		{
			this.statement = a;
			this.reader = b;
			// The schema table is read once here; hw and Nk both index this cached table, one row
			// per column.
			this.schemaTable = this.reader.jo();
			this.options = c;
		}

		public int hw()
		{
			int rows_Count = this.schemaTable.Rows.Count;
			return rows_Count;
		}

		public void Nk(int a, OuM b)
		{
			DataRow row = this.schemaTable.Rows[a];
			try
			{
				string baseColumnName = (string)row["BaseColumnName"];
				// When Ouy.b returns true for the base name, the column name is kept only if its
				// upper-cased form does not start with the base name; otherwise an empty name is
				// written.
				if (Ouy.b(baseColumnName))
				{
					string upperColumnName = ((string)row["ColumnName"]).ToUpper();
					b.o = ((upperColumnName.StartsWith(baseColumnName) ? "" : ((string)row["ColumnName"])));
				}
				else
				{
					b.o = (string)row["ColumnName"];
				}
				int columnSize = (int)row["ColumnSize"];
				// Precision and scale are unboxed as int and then narrowed to byte.
				byte precision = (byte)((int)row["NumericPrecision"]);
				byte scale = (byte)((int)row["NumericScale"]);
				string typeName = Xi.E((Type)row["DataType"]);
				bool isNullable = (bool)row["IsNullable"];
				OOy typeInfo = ck150I.OOS.B(typeName, this.options, columnSize, precision, scale, isNullable);
				b.P = typeInfo.k;
				b.V = (int)typeInfo.cqr;
				b.T = typeInfo.cqs;
				b.A = typeInfo.o;
				b.j = isNullable;
				b.R = (bool)row["IsReadOnly"];
				b.e = (bool)row["IsKey"];
			}
			catch (Exception anException)
			{
				// Any failure, such as a missing schema column or a wrong cast, is rethrown as OlC
				// with code 4.
				throw new OlC(4, lgC.v(anException));
			}
		}

		public bool hr()
		{
			bool jN = this.reader.jN();
			return jN;
		}

		public object hr(int a)
		{
			object obj = this.reader.No(a);
			return obj;
		}

		public OOB hF()
		{
			OOB result;
			if (this.statement != null && this.statement.U != null)
			{
				try
				{
					result = ck150I.OOn.q(this.statement.U);
					return result;
				}
				catch (Exception anException)
				{
					throw new OlC(20, lgC.v(anException));
				}
			}
			// With no statement or no U, an empty OOB is returned rather than null.
			result = new OOB();
			return result;
		}
	}
}
