/*
 * Sends a DynamoDB PutItem request built from the connection's inputs. Execute writes the JSON
 * body member by member, sets it as the request data, sets the headers for the PutItem action and
 * sends the request. On failure it throws the error message read from the response body when there
 * is one, and the exception's text otherwise. Nothing in the response is turned into outputs here.
 */
using System;

namespace dds150K {
  #region PutItemTable
  internal class PutItemTable : DynamoDBTable, ITableDefinition {

    /// <summary>
    /// Six fragments joined in order. The last one declares TableName, Item, the return options,
    /// the expression inputs and a wildcard output.
    /// </summary>
    public String GetTableDefinition() {
      string na = "";
      string[] nb = new string[6];
      nb[0] = "<rsb:info desc='Inserts an item into a table.'>";
      nb[1] = DynamoDBTable.OverviewTag;
      nb[2] = "<ns prefix='meta' name='http://www.melmetro.com/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />";
      nb[3] = DynamoDBTable.OAuthTags;
      nb[4] = DynamoDBTable.CustomEndpointTags;
      nb[5] = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name=TableName                             desc='The name of the table containing the requested items; or, if you provide IndexName, the name of the table to which that index belongs.' /><input name=Item                                  desc='The full json for the inserted item. This can be used instead of specifying each attribute individually.' /><input name=ReturnConsumedCapacity                desc='If set to TOTAL, the response includes ConsumedCapacity data for tables and indexes. If set to INDEXES, the response includes ConsumedCapacity for indexes. If set to NONE (the default), ConsumedCapacity is not included in the response.' values='INDEXES,TOTAL,NONE' /><input name=ReturnItemCollectionMetrics           desc='If set to SIZE, statistics about item collections, if any, that were modified during the operation are returned in the response. If set to NONE (the default), no statistics are returned.' values='SIZE,NONE' /><input name=ReturnValues                          desc='Use ReturnValues if you want to get the item attributes as they appeared before they were updated with the PutItem request.' /><input name=ReturnValues                          desc='Use ReturnValues if you want to get the item attributes as they appeared before they were updated with the PutItem request.' /><input name=ConditionExpression                   desc='A condition that must be satisfied in order for a conditional PutItem operation to succeed.' /><input name=ExpressionAttributeNames              desc='Expression attribute names are a mapping of parameter names to invidual item names. This is used for escaping item names which may have things like spaces or a period in them.' /><input name=ExpressionAttributeValues             desc='Expression attribute values are a mapping of parameter names to actual values for use in the filter expression.' /><output name=*                   desc='Output varies depending on the specified return* inputs.' /></rsb:info>";
      return na + nb[0] + nb[1] + nb[2] + nb[3] + nb[4] + nb[5];
    }

    /// <summary>
    /// Init is called before anything here touches m_HttpRequest or mTimeout.
    /// </summary>
    public void Execute(ProviderConnection connection) {
      
      this.Init(connection);

      iEu postString = new iEu();

      // Each optional member ends with ",\r\n" and TableName comes last without one, so the body
      // stays well-formed whichever optional inputs are given.
      postString.pd("{\r\n");
      // expected, item, ConditionExpression, ExpressionAttributeNames, ExpressionAttributeValues
      // and ProjectionExpression are copied verbatim. Each must therefore already be a complete
      // JSON member, for example "Item": {...}, and not a bare object or string; otherwise the
      // body is not valid JSON.
      if(!iJM.IT(connection.nA("expected")))
      {
        postString.pd(connection.nA("expected") + ",\r\n");
      }
      if(!iJM.IT(connection.nA("item")))
      {
        postString.pd(connection.nA("item") + ",\r\n");
      }
      // For ReturnConsumedCapacity, ReturnItemCollectionMetrics and ReturnValues the member name
      // is written here, and only the value comes from the input, passed through iJM.ID.
      if(!iJM.IT(connection.nA("ReturnConsumedCapacity")))
      {
        postString.pd("  \"ReturnConsumedCapacity\": " + iJM.ID(connection.nA("ReturnConsumedCapacity")) + ",\r\n");
      }
      if(!iJM.IT(connection.nA("ReturnItemCollectionMetrics")))
      {
        postString.pd("  \"ReturnItemCollectionMetrics\": " + iJM.ID(connection.nA("ReturnItemCollectionMetrics")) + ",\r\n");
      }
      if(!iJM.IT(connection.nA("ReturnValues")))
      {
        postString.pd("  \"ReturnValues\": " + iJM.ID(connection.nA("ReturnValues")) + ",\r\n");
      }
      if(!iJM.IT(connection.nA("ConditionExpression")))
      {
        postString.pd(connection.nA("ConditionExpression") + ",\r\n");
      }
      if(!iJM.IT(connection.nA("ExpressionAttributeNames"))) {
        postString.pd(connection.nA("ExpressionAttributeNames") + ",\r\n");
      }
      if(!iJM.IT(connection.nA("ExpressionAttributeValues"))) {
        postString.pd(connection.nA("ExpressionAttributeValues") + ",\r\n");
      }
      if(!iJM.IT(connection.nA("ProjectionExpression")))
      {
        postString.pd(connection.nA("ProjectionExpression") + ",\r\n");
      }
      // TableName is written unconditionally and last, and it closes the member list without a
      // comma.
      postString.pd("  \"TableName\": " + iJM.ID(connection.nA("TableName")) + "\r\n");
      postString.pd("}");

      // The body is stored as request data before SetRequestHeaders, which also receives the same
      // builder.
      m_HttpRequest.PostData = iJM.UV(postString.ToString(), "utf-8");
      // -- set request headers
      this.SetRequestHeaders(postString, "PutItem");
      
      // A failed request throws iJT. The message is taken from GetErrorMessage on the response
      // body when that yields text, and from the caught exception otherwise.
      try {
        m_HttpRequest.ProcessRequest(mTimeout);
      } catch(Exception ex) {
        string responseMessage = this.GetErrorMessage(m_HttpRequest.ResponseBody);
        if(!iJM.IT(responseMessage)) {
          throw new iJT(responseMessage);
        } else {
          throw new iJT(iJM.CC(ex));
        }
      }
    }
  }
  #endregion
}
