/*
 * Fetches a single direct message by id with a GET to direct_messages/show, optionally passing
 * include_entities along. Execute runs GetEx inside the shared error wrapper. GetDescription
 * declares the id input and the message, entity, sender and recipient outputs.
 */
using System;
using System.Web;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace TwitterConnector
{
  internal class DirectMessageShow: TwitterOperationBase, CommandBase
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
        // The finally step runs even when GetEx throws, before the ProtocolVersionException leaves
        // Execute.
        bool _tc1 = obj_Scope.g( );
        if (!_tc1)
          obj_Scope.Q( );
      } 
    } 
    
    private void GetEx(ConnectionRegistry rowset)
    { 
      this.RequireAttribute("id");
      this.InitializeAuthentication();
      // The id is trimmed and passed through StringUtil.PW before being sent as the id parameter.
      string id = StringUtil.PW(context.Gr("id").Trim());
      string requestUri = "https://api.twitter.com/1.1/direct_messages/show.json";
      ConnectionPropertySet obj_Criteria = new ConnectionPropertySet();
      obj_Criteria.l("id", id);

      // include_entities is forwarded exactly as given, so it carries whatever the caller
      // supplied, such as true or false.
      if (!StringUtil.Pl(context.Gr("include_entities")))
      {
        obj_Criteria.l("include_entities", context.Gr("include_entities"));
      }
      SendRequest(rowset,"GET", requestUri, obj_Criteria);     
      ReadJsonResult(rowset.h( ), "/json");      
    }
    
    public string GetDescription()
    { 
      StringBuilderList inputXmlSb = new StringBuilderList();
      inputXmlSb.Cn("<rsb:info desc='Retrieves direct messages that have been received by the authenticated author.'>");
      inputXmlSb.Cn(TwitterOperationBase.AuthInputSchema);
      inputXmlSb.Cn("<input name='id' desc='The id of the direct message to get.' required='true' />");
      inputXmlSb.Cn("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
      inputXmlSb.Cn(TwitterOperationBase.ConnectionInputSchema);
      inputXmlSb.Cn(TwitterOperationBase.DirectMessageOutputs(""));
      inputXmlSb.Cn(TwitterOperationBase.EntityOutputs(""));
      inputXmlSb.Cn(TwitterOperationBase.UserOutputs("sender_"));
      inputXmlSb.Cn(TwitterOperationBase.UserOutputs("recipient_"));
      inputXmlSb.Cn("</rsb:info>");

      String infoXML = inputXmlSb.ToString();

      return infoXML;
    }
  }
}
