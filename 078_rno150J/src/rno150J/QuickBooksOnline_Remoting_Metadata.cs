/*
 * Holds the two ppN implementations that give the handlers column descriptions and row values. ppS
 * reads column properties from the result's schema DataTable and values from the result itself,
 * converting each .NET type into a pXH. ppZ holds columns and rows in XAZ lists and reads column
 * properties by string key. In both, RU moves to the next row and RJ(int) reads a value from the
 * current row. pGq holds constant schema column names.
 */
using System;
using System.Data;
using rno150J;

namespace rno150J
{
	// column metadata taken from a result's schema table
	internal sealed class ppS: ppN
	{
		private YY statement;
		private He result;
		private DataTable schema;
		private long version;

		public ppS(YY statement, He result, long version)
		{
			this.statement=statement;
			this.result=result;
			schema=this.result.en();
			this.version=version;
		}

		public int RJ()
		{
			return schema.Rows.Count;
		}

		/// <summary>
		/// For a column whose base name is a registered builtin function, the name is blanked when
		/// the upper-cased ColumnName starts with that base name. For example, base "COLLATIONNAME"
		/// with ColumnName "collationname" gives "".
		/// </summary>
		public void hI(int index, ppv info)
		{
			DataRow row=schema.Rows[index];
			try
			{
				string base_name=(string)row["BaseColumnName"];
				if (ppH.m(base_name))
				{
					string column_name=((string)row["ColumnName"]).ToUpper();
					if (column_name.StartsWith(base_name))
					{
						info.R="";
					}
					else
					{
						info.R=(string)row["ColumnName"];
					}
				}
				else
				{
					info.R=(string)row["ColumnName"];
				}
				// The casts expect int and bool values, so a DBNull in the schema throws and is
				// rethrown as pWR code 4. Precision and scale are narrowed from int to byte.
				int size=(int)row["ColumnSize"];
				byte precision=(byte)(int)row["NumericPrecision"];
				byte scale=(byte)(int)row["NumericScale"];
				string type_name=HN.b((Type)row["DataType"]);
				bool nullable=(bool)row["IsNullable"];
				pXH type=pXN.O(type_name,version,size,precision,scale,nullable);
				info.G=type.cny;
				info.e=(int)type.cnz;
				info.U=type.v;
				info.k=type.cob;
				info.c=nullable;
				info.J=(bool)row["IsReadOnly"];
				info.V=(bool)row["IsKey"];
			}
			catch(Exception ex)
			{
				throw new pWR(4,XTv.c(ex));
			}
		}

		public bool RU()
		{
			return result.eh();
		}

		public object RJ(int index)
		{
			return result.hn(index);
		}

		/// <summary>
		/// Parses the statement's O text. With no statement or no O text it returns an empty pXl,
		/// and a parse failure becomes pWR code 20.
		/// </summary>
		public pXl Rg()
		{
			pXl location;
			if ((statement!=null)&&(statement.O!=null))
			{
				try
				{
					location=pXA.p(statement.O);
				}
				catch(Exception ex)
				{
					throw new pWR(20,XTv.c(ex));
				}
			}
			else
			{
				location=new pXl();
			}
			return location;
		}
	}

	// column metadata and rows held in memory
	internal sealed class ppZ: ppN
	{
		private XAZ columns;
		private XAZ rows;
		private int row_index;

		public ppZ(XAZ columns, XAZ rows)
		{
			this.columns=columns;
			this.rows=rows;
			// Starts at -1 so that the first RU call moves to row 0.
			row_index=-1;
		}

		public int RJ()
		{
			return columns.c();
		}

		/// <summary>
		/// Each property is read through XUG with a second argument: 231 for the TDS type, 2000 for
		/// the size, the size just read for the precision, 0 for the scale, true for nullable and
		/// false for read-only and key.
		/// </summary>
		public void hI(int index, ppv info)
		{
			XCW column=(XCW)columns.K(index);
			try
			{
				info.R=column.LP("COLUMN_NAME");
				info.G=XUG.A(column.LP("TDS_TYPE"),231);
				info.e=XUG.p(column.LP("COLUMN_SIZE"),2000);
				info.k=XUG.p(column.LP("NUMERICPRECISION"),info.e);
				info.U=XUG.p(column.LP("NUMERICSCALE"),0);
				info.c=XUG.Ce(column.LP("NULLABLE"),true);
				info.J=XUG.Ce(column.LP("ISREADONLY"),false);
				info.V=XUG.Ce(column.LP("ISKEY"),false);
			}
			catch(XeW ex)
			{
				throw new pWR(20,XTv.c(ex));
			}
		}

		/// <summary>
		/// Returns false once past the last row or when rows is null. The index keeps increasing on
		/// later calls.
		/// </summary>
		public bool RU()
		{
			row_index++;
			return (rows!=null)&&(row_index<rows.c());
		}

		public object RJ(int index)
		{
			try
			{
				XAZ row=(XAZ)rows.K(row_index);
				return row.K(index);
			}
			catch(Exception ex)
			{
				throw new pWR(20,XTv.c(ex));
			}
		}

		public pXl Rg()
		{
			return null;
		}

		/// <summary>
		/// The counterpart of hI: it writes every ppv field as a string under the same keys hI
		/// reads, with bools written as "True" or "False".
		/// </summary>
		public static XCW Q(ppv info)
		{
			XCW column=new pWN();
			try
			{
				column.en("COLUMN_NAME",info.R);
				column.en("TDS_TYPE",info.G.ToString());
				column.en("COLUMN_SIZE",info.e.ToString());
				column.en("NUMERICPRECISION",info.k.ToString());
				column.en("NUMERICSCALE",info.U.ToString());
				column.en("NULLABLE",info.c.ToString());
				column.en("ISREADONLY",info.J.ToString());
				column.en("ISKEY",info.V.ToString());
				return column;
			}
			catch(XeW ex)
			{
				throw new pWR(20,XTv.c(ex));
			}
		}
	}

	/// <summary>
	/// Holds constant schema column names; i and k both hold "TableName".
	/// </summary>
	internal sealed class pGq
	{
		public pGq()
		{
		}

		public static string l="SchemaName";
		public static string i="TableName";
		public static string e="Type";
		public static string Y="BaseSchemaName";
		public static string k="TableName";
		public static string V="ColumnName";
		public static string B="ORDINAL_POSITION";
		public static string N="AllowDBNull";
		public static string a="ISREADONLY";
		public static string s="DataType";
	}
}
