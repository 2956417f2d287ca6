/*
 * Lists stored routines as procedures. PP resolves project and dataset, with the context taking
 * over from settings. A ProcedureName in the context gives one entry built from those values with
 * no lookup. Otherwise, projects from Tce.q and datasets from Tce.o fill any blank id, and q
 * writes one entry per item Tce.E yields.
 */
using bot666e0a;
using bot4d2f67;
using bot7c8e93;
namespace dbo200c
{
    internal class Tqv : Jq
    {
        public fIf r;
        public string PV() 
        { 
            string result = "";
            return result; 
        }
        /// <summary>
        /// Catalog and schema come from each item's routineReference fields and Description from
        /// its description field. ProcedureType is PROCEDURE for every entry q writes.
        /// </summary>
        public static void q(fIf context, fvP settings, string projectId, string datasetId)
        {
            foreach (TcY routine in Tce.E(context, settings, projectId, datasetId))
            {
                context.lQ("BaseCatalogName", routine.ein.Kf("routineReference_projectId"));
                context.lQ("BaseSchemaName", routine.ein.Kf("routineReference_datasetId"));
                context.lQ("ProcedureName", routine.r);
                context.lQ("Description", routine.ein.Kf("description"));
                context.lQ("ProcedureType", "PROCEDURE");
                context.ij();
            }
        }
        public void PP(fIf context)
        {
            r = context;
            fvP settings = Tce.d(context, true);
            string projectId = settings.Kf("ProjectId");
            string datasetId = settings.Kf("DatasetId");
            if (!DZ.Kn(context.Kj("CatalogName")))
            {
                projectId = context.Kj("CatalogName");
            }
            if (!DZ.Kn(context.Kj("SchemaName")))
            {
                datasetId = context.Kj("SchemaName");
            }
            // This path writes only the two base names and ProcedureName, with no Description or
            // ProcedureType, and does not check that the routine exists.
            if (!DZ.Kn(context.Kj("ProcedureName")))
            {
                r.lQ("BaseCatalogName", projectId);
                r.lQ("BaseSchemaName", datasetId);
                r.lQ("ProcedureName", context.Kj("ProcedureName"));
                r.ij();
            }
            else
            {
                Nkw<string> projects = new Nkw<string>();
                if (!DZ.Kn(projectId))
                {
                    projects.Add(projectId);
                }
                else
                {
                    foreach (TcY projectItem in Tce.q(r, settings))
                    {
                        projects.Add(projectItem.r);
                    }
                }
                // Projects are visited in the order Tce.q gives them, and datasets in Tce.o order
                // for each project.
                foreach (string project in projects)
                {
                    Nkw<string> datasets = new Nkw<string>();
                    if (!DZ.Kn(datasetId))
                    {
                        datasets.Add(datasetId);
                    }
                    else
                    {
                        foreach (TcY datasetItem in Tce.o(r, settings, project))
                        {
                            datasets.Add(datasetItem.r);
                        }
                    }
                    foreach (string dataset in datasets)
                    {
                        q(r, settings, project, dataset);
                    }
                }
            }
        }
    }
}
