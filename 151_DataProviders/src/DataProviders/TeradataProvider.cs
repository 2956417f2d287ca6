/*
 * Teradata-specific provider built on DataAccessBase. To create a temp table, it passes a name
 * derived from the proposed one through W and can drop an existing table with DROP TABLE ... ALL;
 * it then hands the ColumnInfo array that M returns for the original table to TempTableWriter.p as
 * a GLOBAL TEMPORARY, PRESERVE table. Merging reads the source columns the same way and runs a
 * MERGE INTO statement built by MergeInto, with cleanup in finally blocks. Failures on both paths
 * are rethrown through ExceptionFactory.K with the catalog name and the table names. The type
 * mapping list and ColumnTypeAlterer share the J codes 16, 23 and 7 of the VARCHAR, CHAR and
 * DECIMAL entries.
 */
using System;

namespace DataProviders {
    internal class TeradataProvider : DataAccessBase {
        public TeradataProvider(ConnectionProperties properties): base(properties) {}

        /// <summary>
        /// Keeps whatever the base class configured and sets only C to true on top of it.
        /// </summary>
        public override ConnectionOptions ConfigureSession() {ConnectionOptions options = base.ConfigureSession(); options.C = true; return options;}

        /// <summary>
        /// Returns true for any table name; the argument is not examined.
        /// </summary>
        protected internal override bool SupportsTempTables(string tableName) {
            bool supported = true; return supported;
        }

        protected internal override TableNameRewriter CreateCommandBuilder() {
            TableNameRewriter rewriter = new TableNameRewriter(this, false, true); return rewriter;
        }

        /// <summary>
        /// The returned Mid is a new descriptor whose raw text, alias and table name each went
        /// through W, so it can differ from proposedTempTable.
        /// </summary>
        public override Mid CreateTempTable(Mid original, Mid proposedTempTable, bool dropExisting, ColumnOptions options) {
            string tableName = this.W(proposedTempTable.GetTableName());
            Mid tempTable = Mid.ForQualified(this.W(proposedTempTable.GetRawText()), this.W(proposedTempTable.GetAliasName()), tableName).i();
            // A failed drop is reported through Q with the rendered name and the error text, and
            // creation still goes ahead.
            if (dropExisting) {
                string tempTableName = tempTable.Render();
                string dropSql = KeywordValidator.Em("DROP TABLE {0} ALL", tempTableName);
                ExecuteCommand dropCommand = new ExecuteCommand(dropSql, (CommandParameters)null, CommandType.DropTable);
                try {
                    this.W(new CommandExecution(dropCommand, 1), (CommandSink)null, 0);
                } catch (Exception ex) {
                    Q(ProviderBase.aww, "Unable to drop the temp table[{0}], error: {1}", new object[] { tempTableName, KeywordValidator.hJ(ex) });
                }
            }
            try {
                // These checks, and the ones below, throw plain exceptions inside this try, so the
                // catch turns each of them into the single "Failed to create the temp table" error
                // carrying the rendered temp name.
                bool namesPresent = original != null && !KeywordValidator.uh(original.GetTableName()) && tempTable != null && !KeywordValidator.uh(tempTable.GetTableName());
                if (!namesPresent) {throw new Exception("Lack of the original table name or temp table name.");}
                ColumnInfo[] columns = M(original.GetRawText(), original.GetAliasName(), original.GetTableName(), null);
                // A null or empty column array stops here, before TempTableWriter.p is reached, so
                // no table is created without columns.
                if (columns == null || columns.Length < 1) {throw new Exception("Lack of the column information.");}
                TempTableWriter.p(this, tempTable, columns, "GLOBAL TEMPORARY", "PRESERVE", options);
            } catch (Exception ex) {
                throw ExceptionFactory.K(GetCatalogName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[] { tempTable == null? "": tempTable.Render(), KeywordValidator.hJ(ex) });
            }
            return tempTable;
        }

        /// <summary>
        /// source is the table whose columns are read and whose rows are merged; target only
        /// supplies the name of the table written to, after passing through W.
        /// </summary>
        public override void MergeTempTable(Mid source, Mid target, ColumnOptions options) {
            bool namesPresent = source != null && !KeywordValidator.uh(source.GetTableName()) && target != null && !KeywordValidator.uh(target.GetTableName());
            if (!namesPresent) {
                // The names are missing here, so both placeholders get "UNKNOWN" and the reason
                // text states which inputs are required.
                throw ExceptionFactory.K(GetCatalogName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { "UNKNOWN", "UNKNOWN", "Both the source table name and the temp table name are required." });
            }
            // The lookup exception is held in error instead of propagating, so the check below can
            // report either that exception or a generic reason in one message format.
            ColumnInfo[] columns = null; Exception error = null;
            string tableName = this.W(target.GetTableName());
            Mid targetTable = Mid.ForQualified(this.W(target.GetRawText()), this.W(target.GetAliasName()), tableName).i();
            try {
                columns = M(source.GetRawText(), source.GetAliasName(), source.GetTableName(), null);
            } catch (Exception ex) {
                error = ex;
            }
            // Example: if M throws, columns stays null and the message carries the text hJ makes
            // from error; if M returns an empty array, error is null and the message says "Failed
            // to retrieve the source table schema".
            if (columns == null || columns.Length == 0) {
                string reason = "Failed to retrieve the source table schema";
                throw ExceptionFactory.K(GetCatalogName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { source.Render(), this.oq(targetTable), error != null? KeywordValidator.hJ(error): reason });
            }
            try {
                // Any failure while building or running the MERGE statement is rethrown with the
                // rendered source and target names.
                MergeInto(this, source, columns, targetTable, options);
            } catch (Exception ex) {
                throw ExceptionFactory.K(GetCatalogName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[] { source.Render(), this.oq(targetTable), KeywordValidator.hJ(ex) });
            }
        }

        public override string GetDataAccessName() {
            string name = "CDataTeradataDataAccess"; return name;
        }

        public override string RenderStatement(CommandParameters statement) {
            // When N() returns a provider, rendering is delegated to it entirely; otherwise the
            // statement is wrapped in an ExecuteCommand, visited by o if o is set, and rendered by
            // a ColumnNamer built over an MBj dialect.
            ProviderBase delegateProvider = ((ProviderBase)this).N(); string sql;
            if (delegateProvider != null) {
                sql = delegateProvider.RenderStatement(statement);
            } else {
                ExecuteCommand command = new ExecuteCommand(statement);
                if (((ProviderBase)this).o != null) {((ProviderBase)this).o.VisitHolder(command);}
                SqlDialect dialect = new MBj(); ColumnNamer namer = ColumnNamer.i(dialect); sql = namer.OF(command.i());
            }
            return sql;
        }

        public static bool IsTeradataProvider(string providerName) {
            // Qn runs only when uh returns false for the name, and the comparison is against the
            // full Teradata provider name.
            bool result = !KeywordValidator.uh(providerName) && KeywordValidator.Qn(providerName, "System.Data.CData.Teradata"); return result;
        }

        protected internal override ProviderLoader GetProviderInfo(string providerName, string connectionString, TypeMap<string, string> properties) {
            // All three arguments are ignored; the loader always targets the Teradata provider
            // name.
            ProviderLoader loader = ProviderLoader.X("System.Data.CData.Teradata"); return loader;
        }

        protected internal override Bx CreateColumnAlterer() {
            // The alterer receives this provider and the handler from d.Ly(), and its base class
            // receives both together with the constant 1.
            ColumnTypeAlterer alterer = new ColumnTypeAlterer(this, this.d.Ly()); return alterer;
        }

        /// <summary>
        /// Sixteen entries are built, one per statement. VARCHAR and CLOB each appear twice:
        /// VARCHAR with J 16 and J 9, and CLOB under J 16 and J 23. Entries whose beh holds {0} or
        /// {0},{1} placeholders pair them with G lists "length" or "precision, scale". DECIMAL is
        /// the only entry with v false and non-null N and k ("38" and "0").
        /// </summary>
        protected internal override ColumnTypeList GetTypeMappings() {
            ColumnTypeList types = new ColumnTypeList();
            ColumnTypeInfo varchar = new ColumnTypeInfo(); varchar.h = "VARCHAR"; varchar.J = 16; varchar.n = 32000; varchar.beh = "VARCHAR"; varchar.G = "length"; varchar.p = "VARCHAR"; varchar.x = false; varchar.v = true; varchar.N = null; varchar.k = null; varchar.T = new string[] { "uuid" }; types.Add(varchar);
            ColumnTypeInfo varcharClob = new ColumnTypeInfo(); varcharClob.h = "CLOB"; varcharClob.J = 16; varcharClob.n = int.MaxValue; varcharClob.beh = "CLOB({0})"; varcharClob.G = "length"; varcharClob.p = "VARCHAR"; varcharClob.x = false; varcharClob.v = true; varcharClob.N = null; varcharClob.k = null; types.Add(varcharClob);
            ColumnTypeInfo charType = new ColumnTypeInfo(); charType.h = "CHAR"; charType.J = 23; charType.n = 32000; charType.beh = "CHAR"; charType.G = "length"; charType.p = "CHAR"; charType.x = false; charType.v = true; charType.N = null; charType.k = null; charType.T = new string[] { "uuid" }; types.Add(charType);
            ColumnTypeInfo charClob = new ColumnTypeInfo(); charClob.h = "CLOB"; charClob.I = 16; charClob.J = 23; charClob.n = int.MaxValue; charClob.beh = "CLOB({0})"; charClob.G = "length"; charClob.p = "CHAR"; charClob.x = false; charClob.v = true; charClob.N = null; charClob.k = null; types.Add(charClob);
            ColumnTypeInfo byteInt = new ColumnTypeInfo(); byteInt.h = "BYTEINT"; byteInt.J = 3; byteInt.n = 1; byteInt.beh = "BYTEINT"; byteInt.G = null; byteInt.p = "BYTEINT"; byteInt.x = true; byteInt.v = true; byteInt.N = null; byteInt.k = null; types.Add(byteInt);
            ColumnTypeInfo byteType = new ColumnTypeInfo(); byteType.h = "BYTE"; byteType.J = 1; byteType.n = 64000; byteType.beh = "BYTE({0})"; byteType.G = "length"; byteType.p = "BINARY"; byteType.x = false; byteType.v = true; byteType.N = null; byteType.k = null; types.Add(byteType);
            ColumnTypeInfo varByte = new ColumnTypeInfo(); varByte.h = "VARBYTE"; varByte.J = 1; varByte.n = 64000; varByte.beh = "VARBYTE({0})"; varByte.G = "length"; varByte.p = "VARBINARY"; varByte.x = false; varByte.v = true; varByte.N = null; varByte.k = null; types.Add(varByte);
            ColumnTypeInfo bigInt = new ColumnTypeInfo(); bigInt.h = "BIGINT"; bigInt.J = 12; bigInt.n = 19; bigInt.beh = "BIGINT"; bigInt.G = null; bigInt.p = "BIGINT"; bigInt.x = true; bigInt.v = true; bigInt.N = null; bigInt.k = null; types.Add(bigInt);
            ColumnTypeInfo integer = new ColumnTypeInfo(); integer.h = "INTEGER"; integer.J = 11; integer.n = 0; integer.beh = "INTEGER"; integer.G = null; integer.p = "INTEGER"; integer.x = true; integer.v = true; integer.N = null; integer.k = null; types.Add(integer);
            ColumnTypeInfo smallInt = new ColumnTypeInfo(); smallInt.h = "SMALLINT"; smallInt.J = 10; smallInt.n = 5; smallInt.beh = "SMALLINT"; smallInt.G = null; smallInt.p = "SMALLINT"; smallInt.x = true; smallInt.v = true; smallInt.N = null; smallInt.k = null; types.Add(smallInt);
            ColumnTypeInfo floatType = new ColumnTypeInfo(); floatType.h = "FLOAT"; floatType.J = 15; floatType.n = 24; floatType.beh = "FLOAT"; floatType.G = null; floatType.p = "FLOAT"; floatType.x = true; floatType.v = true; floatType.N = null; floatType.k = null; floatType.T = new string[] { "float", "double", "real" }; types.Add(floatType);
            ColumnTypeInfo decimalType = new ColumnTypeInfo(); decimalType.h = "DECIMAL"; decimalType.J = 7; decimalType.n = 38; decimalType.beh = "DECIMAL({0},{1})"; decimalType.G = "precision, scale"; decimalType.p = "DECIMAL"; decimalType.x = true; decimalType.v = false; decimalType.N = "38"; decimalType.k = "0"; types.Add(decimalType);
            ColumnTypeInfo date = new ColumnTypeInfo(); date.h = "DATE"; date.J = 5; date.n = 3; date.beh = "DATE"; date.G = null; date.p = "DATE"; date.x = true; date.v = true; date.N = null; date.k = null; types.Add(date);
            ColumnTypeInfo time = new ColumnTypeInfo(); time.h = "TIME"; time.J = 17; time.n = 5; time.beh = "TIME"; time.G = null; time.p = "TIME"; time.x = true; time.v = true; time.N = null; time.k = null; types.Add(time);
            ColumnTypeInfo timestamp = new ColumnTypeInfo(); timestamp.h = "TIMESTAMP"; timestamp.J = 6; timestamp.n = 8; timestamp.beh = "TIMESTAMP"; timestamp.G = null; timestamp.p = "TIMESTAMP"; timestamp.x = true; timestamp.v = true; timestamp.N = null; timestamp.k = null; types.Add(timestamp);
            ColumnTypeInfo shortVarchar = new ColumnTypeInfo(); shortVarchar.h = "VARCHAR"; shortVarchar.J = 9; shortVarchar.n = 16; shortVarchar.beh = "VARCHAR"; shortVarchar.G = "length"; shortVarchar.p = "VARCHAR"; shortVarchar.x = false; shortVarchar.v = true; shortVarchar.N = null; shortVarchar.k = null; types.Add(shortVarchar);
            return types;
        }

        /// <summary>
        /// Builds and runs one MERGE statement from the source column list. Every column goes into
        /// both insert lists; columns that TempTableWriter.Q selects also form keyCondition, and
        /// the rest form allCondition and updateSet. Example: with Id selected and Name not, ON
        /// uses the Id pair, WHEN MATCHED updates Name, and INSERT lists Id and Name.
        /// </summary>
        private void MergeInto(ProviderBase provider, Mid source, ColumnInfo[] columns, Mid target, ColumnOptions options) {
            string sourceName = provider.oq(source); string sourceAlias = "S"; string targetName = provider.oq(target); string targetAlias = "D";
            SqlStringBuilder keyCondition = new SqlStringBuilder(); SqlStringBuilder allCondition = new SqlStringBuilder(); SqlStringBuilder updateSet = new SqlStringBuilder(); SqlStringBuilder insertColumns = new SqlStringBuilder(); SqlStringBuilder insertValues = new SqlStringBuilder();
            foreach (ColumnInfo column in columns) {
                // Each column name is passed through xx once, and that result is reused in all
                // five builders.
                string columnName = provider.xx(column.Vt());
                if (TempTableWriter.Q(column, options)) {
                    if (keyCondition.O() > 0) {keyCondition.SL(" AND ");}
                    keyCondition.SL(targetAlias).SL(".").SL(columnName); keyCondition.SL("="); keyCondition.SL(sourceAlias).SL(".").SL(columnName);
                } else {
                    if (allCondition.O() > 0) {allCondition.SL(" AND ");}
                    allCondition.SL(targetAlias).SL(".").SL(columnName); allCondition.SL("="); allCondition.SL(sourceAlias).SL(".").SL(columnName);
                    if (updateSet.O() > 0) {updateSet.SL(", ");}
                    updateSet.SL(columnName); updateSet.SL("="); updateSet.SL(sourceAlias).SL(".").SL(columnName);
                }
                if (insertColumns.O() > 0) {insertColumns.SL(", ");}
                insertColumns.SL(columnName);
                if (insertValues.O() > 0) {insertValues.SL(", ");}
                insertValues.SL(sourceAlias).SL(".").SL(columnName);
            }
            // ON falls back to allCondition when no column was selected as a key. The WHEN MATCHED
            // clause is left out when every column was a key and updateSet is empty.
            SqlStringBuilder merge = new SqlStringBuilder(); merge.SL("MERGE INTO ").SL(targetName).SL(" AS ").SL(targetAlias).SL(" USING ").SL(" ").SL(sourceName).SL(" AS ").SL(sourceAlias).SL(" ON (").SL(keyCondition.O()>0? keyCondition: allCondition).SL(")").SL(updateSet.O()>0? " WHEN MATCHED THEN UPDATE SET " + updateSet: "").SL(" WHEN NOT MATCHED THEN").SL(" INSERT (").SL(insertColumns).SL(")").SL(" VALUES (").SL(insertValues).SL(");");
            CommandExecution execution = new CommandExecution(ExecuteCommand.i(merge.ToString()), 1); IOperation operation = null; IBlockReader reader = null;
            try {
                // reader is closed before dk is called on operation, each in its own try. Cleanup
                // failures are discarded, so an exception from on or Jt is the one that
                // propagates.
                operation = provider.on(execution); reader = provider.Jt(operation, new CommandSink(), 0);
            } finally {
                if (reader != null) {try {reader.Close();} catch (Exception) {}}
                if (operation != null) {try {operation.dk();} catch (Exception) {}}
            }
        }

        /// <summary>
        /// Subclass of Bt used by CreateColumnAlterer; it passes the constant 1 to the base
        /// constructor together with the provider and the error handler.
        /// </summary>
        private sealed class ColumnTypeAlterer: Bt {public ColumnTypeAlterer(ProviderBase provider, IErrorHandler errorHandler): base(provider, errorHandler, 1) {}

            /// <summary>
            /// Requested lengths for codes 16 and 23 are multiplied by lengthFactor; for code 7,
            /// precision and scale never drop below the current column's. Example: Vw 100 with
            /// factor 3 gives X "300"; current Vb 18 with requested 10 gives X "18", while a
            /// requested 20 leaves X as FieldFactory.K set it.
            /// </summary>
            protected internal override void AlterColumn(Mid table, ColumnInfo current, ColumnInfo requested, int lengthFactor) {
                if (!(table != null && current != null && requested != null)) {throw new System.Exception("Lack of the table name or the column information for changing column data type or column size or scale.");}
                ExprList<FieldInfo2> fields = new ExprList<FieldInfo2>(); FieldInfo2 field = FieldFactory.K(requested); field.k = current.Vt();
                if (requested.VE() == 16 || requested.VE() == 23) {
                    field.X = (requested.Vw() * lengthFactor).ToString();
                } else if (requested.VE() == 7) {
                    if (current.Vb() > requested.Vb()) {field.X = (current.Vb()).ToString();}
                    if (current.VS() > requested.VS()) {field.b = (current.VS()).ToString();}
                }
                // The single field is wrapped in a TableCommand and a CommandWrapper aimed at
                // table, rendered by ColumnNamer.Y through h and O, and passed to C with r and 4.
                // It is then run with the same on, Jt and cleanup sequence that MergeInto uses.
                fields.Add(field); TableCommand addColumn = new TableCommand(fields, false, false); CommandWrapper wrapper = new CommandWrapper(false, addColumn); wrapper.up(table); ColumnNamer namer = ColumnNamer.Y(); namer.h(wrapper); CommandExecution execution = new CommandExecution(ExecuteCommand.i(namer.O()), 1); C(r, 4, execution.v(), null); IOperation operation = null; IBlockReader reader = null;
                try {
                    operation = x.on(execution); reader = x.Jt(operation, new CommandSink(), 0);
                } finally {
                    if (reader != null) {try {reader.Close();} catch (Exception) {}}
                    if (operation != null) {try {operation.dk();} catch (Exception) {}}
                }
            }
        }
    }
}
