/*
 * Lists tables and views for a catalog request, with optional descriptions. PP reads the settings
 * and returns at once when Av includes neither tables nor views. It then takes the first path that
 * matches: a TableName setting gives one entry with no lookup, a Tables setting gives one entry
 * per index, and otherwise projects and datasets are walked and f lists each dataset's tables and
 * views. L fetches a single table's TableDescription through its own Tcx request.
 */
using bot666e0a;
using bot4d2f67;
using bot7c8e93;
namespace dbo200c
{
    internal class TqJ : Jq
    {
        public fIf A;
        public string PV() 
        { 
            string result = "";
            return result; 
        }
        /// <summary>
        /// ProjectId, DatasetId and TableId are written into tableSettings, which DZ.Fi fills from
        /// settings, and not into settings itself. Only the first result row's TableDescription is
        /// used. With no rows the result is null, and callers test it with DZ.Kn before they write
        /// Description.
        /// </summary>
        public static string L(fIf context, fvP settings, string projectId, string datasetId, string tableId)
        {
            fvP tableSettings = context.iU();
            DZ.Fi(settings, tableSettings, true);
            tableSettings.OY("ProjectId", projectId);
            tableSettings.OY("DatasetId", datasetId);
            tableSettings.OY("TableId", tableId);
            fvP[] rows = context.lW(new Tcx(), tableSettings);
            if (rows.Length == 0)
            {
                return null;
            }
            return rows[0].Kf("TableDescription");
        }
        /// <summary>
        /// For one dataset, catalog and schema come from each item's tableReference fields.
        /// TableType is TABLE or VIEW, and other:isview holds the opposite string. With
        /// showDescriptions set, each item costs one more L request, so a dataset of 50 tables
        /// makes 50 extra requests.
        /// </summary>
        public static void f(fIf context, fvP settings, string projectId, string datasetId, bool isTable, 
            bool showDescriptions)
        {
            foreach (TcY table in Tce.p(context, settings, projectId, datasetId, isTable))
            {
                context.lQ("BaseCatalogName", table.ein.Kf("tableReference_projectId"));
                context.lQ("CatalogName", table.ein.Kf("tableReference_projectId"));
                context.lQ("BaseSchemaName", table.ein.Kf("tableReference_datasetId"));
                context.lQ("SchemaName", table.ein.Kf("tableReference_datasetId"));
                context.lQ("TableName", table.r);
                context.lQ("TableType", isTable ? "TABLE" : "VIEW");
                if (showDescriptions)
                {
                    string description = L(context, settings, projectId, datasetId, table.r);
                    if (!DZ.Kn(description))
                    {
                        context.lQ("Description", description);
                    }
                }
                context.lQ("other:isview", isTable ? "false" : "true");
                context.ij();
            }
        }
        public void PP(fIf context)
        {
            A = context;
            fvP settings = Tce.d(context, true);
            // false is passed as the fallback for ShowTableDescriptions, so descriptions are
            // fetched only when the setting asks for them.
            bool showDescriptions = DZ.th(settings.Kf("ShowTableDescriptions"), false);
            bool includeTables = Av.Wc(context);
            bool includeViews = Av.WU(context);
            if (!includeTables && !includeViews)
            {
                return;
            }
            string projectId = settings.Kf("ProjectId");
            string datasetId = settings.Kf("DatasetId");
            // CatalogName and SchemaName from the context take over from the ProjectId and
            // DatasetId settings.
            if (!DZ.Kn(context.Kj("CatalogName")))
            {
                projectId = context.Kj("CatalogName");
            }
            if (!DZ.Kn(context.Kj("SchemaName")))
            {
                datasetId = context.Kj("SchemaName");
            }
            // A TableName setting cuts listing short. The context's TableName is used unless DZ.Kn
            // holds for it, otherwise the setting's value, and one entry is written without
            // checking that the table exists. TableType is TABLE whenever tables are included.
            if (settings.KW("TableName") > 0)
            {
                string tableName = DZ.Kn(context.Kj("TableName")) ? settings.Kf("TableName") : context.Kj("TableName");
                A.lQ("BaseCatalogName", projectId);
                A.lQ("BaseSchemaName", datasetId);
                A.lQ("TableName", tableName);
                A.lQ("TableType", includeTables ? "TABLE" : "VIEW");
                if (showDescriptions)
                {
                    string description = L(A, settings, projectId, datasetId, tableName);
                    if (!DZ.Kn(description))
                    {
                        A.lQ("Description", description);
                    }
                }
                A.ij();
                return;
            }
            // A Tables setting wins over the project walk. Entry i takes its project, dataset and
            // table name from position i of the ProjectId, DatasetId and Tables settings. The
            // method returns here even when includeTables is false, so this path never lists
            // views.
            if (settings.KW("Tables") > 0)
            {
                if (includeTables)
                {
                    for (int index = 0; index < settings.KW("Tables"); index++)
                    {
                        string tableProjectId = settings.Os("ProjectId", index);
                        string tableDatasetId = settings.Os("DatasetId", index);
                        string tableName = settings.Os("Tables", index);
                        A.lQ("BaseCatalogName", tableProjectId);
                        A.lQ("BaseSchemaName", tableDatasetId);
                        A.lQ("TableName", tableName);
                        A.lQ("TableType", "TABLE");
                        if (showDescriptions)
                        {
                            string description = L(A, settings, tableProjectId, tableDatasetId, tableName);
                            if (!DZ.Kn(description))
                            {
                                A.lQ("Description", description);
                            }
                        }
                        A.ij();
                    }
                }
                return;
            }
            // Without a project id, every project from Tce.q is walked; in the same way, a blank
            // dataset id means every dataset Tce.o gives for that project.
            Nkw<string> projects = new Nkw<string>();
            if (!DZ.Kn(projectId))
            {
                projects.Add(projectId);
            }
            else
            {
                foreach (TcY projectItem in Tce.q(A, settings))
                {
                    projects.Add(projectItem.r);
                }
            }
            foreach (string project in projects)
            {
                Nkw<string> datasets = new Nkw<string>();
                if (!DZ.Kn(datasetId))
                {
                    datasets.Add(datasetId);
                }
                else
                {
                    foreach (TcY datasetItem in Tce.o(A, settings, project))
                    {
                        datasets.Add(datasetItem.r);
                    }
                }
                // For each dataset the TABLE entries come before the VIEW entries.
                foreach (string dataset in datasets)
                {
                    if (includeTables)
                    {
                        f(A, settings, project, dataset, true, showDescriptions);
                    }
                    if (includeViews)
                    {
                        f(A, settings, project, dataset, false, showDescriptions);
                    }
                }
            }
        }
    }
}
