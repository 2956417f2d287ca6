/*
 * Builds partition value ranges for tables. VX resolves the project, dataset and table filters
 * from the parameters or from a three-part Id, lists projects, datasets and tables through the
 * connection wherever a filter is empty, and loads each table's columns. AddPartitionValues writes
 * one row per table for its first partitioned column, and how the bounds are found depends on the
 * partition kind. For INGESTION and DATE it runs a MIN/MAX query through output.Wi; for RANGE it
 * copies stored metadata. The same parameters object supplies the filters and is also rewritten
 * with each query to run, so its Query and UseLegacySQL entries change as tables are processed.
 */
using System;

namespace dbo220V
{
    internal class aZZ : dl
    {
        /// <summary>
        /// Output of the current VX call; it receives every row and runs each bound query.
        /// </summary>
        public kqR o;

        public aZZ()
        {
        }

        public string uT()
        {
            string str = "";
            return str;
        }

        public void VX(kqR output)
        {
            this.o = output;
            vw connection = (vw)output.ea("connection");
            kdZ parameters = aZj.U(output, true);
            aZj.p(parameters, null, null);
            string projectId = parameters.nB("DataProjectId");
            string datasetId = parameters.nB("DatasetId");
            string tableName = parameters.nB("TableName");
            string id = parameters.nB("Id");
            // A three-part Id such as "proj.ds.events" replaces all three filters; any other part
            // count ends the call with no rows.
            if (!Uv.QK(id))
            {
                string[] parts = Uv.Nu(id, ".");
                if (parts.Length != 3)
                {
                    return;
                }
                projectId = parts[0];
                datasetId = parts[1];
                tableName = parts[2];
            }
            wia<string> projects = new wia<string>();
            // An empty project filter searches every listed project, and an empty dataset filter
            // searches every dataset of each project.
            if (!Uv.QK(projectId))
            {
                projects.Add(projectId);
            }
            else
            {
                try
                {
                    wxk[] projectList = connection.QQ();
                    for (int index = 0; index < projectList.Length; index++)
                    {
                        projects.Add(projectList[index].N());
                    }
                }
                catch (Exception exception)
                {
                    throw new lj("GoogleBigQuery", string.Concat("Failed to list projects: ", Uv.Rx(exception)), exception);
                }
            }
            kog<string> projectEnumerator = projects.v();
            try
            {
                while (projectEnumerator.MoveNext())
                {
                    string project = projectEnumerator.Current;
                    wia<string> datasets = new wia<string>();
                    if (!Uv.QK(datasetId))
                    {
                        datasets.Add(datasetId);
                    }
                    else
                    {
                        try
                        {
                            wpa[] datasetList = connection.Ym(project);
                            for (int index = 0; index < datasetList.Length; index++)
                            {
                                datasets.Add(datasetList[index].k());
                            }
                        }
                        catch (Exception exception)
                        {
                            throw new lj("GoogleBigQuery", string.Concat("Failed to list datasets: ", Uv.Rx(exception)), exception);
                        }
                    }
                    kog<string> datasetEnumerator = datasets.v();
                    try
                    {
                        while (datasetEnumerator.MoveNext())
                        {
                            string dataset = datasetEnumerator.Current;
                            wia<wpC> tables = new wia<wpC>();
                            try
                            {
                                // A table-name filter narrows FT to that table; otherwise null
                                // requests every table.
                                if (!Uv.QK(tableName))
                                {
                                    wpC[] tableList = connection.FT(project, dataset, tableName);
                                    for (int index = 0; index < tableList.Length; index++)
                                    {
                                        tables.Add(tableList[index]);
                                    }
                                }
                                else
                                {
                                    wpC[] tableList = connection.FT(project, dataset, null);
                                    for (int index = 0; index < tableList.Length; index++)
                                    {
                                        tables.Add(tableList[index]);
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                throw new lj("GoogleBigQuery", string.Concat("Failed to list tables: ", Uv.Rx(exception)), exception);
                            }
                            kog<wpC> tableEnumerator = tables.v();
                            try
                            {
                                while (tableEnumerator.MoveNext())
                                {
                                    wpC table = tableEnumerator.Current;
                                    try
                                    {
                                        // The parameters object is passed along so
                                        // AddPartitionValues can reuse it to run the bound
                                        // queries.
                                        this.AddPartitionValues(this.o, parameters, connection.Fz(table.k(), table.r(), table.M()));
                                    }
                                    catch (Exception exception)
                                    {
                                        throw new lj("GoogleBigQuery", string.Concat("Failed to list columns: ", Uv.Rx(exception)), exception);
                                    }
                                }
                            }
                            finally
                            {
                                if (tableEnumerator != null)
                                {
                                    ((IDisposable)tableEnumerator).Dispose();
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (datasetEnumerator != null)
                        {
                            ((IDisposable)datasetEnumerator).Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (projectEnumerator != null)
                {
                    ((IDisposable)projectEnumerator).Dispose();
                }
            }
        }

        private string FormatTimestamp(string value)
        {
            // Converts the minp or maxp text into a millisecond count through Uv.Cu, then formats
            // the lM value built from it with the "u" pattern.
            long milliseconds = Uv.Cu(value, 0L);
            string str = lM.N(milliseconds, true).FJ("u");
            return str;
        }

        private void AddPartitionValues(kqR output, kdZ parameters, wxa[] columns)
        {
            for (int index = 0; index < columns.Length; index++)
            {
                wxa column = columns[index];
                string kind = column.hh("other:partitionKind");
                // Columns without a partition kind are skipped; only the first column that has one
                // is used.
                if (Uv.QK(kind))
                {
                    continue;
                }
                // The row starts with just Id; kind-specific fields are added below, and a kind
                // other than INGESTION, DATE or RANGE leaves only Id.
                kdZ row = output.gY();
                row.RV("Id", string.Concat(new string[] { column.r(), ".", column.M(), ".", column.H() }));
                if (!kind.Equals("INGESTION"))
                {
                    if (!kind.Equals("DATE"))
                    {
                        if (kind.Equals("RANGE"))
                        {
                            // RANGE bounds come straight from the column's metadata, so no query
                            // is run for them.
                            row.RV("RangeLow", column.hh("other:partitionRangeMin"));
                            row.RV("RangeHigh", column.hh("other:partitionRangeMax"));
                            row.RV("RangeInterval", column.hh("other:partitionRangeInterval"));
                        }
                    }
                    else
                    {
                        // Identifiers are wrapped in backticks; for example, column day in table
                        // p.d.t gives SELECT MIN(`day`) AS minp, MAX(`day`) AS maxp FROM
                        // `p`.`d`.`t` WHERE `day` IS NOT NULL.
                        string query = string.Concat(new string[] { "SELECT MIN(`", column.x(), "`) AS minp, MAX(`", column.x(), "`) AS maxp FROM `", column.r(), "`.`", column.M(), "`.`", column.H(), "` WHERE `", column.x(), "` IS NOT NULL" });
                        // The query is written for standard SQL, so UseLegacySQL is set to false;
                        // both entries must be in place before Wi runs.
                        parameters.RV("UseLegacySQL", "false");
                        parameters.RV("Query", query);
                        // The project and dataset are filled in from the column only when the
                        // caller gave none, so an explicit filter is kept.
                        if (Uv.QK(parameters.nB("DataProjectId")))
                        {
                            parameters.RV("DataProjectId", column.r());
                        }
                        if (Uv.QK(parameters.nB("DatasetId")))
                        {
                            parameters.RV("DatasetId", column.M());
                        }
                        // Wi runs the query with a new ana, and element 2 of its result is read as
                        // the row holding minp and maxp.
                        kdZ bounds = output.Wi(new ana(), parameters)[2];
                        row.RV("RangeLow", this.FormatTimestamp(bounds.nB("minp")));
                        row.RV("RangeHigh", this.FormatTimestamp(bounds.nB("maxp")));
                        row.RV("DateResolution", column.hh("other:partitionResolution"));
                    }
                }
                else
                {
                    // Ingestion-time partitioning has no partition column, so the bounds come from
                    // the _PARTITIONTIME pseudo-column instead of column.x().
                    string[] queryParts = new string[] { "SELECT MIN(_PARTITIONTIME) AS minp, MAX(_PARTITIONTIME) AS maxp  FROM `", column.r(), "`.`", column.M(), "`.`", column.H(), "` WHERE _PARTITIONTIME IS NOT NULL" };
                    parameters.RV("UseLegacySQL", "false");
                    parameters.RV("Query", string.Concat(queryParts));
                    if (Uv.QK(parameters.nB("DataProjectId")))
                    {
                        parameters.RV("DataProjectId", column.r());
                    }
                    if (Uv.QK(parameters.nB("DatasetId")))
                    {
                        parameters.RV("DatasetId", column.M());
                    }
                    kdZ bounds = output.Wi(new ana(), parameters)[2];
                    row.RV("RangeLow", this.FormatTimestamp(bounds.nB("minp")));
                    row.RV("RangeHigh", this.FormatTimestamp(bounds.nB("maxp")));
                    row.RV("DateResolution", column.hh("other:partitionResolution"));
                }
                // The row is added through gF().nu before gQ is called, and the break then limits
                // output to one row per table.
                output.gF().nu(row);
                output.gQ();
                break;
            }
        }
    }
}
