/*
 * Sends a DynamoDB PutItem request assembled from the ExecutionContext inputs and turns a failed
 * call into a ConfigurationException. Run does not read the response after a successful call, and
 * the class implements only IQueryHandler because there are no parse callbacks. Several inputs are
 * pasted into the body verbatim and must already be complete JSON members. The Return options are
 * instead written as named members with their values passed through fS.
 */
using System;
using System.Xml.XPath;

namespace Records {
  internal class PutItemCommand : DynamoDbConnector, IQueryHandler {
    /// <summary>
    /// Describes the command's inputs and outputs as rsb:info markup; the connection, proxy and
    /// firewall inputs are declared the same way in the other commands.
    /// </summary>
    public String GetDescription() {
      return "<rsb:info desc='Inserts an item into a table.'>" + 
        DynamoDbConnector.NamespaceXml + 
				"<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' />" + 
        "<input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' />" + 
        "<input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />" +
        DynamoDbConnector.RegionInputXml + 
        DynamoDbConnector.UrlInputXml + 
        "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
        "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + 
        "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + 
        "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + 
        "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + 
        "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + 
        "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + 
        "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + 
        "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + 
        "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
        "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
        "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + 
        "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + 
        "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" + 
        "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
        "<input name=TableName                             desc='The name of the table containing the requested items; or, if you provide IndexName, the name of the table to which that index belongs.' />" +
        "<input name=Item                                  desc='The full json for the inserted item. This can be used instead of specifying each attribute individually.' />" +
        "<input name=ReturnConsumedCapacity                desc='If set to TOTAL, the response includes ConsumedCapacity data for tables and indexes. If set to INDEXES, the response includes ConsumedCapacity for indexes. If set to NONE (the default), ConsumedCapacity is not included in the response.' values='INDEXES,TOTAL,NONE' />" +
        "<input name=ReturnItemCollectionMetrics           desc='If set to SIZE, statistics about item collections, if any, that were modified during the operation are returned in the response. If set to NONE (the default), no statistics are returned.' values='SIZE,NONE' />" +
        "<input name=ReturnValues                          desc='Use ReturnValues if you want to get the item attributes as they appeared before they were updated with the PutItem request.' />" +
        "<input name=ReturnValues                          desc='Use ReturnValues if you want to get the item attributes as they appeared before they were updated with the PutItem request.' />" +
        "<input name=ConditionExpression                   desc='A condition that must be satisfied in order for a conditional PutItem operation to succeed.' />" +
        "<input name=ExpressionAttributeNames              desc='Expression attribute names are a mapping of parameter names to invidual item names. This is used for escaping item names which may have things like spaces or a period in them.' />" +
        "<input name=ExpressionAttributeValues             desc='Expression attribute values are a mapping of parameter names to actual values for use in the filter expression.' />" +
        "<output name=*                   desc='Output varies depending on the specified return* inputs.' />" +
        "</rsb:info>"; }

    public void Run(ExecutionContext melmetroObject) {
    	// Runs first, before Client and Url are used below.
    	Configure(melmetroObject);

			SqlTextBuilder body = new SqlTextBuilder();
			// Each optional piece ends with a comma and TableName is written last without one,
			// which keeps the object well formed for any subset of inputs.
			body.NQ("{\r\n");
			// Pasted as given, so the text must be a whole member of the form "Name": value;
			// nothing here wraps or checks it.
			if (!EncodingHelper.eV(melmetroObject.ST("expected")))
				body.NQ(melmetroObject.ST("expected") + ",\r\n");

      // Likewise the item input must include its own member name, e.g. "Item": { ... }, not only
      // the attribute map.
      if (!EncodingHelper.eV(melmetroObject.ST("item")))
        body.NQ(melmetroObject.ST("item") + ",\r\n");
        
      // These three options take a bare value; the member name is written here and the value goes
      // through fS.
      if (!EncodingHelper.eV(melmetroObject.ST("ReturnConsumedCapacity")))
        body.NQ("  \"ReturnConsumedCapacity\": " + EncodingHelper.fS(melmetroObject.ST("ReturnConsumedCapacity")) + ",\r\n");
        
      if (!EncodingHelper.eV(melmetroObject.ST("ReturnItemCollectionMetrics")))
        body.NQ("  \"ReturnItemCollectionMetrics\": " + EncodingHelper.fS(melmetroObject.ST("ReturnItemCollectionMetrics")) + ",\r\n");
        
      if (!EncodingHelper.eV(melmetroObject.ST("ReturnValues")))
        body.NQ("  \"ReturnValues\": " + EncodingHelper.fS(melmetroObject.ST("ReturnValues")) + ",\r\n");
        
      // ConditionExpression and the two expression attribute inputs are pasted verbatim like item,
      // so each must carry its own member name.
      if (!EncodingHelper.eV(melmetroObject.ST("ConditionExpression")))
        body.NQ(melmetroObject.ST("ConditionExpression") + ",\r\n");
        
      if (!EncodingHelper.eV(melmetroObject.ST("ExpressionAttributeNames")))
        body.NQ(melmetroObject.ST("ExpressionAttributeNames") + ",\r\n");
      if (!EncodingHelper.eV(melmetroObject.ST("ExpressionAttributeValues")))
        body.NQ(melmetroObject.ST("ExpressionAttributeValues") + ",\r\n");
        
      // Pasted verbatim as well.
      if (!EncodingHelper.eV(melmetroObject.ST("ProjectionExpression")))
        body.NQ(melmetroObject.ST("ProjectionExpression") + ",\r\n");
       
      // Read as TableName with capital letters and always written, even when that input is empty.
      body.NQ("  \"TableName\": " + EncodingHelper.fS(melmetroObject.ST("TableName")) + "\r\n");
      body.NQ("}");

      // The body is encoded as utf-8 and given to Client before SendRequest receives it with the
      // operation name PutItem.
      Client.J(EncodingHelper.AK(body.ToString(), "utf-8"));
			SendRequest(body, "PutItem");
			// Errors prefer a message extracted from the failed response; otherwise the original
			// exception's text is wrapped.
			try {
				Client.E(Url);
			} catch (System.Exception e) {
        String responseerrmsg = ExtractErrorMessage(Client.K());
				if (!EncodingHelper.eV(responseerrmsg))
					throw new ConfigurationException(responseerrmsg);

				// Reached only when no message could be extracted from the response.
				throw new ConfigurationException(EncodingHelper.jd(e));
			}
    }
  }
}
