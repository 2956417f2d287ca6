/*
 * Builds the INSERT BULK statement text for a table from column descriptions. Each declared type
 * is rewritten into the type used in the statement, with a size, precision or collation suffix
 * appended. A type on the unsupported list raises an exception before any statement is returned.
 */
namespace ruo240C
{
    using System;
    internal sealed class KCl : KCR
    {
        private readonly GGH[] columns;
        private readonly vzq table;
        private readonly KzR collation;
        protected internal KCl(GGH[] b, vzq c, KzR d)
        {
            columns = b;
            table = c;
            this.collation = d;
        }
        /// <summary>
        /// Each column becomes a bracketed name, a space and a type. Example: a MONEY column named
        /// Price, with E() 19 and k() 4, yields [Price] DECIMAL(19, 4). A VARCHAR of length 50
        /// yields NVARCHAR(50), followed by COLLATE and the collation name when one was given.
        /// </summary>
        public string ad()
        {
            KOO columnList = new KOO();
            foreach (GGH column in columns)
            {
                string dataType = column.MV("SystemDataType");
                if (columnList.I() > 0)
                {
                    columnList.iJ(", ");
                }
                columnList.iJ("[").iJ(GvH.j(column.G(), "[", "]")).iJ("]");
                columnList.iJ(" ");
                // The mapping and the suffix are each chosen from the original type name. So MONEY
                // is written as DECIMAL but still gets the numeric suffix, and IMAGE becomes
                // VARBINARY(MAX).
                if (UK.Xd("MONEY", dataType) || UK.Xd("SMALLMONEY", dataType))
                {
                    columnList.iJ("DECIMAL");
                }
                else if (UK.Xd("VARCHAR", dataType) || UK.Xd("CHAR", dataType) || UK.Xd("NCHAR", dataType) || UK.Xd("TEXT", dataType) || UK.Xd("NTEXT", dataType))
                {
                    columnList.iJ("NVARCHAR");
                }
                else if (UK.Xd("DATETIMEOFFSET", dataType) || UK.Xd("DATETIME", dataType))
                {
                    // DATETIME and DATETIMEOFFSET become DATETIME2 with no suffix, since none of
                    // the suffix branches below matches them.
                    columnList.iJ("DATETIME2");
                }
                else if (UK.Xd("BINARY", dataType) || UK.Xd("IMAGE", dataType))
                {
                    columnList.iJ("VARBINARY");
                }
                else
                {
                    if (UK.Xd("ROWVERSION", dataType) || UK.Xd("HIERARCHYID", dataType) || UK.Xd("SQL_VARIANT", dataType) || UK.Xd("GEOMETRY", dataType) || UK.Xd("GEOGRAPHY", dataType) || UK.Xd("UNIQUEIDENTIFIER", dataType) || UK.Xd("XML", dataType) || UK.Xd("TABLE", dataType) || UK.Xd("TIME", dataType) || UK.Xd("CURSOR", dataType))
                    {
                        throw KqO.D("BCP", "Datatype '{0}' is not supported for BCP batch mode.", new object[] { dataType });
                    }
                    // Types not mapped above, including NVARCHAR and VARBINARY, are written in
                    // upper case as declared.
                    columnList.iJ(dataType.ToUpper());
                }
                if (UK.Xd("NVARCHAR", dataType) || UK.Xd("VARCHAR", dataType) || UK.Xd("CHAR", dataType) || UK.Xd("NCHAR", dataType) || UK.Xd("TEXT", dataType) || UK.Xd("NTEXT", dataType))
                {
                    // A character-type length above Kqd.P is written as (MAX); for binary types
                    // the limit is Kqd.dml.
                    if (column.b() > Kqd.P)
                    {
                        columnList.iJ("(MAX)");
                    }
                    else
                    {
                        columnList.iJ("(").iJ((object)column.b()).iJ(")");
                    }
                    if (this.collation != null)
                    {
                        columnList.iJ(" COLLATE ").iJ(this.collation.G());
                    }
                }
                else if (UK.Xd("NUMERIC", dataType) || UK.Xd("DECIMAL", dataType) || UK.Xd("MONEY", dataType) || UK.Xd("SMALLMONEY", dataType))
                {
                    columnList.iJ("(").iJ((object)column.E()).iJ(", ").iJ((object)column.k()).iJ(")");
                }
                else if (UK.Xd("BINARY", dataType) || UK.Xd("VARBINARY", dataType))
                {
                    if (column.b() > Kqd.dml)
                    {
                        columnList.iJ("(MAX)");
                    }
                    else
                    {
                        columnList.iJ("(").iJ((object)column.b()).iJ(")");
                    }
                }
                else if (UK.Xd("IMAGE", dataType))
                {
                    columnList.iJ("(MAX)");
                }
            }
            KOO statement = new KOO();
            // The table name comes from table.v with bracket delimiters. The column list goes
            // inside parentheses, followed by WITH (TABLOCK).
            statement.iJ("INSERT BULK ").iJ(table.v('[', ']')).iJ("(").iJ(columnList.ToString()).iJ(")").iJ(" WITH (TABLOCK)");
            return statement.ToString();
        }
    }
}
