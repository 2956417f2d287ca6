/*
 * Asks the metadata service for the CustomObject definitions of a list of objects, then turns the
 * response into rows that come back to this class one by one. Each row adds an object description
 * and field descriptions to two maps supplied by the caller, so results accumulate across every
 * reader sharing those maps. The index only tells readers apart in their request key.
 */
using System;

namespace SalesforceConnector {
    /// <summary>
    /// Read meta data from Salesforce.
    /// </summary>
    sealed class MetadataReader : IBatchResult, IResponseHandler {
        private readonly int index;
        private readonly IExecutionContext context;
        private readonly IOptionBag options;
        private readonly string serverUrl;
        private readonly string sessionId;
        private readonly ItemList<string> objectNames;
        private readonly ConnectorTypeMap<string, string> objectDescriptions;
        /// <summary>
        /// Keyed first by lower-cased object name, then by field name as received.
        /// </summary>
        private readonly ConnectorTypeMap<string, ConnectorTypeMap<string, string>> fieldDescriptions;

        public MetadataReader(int index, IExecutionContext context, IOptionBag options, string serverUrl, string sessionId, ItemList<string> objectNames, 
            ConnectorTypeMap<string, string> objectDescriptions, ConnectorTypeMap<string, ConnectorTypeMap<string, string>> fieldDescriptions) {
            this.index = index;
            this.context = context;
            this.options = options;
            this.serverUrl = serverUrl;
            this.sessionId = sessionId;
            this.objectNames = objectNames;
            this.objectDescriptions = objectDescriptions;
            this.fieldDescriptions = fieldDescriptions;
        }

        public void RequestMetadata(IBatchInfo batch) {
            SoapRequestBuilder request = new SoapRequestBuilder(context);

            // This must stay true, because the builder copies response bytes into the buffer that
            // GetResponseText reads only when buffering is on. Otherwise it hands them to its text
            // decoder.
            request.SetBufferResponse(true);
            request.SetEndpointUrl(serverUrl);
            request.SetHeaderXml("<SessionHeader xmlns=\"http://soap.sforce.com/2006/04/metadata\"><sessionId>" + sessionId + "</sessionId></SessionHeader>");
            request.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            request.SetOperationName("readMetadata");
            request.SetNamespaceUri("http://soap.sforce.com/2006/04/metadata");

            request.AddElement("type", "CustomObject");
            {
                // Adds one fullName element per object name, each after the single type element.
                foreach (string fullName in objectNames.S()) {
                    request.AddElement("fullName", fullName);
                }
            }
            // An error raised by Send stops the method before any parsing.
            request.Send(true, options);

            string responseText = request.GetResponseText();

            MetadataRequest metadataRequest = new MetadataRequest(context);
            metadataRequest.n(this);	// callback to read response to get metadata of this table

            // The column names given here are the ones ProcessMetadataResponse reads from each
            // row, so renaming one requires changing both.
            ColumnDictionary fields = new ColumnDictionary();
            fields.d("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fullName",  "ObjectName");
            fields.d("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/description", "ObjectDescription");
            fields.d("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields/fullName",  "FieldName");
            fields.d("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields/description", "FieldDescription");
            metadataRequest.hq(fields);

            ItemList<string> pathes = new ItemList<string>();
            pathes.Add("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records");
            pathes.Add("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields");
            metadataRequest.hr(pathes);
            metadataRequest.K(responseText);
        }

        /// <summary>
        /// Ignores a row without ObjectName. The object name is lower-cased before use, so
        /// 'Account' and 'account' share entries. A description is stored only when present. A
        /// field is stored only when both its name and its description are present, and the
        /// object's inner map is created on first use.
        /// </summary>
        public void ProcessMetadataResponse(IExecutionContext ctx) {
            IOptionBag root = ctx.IN();
            string obj = root.Gk("ObjectName");
            string desc = root.Gk("ObjectDescription");
            if (obj != null) {
                obj = obj.ToLower();
                if (desc != null) {
                    objectDescriptions.hA(obj, desc);
                }

                string fieldName = root.Gk("FieldName");
                string fieldDescription = root.Gk("FieldDescription");
                if (fieldName != null && fieldDescription != null) {
                    ConnectorTypeMap<string, string> fields = fieldDescriptions.U(obj);
                    if (fields == null) {
                        fields = new ConnectorTypeMap<string, string>();
                        fieldDescriptions.hA(obj, fields);
                    }
                    fields.hA(fieldName, fieldDescription);
                }
            }
        }

        /// <summary>
        /// Example: index 3 gives 'ReadMetaData-3'.
        /// </summary>
        public string BuildRequestKey() {
            return "ReadMetaData-" + index;
        }
    }
}
