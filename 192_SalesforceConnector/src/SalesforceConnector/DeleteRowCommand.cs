using System;

namespace SalesforceConnector
{
	///<summary>Implementation for the deleteRow command </summary>
	class DeleteRowCommand: SalesforceDataLoader, IOperation, IBulkResultListener
	{
		///<summary> 
		///handles a deleteRow request
		///</summary>
		public void Execute(IStatementContext evdefen) 
		{
			Initialize(evdefen);

			bool handled = false;
			bool hasErrorData = false;

			// Static names.
            const string OPERATION_NAME = "salesforceDeleteRow";
			
            string tableName = queryDefinition.d().B();

			requestSettings.FZ("objectname", SalesforceDataLoader.ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, tableName));

            // Choose whether to use the Bulk API based on the options that are selected.
            bool useBulk = DataUtils.Ar(connectionInfo.wP("usebulkapi"), false);
            
            bool useBulkApiV2 = useBulk && DataUtils.AM(connectionInfo.wP("BulkAPIVersion"), "v2");

			if (useBulk && SalesforceDataLoader.SupportsBulkApi(evdefen, tableName))
			{
                if (useBulkApiV2) {
                    handled = RefreshSessionIfNeeded();
                } else {
				    handled = base.ExecuteBulkOperation(this);
                }
			}
			else
			{
                hasErrorData = TryRunDml(OPERATION_NAME, this);
			}

			if (!handled && !hasErrorData)
			{
                requestSettings.RF("id");

                // Get all the IDs that are in the request
                var ids = new ObjectList<string>();
                CollectSelectedFields(ids, queryDefinition.d().B(), queryDefinition.dK().hc());
                if (ids.NF() <= 0)
                {
                    throw new SoapFaultException("delete", "The ID of the record must be specified to delete it.");
                }

                IFieldEnumerator<string> eachId = ids.A();
                try
                {
                    while (eachId.MoveNext())
                    {
                        string id =  eachId.Current;
                        requestSettings.FZ ("id#", id);
                    }
                }
                finally
                {
                    if (eachId != null)
                        ((IDisposable)eachId).Dispose();
                }
                
                requestSettings.FZ("connectionobject", connectionObjectName);
                
                // Make the call
                ResultRows.Clear();
                ((ExecutionHost)evdefen).wS(new DeleteRowOperation(), requestSettings, this);
			}
			
			if(hasErrorData)
			{
				ReportRowResults(ResultRows, OPERATION_NAME);
			}
			else
			{
				getStatusPath(ResultRows);
			}
		}

		public string GetOutputName()
		{
			string ret = null;
			return ret;
		}

		public void CollectRecord(IResultRow evdefen)
		{
			ResultRow row = ((IHeaderOptions)evdefen).L();
			ResultRows.Add(row);
		}

		///<summary> 
		///Building properties to show success or failure
		///</summary>
		private void getStatusPath(ResultList o)
		{
			// need to see if there is any response from the server
			if (o.m() > 0)
			{
                var plRow = (ResultRow) o.t(0);

                if (DataUtils.Ar(plRow.r("success"), false))
				{
					// set common output fields info
					serviceContext.Fj("@affectedrows", "1");
					serviceContext.xI();

                    
                    var columnPathName = SalesforceDataLoader.FindIdColumnName(useDisplayNames, (ConnectionHandle) connectionInfo, queryDefinition.d().B());
					serviceContext.Fj (columnPathName, plRow.r("id"));
                    serviceContext.xI();
				}
				else
				{
					// when not successful
					serviceContext.Fj("@affectedrows", "0");
					serviceContext.xI();
				}
			}
		}
	}
}
