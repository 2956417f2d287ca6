/*
 * Declares static maps shared by every instance, plus lookup and row collections for each
 * instance.
 */
using System.Collections.Generic;

namespace JiraConnector
{
  internal partial class QueryCatalog
  {
    // Fields
    private static RouteMap<string, RouteMap<string, string>> catalogs;
    private static RouteMap<string, List<string[]>> rowSets;
    private RouteMap<string, string> lookup = new RouteMap<string, string>();
    private List<string[]> rows = new BatchList<string[]>();
    /// <summary>
    /// Private, so only code within this class creates instances.
    /// </summary>
    private QueryCatalog() { }
  }
}
