/*
 * Routes connector operations and runs INSERT, SELECT and table-metadata requests against
 * worksheets, using drive item URLs of the form .../items/{workbook}/workbook/worksheets/{sheet}.
 * Each handler derives from WorkbookReader and calls base.Initialize(context) first. It then fills
 * RequestNode with settings such as url, postdata, request type and element mappings, and passes
 * it through the context to an ODataRequestHandler or another executor. Response rows come back
 * through the handler's own callback when it passes itself along. TableMetadataHandler writes an
 * Id column whose other:lastColumn and OTHER:HEADERINDEX values PagedRowsHandler reads back to
 * build its page ranges. StringLengthComparer sorts cell keys by length and then by text, so
 * column keys come out in sheet order (b before aa).
 */
using System;
using System.Collections;
namespace ExcelOnline.Settings {
		
		internal class AuthOperationHandler:  WorkbookReader, IExecutor {
			/// <summary>
			/// Dispatches on the operationName input, and each matched branch returns at once. A
			/// name that matches no branch falls through, and nothing is run.
			/// </summary>
			public void Execute(ConnectorContext context) {
				base.Initialize(context);
				string operationName = context.lY("operationName");
				Connection.u(context.lY("constraintType"), operationName);
				// The AzureMSI pair must be tested before the plain GetOAuthAccessToken case. That
				// case matches on the operation name alone and would otherwise take these requests
				// to AccessTokenCommand instead of hVd.
				bool matched = ValueHelper.Iv (operationName , "GetOAuthAccessToken") && ValueHelper.Iv(RequestNode.lB("") , "AzureMSI");	
				if (matched) {
					//GetOAuthAccessToken - Generate OAuth Access Token
					context.DK(new hVd(), RequestNode);
					return;
				}
				matched = ValueHelper.Iv (operationName , "GetOAuthAccessToken");	
				if (matched) {
					//GetOAuthAccessToken - Generate OAuth Access Token
					context.DK(new AccessTokenCommand(), RequestNode);
					return;
				}
				matched = ValueHelper.Iv (operationName , "GetOAuthAuthorizationURL");	
				if (matched) {
					//GetOAuthAuthorizationURL - Generate OAuth Authorization URL
					context.DK(new AuthUrlCommand(), RequestNode);
					return;
				}
				matched = ValueHelper.Iv (operationName , "RefreshOAuthAccessToken");	
				if (matched) {
					//RefreshOAuthAccessToken - Refresh OAuth Access Token
					context.DK(new RefreshTokenCommand(), RequestNode);
					return;
				}
				matched = ValueHelper.Iv (operationName , "GetAdminOAuthAuthorizationUrl");	
				if (matched) {
					//GetAdminOAuthAuthorizationUrl - Generate Admin OAuth Authorization URL
					context.DK(new AdminAuthCommand(), RequestNode);
					return;
				}
				matched = ValueHelper.Iv (operationName , "AddWorksheet");	
				if (matched) {
					//AddWorksheet - Add Worksheet
					context.DK(new AddWorksheetCommand(), RequestNode);
					return;
				}
			}
			
			public string Label3() {
				string label = "";
				return label;
			}
		}
		
		
		///////InsertBatch//////
		internal class RowInsertHandler:  WorkbookReader, IExecutor ,  IResponseHandler {
			
			/// <summary>
			/// Writes either a single row after the last used row, or, in batch mode, every row of
			/// a temp table in one PATCH. In both modes the response rows come back through
			/// OnRowReceived.
			/// </summary>
			public void Execute(ConnectorContext context) {
				base.Initialize(context);
				// An INSERT that targets a range is rejected with a 500 error before any request
				// setting is touched.
				bool hasRange = UsedRange != null;	
				if (hasRange) {
					throw ErrorMessages.CreateError("500", "[{0}] statement with range is not supported", new object[] { "INSERT" });
				}
				// These settings make the response map json/rowIndex to rss:rowIndex, which
				// OnRowReceived reads to number the rows it reports.
				RequestNode.FT("repeatelementxpath","/json/values[i]");
				RequestNode.FT("pushprefix","excel");
				RequestNode.FT("requesttype","PATCH");
				RequestNode.FT("elementpath#","json/rowIndex");
				RequestNode.FT("elementname#","rss:rowIndex");
				base.SetExternalToken(RequestNode, base.Sheet);
				// Batch mode is chosen when Query.S().X() is non-null. Both S() calls must return
				// non-null for the second test to be reached.
				bool isBatch = Query.S() != null && Query.S().X() != null;	
				if (!isBatch) {
					// When hsg.A does not hold for the context, the work is handed to an hsg built
					// from this handler, and the method returns without writing a row.
					bool sheetExists = hsg.A(context.Ue());	
					if (!sheetExists) {
						//create Worksheet
						context.lN(new hsg(this));
						return;
					}
					string worksheetsPath = this.GetDrivePath(null)+"/items/"+base.WorkbookId+"/workbook/worksheets/";
					// The target row is one past the value the helper returns. For example, a
					// return of 5 writes the new row at row 6, and ValidateRowId checks that
					// number before the payload is built.
					int rowId = this.ReadUsedColumnCount(Context, RequestNode, worksheetsPath, base.SheetId)+1;
					this.ValidateRowId(rowId);
					string postData = base.BuildValuesPayload(rowId);
					
					// The address part of the URL is SkipToken, appended directly after the sheet
					// id.
					string url = this.GetDrivePath(null)+"/items/"+base.WorkbookId+"/workbook/worksheets/"+base.SheetId+"/"+base.SkipToken;
					
					RequestNode.FT("url", url);
					RequestNode.FT("postdata", postData);
					// This handler is passed as the response handler, so each returned row reaches
					// OnRowReceived.
					Context.Ks(new ODataRequestHandler(), RequestNode, this);
				} else {
					// collectResults is set before InsertBatch runs, so OnRowReceived stores each
					// response row for LastResultInfo instead of emitting it.
					this.collectResults = true;
					try {
						this.InsertBatch();
					} catch (System.Exception  ex) {
						// Any failure inside the batch surfaces as a single 500
						// ConnectorException, with the text of the original exception appended.
						throw new ConnectorException("500",ValueHelper.mC("Batch {0} failed.","Insert") + " " + ValueHelper.Wg(ex));
					}
				}
			}
			
			/// <summary>
			/// Reads all rows of the temp table named by the query expression and builds one
			/// RowBlock per row. It sends them as a single {"values": ...} PATCH to a range address
			/// that starts after the last used row. It then rebuilds LastResultInfo from the
			/// collected responses and finally hands the temp table to Kn.
			/// </summary>
			private void InsertBatch(){
				string tempTable =	((IExpression)Query.S().X()).u();		
				gBV store = Connection.FZ();
				global::RowData rows = store.d(new SelectItem(tempTable));
				TextWriter payload = new TextWriter();
				
				// With no rows, the payload stays empty and the range address falls back to
				// whatever SkipToken already holds.
				bool hasRows = rows != null&&rows.MD() > 0;
				if (hasRows) {
					SortedMap<int, WorkbookReader.RowBlock> blocks = new SortedRowMap<int, WorkbookReader.RowBlock>();
					HeaderSet headers = new HeaderSet(rows, Query.S().X().wT(), Query.S().wT(), Query.S().hZ(), Connection);
					// The loop index keys each block in arrival order, and the loop runs for as
					// long as rows.Ms() holds.
					for(int index=0; rows.Ms();index++) {
						WorkbookReader.RowBlock block = this.BuildRowBlock(headers, rows, -1);
						blocks.vp(index, block);
					}
					string worksheetsPath = this.GetDrivePath(null)+"/items/"+base.WorkbookId+"/workbook/worksheets/";
					int startRow = this.ReadUsedColumnCount(Context, RequestNode,worksheetsPath, base.SheetId)+1;
					WorkbookReader.RangeTracker tracker = new WorkbookReader.RangeTracker(blocks);
					// The address spans from startRow over rows.MD()-1 further rows. For example,
					// a startRow of 6 with three rows passes 6 and 2.
					base.SkipToken = tracker.FormatAddress(startRow, rows.MD()-1);
					// The values text is built from the same tracker, so the payload and the
					// address describe the same set of rows.
					string values = this.BuildRangeValues(tracker);
					payload.Us("{");
					payload.Us(ValueHelper.Iz("values", true)).Us(":");
					payload.Us(values);
					payload.Us("}");
				}
				
				string url = this.GetDrivePath(null)+"/items/"+base.WorkbookId+"/workbook/worksheets/"+base.SheetId+"/range(address='"+base.SkipToken+"')";
				RequestNode.FT("url", url);
				
				RequestNode.FT("postdata", payload.ToString());
				
				Context.Ks(new ODataRequestHandler(), RequestNode, this);  
				FieldDescriptor[] resultColumns = new FieldDescriptor[1];
				string[] sourceKeys = new string[]{"id"};
				resultColumns[0] = new FieldDescriptor("id", 11, 7);
				try {
					// LastResultInfo goes through Kn and then receives the resultColumns schema
					// through P, before any info row is written to it.
					store.Kn("LastResultInfo");
					store.P(resultColumns);    
				} catch (System.Exception  ex) {
					throw new ConnectorException("",ExceptionMessage.V(ex));
				}
				// Each collected response row becomes one LastResultInfo row, so the number of
				// result rows equals the number of responses received.
				for(int resultIndex=0; resultIndex<this.results.n(); resultIndex++) {
					RowData result = this.results.n(resultIndex);
					RowData info = Context.aY();
					string message = result.lB("message");
					info.FT("ErrorMessage", message);
					// Success is "True" only when kV holds for the message, and "False" otherwise.
					info.FT("Success", ValueHelper.kV(message) ? "True":"False");
					for(int keyIndex=0; keyIndex<sourceKeys.Length; keyIndex++) {
						// Source keys for which kV holds are skipped.
						if (ValueHelper.kV(sourceKeys[keyIndex])) {
							continue;
						}
						// sourceKeys and resultColumns are indexed in parallel, so the two arrays
						// must keep the same length and order.
						info.FT(resultColumns[keyIndex].f() , result.lB(sourceKeys[keyIndex]));
					}
					try {
						store.H("LastResultInfo", info);
					} catch (System.Exception  ex) {
						throw new ConnectorException("",ExceptionMessage.V(ex));
					}
				}
				// The temp table is handed to Kn only after all result rows are stored.
				try {store.Kn(tempTable);} catch (System.Exception  ex) {
					throw new ConnectorException("",ExceptionMessage.V(ex));
				}
			}
			
			/// <summary>
			/// Assigns consecutive Ids to response rows, starting one past the rss:rowIndex of the
			/// first row. For example, a rowIndex of 5 yields Ids 6, 7, 8 and so on.
			/// </summary>
			public void OnRowReceived(RowData row) {
				// A negative nextRowId means no row has arrived yet, so only the first row sets
				// the base.
				if (this.nextRowId < 0) {
					this.nextRowId = ValueHelper.IN(row.lB("rss:rowIndex") , 0) + 1;
				}
				Context.Dr("Id", (this.nextRowId++).ToString());
				// In batch mode a copy of the row is kept for LastResultInfo. Otherwise the row
				// goes straight out through Context.ag().
				if (this.collectResults) {
					RowData result = Context.aY();
					result.lx(true);
					ValueHelper.id(Context.UZ(), result, false);
					this.results.Add(result);
				} else {
					Context.ag();
				}
			}
			
			public string Label2() {
				string label = null;
				return label;
			}
			/// <summary>
			/// Selects between storing response rows and emitting them, and is set only by the
			/// batch path.
			/// </summary>
			bool collectResults = false;
			RowList<RowData> results = new RowList<RowData>();
			/// <summary>
			/// The value -1 is the sentinel for "not yet based on a response rowIndex".
			/// </summary>
			int nextRowId = -1;
		}
		
		
		///////Select//////
		internal class PagedRowsHandler:  WorkbookReader, IExecutor , IResponseHandler {
			/// <summary>
			/// The first sheet row of the current page, which is parsed from rows@next on every
			/// call after the first.
			/// </summary>
			int startRow = 0;
			/// <summary>
			/// Counts the rows received in this page, both to number them and to detect a full
			/// page.
			/// </summary>
			int receivedCount = 0;
			PageProvider pageProvider;
			private string nextLink;
			private int idColumnIndex;
			/// <summary>
			/// Reads one page of rows as an A1-style range. The first call, which has no rows@next,
			/// only primes the page cursor and returns. Each later call parses its start row from
			/// rows@next, clips the page to the used rows and sends one range request.
			/// </summary>
			public void Execute(ConnectorContext context) {
				base.Initialize(context);
				// idField carries other:lastColumn and OTHER:HEADERINDEX, the keys that
				// TableMetadataHandler.WriteIdColumn emits.
				FieldDescriptor idField = this.foo.V(0);
				this.pageProvider = (PageProvider)Context.lv("PageProvider");
				this.nextLink = RequestNode.lB("rows@next");
				// The page size defaults to 20000. A value of -1 or anything above 20000 is
				// clamped to 20000, and a positive Query.o().G() then lowers it further. For
				// example, a setting of 50000 with a G() of 500 gives 500.
				this.PageSize = Connection.Ng("PageSize", 20000);
				if (this.PageSize == -1 || this.PageSize > 20000) {
					this.PageSize = 20000;
				}
				if (this.Query.o().G() > 0) {
					this.PageSize = System.Math.Min(this.PageSize , this.Query.o().G());
				}
				// Without a next link, the cursor gets the page size and a start row taken from
				// the current HeaderRowIndex. The value passed to vU is "foo", and no request is
				// sent.
				if (ValueHelper.kV(this.nextLink)) {
					this.startRow = this.HeaderRowIndex;
					((PageCursor)(object)this.pageProvider).E(this.PageSize);
					((PageCursor)(object)this.pageProvider).S(this.startRow);
					base.SetExternalToken(RequestNode, base.Sheet);
					this.pageProvider.vU("foo");
					return;
				}
				int[] cursorState = new int[1];
				this.startRow = PageCursor.t(this.nextLink , cursorState);
				// The page starts at the later of the cursor row and Query.o().t(). Its end is
				// measured from the cursor row, so a larger t() shortens the page rather than
				// shifting it.
				int firstRow = Math.Max(this.startRow , this.Query.o().t());
				int lastRow = this.startRow + this.PageSize;
				
				this.ConfigureRequest();
				string worksheetsPath = this.GetDrivePath(null)+"/items/"+base.WorkbookId+"/workbook/worksheets/";
				int lastUsedRow = this.ReadUsedColumnCount(Context, RequestNode,worksheetsPath, base.SheetId);
				string lastColumn = idField.pU("other:lastColumn");
				// The end row is clipped to the last used row. For example, a start of 2 with a
				// page size of 20000 and 150 used rows ends at row 150.
				if (lastRow > lastUsedRow) {
					lastRow = lastUsedRow;
				}
				// When the clipped end falls before the start, the sheet is exhausted and the
				// method returns without a request, so no further page is requested.
				if (firstRow > lastRow) {
					return;
				}
				// HeaderRowIndex is replaced here from the metadata (default 1). This happens
				// after startRow has been read, so the subtraction in OnPageRowReceived uses the
				// stored header index.
				this.HeaderRowIndex = ValueHelper.IN (idField.pU("OTHER:HEADERINDEX") , 1);
				this.idColumnIndex = this.FindIdColumnIndex();
				
				TextWriter url = new TextWriter();
				url.Us(worksheetsPath).Us(base.SheetId);
				string range = this.BuildRangeAddress(lastColumn, lastRow, firstRow);
				this.AppendRangeAddress(url, range, this.idColumnIndex, lastColumn, lastUsedRow + "", idField);
				RequestNode.FT("url", url.ToString());
				// The response rowIndex is mapped to __startrow.
				RequestNode.FT("elementmap:path#", "json/rowIndex");
				RequestNode.FT("elementmap:name#", "__startrow");
				base.SetExternalToken(RequestNode, base.Sheet);
				Context.Ks(new ODataRequestHandler(), RequestNode, this);
			}
			
			/// <summary>
			/// Numbers each row relative to the header, fills it through FillRowRequest and emits
			/// it only when that returns true. For example, startRow 2 with HeaderRowIndex 1
			/// numbers the first row 1.
			/// </summary>
			public void OnPageRowReceived(RowData row) {
				bool filled = this.FillRowRequest(row, this.receivedCount + this.startRow - this.HeaderRowIndex, this.idColumnIndex, this.HeaderRowIndex);
				if (filled){
					Context.ag();
				}
				this.receivedCount++;
				// Only a full page pushes the next start row (startRow + PageSize) to the
				// provider. A short page therefore ends the paging.
				if (this.receivedCount == this.PageSize) {
					this.pageProvider.vU((this.startRow + this.PageSize)+"");
				}
			}	
			protected internal string BuildRangeAddress(string lastColumn, int endRow, int beginRow)
			{
				string result;
				string address;
				// The column part comes from ValueHelper.Ig(lastColumn, "Z"), so rows 2 to 101
				// give "A2:" followed by that column and 101.
				address = "A"+beginRow+":"+ValueHelper.Ig(lastColumn, "Z")+endRow;
				result = address;
				return result;
			}
			public string Label4() {
				string label = null;
				return label;
			}
			
		}
		
		
		///////TableMetadata//////
		internal class TableMetadataHandler:  WorkbookReader, IExecutor {
			/// <summary>
			/// Shared by the Id column and every other column, so all emitted names pass through
			/// one generator.
			/// </summary>
			ColumnNameGenerator nameGenerator = new ColumnNameGenerator();
			/// <summary>
			/// Position in the response array of the header row (or first data row) currently in
			/// use.
			/// </summary>
			int rowIndex = 0;
			/// <summary>
			/// Both counts start at -1, meaning "not read yet", so ReadSheetDimensions reads them
			/// from the first response row only once.
			/// </summary>
			int columnCount = -1;
			int rowCount = -1;
			int startColumnIndex = 0;
			private string baseSchemaName;
			
			/// <summary>
			/// Resolves the table's schema and reads a sample of the sheet with one of the
			/// TypeDetectionScheme layouts. It derives a column list from the response and then
			/// emits the Id column followed by one description row per sheet column.
			/// </summary>
			public void Execute(ConnectorContext context) {
				base.Initialize(context);
				this.SetTableNameFromQuery();
				this.HeaderRowIndex = 0;
				ColumnList columns = new ColumnList();
				SchemaInfo schema = QueryRewriter.E(context, base.TableName, true);
				base.ApplyDefinedRange(schema);
				this.baseSchemaName = schema.H();
				string sheetId = schema.pU("other:SheetId");
				string workbookId = schema.pU("other:WorkbookId");
				
				// When kV holds for the schema's WorkbookId, no worksheet matches the defined
				// table, and a 500 error is thrown.
				if (ValueHelper.kV(workbookId)) {
					throw ErrorMessages.CreateError("500", "A worksheet could not be found that matches the definition of the define table [{0}]", new object[] { base.TableName });
				}
				string worksheetsPath = GetDrivePath(schema.pU("DriveId")) + "/items/"+workbookId+"/workbook/worksheets/";
				bool useSimpleNames = ValueHelper.IP(Connection.DQ("UseSimpleNames"), false);
				string culture = RequestNode.lB("culture");
				this.HasHeader = ValueHelper.IP(RequestNode.lB("header"), true);
				int rowScanDepth = 0;
				int maxRow = 0;
				// The four repeat elements come back as four equal sections of the response, and
				// IndexSections depends on this. ColumnFormat and None ask for text, numberFormat,
				// valueTypes and formulas, and sample 100 rows with a header or 1 without.
				if (ValueHelper.Iv("ColumnFormat", this.TypeDetectionScheme) || ValueHelper.Iv("None", this.TypeDetectionScheme)) {
					RequestNode.Kc("repeatelementxpath","/json/text[i]",0);
					RequestNode.Kc("repeatelementxpath","/json/numberFormat[i]",1);
					RequestNode.Kc("repeatelementxpath","/json/valueTypes[i]",2);
					RequestNode.Kc("repeatelementxpath","/json/formulas[i]",3);
					if (this.HasHeader) {
						maxRow = 100;
					}else {
						maxRow = 1;
					}
				}
				else if (ValueHelper.Iv("RowScan", this.TypeDetectionScheme)) {
					// RowScan asks for values first and samples RowScanDepth rows. When the depth
					// is not positive, maxRow stays 0.
					rowScanDepth = ValueHelper.IN(RequestNode.lB("RowScanDepth") , 0);
					RequestNode.Kc("repeatelementxpath","/json/values[i]",0);
					RequestNode.Kc("repeatelementxpath","/json/numberFormat[i]",1);
					RequestNode.Kc("repeatelementxpath","/json/text[i]",2);
					RequestNode.Kc("repeatelementxpath","/json/formulas[i]",3);
					if (rowScanDepth > 0) {
						maxRow = rowScanDepth;
					}
				}
				
				// These mappings put column count, row count and row index on each response row,
				// where ReadSheetDimensions reads them.
				RequestNode.FT("elementpath#","json/columnCount");
				RequestNode.FT("elementname#","rss:colcount");
				RequestNode.FT("elementpath#","json/rowCount");
				RequestNode.FT("elementname#","rss:rowcount");
				RequestNode.FT("elementpath#","json/rowIndex");
				RequestNode.FT("elementname#","rss:rowindex");
				RequestNode.FT("useIndexParentNodes","true");
				RequestNode.FT("requesttype","GET");
				RequestNode.FT("pushprefix","excel");
				RequestNode.FT("pushRepeatElementName","true");
				base.SetExternalToken(RequestNode, schema);
				// This must run before the range is built. It sets MaxRows, Label,
				// startColumnIndex and RowOffset, which the range text and the later column output
				// use.
				string lastColumn = this.LoadUsedRange(worksheetsPath,sheetId);
				IExecutor executor;
				if (this.HasHeader) {
					string range = "";
					// With a header, an explicit address is requested. For example, lastColumn "D"
					// with a depth of 50 gives Range(address='A1:D50'), and a defined used range
					// instead has its end row moved to start plus depth.
					if (ValueHelper.Iv("RowScan", this.TypeDetectionScheme) && rowScanDepth > 0) {
						if (this.UsedRange == null) {
							range = "Range(address='A1:"+lastColumn+rowScanDepth+"')";
						}
						else {
							this.UsedRange.SetEndRow(this.UsedRange.GetStartRow()+rowScanDepth);
							range = this.UsedRange.ToExcelRangeFormula();
						}
					}
					else {
						if (this.HasDefinedRange && this.UsedRange != null) {
							range = this.UsedRange.ToExcelRangeFormula();
						}else {
							range = "Range(address='A1:"+lastColumn+maxRow+"')";
						}
					}
					string url = worksheetsPath+sheetId+"/"+range;
					RequestNode.FT("url",url);
					executor = new ODataRequestHandler();
				}
				else {
					// Without a header, RangeReadCommand receives either a maxrow limit or a range
					// string in place of an address in the URL.
					if (this.UsedRange == null) {
						RequestNode.FT("maxrow",ValueHelper.kQ( maxRow));
					}else if (this.HasDefinedRange) {
						// The start row and column are swapped out only to build the range string,
						// then restored. GetColumnLetters, WriteColumns and WriteColumnIndex still
						// need the original start column.
						int savedStartRow = this.UsedRange.GetStartRow();
						int savedStartColumn = this.UsedRange.GetStartColumnIndex();
						this.UsedRange.SetStartRow(this.RowOffset);
						this.UsedRange.SetStartColumnIndex(0);
						RequestNode.FT("range",this.UsedRange.ToRangeString());
						this.UsedRange.SetStartRow(savedStartRow);
						this.UsedRange.SetStartColumnIndex(savedStartColumn);
					}else if ((rowScanDepth > 0 && ValueHelper.Iv("RowScan", this.TypeDetectionScheme)) || ValueHelper.Iv("ColumnFormat", this.TypeDetectionScheme)) {
						RequestNode.FT("range",this.UsedRange.ToRangeString());
					}
					RequestNode.FT("url",worksheetsPath);
					if (!ValueHelper.Iv("RowScan", this.TypeDetectionScheme)) {
						// RowScan leaves out the start row number.
						RequestNode.FT("OTHER:STARTROWNUMBER",this.RowOffset+"");
					}
					
					RequestNode.FT("lastColumn",lastColumn);
					RequestNode.FT("isListColumns", "true");
					RequestNode.FT("sheetname", sheetId);
					executor = new RangeReadCommand();
				}
				
				RowData[] rows = Context.Dv(executor, RequestNode);	
				if (ValueHelper.Iv("ColumnFormat", this.TypeDetectionScheme)) {
					this.AddFormattedColumns(rows,columns);
				}else if (ValueHelper.Iv("RowScan", this.TypeDetectionScheme)) {
					ColumnIndexMap sections = this.IndexSections(rows);
					// This is the distance from the value section to the formulas section, so that
					// row + formulaOffset is the same sheet row in the formulas section. For
					// example, 40 rows make sections of 10; if values start at 0 and formulas at
					// 30, the offset is 30.
					int formulaOffset = sections.E("formulas")-sections.E(WorkbookReader.ResolveValueRender(this.ValueRenderOption));
					if (this.HasHeader) {
						this.AddHeaderColumns(rows,columns,sections);
					}else {
						this.AddLetterColumns(rows,columns,sections);
					}
					this.ScanColumnTypes(culture, this.TypeDetectionScheme, rowScanDepth, rows, columns, formulaOffset);
				}else if (ValueHelper.Iv("None", this.TypeDetectionScheme)) {
					this.AddTextColumns(rows,columns);
				}
				this.WriteColumns(useSimpleNames, columns);
			}
			
			/// <summary>
			/// Fetches the sheet's used-range address and keeps only the part after "!". For
			/// example, "Sheet1!A1:D20" becomes A1:D20. It then sets MaxRows to the end row (or
			/// 100), Label to the end column letters (or "C") and RowOffset to the start row, plus
			/// one when there is a header.
			/// </summary>
			private string LoadUsedRange(string worksheetsPath, string sheetId)
			{
				RowData request = this.Context.aY();
				// The address request starts as a copy of RequestNode, so it carries the same
				// token and settings without changing them.
				ValueHelper.id(RequestNode, request, false);
				request.FT("url", worksheetsPath+sheetId+"/usedRange/address");
				request.Kc("repeatelementxpath","/json",0);
				RowData[] response = this.Context.Dv(new ODataRequestHandler(), request);

				string address = response[0].lB("excel:value");
				string rangeText = ValueHelper.mm(address, "!")[1];
				RangeAddress usedRange = new RangeAddress(rangeText);
				if (usedRange.GetEndRow() > 0) {
					this.MaxRows = usedRange.GetEndRow();
				}else {
					this.MaxRows = 100;
				}
				if (usedRange.GetEndColumnLetters() != null) {
					base.Label = usedRange.GetEndColumnLetters();
				}else {
					base.Label = "C";
				}
				this.startColumnIndex = usedRange.GetStartColumnIndex();
				if (this.HasHeader) {
					this.RowOffset = usedRange.GetStartRow()+1;
				}else {
					this.RowOffset = usedRange.GetStartRow();
				}
				string lastColumn =  base.Label;	
				return lastColumn;
			}
			
			/// <summary>
			/// Used by the None scheme, and every column it produces is typed string with the
			/// format "text".
			/// </summary>
			private void AddTextColumns(RowData[] rows, ColumnList columns) {
				this.ReadSheetDimensions(rows);
				if (this.HasHeader) {
					ColumnIndexMap sections = this.IndexSections(rows);
					this.LocateHeaderRow(rows, sections);
					int headerCount = rows[this.rowIndex].lp("excel:_");
					string name=null;
					for(int i=0; i<headerCount; i++) {
						// Blank header cells take their column letters as their name.
						name = rows[this.rowIndex].DZ("excel:_" , i);
						if (ValueHelper.kV(name)) {
							name = this.GetColumnLetters(i);
						}
						columns.Add(new WorkbookReader.AccessTokenSet(name, "string", "text"));
					}
				}else {
					int firstRow=0;
					string[] keys =rows[firstRow].lh("excel:*");
					// Sorting by length and then by text keeps keys in sheet column order.
					// Substring(6) then drops the six-character "excel:" prefix, and the "_" key
					// is skipped.
					ValueHelper.me(keys, new StringLengthComparer());
					string key=null;
					string name=null;
					foreach(string entry in keys) {
						key = entry;
						name = key.ToUpper().Substring(6);
						if ("_".Equals(name)) {
							continue;
						}
						columns.Add(new WorkbookReader.AccessTokenSet(name, "string", "text"));
					}
				}
			}
			
			/// <summary>
			/// Types columns from the ColumnFormat sections. A formula cell with AllowFormula gives
			/// the "@" type. A General format gives decimal for Double, boolean for Boolean and
			/// string for anything else. Any other number format is typed through
			/// ExcelFormatter.GetFormatType.
			/// </summary>
			private void AddFormattedColumns(RowData[] rows, ColumnList columns) {
				this.ReadSheetDimensions(rows);
				if (this.HasHeader) {
					ColumnIndexMap sections = this.IndexSections(rows);
					this.LocateHeaderRow(rows, sections);
					int headerCount = rows[this.rowIndex].lp("excel:_");
					string[] names = new string[headerCount];
					string[] valueTypes = new string[headerCount];
					string[] formulas = new string[headerCount];
					string[] numberFormats = new string[headerCount];
					for(int i=0; i<headerCount; i++) {
						names[i] = rows[this.rowIndex].DZ("excel:_" , i);
						if (ValueHelper.kV(names[i])) {
							if (this.HasDefinedRange) {
								names[i] = this.GetColumnLetters(i + this.startColumnIndex);
							}else {
								names[i] = this.GetColumnLetters(i);
							}
						}
						// Adding HeaderRowIndex to each section's start reads the same sheet row
						// in the valueTypes, formulas and numberFormat sections.
						valueTypes[i] = rows[sections.E("valueTypes") + this.HeaderRowIndex].DZ("excel:_" , i);
						formulas[i] = rows[sections.E("formulas") + this.HeaderRowIndex].DZ("excel:_" , i);
						numberFormats[i] = rows[sections.E("numberFormat") + this.HeaderRowIndex].DZ("excel:_" , i);
					}
					for(int i=0; i<names.Length; i++) {
						string numberFormat;
						string valueType;
						string name;
						numberFormat = numberFormats[i];
						valueType = valueTypes[i];
						name = names[i];
						// Columns before startColumnIndex-1 are forced to "@".
						if (i < this.startColumnIndex-1) {
							columns.Add(new WorkbookReader.AccessTokenSet(name, ExcelFormatter.GetFormatType("@"), "@"));
						}else {
							String dataType;
							if (formulas[i].StartsWith("=") && this.AllowFormula) {
								dataType = ExcelFormatter.GetFormatType("@");
							}else if (ValueHelper.Iv(numberFormat,"General")) {
								if (ValueHelper.Iv(valueType, "Double")) {
									dataType = "decimal";
								}else if (ValueHelper.Iv(valueType, "Boolean")) {
									dataType = "boolean";
								}else {
									dataType = "string";
								}
							}else {
								dataType = ExcelFormatter.GetFormatType(numberFormat);
							}
							columns.Add(new WorkbookReader.AccessTokenSet(name, dataType, numberFormat));
						}
					}
				}else {
					// Without a header, fixed response rows are used: row 0 supplies the format,
					// row 2 is checked for a leading "=", and row 3 is checked for "String".
					int keyRow = 2;
					int valueRow = 0;
					int typeRow = 3;
					string[] keys = rows[keyRow].lh("excel:*");
					ValueHelper.me(keys, new StringLengthComparer());
					string key=null;
					for(int i=0; i<keys.Length; i++) {
						key = keys[i];
						string name = key.ToUpper().Substring(6);
						if ("_".Equals(name)) {
							continue;
						}
						if (i < this.startColumnIndex-1) {
							columns.Add(new WorkbookReader.AccessTokenSet(name, ExcelFormatter.GetFormatType("@"), "@"));
						}else {
							string cellKey = "excel:"+RangeAddress.ToColumnLetters(i).ToLower();
							String dataType;
							if (ValueHelper.R(rows[keyRow].lB(cellKey), "=", true) && this.AllowFormula) {
								dataType = "string";
							}else {
								dataType = ValueHelper.Iv(rows[typeRow].lB(cellKey), "String") ? "@" : ExcelFormatter.GetFormatType(rows[valueRow].lB(cellKey));
							}
							columns.Add(new WorkbookReader.AccessTokenSet(name, dataType, rows[valueRow].lB(cellKey)));
						}
					}
				}
			}
			
			/// <summary>
			/// Splits the response into four equal quarters and records each quarter's start under
			/// the repeat-element name of its first row. For example, 40 rows give starts 0, 10, 20
			/// and 30; leftover rows fall into the last quarter.
			/// </summary>
			private ColumnIndexMap IndexSections(RowData[] rows) {
				int firstSection = 0;
				int sectionSize = rows.Length/4;
				int thirdSection = sectionSize*2;
				int fourthSection = sectionSize*3;
				string firstName = rows[firstSection].lB("json:repeatElementName");
				string secondName = rows[sectionSize].lB("json:repeatElementName");
				string thirdName = rows[thirdSection].lB("json:repeatElementName");
				string fourthName = rows[fourthSection].lB("json:repeatElementName");
				ColumnIndexMap sections = new ColumnIndexMap();
				sections.n(firstName,firstSection);
				sections.n(secondName,sectionSize);
				sections.n(thirdName,thirdSection);
				sections.n(fourthName,fourthSection);
				ColumnIndexMap result = sections;
				return result;
			}
			
			/// <summary>
			/// Moves rowIndex to the value section and skips empty rows, stopping before the last
			/// row. It then takes header names, using column letters for blank ones. Wider rows
			/// seen from rowIndex up to rows.Length/4 add letter-named columns. For example, 3
			/// headers and a 5-cell row add columns for indices 3 and 4.
			/// </summary>
			private void AddHeaderColumns(RowData[] rows, ColumnList columns, ColumnIndexMap sections) {
				this.ReadSheetDimensions(rows);
				this.rowIndex+=sections.E(WorkbookReader.ResolveValueRender(this.ValueRenderOption));
				while (this.rowIndex < rows.Length-1 && this.AreAllColumnsEmpty(rows[this.rowIndex])) {
					this.rowIndex++;
				}
				int headerCount = rows[this.rowIndex].lp("excel:_");
				int maxCount = headerCount;
				String name;
				for(int i=0; i<headerCount; i++) {
					name = rows[this.rowIndex].DZ("excel:_" , i).Trim();
					if (ValueHelper.kV(name)) {
						name = this.GetColumnLetters(i);
					}
					this.AddColumn(columns,ValueHelper.kL(name));
				}
				for(int i=this.rowIndex; i<rows.Length/4; i++) {
					if (rows[i].lp("excel:_") > maxCount) {
						maxCount = rows[i].lp("excel:_");
					}
				}
				for(int i=headerCount; i<maxCount; i++) {
					this.AddColumn(columns,this.GetColumnLetters(i));
				}
			}
			
			/// <summary>
			/// Adds one column per cell key of every row in the first quarter, in sorted key order.
			/// Without a header AddColumn drops repeats, so a key seen in several rows is added
			/// once.
			/// </summary>
			private void AddLetterColumns(RowData[] rows, ColumnList columns, ColumnIndexMap sections) {
				this.ReadSheetDimensions(rows);
				this.rowIndex+=sections.E(WorkbookReader.ResolveValueRender(this.ValueRenderOption));
				for(int i=0; i<rows.Length/4; i++) {
					String[] keys = rows[i].lh("excel:*");
					ValueHelper.me(keys, new StringLengthComparer());
					String key=null;
					String name=null;
					foreach(string entry in keys) {
						key = entry;
						name = key.ToUpper().Substring(6);
						this.AddColumn(columns,name);
					}
				}
			}
			
			/// <summary>
			/// Starts at the text section and skips empty rows. When the following row is still
			/// text, the header index is advanced by one more.
			/// </summary>
			private void LocateHeaderRow(RowData[] rows, ColumnIndexMap sections) {
				int total = rows.Length;
				this.rowIndex = sections.E("text");
				this.rowIndex = this.SkipEmptyRows(rows,  this.rowIndex, total);
				if (this.HasHeader && this.IsNextText(rows, this.rowIndex, total)) {
					this.HeaderRowIndex++;
					this.SkipEmptyRows(rows,  this.rowIndex + 1, total);
				}
			}
			
			/// <summary>
			/// Each skipped row also increments HeaderRowIndex. The walk stops at the last row that
			/// still has a text row after it, so it never leaves the text section.
			/// </summary>
			private int SkipEmptyRows(RowData[] rows, int index, int total) {
				while (this.AreAllColumnsEmpty(rows[index]) && this.IsNextText(rows, index, total)) {
					this.HeaderRowIndex++;
					index++;
				}
				int result =  index;
				return result;
			}
			
			private bool IsNextText(RowData[] rows, int index, int total) {
				int next = index + 1;
				bool isText = next < total && ValueHelper.Iv(rows[next].lB("json:repeatelementname"), "text");	
				return isText;
			}
			
			/// <summary>
			/// The row count is row count plus row index. For example, 20 rows starting at index 3
			/// give 23.
			/// </summary>
			private void ReadSheetDimensions(RowData[] rows) {
				if (this.columnCount < 0) {
					this.columnCount = ValueHelper.kc(rows[0].lB("rss:colcount"));
				}
				if (this.rowCount < 0) {
					this.rowCount = ValueHelper.kc(rows[0].lB("rss:rowcount")) + ValueHelper.kc(rows[0].lB("rss:rowindex"));
				}
				// A sheet that returns one row, one column and a row count of one is rejected when
				// kV holds for cell excel:a.
				if (rows.Length == 1 && this.columnCount == 1 && this.rowCount == 1 && ValueHelper.kV(rows[0].lB("excel:a"))) {
					throw ErrorMessages.CreateError("500", "No columns exist on this worksheet.", new object[0]);
				}
			}
			
			private void AddColumn(ColumnList columns, string name) {
				ColumnFlags flags = new ColumnFlags();
				flags.V();
				flags.s = true;
				flags.P = true;
				flags.D = true;
				flags.Q = true;
				flags.e = true;
				flags.T = true;
				flags.c = true;
				ColumnInfo column = new ColumnInfo(name, flags);
				// A duplicate is dropped only when there is no header. With a header every column
				// is kept, and WriteColumns makes the names unique later.
				if (!(columns.Contains(column) && !this.HasHeader)) {
					columns.Add(column);
				}
			}

			private string GetColumnLetters(int index) {
				int offset = 0;
				// The offset applies only to a used range that is not a defined range. For
				// example, a start column index of 3 gives an offset of 2, so index 0 maps to
				// ColumnIndexToLetters(2).
				if (this.UsedRange != null && !this.HasDefinedRange) {
					offset = this.UsedRange.GetStartColumnIndex() - 1;
				}
				String letters = RangeAddress.ColumnIndexToLetters(index + offset);
				return letters;
			}
			
			
			/// <summary>
			/// Runs only for RowScan with a positive depth. Data rows start after the header row
			/// and span one quarter of the response, clipped to the array length.
			/// </summary>
			private void ScanColumnTypes(string culture, string scheme, int depth, RowData[] rows, ColumnList columns, int formulaOffset) {
				if (depth > 0 && NameUtil.k(scheme, "RowScan")) {
					int firstRow = 0;
					if(this.HasHeader) {
						firstRow = this.rowIndex+1;
					}else {
						firstRow = this.rowIndex;
					}
					int endRow = firstRow + rows.Length/4-1;
					if (endRow > rows.Length) {
						endRow = rows.Length;
					}
					for(int i=0; i<columns.y(); i++) {
						ColumnInfo column = (ColumnInfo)columns.u(i);
						string dataType = column.u();
						// Columns already typed "String" are not rescanned.
						if (!ValueHelper.Iv(dataType, "String")) {
							for(int row=firstRow; row<endRow; row++) {
								// Cells whose formula text starts with "=" set the column to
								// "string" via j and move on to the next row without being fed to
								// the column.
								if (this.AllowFormula && formulaOffset>0) {
									if (ValueHelper.R(rows[row+formulaOffset].DZ((this.HasHeader ? "excel:_": "excel:"+column.o().ToLower()) , this.HasHeader ? i : 0) , "=", true)) {
										column.j("string");
										continue;
									}
								}
								// With a header, the cell is read by position and passed to
								// column.u with the culture. Without a header, it is read by the
								// column's own letter key and passed to column.X.
								if (this.HasHeader) {
									column.u(rows[row].DZ("excel:_" , i) , culture);
								}else {
									column.X(rows[row].DZ("excel:"+column.o().ToLower() , 0));
								}
							}
						}
					}
				}
			}
			
			/// <summary>
			/// Emits the read-only int key column. Its other:* values record where the header sits,
			/// the sheet size and the last column, and page requests later read these back.
			/// </summary>
			private void WriteIdColumn() {
				string name = this.MakeUniqueName("Id", this.nameGenerator, false);
				Context.Dr("ColumnName", name);
				Context.Dr("TableName", RequestNode.lB("TableName"));
				Context.Dr("BaseSchemaName", this.baseSchemaName);
				Context.Dr("IsKey", "true");
				Context.Dr("DataTypeName", "int");
				Context.Dr("IsReadOnly", "true");
				Context.Dr("Description", "The primary key of the table.");
				// A defined range records its own start row as the header index; otherwise
				// RowOffset from LoadUsedRange is used.
				if (this.HasDefinedRange && this.UsedRange != null) {
					Context.Dr("OTHER:HEADERINDEX", this.UsedRange.GetStartRow()+"");
				}else {
					Context.Dr("OTHER:HEADERINDEX", this.RowOffset+"");
				}
				Context.Dr("other:columncount", this.columnCount+"");
				Context.Dr("other:rowcount", this.rowCount+"");
				Context.Dr("other:maxrow", this.MaxRows+"");
				Context.Dr("other:lastColumn", base.Label);
				Context.ag();
			}
			

			/// <summary>
			/// Writes the Id column first, then one row per column. Columns before a defined
			/// range's start are skipped when there is no header, and names equal to "_" are
			/// skipped always.
			/// </summary>
			private void WriteColumns(bool useSimpleNames, ColumnList columns) {
				this.WriteIdColumn();
				for(int i=0; i<columns.y(); i++) {
					if (this.HasDefinedRange && !this.HasHeader && this.UsedRange != null && i+1 < this.UsedRange.GetStartColumnIndex()) {
						continue;
					}
					string name;
					string dataType;
					String format="";
					object column = columns.u(i);
					// Entries are either ColumnInfo, from the RowScan paths, or AccessTokenSet,
					// from the text and format paths. For the latter its three accessors supply
					// the name, type and format.
					if (column is ColumnInfo) {
						name = this.MakeUniqueName(((ColumnInfo)column).o(), this.nameGenerator, useSimpleNames);
						dataType = ((ColumnInfo)column).u();
					}else {
						name = this.MakeUniqueName(((WorkbookReader.AccessTokenSet)column).GetAccessToken(), this.nameGenerator, useSimpleNames);
						dataType = ((WorkbookReader.AccessTokenSet)column).GetRefreshToken();
						format = ((WorkbookReader.AccessTokenSet)column).GetExpiresIn();
					}
					if (ValueHelper.Iv(name, "_")) {
						continue;
					}
					Context.Dr("ColumnName", name);
					Context.Dr("TableName", RequestNode.lB("TableName"));
					Context.Dr("BaseSchemaName", this.baseSchemaName);
					Context.Dr("IsKey", "false");
					// FormattedValue without RowScan, and the None scheme, force string. Otherwise
					// unknown maps to string and currency to decimal, while CalculatedDataType
					// keeps the raw type.
					if (ValueHelper.Iv(this.ValueRenderOption, "FormattedValue")&&!ValueHelper.Iv(TypeDetectionScheme, "RowScan") || ValueHelper.Iv(TypeDetectionScheme, "None")) {
						Context.Dr("DataTypeName", "string");
					}else {
						if (NameUtil.k(dataType, "unknown")) {
							Context.Dr("DataTypeName", "string");
						}else if (NameUtil.k(dataType, "currency")) {
							Context.Dr("DataTypeName", "decimal");
						}else {
							Context.Dr("DataTypeName", dataType);
						}
					}
					Context.Dr("other:CalculatedDataType", dataType);
					this.WriteColumnIndex(i);
					this.WriteColumnFormat(base.TypeDetectionScheme , format);
					Context.Dr("IsReadOnly", "false");
					Context.Dr("Description", "This field is dynamic and maps to the corresponding spreadsheet column.");
					Context.ag();
				}
			}
			
			/// <summary>
			/// For example, a defined range without a header that starts at column index 3 writes
			/// index 4 as 2. RowScan without a header shifts each index down by one.
			/// </summary>
			private void WriteColumnIndex(int index) {
				if (this.HasDefinedRange) {
					if (this.HasHeader) {
						Context.Dr("other:ColumnIndex", index+"");
					}else {
						if (this.UsedRange != null) {
							Context.Dr("other:ColumnIndex", (index-this.UsedRange.GetStartColumnIndex()+1)+"");
						}else {
							Context.Dr("other:ColumnIndex", (index)+"");
						}
					}
				}else {
					if (ValueHelper.Iv("RowScan", base.TypeDetectionScheme)) {
						if (!this.HasHeader) {
							Context.Dr("other:ColumnIndex", (index-1)+"");
						}else {
							Context.Dr("other:ColumnIndex", index+"");
						}
					}else {
						Context.Dr("other:ColumnIndex", index+"");
					}
				}
			}

			/// <summary>
			/// Only the ColumnFormat scheme writes the detected format; every other scheme writes
			/// "@".
			/// </summary>
			private void WriteColumnFormat(string scheme, string format) {
				if (ValueHelper.Iv("ColumnFormat", scheme)) {
					Context.Dr("OTHER:COLUMNFORMAT", format);
				}else {
					Context.Dr("OTHER:COLUMNFORMAT", "@");
				}
			}

			public string Label5() {
				string label = "";
				return label;
			}
		}
	
	internal sealed class StringLengthComparer : 
		IComparer
	{
		
		/// <summary>
		/// Shorter strings sort first, and equal lengths fall back to CompareTo. For example,
		/// "excel:b" sorts before "excel:aa". Arguments that are not strings fail at the cast.
		/// </summary>
		public int Compare(object a, object b) {
			string first = ((string)(a));
			string second = ((string)(b));
			int result;
			if ((first.Length == second.Length)) {
				result = first.CompareTo(second);
			}
			else if ((first.Length > second.Length)) {
				result = 1;
			}
			else {
				result = -1;
			}
			return result;
		}
	}
}
