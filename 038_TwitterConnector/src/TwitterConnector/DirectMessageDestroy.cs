/*
 * Deletes one direct message by id. Execute stores the context and runs GetEx against a new
 * ConnectionRegistry, rethrowing any failure as ProtocolVersionException. It finishes with
 * obj_Scope.g and, when that returns false, obj_Scope.Q. GetEx requires the id input, trims it and
 * POSTs it to the direct_messages/destroy endpoint, then reads the /json result.
 */
using System;
using System.Web;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace TwitterConnector
{
  internal class DirectMessageDestroy : TwitterOperationBase, CommandBase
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
    
    private void GetEx(ConnectionRegistry rowset)
    {     
      this.RequireAttribute("id"); 
      this.InitializeAuthentication();
      // Only the trimmed id, after StringUtil.PW, is sent, as the single POST parameter.
      string id = StringUtil.PW(context.Gr("id").Trim());
      string requestUri = "https://api.twitter.com/1.1/direct_messages/destroy.json";
      ConnectionPropertySet obj_Criteria = new ConnectionPropertySet();
      obj_Criteria.l("id", id);
      SendRequest(rowset,"POST", requestUri, obj_Criteria);     
      ReadJsonResult(rowset.h( ), "/json"); 
    }

    public string GetDescription()
    {
      StringBuilderList inputXmlSb = new StringBuilderList();
      inputXmlSb.Cn("<rsb:info desc='Destroys the direct message matching the specified id.'>");
      inputXmlSb.Cn(TwitterOperationBase.AuthInputSchema);
      inputXmlSb.Cn("<input name='id' desc='The id of the direct message to destroy.' required='true' />");
      inputXmlSb.Cn(TwitterOperationBase.ConnectionInputSchema);
      inputXmlSb.Cn(TwitterOperationBase.DirectMessageOutputs(""));
      inputXmlSb.Cn("</rsb:info>");

      String infoXML = inputXmlSb.ToString();
      
      return infoXML;
    }
  }
}
