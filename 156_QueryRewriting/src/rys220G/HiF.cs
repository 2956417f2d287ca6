/*
 * Describes the parameters of one remote function as rows. D takes the function name from the
 * row's procedurename value, has an Hgb filled through dB, and then writes its import, export and
 * table parameters and the columns of its tables through WriteParameter. xy only forwards to D. D
 * fills the catalog and schema fields at its start, and they are then passed into every parameter
 * row, so D must run before the private helpers.
 */
using System;
using EvdeFen;
using System.Data.Common;
using EvdeFen.ADO;
namespace rys220G
{
    //generating procedure parameters
    internal class HiF : Hex, sv
    {
        private string catalog = null;

        private string schema = null;

        public string dt()
        {
            string result = "";
            return result;
        }

        public void xy(Pyl row)
        {
            D(row);
        }

        /// <summary>
        /// Pairs the name of an exported table parameter (doh) with its table index (Q), so that
        /// table's columns can be written after the scalar outputs.
        /// </summary>
        internal sealed class Ic
        {
            public int Q = -1;

            public string doh = "";

            public Ic(string name, int index)
            {
                doh = name;
                this.Q = index;
            }
        }


        public void D(Pyl row)
        {
            this.h(row);
            catalog = dnm.EE();
            schema = dnm.El();
            // Upper-cased once, then used both as the Function option and in every parameter row.
            string procedureName = row.sz("procedurename").ToUpper();
            dnn.OO("Function", procedureName);
            dnn.OO("usesapclient", "true");
            Hgb hgb = new Hgb();
            ((PyJ)row).dB((sv)hgb, dnn);
            // Records each table index claimed by an import or export parameter, with the index as
            // both key and value. The later loops over function.r() use it to tell these tables
            // from the remaining ones.
            Pdb<int, int> tableParameters = new Pdb<int, int>();
            HRl function = hgb.U();
            Pbo imports = function.U();
            for (int i = 0; i < imports.G(); i++)
            {
                HdZ parameter = (HdZ)imports.N(i);
                if (parameter.G() > -1)
                {
                    tableParameters.L(parameter.G(), parameter.G());
                }
                // HiF.p turns the parameter's type code into a type name, and the size becomes
                // text by joining it to an empty string.
                WriteParameter(row, procedureName, parameter.M(), HiF.p(parameter.o()), "" + parameter.r(), "The input parameter " + parameter.M() + ".", "IN", "", catalog, schema, "Import");
            }

            PbN<Ic> returnedTables = new PbN<Ic>();
            Pbo exports = ((HRv)function).w();
            for (int i = 0; i < exports.G(); i++)
            {
                HdZ parameter = (HdZ)exports.N(i);
                if (parameter.G() > -1)
                {
                    tableParameters.L(parameter.G(), parameter.G());
                    returnedTables.Add(new Ic(parameter.M(), parameter.G()));
                }
            }

            // Written unconditionally after the imports, as an extra string input, even when no
            // tables are returned.
            WriteParameter(row, procedureName, "ReturnTables", "string", "", "A comma separated list that specifies which tables in the Function Module should be output. If not specified, all returned tables will be output.", "IN", "", catalog, schema, "Import");
            for (int i = 0; i < function.r(); i++)
            {
                if (tableParameters.ContainsKey((object)i))
                {
                    continue;
                }
                // f is called with the index before oD is read, so the name and description belong
                // to that index.
                function.f(i);
                WriteParameter(row, procedureName, function.oD(), "string", "", "The table " + function.oD() + ".", "IN", "", catalog, schema, "Table");
            }

            for (int i = 0; i < exports.G(); i++)
            {
                HdZ parameter = (HdZ)exports.N(i);
                // Only exports without a table index become result columns here; exports with an
                // index were queued in returnedTables.
                if (parameter.G() <= -1)
                {
                    WriteParameter(row, procedureName, parameter.M(), HiF.p(parameter.o()), "" + parameter.r(), "The output parameter " + parameter.M() + ".", "RESULT_COLUMN", "", catalog, schema, "Export");
                }
            }

            // Rows come out in this order: inputs, ReturnTables, table inputs, scalar outputs,
            // returned-table columns, then columns of the remaining tables.
            for (int i = 0; i < returnedTables.p(); i++)
            {
                WriteReturnedTable(row, returnedTables.o(i), function, procedureName);
            }

            for (int i = 0; i < function.r(); i++)
            {
                if (!tableParameters.ContainsKey((object)i))
                {
                    function.f(i);
                    WriteTableColumns(row, function, procedureName, function.oD());
                }
            }
        }


        private void WriteReturnedTable(Pyl row, Ic table, HRl function, string procedureName)
        {
            // f must be called with the stored index first, because WriteTableColumns reads oU
            // from the function.
            function.f(table.Q);
            WriteTableColumns(row, function, procedureName, table.doh);
        }

        private void WriteTableColumns(Pyl row, HRl function, string procedureName, string tableName)
        {
            Pbo columns = function.oU();
            for (int i = 0; i < columns.G(); i++)
            {
                Hdl column = (Hdl)columns.N(i);
                // Each column is named after its table, so table T with column C gives T_C, and
                // the table name is stored in other:tablename.
                WriteParameter(row, procedureName, tableName + "_" + column.Y(), HiF.p(column.b()), "" + column.w(), "The output column " + column.Y() + " on the table " + tableName + ".", "RESULT_COLUMN", tableName, catalog, schema, "Table");
            }
        }

        private static void WriteParameter(Pyl row, string procedureName, string parameterName, string dataTypeName, string columnSize, string description, string direction, string tableName, string catalogName, string schemaName, string parameterType)
        {
            // A field whose value As.Uz accepts is left out rather than written, so a scalar
            // parameter, which passes an empty tableName, gets no other:tablename.
            SetIfNotEmpty(row, "ProcedureName", procedureName);
            SetIfNotEmpty(row, "ParameterName", parameterName);
            SetIfNotEmpty(row, "DataTypeName", dataTypeName);
            SetIfNotEmpty(row, "ColumnSize", columnSize);
            SetIfNotEmpty(row, "Description", description);
            SetIfNotEmpty(row, "Direction", direction);
            SetIfNotEmpty(row, "other:tablename", tableName);
            SetIfNotEmpty(row, "BaseCatalogName", catalogName);
            SetIfNotEmpty(row, "BaseSchemaName", schemaName);
            SetIfNotEmpty(row, "ParameterType", parameterType);
            // Qd is called once after all ten fields, even if none of them were set.
            row.Qd();
        }

        private static void SetIfNotEmpty(Pyl row, string name, string value)
        {
            if (!As.Uz(value))
            {
                row.dH(name, value);
            }
        }

        /// <summary>
        /// Maps a numeric code to a type name: 1 gives date, 3 gives time, 2, 6 and 7 give double,
        /// and 8 to 10 give int. Any other code, such as 4 or -1, keeps the default string.
        /// </summary>
        public static string p(int typeCode)
        {
            string text = "string";
            if (typeCode == 1)
            {
                text = "date";
            }
            else if (typeCode == 3)
            {
                text = "time";
            }
            else if (typeCode == 2 || typeCode == 6 || typeCode == 7)
            {
                text = "double";
            }
            else if (typeCode == 8 || typeCode == 9 || typeCode == 10)
            {
                text = "int";
            }

            return text;
        }
    }
}
