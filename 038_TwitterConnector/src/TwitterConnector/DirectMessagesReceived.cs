/*
 * Lists direct messages received by the authenticated user, one page per call. GetEx maps min_id
 * to since_id and takes max_id from nextpagetoken when given, otherwise from max_id. It forwards
 * include_entities and skip_status, always asks for 200 messages, and parses /json through
 * ReadPagedResult with this object as handler. SetNextPage sets nextpage to the row's id minus
 * one, a value meant to return as nextpagetoken.
 */
using System;
using System.Web;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

namespace TwitterConnector
{
  internal class DirectMessagesReceived : TwitterOperationBase, CommandBase , IResponseHandler
  {
    public void Execute(OperationContext obj_Context)
    { 
      context = obj_Context;
      ConnectionRegistry obj_Scope = new ConnectionRegistry(context.BP( ));
      try
      { 
        GetEx(obj_Scope);
      }
      catch(System.Exception objex)
      { 
        throw new ProtocolVersionException(StringUtil.bS(objex)); 
      }
      finally
      { 
        bool _tc1 = obj_Scope.g( );
        if (!_tc1)
          obj_Scope.Q( );
      } 
    } 
    
    // Get Twitter rows
    private void GetEx(ConnectionRegistry rowset)
    {  
      this.InitializeAuthentication(); 
      string requestUri = "https://api.twitter.com/1.1/direct_messages.json";
      ConnectionPropertySet obj_Criteria = new ConnectionPropertySet();
      if (!StringUtil.Pl(context.Gr("min_id")))
      {
        obj_Criteria.l("since_id", context.Gr("min_id"));
      }

      // A nextpagetoken takes precedence, so on a paging call any max_id input is ignored.
      if (!StringUtil.Pl(context.Gr("nextpagetoken")))
      {
        obj_Criteria.l("max_id", context.Gr("nextpagetoken"));
      }
      else if (!StringUtil.Pl(context.Gr("max_id")))
      {
        obj_Criteria.l("max_id", context.Gr("max_id"));
      }

      if (!StringUtil.Pl(context.Gr("include_entities")))
      {
        obj_Criteria.l("include_entities", context.Gr("include_entities"));
      }
      
      if (!StringUtil.Pl(context.Gr("skip_status")))
      { 
        obj_Criteria.l("skip_status", context.Gr("skip_status"));
      }
      // Every call asks for 200 messages; no input changes this.
      obj_Criteria.l("count", "200");

      SendRequest(rowset,"GET", requestUri, obj_Criteria);     
      
      ReadPagedResult(rowset.h( ),"/json", this);      
    }
    

    
    public string GetDescription()
    { 
      StringBuilderList inputXmlSb = new StringBuilderList();
      inputXmlSb.Cn("<rsb:info desc='Retrieves direct messages that have been received by the authenticated author.'>");
      inputXmlSb.Cn(TwitterOperationBase.AuthInputSchema);
      inputXmlSb.Cn("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
      inputXmlSb.Cn("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
      inputXmlSb.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
      inputXmlSb.Cn("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
      inputXmlSb.Cn("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' />");
      inputXmlSb.Cn(TwitterOperationBase.ConnectionInputSchema);
      inputXmlSb.Cn(TwitterOperationBase.DirectMessageOutputs(""));
      inputXmlSb.Cn(TwitterOperationBase.EntityOutputs(""));
      inputXmlSb.Cn(TwitterOperationBase.UserOutputs("sender_"));
      inputXmlSb.Cn(TwitterOperationBase.UserOutputs("recipient_"));
      inputXmlSb.Cn("</rsb:info>");

      String infoXML = inputXmlSb.ToString();

      return infoXML;
    }

    /// <summary>
    /// Example: a row id of 1000 gives nextpage 999, so a next call with max_id 999 leaves out the
    /// message already returned, max_id being inclusive per the description.
    /// </summary>
    public void SetNextPage(OperationContext obj_Context)
    {
      obj_Context.BJ().Az("nextpage", (StringUtil.Z((obj_Context.BJ().BH("id")),0)-1).ToString());
      obj_Context.Bo();
    }   
    
    public void SetRows(List2<IInfoRow> rows)
    { 
    }
  }
}
