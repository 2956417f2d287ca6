using System;
using System.Text;
namespace owo220a
{
    /* GpC is an action handler that outputs column rows annotated with their
       foreign key references and primary key constraint names. */
    internal class GpC : GpY, mI, CB
    {
        private int parseState = 0; // Parser states.  1 = imported keys, 2 = primary keys, 3 = otherwise.
        private VCN foreignKeys = new VCN(); // A hash of lists of foreign key constraints, organized by foreign database/schema/table/column name
        private VCN primaryKeys = new VCN(); // A hash of primary key constraints, organized by database/schema/table/column name

        public string PB()
        {
            string a = null;
            return a;
        }

        public void cS(VTd a)
        {
            base.D(a); // Check mandatory properties

            try
            {
                LoadRows();
            }
            catch (Ad e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new Ad("CoreException", IF.nW(e), e);
            }
        }

        public void PA(VWX a)
        {
            // State 1 groups foreign key rows by their database.schema.table.column key, so one
            // column can collect several references.
            if (this.parseState == 1)
            {
                string key = this.GetForeignKeyColumnKey(a); // Make unique name
                if (this.foreignKeys.ContainsKey(key))
                {
                    VCG constraint = (VCG)foreignKeys.o(key);
                    constraint.Add(a);
                }
                else
                {
                    VCG constraint = new VCG();
                    constraint.Add(a);
                    foreignKeys.t(key, constraint);
                }
            }
            else if (this.parseState == 2)
            {
                string key = this.GetPrimaryKeyColumnKey(a); // Make unique name
                // Only the first primary key row seen for a column is kept; later duplicates are
                // ignored.
                if (!this.primaryKeys.ContainsKey(key))
                {
                    primaryKeys.t(key, a);
                }
            }
            else
            {
                this.WriteColumnRow(a);
            }
        }

        /// <summary>
        /// Runs three passes over the same inner action: imported keys, then primary keys, then
        /// columns. Both key maps must be filled before the column pass, because WriteColumnRow
        /// only looks them up.
        /// </summary>
        private void LoadRows()
        {
            // Look for imported keys
            foreignKeys.Clear();
            // parseState routes each row that PA receives, so it has to be set before the matching
            // StreamInner call.
            this.parseState = 1;
            this.V.nT("objecttype", "importedkeys");
            StreamInner(J);
            // Look for primary keys (for primary constraint name)
            primaryKeys.Clear();
            this.parseState = 2;
            this.V.nT("objecttype", "primarykeys");
            StreamInner(J);
            // Now output rows
            this.parseState = 3;
            this.V.nT("objecttype", "column");
            StreamInner(J);
        }

        private string GetForeignKeyColumnKey(VWX a)
        {
            string database = a.HH("fk_database_name");
            string schema = a.HH("fk_schema_name");
            string table = a.HH("fk_table_name");
            string column = a.HH("fk_column_name");
            // Example: database "D", schema "S", table "T", column "C" gives the key "D.S.T.C".
            // The column pass must build the same format from its own field names.
            return IF.sf("{0}.{1}.{2}.{3}", new string[] { database, schema, table, column });
        }

        private string GetPrimaryKeyColumnKey(VWX a)
        {
            string database = a.HH("database_name");
            string schema = a.HH("schema_name");
            string table = a.HH("table_name");
            string column = a.HH("column_name");
            return IF.sf("{0}.{1}.{2}.{3}", new string[] { database, schema, table, column });
        }

        private string GetColumnKey(VWX a)
        {
            string database = a.HH("BaseCatalogName");
            string schema = a.HH("BaseSchemaName");
            string table = a.HH("TableName");
            string column = a.HH("ColumnName");
            return IF.sf("{0}.{1}.{2}.{3}", new string[] { database, schema, table, column });
        }

        private string FormatReference(VWX a)
        {
            string name = a.HH("fk_name");
            string database = a.HH("pk_database_name");
            string schema = a.HH("pk_schema_name");
            string table = a.HH("pk_table_name");
            string column = a.HH("pk_column_name");
            // Example: fk_name "F1" pointing at D.S.T.C gives "[F1]=[D].[S].[T].[C]".
            return IF.sf("[{0}]=[{1}].[{2}].[{3}].[{4}]", new string[] { name, database, schema, table, column });
        }

        // Handle specific ODBC output row
        private void WriteColumnRow(VWX a)
        {
            VWX copy = J.Em();
            copy.HQ(true);
            copy.Hl(a.Ed());
            // Check for imported key constraint
            string key = this.GetColumnKey(a);
            // A column with no key entry is passed through as a shallow copy of its values.
            if (!this.foreignKeys.ContainsKey(key) && !this.primaryKeys.ContainsKey(key))
            {
                // Standard columns only
                copy.HS((VCG)a.ER().Clone()); // shallow-copy
                J.Ef();
                return;
            }
            VCG keyRow = (VCG)a.ER().Clone();
            if (this.foreignKeys.ContainsKey(key))
            {
                // Build a comma-separated list of references and merge it
                // into the current row.
                StringBuilder fkeys = new StringBuilder();
                VCG constraintSet = (VCG)foreignKeys.o(key);
                for (int i = 0; i < constraintSet.I(); i++)
                {
                    VWX constraint = (VWX)constraintSet.k(i);
                    fkeys.Append(FormatReference(constraint)).Append(",");
                }
                // The loop always adds a trailing comma, and a set is only stored once it has a
                // row, so this removes exactly that last comma.
                fkeys.Remove(fkeys.Length - 1, 1); // remove ,
                if (fkeys.Length > 0)
                {
                    int ci = (int)a.Ed()["References".ToLower()];
                    // Both branches update one clone of the original row, so when a column has both
                    // a foreign and a primary key, the later HS call keeps the foreign key
                    // references.
                    VCG row = keyRow;
                    row.r(ci, fkeys.ToString());
                    copy.HS(row);
                }
            }
            if (this.primaryKeys.ContainsKey(key))
            { // Result out: Primary key constraint
                VWX constraint = (VWX)primaryKeys.o(key);
                string name = constraint.HH("constraint_name");
                if (!IF.Uq(name))
                {
                    int ci = (int)a.Ed()["PrimaryKeyName".ToLower()];
                    VCG row = keyRow;
                    row.r(ci, name);
                    copy.HS(row);
                }
            }
            J.Ef();
        }

        // Streams an inner result set out to the outer result set.
        private void StreamInner(VTd a)
        {
            try
            {
                // The catalog falls back from the request, to the connection property, to the
                // database saved from the session. The schema uses the same order.
                string database = a.HY("CatalogName");
                if (IF.Uq(database))
                {
                    database = this.V.HH("database");
                    if (IF.Uq(database))
                        database = this.V.HH("_persist_sessiondatabase");
                }
                string schema = a.HY("SchemaName");
                if (IF.Uq(schema))
                {
                    schema = this.V.HH("schema");
                    if (IF.Uq(schema))
                        schema = this.V.HH("_persist_sessionschema");
                }
                if (!IF.Uq(database))
                    this.V.nT("CatalogName", database);
                if (!IF.Uq(schema))
                    this.V.nT("SchemaName", schema);
                this.V.nT("TableName", a.HY("TableName"));
                a.fY(new GjN(), this.V, this);
            }
            catch (IG e)
            {
                throw e;
            }
            catch (Exception e)
            {
                // Ad errors pass through unchanged. Any other exception is wrapped as a
                // CoreException.
                if (e is Ad) throw (Ad)e;
                throw new Ad("CoreException", IF.nW(e), e);
            }
        }
    }
} /* End of action handler. */
