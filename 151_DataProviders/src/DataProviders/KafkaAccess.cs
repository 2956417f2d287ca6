/*
 * Adapts the data-access base to Apache Kafka as an append-only target. Each settings change
 * rebuilds Options with temp tables on, merge off and ALTER listed as unsupported. Filtered
 * queries over a wrapped table command select the table's columns except Offset, Timestamp and
 * Partition, followed by the command's own fields. Column-restriction handling clears several
 * option flags before the base runs, and no data type is reported as supported.
 */
using System;

namespace DataProviders {
   internal class KafkaAccess: DataAccessBase {
      public KafkaAccess(ConnectionProperties properties)
      : base(properties) {
      }

      public override string ProviderName() {
         string name = "ApacheKafka";
         return name;
      }

      /// <summary>
      /// Base handling runs first, so the options built by ConfigureOptions are the ones left in
      /// place afterwards.
      /// </summary>
      protected internal override void OnSettingsChanged(bool force) {
         base.OnSettingsChanged(force);
         ConfigureOptions();
      }

      public static bool IsKafkaName(string name) {
         bool matches = !KeywordValidator.IsNullOrEmpty(name) && (KeywordValidator.ContainsIgnoreCase(name, "kafka") || KeywordValidator.ContainsIgnoreCase(name, "System.Data.CData.ApacheKafka"));
         return matches;
      }

      /// <summary>
      /// Copies the current unsupported-statement array into one that is a slot larger and appends
      /// ALTER, so [X, Y] becomes [X, Y, ALTER]. The existing array must not be null.
      /// </summary>
      private void ConfigureOptions() {
         Options = CreateConnectionOptions();

         Options.UseTempTables = true;
         string[] statements = Options.UnsupportedStatements;
         string[] extended = new string[statements.Length + 1];
         System.Array.Copy(statements, 0, extended, 0, statements.Length);
         extended[extended.Length - 1] = "ALTER";
         Options.UnsupportedStatements = extended;
         Options.SupportsMerge = false;
         Options.AppendOnly = true;
      }

      /// <summary>
      /// Only a CommandWrapper around a TableCommand is rewritten; any other query goes straight to
      /// the base builder.
      /// </summary>
      public override string BuildFilteredQuery(CommandParameters query) {
         string sql;
         CommandWrapper wrapper = query as CommandWrapper;
         if (wrapper != null && wrapper.GetInner() is TableCommand) {
            TableCommand command = (TableCommand)wrapper.GetInner();
            Mid table = query.GetTargetTable();
            ColumnInfo[] columns = GetColumns(table.GetRawText(), table.GetAliasName(), table.GetTableName(), null);
            RowSet rowSet = new RowSet((SqlDialect)null);
            rowSet.SetTable(table);
            ExprList<FieldInfo2> fields = new ExprList<FieldInfo2>();
            for (int i = 0; i < columns.Length; i++) {
               ColumnInfo column = columns[i];
               // These three names are compared case-insensitively and left out of the selected
               // columns.
               bool isSystemColumn = KeywordValidator.EqualsIgnoreCase(column.GetName(), "Offset") || KeywordValidator.EqualsIgnoreCase(column.GetName(), "Timestamp") || KeywordValidator.EqualsIgnoreCase(column.GetName(), "Partition");
               if (!isSystemColumn) {
                  FieldInfo2 field = FieldFactory.Create(column);
                  fields.Add(field);
               }
            }

            // The command's own fields are added after the table columns, and the enumerator is
            // disposed even if enumeration throws.
            ExprEnumerator<FieldInfo2> enumerator = command.GetFields().GetItemEnumerator();
            try {
               while (enumerator.MoveNext()) {
                  fields.Add(enumerator.Current);
               }
            } finally {
               if (enumerator != null) {
                  ((System.IDisposable)enumerator).Dispose();
               }
            }

            rowSet.SetColumns(fields);
            sql = base.BuildFilteredQuery(rowSet);
         } else {
            sql = base.BuildFilteredQuery(query);
         }

         return sql;
      }

      public override string DataAccessClassName() {
         string name = "CDATAKafkaDataAccess";
         return name;
      }

      /// <summary>
      /// Works on a clone. When flag 1 is set, bits 8, 32, 4 and 16 are cleared (each AND uses the
      /// complement, for example -9 is ~8) and a warning is logged; otherwise the options pass
      /// through unchanged.
      /// </summary>
      public override WriteResult ApplyColumnRestrictions(IBlockReader reader, Mid table, ColumnOptions options) {
         ColumnOptions restricted = options.Clone();
         WriteResult result;
         if (restricted.HasFlag(1)) {
            restricted.Flags &= -9;
            restricted.Flags &= -33;
            restricted.Flags &= -5;
            restricted.Flags &= -17;
            LogMessage(ProviderBase.LevelWarning, LogLevel.Instance.Resolve(GetLogCategory()), "The column data type/size/drop/name alteration are disabled.");
         }

         result = base.ApplyColumnRestrictions(reader, table, restricted);
         return result;
      }

      /// <summary>
      /// No type name is ever accepted.
      /// </summary>
      protected internal override bool SupportsDataType(string typeName) {
         bool supported = false;
         return supported;
      }
   }
}
