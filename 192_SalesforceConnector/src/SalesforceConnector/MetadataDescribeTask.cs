/*
 * Performs one Metadata API readMetadata call for a batch of CustomObject names and turns the
 * response into object and field descriptions. It writes them into maps it shares with the other
 * tasks created by MetadataObjectLoader. SendReadMetadata builds and sends the request and passes
 * the buffered response to a SoapRecordReader. The reader is given this task and the
 * XPath-to-column mappings, and ParseRecords then reads each resulting row. GetTaskName labels the
 * task by its index.
 */
namespace SalesforceConnector {
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Security;
    internal sealed class MetadataDescribeTask : IWorkItem, IRecordHandler {
        private readonly int taskIndex;
        private readonly IStatementContext context;
        private readonly IResultRow connectionProperties;
        private readonly string metadataServerUrl;
        private readonly string sessionId;
        private readonly ObjectList<string> objectNames;
        /// <summary>
        /// Shared across every task of one load and also read later by MetadataObjectLoader. Keys
        /// are lowercased object names, and values are descriptions.
        /// </summary>
        private readonly LookupMap<string,string> objectDescriptions;
        /// <summary>
        /// Maps each lowercased object name to its own map of field name to field description.
        /// Field names keep the case found in the response.
        /// </summary>
        private readonly LookupMap<string,LookupMap<string,string>> columnDescriptions;

        public MetadataDescribeTask(int taskIndex, IStatementContext context, IResultRow connectionProperties, string metadataServerUrl, string sessionId, ObjectList<string> objectNames, LookupMap<string,string> objectDescriptions, LookupMap<string,LookupMap<string,string>> columnDescriptions) {
            this.taskIndex = taskIndex;
            this.context = context;
            this.connectionProperties = connectionProperties;
            this.metadataServerUrl = metadataServerUrl;
            this.sessionId = sessionId;
            this.objectNames = objectNames;
            this.objectDescriptions = objectDescriptions;
            this.columnDescriptions = columnDescriptions;
        }

        public void SendReadMetadata(ExecutionContext executionContext) {
            SoapServiceClient client = new SoapServiceClient(context);
            // Buffering is enabled so that GetBufferedResponse can return the whole body after
            // ExecuteRequest.
            client.SetBufferResponses(true);
            client.SetServerUrl(metadataServerUrl);
            client.SetSessionId(sessionId);
            // The header template has a {0} slot for the session id set just above, inside the
            // metadata namespace that readMetadata uses.
            client.SetHeaderText("<SessionHeader xmlns=\"http://soap.sforce.com/2006/04/metadata\"><sessionId>{0}</sessionId></SessionHeader>");
            client.AddEnvelopeNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            client.SetOperationName("readMetadata");
            client.SetSoapNamespace("http://soap.sforce.com/2006/04/metadata");
            // The request carries one type element, CustomObject, followed by one fullName element
            // for each name in the batch. An empty batch therefore sends only the type.
            client.AddHeaderElement("type", "CustomObject");
            {
                IFieldEnumerator<string> enumerator = objectNames.A();
                try {
                    while (enumerator.MoveNext()) {
                        string key = enumerator.Current;
                        client.AddHeaderElement("fullName", key);
                    }
                } finally {
                    if ((enumerator != null)) {
                        ((IDisposable)enumerator).Dispose();
                    }

                }
            }

            client.ExecuteRequest(true, this.connectionProperties);
            string response = client.GetBufferedResponse();
            SoapRecordReader reader = new SoapRecordReader(context);
            reader.X(this);
            // Each XPath is paired with the column name that ParseRecords reads back: ObjectName,
            // ObjectDescription, FieldName and FieldDescription.
            PropertyCollection paths = new PropertyCollection();
            paths.B("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fullName", "ObjectName"
                );
            paths.B("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/description", "ObjectDescription"
                    );
            paths.B("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields/fullName", "FieldName"
                    );
            paths.B("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields/description", "FieldDescription"
                    );
            reader.jo(paths);
            // Both the records level and the nested fields level are listed. Objects and their
            // fields can therefore both produce rows, and each row is read by ParseRecords.
            ObjectList<string> recordPaths = new ObjectList<string>();
            recordPaths.Add("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records");
            recordPaths.Add("/soapenv:Envelope/soapenv:Body/readMetadataResponse/result/records/fields");
            reader.ja(recordPaths);
            reader.U(response);
        }

        /// <summary>
        /// Rows without an ObjectName are ignored. The name is lowercased so that it matches the
        /// lowercased lookups in MetadataObjectLoader. A record named Invoice__c with a description
        /// is stored under invoice__c. A field row is stored only when both its name and
        /// description are non-null. The per-object field map is created on first use and then
        /// reused.
        /// </summary>
        public void ParseRecords(IStatementContext recordContext) {
            IResultRow row = recordContext.xo();
            string objectName = row.RP("ObjectName");
            string objectDescription = row.RP("ObjectDescription");
            if ((objectName != null)) {
                objectName = objectName.ToLower();
                if ((objectDescription != null)) {
                    objectDescriptions.aS(objectName, objectDescription);
                }

                string k = row.RP("FieldName");
                string v = row.RP("FieldDescription");
                if (((k != null)
                            && (v != null))) {
                    LookupMap<string,string> dict = columnDescriptions.t(objectName);
                    if ((dict == null)) {
                        dict = new LookupMap<string,string>();
                        columnDescriptions.aS(objectName, dict);
                    }

                    dict.aS(k, v);
                }

            }

        }

        /// <summary>
        /// For taskIndex 3 this returns ReadMetaData-3.
        /// </summary>
        public string GetTaskName() {
            string taskName = ("ReadMetaData-" + this.taskIndex);
            return taskName;
        }
    }
}
