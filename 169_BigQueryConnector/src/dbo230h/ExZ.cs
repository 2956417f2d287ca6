/*
 * Produces one row of partition metadata for each BigQuery table that ro finds. ro works out
 * project, dataset and table from the settings or a three-part Id, lists whatever is not given
 * through the connection, and for each table fetches its columns and hands them to
 * AddPartitionInfo. That method takes the first column that carries a partition kind and fills the
 * row: ingestion-time and date partitions get their bounds from a MIN/MAX query run through
 * context.Dp, and range partitions copy their bounds from the column metadata. Any listing or
 * query failure is rethrown as PP, named after the step that failed.
 */
using System;
namespace dbo230h
{
internal class ExZ : RO {

  public hmx I;

  public string Sp()
  {
    string result = "";

    return result;
  }

  /// <summary>
  /// The value is parsed with aa.PB using 0 as the fallback, then formatted through Pa with the "u"
  /// pattern.
  /// </summary>
  private string FormatTimestamp(string value)
  {
    long epoch = aa.PB(value, 0L);
    string formatted = Pa.v(epoch, true).yj("u");

    return formatted;
  }

  private void AddPartitionInfo(hmx context, Kqf settings, SZu[] columns)
  {
    // Only the first column with a partition kind is used, because of the break below, so each
    // table adds at most one row.
    foreach (SZu column in columns)
    {
      string kind = column.xn("other:partitionKind");
      if (!aa.SZ(kind))
      {
        Kqf row = context.aV();
        string query;
        Kqf bounds;

        // The row Id is project.dataset.table, which is the same three-part form ro accepts as Id.
        row.nD("Id", column.c() + "." + column.v() + "." + column.E());
        if (kind.Equals("INGESTION"))
        {
          query = "SELECT MIN(_PARTITIONTIME) AS minp, MAX(_PARTITIONTIME) AS maxp " + " FROM `" + column.c() + "`.`" + column.v() + "`.`" + column.E() + "` WHERE _PARTITIONTIME IS NOT NULL";
          // The query and legacy flag are written into the shared settings object; project and
          // dataset are filled in only when empty, so values already set keep priority.
          settings.nD("UseLegacySQL", "false");
          settings.nD("Query", query);
          if (aa.SZ(settings.Ca("DataProjectId")))
          {
            settings.nD("DataProjectId", column.c());
          }

          if (aa.SZ(settings.Ca("DatasetId")))
          {
            settings.nD("DatasetId", column.v());
          }

          // The MIN/MAX results are read from element 2 of what Dp returns, under the aliases minp
          // and maxp.
          bounds = context.Dp(new EEq(), settings)[2];
          row.nD("RangeLow", FormatTimestamp(bounds.Ca("minp")));
          row.nD("RangeHigh", FormatTimestamp(bounds.Ca("maxp")));
          row.nD("DateResolution", column.xn("other:partitionResolution"));
        }
        else
        {
          if (kind.Equals("DATE"))
          {
            // Same bounds query as for ingestion time, but on the partitioning column, with
            // backtick quoting around its name.
            query = "SELECT MIN(`" + column.O() + "`) AS minp, MAX(`" + column.O() + "`) AS maxp" + " FROM `" + column.c() + "`.`" + column.v() + "`.`" + column.E() + "` WHERE `" + column.O() + "` IS NOT NULL";
            settings.nD("UseLegacySQL", "false");
            settings.nD("Query", query);
            if (aa.SZ(settings.Ca("DataProjectId")))
            {
              settings.nD("DataProjectId", column.c());
            }

            if (aa.SZ(settings.Ca("DatasetId")))
            {
              settings.nD("DatasetId", column.v());
            }

            bounds = context.Dp(new EEq(), settings)[2];
            row.nD("RangeLow", FormatTimestamp(bounds.Ca("minp")));
            row.nD("RangeHigh", FormatTimestamp(bounds.Ca("maxp")));
            row.nD("DateResolution", column.xn("other:partitionResolution"));
          }
          else
          {
            // Range partitions need no query: their low, high and interval come straight from the
            // column metadata. Any other kind produces a row that holds only the Id.
            if (kind.Equals("RANGE"))
            {
              row.nD("RangeLow", column.xn("other:partitionRangeMin"));
              row.nD("RangeHigh", column.xn("other:partitionRangeMax"));
              row.nD("RangeInterval", column.xn("other:partitionRangeInterval"));
            }
          }
        }

        context.au().Co(row);
        context.ap();
        break;
      }
    }
  }

  public void ro(hmx context)
  {
    I = context;
    OC connection = (OC)context.Cx("connection");

    Kqf settings = Exu.B(context, true);
    Exu.I(settings, null, null);
    string projectId = settings.Ca("DataProjectId");
    string datasetId = settings.Ca("DatasetId");
    string tableName = settings.Ca("TableName");
    string id = settings.Ca("Id");
    // A non-empty Id overrides the separate settings; it must split on "." into exactly three
    // parts (e.g. "proj.ds.tbl"), or the method returns without producing any rows.
    if (!aa.SZ(id))
    {
      var parts = aa.BR(id, ".");
      if (parts.Length != 3)
      {
        return;
      }

      projectId = parts[0];
      datasetId = parts[1];
      tableName = parts[2];
    }

    var projects = new SlR<string>();
    // A given project is used on its own; otherwise every project the connection lists is scanned.
    if (!aa.SZ(projectId))
    {
      projects.Add(projectId);
    }
    else
    {
      try
      {
        foreach (SZG projectInfo in connection.fC())
        {
          projects.Add(projectInfo.Q());
        }
      }
      catch (Exception ex)
      {
        throw new PP("GoogleBigQuery", "Failed to list projects: " + aa.KD(ex), ex);
      }
    }

    using (KKh<string> projectEnumerator = projects.R())
    {
      while (projectEnumerator.MoveNext())
      {
        string project = projectEnumerator.Current;
        var datasets = new SlR<string>();
        // Datasets are chosen the same way: the given one, or every dataset listed for the current
        // project.
        if (!aa.SZ(datasetId))
        {
          datasets.Add(datasetId);
        }
        else
        {
          try
          {
            foreach (hqu datasetInfo in connection.fn(project))
            {
              datasets.Add(datasetInfo.c());
            }
          }
          catch (Exception ex)
          {
            throw new PP("GoogleBigQuery", "Failed to list datasets: " + aa.KD(ex), ex);
          }
        }

        using (KKh<string> datasetEnumerator = datasets.R())
        {
          while (datasetEnumerator.MoveNext())
          {
            string dataset = datasetEnumerator.Current;
            var tables = new SlR<hqi>();
            try
            {
              // An empty table name is passed as null instead of an empty string.
              if (!aa.SZ(tableName))
              {
                foreach (hqi tableInfo in connection.yn(project, dataset, tableName))
                {
                  tables.Add(tableInfo);
                }
              }
              else
              {
                foreach (hqi tableInfo in connection.yn(project, dataset, null))
                {
                  tables.Add(tableInfo);
                }
              }
            }
            catch (Exception ex)
            {
              throw new PP("GoogleBigQuery", "Failed to list tables: " + aa.KD(ex), ex);
            }

            using (KKh<hqi> tableEnumerator = tables.R())
            {
              while (tableEnumerator.MoveNext())
              {
                hqi table = tableEnumerator.Current;
                // Errors from AddPartitionInfo, including its bounds queries, are also reported as
                // "Failed to list columns".
                try
                {
                  this.AddPartitionInfo(I, settings, connection.yx(table.X(), table.c(), table.v()));
                }
                catch (Exception ex)
                {
                  throw new PP("GoogleBigQuery", "Failed to list columns: " + aa.KD(ex), ex);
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
