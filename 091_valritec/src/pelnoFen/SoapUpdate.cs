/*
 * Sends one batched update for several existing entities and reports, per response item, whether
 * it succeeded. execute stores the procedure, runs the base setup and then calls setInputs.
 * setInputs reads an entity set and an entity id for each request name in the index range and
 * formats update fragments with the inherited requestTemplate. It joins them, wraps them with
 * ConfigureTicket and sends a SOAP 1.1 or 1.2 envelope. The startElement and endElement callbacks
 * route the reply to eStartElement and eEndElement. These share the itemFound, succesFound and
 * fault flags, and they set success and fault details without returning an id.
 */
using System;
using System.Data.Odbc;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.XPath;



namespace pelnoFen
{
	internal class SoapUpdate : SoapXml, IStoredProcedure
	{
        /// <summary>
        /// Lets the parse callbacks, which receive no procedure argument, write output values;
        /// execute assigns it before any request is built.
        /// </summary>
        internal Procedure procedure;

        public string getInfoText()
        {
            RsbStringBuilder builder = new RsbStringBuilder();
            builder.AppendLine("<rsb:info                         desc='Update given entities.'>");
            builder.AppendLine(SoapXml.standardInputs);
            builder.AppendLine("<input name='multiplerequestname#' desc='The name of each request in a multiple request.' required='true' />");
            builder.AppendLine("<input name='entityset:*'          desc='The entity set to update, the attribute value must match to requestname,' required='true' />");
            builder.AppendLine("<input name='entityid:*'           desc='The entity id to update, the attribute value must match to requestname,' required='true' />");
            builder.AppendLine("<input name='propertyname:*'       desc='The name of a property to update, the attribute value must match to requestname.' />");
            builder.AppendLine("<input name='propertyvalue:*'      desc='The value of the property to update. Use the index# to match the name and data, the attribute value must match to requestname.' />");
            builder.AppendLine("<input name='propertytype:*'       desc='The type of property you are updating. For example, Edm.String, the attribute value must match to requestname.' />");
            builder.AppendLine("<input name='entitycount'          desc='The number of entity to update' required='true' />");
            builder.AppendLine("<input name='entitystartIndex'     desc='The start index of entity to update' required='true' />");
            builder.AppendLine("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            builder.AppendLine("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            builder.AppendLine("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            builder.AppendLine("");
            builder.AppendLine("<output name='success'             desc='Whether or not the entity was updated.' />");
            builder.AppendLine("<output name='id'                  desc='Id of the entity.' />");
            builder.AppendLine("</rsb:info>");

		    string result = builder.ToString();
		    return result;
		}
		
		public void execute(Procedure procedure)
        {
            this.procedure = procedure;
            base.execute(procedure);
            // Runs only after the field and the base setup are in place, because the reply
            // handlers depend on the stored procedure.
            setInputs(procedure);
        }

        protected internal void setInputs(Procedure procedure)
        {
            
            string org = SoapXml.GetOrganization(basepath);
            // Both counters fall back to 0 through the second argument. With entitystartIndex 0
            // and entitycount 2, indices 0 and 1 are processed; with a count of 0 the loop is
            // skipped and prop stays empty.
            int count = ConvertUtilities.ToInteger(procedure.getInputParameter("entitycount"), 0);
            int startIndex = ConvertUtilities.ToInteger(procedure.getInputParameter("entitystartIndex"), 0);
            int length = startIndex + count;

            String prop = "";
            for (int i = startIndex; i < length; i++)
            {
                // The request name at each index is the key for every other per-entity input, read
                // as name, colon, request name.
                String requestName = procedure.getIndexedInputParameter("MultipleRequestName", i);
                string entityset = procedure.getInputParameter("EntitySet" + ":" + requestName);

                if (string.IsNullOrEmpty(entityset))
                {
                    // Throws for the whole batch, so no partial update is sent when any index
                    // lacks an entity set.
                    throw new CoreException("The EntitySet attribute is null or empty");
                }

                // The key of the record to update fills the id slot that SoapInsert fills with a
                // new id. It is not checked for emptiness here.
                string entityId = procedure.getInputParameter("entityId" + ":" + requestName);
                string content = getAddContent(procedure, requestName);
                string newProp = executeSingleXml(entityset, content, entityId);
                // Fragments accumulate in index order and are sent together in one Execute call.
                prop += newProp;
            }
            string ticket = ConfigureTicket(prop);

            // useSoap11 chooses the envelope: getSoapRequestString with the Execute action, or
            // getSoap12String with a header built from the SOAP URL input, placed in front of the
            // ticket-wrapped body.
            if (useSoap11)
            {
                execute(getSoapRequestString(SOURCE_URI, org, getAction("Execute", false), ticket));
            }
            else
            {
                execute(WebServices.getSoap12String(SOURCE_URI, null, org, getSoap12Header(procedure.getInputParameter(SchemaUtilities.SOAP_URL), "Execute", org, false) + ticket));
            }
        }

        private string executeSingleXml(string entityset, string content, string entityId)
        {
            // Slots of requestTemplate: {0} is the entity set, {1} the property content, {2} the
            // entity id, {3} UpdateRequest and {4} Update.
            string newProp = String.Format(requestTemplate, entityset, content, entityId, "UpdateRequest", "Update");
            return newProp;
        }

        public override void endElement(string sUri, string sName, string qName, bool empty)
        {
            try
            {
                // Called before base.endElement so the handler gets the text of the element that
                // is just closing.
                eEndElement(currentUri.ToString(), sName, currentText.ToString());
                base.endElement(sUri, sName, qName, empty);
            }
            catch (Exception e)
            {
                // Errors are swallowed so parsing continues. The first message is kept, and later
                // ones leave Error unchanged.
                if (string.IsNullOrEmpty(Error))
                {
                    Error = String.Format("The XML could not be parsed: {0}", ConvertUtilities.GetExceptionMessage(e));
                }
            }
        }

        public override void startElement(string sUri, string sName, string qName, bool empty)
        {
            try
            {
                base.startElement(sUri, sName, qName, empty);
                // currentElement is read only after the base handler has processed the opening
                // tag.
                eStartElement(currentUri.ToString(), currentElement);
            }
            catch (Exception e)
            {
                if (string.IsNullOrEmpty(Error))
                {
                    Error = String.Format("The XML could not be parsed: {0}", ConvertUtilities.GetExceptionMessage(e));
                }
            }
        }

        protected internal void eStartElement(string sUri, string name)
        {
            name = getElementName(name);
            // A response item opening starts per-item tracking; a Fault opening starts copying
            // error details.
            if (name.Equals("ExecuteMultipleResponseItem")) 
            { 
                itemFound = true;
            } 
            else if (name.Equals("Fault"))
            {
                fault = true;
            }
        }

        protected internal void eEndElement(string sUri, string name, string value)
        {
            name = getElementName(name);
            // Success here is signalled by a closing Response element, not by a value, so no id is
            // written. An item that closes without a Response reports success false. Both flags
            // then reset for the next item.
            if(itemFound) {
                if (name.Equals("Response"))
                {
                    succesFound = true;
                    procedure.setOutputValue("success", "true");
                    procedure.notifyRequestFinished();
                }
                else if (name.Equals("ExecuteMultipleResponseItem"))
                {
                    if (!succesFound)
                    { 
                        procedure.setOutputValue("success", "false");
                        procedure.notifyRequestFinished();
                    }
                    itemFound = false;
                    succesFound = false;
                }
                else if (name.Equals("Fault"))
                {
                    // Clears fault capture only for a Fault that closes within an item.
                    fault = false;
                }
            }
            // While fault is set, ErrorCode and Message texts go to errors_statuscode and
            // errors_message.
            if(fault) {
                if (name.Equals("ErrorCode"))
                { 
                    procedure.setOutputValue("errors_statuscode", value);
                } 
                if (name.Equals("Message")) 
                { 
                    procedure.setOutputValue("errors_message", value);
                }
            }
        }

        /// <summary>
        /// Per-item parse state; succesFound records whether the current item already emitted a
        /// success row.
        /// </summary>
        private bool succesFound = false;
        private bool itemFound = false;
        private bool fault = false;
	}
}
