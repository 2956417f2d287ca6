/*
 * Reads Twitter Ads accounts, or one account's entities. Execute stores the context and runs GetEx
 * against a new ConnectionRegistry. Any failure is rethrown as a ProtocolVersionException built
 * from StringUtil.bS. Execute always finishes by calling obj_Scope.g and, if that returns false,
 * obj_Scope.Q. GetEx builds and sends the GET request, then passes the response at /json/data to
 * ReadPagedResult with this object as handler. WriteOutput later writes out the accountId that
 * GetEx recorded.
 */
using System;
using System.Web;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace TwitterConnector
{                              
  internal class AccountListReader :TwitterOperationBase, CommandBase, IResponseHandler
  {
    /// <summary>
    /// Assigned only on the entity branch of GetEx; when the accounts list itself is requested it
    /// is never set.
    /// </summary>
    private string accountId;

    public void Execute(OperationContext obj_Context)
    {
      context = obj_Context;
      ConnectionRegistry obj_Scope = new ConnectionRegistry(context.BP());
      try
      {
        GetEx(obj_Scope);
      }
      catch (System.Exception objex)
      {
        throw new ProtocolVersionException(StringUtil.bS(objex));
      }
      finally
      {
        bool is_clean = obj_Scope.g();
        if (!is_clean)
          obj_Scope.Q();
      }
    }

    // Get Twitter rows
    private void GetEx(ConnectionRegistry rowset)
    {     

      this.InitializeAuthentication();      
      
      string requestUri = "https://ads-api.twitter.com/2/accounts/";
      
      String EntityType = context.Gr("EntityType");
      if (!StringUtil.TP(EntityType, "accounts"))
      { 
        this.accountId = ResolveAccountId(context);
        requestUri += this.accountId + "/" + EntityType;
      }
      
    
      // Set the query params
      ConnectionPropertySet obj_Criteria = new ConnectionPropertySet();
      obj_Criteria.l("with_deleted", context.Gr("includedeleted").ToLower()) ;

      if (!StringUtil.Pl(context.Gr("nextpagetoken")))
      {
        obj_Criteria.l("cursor", context.Gr("nextpagetoken"));
      }

      // Call Twitter Http API to get results 
      SendRequest(rowset,"GET", requestUri, obj_Criteria);     

      // Call jsonpath and xpath parser to parse results 
      ReadPagedResult(rowset.h( ),"/json/data", this);      
    }
    
    
    public void WriteOutput(OperationContext obj_Context)
    {
      obj_Context.AI("accountId", this.accountId);
      obj_Context.Bo();
    }
    
    public void SetRows(List2<IInfoRow> rows)
    {
    }
    
    public string GetDescription()
    {
      String infoXML = "";
      return infoXML;
    }
  }
}
