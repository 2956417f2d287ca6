/*
 * Lists the columns of BigQuery tables and views, with nested record fields flattened into dotted
 * names. PP resolves project, dataset and table through THB.g and walks each match. Before each
 * AddTableColumns call it sets projectId, datasetId, tableId and tableName, because AddColumn
 * reads those fields. AddTableColumns writes top-level fields and partition keys and hands records
 * to the recursive AddNestedColumns. For views it may defer to AddViewColumns, which reads columns
 * from a LIMIT 0 query.
 */
using System;
using System.Linq;
using bot666e0a;
using bot4d2f67;
using bot7c8e93;
namespace dbo200c
{
    internal class Tqw : Jq
    {
        private fIf context;
        private fvP settings;
        private bool unnestArrays;
        private bool flattenObjects;
        private string projectId;
        private string datasetId;
        private string tableId;
        private string tableName;
        /// <summary>
        /// Holds ';'-joined names of the repeated fields that enclose the column being written.
        /// Each push is matched by a pop of the same name, so the chain is back to its earlier
        /// length after each subtree.
        /// </summary>
        private fJk arrayAncestors;
        public string PV() 
        { 
            string result = "";
            return result; 
        }
        /// <summary>
        /// Legacy SQL drops every ']', because the name sits inside brackets. Standard SQL doubles
        /// backslashes first and then escapes backticks, so a`b becomes a\`b and a\b becomes a\\b.
        /// Doubling first keeps the backslash added before a backtick from being doubled again.
        /// </summary>
        private static string EscapeIdentifier(string name, bool useLegacySql)
        {
            if (name == null)
            {
                return null;
            }
            if (useLegacySql)
            {
                return name.Replace("]", "");
            }
            return name.Replace("\\", "\\\\").Replace("`", "\\`");
        }
        /// <summary>
        /// The query returns no rows; in standard SQL it reads SELECT * FROM `p`.`d`.`t` LIMIT 0,
        /// and in legacy SQL the source is [p:d.t]. Each THo result row becomes a read-only column,
        /// marked aggregate when its name contains a dot.
        /// </summary>
        private void AddViewColumns() 
        {
            bool useLegacySql = DZ.th(settings.Kf("UseLegacySQL"), false);
            fvP[] rows;
            if (useLegacySql)
            {
                settings.OY("Query", "SELECT * FROM [" + EscapeIdentifier(projectId, true) + ":" + EscapeIdentifier(datasetId, true) + "." + EscapeIdentifier(tableId, true) + "] LIMIT 0");
            }
            else
            {
                settings.OY("Query", "SELECT * FROM `" + EscapeIdentifier(projectId, false) + "`.`" + EscapeIdentifier(datasetId, false) + "`.`" + EscapeIdentifier(tableId, false) + "` LIMIT 0");
            }
            rows = context.lW(new THo(), settings);
            foreach (fvP row in rows)
            {
                string columnName = row.Kf("ColumnName");
                AddColumn(columnName, row.Kf("other:dataType"), row.Kf("other:mode"), "This view schema was generated from RefreshViewSchemas", true, columnName.Contains("."), false, "VIEW");
            }
        }
        /// <summary>
        /// One Tcx request returns a row per column, and partition details are read from the first
        /// row only. A table counts as ingestion-partitioned when it has a TimePartitionType but no
        /// TimePartitionField, for example type DAY with no field.
        /// </summary>
        private void AddTableColumns()
        {
            bool refreshViewSchemas = DZ.th(settings.Kf("RefreshViewSchemas"), true);
            settings.OY("ProjectId", projectId);
            settings.OY("DatasetId", datasetId);
            settings.OY("TableId", tableId);
            fvP[] rows = context.lW(new Tcx(), settings);
            if (rows.Length == 0)
            {
                return;
            }
            fvP first = rows[0];
            string partitionType = first.Kf("TimePartitionType");
            string partitionField = first.Kf("TimePartitionField");
            bool ingestionPartitioned = !DZ.Kn(partitionType) && DZ.Kn(partitionField);
            string rangePartitionField = first.Kf("RangePartitionField");
            bool filterRequired = DZ.th(first.Kf("FilterRequired"), false);
            string tableType = null;
            foreach (fvP row in rows)
            {
                string columnName = DZ.tE(row.Kf("Name"), "");
                if (DZ.Kn(columnName))
                {
                    continue;
                }
                string dataType = DZ.tE(row.Kf("Type"), "");
                string mode = DZ.tE(row.Kf("mode"), "");
                string description = DZ.tE(row.Kf("description"), "");
                // Set only for named rows, so the _PARTITION columns get the Table_Type of the
                // last named row.
                tableType = DZ.tE(row.Kf("Table_Type"), "");
                // A VIEW row with RefreshViewSchemas set (true is its fallback) hands this table
                // to AddViewColumns and returns.
                if (DZ.tn(tableType, "VIEW") && refreshViewSchemas)
                {
                    AddViewColumns();
                    return;
                }
                // A RECORD is expanded into children when FlattenObjects is set and it is either
                // non-repeated or UnnestArrays is on. A repeated RECORD with UnnestArrays off
                // falls through and is written as one column.
                if (flattenObjects && (unnestArrays || !fJr.x(mode, "repeated")) && fJr.x(dataType, "Record"))
                {
                    bool isArray = IsArray(true, mode, dataType);
                    if (isArray)
                    {
                        this.PushArrayAncestor(columnName);
                    }
                    // Top-level records start with an empty key prefix and pass aggregate true;
                    // the children are flagged as array children when the record itself is
                    // repeated.
                    AddNestedColumns(row, "", columnName, true, fJr.x(mode, "repeated"), tableType);
                    if (isArray)
                    {
                        PopArrayAncestor(columnName);
                    }
                    continue;
                }
                // The time-partition field gets DATE kind with the partition type as resolution.
                // The range-partition field gets RANGE kind with start, end and interval from its
                // own row. Both are set before the AddColumn call that follows.
                if (columnName.Equals(partitionField))
                {
                    context.lQ("other:partitionFilterReq", (filterRequired ? "true" : "false"));
                    context.lQ("other:partitionKind", "DATE");
                    context.lQ("other:partitionResolution", partitionType);
                }
                else if (columnName.Equals(rangePartitionField))
                {
                    context.lQ("other:partitionFilterReq", (filterRequired ? "true" : "false"));
                    context.lQ("other:partitionKind", "RANGE");
                    context.lQ("other:partitionRangeMin", row.Kf("RangePartitionStart"));
                    context.lQ("other:partitionRangeMax", row.Kf("RangePartitionEnd"));
                    context.lQ("other:partitionRangeInterval", row.Kf("RangePartitionInterval"));
                }
                bool isArrayColumn = IsArray(false, mode, dataType);
                if (isArrayColumn)
                {
                    this.PushArrayAncestor(columnName);
                }
                AddColumn(columnName, dataType, mode, description, false, false, false, tableType);
                if (isArrayColumn)
                {
                    PopArrayAncestor(columnName);
                }
            }
            // Ingestion partitioning adds two read-only columns after the real ones. Its partition
            // keys are set between the two calls, so they come before the _PARTITIONTIME
            // AddColumn.
            if (ingestionPartitioned)
            {
                AddColumn("_PARTITIONDATE", "date", "", "Field used for ingestion-time partitioning", true, false, false, tableType);
                context.lQ("other:partitionKind", "INGESTION");
                context.lQ("other:partitionFilterReq", (filterRequired ? "true" : "false"));
                context.lQ("other:partitionResolution", partitionType);
                AddColumn("_PARTITIONTIME", "datetime", "", "Field used for ingestion-time partitioning", true, false, false, tableType);
            }
        }
        /// <summary>
        /// Child fields are flattened keys of the same row. With prefix p, child 0 uses p+'fields_'
        /// and child i uses p+'fields_i_', as in fields_type, fields_1_type. The loop stops at the
        /// first index whose type key DZ.Kn flags. A nested record recurses with its own prefix, so
        /// its children read keys like fields_1_fields_type. Names are dotted from the parent, as
        /// in address.city.
        /// </summary>
        private void AddNestedColumns(fvP row, string prefix, string parentName, bool isAggregate, bool isArrayChild, string tableType)
        {
            int index = 0;
            string fieldPrefix = prefix + "fields_";
            while (!DZ.Kn(row.Kf(fieldPrefix + "type")))
            {
                string dataType = row.Kf(fieldPrefix + "type");
                string columnName = parentName + "." + DZ.tE(row.Kf(fieldPrefix + "name"), "");
                string mode = DZ.tE(row.Kf(fieldPrefix + "mode"), "");
                string description = DZ.tE(row.Kf(fieldPrefix + "description"), "");
                bool isRecord = (unnestArrays || !fJr.x(mode, "repeated")) && fJr.x(dataType, "Record");
                if (isRecord)
                {
                    bool isArray = IsArray(true, mode, dataType);
                    if (isArray)
                    {
                        this.PushArrayAncestor(columnName);
                    }
                    // Once any ancestor is repeated, isArrayChild stays set for all descendants.
                    AddNestedColumns(row, fieldPrefix, columnName, isAggregate, isArrayChild || fJr.x(mode, "repeated"), tableType);
                    if (isArray)
                    {
                        PopArrayAncestor(columnName);
                    }
                }
                else
                {
                    bool isArrayColumn = IsArray(false, mode, dataType);
                    if (isArrayColumn)
                    {
                        this.PushArrayAncestor(columnName);
                    }
                    AddColumn(columnName, dataType, mode, description, false, isAggregate, isArrayChild, tableType);
                    if (isArrayColumn)
                    {
                        PopArrayAncestor(columnName);
                    }
                }
                index++;
                fieldPrefix = prefix + "fields_" + index + "_";
            }
        }
        /// <summary>
        /// Mode Required (tested with fJr.x) gives IsRequired true and IsNullable false; any other
        /// mode gives the reverse. IsReadOnly is the text of the bool, True or False.
        /// </summary>
        private void AddColumn(string columnName, string dataType, string mode, string description, 
            bool isReadOnly, bool isAggregate, bool isArrayChild, string tableType)
        {
            context.lQ("ColumnName", columnName);
            context.lQ("TableName", this.tableName);
            context.lQ("IsKey", "false");
            context.lQ("other:dataType", dataType);
            context.lQ("other:mode", mode);
            context.lQ("other:aggregate", DZ.KC(isAggregate));
            context.lQ("other:arraychild", DZ.KC(isArrayChild));
            // Substring(1) drops the ';' that PushArrayAncestor sends first, so pushes of a and
            // then b are reported as a;b.
            if (arrayAncestors.r() > 0)
            {
                context.lQ("other:arrayAncestors", arrayAncestors.ToString().Substring(1));
            }
            context.lQ("other:tableType", tableType);
            THB.p(context.iO(), dataType, mode);
            if (fJr.x(mode, "Required"))
            {
                context.lQ("IsRequired", "true");
                context.lQ("IsNullable", "false");
            }
            else
            {
                context.lQ("IsRequired", "false");
                context.lQ("IsNullable", "true");
            }
            context.lQ("IsReadOnly", "" + isReadOnly);
            context.lQ("Description", description);
            if (!DZ.Kn(datasetId))
            {
                context.lQ("BaseSchemaName", datasetId);
                context.lQ("SchemaName", datasetId);
            }
            if (!DZ.Kn(projectId))
            {
                context.lQ("BaseCatalogName", projectId);
                context.lQ("CatalogName", projectId);
            }
            context.ij();
        }
        private bool IsArray(bool isRecord, string mode, string dataType)
        {
            if (isRecord)
            {
                return fJr.x(mode, "repeated") && fJr.x(dataType, "record");
            }
            return fJr.x(mode, "repeated");
        }
        private void PushArrayAncestor(string columnName)
        {
            arrayAncestors.ii(";").ii(columnName);
        }
        /// <summary>
        /// J receives r() less the name length plus one for its ';', which matches the push. For
        /// tags, the value is r() minus 5.
        /// </summary>
        private void PopArrayAncestor(string columnName)
        {
            arrayAncestors.J(arrayAncestors.r() - (columnName.Length + 1));
        }
        public void PP(fIf context)
        {
            this.context = context;
            settings = Tce.d(context, true);
            unnestArrays = DZ.th(settings.Kf("UnnestArrays"), false);
            arrayAncestors = new fJk();
            string catalog = settings.Kf("ProjectId");
            string schema = settings.Kf("DatasetId");
            if (!DZ.Kn(context.Kj("CatalogName")))
            {
                catalog = context.Kj("CatalogName");
            }
            if (!DZ.Kn(context.Kj("SchemaName")))
            {
                schema = context.Kj("SchemaName");
            }
            bool useLegacySql = DZ.th(settings.Kf("useLegacySQL"), true);
            flattenObjects = DZ.th(settings.Kf("FlattenObjects"), true);
            string requestedTable = settings.Kf("TableName");
            string[] parts = THB.g(catalog, schema, requestedTable, useLegacySql);
            catalog = parts[0];
            schema = parts[1];
            string tableFilter = parts[2];
            Nkw<string> projects = new Nkw<string>();
            if (!DZ.Kn(catalog))
            {
                projects.Add(catalog);
            }
            else
            {
                foreach (TcY projectItem in Tce.q(this.context, settings))
                {
                    projects.Add(projectItem.r);
                }
            }
            foreach (string project in projects)
            {
                Nkw<string> datasets = new Nkw<string>();
                if (!DZ.Kn(schema))
                {
                    datasets.Add(schema);
                }
                else
                {
                    foreach (TcY datasetItem in Tce.o(this.context, settings, project))
                    {
                        datasets.Add(datasetItem.r);
                    }
                }
                foreach (string dataset in datasets)
                {
                    // Without a table filter, both Tce.p lists are gathered, the true call before
                    // the false one.
                    Nkw<string> tables = new Nkw<string>();
                    if (!DZ.Kn(tableFilter))
                    {
                        tables.Add(tableFilter);
                    }
                    else
                    {
                        foreach (TcY tableItem in Tce.p(this.context, settings, project, dataset, true))
                        {
                            tables.Add(tableItem.r);
                        }
                        foreach (TcY tableItem in Tce.p(this.context, settings, project, dataset, false))
                        {
                            tables.Add(tableItem.r);
                        }
                    }
                    foreach (string table in tables)
                    {
                        // A requested TableName is reported for each match; otherwise each table's
                        // own id is used.
                        string name = requestedTable;
                        if (DZ.Kn(name))
                        {
                            name = table;
                        }
                        projectId = project;
                        datasetId = dataset;
                        tableId = table;
                        tableName = name;
                        // J(0) runs before each table, so every table starts with an empty
                        // ancestor chain.
                        arrayAncestors.J(0);
                        AddTableColumns();
                    }
                }
            }
        }
    }
}
