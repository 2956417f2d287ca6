/*
 * Loads rows into Salesforce objects and handles the query paging around a statement. Initialize
 * reads the connection, query and statement from the statement context into the fields below, and
 * every other instance method depends on those fields. TryRunDml sends rows as SOAP create,
 * update, upsert or delete bodies of up to 200 records each. ExecuteBulkOperation instead writes
 * rows into XML or CSV Bulk API batches, keeps at most MaxThreads of them running at once, and
 * records batch or per-row results in result tables. CreateOperation maps operation names to
 * operation objects, and the static helpers resolve display names, id columns and field
 * attributes. StartBulkDownload, MoveToNextPage and CloseIterator keep a bulk query batch in a
 * state store under an iterator id.
 */
using System;
using System.Globalization;
namespace SalesforceConnector {
	/// <summary>
	/// Holds per-statement state that Initialize fills in. Instance methods dereference
	/// connectionInfo, queryDefinition and requestSettings without null checks, so Initialize must
	/// run before any of them.
	/// </summary>
	internal class SalesforceDataLoader {
		/// <summary>
		/// One element name and value pair tagged with a BatchKey. BuildSObjectsXml starts a new
		/// sObjects element each time the BatchKey changes from one entry to the next.
		/// </summary>
		public sealed class UploadEntry {
			public string ElementName;
			public string ElementValue;
			public int BatchKey;
			public UploadEntry(string elementName, string elementValue, int batchKey) {
				this.ElementName = elementName;
				this.ElementValue = elementValue;
				this.BatchKey = batchKey;
			}
		}
		/// <summary>
		/// Cleared before each job creation or DML pass. CreateJob reads the new job id from its
		/// first row after ExecuteOperation has run.
		/// </summary>
		protected internal ResultList ResultRows = new ResultList();
		protected internal IStatementContext serviceContext = null;
		protected internal IResultRow requestSettings = null;
		/// <summary>
		/// Filled by FormatFieldValue with binary values when the bulk content type is zipped, then
		/// handed to every CreateBatchOperation that CreateBatch builds.
		/// </summary>
		protected internal ObjectList<string> attachmentPaths = new ObjectList<string>();
		protected internal OrderSource queryDefinition = null;
		protected internal ConnectionSettings connectionInfo = null;
		/// <summary>
		/// Bulk batch behind a query download. StartBulkDownload or RestoreIterator sets it, and
		/// MoveToNextPage and CloseIterator use it.
		/// </summary>
		protected internal BulkBatch queryBatch = null;
		protected internal bool aggregateCompoundFields = false;
		protected internal QueryStatementAdapter polymorphicHelper = null;
		protected internal string connectionObjectName = null;
		protected internal bool stripCustomSuffix = false;
		protected internal bool useDisplayNames = false;
		/// <summary>
		/// True when either stripCustomSuffix or useDisplayNames is set. The name-resolution
		/// helpers receive this value as their useDisplayNames argument.
		/// </summary>
		protected internal bool useDisplayOrStrippedNames = false;
		protected internal ILogger connectionSettings = null;
		/// <summary>
		/// Set once ExecuteBulkOperation has retried after an InvalidJobState fault, so that a
		/// second such fault is rethrown instead of retried.
		/// </summary>
		protected internal bool jobRetried = false;
		/// <summary>
		/// Caches the connection, its logger, the connection object name and the query from the
		/// context, then builds requestSettings and reads the naming flags from it.
		/// </summary>
		protected internal virtual void Initialize(IStatementContext context)
		{
			this.serviceContext = context;
			this.connectionInfo = (ConnectionSettings)context.DZ("connection");
			this.connectionObjectName = this.connectionInfo.wP("connectionobject");
			this.connectionSettings = this.connectionInfo.wE();
			this.queryDefinition = (OrderSource)this.serviceContext.DZ("query");
			StatementInfo statement = (StatementInfo)context.DZ("statement");
			bool statementFlag = false;
			if (statement != null)
			{
				statementFlag = statement.Pw();
			}
			// When skipQuery is true, the query is neither optimized nor wrapped in a
			// QueryStatementAdapter. It is true if the statement's Pw() flag is set or
			// DataUtils.AU accepts the connection's empty-named property.
			bool skipQuery = DataUtils.AU(this.connectionInfo.wP(""), false) || statementFlag;
			if (this.queryDefinition != null && (!skipQuery))
			{
				// Only SQL_SELECT queries whose s().U() holds go through OptimizeQuery, which
				// returns the original query on any exception.
				if (this.queryDefinition.G() == OperationKind.SQL_SELECT && this.queryDefinition.s().U())
				{
					this.queryDefinition = this.OptimizeQuery(this.queryDefinition);
				}
				this.polymorphicHelper = new QueryStatementAdapter(this.connectionInfo, this.queryDefinition.d(), false);
			}
			// requestSettings is first filled from context.xa() and then from the connection
			// properties. Only after that are the flags below read, so they see values from both
			// sources.
			this.requestSettings = context.xN();
			DataUtils.hv(context.xa(), this.requestSettings, false);
			ConnectionConfigurator.BuildConnectionProperties(context, this.requestSettings);
			this.stripCustomSuffix = DataUtils.Ar(this.requestSettings.RP("stripcustomsuffix"), false);
			this.useDisplayNames = DataUtils.Ar(this.requestSettings.RP("usedisplaynames"), false);
			this.useDisplayOrStrippedNames = this.stripCustomSuffix || this.useDisplayNames;
			this.aggregateCompoundFields = DataUtils.Ar(this.requestSettings.RP("aggregatecompoundfields"), false);
			// Runs only when DataUtils.sg rejects PushTableNameAs and a query is present. If
			// DataUtils.sg also holds for TableName, the table name from QueryMetadata.uB is
			// stored under the key given by the PushTableNameAs value itself, not under
			// "PushTableNameAs".
			if (!DataUtils.sg(this.requestSettings.RP("PushTableNameAs")))
			{
				string pushTableNameAs = this.requestSettings.RP("PushTableNameAs");
				if (this.queryDefinition != null && (!skipQuery))
				{
					CriteriaNode tableNode = (this.queryDefinition.d() == null) ? null : this.queryDefinition.d().hc();
					if (DataUtils.sg(this.requestSettings.RP("TableName")))
					{
						this.requestSettings.FZ(pushTableNameAs, QueryMetadata.uB(tableNode, "TableName"));
					}
				}
			}
		}
		/// <summary>
		/// Returns false for a null field. Otherwise compares the sf_type attribute with "id" and
		/// with "reference" through DataUtils.AM.
		/// </summary>
		public static bool IsIdOrReference(FieldDescriptor2 field)
		{
			return (field == null) ? false : DataUtils.AM(field.Il("sf_type"), "id") || DataUtils.AM(field.Il("sf_type"), "reference");
		}
		/// <summary>
		/// Matches the name with case-sensitive string.Equals in a fixed order, and the first match
		/// wins. A null name throws NullReferenceException on the first comparison. Both
		/// salesforceAuth and salesforceRefreshSession produce a SalesforceOAuthAuthenticator.
		/// </summary>
		public static IOperation CreateOperation(string operationName)
		{
			if (operationName.Equals("salesforceQuery"))
			{
				return new SelectQueryOperation();
			}
			if (operationName.Equals("salesforceQueryMore"))
			{
				return new QueryMoreCommand();
			}
			if (operationName.Equals("salesforceUpdateRow"))
			{
				return new UpdateOperation();
			}
			if (operationName.Equals("salesforceDeleteRow"))
			{
				return new DeleteRowOperation();
			}
			if (operationName.Equals("salesforceAddRow"))
			{
				return new CreateOperation();
			}
			if (operationName.Equals("salesforceUpsertRow"))
			{
				return new UpsertOperation();
			}
			if (operationName.Equals("salesforceGetUserInfo"))
			{
				return new GetUserInfoOperation();
			}
			if (operationName.Equals("salesforceAuth"))
			{
				return new SalesforceOAuthAuthenticator();
			}
			if (operationName.Equals("salesforceGetUserAuthorizationURL"))
			{
				return new UserAuthorizationUrlProvider();
			}
			if (operationName.Equals("salesforceAbortJob"))
			{
				return new AbortJobOperation();
			}
			if (operationName.Equals("salesforceCloseJob"))
			{
				return new CloseJobOperation();
			}
			if (operationName.Equals("salesforceCloseJobV2"))
			{
				return new UpdateJobStateOperation();
			}
			if (operationName.Equals("salesforceDeleteJobV2"))
			{
				return new DeleteJobV2Operation();
			}
			if (operationName.Equals("salesforceCreateBatch"))
			{
				return new CreateBatchOperation();
			}
			if (operationName.Equals("salesforceCreateJob"))
			{
				return new CreateJobOperation();
			}
			if (operationName.Equals("salesforceCreateJobV2"))
			{
				return new CreateJobV2Operation();
			}
			if (operationName.Equals("salesforceUploadJobDataV2"))
			{
				return new BulkUploadOperation2();
			}
			if (operationName.Equals("salesforceJobRecordResultsV2"))
			{
				return new JobResultsAction();
			}
			if (operationName.Equals("salesforceGetBatch"))
			{
				return new GetBatchAction();
			}
			if (operationName.Equals("salesforceGetBatchResults"))
			{
				return new GetBatchResultsAction();
			}
			if (operationName.Equals("salesforceGetJob"))
			{
				return new GetJobAction();
			}
			if (operationName.Equals("salesforceGetJobInfoV2"))
			{
				return new UpdateJobAction();
			}
			if (operationName.Equals("salesforceCreateCustomField"))
			{
				return new CreateCustomFieldOperation();
			}
			if (operationName.Equals("salesforceQueryResultsV2"))
			{
				return new JobResultDownloader();
			}
			if (operationName.Equals("salesforceRefreshSession"))
			{
				return new SalesforceOAuthAuthenticator();
			}
			if (operationName.Equals("salesforceDescribeObject"))
			{
				return new DescribeObjectOperation();
			}
			if (operationName.Equals("salesforceGetJobBatchIds"))
			{
				return new GetJobBatchIdsAction();
			}
			if (operationName.Equals("salesforceConvertLead"))
			{
				return new ConvertLeadOperation();
			}
			if (operationName.Equals("salesforceGetDeleted"))
			{
				return new GetDeletedAction();
			}
			if (operationName.Equals("salesforceGetUpdated"))
			{
				return new GetUpdatedRecords();
			}
			if (operationName.Equals("salesforceUploadDocument"))
			{
				return new DocumentAttachmentUploader();
			}
			if (operationName.Equals("salesforceMerge"))
			{
				return new MergeRecordsOperation();
			}
			if (operationName.Equals("salesforceUndelete"))
			{
				return new RestoreOperation();
			}
			if (operationName.Equals("salesforceGetLimitInfo"))
			{
				return new ApiLimitsOperation();
			}
			if (operationName.Equals("salesforceGetPolymorphicColumnsRelations"))
			{
				return new ForeignKeysReader();
			}
			if (operationName.Equals("salesforceadoQueryBatch"))
			{
				return new QueryBatchHandler();
			}
			// Any name not listed above ends here, with the name quoted in the fault message.
			throw new SoapFaultException("operation", "The operation [" + operationName + "] has not been mapped.");
		}
		/// <summary>
		/// Turns the named setting into lowercase "true" or "false" text, using defaultValue when
		/// DataUtils.Ar cannot take a value from it.
		/// </summary>
		public static string GetBoolSettingText(IResultRow settings, string name, bool defaultValue)
		{
			bool value = DataUtils.Ar(settings.RP(name), defaultValue);
			return value ? "true" : "false";
		}
		/// <summary>
		/// Dispatches an operation using requestSettings as input, so callers must store soapbody
		/// and similar values there first. A BulkQueryRunner starts a download instead and moves
		/// the page provider to page 1. Other operations go to FK when there is no listener and to
		/// wS when there is one.
		/// </summary>
		public void ExecuteOperation(IOperation operation, IBulkResultListener listener)
		{
			if (operation is BulkQueryRunner)
			{
				this.StartBulkDownload(operation);
				// SetNextPage adds one, so passing 0 moves the page provider to page 1.
				this.SetNextPage(0);
			}
			else if (listener == null)
			{
				this.serviceContext.FK(operation, this.requestSettings);
			}
			else
			{
				this.serviceContext.wS(operation, this.requestSettings, listener);
			}
		}
		/// <summary>
		/// Builds a new adapter over the query's table and copies each BuildRelationshipXml entry
		/// into requestSettings under a "new:" prefix. For example, the key OwnerId becomes the
		/// setting "new:OwnerId".
		/// </summary>
		protected internal void StoreNewFieldValues()
		{
			QueryStatementAdapter adapter = new QueryStatementAdapter(this.connectionInfo, this.queryDefinition.d(), false);
			LookupMap<string, string> values = adapter.BuildRelationshipXml();
			IKeyEnumerator keys = values.r();
			while (keys.Tw())
			{
				string key = (string)keys.TK();
				string value = values.t(key);
				this.requestSettings.FZ("new:" + key, value);
			}
		}
		/// <summary>
		/// For each polymorphic relation, passes three "new:" keys built from the reference field
		/// name to RF, then passes the relation's name and filter XML values to NS. The same four
		/// setting names are used for every relation. The enumerator is disposed in the finally
		/// block even if a call throws.
		/// </summary>
		protected internal void StorePolymorphicFields()
		{
			QueryStatementAdapter adapter = new QueryStatementAdapter(this.connectionInfo, this.queryDefinition.d(), false);
			ObjectList<RelationshipInfo> relations = adapter.GetPolymorphicRelations();
			IFieldEnumerator<RelationshipInfo> enumerator = relations.A();
			try {
				while (enumerator.MoveNext()) {
					RelationshipInfo relation = enumerator.Current;
					this.requestSettings.RF("new:" + relation.referenceFieldName);
					this.requestSettings.RF("new:" + relation.referenceFieldName + "Type");
					this.requestSettings.RF("new:" + relation.referenceFieldName + "ExternalFieldName");
					this.requestSettings.NS("polymorphicRelationshipName", relation.relationshipName);
					this.requestSettings.NS("polymorphicFieldValue", relation.filterXml);
					this.requestSettings.NS("polymorphicFieldType", relation.typeFilterXml);
					this.requestSettings.NS("polymorphicExternalFieldName", relation.externalFieldFilterXml);
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
		}
		/// <summary>
		/// Returns false and does nothing when the query is SQL_LOCAL_MODE or DataUtils.sg holds
		/// for the target table name. Otherwise it runs RunBulkDml and returns true.
		/// </summary>
		public bool TryRunDml(string operationName, IBulkResultListener listener)
		{
			bool handled = false;
			OperationKind operationKind = this.GetOperationKind();
			string tableName = this.GetTargetObjectName();
			if (operationKind != OperationKind.SQL_LOCAL_MODE && (!DataUtils.sg(tableName)))
			{
				handled = true;
				if (operationKind == OperationKind.SQL_WRITE)
				{
					string queryText = this.queryDefinition.y();
					// Tests the lowercased query text for the marker, so an INSERT naming a
					// [ExternalIdColumn] column is sent as salesforceUpsertRow with kind
					// SQL_UPSERT.
					if (queryText.ToLower().Contains("[externalidcolumn]"))
					{
						operationName = "salesforceUpsertRow";
						operationKind = OperationKind.SQL_UPSERT;
					}
				}
				this.RunBulkDml(tableName, operationKind, operationName, listener);
			}
			bool result = handled;
			return result;
		}
		/// <summary>
		/// Turns the rows of the named temporary table into SOAP request bodies and sends each
		/// chunk through ExecuteOperation. Rows are grouped into chunks of batchSize records, and
		/// any remainder is sent as a final chunk.
		/// </summary>
		public void RunBulkDml(string tableName, OperationKind operationKind, string operationName, IBulkResultListener listener)
		{
			// actionVerb only fills the AllOrNone error text, while elementName is the request
			// element. An insert uses the element name "create" and the verb "insert"; the other
			// kinds use one word for both.
			string actionVerb = "";
			string elementName = "";
			if (operationKind == OperationKind.SQL_WRITE)
			{
				actionVerb = "insert";
				elementName = "create";
			}
			else if (operationKind == OperationKind.SQL_UPDATE)
			{
				elementName = (actionVerb = "update");
			}
			else if (operationKind == OperationKind.SQL_UPSERT)
			{
				elementName = (actionVerb = "upsert");
			}
			else if (operationKind == OperationKind.SQL_DELETE)
			{
				elementName = (actionVerb = "delete");
			}
			BulkApiClient client = ((ConnectionHandle)this.connectionInfo).wb();
			RowSource rows = null;
			try {
				// Reads the rows from the temporary table named from tableName. Any failure is
				// rethrown as a SoapFaultException carrying FWF.r's message.
				rows = client.U(EventEntity.O(tableName).X());
			}
			catch (Exception ex) {
				throw new SoapFaultException("", FWF.r(ex));
			}
			bool allOrNone = DataUtils.Ar(this.connectionInfo.wP("allornone"), false);
			// Stays 200 unless DataUtils.uF of the batchsize property is between 1 and 199. For
			// example, 50 gives chunks of 50, while 0 or 500 keep 200.
			int batchSize = 200;
			if ((!DataUtils.sg(this.connectionInfo.wP("batchsize"))) && 0 < DataUtils.uF(this.connectionInfo.wP("batchsize")) && DataUtils.uF(this.connectionInfo.wP("batchsize")) < 200) {
				batchSize = DataUtils.uF(this.connectionInfo.wP("batchsize"));
			}
			int rowCount = 0;
			// Stores the AllOrNone flag as lowercase text under throwsoaperrors, for the operation
			// that runs each chunk.
			this.requestSettings.FZ("throwsoaperrors", string.Concat(new object[] { allOrNone }).ToLower());
			this.ResultRows.Clear();
			// One operation instance is created here and reused for every chunk.
			IOperation operation = SalesforceDataLoader.CreateOperation(operationName);
			if (rows.aE() > 0) {
				bool idAsExternalId = false;
				string externalIdColumn = "";
				ColumnMapper mapper = new ColumnMapper(rows, this.queryDefinition, this.connectionInfo);
				SqlBuilder nullFields = new SqlBuilder();
				SqlBuilder body = new SqlBuilder();
				// The object name and id column are resolved once, before the loop, through the
				// display-name helpers.
				string objectName = SalesforceDataLoader.ResolveObjectName(this.useDisplayOrStrippedNames, this.connectionInfo, this.queryDefinition.d().B());
				string idColumn = SalesforceDataLoader.FindIdColumnName(this.useDisplayOrStrippedNames, (ConnectionHandle)this.connectionInfo, this.queryDefinition.d().B());
				bool externalIdWritten = false;
				while (rows.aS()) {
					if ((allOrNone) && 200 <= rowCount)
					{
						throw new ServiceException("The AllOrNone connection property cannot be used when " + actionVerb + "ing more than 200 records at a time. Please set AllOrNone to false.");
					}
					// For an upsert, the external id column comes from the first row's
					// externalidcolumn value. If DataUtils.sg holds for that value, "id" is used
					// and idAsExternalId is set, which keeps an empty Id out of fieldsToNull in
					// WriteSObject.
					if ((operationKind == OperationKind.SQL_UPSERT) && externalIdColumn.Equals(""))
					{
						int externalIdIndex = rows.Pv("externalidcolumn");
						string externalIdValue = null;
						try {
							externalIdValue = rows.PZ(externalIdIndex);
						}
						catch (Exception ex) {
							throw new SoapFaultException("BulkRowsManger", DataUtils.vg(ex), ex);
						}
						if (!DataUtils.sg(externalIdValue))
						{
							externalIdColumn = externalIdValue;
						}
						else
						{
							idAsExternalId = true;
							externalIdColumn = "id";
						}
					}
					// Opens the request element whenever body.X() returns 0. The flush below calls
					// body.H(0) before the next row is read.
					if (body.X() == 0)
					{
						// The namespace depends on the usetoolingapi connection property.
						body.Rb("<" + elementName + " xmlns=\"" + SoapRequestBase.GetNamespace(DataUtils.Ar(this.connectionInfo.wP("usetoolingapi"), false))
							 + "\">");
					}
					// Update and delete rows must carry a value in the id column. The first row
					// without one stops the run with an IdNotFound fault, and chunks already
					// flushed are not undone.
					if (operationKind == OperationKind.SQL_UPDATE || operationKind == OperationKind.SQL_DELETE)
					{
						int idIndex = rows.Pv(idColumn);
						string idValue = null;
						try {
							idValue = rows.PZ(idIndex);
						}
						catch (Exception ex) {
							throw new SoapFaultException("BulkRowsManager", DataUtils.vg(ex), ex);
						}
						if (DataUtils.sg(idValue))
						{
							throw new SoapFaultException("IdNotFound", "The Id column was not specified for all the rows to be updated or deleted.");
						}
					}
					// A delete writes only an ids element per row and never an sObjects element.
					if (operationKind == OperationKind.SQL_DELETE)
					{
						int idIndex = rows.Pv(idColumn);
						string idValue = null;
						try {
							idValue = rows.PZ(idIndex);
						}
						catch (Exception ex) {
							throw new SoapFaultException("BulkRowsManager", DataUtils.vg(ex), ex);
						}
						body.Rb("<ids>").Rb((string)idValue).Rb("</ids>");
					}
					else
					{
						// Written once per chunk, before the first sObjects element, because
						// externalIdWritten is reset at each flush. The literal "id" is kept as it
						// is; other names go through ResolveFieldName.
						if ((!externalIdWritten) && (operationKind == OperationKind.SQL_UPSERT) && (!externalIdColumn.Equals("")))
						{
							string externalIdFieldName;
							if (DataUtils.AM(externalIdColumn, "id"))
							{
								externalIdFieldName = externalIdColumn;
							}
							else
							{
								externalIdFieldName = SalesforceDataLoader.ResolveFieldName(this.useDisplayOrStrippedNames, this.connectionInfo, tableName, externalIdColumn);
							}
							body.Rb("<externalIDFieldName>").Rb((string)externalIdFieldName)
								 .Rb("</externalIDFieldName>");
							externalIdWritten = true;
						}
						SalesforceDataLoader.WriteSObject(body, nullFields, objectName, rows, operationKind, mapper, idAsExternalId);
					}
					rowCount++;
					// Flushes a full chunk: closes the element, stores the body as soapbody, runs
					// the operation, then resets the body, counter and external-id flag. For
					// example, 450 rows with a batch size of 200 send 200, 200, and then 50 at the
					// final flush below.
					if (rowCount == batchSize)
					{
						body.Rb("</" + elementName + ">");
						this.requestSettings.FZ("soapbody", body.ToString());
						this.ExecuteOperation(operation, listener);
						body.H(0);
						rowCount = 0;
						externalIdWritten = false;
					}
				}
				if (0 < rowCount)
				{
					body.Rb("</" + elementName + ">");
					this.requestSettings.FZ("soapbody", body.ToString());
					this.ExecuteOperation(operation, listener);
				}
			}
		}
		/// <summary>
		/// Appends one sObjects element with xsi:type set to the object name. The loop reads
		/// mapper.X, relationParts, resolvedNames and bjk at the same index as mapper.F. Columns
		/// with neither a field nor a relation part are skipped, and so is the externalidcolumn
		/// column.
		/// </summary>
		private static void WriteSObject(SqlBuilder body, SqlBuilder nullFields, string objectName, RowSource rows, OperationKind operationKind, ColumnMapper mapper, bool idAsExternalId)
		{
			// nullFields is shared across rows, so it is reset here before this row's columns are
			// collected.
			nullFields.H(0);
			body.Rb("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + objectName + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");
			int index;
			for (index = 0; index < mapper.F.Length; index++) {
				FieldDescriptor2 field = mapper.X[index];
				if ((field == null && mapper.relationParts[index] == null) || mapper.resolvedNames[index].Equals("externalidcolumn"))
				{
					continue;
				}
				// Any read-only column stops the whole request with a 500 error naming the column.
				if (SalesforceDataLoader.IsReadOnlyColumn(field, operationKind))
				{
					throw ErrorMessages.CreateException("500", "The column '{0}' is readonly or not createable.", new object[] { field.A() });
				}
				string value;
				try {
					value = rows.PZ(mapper.bjk[index]);
				}
				catch (Exception ex) {
					throw new SoapFaultException("BulkRowsManager", DataUtils.vg(ex), ex);
				}
				// When DataUtils.sg holds for the value, the column goes to fieldsToNull instead
				// of being written. The exception is an Id column on an upsert whose external id
				// is Id.
				if (DataUtils.sg(value))
				{
					if (operationKind == OperationKind.SQL_UPSERT && idAsExternalId && DataUtils.AM("id", mapper.resolvedNames[index]))
					{ // Skip this column from the Fields to Null element.
						continue;
					}
					nullFields.Rb("<ns:fieldsToNull>").Rb(mapper.resolvedNames[index]).Rb("</ns:fieldsToNull>");
				}
				else if (mapper.relationParts[index] == null && field != null)
				{
					body.Rb("<ns:").Rb(mapper.resolvedNames[index]).Rb(">");
					body.Rb(DataUtils.sF(SalesforceDataLoader.FormatFieldValue(field, value, (ObjectList<string>)null))).Rb("").Rb(mapper.resolvedNames[index]).Rb(">");
				}
				else if (!(mapper.relationParts[index] == null))
				{
					// A relation column is written as a parent element wrapping the child field
					// element, using the two parts stored in relationParts.
					body.Rb("<ns:" + mapper.relationParts[index][0] + "><" + mapper.relationParts[index][1] + ">" + DataUtils.sF(value) + "</" + mapper.relationParts[index][1] + "></ns:" + mapper.relationParts[index][0] + ">");
				}
			}
			// The fieldsToNull entries follow all value elements inside the same sObjects element.
			if (nullFields.X() > 0)
			{
				body.Rb(nullFields.ToString());
			}
			body.Rb("</sObjects>");
		}
		/// <summary>
		/// Writes one row per SOAP result into the client.V table under BulkApiClient.bjm. The
		/// columns are: "True" or "False", error status code, error message, status (or the error
		/// code on failure), "1" or "0", status, and id. Operation names other than the four
		/// checked here leave the status null.
		/// </summary>
		public void ReportRowResults(ResultList results, string operationName)
		{
			BulkApiClient client = ((ConnectionHandle)this.connectionInfo).wb();
			string status = null;
			if (DataUtils.AM("salesforceAddRow", operationName))
			{
				status = "CREATED";
			}
			else if (DataUtils.AM("salesforceUpdateRow", operationName))
			{
				status = "UPDATED";
			}
			else if (DataUtils.AM("salesforceDeleteRow", operationName))
			{
				status = "DELETED";
			}
			int index;
			for (index = 0; index < results.m(); index++) {
				ResultList row = new ResultList();
				ResultRow result = (ResultRow)results.t(index);
				if (DataUtils.AM("salesforceUpsertRow", operationName))
				{
					// For an upsert, the status is chosen per row from "created". When
					// DataUtils.Ar finds no value it defaults to true, so the row is reported as
					// CREATED.
					status = DataUtils.Ar(result.r("created"), true) ? "CREATED" : "UPDATED";
				}
				bool success = DataUtils.Ar(result.r("success"), false);
				string id = result.r("id");
				row.Add((object)(success ? "True" : "False"));
				row.Add((object)result.r("errors_statuscode"));
				row.Add((object)result.r("errors_message"));
				if (success)
				{
					row.Add((object)status);
				}
				else
				{
					row.Add((object)result.r("errors_statuscode"));
				}
				row.Add((object)(success ? "1" : "0"));
				row.Add((object)status);
				row.Add((object)id);
				try {
					client.V(BulkApiClient.bjm, row);
				}
				catch (Exception ex) {
					throw new SoapFaultException("BulkRowsManager", DataUtils.vg(ex), ex);
				}
			}
		}
		/// <summary>
		/// Builds a createMetadata request with one CustomField entry per definition. Field names
		/// whose definitions have the j flag set are collected into editableFields, for use by
		/// BuildUpdateProfileXml.
		/// </summary>
		public string BuildCreateMetadataXml(BatchList<FieldDefinition> fields, string objectName, ObjectList<string> editableFields)
		{
			SqlBuilder builder = new SqlBuilder();
			builder.Rb("<createMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
			BatchEnumerator<FieldDefinition> enumerator = fields.k();
			try {
				while (enumerator.MoveNext()) {
					FieldDefinition field = enumerator.Current;
					builder.Rb("<metadata xsi:type=\"CustomField\">");
					// The field label is lowercased into the full name. When DataUtils.FL reports
					// no __c suffix, "__c" is appended; for example, object Account and label
					// Score give Account.score__c. Otherwise field.q itself is replaced by
					// StringHelper.J(label, 0, label.Length - 3), which changes the caller's
					// definition.
					string fullName = objectName + "." + field.q.ToLower();
					if (!DataUtils.FL(fullName, "__c", false)) {
						fullName += "__c";
					}else {
						string label = field.q;
						field.q = StringHelper.J(label, 0, label.Length - 3);
					}
					if (field.j)
					{
						editableFields.Add(fullName);
					}
					this.WriteCustomFieldXml(fullName, field, builder);
					builder.Rb("</metadata>");
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			builder.Rb("</createMetadata>");
			string xml = builder.ToString();
			return xml;
		}
		/// <summary>
		/// Builds an updateMetadata request for the Admin profile. Each listed field gets a
		/// fieldPermissions block marking it editable and readable, and the field names are
		/// inserted as given.
		/// </summary>
		public string BuildUpdateProfileXml(ObjectList<string> fieldNames)
		{
			SqlBuilder builder = new SqlBuilder();
			string fieldName = null;
			builder.Rb("<updateMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
			builder.Rb("<metadata xsi:type=\"Profile\">");
			builder.Rb("<fullName>Admin</fullName>");
			IFieldEnumerator<string> enumerator = fieldNames.A();
			try {
				while (enumerator.MoveNext()) {
					fieldName = enumerator.Current;
					builder.Rb("<fieldPermissions>");
					builder.Rb("<editable>true</editable>");
					builder.Rb("<field>" + fieldName + "</field>");
					builder.Rb("<readable>true</readable>");
					builder.Rb("</fieldPermissions>");
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			builder.Rb("</metadata>");
			builder.Rb("</updateMetadata>");
			string xml = builder.ToString();
			return xml;
		}
		/// <summary>
		/// Writes the elements of one field in a fixed order: fullName, label, type, an optional
		/// visibleLines, default value, required flag, and then precision and scale or a length.
		/// Definitions with the o flag set are rejected before anything is written.
		/// </summary>
		public void WriteCustomFieldXml(string fullName, FieldDefinition field, SqlBuilder builder)
		{
			if (field.o)
			{
				throw new SoapFaultException("500", "You can not deifine a column as Primary Key for a custom object.Instead you can use the 'Id column autogenerated by Salesforce.");
			}
			string fieldType = "";
			try {
				// Any exception from MapFieldType is rethrown as a 500 SoapFaultException carrying
				// its message.
				fieldType = this.MapFieldType(field);
			}catch (Exception ex) { 
				throw new SoapFaultException("500", DataUtils.vg(ex));
			}
			builder.Rb("<fullName>" + fullName + "</fullName>");
			builder.Rb("<label>" + field.q + "</label>");
			builder.Rb("<type>" + fieldType + "</type>");
			if (DataUtils.AM(fieldType, "LongTextArea"))
			{
				builder.Rb("<visibleLines>10</visibleLines>");
			}
			// A Checkbox field for which DataUtils.sg holds for field.T fails with a 500 error.
			// Other types simply omit defaultValue in that case.
			if (!DataUtils.sg(field.T))
			{
				builder.Rb("<defaultValue>" + field.T + "</defaultValue>");
			}
			else if (DataUtils.AM(fieldType, "Checkbox"))
			{
				throw ErrorMessages.CreateException("500", "Specifying the default value for the boolean custom fields is required by Salesforce. Field: {0}.", new object[] { field.q });
			}
			// The required element is added exactly when the j flag is false, the same flag that
			// keeps a field out of editableFields.
			if (!field.j)
			{
				builder.Rb("<required>true</required>");
			}
			if (field.o)
			{
				builder.Rb("<externalId>true</externalId>");
			}
			// For Number fields, if DataUtils.sg holds for field.O, precision 18 and scale 0 are
			// written; otherwise field.O and field.h are written.
			if (fieldType.Equals("Number"))
			{
				string precision = DataUtils.sg(field.O) ? "18" : field.O;
				string scale = DataUtils.sg(field.O) ? "0" : field.h;
				builder.Rb("<precision>" + precision + "</precision>");
				builder.Rb("<scale>" + scale + "</scale>");
			}else {
				// For other types, field.O becomes the length when it is set. Otherwise a type
				// that DataUtils.AM matches to "text" gets 255.
				if (!DataUtils.sg(field.O))
				{
					builder.Rb("<length>" + field.O + "</length>");
				}else if (DataUtils.AM(fieldType, "text")) {
					builder.Rb("<length>255</length>");
				}
			}
		}
		/// <summary>
		/// Maps a definition's type name to a metadata type. longtext and clob map to LongTextArea,
		/// and when no length was given (DataUtils.Ae returns -1) field.O is set to 131072 on the
		/// caller's object. Other names go through the DataTypeNames.L code.
		/// </summary>
		public string MapFieldType(FieldDefinition field)
		{
			string dataType = field.c;
			int length = DataUtils.Ae(field.O, -1);
			if (DataUtils.AM(dataType, "longtext") || DataUtils.AM(dataType, "clob"))
			{
				if (length == -1)
				{
					field.O = "131072";
				}
				return "LongTextArea";
			}
			int typeCode = DataTypeNames.L(dataType);
			switch (typeCode) {
				case 3: {
						return "Checkbox";
					}
				case 5: {
						return "Date";
					}
				case 6: {
						return "DateTime";
					}
				case 17: {
						return "Time";
					}
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 14:
				case 15:
				case 21: {
						return "Number";
					}
				// Code 16 becomes LongTextArea only when the length is over 255. For example, 4000
				// gives LongTextArea, while 100 or no length (-1) gives Text.
				case 16: {
						if (length > 255)
						{
							return "LongTextArea";
						}
						return "Text";
					}
			}
			// Codes not listed above fall back to Text.
			return "Text";
		}
		/// <summary>
		/// Copies requestSettings into a new settings row through DataUtils.hv, then adds the job
		/// id, the batch data under "aggregate", the content type, the temp directory and the
		/// logging id. The batch is created through serviceContext.Fo, and RR, Rx and RT are called
		/// with the batch size, 1 and the Timeout setting (default 60). RY(0) is called only for
		/// parallel mode.
		/// </summary>
		private BulkBatch CreateBatch(string jobId, string data, string contentType, string tempDirectory, int batchSize, string loggingBatchId, bool parallel)
		{
			IResultRow settings = this.serviceContext.xN();
			DataUtils.hv(this.requestSettings, settings, true);
			settings.FZ("id", jobId);
			settings.FZ("aggregate", data);
			settings.FZ("contenttype", contentType);
			settings.FZ("temporarydirectory", tempDirectory);
			settings.FZ("loggingbatchid", loggingBatchId);
			int timeout = DataUtils.Ae(this.requestSettings.RP("Timeout"), 60);
			BulkBatch batch = this.serviceContext.Fo(new CreateBatchOperation(this.attachmentPaths), settings);
			batch.RR(batchSize);
			batch.Rx(1);
			batch.RT(timeout);
			if (parallel)
			{
				batch.RY(0);
			}
			return batch;
		}
		/// <summary>
		/// Stores the job settings in requestSettings, with the object and external id names
		/// resolved through the display-name helpers and ReuseJob set to true. It then runs
		/// CreateJobOperation and returns the id from the first result row. The concurrency mode is
		/// Serial only when BulkAPIConcurrencyMode is "serial" in any letter case.
		/// </summary>
		private string CreateJob(ConnectionSettings settings, IBulkResultListener listener, string tableName, string action, string contentType, string externalIdColumn)
		{
			string concurrencyMode = "Parallel";
			if ((!DataUtils.sg(settings.wP("BulkAPIConcurrencyMode"))) && "serial".Equals(settings.wP("BulkAPIConcurrencyMode").ToLower()))
			{
				concurrencyMode = "Serial";
			}
			this.requestSettings.FZ("ObjectName", SalesforceDataLoader.ResolveObjectName(this.useDisplayOrStrippedNames, this.connectionInfo, tableName));
			this.requestSettings.FZ("Action", action);
			this.requestSettings.FZ("ConcurrencyMode", concurrencyMode);
			this.requestSettings.FZ("ContentType", contentType);
			this.requestSettings.FZ("ExternalIdColumn", SalesforceDataLoader.ResolveFieldName(this.useDisplayOrStrippedNames, this.connectionInfo, tableName, externalIdColumn));
			this.requestSettings.FZ("ReuseJob", "true");
			this.ResultRows.Clear();
			this.ExecuteOperation(new CreateJobOperation(), listener);
			// An empty result list means the operation produced no job, and the whole bulk run
			// stops here.
			if (this.ResultRows.m() == 0)
			{
				throw new ServiceException("Unable to create a job for the batch!");
			}
			string jobId = ((ResultRow)this.ResultRows.A(0)).r("id");
			return jobId;
		}
		/// <summary>
		/// Loops until one pending batch's RY(10) returns true. It then stores that batch's id at
		/// the same index in batchIds, sets its slot to null, calls xv on it, and returns. Each
		/// call therefore retires exactly one batch, and null slots are skipped.
		/// </summary>
		private void WaitForCompletedBatch(ObjectList<BulkBatch> batches, ObjectList<string> batchIds)
		{
			while (true) {
				for (int index = 0; index < batches.NF(); index++) {
					BulkBatch batch = batches.FT(index);
					if (batch == null)
					{
						continue;
					}
					if (batch.RY(10))
					{
						IResultRow batchInfo = batch.xQ();
						batchIds.C(index, batchInfo.RP("id"));
						batches.C(index, (BulkBatch)null);
						batch.xv();
						return;
					}
				}
			}
		}
		/// <summary>
		/// Adds a batchid, jobid and TableName row to Info#TEMP. When keepResultInfo is set, it
		/// also writes a summary row to the bjm table with "true", three nulls, the row count as
		/// text, the batch and job ids, the table name, and a null.
		/// </summary>
		private void RecordBatchInfo(string batchId, int rowCount, string jobId, string tableName, BulkApiClient client, bool keepResultInfo)
		{
			try {
				IResultRow info = this.serviceContext.xN();
				info.FZ("batchid", batchId);
				info.FZ("jobid", jobId);
				info.FZ("TableName", tableName);
				client.O("Info#TEMP", info);
				if (keepResultInfo) {
					ResultList row = new ResultList();
					row.Add((object)"true");
					row.Add((object)null);
					row.Add((object)null);
					row.Add((object)null);
					row.Add((object)(string.Concat(new object[] { rowCount })));
					row.Add((object)batchId);
					row.Add((object)jobId);
					row.Add((object)tableName);
					row.Add((object)null);
					client.V(BulkApiClient.bjm, row);
				}
			}
			catch (SoapFaultException) {
				throw;
			}
			catch (Exception ex) {
				throw new SoapFaultException("Salesforce", DataUtils.vg(ex), ex);
			}
		}
		/// <summary>
		/// For each batch id in order, records the batch in Info#TEMP and fetches its results with
		/// GetBatchResultsAction. It counts results whose success value matches "true" and returns
		/// that count. The caller passes the format ("XML" or "CSV") as contentType.
		/// </summary>
		private int CollectBatchResults(ObjectList<string> batchIds, string jobId, string contentType, string tableName, BulkApiClient client, bool keepResultInfo)
		{
			int successCount = 0;
			IFieldEnumerator<string> enumerator = batchIds.A();
			try {
				while (enumerator.MoveNext()) {
					string batchId = enumerator.Current;
					IResultRow info = this.serviceContext.xN();
					info.FZ("batchid", batchId);
					info.FZ("jobid", jobId);
					info.FZ("TableName", tableName);
					client.O("Info#TEMP", info);
					this.requestSettings.FZ("jobid", jobId);
					this.requestSettings.FZ("batchid", batchId);
					this.requestSettings.FZ("contenttype", contentType);
					IResultRow[] results = this.serviceContext.FP(new GetBatchResultsAction(), this.requestSettings);
					foreach (IResultRow result in results) {
						ResultList row = new ResultList();
						bool success = DataUtils.AM(result.RP("success"), "true");
						if (success)
						{
							++successCount;
						}
						if (keepResultInfo)
						{
							row.Add((object)(success ? "true" : "false"));
							row.Add((object)(success ? "1" : "0"));
							row.Add((object)DataUtils.AL(result.RP("errors_statuscode"), result.RP("errors_message")));
							row.Add((object)result.RP("errors_message"));
							row.Add((object)(success ? "1" : "0"));
							row.Add((object)batchId);
							row.Add((object)jobId);
							row.Add((object)tableName);
							row.Add((object)result.RP("id"));
							// The extra id value matches the additional Id column that
							// ExecuteBulkOperation adds to the result schema when display names
							// are used.
							if (this.useDisplayNames)
							{
								row.Add((object)result.RP("id"));
							}
							client.V(BulkApiClient.bjm, row);
						}
					}
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			int total = successCount;
			return total;
		}
		/// <summary>
		/// Returns false for a null field. Returns true when bO() holds without bR(), or when an
		/// insert meets a field whose iscreateable attribute DataUtils.Ar reads as false; a missing
		/// attribute defaults to true.
		/// </summary>
		public static bool IsReadOnlyColumn(FieldDescriptor2 field, OperationKind operationKind)
		{
			bool readOnly = field != null && (field.bO() && !field.bR() || (operationKind == OperationKind.SQL_WRITE && !DataUtils.Ar(field.Il("iscreateable"), true)));
			return readOnly;
		}
		/// <summary>
		/// Runs a new BulkUploadOperation through serviceContext.Du only when IsBulkCompatible
		/// accepts the context, and returns that check's result.
		/// </summary>
		protected internal bool RefreshSessionIfNeeded()
		{
			bool compatible = BulkUploadOperation.IsBulkCompatible(this.serviceContext);
			bool result;
			if (compatible)
			{
				this.serviceContext.Du(new BulkUploadOperation());
			}
			result = compatible;
			return result;
		}
		/// <summary>
		/// Streams the temporary table into Bulk API batches and returns true once a DML target is
		/// found. A job is created when the first batch is ready, at most maxThreads batches are in
		/// flight at once, and the method waits for all of them. It then either records batch info
		/// or, when WaitForBulkResults is set, polls the job and collects per-row results.
		/// </summary>
		protected internal bool ExecuteBulkOperation(IBulkResultListener listener)
		{
			bool handled = false;
			string queryText = this.queryDefinition.y();
			string action = "";
			OperationKind operationKind = this.GetOperationKind();
			string tableName = this.GetTargetObjectName();
			// This is the same guard as in TryRunDml. A local-mode query or one where DataUtils.sg
			// holds for the table name returns false with nothing sent.
			if (operationKind != OperationKind.SQL_LOCAL_MODE && (!DataUtils.sg(tableName)))
			{
				if (operationKind == OperationKind.SQL_WRITE)
				{
					action = "insert";
					// As in TryRunDml, an insert whose text contains the [externalidcolumn] marker
					// is sent as an upsert.
					if (queryText.ToLower().Contains("[externalidcolumn]"))
					{
						action = "upsert";
					}
				}
				else if (operationKind == OperationKind.SQL_UPDATE)
				{
					action = "update";
				}
				else if (operationKind == OperationKind.SQL_DELETE)
				{
					action = "delete";
				}
				else if (operationKind == OperationKind.SQL_UPSERT)
				{
					action = "upsert";
				}
				ConnectionSettings settings = (ConnectionSettings)this.serviceContext.DZ("connection");
				BulkApiClient client = ((ConnectionHandle)this.connectionInfo).wb();
				bool keepResultInfo;
				try {
					// keepResultInfo decides two things: whether per-batch or per-row result rows
					// are written, and whether @affectedrows is skipped at the end.
					keepResultInfo = client.n("LastResultInfo");
				}
				catch (Exception ex) {
					throw new SoapFaultException("Salesforce", DataUtils.vg(ex), ex);
				}
				// The default is 10000 rows per batch. Only DataUtils.uF values from 1 to 9999
				// override it; for example, 2500 gives 2500, while 20000 keeps 10000.
				int batchSize = 10000;
				if ((!DataUtils.sg(settings.wP("batchsize"))) && 0 < DataUtils.uF(settings.wP("batchsize")) && DataUtils.uF(settings.wP("batchsize")) < 10000) {
					batchSize = DataUtils.uF(settings.wP("batchsize"));
				}
				handled = true;
				string objectName = this.queryDefinition.d().B();
				FieldTable fieldTable = QueryMetadata.z(this.connectionInfo, objectName);
				string externalIdColumn = "";
				// For an upsert this is only a placeholder. The first row's externalidcolumn value
				// replaces it before CreateJob runs at the first flush.
				if (action.Equals("upsert")) {
					externalIdColumn = "id";
				}
				RowSource rows = null;
				try {
					rows = client.U(EventEntity.O(tableName).X());
				}
				catch (Exception ex) {
					throw new SoapFaultException("", FWF.r(ex));
				}
				ColumnMapper mapper = new ColumnMapper(rows, this.queryDefinition, settings);
				SqlBuilder body = new SqlBuilder();
				// ZIP_XML is the default. BulkAPIContentType is compared in lowercase against xml,
				// zip_xml, csv and zip_csv, and any other value keeps the default.
				string contentType = "ZIP_XML";
				string format = "XML";
				if (!DataUtils.sg(settings.wP("BulkAPIContentType")))
				{
					if (settings.wP("BulkAPIContentType").ToLower().Equals("xml") )
					{
						contentType = "XML";
						format = "XML";
					}
					else if (settings.wP("BulkAPIContentType").ToLower().Equals("zip_xml"))
					{
						contentType = "ZIP_XML";
						format = "XML";
					}else if (settings.wP("BulkAPIContentType").ToLower().Equals("csv")) {
						contentType = "CSV";
						format = "CSV";
					}else if (settings.wP("BulkAPIContentType").ToLower().Equals("zip_csv")) {
						contentType = "ZIP_CSV";
						format = "CSV";
					}
				}
				bool waitForResults = DataUtils.Ar(this.requestSettings.RP("WaitForBulkResults"), false);
				// IgnoreEmptyValue changes how null and #N/A values are written in the row loop
				// below.
				bool ignoreEmptyValues = DataUtils.AM(this.requestSettings.RP("EmptyValueBehavior"), "IgnoreEmptyValue");
				SqlBuilder csvHeader = new SqlBuilder();
				// The CSV header is built once. Unmapped columns are checked by ValidateColumn and
				// left out, pseudo-columns are left out, read-only columns stop the run, and
				// commas go only between names that are written.
				if (format.Equals("CSV"))
				{
					for (int column = 0; column < mapper.F.Length; column++) {
						FieldDescriptor2 headerField = mapper.X[column];
						if ((headerField == null && mapper.relationParts[column] == null)) {
							SalesforceDataLoader.ValidateColumn(objectName, fieldTable, mapper.F[column]);
						}else {
							if (headerField != null && DataUtils.Ar(headerField.Il("ispseudocolumn"), false)) {
								continue;
							}
							if (SalesforceDataLoader.IsReadOnlyColumn(headerField, operationKind))
							{
								throw ErrorMessages.CreateException("500", "The column '{0}' is readonly or not createable.", new object[] { headerField.A() });
							}
							if (column > 0 && csvHeader.X() > 0)
							{
								csvHeader.Rb(",");
							}
							csvHeader.Rb(SalesforceDataLoader.GetColumnHeader(this.useDisplayOrStrippedNames, headerField, mapper.resolvedNames[column]));
						}
					}
					body.Rb(csvHeader);
					body.Rb("\r\n");
				}
				this.ResultRows.Clear();
				string tempDirectory = settings.wP("temporarydirectory");
				string jobId = null;
				// These three lists are indexed by batch number in submission order. batchIds
				// holds null until WaitForCompletedBatch fills it in, processedIndex is the next
				// batch whose info is still to be recorded, and activeBatches counts batches not
				// yet seen as complete.
				ObjectList<BulkBatch> pendingBatches = new ObjectList<BulkBatch>();
				ObjectList<string> batchIds = new ObjectList<string>();
				ObjectList<int> batchRowCounts = new ObjectList<int>();
				int totalRows = 0;
				int batchCount = 0;
				string batchLogPrefix = settings.wP("_userconnection") + ":batch-";
				int processedIndex = 0;
				int activeBatches = 0;
				int maxThreads = DataUtils.Ae(settings.wP("MaxThreads"), 5);
				// Serial mode also forces maxThreads to 1, so each batch must finish before the
				// next is submitted.
				bool parallel = true;
				if ((!DataUtils.sg(settings.wP("BulkAPIConcurrencyMode"))) && "serial".Equals(settings.wP("BulkAPIConcurrencyMode").ToLower()))
				{
					parallel = false;
					maxThreads = 1;
				}
				FieldDescriptor2[] infoColumns = new FieldDescriptor2[3];
				infoColumns[0] = new FieldDescriptor2("BatchId", 16, 30);
				infoColumns[1] = new FieldDescriptor2("JobId", 16, 30);
				infoColumns[2] = new FieldDescriptor2("TableName", 16, 255);
				// Info#TEMP is dropped and rebuilt before any batch, so it only holds rows from
				// this run.
				SalesforceDataLoader.RecreateTable("Info#TEMP", infoColumns, client);
				// When rows.aE() is not above 0, no job or batch is created, and the end of the
				// method still runs with a total of 0 rows.
				if (rows.aE() > 0) {
					int rowsInBatch = 0;
					if (format.Equals("XML"))
					{
						body.Rb(("<?xml version=\"1.0\" encoding=\"UTF-8\"?><sObjects") +
							(" xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"" + 
								" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">"));
					}
					// csvValueWritten controls comma placement within a CSV row and is reset per
					// row. flushedLength records body.X() right after a flush rewrites the header,
					// so the final batch is sent only if rows were added since then. Its start
					// value of -1 ensures a final batch when no flush has happened.
					bool csvValueWritten = false;
					int flushedLength = -1;
					while (rows.aS()) {
						++rowsInBatch;
						if (format.Equals("XML"))
						{
							body.Rb("<sObject>");
						}
						for (int column = 0; column < mapper.F.Length; column++) {
							// For an upsert, the externalidcolumn column is never written into the
							// data. While the placeholder "id" is still in place, the row's value
							// for that column replaces it.
							if ((operationKind == OperationKind.SQL_UPSERT) && (mapper.resolvedNames[column] != null) && mapper.resolvedNames[column].ToLower().Equals("externalidcolumn"))
							{
								if (externalIdColumn.Equals("id"))
								{
									externalIdColumn = rows.PZ(rows.Pv("externalidcolumn"));
								}
								continue;
							}
							FieldDescriptor2 field = mapper.X[column];
							// Unmapped columns are only checked by ValidateColumn and produce no
							// output.
							if ((field == null && mapper.relationParts[column] == null))  {
									SalesforceDataLoader.ValidateColumn(objectName, fieldTable, mapper.F[column]);
									continue;
							}else {
								if (SalesforceDataLoader.IsReadOnlyColumn(field, operationKind))
								{
									throw ErrorMessages.CreateException("500", "The column '{0}' is readonly or not createable.", new object[] { field.A() });
								}
								string value = null;
								try {
									value = (string)rows.PZ(mapper.bjk[column]);
								}
								catch (Exception ex) {
									throw new SoapFaultException("BulkRowsManager", DataUtils.vg(ex), ex);
								}
								// With a ZIP content type, binary values are added to
								// attachmentPaths and replaced by # references. When DataUtils.sg
								// holds for a value, it becomes null instead.
								if (!DataUtils.sg(value)) {
										value = ((contentType.Contains("ZIP") ? SalesforceDataLoader.FormatFieldValue(field, value, this.attachmentPaths) : SalesforceDataLoader.FormatFieldValue(field, value, (ObjectList<string>)null)));
								}else {
									value = null;
								}
								if (value == null && mapper.relationParts[column] != null && field == null)  {
									if (format.Equals("CSV"))
									{
										body.Rb(",");
										continue;
									}
									continue;
								}
								else if (value == null && (!field.bF()) && field.H() == 3)  {
									if (format.Equals("CSV"))
									{
										body.Rb(",");
									}
									continue;
								}else {
									// With IgnoreEmptyValue, a null value becomes "" and a literal
									// "#N/A" becomes null. Below, null is written as xsi:nil in
									// XML or as #N/A in CSV.
									if (ignoreEmptyValues && DataUtils.AM(value, "#N/A")) {
											value = null;
									}else if (ignoreEmptyValues && value == null) {
										value = "";
									}
									if (format.Equals("XML"))
									{
										if (value == null) {
											body.Rb("<").Rb(mapper.resolvedNames[column]).Rb(" xsi:nil=\"true\"/>");
										}else if (!DataUtils.sg(value)) {
											if (!(mapper.relationParts[column] == null)) {
												// A relation column is written as a nested sObject
												// under the relationship name, with the value inside
												// the child field element.
												body.Rb("<").Rb(mapper.relationParts[column][0]).Rb("><sObject><").Rb(mapper.relationParts[column][1]);
												body.Rb(">").Rb(DataUtils.sF(value)).Rb("</").Rb(mapper.relationParts[column][1]).Rb("></sObject></");
												body.Rb(mapper.relationParts[column][0]).Rb(">");
											}else {
												string columnName = mapper.resolvedNames[column];
												body.Rb("<").Rb(columnName).Rb(">").Rb(DataUtils.sF(value)).Rb("</").Rb(columnName).Rb(">");
											}
										}
									}else if (format.Equals("CSV")) {
										if (column > 0 && csvValueWritten)
										{
											body.Rb(",");
										}
										if (value == null)
										{
											body.Rb("#N/A");
										}else if (!DataUtils.sg(value)) {
											// CSV values go through DataUtils.hN with a comma
											// before being written.
											body.Rb(DataUtils.hN(value, ",", false));
										}
										csvValueWritten = true;
									}
								}
							}
						}
						if (format.Equals("XML"))
						{
							body.Rb("</sObject>");
						}else {
							csvValueWritten = false;
							body.Rb("\r\n");
						}
						// Flushes a full batch: closes the XML root and creates the job on the
						// first flush. If maxThreads batches are already running, it retires one
						// first. Then it submits the batch and restarts the body with the XML
						// header or CSV header.
						if (rowsInBatch == batchSize)
						{
							if (format.Equals("XML"))
							{
								body.Rb("</sObjects>");
							}
							if (jobId == null)
							{
								jobId = this.CreateJob(settings, listener, objectName, action, contentType, externalIdColumn);
							}
							if (activeBatches == maxThreads)
							{
								this.WaitForCompletedBatch(pendingBatches, batchIds);
								--activeBatches;
								// Records batch info in submission order only. For example, if
								// batches 1 and 3 have finished but 2 has not, only batch 1 is
								// recorded until 2 completes. None of this happens when
								// WaitForBulkResults is set.
								while (!waitForResults && processedIndex < batchCount && ((string)batchIds.FT(processedIndex) != null))
								{
									string completedBatchId = (string)batchIds.FT(processedIndex);
									this.RecordBatchInfo(completedBatchId, ((int)batchRowCounts.FT(processedIndex)), jobId, objectName, client, keepResultInfo);
									batchIds.C(processedIndex, (string)null);
									++processedIndex;
								}
							}
							++batchCount;
							// The logging id is the _userconnection property followed by ":batch-"
							// and the batch number, so the third batch ends in ":batch-3".
							BulkBatch batch = this.CreateBatch(jobId, body.ToString(), contentType, tempDirectory, batchSize, (batchLogPrefix + batchCount), parallel);
							pendingBatches.Add(batch);
							batchIds.Add(null);
							batchRowCounts.Add(rowsInBatch);
							totalRows += rowsInBatch;
							++activeBatches;
							body.H(0);
							if (format.Equals("XML"))
							{
								body.Rb(("<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
									 + "<sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\" "
									 + "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">"));
								flushedLength = body.X();
							}else if (format.Equals("CSV")) {
								body.Rb(csvHeader).Rb("\n");
								flushedLength = body.X();
							}
							rowsInBatch = 0;
						}
					}
					// Sends the rows left after the last full batch, using the same job creation
					// and throttling steps as above. For example, 25000 rows with a batch size of
					// 10000 send two full batches here in the loop and a final one of 5000;
					// exactly 20000 rows send no final batch.
					if (flushedLength < body.X())
					{
						if (format.Equals("XML"))
						{
							body.Rb("</sObjects>");
						}
						if (jobId == null)
						{
							jobId = this.CreateJob(settings, listener, objectName, action, contentType, externalIdColumn);
						}
						if (activeBatches == maxThreads)
						{
							this.WaitForCompletedBatch(pendingBatches, batchIds);
							--activeBatches;
							while (!waitForResults && processedIndex < batchCount && ((string)batchIds.FT(processedIndex) != null))
							{
								string completedBatchId = (string)batchIds.FT(processedIndex);
								this.RecordBatchInfo(completedBatchId, ((int)batchRowCounts.FT(processedIndex)), jobId, objectName, client, keepResultInfo);
								batchIds.C(processedIndex, (string)null);
								++processedIndex;
							}
						}
						++batchCount;
						BulkBatch lastBatch = this.CreateBatch(jobId, body.ToString(), contentType, tempDirectory, batchSize, (batchLogPrefix + batchCount), parallel);
						pendingBatches.Add(lastBatch);
						batchIds.Add(null);
						batchRowCounts.Add(rowsInBatch);
						totalRows += rowsInBatch;
						++activeBatches;
					}
				}
				// Waits for every submitted batch to complete. On the first SoapFaultException
				// containing InvalidJobState where a cached job exists under the job key, the key
				// is passed to FE, jobRetried is set, and the whole method runs again from the
				// start.
				while (activeBatches > 0) {
					try {
						this.WaitForCompletedBatch(pendingBatches, batchIds);
					}catch (SoapFaultException ex) {
						if (!this.jobRetried && DataUtils.vg(ex).Contains("InvalidJobState"))
						{
							string jobKey = BulkJobInfo.BuildJobKey(action, objectName, externalIdColumn, DataUtils.AL(this.connectionInfo.wP("BulkAPIConcurrencyMode"), "Parallel"), contentType);
							if (((ConnectionHandle)settings).Gw().Fj(jobKey) != null)
							{ // Try again to create a batch because the job is closed.
								((ConnectionHandle)settings).Gw().FE(jobKey);
								this.ResultRows.Clear();
								this.jobRetried = true;
								return this.ExecuteBulkOperation(listener);
							}
						}
						throw;
					}
					--activeBatches;
				}
				// Without WaitForBulkResults, info for the remaining batches is recorded in order.
				// @affectedrows is then set to the number of rows submitted, but only when
				// keepResultInfo is false.
				if (!waitForResults)
				{
					try {
						while (processedIndex < batchIds.NF()) {
							string completedBatchId = (string)batchIds.FT(processedIndex);
							this.RecordBatchInfo(completedBatchId, ((int)batchRowCounts.FT(processedIndex)), jobId, objectName, client, keepResultInfo);
							batchIds.C(processedIndex, (string)null);
							++processedIndex;
						}
					}
					catch (Exception ex) {
						throw new SoapFaultException("Salesforce", DataUtils.vg(ex), ex);
					}
					this.ResultRows.Clear();
					if (!keepResultInfo)
					{
						this.serviceContext.Fj("@affectedrows", string.Concat(new object[] { totalRows }));
						this.serviceContext.xI();
					}
				}else {
					// Polls every BulkPollingInterval (default 500, passed to WaitSeconds) until
					// each submitted batch id reports Completed, Failed or Not Processed. Ids
					// returned for batches not submitted by this run are ignored.
					int pollingInterval = DataUtils.Ae(settings.wP("BulkPollingInterval"), 500);
					LookupMap<string, string> pendingIds = new LookupMap<string, string>();
					IFieldEnumerator<string> idEnumerator = batchIds.A();
					try {
						while (idEnumerator.MoveNext()) {
							string pendingId = idEnumerator.Current;
							pendingIds.aS(pendingId, pendingId);
						}
					}
					finally {
						if (idEnumerator != null) {
							((IDisposable)idEnumerator).Dispose();
						}
					}
					this.requestSettings.FZ("jobid", jobId);
					while (pendingIds.q() > 0) {
						this.WaitSeconds(pollingInterval); // The wait to check for results.
						IResultRow[] batchInfos = this.serviceContext.FP(new GetJobBatchIdsAction(), this.requestSettings);
						foreach (IResultRow batchInfo in batchInfos)
						{
							string batchId = batchInfo.RP("id");
							if ((!pendingIds.ContainsKey(batchId)))
							{
								continue;
							}
							string state = batchInfo.RP("state");
							bool finished = state.Equals("Completed") || state.Equals("Failed") || state.Equals("Not Processed");
							if (finished)
							{
								pendingIds.p(batchId);
							}
						}
					}
					try {
						// With display names, an Id column named by FindIdColumnName is added to
						// the result schema before CollectBatchResults writes its rows.
						if (this.useDisplayNames)
						{
							ObjectList<FieldDescriptor2> resultColumns = client.X();
							string idColumnName = SalesforceDataLoader.FindIdColumnName(this.useDisplayNames, (ConnectionHandle)this.connectionInfo, this.queryDefinition.d().B());
							resultColumns.Add(new FieldDescriptor2(idColumnName, 16, 255));
							ColumnSchema schema = client.A();
							schema.q(resultColumns.d(typeof(FieldDescriptor2)));
						}
						// In this mode, the affected row count is the number of successful
						// results, not the number of rows submitted.
						totalRows = this.CollectBatchResults(batchIds, jobId, format, objectName, client, keepResultInfo);
					}catch (Exception ex) {
						throw new SoapFaultException("Salesforce", DataUtils.vg(ex), ex);
					}
					this.ResultRows.Clear();
					if (!keepResultInfo)
					{
						this.serviceContext.Fj("@affectedrows", ("" + totalRows));
						this.serviceContext.xI();
					}
				}
			}
			bool result = handled;
			return result;
		}
		/// <summary>
		/// Calls client.OO and then client.H for the table, in that order. A failure in either step
		/// becomes a SoapFaultException carrying FWF.r's message.
		/// </summary>
		protected internal static void RecreateTable(string tableName, FieldDescriptor2[] columns, BulkApiClient client)
		{
			try {
				client.OO(tableName);
			}
			catch (Exception ex) {
				throw new SoapFaultException("", FWF.r(ex));
			}
			try {
				client.H(tableName, columns);
			}
			catch (Exception ex) {
				throw new SoapFaultException("", FWF.r(ex));
			}
		}
		/// <summary>
		/// Checks the insert, delete, update and upsert parts of the query in that order, and the
		/// first one with a target wins. With none, the result is SQL_LOCAL_MODE.
		/// GetTargetObjectName uses the same order, so the two always refer to the same part.
		/// </summary>
		protected internal OperationKind GetOperationKind()
		{
			OperationKind kind = OperationKind.SQL_LOCAL_MODE;
			if (this.queryDefinition.dG() != null && this.queryDefinition.dG().k() != null)
			{
				kind = OperationKind.SQL_WRITE;
			}else if (this.queryDefinition.dK() != null && this.queryDefinition.dK().p() != null) {
				kind = OperationKind.SQL_DELETE;
			}else if (this.queryDefinition.dl() != null && this.queryDefinition.dl().V() != null) {
				kind = OperationKind.SQL_UPDATE;
			}else if (this.queryDefinition.dx() != null && this.queryDefinition.dx().k() != null)
			{
				kind = OperationKind.SQL_UPSERT;
			}
			OperationKind result = kind;
			return result;
		}
		protected internal string GetTargetObjectName()
		{
			string name = null;
			if (this.queryDefinition.dG() != null && this.queryDefinition.dG().k() != null)
			{
				name = ((ObjectReference)this.queryDefinition.dG().k()).B();
			}else if (this.queryDefinition.dK() != null && this.queryDefinition.dK().p() != null) {
				name = ((ObjectReference)this.queryDefinition.dK().p()).B();
			}else if (this.queryDefinition.dl() != null && this.queryDefinition.dl().V() != null) {
				name = ((ObjectReference)this.queryDefinition.dl().V()).B();
			}else if (this.queryDefinition.dx() != null && this.queryDefinition.dx().k() != null)
			{
				name = ((ObjectReference)this.queryDefinition.dx().k()).B();
			}
			string result = name;
			return result;
		}
		protected internal string GetConnectionObjectName()
		{
			string name = this.connectionInfo.wP("connectionobject");
			return name;
		}
		/// <summary>
		/// Rewrites a value for its field type: code 6 through DateFormatter with an empty pattern,
		/// code 5 as yyyy-MM-dd, and code 17 through FormatTimeValue. A null field leaves the value
		/// unchanged. Binary fields are rewritten only when an attachments list is supplied.
		/// </summary>
		public static string FormatFieldValue(FieldDescriptor2 field, string value, ObjectList<string> attachments)
		{
			if (field != null)
			{
				int typeCode = field.H();
				if (typeCode == 6)
				{
					DateFormatter formatter = DateFormatter.t((object)value, false, true);
					value = formatter.jc("");
				}else if (typeCode == 5) {
					DateFormatter formatter = DateFormatter.t((object)value, false, true);
					value = formatter.jc("yyyy-MM-dd");
				}else if (typeCode == 17) {
					value = SalesforceDataLoader.FormatTimeValue(value);
				}else if (attachments != null && field.Il("int_dstype").Equals("xsd:base64Binary")) {
					// When DataUtils.uL accepts the value, it is listed as an attachment and
					// replaced by # plus the part after the last separator. For example,
					// C:/files/logo.png is normalized to C:\files\logo.png and becomes #logo.png.
					if (DataUtils.uL(value)) {
						attachments.Add(value);
						string normalizedPath = value.Replace("/", "\\");
						value = ("#" 
							 + normalizedPath.Substring(normalizedPath.LastIndexOf("\\") + 1));
					}else {
						// Otherwise the value is stored inline as "requestN.txt||value", with N
						// being the list size before adding. With two earlier entries, this gives
						// request2.txt and the value #request2.txt.
						DataUtils.LH(value);
						string requestName = ("request" + attachments.NF()) + ".txt";
						attachments.Add((requestName + ("||" + value)));
						value = "#" + requestName;
					}
				}
			}
			string result = value;
			return result;
		}
		/// <summary>
		/// Formats the parsed time with the pattern HH:mm:ss.fff and appends Z when time.gZ() is
		/// false.
		/// </summary>
		public static string FormatTimeValue(string value)
		{
			WU.be format = WU.X();
			format.X = "HH:mm:ss.fff";
			WU time = WU.C(value);
			string text = time.jZ(format);
			if (!time.gZ())
			{
				text += "Z";
			}
			string result = text;
			return result;
		}
		/// <summary>
		/// Returns true only when s(), its Mw() and a positive Mw().L() are all present.
		/// </summary>
		protected internal bool HasWhereClause()
		{
			bool hasWhere = false;
			if (!(this.queryDefinition.s() == null) && !(this.queryDefinition.s().Mw() == null)
				&& 0 < this.queryDefinition.s().Mw().L())
			{
				hasWhere = true;
			}
			bool result = hasWhere;
			return result;
		}
		/// <summary>
		/// Falls back to the "OTHER:" prefixed attribute only when the plain attribute is null.
		/// </summary>
		public static string GetFieldAttribute(FieldDescriptor2 field, string name)
		{
			string value = field.Il(name);
			if (value == null)
			{
				value = field.Il("OTHER:" + name);
			}
			string result = value;
			return result;
		}
		/// <summary>
		/// Any exception from the rewrite leaves the original query in use.
		/// </summary>
		private OrderSource OptimizeQuery(OrderSource query)
		{
			try {
				return vF.k(query, new KRY().Kx((ConnectionHandle)this.connectionInfo, query));
			}
			catch (Exception) {
				return query;
			}
		}
		/// <summary>
		/// Loops until Clock.m() reaches the start value plus the argument, calling DataUtils.r
		/// with 50 on each pass.
		/// </summary>
		public void WaitSeconds(int milliseconds)
		{
			long deadline = Clock.m() + milliseconds;
			while (Clock.m() < deadline) {
				DataUtils.r(this, 50, true);
			}
		}
		/// <summary>
		/// Returns the name unchanged when DataUtils.sg holds for it. Metadata is looked up only
		/// for display names, for a phantom virtual table when PhantomTables is on, or when
		/// ExposeConceptualEntities is on, and its "internal" attribute is returned when present.
		/// Lookup failures are swallowed and the input name is returned.
		/// </summary>
		public static string ResolveObjectName(bool useDisplayNames, ConnectionSettings settings, string objectName)
		{
			bool phantomTables = DataUtils.AU(settings.wP("PhantomTables"), false);
			if (DataUtils.sg(objectName))
			{
				return objectName;
			}
			try {
				if (useDisplayNames || (phantomTables && PhantomTableProvider.IsVirtualTableName(objectName)) || DataUtils.Ar(settings.wP("ExposeConceptualEntities"), false))
				{
					ObjectMetadata metadata = QueryMetadata.y(settings, objectName, true);
					if (metadata != null && metadata.Il("internal") != null)
					{
						return metadata.Il("internal");
					}
				}
			}
			catch (Exception) {
			}
			return objectName;
		}
		/// <summary>
		/// Without display names, or when the field is not in the table, the name passes through as
		/// given. Otherwise the internal name is returned, falling back through DataUtils.AL to the
		/// input.
		/// </summary>
		public static string ResolveFieldName(bool useDisplayNames, ConnectionSettings settings, string objectName, string fieldName)
		{
			if (useDisplayNames)
			{
				FieldTable table = QueryMetadata.J(settings, (string)null, (string)null, objectName);
				int index = table.L(fieldName, (string)null);
				if (-1 < index)
				{
					return DataUtils.AL(SalesforceDataLoader.GetInternalName(table.p(fieldName)), fieldName);
				}
			}
			return fieldName;
		}
		/// <summary>
		/// Appends "." plus the parent only when the name has no dot and DataUtils.sg rejects the
		/// parent. For example, Name and Account give "Name.Account" before DataUtils.H is applied.
		/// </summary>
		public static string BuildQualifiedName(string name, string parent)
		{
			if (!(name.Contains(".") || DataUtils.sg(parent)))
			{
				name = name + "." + parent;
			}
			string result = DataUtils.H((string)(name));
			return result;
		}
		/// <summary>
		/// Returns the value unchanged unless DataUtils.uD accepts it. Any exception becomes a 500
		/// SoapFaultException.
		/// </summary>
		public static string ResolveQualifiedName(string value, string name, string parent)
		{
			try {
				if (!DataUtils.uD(value))
				{
					return value;
				}
				return DataUtils.B(SalesforceDataLoader.BuildQualifiedName(name, parent), value);
			}
			catch (Exception ex) {
				throw new SoapFaultException("500", DataUtils.vg(ex), ex);
			}
		}
		/// <summary>
		/// Wraps any exception from DataUtils.s as a 500 SoapFaultException.
		/// </summary>
		public static string NormalizeValue(string value)
		{
			try {
				return DataUtils.s(value);
			}
			catch (Exception ex) {
				throw new SoapFaultException("500", DataUtils.vg(ex), ex);
			}
		}
		/// <summary>
		/// With display names, returns the first field whose internal name matches "id"; otherwise,
		/// or when none matches, returns "id". FindIdColumnNameInTable does the same over a table
		/// the caller supplies.
		/// </summary>
		public static string FindIdColumnName(bool useDisplayNames, ConnectionHandle connection, string objectName)
		{
			if (useDisplayNames)
			{
				FieldDescriptor2[] fields = QueryMetadata.z((ConnectionSettings)connection, objectName).p();
				for (int index = 0; index < fields.Length; index++) {
					FieldDescriptor2 field = fields[index];
					if (SalesforceDataLoader.IsIdField(field))
					{
						return field.A();
					}
				}
			}
			return "id";
		}
		public static string FindIdColumnNameInTable(bool useDisplayNames, FieldTable table)
		{
			if (useDisplayNames)
			{
				FieldDescriptor2[] fields = table.p();
				for (int index = 0; index < fields.Length; index++) {
					FieldDescriptor2 field = fields[index];
					if (SalesforceDataLoader.IsIdField(field))
					{
						return field.A();
					}
				}
			}
			return "id";
		}
		public static bool IsIdField(FieldDescriptor2 field)
		{
			bool result = DataUtils.AM(SalesforceDataLoader.GetInternalName(field), "id");
			return result;
		}
		public static bool IsCustomField(FieldDescriptor2 field)
		{
			bool result = DataUtils.Ar(SalesforceDataLoader.GetFieldAttribute(field, "custom"), false);
			return result;
		}
		public static string GetInternalName(FieldDescriptor2 field)
		{
			// The "internal" attribute is preferred, with other:internalname as the DataUtils.AL
			// fallback.
			string result = DataUtils.AL(field.Il("internal"), field.Il("other:internalname"));
			return result;
		}
		public static bool IsFilterable(FieldDescriptor2 field)
		{
			// other:filterable takes precedence, with the plain filterable attribute and then
			// false as the fallback. IsAggregatableWithDefault layers other:aggregate over
			// aggregatable in the same way.
			bool result = DataUtils.Ar(field.Il("other:filterable"), DataUtils.Ar(field.Il("filterable"), false));
			return result;
		}
		public static bool IsAggregatable(FieldDescriptor2 field)
		{
			bool result = SalesforceDataLoader.IsAggregatableWithDefault(field, false);
			return result;
		}
		public static bool IsAggregatableWithDefault(FieldDescriptor2 field, bool defaultValue)
		{
			bool result = DataUtils.Ar(field.Il("other:aggregate"), DataUtils.Ar(field.Il("aggregatable"), defaultValue));
			return result;
		}
		/// <summary>
		/// Works like ResolveFieldName but over a supplied table, and a null table returns the name
		/// unchanged.
		/// </summary>
		public static string ResolveColumnName(bool useDisplayNames, FieldTable table, string columnName)
		{
			if (useDisplayNames && table != null)
			{
				int index = table.L(columnName, (string)null);
				if (-1 < index)
				{
					return DataUtils.AL(SalesforceDataLoader.GetInternalName(table.p(columnName)), columnName);
				}
			}
			return columnName;
		}
		/// <summary>
		/// A field present with display names gives its internal name, falling back to A(). Without
		/// display names it gives A(), and with no field it gives the raw column name.
		/// </summary>
		public static string GetColumnHeader(bool useDisplayNames, FieldDescriptor2 field, string columnName)
		{
			string header;
			if (field != null)
			{
				if (useDisplayNames)
				{
					header = DataUtils.AL(SalesforceDataLoader.GetInternalName(field), field.A());
				}else {
					header = field.A();
				}
			}else {
				header = columnName;
			}
			return header;
		}
		/// <summary>
		/// A null query or a query without a table throws instead of returning null.
		/// </summary>
		public static string GetObjectNameFromQuery(ConnectionHandle connection, OrderSource query, bool useDisplayNames)
		{
			string name;
			if (query != null && query.d() != null)
			{
				name = SalesforceDataLoader.ResolveObjectName(useDisplayNames, (ConnectionSettings)connection, query.d().B());
			}else {
				throw new SoapFaultException("500", "Object name could not be resolved due to missing table input.");
			}
			return name;
		}
		/// <summary>
		/// Uses a case-sensitive EndsWith, so Rating__c matches but Rating__C does not. A null name
		/// returns false.
		/// </summary>
		public static bool HasCustomSuffix(string name)
		{
			string[] suffixes = new string[3];
			suffixes[0] = "__c";
			suffixes[1] = "__s";
			suffixes[2] = "__r";
			if (name != null)
			{
				for (int index = 0; index < suffixes.Length; index++) {
					if (name.EndsWith(suffixes[index]))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Returns "address" only when isaddresscompoundfield is exactly "true"; otherwise returns
		/// the compoundfieldtype attribute, which may be null.
		/// </summary>
		public static string GetCompoundFieldType(FieldDescriptor2 field)
		{
			string isAddress = field.Il("isaddresscompoundfield");
			string compoundType;
			if ("true".Equals(isAddress))
			{
				compoundType = "address";
			}else {
				compoundType = field.Il("compoundfieldtype");
			}
			return compoundType;
		}
		public static string MakeUniqueName(ObjectList<string> usedNames, string name)
		{
			string result = SalesforceDataLoader.MakeUniqueNameWithSuffix(usedNames, name, name);
			return result;
		}
		/// <summary>
		/// Checks names against usedNames in lowercase, so the list is expected to hold lowercase
		/// names. The result is not added to the list. For example, with used names name and name1,
		/// both Name and the alternative are taken, so the result is Name2.
		/// </summary>
		public static string MakeUniqueNameWithSuffix(ObjectList<string> usedNames, string name, string alternative)
		{
			int counter = 1;
			string baseName = name;
			if (usedNames.Contains(name.ToLower()))
			{
				name = alternative;
			}
			while (usedNames.Contains(name.ToLower())) {
				name = baseName + counter++;
			}
			string result = name;
			return result;
		}
		/// <summary>
		/// Maps each lowercased column name to text: "" when hu() holds, the text of hT().hR() when
		/// hT().hD() holds, and null otherwise. Every column is first checked by ValidateColumn.
		/// For fields with H() of 7 or 8, a non-empty value is rewritten by FormatNumber.
		/// </summary>
		protected internal LookupMap<string, string> BuildFieldMap(ObjectReference table)
		{
			LookupMap<string, string> values = new LookupMap<string, string>();
			string objectName = table.B();
			FieldTable fieldTable = QueryMetadata.z(this.connectionInfo, objectName);
			BatchEnumerator<ColumnEntry> enumerator = table.hM().k();
			try {
				while (enumerator.MoveNext()) {
					ColumnEntry column = enumerator.Current;
					string columnName = column.n().ToLower();
					SalesforceDataLoader.ValidateColumn(objectName, fieldTable, columnName);
					if (column.hu())
					{
						values.aS(columnName, "");
					}else if (column.hT() != null && column.hT().hD()) {
						if (fieldTable.t(columnName, ""))
						{
							FieldDescriptor2 field = fieldTable.p(columnName);
							if ((field.H() == 7 || field.H() == 8) && !DataUtils.sg(column.hT().hR().H(""))) {
								values.aS(columnName, this.FormatNumber(column.hT().hR()));
							}else {
								values.aS(columnName, column.hT().hR().H(""));
							}
						}else {
							values.aS(columnName, column.hT().hR().H(""));
						}
					}else {
						values.aS(columnName, null);
					}
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			LookupMap<string, string> result = values;
			return result;
		}
		/// <summary>
		/// Output always uses CultureInfo.InvariantCulture. With a culture property, DataUtils.p
		/// reads the text using that culture; without one, a failure of value.t becomes a fault
		/// quoting the text.
		/// </summary>
		private string FormatNumber(NumericValue value)
		{
			string text;
			if (!DataUtils.sg(this.connectionInfo.wP("culture")))
			{
				text = ((DataUtils.p(value.H(""), 0d, hU.Ue(this.connectionInfo.wP("culture")))).ToString(CultureInfo.InvariantCulture) ?? "");
			}else {
				try {
					text = ((value.t(0d)).ToString(CultureInfo.InvariantCulture) ?? "");
				}
				catch (Exception) {
					throw new SoapFaultException("", "Error parsing double value '" + value.H("") + "'");
				}
			}
			return text;
		}
		/// <summary>
		/// Accepts externalidcolumn, any known column, and dotted names whose prefix is a different
		/// object. A dotted name with this object's prefix is accepted when its second part is
		/// known. Names with no dot after the first character throw Invalid column.
		/// </summary>
		public static void ValidateColumn(string objectName, FieldTable table, string columnName)
		{
			if (DataUtils.AM(columnName, "externalidcolumn"))
			{
				return;
			}
			if (table.t(columnName, ""))
			{
				return;
			}
			if (0 < columnName.IndexOf("."))
			{
				string[] parts = DataUtils.Sc(columnName, "."); // Might be "parent.child" relationship.
				if (2 == parts.Length && !DataUtils.AM(parts[0], objectName))
				{
					return;
				}
				if (2 == parts.Length && DataUtils.AM(parts[0], objectName)
					&& table.t(parts[1], ""))
				{
					return;
				}
			}else
			{
				throw new SoapFaultException("", ("Invalid column '" + columnName + "'."));
			}
		}
		/// <summary>
		/// Walks AND nodes recursively and collects the values of IN and EQUALS comparisons into
		/// ids. Other logical operators are not entered. A comparison is skipped only when
		/// QueryMetadata.F returns false and the resolved field is not id.
		/// </summary>
		protected internal void CollectSelectedFields(ObjectList<string> ids, string tableName, Expression condition)
		{
			if (condition is KEY)
			{
				KEY logical = (KEY)condition;
				LogicalOperator logicalOperator = logical.r();
				if (logicalOperator == LogicalOperator.AND)
				{
					this.CollectSelectedFields(ids, tableName, logical.p());
					this.CollectSelectedFields(ids, tableName, logical.d());
				}
			}else if (condition is RequestContext) {
				RequestContext comparison = (RequestContext)condition;
				ComparisonOperator comparisonOperator = comparison.U();
				if (comparisonOperator == ComparisonOperator.IN || comparisonOperator == ComparisonOperator.EQUALS)
				{
					FieldValueCollector fieldInfo = new FieldValueCollector();
					FieldValueCollector valueInfo = new FieldValueCollector();
					if ((!QueryMetadata.F(comparison, fieldInfo, valueInfo, QueryMetadata.n(this.serviceContext, tableName), comparisonOperator, "")))
					{
						string fieldName = fieldInfo.au().A();
						if (this.useDisplayOrStrippedNames)
						{
							// With display or stripped names, the internal name is used after
							// DataUtils.FS removes the table name followed by a space.
							fieldName = DataUtils.FS(SalesforceDataLoader.GetInternalName(fieldInfo.au()), tableName + " ", "");
						}
						if ((!DataUtils.AM(fieldName, "id")))
						{
							return;
						}
					}
					if (comparisonOperator == ComparisonOperator.IN)
					{
						ids.f(valueInfo.av());
					}else {
						// An EQUALS value is split on commas by DataUtils.Sc before being added.
						string[] values = DataUtils.Sc(valueInfo.aT(), ",");
						if (null != ids && 0 < values.Length)
						{
							DataUtils.SZ<string>(ids, values);
						}
					}
				}
			}
		}
		/// <summary>
		/// Stores the iterator id from QueryMetadata.uG in requestSettings. The batch is restored
		/// from the state store only when a saved state exists; otherwise queryBatch keeps its
		/// current value.
		/// </summary>
		protected internal void RestoreIterator()
		{
			KWI stateStore = (KWI)this.serviceContext.DZ("statestore");
			string iteratorId = QueryMetadata.uG(this.serviceContext, this.requestSettings);
			this.requestSettings.FZ("iteratorid", iteratorId);
			SalesforceDataLoader.QueryIteratorState state = (SalesforceDataLoader.QueryIteratorState)stateStore.Fj(iteratorId);
			if (state != null)
			{
				this.queryBatch = state.Batch;
			}
		}
		protected internal void StartBulkDownload(IOperation operation)
		{
			string downloadDirectory = this.requestSettings.RP("batchdownloaddir");
			this.queryBatch = this.serviceContext.Fo(operation, this.requestSettings);
			this.queryBatch.Rx(1);
			// BulkQueryTimeout is multiplied by 60, so the default of 20 gives 1200.
			int timeout = DataUtils.Ae(this.requestSettings.RP("BulkQueryTimeout"), 20) * 60;
			this.queryBatch.RT(timeout);
			this.queryBatch.RR(15);
			global::ConnectionHandle stateStore = (KWI)this.serviceContext.DZ("statestore");
			// The state's second argument is the batchdownloaddir value, which CloseAndRelease
			// later passes to DataUtils.uk. The state is saved under the iteratorid setting, which
			// RestoreIterator and CloseIterator read back.
			SalesforceDataLoader.QueryIteratorState state = new SalesforceDataLoader.QueryIteratorState(this.queryBatch, downloadDirectory);
			stateStore.KT(this.requestSettings.RP("iteratorid"), state);
		}
		/// <summary>
		/// When xT() holds, calls xQ() and then serviceContext.xI(). If xQ() faults, the iterator
		/// is closed and its id passed to the state store's FE, with faults from both steps
		/// ignored, and the original fault is rethrown. Otherwise the page provider moves on to
		/// page + 1.
		/// </summary>
		protected internal void MoveToNextPage(int page)
		{
			if (this.queryBatch.xT())
			{
				try {
					this.queryBatch.xQ();
				}
				catch (SoapFaultException)
				{
					try {
						this.CloseIterator();
					}
					catch (SoapFaultException) {
					}
					try {
						string iteratorId = this.requestSettings.RP("iteratorid");
						((global::ConnectionHandle)this.serviceContext.DZ("statestore")).FE(iteratorId);
					}
					catch (SoapFaultException) {
					}
					throw;
				}
				this.serviceContext.xI();
			}
			this.SetNextPage(page);
		}
		protected internal void SetNextPage(int page)
		{
			// The page is passed on as page + 1 through DataUtils.so, so 0 becomes 1.
			IPageProvider pageProvider = (IPageProvider)this.serviceContext.DZ("pageprovider");
			pageProvider.jl(DataUtils.so(page + 1));
		}
		/// <summary>
		/// With saved state, closing goes through CloseAndRelease and its exceptions are ignored.
		/// Without it, queryBatch.xv() is called directly.
		/// </summary>
		protected internal void CloseIterator()
		{
			global::ConnectionHandle stateStore = (KWI)this.serviceContext.DZ("statestore");
			SalesforceDataLoader.QueryIteratorState state = (SalesforceDataLoader.QueryIteratorState)stateStore.Fj(this.requestSettings.RP("iteratorid"));
			if (state != null)
			{
				try {
					state.CloseAndRelease();
				}
				catch (Exception) {
				}
			}else {
				this.queryBatch.xv();
			}
		}
		public static bool SupportsBulkApi(IStatementContext context, string objectName)
		{
			bool result = SalesforceDataLoader.CheckBulkApiSupport((ConnectionHandle)context.DZ("connection"), objectName);
			return result;
		}
		/// <summary>
		/// Returns false when the object's other:supportsBulk attribute is absent or not accepted
		/// by DataUtils.Ar.
		/// </summary>
		public static bool CheckBulkApiSupport(ConnectionHandle connection, string objectName)
		{
			ObjectMetadata metadata = QueryMetadata.y((ConnectionSettings)connection, objectName, true);
			bool result = DataUtils.Ar(metadata.Il("other:supportsBulk"), false);
			return result;
		}
		/// <summary>
		/// Only AllDayEventField columns are checked. Binary fields are rejected unless
		/// includeBinary is set, and complexvalue fields are always rejected. throwOnError chooses
		/// between throwing and returning false, and the enumerator is disposed on every exit.
		/// </summary>
		public static bool ValidateBulkFields(BatchList<ColumnEntry> columns, FieldTable table, bool includeBinary, bool throwOnError)
		{
			BatchEnumerator<ColumnEntry> enumerator = columns.k();
			try {
				while (enumerator.MoveNext()) {
					ColumnEntry column = enumerator.Current;
					if (column is AllDayEventField)
					{
						FieldDescriptor2 field = table.p(column.n());
						if (!includeBinary && DataUtils.AM(field.Il("int_DSType"), "xsd:base64Binary"))
						{
							if (throwOnError)
							{
								throw ErrorMessageCatalog.CreateException("500", "The BulkAPI cannot handle binary fields. To continue query using simple SELECT query or set IncludeBinaryFieldValues to false.", new object[0]);
							}
							return false;
						}
						if (DataUtils.AM(field.Il("sf_type"), "complexvalue"))
						{
							if (throwOnError)
							{
								string code = "500";
								string message = "The BulkAPI cannot handle complex value fields: {0}. To continue, use simple SELECT query (UseBulkAPI = false) or remove the complex fields from the projection.";
								object[] arguments = new object[1];
								arguments[0] = field.A();
								throw ErrorMessageCatalog.CreateException(code, message, arguments);
							}
							return false;
						}
					}
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			return true;
		}
		public static bool UsesDisplayNamesOrStripSuffix(ConnectionHandle connection)
		{
			bool result = connection.ES("UseDisplayNames", false) || connection.ES("StripCustomSuffix", false);
			return result;
		}
		/// <summary>
		/// Used by IsPicklistField to match sf_type case-insensitively through DataUtils.FN.
		/// </summary>
		private static string[] PicklistTypes = new string[] { "picklist", "multipicklist" };
		/// <summary>
		/// Writes nothing unless DataUtils.sg rejects both the name and the value. The value is
		/// inserted as given.
		/// </summary>
		public void AppendXmlElement(string name, string value, SqlBuilder builder)
		{
			if ((!DataUtils.sg(name) && !DataUtils.sg(value)))
			{
				builder.Rb("<ns:" + name + ">" + value + "</ns:" + name + ">");
			}
		}
		/// <summary>
		/// Groups consecutive entries with the same BatchKey into one sObjects element. For
		/// example, keys 1, 1, 2 give two elements, while 1, 2, 1 give three.
		/// </summary>
		public string BuildSObjectsXml(ObjectList<SalesforceDataLoader.UploadEntry> entries, string objectName)
		{
			SqlBuilder builder = new SqlBuilder();
			int currentKey = -1;
			for (int index = 0; index < entries.NF(); index++) {
				if (((SalesforceDataLoader.UploadEntry)entries.FT(index)).BatchKey != currentKey)
				{
					currentKey = ((SalesforceDataLoader.UploadEntry)entries.FT(index)).BatchKey;
					if (builder.X() > 0)
					{
						builder.Rb("</sObjects>");
					}
					builder.Rb("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + objectName + "' xmlns:ns='http://www.force.com/2009/06/asyncapi/dataload'>");
				}
				this.AppendXmlElement(((SalesforceDataLoader.UploadEntry)entries.FT(index)).ElementName, ((SalesforceDataLoader.UploadEntry)entries.FT(index)).ElementValue, builder);
			}
			builder.Rb("</sObjects>");
			string xml = builder.ToString();
			return xml;
		}
		/// <summary>
		/// Rejects any value that DataUtils.sg flags, before it can be added.
		/// </summary>
		public void AddUploadEntry(ObjectList<SalesforceDataLoader.UploadEntry> entries, string elementName, string elementValue, int batchKey)
		{
			if (DataUtils.sg(elementValue))
			{
				throw new ServiceException("There was an error reading your request, make sure there an no empty files in the request.");
			}
			entries.Add(new SalesforceDataLoader.UploadEntry(elementName, elementValue, batchKey));
		}
		/// <summary>
		/// Returns true only for a value that DataUtils.sg rejects, on a known field whose sf_type
		/// is picklist or multipicklist and whose H() is 16.
		/// </summary>
		public static bool IsPicklistField(FieldTable table, string value, string columnName)
		{
			bool result;
			if (DataUtils.sg(value))
			{
				result = false;
			}else {
				FieldDescriptor2 field = table.p(columnName);
				if (field == null)
				{
					result = false;
				}else {
					result = DataUtils.FN(SalesforceDataLoader.PicklistTypes, field.Il("sf_type"), true) && field.H() == 16;
				}
			}
			return result;
		}
		public SalesforceDataLoader() { }
		/// <summary>
		/// Keeps a query batch alive between page requests in the state store. CloseAndRelease
		/// calls Batch.xv() and then passes IteratorId to DataUtils.uk.
		/// </summary>
		private sealed class QueryIteratorState : BatchInfoBase {
			public readonly BulkBatch Batch;
			public readonly string IteratorId;
			public QueryIteratorState(BulkBatch batch, string iteratorId)
			{
				this.Batch = batch;
				this.IteratorId = iteratorId;
			}
			public void CloseAndRelease()
			{
				this.Batch.xv();
				DataUtils.uk(this.IteratorId);
			}
		}
	}
}
