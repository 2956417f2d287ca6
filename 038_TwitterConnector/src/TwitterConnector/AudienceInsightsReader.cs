using System;
using System.IO;
using System.Web;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace TwitterConnector
{                              
  internal class AudienceInsightsReader :TwitterOperationBase, CommandBase, IResponseHandler
  {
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
        // The finally step runs whether GetEx succeeds or throws.
        bool is_clean = obj_Scope.g();
        if (!is_clean)
          obj_Scope.Q();
      }
    }

    // Get Twitter rows
    private void GetEx(ConnectionRegistry rowset)
    {     
      
      this.InitializeAuthentication();  
      String accountId = ResolveAccountId(context); 
      String audienceType = context.Gr("audiencetype");   
      String audienceValue = context.Gr("audiencevalue");
      String interactionType = context.Gr("interactiontype");

      
      string requestUri = "https://ads-api.twitter.com/2/insights/accounts/" + accountId; 

      // Pairs are appended to the field and not cleared here, and FormatResults repeats every
      // stored pair on each row.
      this.parameterPairs.Add(new String[]{"accountid", accountId})    ;
      this.parameterPairs.Add(new String[]{"audiencetype", audienceType})    ;
      
      
      ConnectionPropertySet obj_Criteria = new ConnectionPropertySet();
      
      obj_Criteria.l("audience_type", audienceType);
      
      
      
      // Only the ORGANIC branch needs audiencevalue and interactiontype, and both must be given;
      // other types send just audience_type.
      if (StringUtil.TP(audienceType, "ORGANIC")) 
      { 
        if (!StringUtil.Pl(audienceValue) && !StringUtil.Pl(interactionType))
        {
          obj_Criteria.l("audience_value", audienceValue);
          obj_Criteria.l("interaction_type", interactionType);
          this.parameterPairs.Add(new String[]{"audiencevalue", audienceValue})    ;
          this.parameterPairs.Add(new String[]{"interactiontype", interactionType })    ;
        }
        else
        {
          throw TwitterErrors.Create("500","AudienceValue and InteractionType fields are required for audience type of 'ORGANIC'.");
        }
      }
     

      // Call Twitter Http API to get results 
      SendRequest(rowset,"GET", requestUri, obj_Criteria);     

      // Call jsonpath and xpath parser to parse results 
      JsonFetcher parser_1 = new JsonFetcher(context);

      parser_1.R(this);
      parser_1.m(true);
      parser_1.j(rowset.h(),null, "/json/data/*", true); 
    }

    internal List2<string[]> parameterPairs = new List2<string[]>();
    
    /// <summary>
    /// Copies the parsed row with StringUtil.Hg, then walks its results. The first uses the
    /// unnumbered results_name, results_percentage and results_value keys, and later ones use
    /// results_1_, results_2_ and so on. It stops once StringUtil.Pl flags the name or percentage.
    /// For example, with results_name and results_1_name set but not results_2_name, it writes two
    /// rows.
    /// </summary>
    public void FormatResults(OperationContext obj_Context)
    {
      IInfoRow obj_Row = obj_Context.Br();
      StringUtil.Hg(obj_Context.BJ(),obj_Row, true);
      obj_Context.Go("*");
   
      string location_category =  obj_Row.BH("repeatelementname");
      string result_name = obj_Row.BH("results_name");
      string result_percentage = obj_Row.BH("results_percentage");
      string result_value = obj_Row.BH("results_value");
      int i = 1; // For each location and each result by location, there's a repeat element
      while (!StringUtil.Pl(result_name) && !StringUtil.Pl(result_percentage))
      {
       
        for (int j = 0; j < parameterPairs.g( ); j++)
        {
          obj_Context.AI(parameterPairs.yA(j)[0], parameterPairs.yA(j)[1]);
        }
        // Category comes from repeatelementname, so every row from one element shares it.
        obj_Context.AI("Category", location_category);
        obj_Context.AI("Type", result_name);
        obj_Context.AI("Percentage", result_percentage);
        obj_Context.AI("TypeValue", result_value);
        obj_Context.Bo();  
      
        // Returns result_base"Value" and result_base"Percentage" where base is a upcrementing number,
        // so results are indexed 1-based. Example result_1_name, result_2_name
        result_name = obj_Row.BH("results_" + i + "_name");
        result_percentage = obj_Row.BH("results_" + i + "_percentage");
        result_value = obj_Row.BH("results_" + i + "_value");
        i++;
      }
      
    }
    
    public void SetRows(List2<IInfoRow> rows)
    {
    }
    
    /// <summary>
    /// Assembles the rsb:info XML from fixed input tags and the shared auth, connection and user
    /// output schemas of TwitterOperationBase.
    /// </summary>
    public string GetDescription()
    {
      StringBuilderList inputXmlSb = new StringBuilderList();
      inputXmlSb.Cn("<rsb:info desc='Looks up information on a specified user id or screen name.'>");
      inputXmlSb.Cn(TwitterOperationBase.AuthInputSchema);
      inputXmlSb.Cn("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
      inputXmlSb.Cn("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
      inputXmlSb.Cn("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
      inputXmlSb.Cn(TwitterOperationBase.ConnectionInputSchema);
      inputXmlSb.Cn(TwitterOperationBase.UserOutputs(""));
      inputXmlSb.Cn("</rsb:info>");
      String infoXML = inputXmlSb.ToString();
      return infoXML;
    }


  }
  
}
