/*
 * Builds a static table from a resource name to its relative REST paths, grouped by ColumnKind
 * operation. Paths contain brace placeholders such as {sid}, {name} or {datamodelid}, which
 * callers have to substitute. The static constructor fills the table once, and the null check in
 * SetupEndpoints makes any second call leave it as it is.
 */
namespace QueryRewriting {
  internal class EndpointRoutes {
    public static KeyedMap<string, KeyedMap<ColumnKind, string[]>> Endpoints;

    static EndpointRoutes() {
      SetupEndpoints();
    }

    private static void SetupEndpoints() {
      if (Endpoints == null) {
        Endpoints = new KeyedMap<string, KeyedMap<ColumnKind, string[]>>();

        var searchjobs = new KeyedMap<ColumnKind, string[]>();
        // Get lists the collection path first and then the single-item path; the other operations
        // use one path each.
        searchjobs.c(ColumnKind.Get, new string[] { "services/search/v2/jobs", "services/search/v2/jobs/{sid}" });
        searchjobs.c(ColumnKind.Add, new string[] { "services/search/v2/jobs" });
        searchjobs.c(ColumnKind.UpdatePost, new string[] { "services/search/v2/jobs/{sid}" });
        searchjobs.c(ColumnKind.Delete, new string[] { "services/search/v2/jobs/{sid}" });
        Endpoints.c("searchjobs", searchjobs);

        // The variable is pointed at a fresh map so that "searchjobsresults" gets its own Get-only
        // entry instead of sharing the searchjobs map.
        searchjobs = new KeyedMap<ColumnKind, string[]>();
        searchjobs.c(ColumnKind.Get, new string[] { "services/search/v2/jobs/{sid}/results" });
        Endpoints.c("searchjobsresults", searchjobs);
        
        var datamodels = new KeyedMap<ColumnKind, string[]>();
        datamodels.c(ColumnKind.Get, new string[] { "services/datamodel/model", "services/datamodel/model/{name}" });
        datamodels.c(ColumnKind.Add, new string[] { "services/datamodel/model" });
        datamodels.c(ColumnKind.UpdatePost, new string[] { "services/datamodel/model/{name}" });
        datamodels.c(ColumnKind.Delete, new string[] { "services/datamodel/model/{name}" });
        Endpoints.c("datamodels", datamodels);
        
        var datasets = new KeyedMap<ColumnKind, string[]>();
        // Every dataset operation uses the same model path with {datamodelid}, so datasets are
        // reached through their parent data model.
        datasets.c(ColumnKind.Get, new string[] { "services/datamodel/model/{datamodelid}" });
        datasets.c(ColumnKind.Add, new string[] { "services/datamodel/model/{datamodelid}" });
        datasets.c(ColumnKind.UpdatePost, new string[] { "services/datamodel/model/{datamodelid}" });
        datasets.c(ColumnKind.Delete, new string[] { "services/datamodel/model/{datamodelid}" });
        Endpoints.c("datasets", datasets);
      }
    }
  }
}
