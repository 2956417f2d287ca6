/*
 * Lists BigQuery datasets as schemas. For each item Tce.o yields, the item's r fills SchemaName
 * and BaseSchemaName and its datasetReference_projectId fills CatalogName and BaseCatalogName, and
 * then ij is called. PP stores the context in o first, because AddSchemas reads it from there.
 */
using bot666e0a;
using bot4d2f67;
using bot7c8e93;
namespace dbo200c
{
    internal class TqA : Jq
    {
        public fIf o;
        public string PV() 
        { 
            string result = "";
            return result; 
        }
        private void AddSchemas(fvP settings, string projectId) 
        {
            foreach (TcY dataset in Tce.o(this.o, settings, projectId))
            {
                this.o.lQ("BaseSchemaName", dataset.r);
                this.o.lQ("SchemaName", dataset.r);
                this.o.lQ("BaseCatalogName", dataset.ein.Kf("datasetReference_projectId"));
                this.o.lQ("CatalogName", dataset.ein.Kf("datasetReference_projectId"));
                this.o.ij();
            }
        }
        public void PP(fIf context)
        {
            this.o = context;
            fvP settings = Tce.d(context, true);
            // When DZ.Kn holds for OAuthAccessToken, no lookup runs and the four name keys get
            // 'dummy' once.
            if (DZ.Kn(settings.Kf("OAuthAccessToken")))
            {
                this.o.lQ("CatalogName", "dummy");
                this.o.lQ("BaseCatalogName", "dummy");
                this.o.lQ("SchemaName", "dummy");
                this.o.lQ("BaseSchemaName", "dummy");
                this.o.ij();
            }
            else
            {
                string projectId = context.Kj("CatalogName");
                // A CatalogName in the context limits the walk to that one project; otherwise each
                // project from Tce.q is visited in turn.
                if (!DZ.Kn(projectId))
                {
                    AddSchemas(settings, projectId);
                }
                else
                {
                    foreach (TcY project in Tce.q(this.o, settings))
                    {
                        AddSchemas(settings, project.r);
                    }
                }
            }
        }
    }
}
