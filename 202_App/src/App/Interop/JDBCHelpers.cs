/*
 * Three connector commands built on base classes that handle execution and output. ViewListCommand
 * lists navigation properties as view rows for each company catalog, TestConnectionCommand applies
 * state through the provider, and PagingModeOption chooses between client-side and server-side
 * paging.
 */
using System;

namespace App.Interop {
  internal class ViewListCommand : ListCommandBase, IBatchRequest {
    private RecordRow[] catalogs;

    /// <summary>
    /// Returns early unless the request is active and the connection enables
    /// NavigationPropertiesAsViews. FillViews loops over catalogs, so it depends on this
    /// assignment.
    /// </summary>
    public void Configure(IRequestContext T)
    {
      if (!DataAccessHelper.IsActive(T)) return;
      ConnectionSettings A = ((ConnectionSettings)T.GetValue("connection"));
      if (!(A.GetBool("NavigationPropertiesAsViews", false) == true)) return;
      catalogs = CompanyDiscovery.GetCatalogs(T);
      Populate(T, new BusinessCentralProvider());
    }
    /// <summary>
    /// Emits one row for each navigation view and each catalog, so the row count is views times
    /// catalogs. The trailing slash on serviceUrl lets the company prefix and path segments be
    /// appended directly.
    /// </summary>
    protected internal override void FillViews(ResultSet2 sp)
    {
      PathBuilder pathSb = new PathBuilder();
      if (!serviceUrl.EndsWith("/"))
      {
      	serviceUrl +="/";
      }
      foreach (ViewGroup table in sp.Groups) {
        foreach (ParentEntry entityset in table.Entries) {
          foreach (ViewEntry entity in entityset.Schema.Views) {
            foreach (RecordRow vDefObj in catalogs) {
              // Example: entity set vendors with view entries gives vendors_entries, which is also
              // stored unchanged as other:TableRealName.
              string tname = "" + entityset.Name + "_" + entity.Name;
              Output.Set("TableName", FormatTableName(simplifyNames ? StringHelper.ToSimpleName(tname) : tname));
              Output.Set("BaseSchemaName", vDefObj.GetSchemaName());
              Output.Set("BaseCatalogName", SessionInfo.GetCatalogName());
              Output.Set("TableType", "VIEW");
              Output.Set("IsUpdateable", "false");
              Output.Set("other:TableRealName", tname);
              // The builder is reused, so it is emptied before each row's path is built.
              pathSb.SetLength(0);
              pathSb.Append(serviceUrl)
                .Append(BusinessCentralProvider.BuildCompanyPrefix(vDefObj, serviceUrl))
                .Append(entityset.Name)
                .Append("/")
                .Append(entity.Name);
              Output.Set("other:TableHref", pathSb.ToString());
              Output.Set("other:TableKind", entity.IsCollection ? "navigation_set" : "navigation_single");
              Output.Set("other:ParentIsSingle", entityset.IsSingle ? "true" : "false");
              Output.Set("other:executeAsSP", "false");
              Output.Set("other:odataversion", SessionInfo.GetProperty("_DetectedODataVersion"));
              Output.Set("other:companyId", vDefObj.GetValue("other:companyId"));
              Output.Set("other:companyName", vDefObj.GetValue("other:companyName"));
              WriteRow(Output);
              Output.NextRow();
            }
          }
        }
      }
    }
    public string GetDescription()
    {
      string retVal = "";
      return retVal;
    }
    // Default constructor
    public ViewListCommand() {}
  }

  internal class TestConnectionCommand : SnapshotHandler, IBatchRequest {
    public void Execute(IRequestContext u)
    {
      ApplyState(u, new BusinessCentralProvider());
    }
    public string GetName()
    {
      string retVal = "";
      return retVal;
    }
    // Default constructor
    public TestConnectionCommand() {}
  }

  internal class PagingModeOption : OptionsCommandBase {
    /// <summary>
    /// Registers a mode named clientsidepaging whose options are the defaults plus
    /// ClientSidePaging.
    /// </summary>
    public override void RegisterOptions()
    {
      RequestOptions a = new RequestOptions();
      CommandRegistry.ApplyOptions(a);
      a.Set(OptionKey.ClientSidePaging, true);
      AddMode("clientsidepaging", a);
    }

    /// <summary>
    /// Any failure while reading or parsing UseClientSidePaging falls back to server-side paging,
    /// as does a false value.
    /// </summary>
    protected internal override string GetPagingMode()
    {
      string retVal;
      try {
        if (StringHelper.ParseBool(GetConnection().GetProperty("UseClientSidePaging"), false)) return "clientsidepaging";
      } catch (System.Exception) {  }
      retVal = "serversidepaging";
      return retVal;
    }
    // Default constructor
    public PagingModeOption() {}
  }
}
