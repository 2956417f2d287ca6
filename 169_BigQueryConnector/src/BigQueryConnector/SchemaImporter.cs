/*
 * Collects partition bounds for BigQuery tables and writes at most one row per table into the
 * connection context. ImportSchema resolves project, dataset and table either from a dotted Id or
 * from separate arguments. Where one is not given, it enumerates the ProjectInfo, DatasetInfo and
 * TableIdentity values the connection returns. It then passes each table's columns to
 * WritePartitionInfo, which for INGESTION and DATE partitioning runs a MIN/MAX query through the
 * same arguments record. Query, UseLegacySQL and any filled-in project and dataset values
 * therefore persist across tables. Each failure is rethrown as a BigQueryException naming the
 * stage.
 */
using System;

namespace BigQueryConnector {
  internal class SchemaImporter : IBigQueryActivity {
    /// <summary>
    /// Set by ImportSchema and passed as the context to WritePartitionInfo; it keeps the last
    /// context after the call.
    /// </summary>
    public ConnectionContext Session;

    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public string EmptyPrefix() {
      string prefix = "";
      return prefix;
    }

    /// <summary>
    /// Reads the value as a long with 0L passed as the fallback to BF, converts it through
    /// CacheableResult.t and formats the result with the pattern "u".
    /// </summary>
    private string FormatPartitionBound(string value) {
      long ticks = StringUtils.BF(value, 0L);
      string formatted = CacheableResult.t(ticks, true).Rq("u");
      return formatted;
    }

    /// <summary>
    /// Writes a row only for the first column carrying an other:partitionKind value and then stops,
    /// so a table yields at most one row and a table with no such column yields none.
    /// </summary>
    private void WritePartitionInfo(ConnectionContext context, ConfigRecord arguments, ColumnRecord[] columns) {
      foreach (ColumnRecord column in columns) {
        string partitionKind = column.iK("other:partitionKind");
        if (StringUtils.bJ(partitionKind)) {
          continue;
        }

        ConfigRecord row = context.YM();
        // Id joins the three parts with dots, the same form ImportSchema splits back into exactly
        // three parts.
        row.dV("Id", string.Concat(column.G(), ".", column.c(), ".", column.I()));
        // INGESTION and DATE bounds come from a query over the table data, while RANGE bounds are
        // copied from column metadata; any other kind writes a row holding only Id.
        if (partitionKind.Equals("INGESTION")) {
          string query = "SELECT MIN(_PARTITIONTIME) AS minp, MAX(_PARTITIONTIME) AS maxp  FROM `"
            + column.G() + "`.`" + column.c() + "`.`" + column.I()
            + "` WHERE _PARTITIONTIME IS NOT NULL";
          arguments.dV("UseLegacySQL", "false");
          arguments.dV("Query", query);
          // These are filled only when empty; since arguments is shared across every table, the
          // first table's project and dataset then stay in place for later ones.
          if (StringUtils.bJ(arguments.qV("DataProjectId"))) {
            arguments.dV("DataProjectId", column.G());
          }

          if (StringUtils.bJ(arguments.qV("DatasetId"))) {
            arguments.dV("DatasetId", column.c());
          }

          // Element 2 of the dP result is read as the row holding minp and maxp.
          ConfigRecord bounds = context.dP(new BigQueryQueryJob(), arguments)[2];
          row.dV("RangeLow", FormatPartitionBound(bounds.qV("minp")));
          row.dV("RangeHigh", FormatPartitionBound(bounds.qV("maxp")));
          row.dV("DateResolution", column.iK("other:partitionResolution"));
        }
        else if (partitionKind.Equals("DATE")) {
          // Same steps as the INGESTION case, but the MIN/MAX runs over the column named by Q()
          // instead of _PARTITIONTIME.
          string query = "SELECT MIN(`" + column.Q() + "`) AS minp, MAX(`" + column.Q()
            + "`) AS maxp FROM `" + column.G() + "`.`" + column.c() + "`.`" + column.I()
            + "` WHERE `" + column.Q() + "` IS NOT NULL";
          arguments.dV("UseLegacySQL", "false");
          arguments.dV("Query", query);
          if (StringUtils.bJ(arguments.qV("DataProjectId"))) {
            arguments.dV("DataProjectId", column.G());
          }

          if (StringUtils.bJ(arguments.qV("DatasetId"))) {
            arguments.dV("DatasetId", column.c());
          }

          ConfigRecord bounds = context.dP(new BigQueryQueryJob(), arguments)[2];
          row.dV("RangeLow", FormatPartitionBound(bounds.qV("minp")));
          row.dV("RangeHigh", FormatPartitionBound(bounds.qV("maxp")));
          row.dV("DateResolution", column.iK("other:partitionResolution"));
        }
        else if (partitionKind.Equals("RANGE")) {
          row.dV("RangeLow", column.iK("other:partitionRangeMin"));
          row.dV("RangeHigh", column.iK("other:partitionRangeMax"));
          row.dV("RangeInterval", column.iK("other:partitionRangeInterval"));
        }

        context.Yu().Yw(row);
        context.YF();
        break;
      }
    }

    /// <summary>
    /// Tables are visited project by project, then dataset by dataset, and each table's columns
    /// from Ru go to WritePartitionInfo.
    /// </summary>
    public void ImportSchema(ConnectionContext context) {
      Session = context;
      ConnectionCore connection = (ConnectionCore) context.qM("connection");
      ConfigRecord arguments = BigQueryCommand.CreateArguments(context, true);
      BigQueryCommand.ApplyDefaults(arguments, null, null);
      string projectId = arguments.qV("DataProjectId");
      string datasetId = arguments.qV("DatasetId");
      string tableName = arguments.qV("TableName");
      string id = arguments.qV("Id");
      // An Id overrides the separate arguments; one that does not split into exactly three parts,
      // e.g. "proj.ds", ends the import silently with nothing written.
      if (!StringUtils.bJ(id)) {
        string[] parts = StringUtils.lv(id, ".");
        if (parts.Length != 3) {
          return;
        }

        projectId = parts[0];
        datasetId = parts[1];
        tableName = parts[2];
      }

      // An empty projectId means every project from Sa() is scanned; datasets and tables below
      // follow the same rule.
      ConditionBatch<string> projects = new ConditionBatch<string>();
      if (!StringUtils.bJ(projectId)) {
        projects.Add(projectId);
      }
      else {
        try {
          foreach (ProjectInfo project in connection.Sa()) {
            projects.Add(project.r());
          }
        }
        catch (Exception ex) {
          throw new BigQueryException("GoogleBigQuery", string.Concat("Failed to list projects: ", StringUtils.sA(ex)), ex);
        }
      }

      using (SetCursor<string> projectCursor = projects.N()) {
        while (projectCursor.MoveNext()) {
          string project = projectCursor.Current;
          ConditionBatch<string> datasets = new ConditionBatch<string>();
          if (!StringUtils.bJ(datasetId)) {
            datasets.Add(datasetId);
          }
          else {
            try {
              foreach (DatasetInfo dataset in connection.Si(project)) {
                datasets.Add(dataset.s());
              }
            }
            catch (Exception ex) {
              throw new BigQueryException("GoogleBigQuery", string.Concat("Failed to list datasets: ", StringUtils.sA(ex)), ex);
            }
          }

          using (SetCursor<string> datasetCursor = datasets.N()) {
            while (datasetCursor.MoveNext()) {
              string dataset = datasetCursor.Current;
              ConditionBatch<TableIdentity> tables = new ConditionBatch<TableIdentity>();
              try {
                TableIdentity[] found;
                // A given table name narrows Rn to that table; otherwise null is passed rather
                // than an empty string.
                if (!StringUtils.bJ(tableName)) {
                  found = connection.Rn(project, dataset, tableName);
                }
                else {
                  found = connection.Rn(project, dataset, null);
                }

                foreach (TableIdentity table in found) {
                  tables.Add(table);
                }
              }
              catch (Exception ex) {
                throw new BigQueryException("GoogleBigQuery", string.Concat("Failed to list tables: ", StringUtils.sA(ex)), ex);
              }

              using (SetCursor<TableIdentity> tableCursor = tables.N()) {
                while (tableCursor.MoveNext()) {
                  TableIdentity table = tableCursor.Current;
                  try {
                    // Exceptions from WritePartitionInfo, including failed partition-bound
                    // queries, are also reported as "Failed to list columns".
                    this.WritePartitionInfo(Session, arguments, connection.Ru(table.X(), table.y(), table.p()));
                  }
                  catch (Exception ex) {
                    throw new BigQueryException("GoogleBigQuery", string.Concat("Failed to list columns: ", StringUtils.sA(ex)), ex);
                  }
                }
              }
            }
          }
        }
      }
    }
  }
}
