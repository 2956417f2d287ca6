/*
 * Sends one Atom entry to a URL as INSERT (POST), UPDATE (PUT) or DELETE, then reports the result
 * as output. If the send throws a ConnectorException, the error body is parsed by a
 * DiagnosisRequest, and OnRow stores the parsed item while failed is set. On success the response
 * is parsed again with the caller's path mappings plus the diagnosis fields, and an error code
 * found there still throws.
 */
using System;
namespace App.Session {
    class WriteOperation : SageUkOpsBase, IPrimaryConnector, IRowCallback {
        /// <summary>
        /// Inputs named with a trailing '#' are the repeated ones that ExecuteRequest reads by
        /// index through GetInputCount and GetInputAt.
        /// </summary>
        public String GetProcedureDescription() {
            TextBuilder builder = new TextBuilder();
            builder.Append("<rsb:info                              desc='Performs an INSERT (put) on the desired Sage UK 50 Accounts resource.' >");
            builder.Append(SageUkOpsBase.ResourceNamespaceXml);
            builder.Append("<input name='URL'                      desc='The URL, including query parameters, to the Sage 50 Accounts service.' required=true />");
            builder.Append("<input name='User'                     desc='The user who is authenticating to the Sage UK 50 Accounts service.' required=true />");
            builder.Append("<input name='Password'                 desc='The password used to authenticate to the Sage UK 50 Accounts service.' />");
            builder.Append("<input name='AuthScheme'               desc='The authorization method to use.' values='BASIC,DIGEST,NONE' default='BASIC' />");
            builder.Append("<input name='RequestFieldXPath#'       desc='Collection of request field names to be renamed, each name must have a RequestFieldValue matching it.' />");
            builder.Append("<input name='RequestFieldValue#'       desc='Collection of request field values, each value must have an RequestFieldName matching it.' />");
            builder.Append("<input name='Operation'                desc='The type of operation you wish to perform when submitting the Sage 50 Accounts data.' values='INSERT,UPDATE,DELETE' required=true />");
            builder.Append("<input name='XMLResponsePath#'         desc='Collection of XML Paths to be renamed, each path must have an XMLResponseAttrName matching it.' />");
            builder.Append("<input name='XMLResponseAttrName#'     desc='Collection of XML Path attribute names (the attribute name the XMLResponsePath will be output as), each path must have an XMLResponsePath matching it.' />");
            builder.Append(SageUkOpsBase.FirewallProxyInputsXml);
            builder.Append("<output name='*'                       desc='Entities may be returned with many values.' />");
            builder.Append("</rsb:info>");
            string description = builder.ToString();
            return description;
        }
        public void ExecuteRequest(CommandContext context) {
            // BuildEntryXml reads its field inputs from context2, so context2 must be set before
            // any request body is built.
            base.context2 = context;
            // Paths and values pair up by index, so unequal counts are rejected before any network
            // call; for example, two paths with one value fail here.
            if (context.GetInputCount("RequestFieldXPath") != context.GetInputCount("RequestFieldValue")) {
                throw new ConnectorException("SageUKOpsSendData", "You must specify a RequestFieldXPath for each RequestFieldValue, and vice versa.");
            }
            // The response paths and attribute names are paired the same way.
            if (context.GetInputCount("XMLResponsePath") != context.GetInputCount("XMLResponseAttrName")) {
                throw new ConnectorException("SageUKOpsSendData", "You must specify an XMLResponsePath for each XMLResponseAttrName, and vice versa.");
            }
            String response = "";
            // A missing Operation becomes an empty string and is rejected below. Case is ignored,
            // so "update" becomes "UPDATE" and is sent as PUT.
            String operation = (context.GetInput("Operation") ?? "").ToUpper();
            if (!"INSERT".Equals(operation) && !"UPDATE".Equals(operation) && !"DELETE".Equals(operation)) {
                throw new ConnectorException("SageUKOpsSendData", "Operation must be one of INSERT, UPDATE or DELETE.");
            }
            ConnectionManager connection = new ConnectionManager(context.GetEnvironment(), SageUkOpsBase.GetUserConnection(context));
            connection.SetKeepAlive(StringUtil.ToBool(context.GetInput("UseHTTPKeepAlive"), false));
            connection.SetUrl(StringUtil.DefaultIfEmpty(context.GetInput("URL"), ""));
            connection.SetContentType("application/atom+xml; type=entry");
            DiagnosisRequest diagnosis = new DiagnosisRequest(context);
            // Registering this object as the callback is what lets OnRow see the items this
            // diagnosis parse produces.
            diagnosis.SetCallback(this);
            try {
                if (operation.Equals("INSERT")) {
                    connection.SetRequestBody(BuildEntryXml());
                    response = connection.Post();
                } else if (operation.Equals("UPDATE")) {
                    connection.SetRequestBody(BuildEntryXml());
                    response = connection.Put();
                } else if (operation.Equals("DELETE")) {
                    // DELETE sends no body, so BuildEntryXml is not called.
                    response = connection.Delete();
                }
            } catch (ConnectorException ex) {
                // failed must be set before the diagnosis parse runs. Otherwise OnRow ignores the
                // error item and diagnosisItem stays null.
                failed = true;
                diagnosis.SetMappings(null, "/diagnosis", true);
                diagnosis.SetInput(connection.GetResponseBody());
                diagnosis.Execute();
                // No item came out of the error body, so the original message and the body text
                // are reported instead.
                if (diagnosisItem == null) {
                    throw new ConnectorException("SageUKOpsSendData", ex.GetErrorMessage() + ":" + StringUtil.ToDisplayText(connection.GetResponseBody()));
                }
                // A parsed message is reported as "sdataCode:message", with an empty code when
                // none was given. An item without a message falls through to the generic error
                // below.
                if (!StringUtil.IsNullOrEmpty(diagnosisItem.GetValue("message"))) {
                    throw new ConnectorException("SageUKOpsSendData", StringUtil.DefaultIfEmpty(diagnosisItem.GetValue("sdataCode"), "") + ":" + diagnosisItem.GetValue("message"));
                }
                throw new ConnectorException("SageUKOpsSendData", ex.GetErrorMessage() + ":" + StringUtil.ToDisplayText(connection.GetResponseBody()));
            } finally {
                if (!connection.IsClosed()) {
                    connection.Close();
                }
            }
            // Each XMLResponsePath pairs with the XMLResponseAttrName at the same index. The
            // earlier count check keeps both lists the same length.
            PairList mappings = new PairList();
            for (int index = 0; index < context.GetInputCount("XMLResponsePath"); index++) {
                mappings.Add(context.GetInputAt("XMLResponsePath", index), context.GetInputAt("XMLResponseAttrName", index));
            }
            // Also mapping the diagnosis fields lets a response that succeeded at the HTTP level
            // but carries a diagnosis be caught below.
            mappings.Add("/diagnosis/sdataCode", "SDataErrorCode");
            mappings.Add("/diagnosis/message", "SDataErrorMessage");
            diagnosis.SetMappings(mappings, "/", false);
            diagnosis.SetInput(response);
            diagnosis.Execute();
            // Example: an SDataErrorCode of "X" with no message throws "X:Error".
            if (!StringUtil.IsNullOrEmpty(context.GetCurrentItem().GetValue("SDataErrorCode"))) {
                throw new ConnectorException("SageUKOpsSendData", context.GetCurrentItem().GetValue("SDataErrorCode") + ":" + StringUtil.DefaultIfEmpty(context.GetCurrentItem().GetValue("SDataErrorMessage"), "Error"));
            }
            context.AddOutput("success", "true");
            context.AddOutput("responseXml", response);
            context.PushOutput();
        }
        public void OnRow(CommandContext context) {
            // Rows from the success-path parse also reach this method, but failed is false then.
            // Each call overwrites diagnosisItem, so the last error row is the one kept.
            if (failed) {
                diagnosisItem = context.GetCurrentItem();
            }
        }
        /// <summary>
        /// Declares the Atom entry and its namespaces, then sets each RequestFieldXPath to the
        /// RequestFieldValue at the same index, in index order.
        /// </summary>
        private string BuildEntryXml() {
            XmlPathBuilder builder = new XmlPathBuilder();
            builder.SetPrettyPrint(false);
            builder.CreateElement("/entry");
            builder.SetValue("/entry@xmlns:sdata", "http://schemas.sage.com/sdata/2008/1");
            builder.SetValue("/entry@xmlns:crm", "http://schemas.sage.com/crmErp/2008");
            builder.SetValue("/entry@xmlns:sc", "http://schemas.sage.com/sc/2009");
            builder.SetValue("/entry@xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            builder.SetValue("/entry@xmlns", "http://www.w3.org/2005/Atom");
            for (int index = 0; index < base.context2.GetInputCount("RequestFieldXPath"); index++) {
                builder.SetValue(base.context2.GetInputAt("RequestFieldXPath", index), base.context2.GetInputAt("RequestFieldValue", index));
            }
            String xml = builder.ToString();
            return xml;
        }
        /// <summary>
        /// Stays null unless OnRow runs while failed is set. The catch block reads null to mean
        /// that the error body produced no item.
        /// </summary>
        protected internal ConnectionInfo diagnosisItem = null;
        private bool failed = false;
    }
}
