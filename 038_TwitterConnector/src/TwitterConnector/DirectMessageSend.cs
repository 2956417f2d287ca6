/*
 * Sends a direct message as the authenticated user. Execute wraps GetEx in the same error handling
 * as the other operations, rethrowing failures as ProtocolVersionException. GetEx requires text
 * and at least one recipient input, maps recipient_id to user_id and recipient_screen_name to
 * screen_name, and POSTs to direct_messages/new before reading the /json result. GetDescription
 * declares the inputs and the message, sender, recipient and entity outputs.
 */
using System;
using System.IO;
using System.Web;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace TwitterConnector
{
  internal class DirectMessageSend : TwitterOperationBase, CommandBase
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
        // The finally step runs even when GetEx throws.
        bool _tc1 = obj_Scope.g( );
        if (!_tc1)
          obj_Scope.Q( );
      } 
    }
    
    private void GetEx(ConnectionRegistry rowset)
    {     
      this.RequireAttribute("text");
      this.InitializeAuthentication();
      
      string requestUri = "https://api.twitter.com/1.1/direct_messages/new.json";
      
      ConnectionPropertySet obj_Criteria = new ConnectionPropertySet();
      // Either recipient input satisfies this check; text is required separately above.
      if (StringUtil.Pl(context.Gr("recipient_id")) && StringUtil.Pl(context.Gr("recipient_screen_name")))
      {
          throw TwitterErrors.Create("Direct Message Send", "Either a recipient_id or recipient_screen_name must be specified when sending a direct message.");
      }
      // When both recipient inputs are given, both user_id and screen_name are sent.
      if (!StringUtil.Pl(context.Gr("recipient_id")))
      {
        obj_Criteria.l("user_id", context.Gr("recipient_id"));
      }
      if (!StringUtil.Pl(context.Gr("recipient_screen_name")))
      {
        obj_Criteria.l("screen_name", context.Gr("recipient_screen_name"));
      }     
      obj_Criteria.l("text", context.Gr("text"));

      SendRequest(rowset,"POST", requestUri, obj_Criteria);     
      ReadJsonResult(rowset.h( ), "/json"); 
    }
    
    public string GetDescription()
    {
      StringBuilderList inputXmlSb = new StringBuilderList();
      inputXmlSb.Cn("<rsb:info desc='Sends a direct message from the authenticated user.'>");
      inputXmlSb.Cn(TwitterOperationBase.AuthInputSchema);
      inputXmlSb.Cn("<input name='recipient_screen_name' desc='The Twitter screen name to send the message to.' />");
      inputXmlSb.Cn("<input name='recipient_id' desc='The Twitter id to send the message to.' />");
      inputXmlSb.Cn("<input name='text' required='true' desc='The text of the message to send.' />");
      inputXmlSb.Cn(TwitterOperationBase.ConnectionInputSchema);
      inputXmlSb.Cn(TwitterOperationBase.DirectMessageOutputs(""));
      inputXmlSb.Cn(TwitterOperationBase.UserOutputs("sender_"));
      inputXmlSb.Cn(TwitterOperationBase.UserOutputs("recipient_"));
      inputXmlSb.Cn(TwitterOperationBase.EntityOutputs(""));
      inputXmlSb.Cn("</rsb:info>");

      String infoXML = inputXmlSb.ToString();

      return infoXML;
    }
  }
}
