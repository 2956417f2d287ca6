/*
 * Adapts the shared SQL dialect to Databricks: it adjusts table and ALTER statements, supplies the
 * type mapping table, limits column alterations, and builds the MERGE, INSERT and UPDATE text used
 * during sync. WriteSyncStatements is the main path: it normalizes both table names and then runs
 * one or two statements from BuildMergeSql or BuildSyncSql in a fixed order. ApplyFlag and
 * GetDescriptor share the descriptor held in field m, so GetDescriptor has to run before
 * ApplyFlag.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using AmazonS3Metadata;

namespace AmazonS3Metadata {
   internal class DatabricksDialect : SqlDialectBase {
      public DatabricksDialect(ConnectionOptions options) : base(options) {}

      /// <summary>
      /// Runs the base logic first and then marks x on the descriptor in m. In this class m is only
      /// assigned in GetDescriptor, so m must already be set when this is called.
      /// </summary>
      protected internal override void ApplyFlag(bool flag) {
         base.ApplyFlag(flag);
         this.m.x = true;
      }

      /// <summary>
      /// Stores the base descriptor in m and sets eql on it. ApplyFlag later reads the same m
      /// object.
      /// </summary>
      public override TableDescriptor GetDescriptor() {
         this.m = base.GetDescriptor();
         this.m.eql = true;
         TableDescriptor descriptor = this.m;
         return descriptor;
      }

      public override string RewriteAddColumnStatement(SqlStatement statement) {
         TableCommand tableCommand;
         string tableKind;
         AlterTableCommand alterCommand;
         string commandText;
         string upperText;
         int addIndex;
         if (statement is TableCommand) {
            tableCommand = (TableCommand)statement;
            tableKind = tableCommand.y();
            // A table kind of TEMP or TEMPORARY is replaced with an empty string, so the table is
            // created as a regular one.
            if (ResponseDecoder.ks(tableKind, "TEMP") || ResponseDecoder.ks(tableKind, "TEMPORARY")) {
               tableCommand.j("");
            }
         } else if (statement is AlterTableCommand) {
            alterCommand = (AlterTableCommand)statement;
            if (alterCommand.W().D() == default(ColumnCategory)) {
               commandText = alterCommand.ToString();
               upperText = commandText.ToUpper();
               // Matching is done on an upper-cased copy, so " add " is found as well. A match at
               // position 0 is not rewritten. The slices are still cut from the original text, so
               // identifier casing is kept.
               if (upperText.IndexOf(" ADD ") > 0) {
                  addIndex = upperText.IndexOf(" ADD ");
                  // The split offset addIndex + 5 falls just after the trailing space of " ADD ".
                  // For example, in 'ALTER TABLE t ADD c INT' the match is at 13, so the offset is
                  // 18, where 'c INT' begins; that remainder ends up inside "COLUMN (" and ")".
                  return PathMatch.B(commandText, 0, addIndex + 5) + "COLUMN (" + PathMatch.f(commandText, addIndex + 5) + ")";
               }
            }
         }

         return base.RewriteAddColumnStatement(statement);
      }

      public override TableName CreateTempDeleteTable(TableName table, string columnName, StringCollection<string> keyColumns) {
         // The temporary table gets a "t_temp_delete_" prefix and keeps the first two name parts
         // of the source table, so it sits beside the source.
         string tempName = "t_temp_delete_" + V(table.f(), table.V(), table.G());
         TableName tempTable = new TableName(table.f(), table.V(), tempName);
         FE(tempTable, true);
         Qz(tempTable, columnName, null, false);
         return tempTable;
      }

      public override string BuildUpdateStatement(TableName table, string flagColumn, string sourceTable, StringCollection<string> keyColumns) {
         IntStack selectList = new IntStack();
         IntStack joinCondition = new IntStack();

         int index;
         // The key columns feed two lists in step: a comma-separated select list and an AND-joined
         // equality list on D and S. For keys a and b these give "a, b" and "D.a = S.a AND D.b =
         // S.b".
         for(index = 0; index < keyColumns.hO(); ++index) {
            string keyColumn = keyColumns.hI(index);
            if (index > 0) {
               selectList.Oh(", ");
               joinCondition.Oh(" AND ");
            }

            selectList.Oh(keyColumn);
            joinCondition.Oh("D.").Oh(keyColumn).Oh(" = S.").Oh(keyColumn);
         }

         // Produces UPDATE <table> AS D SET <flag> = <value> WHERE EXISTS (SELECT <keys> FROM
         // <source> AS S WHERE <join>). This sets the flag column on every destination row that
         // has a key match in the source.
         IntStack statement = new IntStack().Oh("UPDATE ").Oh(table.l()).Oh(" AS D SET ").Oh(flagColumn).Oh(" = ").Oh(this.Ap(true, 3, 0)).Oh(" WHERE EXISTS (SELECT ").Oh(selectList.ToString())
            .Oh(" FROM ")
            .Oh(sourceTable)
            .Oh(" AS S WHERE ")
            .Oh(joinCondition)
            .Oh(")");
         return statement.ToString();
      }

      /// <summary>
      /// Returns false when JJ holds for the value. Otherwise it returns true if either the
      /// "databricks" marker or the CData provider name matches.
      /// </summary>
      public static bool IsDatabricksConnection(string value) { return !ResponseDecoder.JJ(value) && (ResponseDecoder.kf(value, "databricks") || ResponseDecoder.kf(value, "System.Data.CData.Databricks")); }

      public override void WriteSyncStatements(TableName source, TableName destination, TransferOptions options) {
         // All three parts of both names go through e before any SQL is built, so every statement
         // below sees the same normalized names.
         TableName destinationTable = new TableName(this.e(destination.f()), this.e(destination.V()), this.e(destination.G()));
         TableName sourceTable = new TableName(this.e(source.f()), this.e(source.V()), this.e(source.G()));
         string keyColumn = options.fzu;
         string sql = "";
         // When both m and fzq are set, the sync pair runs: first the MERGE that closes active
         // matches, then the INSERT of active source rows. The close must run first, or the newly
         // inserted active rows would be matched and closed too.
         if (options.m && options.fzq) {
            sql = BuildSyncSql(destinationTable, sourceTable, keyColumn, false);
            this.N(new CommandRequest(new StatementText(sql, null, StatementKind.Execute), 1), null, 0);
            sql = BuildSyncSql(destinationTable, sourceTable, keyColumn, true);
            this.N(new CommandRequest(new StatementText(sql, null, StatementKind.Execute), 1), null, 0);
         } else if (options.B(4)) {
            sql = BuildMergeSql(destinationTable, sourceTable, keyColumn, false);
            this.N(new CommandRequest(new StatementText(sql, null, StatementKind.Execute), 1), null, 0);
         } else {
            sql = BuildMergeSql(destinationTable, sourceTable, keyColumn, false);
            this.N(new CommandRequest(new StatementText(sql, null, StatementKind.Execute), 1), null, 0);
            sql = BuildMergeSql(destinationTable, sourceTable, keyColumn, true);
            this.N(new CommandRequest(new StatementText(sql, null, StatementKind.Execute), 1), null, 0);
         }
      }

      protected internal override ObjectList CreateTypeMappings() {
         // Each entry lists the type name, the DDL template with its placeholders and the argument
         // names, listed in f, that fill those placeholders. DECIMAL is the only entry with B
         // false, and it supplies values X "38" and M "0".
         ObjectList mappings = new ObjectList();
         mappings.Add(new TypeMapping { S = "VARCHAR", g = 16, e = 2147483647, G = "VARCHAR", f = "length", v = "VARCHAR", n = false, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "BIT", g = 3, e = 1, G = "BIT", f = null, v = "BIT", n = true, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "BINARY", g = 1, e = 2147483647, G = "BINARY({0})", f = "length", v = "BINARY", n = false, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "BIGINT", g = 12, e = 19, G = "BIGINT", f = null, v = "BIGINT", n = true, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "INTEGER", g = 11, e = 10, G = "INTEGER", f = null, v = "INTEGER", n = true, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "SMALLINT", g = 10, e = 5, G = "SMALLINT", f = null, v = "SMALLINT", n = true, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "FLOAT", g = 15, e = 24, G = "FLOAT", f = null, v = "FLOAT", n = true, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "DOUBLE", g = 8, e = 53, G = "DOUBLE", f = null, v = "DOUBLE", n = true, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "DECIMAL", g = 7, e = 38, G = "DECIMAL({0},{1})", f = "precision, scale", v = "DECIMAL", n = true, B = false, X = "38", M = "0" });
         mappings.Add(new TypeMapping { S = "DATE", g = 5, e = 3, G = "DATE", f = null, v = "DATE", n = true, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "TIME", g = 17, e = 5, G = "TIME", f = null, v = "TIME", n = true, B = true, X = null, M = null });
         mappings.Add(new TypeMapping { S = "TIMESTAMP", g = 6, e = 8, G = "TIMESTAMP", f = null, v = "TIMESTAMP", n = true, B = true, X = null, M = null });
         return mappings;
      }

      public override TransferResult AlterColumnSafely(TransferSource source, TableName table, TransferOptions options) {
         TransferOptions alterOptions = options.a();
         // When option 1 holds, bits 32 and 16 are cleared from e, and each cleared bit logs a
         // message. For example, e = 48 becomes 16 after the first mask and 0 after the second.
         // The base method then only receives the reduced options.
         if (alterOptions.B(1)) {
            if (alterOptions.x(32)) {
               alterOptions.e &= -33;
               this.a(BulkCopyHost.p, "[" + this.wn() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
            }

            if (alterOptions.x(16)) {
               alterOptions.e &= -17;
               this.a(BulkCopyHost.p, "[" + this.wn() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
            }
         }

         TransferResult result = base.AlterColumnSafely(source, table, alterOptions);
         return result;
      }

      protected internal string BuildMergeSql(TableName target, TableName source, string keyColumn, bool insertAll) {
         string targetName = this.mw(BulkCopyHost.GT(target, this.w));
         string sourceName = this.mw(BulkCopyHost.GT(source, this.w));
         // The INSERT uses SELECT *, so the source columns must line up with the target columns in
         // order and count.
         if (insertAll) {
            return "INSERT INTO " + targetName + " SELECT * FROM " + sourceName;
         } else {
            // Matches rows on the key and on an active target row. Each matched row is marked
            // inactive, and its end column takes the source row's start value. Unmatched source
            // rows are left alone.
            string[] parts = new string[]{
               "MERGE INTO ",
               targetName,
               " AS A USING ",
               sourceName,
               " AS B ON (A.",
               this.Z(keyColumn),
               " = B.",
               this.Z(keyColumn),
               " AND A.",
               this.Z("_cdatasync_active"),
               " = true) WHEN MATCHED THEN UPDATE SET A.",
               this.Z("_cdatasync_active"),
               " = False, A.",
               this.Z("_cdatasync_end"),
               " = B.",
               this.Z("_cdatasync_start"),
               ";"
            };
            return string.Concat(parts);
         }
      }

      protected internal string BuildSyncSql(TableName target, TableName source, string keyColumn, bool insertActive) {
         // The column list comes from the target table, so the source must have columns with the
         // same names.
         SourceColumn[] columns = this.Av(target.f(), target.V(), target.G());
         string targetName = this.mw(BulkCopyHost.GT(target, this.w));
         string sourceName = this.mw(BulkCopyHost.GT(source, this.w));
         IntStack builder = new IntStack();
         int index;
         if (insertActive) {
            builder.Oh("INSERT INTO " + targetName + " (");

            // Each column name goes through Z, with ", " between names and ")" after the last. For
            // columns a and b this gives "INSERT INTO <target> (a, b", then ")", and the SELECT
            // loop repeats the same names without the parenthesis.
            for(index = 0; index < columns.Length; ++index) {
               builder.Oh(this.Z(columns[index].B()));
               if (index != columns.Length - 1) {
                  builder.Oh(", ");
               } else {
                  builder.Oh(")");
               }
            }

            builder.Oh(" SELECT ");

            for(index = 0; index < columns.Length; ++index) {
               builder.Oh(this.Z(columns[index].B()));
               if (index != columns.Length - 1) {
                  builder.Oh(", ");
               }
            }

            // Only source rows whose active column equals 1 are copied, so closed history rows in
            // the source are not inserted again.
            return builder.Oh(" FROM " + sourceName + " WHERE " + sourceName + "." + this.Z("_cdatasync_active") + " = 1;").ToString();
         } else {
            string[] parts = new string[]{
               "MERGE INTO ",
               targetName,
               " AS A USING ",
               sourceName,
               " AS B ON (A.",
               this.Z(keyColumn),
               " = B.",
               this.Z(keyColumn),
               " AND A.",
               this.Z("_cdatasync_active"),
               " = true) WHEN MATCHED THEN UPDATE SET A.",
               this.Z("_cdatasync_active"),
               " = False, A.",
               this.Z("_cdatasync_end"),
               " = B.",
               this.Z("_cdatasync_start"),
               ";"
            };
            return string.Concat(parts);
         }
      }
   }
}
