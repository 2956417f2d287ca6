/*
 * Turns the column metadata for one table into output rows. Yq reads the table name from the
 * input, fetches that table's columns through CR.o, and for each column passes a fixed set of keys
 * to input.ne, then calls input.Fx once. Every column therefore yields one row carrying the same
 * key set.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace dno220A
{
	internal class GetColumnsXmlInProcHelper : BMq, Wl
	{ 
		public string gS()
		{
			return "";
		}
		
    public void Yq(UJv input)
		{
			this.A(input);
			// The tablename input is required. When ap.uW flags it, an error with code 500 is
			// raised before any lookup.
			string tableName = input.Jt("tablename");
			if (ap.uW(tableName))
			{
				throw new To("500", "A tablename must be specified to retrieve extra column information.");
			}
			yHR[] columns = CR.o(input, tableName); 
			// A null array from CR.o is treated like an empty one and produces no rows.
			for (int i = 0; columns != null && i < columns.Length; i++)
				{
					input.ne("catalogname", columns[i].b());
					input.ne("schemaname", columns[i].s());
					input.ne("tablename", columns[i].r());
					input.ne("columnname", columns[i].y());
					input.ne("datatypename", columns[i].f());
					input.ne("datatype", string.Concat(columns[i].N()));
					input.ne("length", string.Concat(columns[i].P()));

				
					// The numeric values are written to "numericprecision" and "numericscale".
					input.ne("numericprecision", string.Concat(columns[i].C()));
					input.ne("numericscale", string.Concat(columns[i].G()));
					input.ne("isnullable", string.Concat(columns[i].iH()));
					input.ne("description", columns[i].ib());
					input.ne("ordinal", string.Concat(columns[i].i()));
					input.ne("isautoincrement", string.Concat(columns[i].il()));
					input.ne("isdbgenerated", string.Concat(columns[i].Q()));
					input.ne("isreadonly", string.Concat(columns[i].ii()));
				
					input.ne("iskey", string.Concat(columns[i].ix()));

					input.ne("ishidden", string.Concat(columns[i].Z()));
				
				
					// Keys read through pm with the other: prefix are written under the same name
					// without the prefix.
					input.ne("internalcolumnname", columns[i].pm("other:internalcolumnname"));
					input.ne("internaltype", columns[i].pm("other:internaltype"));

					input.ne("customfieldlistname", columns[i].pm("other:customfieldlistname"));
					input.ne("searchcolumn", columns[i].pm("other:searchcolumn"));
					input.ne("selecttype", columns[i].pm("other:selecttype"));
					input.ne("internalid", columns[i].pm("other:internalid"));
					input.ne("scriptid", columns[i].pm("other:scriptid"));
					input.ne("criteriatype", columns[i].pm("other:criteriatype"));
					input.ne("values", columns[i].pm("other:values"));
				
					// iscustom falls back to the literal "false" when ap.uW flags the stored
					// value, so the key is present in every row. islist below follows the same
					// rule.
					if (!(ap.uW(columns[i].pm("other:iscustom"))))
					{
						input.ne("iscustom", columns[i].pm("other:iscustom"));
					}
					else
					{
						input.ne("iscustom", "false");
					}
				
					input.ne("criteriacolumnname", columns[i].pm("other:criteriacolumnname"));
					input.ne("maxoccurance", columns[i].pm("other:maxoccurance"));
					if (!(ap.uW(columns[i].pm("other:islist"))))
					{
						input.ne("islist", columns[i].pm("other:islist"));
					}
					else
					{
						input.ne("islist", "false");
					}

					input.ne("childtable", columns[i].pm("other:childtable"));

					// Fx runs once per column, only after all of that column's keys have been set.
					input.Fx();
			}
		}

    public GetColumnsXmlInProcHelper ()
    {
    }

  }
}
