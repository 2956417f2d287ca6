/*
 * Sends one DynamoDB PutItem request built from the configured inputs and sets no outputs of its
 * own. Execute assembles the JSON body by hand. Some inputs are inserted verbatim as whole
 * members, others are wrapped with MakeEmbedded under a fixed member name, and TableName always
 * comes last. The body is UTF-8 encoded, set as the request content and sent with the inherited
 * HttpRequester. The response body is not parsed, so success only means the request did not throw.
 */
using System;

namespace App.Errors {
	internal class PutItemCommand : OperationBase, IOperation {
		// Returns the entire config element describing the inputs and outputs of the operation.
		public string GetDescription() {
			return "<rsb:info desc='Inserts an item into a table.'>" + csv_prefixNS
				+ "<ns prefix='meta' name='http://www.schemas.example/ns?meta/' /><input name=secretkey desc='The Amazon Web Services access key.' required=true source=aws_secretkey style='password' /><input name=accesskey desc='The Amazon Web Services secret key.' required=true source=aws_accesskey />"
				+ dds_params_common + dds_params_common_nofilenames
				+ "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
				+ "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
				+ "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
				+ "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
				+ "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
				+ "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
				+ "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
				+ "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
				+ "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
				+ "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
				+ "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
				+ "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
				+ "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
				+ "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
				+ "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"
				+ "<input name=TableName                             desc='The name of the table containing the requested items; or, if you provide IndexName, the name of the table to which that index belongs.' />"
				+ "<input name=Item                                  desc='The full json for the inserted item. This can be used instead of specifying each attribute individually.' />"
				+ "<input name=ReturnConsumedCapacity                desc='If set to TOTAL, the response includes ConsumedCapacity data for tables and indexes. If set to INDEXES, the response includes ConsumedCapacity for indexes. If set to NONE (the default), ConsumedCapacity is not included in the response.' values='INDEXES,TOTAL,NONE' />"
				+ "<input name=ReturnItemCollectionMetrics           desc='If set to SIZE, statistics about item collections, if any, that were modified during the operation are returned in the response. If set to NONE (the default), no statistics are returned.' values='SIZE,NONE' />"
				+ "<input name=ReturnValues                          desc='Use ReturnValues if you want to get the item attributes as they appeared before they were updated with the PutItem request.' />"
				+ "<input name=ReturnValues                          desc='Use ReturnValues if you want to get the item attributes as they appeared before they were updated with the PutItem request.' />"
				+ "<input name=ConditionExpression                   desc='A condition that must be satisfied in order for a conditional PutItem operation to succeed.' />"
				+ "<input name=ExpressionAttributeNames              desc='Expression attribute names are a mapping of parameter names to invidual item names. This is used for escaping item names which may have things like spaces or a period in them.' />"
				+ "<input name=ExpressionAttributeValues             desc='Expression attribute values are a mapping of parameter names to actual values for use in the filter expression.' />"
				+ "<output name=*                   desc='Output varies depending on the specified return* inputs.' />"
				+ "</rsb:info>";
		}

		// Builds the request and sends it.
		public void Execute(IOperationContext oConfig) {

			SetupParams(oConfig);

			TextBuffer sbDynamoJSON = new TextBuffer();

			sbDynamoJSON.Append("{\r\n");

			// expected and item are inserted verbatim followed by a comma, so each must already be
			// a complete member, for example an Item name with its object value; an empty input
			// leaves the member out. With item and ReturnValues both set, the body holds the item
			// text, then a ReturnValues member, then TableName.
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("expected"))) {
				sbDynamoJSON.Append(oConfig.GetConfigElement("expected") + ",\r\n");
			}
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("item"))) {
				sbDynamoJSON.Append(oConfig.GetConfigElement("item") + ",\r\n");
			}

			// These three values are wrapped with MakeEmbedded under fixed member names, and each
			// is written only when its input is set.
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("ReturnConsumedCapacity"))) {
				sbDynamoJSON.Append("  \"ReturnConsumedCapacity\": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("ReturnConsumedCapacity")) + ",\r\n");
			}
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("ReturnItemCollectionMetrics"))) {
				sbDynamoJSON.Append("  \"ReturnItemCollectionMetrics\": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("ReturnItemCollectionMetrics")) + ",\r\n");
			}
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("ReturnValues"))) {
				sbDynamoJSON.Append("  \"ReturnValues\": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("ReturnValues")) + ",\r\n");
			}

			// ConditionExpression, ExpressionAttributeNames, ExpressionAttributeValues and
			// ProjectionExpression are also inserted verbatim, so each input must carry its own
			// member name and valid JSON text.
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("ConditionExpression"))) {
				sbDynamoJSON.Append(oConfig.GetConfigElement("ConditionExpression") + ",\r\n");
			}
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("ExpressionAttributeNames"))) {
				sbDynamoJSON.Append(oConfig.GetConfigElement("ExpressionAttributeNames") + ",\r\n");
			}
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("ExpressionAttributeValues"))) {
				sbDynamoJSON.Append(oConfig.GetConfigElement("ExpressionAttributeValues") + ",\r\n");
			}
			if (!JsonHelper.IsNullOrEmpty(oConfig.GetConfigElement("ProjectionExpression"))) {
				sbDynamoJSON.Append(oConfig.GetConfigElement("ProjectionExpression") + ",\r\n");
			}


			// TableName closes the object without a comma, which is why every earlier member ends
			// with one.
			sbDynamoJSON.Append("  \"TableName\": " + JsonHelper.MakeEmbedded(oConfig.GetConfigElement("TableName")) + "\r\n");

			sbDynamoJSON.Append("}");

			// The body is set as the request content before the request is prepared with the
			// operation name PutItem.
			HttpRequester.SetTextContent(JsonHelper.Encode(sbDynamoJSON.ToString(), "utf-8"));
			DynamoDBPrepareWebRequest(sbDynamoJSON, "PutItem");

			// On failure, the message parsed from the response body is preferred and the exception
			// text is the fallback; both are thrown as CommandException.
			try {
				HttpRequester.DoRequest(miTimeout);
			} catch (Exception ex) {
				String sErrMsg = DynamoCreateWebRequestFormatErrorMessage(HttpRequester.GetTextContent());
				if (!JsonHelper.IsNullOrEmpty(sErrMsg)) {
					throw new CommandException(sErrMsg);
				} else {
					throw new CommandException(JsonHelper.GetExceptionMessage(ex));
				}
			}
		}

		public PutItemCommand() {}
	}
}
