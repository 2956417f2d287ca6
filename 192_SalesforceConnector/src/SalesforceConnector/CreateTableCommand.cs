/*
 * Creates a custom object through metadata calls. Execute accepts only a table target. It sends a
 * createMetadata request for the object, then the first ten column definitions as one create
 * request followed by a profile update, and finally hands any remaining columns to
 * MetadataFieldDdl through a query built around them. If a field step throws SoapFaultException,
 * freeTableOnError sends a deleteMetadata request for the object before rethrowing. job and
 * tableName are kept on the instance so that cleanup can reach them.
 */
using System;
using System.Collections.Generic;

namespace SalesforceConnector
{
	///<summary>Implementation of the createTable command</summary>
	class CreateTableCommand: SalesforceDataLoader, IOperation, IBulkResultListener
	{
		private String tableName;

        private IStatementContext job;
		
		///<summary>
		///Executes the HTTP request that creates a table in Salesforce
		///</summary>
		public void Execute(IStatementContext evdefen) 
		{
            this.job = evdefen;
			Initialize(evdefen);

			if (!(queryDefinition.G() == OperationKind.Table)) 
			{
				throw ErrorMessages.CreateException("300", "Only Tables can be used as DDL targets.", new object[0]);
			}

            SqlBuilder fields = new SqlBuilder();
			BatchList<FieldDefinition> col = polymorphicHelper.FL();
            // Fields beyond the first ten are added in a separate step.
            BatchList<FieldDefinition> moreFields = new BatchList<FieldDefinition>();

            // With 13 columns the loop runs three times, leaving ten in col and moving the other
            // three to moreFields in their original order.
            while (col.L() > 10) {
                FieldDefinition column = col.O(10);
                moreFields.Add(col.O(10));
                col.Remove(column);
            }
            var cname = queryDefinition.d().B();
            // The full name is lower-cased and given "__c" unless it already ends with it, while
            // the labels keep the original casing. For example, "Invoice" gives fullName
            // "invoice__c", label "Invoice" and pluralLabel "Invoices".
            tableName = cname.ToLower();
            if (!DataUtils.FL(tableName, "__c", true)) {
                tableName = tableName + "__c";
            }

            fields.Rb("<createMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
			fields.Rb("<metadata xsi:type=\"CustomObject\">");
            fields.Rb("<fullName>" + tableName + "</fullName>");
            fields.Rb("<label>" + queryDefinition.d().B() + "</label>");
            fields.Rb("<pluralLabel>" + queryDefinition.d().B() + "s</pluralLabel>");
            fields.Rb("<deploymentStatus>Deployed</deploymentStatus>");
            fields.Rb("<sharingModel>ReadWrite</sharingModel>");
            fields.Rb("<enableActivities>true</enableActivities>");
            fields.Rb("<nameField>");
            fields.Rb("<fullName>" + tableName + "</fullName>");
            fields.Rb("<label>Name</label>");
            fields.Rb("<type>Text</type>");
            fields.Rb("</nameField>");
            fields.Rb("</metadata>");
            fields.Rb("</createMetadata>");

            this.requestSettings.FZ("soapbody", fields.ToString());
            this.requestSettings.FZ("method", "create");
            
            // Make the call
            evdefen.wS(new MetadataOperation(), this.requestSettings, this);
			
			if (col.L() > 0) {
                var err = new ObjectList<string>();
                // Create the fields on the newly created table.
                this.requestSettings.FZ("method", "create");
                try
                {
                    // err is filled while the field XML is built and then feeds the profile
                    // update. The profile update sits outside the try, so its failure does not
                    // delete the table.
                    var fieldParams = this.BuildCreateMetadataXml(col, this.tableName, err);
                    this.requestSettings.FZ("soapbody", fieldParams);
                    evdefen.wS(new MetadataOperation(), this.requestSettings, this);
                }
                catch (SoapFaultException)
                {
                    this.freeTableOnError();
                    throw;
                }

                var custFieldParams = this.BuildUpdateProfileXml(err);
                this.requestSettings.FZ("method", "update");
				this.requestSettings.FZ("soapbody", custFieldParams);
				evdefen.wS(new MetadataOperation(), this.requestSettings, this);
			} 

            // Add the remaining fields.
            if (moreFields.L() > 0) {
                QueryBuilder rq = new QueryBuilder(null);
                var table = new QueryCondition(moreFields, false, false);
				rq.V(table);
				// The extra fields target the original name when stripCustomSuffix is set, and the
				// suffixed tableName otherwise.
				rq.IF(stripCustomSuffix ? EventEntity.O(cname).X() : EventEntity.O(tableName).X());
                evdefen.Fa("query", new OrderSource(rq));

                try
                {
                    evdefen.FK(new MetadataFieldDdl(), this.requestSettings);
                }
                catch (SoapFaultException)
                {
                    this.freeTableOnError();
                    throw;
                }
            }
		}

        /// <summary>
        /// Depends on Execute having set job and tableName. It reuses requestSettings, so it
        /// overwrites the soapbody left there by the failed call.
        /// </summary>
        private void freeTableOnError() {
            SqlBuilder fields = new SqlBuilder();
            fields.Rb("<deleteMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
            fields.Rb("<type>CustomObject</type>");
            fields.Rb("<fullName>" + this.tableName + "</fullName>");
            fields.Rb("</deleteMetadata>");
            this.requestSettings.FZ("soapbody", fields.ToString());
            this.requestSettings.FZ("method", "create");
            this.job.wS(new MetadataOperation(), this.requestSettings, this);
        }

		public string GetOutputName()
		{
			string ret = "";
			return ret;
		}
		
		///<summary>
		///Receives the server's output.
		///</summary>
		public void CollectResult(IResultRow evdefen) 
		{
            // Does nothing.
		}

	}
}
