/*
 * Holds the connector's write operations: a single-row insert or upsert, an order insert that
 * posts orders with their items as JSON to the commerce order REST endpoint, a metadata DDL
 * operation for custom fields, and three file uploads that build an XML batch of sObjects. Every
 * Execute here first calls Initialize(context) and then works from the inherited requestSettings,
 * queryDefinition and connectionInfo. Results come back through listener or handler callbacks
 * (OnResult, AddOrderResult) and are then written to the context. The row operation can pass
 * control to OrderBulkInsert, and the DDL operation can start new MetadataFieldDdl runs for
 * batches of columns.
 */
using SalesforceConnector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace SalesforceConnector
{
    internal class RowUpsertOperation : SalesforceDataLoader, IOperation, IBulkResultListener
{
	public void Execute(IStatementContext context)
	{
		Initialize(context);
		// Starts as the add-row command and becomes the upsert command in either upsert branch
		// below; the same name goes to TryRunDml, CreateOperation and ReportRowResults.
		var commandName = "salesforceAddRow";
		ObjectReference table = queryDefinition.d();
EventEntity tableInfo = table.hh();

var objectName = tableInfo.L();
// For OrderItemsRest, a new OrderBulkInsert and the current requestSettings go to the context, and
// this method returns without writing anything itself.
if (DataUtils.AM(objectName, "OrderItemsRest")) {
context.FK(new OrderBulkInsert(), requestSettings);
return;
}

			string externalIdColumn = null;
			requestSettings.FZ("objectname",   ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, objectName));
bool operationIsAnExternalIdUpsert = false;
			
			var modifyPairs = BuildFieldMap(table);
			externalIdColumn = modifyPairs.t("externalidcolumn");
			var polymorphicFieldType = modifyPairs.t("polymorphicfieldtype");
			// An external-id upsert needs DataUtils.sg to reject externalIdColumn and to accept
			// polymorphicFieldType.
			var isExternalIdUpsert = (!DataUtils.sg(externalIdColumn) && DataUtils.sg(polymorphicFieldType));
			if (isExternalIdUpsert)
			{
				requestSettings.FZ("externalidcolumn",   SalesforceDataLoader.ResolveFieldName(useDisplayOrStrippedNames, connectionInfo, objectName, externalIdColumn));
				commandName = "salesforceUpsertRow";
				operationIsAnExternalIdUpsert = true;
			} else if (polymorphicHelper.X()) {
externalIdColumn = "id";
requestSettings.FZ("externalidcolumn", externalIdColumn);
				commandName = "salesforceUpsertRow";
				operationIsAnExternalIdUpsert = true;
			}
bool useGEN1 = false;
		bool useGEN2 = false;
		bool useBulkAPI = DataUtils.Ar(connectionInfo.wP("usebulkapi"), false);
		// V2 counts only when usebulkapi is on and DataUtils.AM accepts BulkAPIVersion against
		// "v2".
		bool useBulkAPIV2 = useBulkAPI && DataUtils.AM(connectionInfo.wP("BulkAPIVersion"), "v2");
		// useGEN1 records whether a bulk path handled the write and useGEN2 whether DML did. When
		// neither did, the per-column request below runs. useGEN2 stays false on both bulk paths,
		// so those paths report through ReportFirstResult.
		if (useBulkAPI && SupportsBulkApi(context, objectName)) {
if (useBulkAPIV2) {
	useGEN1 = RefreshSessionIfNeeded();
} else {
		useGEN1 = ExecuteBulkOperation(this);
}
} else {
		useGEN2 = TryRunDml(commandName, this);
}
if (!useGEN1 && !useGEN2) {
			
			// Iterates the object's column metadata, not the field map, so field-map entries with
			// no matching column are never read on this path.
			var columns = QueryMetadata.n(context, objectName).p();
			foreach (var column in columns)
			{
				var nativeName = column.A();
				// This lower-cased name is used both for the field-map lookup and for the
				// comparison with externalIdColumn.
				var normalizedPhysicalName = nativeName.ToLower();

// Skips a column literally named externalidcolumn, one where bO() holds, or one whose iscreateable
// value DataUtils.Ar does not read as true. The exception is the external id column during an
// upsert. The && short-circuits, so externalIdColumn.ToLower() runs only during an upsert, where
// one of the branches above has set it.
if (normalizedPhysicalName.Equals("externalidcolumn") ||
    column.bO() ||
    !DataUtils.Ar(column.Il("iscreateable"), true))
{
    if (!(operationIsAnExternalIdUpsert &&
        externalIdColumn.ToLower().Equals(normalizedPhysicalName)))
    {
        continue;
    }
}

				var returnedValueToInject = modifyPairs.t(normalizedPhysicalName);
				// A column missing from the field map is left out of the request; a column that is
				// present but empty is still sent.
				if (returnedValueToInject == null)
				{
					continue;
				}

				var physicalColumnNameToInject = nativeName;
physicalColumnNameToInject = GetColumnHeader(useDisplayOrStrippedNames, column, physicalColumnNameToInject);
if (!DataUtils.sg(returnedValueToInject))
{
    returnedValueToInject = SalesforceDataLoader.FormatFieldValue(column, returnedValueToInject, null);
}

// Example: during an upsert, a column Phone mapped to "" produces both new:Phone = "" and
// null:Phone = "true". On a plain insert, only the new: entry is written.
requestSettings.FZ("new:" + physicalColumnNameToInject, returnedValueToInject);
if (operationIsAnExternalIdUpsert && (returnedValueToInject == null || returnedValueToInject.Equals(""))) {
requestSettings.FZ("null:" + physicalColumnNameToInject, "true");
}
}
			
			StoreNewFieldValues();
						StorePolymorphicFields();
			requestSettings.FZ("connectionobject", this.GetConnectionObjectName());
			// ResultRows is emptied right before the request, which receives this object as its
			// listener, so ReportFirstResult sees only rows that OnResult appended for this
			// request.
			ResultRows.Clear();
			context.wS(CreateOperation(commandName), requestSettings, this);
		}
		// After DML, ReportRowResults handles every collected row. On the bulk and per-column
		// paths, only the first collected row is reported.
		if (useGEN2)
		{
			ReportRowResults(ResultRows, commandName);
		}else
		{
			ReportFirstResult(ResultRows);
		}
	}
	public string GetLabel()
	{
		string returnValue = null;
		return returnValue;
	}
	/// <summary>
	/// Appends each delivered row's L() value to ResultRows, which both reporting methods read.
	/// </summary>
	public void OnResult(IResultRow row)
	{
		var entry = ((IHeaderOptions)(object)row).L();
		ResultRows.Add(entry);
	}
private void ReportFirstResult(ResultList collectedResults)
{
    if (collectedResults.m() <= 0) {
return;
}

var resultCell = (ResultRow)collectedResults.t(0);
if (DataUtils.Ar(resultCell.r("success"), false))
{
    serviceContext.Fj("@affectedrows", "1");
    serviceContext.xI();

    var idColumnName = FindIdColumnName(useDisplayNames, (ConnectionHandle)(object)connectionInfo, queryDefinition.d().B());
    serviceContext.Fj(idColumnName, resultCell.r("id"));
    serviceContext.xI();
}
else
{
    serviceContext.Fj("@affectedrows", "0");
    serviceContext.xI();
}
}
}
    /// <summary>
    /// Inserts orders with their order items through one REST POST per order group. A plain insert
    /// sends its single statement as one order. A bulk insert turns each source row into its own
    /// INSERT statement, groups those by OrderId or OrderExternalId, and re-sorts the results into
    /// input order.
    /// </summary>
    internal class OrderBulkInsert : SalesforceDataLoader, IOperation, IRecordHandler
{
	public void Execute(IStatementContext context)
	{
		Initialize(context);
		var ARestVersion = ConnectionConfigurator.GetSoapUrlSuffix(context);
		// The URL comes from DataUtils.Fp given the session's ServerUrl, the pattern /services/.*,
		// and the commerce order path with the version from GetSoapUrlSuffix.
		var url = DataUtils.Fp(requestSettings.RP("ServerUrl"), "/services/.*", "/services/data/v" + ARestVersion + "/commerce/sale/order");

						ObjectReference table = queryDefinition.d();

ObjectList<ObjectReference> allTables = null;
var tableName = table.B();
FieldTable theTableInformation = QueryMetadata.z(connectionInfo, tableName);
var isBulkQuery = QueryMetadata.AT(queryDefinition.d());
// Non-bulk yields only the current statement; bulk yields one generated INSERT per source row.
allTables = CollectInsertTables(queryDefinition, isBulkQuery);

LookupMap<string, ObjectList<ObjectReference>> OrderIdGroupedCommands = new LookupMap<string, ObjectList<ObjectReference>>();

SortableList<string> OrderIdsInProcessOrder = new SortableList<string>();

			LookupMap<ObjectReference, int> executionOrder = new LookupMap<ObjectReference, int>();
			// Numbers the statements 1, 2, 3 in input order. The numbers travel with the result
			// rows so SortResults can restore input order after the grouped sends.
			var currentOrder = 1;
			foreach (var item in allTables)
			{
				// The group key comes from DataUtils.AL over the OrderId and OrderExternalId
				// values. A bulk statement without a key is an error, while a plain insert falls
				// back to "1". Example: keys A, B, A give send order [A, B], group A = statements
				// 1 and 3, group B = statement 2, so executionOrders fills as 1, 3, 2.
				var ItemId = DataUtils.AL(QueryMetadata.uq(item.hM(), "OrderId"), QueryMetadata.uq(item.hM(), "OrderExternalId"));

				if (isBulkQuery)
				{
					if (DataUtils.sg(ItemId))
					{
						throw ErrorMessages.CreateException("", "One of OrderId or OrderExternalId must be specified when executing BULK INSERT statements. " + "It is used to group order items.", new object[0]);
					}
				}
                else
                {
					if (DataUtils.sg(ItemId))
					{
						ItemId = "1";
					}
				}

				// Adds each key once, when it is first seen; this list, not the map, drives the
				// send loop order.
				if(!OrderIdGroupedCommands.ContainsKey(ItemId))
				{
					OrderIdsInProcessOrder.Add(ItemId);
				}

				// The null check covers a key that has no list yet.
				ObjectList<ObjectReference> TablesForOrderId = OrderIdGroupedCommands.t(ItemId);
				if(TablesForOrderId == null)
				{
					TablesForOrderId = new ObjectList<ObjectReference>();
				}
				TablesForOrderId.Add(item);
				OrderIdGroupedCommands.aS(ItemId, TablesForOrderId);
				executionOrder.aS(item, currentOrder++);
			}

foreach (string OrderId in OrderIdsInProcessOrder)
{
    // AddOrderResult and SendOrder's failure rows read currentOrderId as OrderExternalId, so it
    // must be set before SendOrder; it holds the group key, which may be "1".
    this.currentOrderId = OrderId;
    JsonBuilder jsonBody = new JsonBuilder();

    var tablesInOrder = OrderIdGroupedCommands.t(OrderId);
    for (int tableNumber = 0; tableNumber < tablesInOrder.NF(); tableNumber++)
    {
        var table2 = tablesInOrder.FT(tableNumber);
        // Queues the statement numbers in send order; result rows take them one at a time through
        // resultIndex, so rows must arrive in that same order.
        this.executionOrders.Add(executionOrder.t(table2));

        var colValues = table2.hM();
			foreach (ColumnEntry colValue in colValues)
{
    var name = colValue.n();
    var def = QueryMetadata.ut(name, theTableInformation);
			// Routing columns (ExternalIdColumn, OrderId, OrderExternalId), columns where bO()
			// holds, and columns not read as creatable are left out of the JSON.
			if (DataUtils.AM(name, "ExternalIdColumn") ||
    DataUtils.AM(name, "OrderId") ||
    DataUtils.AM(name, "OrderExternalId") ||
    def.bO() ||
    !DataUtils.Ar(def.Il("other:IsCreateable"), true))
{
    continue;
}

    // Order columns go onto the single order[0] under their internal name. Item columns go onto
    // OrderItems record tableNumber, so statement 0 fills records[0], statement 1 fills
    // records[1], and so on.
    bool isOrderColumn = DataUtils.Ar(def.Il("isOrderColumn"), false);
    name = isOrderColumn ? SalesforceDataLoader.GetInternalName(def) : name;

    // value is "" when hu() holds, the hR().H("") text when hT() exists and hD() holds, and null
    // otherwise; only values DataUtils.sg rejects pass through FormatFieldValue.
    string value = null;
    if (colValue.hu())
    {
        value = "";
    }else if ((colValue.hT() != null && colValue.hT().hD()))
    {
        value = colValue.hT().hR().H("");
    }

    if (!DataUtils.sg(value))
    {
        value = FormatFieldValue(def, value, null);
    }

    if (isOrderColumn)
    {
        jsonBody.L("/json/order[0]/attributes/type", "Order", JsonFormat<JsonToken>.C);
        jsonBody.L("/json/order[0]/" + name, value, QueryMetadata.uP(def.H(), JsonFormat<JsonToken>.C));
    }else
    {
        jsonBody.L("/json/order[0]/OrderItems/records[" + tableNumber + "]/attributes/type", "OrderItem", JsonFormat<JsonToken>.C);
        jsonBody.L("/json/order[0]/OrderItems/records[" + tableNumber + "]/" + name, value, QueryMetadata.uP(def.H(), JsonFormat<JsonToken>.C));
    }
}
}

// Passes the group's statement count so a bulk failure can produce one failure row per statement.
SendOrder(context, isBulkQuery, tablesInOrder.NF(), url, jsonBody.ToString());
}
			// Bulk results are sorted by ExecutionOrder and handed to QueryMetadata.Lh with
			// OrderId and OrderExternalId key descriptors. A plain insert instead writes the Id of
			// the first result.
			if (isBulkQuery)
			{
SortResults();

var keys = new FieldDescriptor2[]{new FieldDescriptor2("OrderId", 16, 255), new FieldDescriptor2("OrderExternalId", 16, 255)
};
QueryMetadata.Lh(keys, ((ConnectionHandle)(object)connectionInfo).wb(), results);
}else
{
FCK.m(context, 1);

context.Fj("Id", results.m(0).RP("Id"));
context.xI();
}
		}
		/// <summary>
		/// Runs for each record the response parser hands to this object. It builds a success row
		/// that takes the next queued execution number, the record's Id and OrderId, and the
		/// current group key.
		/// </summary>
		public void AddOrderResult(IStatementContext context)
{
    IResultRow txnInfo = context.xo();

    IResultRow rowToReturn = context.xN();
    rowToReturn.FZ("Success", "true");
    rowToReturn.FZ("ExecutionOrder", DataUtils.so(this.executionOrders.FT(this.resultIndex++)));
    rowToReturn.FZ("Id", txnInfo.RP("Id"));
    rowToReturn.FZ("OrderId", txnInfo.RP("OrderId"));
    rowToReturn.FZ("OrderExternalId", this.currentOrderId);

    results.Add(rowToReturn);
}
		public string GetLabel()
{return null;}
/// <summary>
/// Posts the JSON with the session id as a bearer token. Error code and message are read from
/// /json/errorCode and /json/message. The record Id paths are paired with the OrderId and Id names
/// that AddOrderResult reads.
/// </summary>
private void SendOrder(IStatementContext txn, bool useBulkAPI, int numberOfInjections, string url, string jsonBody)
{
    var request = new HttpRequestBuilder(requestSettings, QueryMetadata.AO(txn));
    request.ce(url);
    request.Oq("Bearer " + this.requestSettings.RP("SessionId"));
    request.ON("application/json");
    request.e("application/json");

    request.hL((ILogger)txn.DZ("logger"));

    var errorReadingLogic = new LookupMap<string, string[]>();
    errorReadingLogic.aS("errorcodepath", new string[] { "/json/errorCode" });
    errorReadingLogic.aS("errormessagepath", new string[] { "/json/message" });
    var errorHandler = new ErrorPathHandler(errorReadingLogic);

    var cmdOpts = new RecordParser(txn);

    var arraysToConcat = new ObjectList<string> { "/json/records", "/json/records/OrderItems/records" };
    var linksToHref = new PropertyCollection();
    linksToHref.B("/json/records/Id", "OrderId");
    linksToHref.B("/json/records/OrderItems/records/Id", "Id");

    cmdOpts.gb(linksToHref);
    cmdOpts.gv(arraysToConcat);

    cmdOpts.H(this);
    cmdOpts.G(errorHandler);

    SoapFaultException exceptionToCache = null;

    try {
var resp = SoapRequestBase.CreateWriter(request, cmdOpts, txn);
resp.SetBody(jsonBody);
resp.SendPost();
} catch (SoapFaultException e) {
exceptionToCache = e;
}
// An error captured by errorHandler takes precedence over a caught SoapFaultException.
exceptionToCache = (errorHandler.O() != null) ? errorHandler.O() : exceptionToCache;

if (exceptionToCache != null)
{
    // In bulk mode, a failed group yields one failure row per statement, each consuming the next
    // execution number, so every input statement still gets a result. Otherwise the error is
    // rethrown.
    if (useBulkAPI)
    {
        string errorMessage = DataUtils.vg(exceptionToCache);

        for (int i = 0; i < numberOfInjections; i++)
        {
            var rowToReturn = txn.xN();
            rowToReturn.FZ("Success", "false");
            rowToReturn.FZ("ErrorMessage", errorMessage);
            rowToReturn.FZ("ExecutionOrder", DataUtils.so(this.executionOrders.FT(this.resultIndex++)));
            rowToReturn.FZ("OrderExternalId", this.currentOrderId);

            results.Add(rowToReturn);
        }
    }else
		{
throw exceptionToCache;
		}
}
}
private ObjectList<ObjectReference> CollectInsertTables(OrderSource table, bool isBulkApi)
{
    ObjectList<ObjectReference> returnValue = new ObjectList<ObjectReference>();
    if (isBulkApi)
    {
        returnValue = ExpandBulkRows(table);
    }else
    {
        returnValue.Add(table.d());
    }
return returnValue;
}
/// <summary>
/// Reads the source named by dG().k() and makes one OrderItemsREST INSERT per row, including only
/// the columns for which Pb holds. An exception while opening the source becomes a
/// ServiceException. An empty table name leaves tableDef null, which returns an empty list, and
/// then no order is sent.
/// </summary>
private ObjectList<ObjectReference> ExpandBulkRows(OrderSource table)
{
    ObjectList<ObjectReference> returnValue = new ObjectList<ObjectReference>();

    ObjectReference theTable = table.dG().k();

    string tableName = theTable.B();
    RowSource tableDef = null;
    try
    {
        tableDef = DataUtils.sg(tableName) ? null : ((ConnectionHandle)(object)connectionInfo).wb().U(EventEntity.O(tableName).X());
    }
    catch (System.Exception e)
    {
        throw new ServiceException(FWF.r(e));
    }

    if (tableDef != null)
    {
        var pivotLogicStates = new RowMapperBase(tableDef, table, connectionInfo);
        while (tableDef.aS())
        {
            var cols = new ObjectList<FieldDescriptor2>();
            var vals = new ObjectList<string>();

            for (int i = 0; i < pivotLogicStates.E.Length; i++)
{
    if (tableDef.Pb(tableDef.Pv(pivotLogicStates.E[i]))) {
string nativeValue = tableDef.PZ(tableDef.Pv(pivotLogicStates.E[i]));

cols.Add(pivotLogicStates.X[i]);
vals.Add(nativeValue);
}
}

returnValue.Add(BuildInsertStatement(cols, vals));
}
}
return returnValue;
}
/// <summary>
/// Example: columns whose A() values are Quantity and OrderId, with values "2" and "O'1", give
/// INSERT INTO OrderItemsREST (Quantity,OrderId) VALUES('2','O''1'). Doubling the quotes keeps each
/// value inside its literal.
/// </summary>
private ObjectReference BuildInsertStatement(ObjectList<FieldDescriptor2> columns, ObjectList<string> colValues)
{
    var instructionAdd = new SqlBuilder("INSERT INTO OrderItemsREST (");
    for (int i = 0; i < columns.NF(); i++)
    {
        if (i != 0)
        {
            instructionAdd.Rb(",");
        }
        instructionAdd.Rb(columns.FT(i).A());
    }
    instructionAdd.Rb(") VALUES(");
    for (int j = 0; j < colValues.NF(); j++)
    {
        if (j != 0)
{
    instructionAdd.Rb(",");
}
instructionAdd.Rb("'").Rb(colValues.FT(j) == null ? null : colValues.FT(j).Replace("'", "''")).Rb("'");
}
instructionAdd.Rb(")");

var returnValue = OrderSource.V(instructionAdd.ToString()).d();
return returnValue;
}

/// <summary>
/// results and resultIndex only grow, gathering rows across all groups, so each execution needs a
/// fresh instance.
/// </summary>
private SortableList<IResultRow> results = new SortableList<IResultRow>();
private int resultIndex = 0;
private string currentOrderId = "";

private ObjectList<int> executionOrders = new ObjectList<int>();
private void SortResults()
{
    IComparer myComparer = new ExecutionOrderComparer();
    results.Sort(myComparer);
}
/// <summary>
/// Orders rows ascending by their integer ExecutionOrder.
/// </summary>
private class ExecutionOrderComparer : IComparer
{
    public int Compare(object x, object y)
    {
        try
        {
            int a = int.Parse(((IResultRow)x).RP("ExecutionOrder"));
            int b = int.Parse(((IResultRow)y).RP("ExecutionOrder"));
            return a - b;
        }
        catch (SoapFaultException)
        {
            return 0;
        }
    }
}
}
    /// <summary>
    /// Creates, alters or drops custom fields by sending metadata SOAP bodies, and accepts only
    /// table targets.
    /// </summary>
    internal class MetadataFieldDdl : SalesforceDataLoader, IOperation, IBulkResultListener
{
	public void Execute(IStatementContext context)
	{
		Initialize(context);
		if (queryDefinition.G() != OperationKind.Table)
{
throw ErrorMessages.CreateException("300", "Only Tables can be used as DDL targets.", new object[] { });
}
var query = new SqlBuilder();

						ObjectReference table = queryDefinition.d();
var tableName = table.B();
var physicalTableName = SalesforceDataLoader.ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, tableName).ToLower();

var columnsToCreate = polymorphicHelper.FO();
// More than ten columns are split into batches of ten, and each batch is run by AlterColumnBatch.
// Example: 23 columns flush at i = 10 and i = 20 and once after the loop, giving batches of 10, 10
// and 3.
if (columnsToCreate.L() > 10)
{
    var colsInCurrentBatch = new BatchList<FieldDefinition>();
    for (int i = 0; i < columnsToCreate.L(); i++)
    {
        if (i % 10 == 0 && i > 0)
        {
            AlterColumnBatch(table, colsInCurrentBatch);
            colsInCurrentBatch = new BatchList<FieldDefinition>();
        }
        colsInCurrentBatch.Add(columnsToCreate.O(i));
    }
    AlterColumnBatch(table, colsInCurrentBatch);
}else
{
    var operationType = polymorphicHelper.FX();
    // Only the create path can fill deferredSoqlRewrites. When it is non-empty, a second update
    // call sends BuildUpdateProfileXml after the create request.
    var deferredSoqlRewrites = new ObjectList<string>();
    FieldTable theTableInformation = null;
    if (operationType == DdlAction.Create)
    {
        query.Rb(this.BuildCreateMetadataXml(columnsToCreate, physicalTableName, deferredSoqlRewrites));
        this.requestSettings.FZ("method", "create");
    }
    else if (operationType == DdlAction.Alter)
    {
        // Display or stripped names need table metadata to resolve; otherwise theTableInformation
        // stays null when passed to ResolveColumnName.
        if (useDisplayOrStrippedNames)
        {
            theTableInformation = QueryMetadata.z(connectionInfo, tableName);
        }
        query.Rb("<update xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
        query.Rb("<UpdateMetadata>");
        foreach (var colToUpdate in columnsToCreate)
        {
            query.Rb("<metadata xsi:type=\"CustomField\">");
            // Field names are object.field with a lower-cased object name; the drop path also
            // lower-cases the field part.
            var columnName = physicalTableName + "." + SalesforceDataLoader.ResolveColumnName(useDisplayOrStrippedNames, theTableInformation, colToUpdate.q);
            this.WriteCustomFieldXml(columnName, colToUpdate, query);
            query.Rb("</metadata>");
        }
        query.Rb("</UpdateMetadata>");
        query.Rb("</update>");
        this.requestSettings.FZ("method", "update");
    }
    else if (operationType == DdlAction.Drop)
    {
        if (useDisplayOrStrippedNames)
        {
            theTableInformation = QueryMetadata.z(connectionInfo, tableName);
        }
        query.Rb("<deleteMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
        query.Rb("<type>CustomField</type>");
        foreach (var colToDelete in columnsToCreate)
        {
            var columnName = physicalTableName + "." + SalesforceDataLoader.ResolveColumnName(useDisplayOrStrippedNames, theTableInformation, colToDelete.q).ToLower();
            query.Rb("<fullName>" + columnName + "</fullName>");
        }
        query.Rb("</deleteMetadata>");

        this.requestSettings.FZ("method", "delete");
    }
    this.requestSettings.FZ("soapbody", query.ToString());
    context.wS(new MetadataOperation(), this.requestSettings, this);

    if (deferredSoqlRewrites.NF() > 0)
    {
        this.requestSettings.FZ("method", "update");
        this.requestSettings.FZ("soapbody", BuildUpdateProfileXml(deferredSoqlRewrites));
        context.wS(new MetadataOperation(), this.requestSettings, this);
    }
}
	}
                        /// <summary>
                        /// Passes the batch to the table via p().G(cols) and runs a new
                        /// MetadataFieldDdl against it. When ContinueOnAlterException is set, a
                        /// SoapFaultException is swallowed so the remaining batches still run.
                        /// </summary>
                        private void AlterColumnBatch(ObjectReference tab, BatchList<FieldDefinition> cols)
{
    try {
((QueryBuilder)(object)tab).p().G(cols);
OrderSource currentCommand = new OrderSource(tab);
serviceContext.Fa("query", currentCommand);
serviceContext.FK(new MetadataFieldDdl(), requestSettings);
} catch (SoapFaultException) {
bool continueOnAlterException = DataUtils.Ar(connectionInfo.wP("ContinueOnAlterException"), false);
if (!continueOnAlterException) {
throw;
}
}
}
public void OnResult(IResultRow row)
{
}
public string GetLabel()
{
    var result = "";
    return result;
}
}
    /// <summary>
    /// Turns indexed inputs into an Attachment XML batch. Each input names a folder, a full path or
    /// base64 data; each resulting file passes through DocumentAttachmentUploader, and its Name,
    /// Parentid, Body and Contenttype are recorded under that file's record number.
    /// </summary>
    internal class AttachmentUpload : SalesforceDataLoader, IOperation
{
	public void Execute(IStatementContext context)
	{
		Initialize(context);
		var numInVars = 0;
		var batchNum = 0;
		var resultsToBatch = new ObjectList<UploadEntry>();
		// Indexes 0, 1, 2 and so on are read until DataUtils.sg accepts an ObjectId, so a gap ends
		// the input list.
		while(!DataUtils.sg(context.Fg("ObjectId", numInVars)))
	{
			String fullpath = context.Fg("FolderPath", numInVars);
// Folder path and full path exclude each other, and at least one of base64data, folder path or
// full path is required.
if (!DataUtils.sg(fullpath) && !DataUtils.sg(context.Fg("FullPath", numInVars))) {
throw new ServiceException("Please specify either a folderpath or fullpath and not both for object with index [" + numInVars + "].");
}
if (DataUtils.sg(context.Fg("base64data", numInVars)) && DataUtils.sg(fullpath) && DataUtils.sg(context.Fg("FullPath", numInVars))) {
throw new ServiceException("Please specify either a folderpath or fullpath for object with index [" + numInVars + "].");
}

//  Set the base pipeline input properties
			var newResult = context.xN();
			newResult.FZ("ObjectId",   context.Fg("ObjectId", numInVars));
			newResult.FZ("Base64Data",   context.Fg("Base64Data", numInVars));
			
			// newResult is shared by every file of this input; FileName and FullPath are
			// overwritten for each file.
			newResult.FZ("isBatchUpload", "true");
newResult.FZ("OperationName", "UploadAttachment");
ObjectList<string[]> expandedFilePaths = new ObjectList<string[]>();
if (!DataUtils.sg(fullpath))
{
	expandedFilePaths = ListFolderFiles(fullpath);
}else
{
	expandedFilePaths.Add(new string[]{context.Fg("FileName", numInVars), context.Fg("FullPath", numInVars)});
}
int expandedFileCounter = 0;
for (; expandedFileCounter < expandedFilePaths.NF(); expandedFileCounter++)
{
    newResult.FZ("FileName", expandedFilePaths.FT(expandedFileCounter)[0]);
    newResult.FZ("FullPath", expandedFilePaths.FT(expandedFileCounter)[1]);

	
	// Each file is uploaded separately. Each file gets its own record number in the batch, so
	// files from one input become separate records.
	IResultRow[] results = context.FP(new DocumentAttachmentUploader(), newResult);
	// batchNum keeps counting across inputs. Example: a folder of two files followed by one single
	// file gives record numbers 0, 1 and 2.
	this.AddUploadEntry(resultsToBatch, "Name", results[0].RP("Filename"), batchNum);
	this.AddUploadEntry(resultsToBatch, "Parentid", results[0].RP("ObjectId"), batchNum);
	this.AddUploadEntry(resultsToBatch, "Body", results[0].RP("Body"), batchNum);
	this.AddUploadEntry(resultsToBatch, "Contenttype", results[0].RP("ContentType"), batchNum);
	batchNum++;

}
numInVars++;
}
// Reached with zero only when the first ObjectId ends the loop.
if (numInVars == 0)
{
throw new ServiceException(DataUtils.TT("The input '{0}' is required.", "ObjectId"));
}

String batch = this.BuildSObjectsXml(resultsToBatch, "Attachment");
context.Fj("XMLBatchContent", batch);
context.xI();
		}
/// <summary>
/// Returns pairs for the folder entries where GF() holds. Callers use element 0 as the file name
/// and element 1 as the full path, which is joined with a backslash. A path that fails z() raises
/// an error.
/// </summary>
public static ObjectList<string[]> ListFolderFiles(string fpath)
{
	var returnValue = new ObjectList<string[]>();
	var startDir = new LocalFile(fpath);
	if (!startDir.z())
	{
		throw new ServiceException("Unable list the files inside the folder, please make sure FolderPath references a directory.");
	}
	String[] items = startDir.GU();

	foreach (var thing in items)
	{
		var file = new LocalFile(startDir.A() + "\\" + thing);
		if (file.GF())
		{
			returnValue.Add(new string[] {file.U(), file.A()});
		}
	}
return returnValue;
}
public static string NormalizeFileName(string inputName)
{
var retval = DataUtils.uu(inputName).ToLower();
var returnValue = DataUtils.us(retval);
return returnValue;
}
public string GetLabel()
{
    var result = "";
    return result;
}
}
    /// <summary>
    /// Builds a ContentVersion XML batch. Inputs continue while any of FolderPath, FullPath or
    /// Base64Data is present at the index; with no inputs, the batch is built from an empty list.
    /// </summary>
    internal class ContentVersionUpload : SalesforceDataLoader, IOperation
{
	public void Execute(IStatementContext context)
	{
		Initialize(context);
		var numInVars = 0;
var batchNum = 0;
ObjectList<string[]> expandedFilePaths = new ObjectList<string[]>();
var resultsToBatch = new ObjectList<UploadEntry>();
while(!DataUtils.sg(context.Fg("FolderPath", numInVars)) || !DataUtils.sg(context.Fg("FullPath", numInVars)) || !DataUtils.sg(context.Fg("Base64Data", numInVars))) {
String fullpath = context.Fg("FolderPath", numInVars);
            String base64Data = context.Fg("Base64Data", numInVars);

            if (DataUtils.sg(base64Data) && !DataUtils.sg(fullpath) && !DataUtils.sg(context.Fg("FullPath", numInVars)))
            {
                throw new ServiceException("Please specify either a folderpath or fullpath and not both.");
}

if (DataUtils.sg(base64Data) && DataUtils.sg(fullpath) && DataUtils.sg(context.Fg("FullPath", numInVars))) {
throw new ServiceException("Please specify either a folderpath or fullpath or the base64Data with the file type.");
}

//  Set the base pipeline input properties
			var newResult = context.xN();
			newResult.FZ("Base64Data",   context.Fg("Base64Data", numInVars));
			newResult.FZ("FileExtension",   context.Fg("FileExtension", numInVars));
			newResult.FZ("isBatchUpload", "true");
if (!DataUtils.sg(fullpath)) {
	expandedFilePaths = AttachmentUpload.ListFolderFiles(fullpath);
}else
{
	expandedFilePaths.Add(new string[]{context.Fg("title", numInVars), context.Fg("FullPath", numInVars)});
}
int expandedFileCounter = 0;
for (; expandedFileCounter < expandedFilePaths.NF(); expandedFileCounter++)
		{
			// The title drops the last extension: report.v2.pdf becomes report.v2, and a name
			// without a dot is kept unchanged.
			newResult.FZ("Title", expandedFilePaths.FT(expandedFileCounter)[0] != null && expandedFilePaths.FT(expandedFileCounter)[0].LastIndexOf(".") > -1 ? expandedFilePaths.FT(expandedFileCounter)[0].Substring(0, expandedFilePaths.FT(expandedFileCounter)[0].LastIndexOf(".")) : expandedFilePaths.FT(expandedFileCounter)[0]);
			newResult.FZ("FullPath", expandedFilePaths.FT(expandedFileCounter)[1]);
			
			IResultRow[] results = context.FP(new ContentVersionUploader(), newResult);
			String[] dataItems = results[0].xl();
			// Every field name the uploader returns becomes an entry for this record, and a single
			// field that DataUtils.sg accepts aborts the whole batch.
			foreach (String r in dataItems)
{
if (!DataUtils.sg(results[0].RP(r)))
{
resultsToBatch.Add(new UploadEntry(r, results[0].RP(r), batchNum));
}
 else
{
   throw new ServiceException("There was an error reading your request, make sure there an no empty files in the request.");
   
}
}
batchNum++;
}
// The single-path branch appends to this shared list, so clearing it stops earlier files from
// being uploaded again for the next input.
expandedFilePaths.Clear();
numInVars++;
}
	String batch = this.BuildSObjectsXml(resultsToBatch, "ContentVersion");
context.Fj("XMLBatchContent", batch);
context.xI();
		}
public string GetLabel()
{
    var result = "";
    return result;
}
}
    /// <summary>
    /// Builds a Document XML batch keyed by FolderId, with the same input rules as the attachment
    /// upload; every field returned by DocumentAttachmentUploader is recorded per file, as in the
    /// ContentVersion upload.
    /// </summary>
    internal class DocumentUpload : SalesforceDataLoader, IOperation
{
	public void Execute(IStatementContext context)
	{
		Initialize(context);
		var numInVars = 0;
var batchNum = 0;
ObjectList<string[]> expandedFilePaths = new ObjectList<string[]>();
var resultsToBatch = new ObjectList<UploadEntry>();
while(!DataUtils.sg(context.Fg("FolderId", numInVars))) {
String fullpath = context.Fg("FolderPath", numInVars);
if (!DataUtils.sg(fullpath) && !DataUtils.sg(context.Fg("FullPath", numInVars))) {
throw new ServiceException("Please specify either a folderpath or fullpath and not both for object with index [" + numInVars + "].");
}
if (DataUtils.sg(context.Fg("base64data", numInVars)) && DataUtils.sg(fullpath) && DataUtils.sg(context.Fg("FullPath", numInVars))) {
throw new ServiceException("Please specify either a folderpath or fullpath for object with index [" + numInVars + "].");
}

//  Set the base pipeline input properties
			var newResult = context.xN();
			newResult.FZ("FolderId",   context.Fg("FolderId", numInVars));
			newResult.FZ("Base64Data",   context.Fg("Base64Data", numInVars));
			
			newResult.FZ("isBatchUpload", "true");
newResult.FZ("OperationName", "UploadDocument");
if (!DataUtils.sg(fullpath))
{
	expandedFilePaths = AttachmentUpload.ListFolderFiles(fullpath);
}else
{
	expandedFilePaths.Add(new string[]{context.Fg("Name", numInVars), context.Fg("FullPath", numInVars)});
}
int expandedFileCounter = 0;
for (; expandedFileCounter < expandedFilePaths.NF(); expandedFileCounter++)
		{
			newResult.FZ("Name", expandedFilePaths.FT(expandedFileCounter)[0]);
			newResult.FZ("FullPath", expandedFilePaths.FT(expandedFileCounter)[1]);
			
			IResultRow[] results = context.FP(new DocumentAttachmentUploader(), newResult);
			String[] dataItems = results[0].xl();
			foreach (String r in dataItems)
{
if (!DataUtils.sg(results[0].RP(r)))
{
resultsToBatch.Add(new UploadEntry(r, results[0].RP(r), batchNum));
}
 else
{
   throw new ServiceException("There was an error reading your request, make sure there an no empty files in the request.");
   
}
}
batchNum++;
}
// Clearing stops an earlier input's files from carrying into the next input, for the same reason
// as in ContentVersionUpload.
expandedFilePaths.Clear();
numInVars++;
}
if (numInVars == 0)
{
throw new ServiceException(DataUtils.TT("The input '{0}' is required.", "FolderId"));
}

String batch = this.BuildSObjectsXml(resultsToBatch, "Document");
context.Fj("XMLBatchContent", batch);
context.xI();
		}
public string GetLabel()
{
    var result = "";
    return result;
}
}
}
