/*
 * Turns record and sheet operations into Sheets API v4 HTTP requests, and maps command names to
 * the handler types that serve them. UpdateCommand gets rows either from a query through the
 * result builder or from a row source, and BuildUpdateBody turns each non-key cell that has a
 * value into one values:batchUpdate data entry. The sheet commands (create, copy, delete, resize,
 * format, rename) read context parameters, build a JSON body and pass an HttpRequest to
 * BatchRequestHandler. Those with a response handler set a Success output when the reply arrives.
 * RangeAddress parses A1 and R1C1 ranges and converts between column letters and numbers, which
 * the update, format and ordinal code all rely on.
 */
using System;using System.Data;using System.Collections;using System.Collections.Generic;using System.Linq;namespace App.Records{internal class UpdateCommand:CommandBase, ICommandHandler, IResponseHandler{
///<summary>
/// Builds an HTTP Request to update a range of cells.
/// </summary>
public override void BuildRequest(){((OperationBase)this).ResultBuilder.j();
// Rows come from BatchBuilder.f, given the query, the primary key name and a value the result
// builder returns for the lowercased key name. The body is then built by BuildUpdateBody, the same
// path ExecuteBatch takes.
BuildUpdateBody(BatchBuilder.f(Query, PrimaryKeyName, ((OperationBase)this).ResultBuilder.l().e(PrimaryKeyName.ToLower()).q()));}

/// <summary>
/// Batch path: a ValueRowBuilder is bound to the query, the column schema and the connection seen
/// as a column set, so BatchBuilder.h can turn the source rows into RowData before the shared body
/// builder runs.
/// </summary>
public override void ExecuteBatch(IRowSource rows){BuildUpdateBody(BatchBuilder.h(rows, new ValueRowBuilder(rows, Query, ColumnSchema, (IColumnSet)Connection)));}

/// <summary>
/// Sets the response options from settings and points Catalog at values:batchUpdate, then walks
/// each row's keys, skipping the primary key. With orientation ROWS the cell is the column letter
/// plus the key value, so column ordinal 3 and key 7 give ColumnNumberToName(2)+"7" = "C7".
/// Otherwise the key value is read as a column number and the ordinal as the row. Counts are
/// refreshed and EnsureRangeSize runs for each non-key column before its value is read. Only
/// non-null values add an entry, so dataIndex counts written cells, not keys. The JSON is stored as
/// postdata and sent as POST.
/// </summary>
public void BuildUpdateBody(RowData[] rows){string orientation=((OperationBase)this).Settings.mx("Orientation");JsonBuilder json=new JsonBuilder();json.T("/json/includeValuesInResponse","true",JsonFieldType<JsonFieldKind>.L);json.T("/json/valueInputOption",((OperationBase)this).Settings.mx("ValueInputOption"),JsonFieldType<JsonFieldKind>.dkn);json.T("/json/responseValueRenderOption",((OperationBase)this).Settings.mx("ValueRenderOption"),JsonFieldType<JsonFieldKind>.dkn);json.T("/json/responseDateTimeRenderOption",((OperationBase)this).Settings.mx("DateTimeRenderOption"),JsonFieldType<JsonFieldKind>.dkn);this.Catalog="https://sheets.googleapis.com/v4/spreadsheets/"+this.GetSpreadsheetId()+"/values:batchUpdate";bool forceDateFormat=Connection.rg("ForceDateFormat",true);int dataIndex=0;int rowIndex=0;for(;rowIndex<rows.Length;rowIndex++){RowData row=rows[rowIndex];HttpRequest request=asP.T();SpreadsheetOperation.CopyPropertiesTo(row, request);SpreadsheetOperation.AddErrorResult(request, this.SheetProperties);string[] keys=StringUtil.l(row,true);for(int keyIndex=0;keyIndex<keys.Length;keyIndex++){string key=keys[keyIndex];string column=key.ToLower();if(!StringUtil.mK(column, PrimaryKeyName)){string rowId=row.ContainsKey(PrimaryKeyName)?StringUtil.mC((string)row.A(PrimaryKeyName), ""):"";string cell=StringUtil.mK(orientation, "ROWS")?RangeAddress.ColumnNumberToName(GetColumnOrdinal(column)-1)+rowId:RangeAddress.ColumnNumberToName(StringUtil.mF(rowId,0)-1)+GetColumnOrdinal(column);string range="'"+GetSheetName()+"'!"+cell;if(StringUtil.mK(((OperationBase)this).Settings.mx("orientation"), "COLUMNS")){range="'"+GetSheetName()+"'!"+RangeAddress.ColumnNumberToName(StringUtil.SU(rowId)-1)+GetColumnOrdinal(column);}CurrentColumnCount=GetColumnCount();CurrentRowCount=GetRowCount();EnsureRangeSize(1,column);string value=row.ContainsKey(column)?StringUtil.mC((string)row.A(column), ""):null;string formatted=value;if(forceDateFormat){formatted=value==null?null:forceDateFormat?BatchBuilder.P(((OperationBase)this).Settings,value):value;}if(value!=null){json.T("/json/data["+dataIndex+"]/range",range,JsonFieldType<JsonFieldKind>.dkn);json.T("/json/data["+dataIndex+"]/majorDimension",orientation,JsonFieldType<JsonFieldKind>.dkn);json.T("/json/data["+dataIndex+"]/values[0][0]",formatted,JsonFieldType<JsonFieldKind>.dkn);dataIndex++;}}}}((OperationBase)this).Settings.uQ("postdata", json.ToString());Verb="POST";RequestPath="/json/";((OperationBase)this).Settings.uQ("header","false");}

/// <summary>
/// No changes are made to a prepared request for updates.
/// </summary>
public override void OnPrepared(HttpRequest request){}

/// <summary>
/// Each response is queued in PendingItems in arrival order; nothing is parsed here.
/// </summary>
public override void AddResponse(HttpRequest response){PendingItems.Add(response);}

}internal class CommandRegistry{

/// <summary>
/// Filled by the static constructor with uppercase command names, each mapped to the handler type
/// that runs it; UPDATE maps to UpdateCommand above.
/// </summary>
public static Dictionary<string, System.Type> CommandTypes=new Dictionary<string, System.Type>();

public static Dictionary<string, System.Type> DefaultTypes=null;

/// <summary>
/// Settings keyed by numeric aDU codes, set to fixed values in the static constructor.
/// </summary>
public static aDs Properties=new aDs();

/// <summary>
/// Delegates to BatchBuilder.c with the column set, the definition and a null third argument.
/// </summary>
public static FNt BuildCommand(IColumnSet columns, aDH definition){FNt command=BatchBuilder.c(columns, definition, null);return command;}

/// <summary>
/// Runs once before CommandRegistry is first used. It sets the Properties values, among them a date
/// pattern with millisecond precision, registers each command name against its handler type, and
/// adds one FEU entry named EFFECTIVEFORMATBACKGROUNDCOLOR. To add a command, add another
/// CommandTypes line here.
/// </summary>
static CommandRegistry(){Properties.e((aDU)161, "*");Properties.e((aDU)169, "APIKey");Properties.e((aDU)58, true);Properties.e((aDU)71, axm.K);Properties.e((aDU)109, false);Properties.e((aDU)27, "Current");Properties.e((aDU)63, true);Properties.e((aDU)111, 12000);Properties.e((aDU)67, 4);Properties.e((aDU)95, typeof(SheetsPartitioner));Properties.e((aDU)65, new [] { "Spreadsheet" });Properties.e((aDU)55, true);Properties.e((aDU)51, true);Properties.e((aDU)119, "yyyy-MM-dd HH:mm:ss.fff");Properties.e((aDU)41, new [] { "CreateSchema.RSB" });CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.OAUTH", typeof(SheetsRowHandler));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.SELECT", typeof(SheetsPagedRowReader));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.INSERT", typeof(BatchInsertExecutor));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.UPDATE", typeof(UpdateCommand));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.SIMPLEDELETE", typeof(DeleteRowsCommand));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.DELETE", typeof(DeleteAllRowsFallback));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.LISTTABLES", typeof(SheetsDataSource));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.LISTCOLUMNS", typeof(TableDefinitionCommand));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.EXECUTEOPERATION", typeof(SheetOperationExecutor));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.TESTCONNECTION", typeof(SheetsConnection));CommandTypes.U("MELMETRO.GOOGLESHEETSADOOPS.LISTSHEETS", typeof(SpreadsheetListCommand));CommandTypes.U("COREOPS.CREATESCHEMA", typeof(FDz));awY.Y((FEl)new FEU("EFFECTIVEFORMATBACKGROUNDCOLOR", 16, 1, 1, false));}

}internal class CreateSheetCommand:ICommandHandler, IResponseHandler{

/// <summary>
/// Kept so OnResponse, which runs after the request returns, can write outputs to the same context.
/// </summary>
private ICommandContext context;

public string GetCommandName(){string name=null;return name;}

/// <summary>
/// Copies the inputs into a new request. The three flags become "true" or "false", defaulting to
/// false. SpreadsheetId is required. Each optional numeric value must parse to more than 0; mF
/// falls back to -1, so text and "0" are both rejected. SheetType must match GRID or OBJECT and is
/// rewritten in that form. The addSheet body is built as text, and body.o(body.o() - 1) shortens it
/// by one character before gridProperties is closed. The POST is then passed to Cw with this object
/// as the response handler.
/// </summary>
public void Execute(ICommandContext ctx){context=ctx;HttpRequest request=ctx.vg();StringUtil.Sz(ctx.vr(), request, false);string title=ctx.mg("title");string hideGridlines=StringUtil.mQ(ctx.mg("hideGridlines"), false)?"true":"false";string rightToLeft=StringUtil.mQ(ctx.mg("rightToLeft"), false)?"true":"false";string hidden=StringUtil.mQ(ctx.mg("hidden"), false)?"true":"false";string spreadsheetId=ctx.mg("spreadsheetid");if(StringUtil.SM(spreadsheetId)){throw new CommandException("500", "[{0}] parameter is required to perform this operation.", "SpreadsheetId");}string sheetId=ctx.mg("Sheetid");if(!StringUtil.SM(sheetId)&&!(StringUtil.mF(sheetId, -1)>0)){throw new CommandException("500", "[{0}] parameter must be an integer greater than 0", "SheetId");}string index=ctx.mg("index");if(!StringUtil.SM(index)&&!(StringUtil.mF(index, -1)>0)){throw new CommandException("500", "[{0}] parameter must be an integer greater than 0", "Index");}string rowCount=ctx.mg("rowCount");if(!StringUtil.SM(rowCount)&&!(StringUtil.mF(rowCount, -1)>0)){throw new CommandException("500", "[{0}] parameter must be an integer greater than 0", "RowCount");}string columnCount=ctx.mg("columnCount");if(!StringUtil.SM(columnCount)&&!(StringUtil.mF(columnCount, -1)>0)){throw new CommandException("500", "[{0}] parameter must be an integer greater than 0", "ColumnCount");}string frozenRowCount=ctx.mg("frozenRowCount");if(!StringUtil.SM(frozenRowCount)&&!(StringUtil.mF(frozenRowCount, -1)>0)){throw new CommandException("500", "[{0}] parameter must be an integer greater than 0", "FrozenRowCount");}string frozenColumnCount=ctx.mg("frozenColumnCount");if(!StringUtil.SM(frozenColumnCount)&&!(StringUtil.mF(frozenColumnCount, -1)>0)){throw new CommandException("500", "[{0}] parameter must be an integer greater than 0", "FrozenColumnCount");}string sheetType=ctx.mg("sheetType");if(!StringUtil.SM(sheetType)){if(TextHelper.d(sheetType, "GRID")){sheetType="GRID";}else{if(TextHelper.d(sheetType, "OBJECT")){sheetType="OBJECT";}else{throw new CommandException("500", "SheetType parameter value must be GRID or OBJECT");}}}TextBuffer2 body=new TextBuffer2();body.It("{\"requests\":[{\"addSheet\":{\"properties\":{");body.It(SheetUtils.BuildField("title", title, true));body.It(SheetUtils.BuildField("sheetId", sheetId, false));body.It(SheetUtils.BuildField("index", index, false));body.It(SheetUtils.BuildField("sheetType", sheetType, true));body.It(SheetUtils.BuildField("rightToLeft", rightToLeft, true));body.It(SheetUtils.BuildField("hidden", hidden, true));body.It("\"gridProperties\": {");body.It(SheetUtils.BuildField("rowCount", rowCount, false));body.It(SheetUtils.BuildField("columnCount", columnCount, false));body.It(SheetUtils.BuildField("frozenRowCount", frozenRowCount, false));body.It(SheetUtils.BuildField("frozenColumnCount", frozenColumnCount, false));body.It(SheetUtils.BuildField("hideGridlines", hideGridlines, false));body.o(body.o() - 1);body.It("}");body.It("}}}]}");string url=StringUtil.FU("https://sheets.googleapis.com/v4/spreadsheets/{0}:batchUpdate", new [] { spreadsheetId });request.uQ("url",url);request.uQ("requesttype","POST");request.uQ("postdata", body.ToString());request.uQ("repeatelementxpath","/json");ctx.Cw(new BatchRequestHandler(), request, this);}

/// <summary>
/// Runs when the addSheet reply arrives: mv("*") is applied to the output row, Success is set to
/// "true", and vH is called.
/// </summary>
public void OnResponse(HttpRequest response){context.vC().mv("*");context.SS("Success", "true");context.vH();}

}internal class CopySheetCommand:ICommandHandler{

private ICommandContext context;

public string GetCommandName(){string name=null;return name;}

/// <summary>
/// The three ids are checked by EK, then {destinationSpreadsheetId} is posted to
/// sheets/{sheetId}:copyTo through Sk, which returns the responses here. If the first response
/// carries a sheetid, it becomes the SheetId output and Success is "true". When a sheetname input
/// is given, RenameSheetCommand runs on the same request, now carrying the new SheetId. Without a
/// sheetid, Success is "false". The result row is copied to the output with BatchBuilder.X before
/// vH.
/// </summary>
public void Execute(ICommandContext ctx){this.context=ctx;HttpRequest request=ctx.vg();StringUtil.Sz(ctx.vr(), request, false);string spreadsheetId=ctx.mg("SpreadsheetId");string sheetId=ctx.mg("SheetId");string destinationId=ctx.mg("DestinationSpreadsheetId");StringUtil.EK(spreadsheetId, StringUtil.Fd("[{0}] parameter is required to perform this operation.", "SpreadSheetId"));StringUtil.EK(sheetId, StringUtil.Fd("[{0}] parameter is required to perform this operation.", "SheetId"));StringUtil.EK(destinationId, StringUtil.Fd("[{0}] parameter is required to perform this operation.", "DestinationSpreadsheetId"));TextBuffer2 body=new TextBuffer2();body.It("{\r\n"+"\"destinationSpreadsheetId\": \""+destinationId+"\"\r\n"+"}");string url=StringUtil.FU("https://sheets.googleapis.com/v4/spreadsheets/{0}/sheets/{1}:copyTo", new [] { spreadsheetId, sheetId });request.uQ("url",url);request.uQ("requesttype","post");request.uQ("postdata", body.ToString());request.uQ("isstoredprocedure","true");HttpRequest[] responses=this.context.Sk(new BatchRequestHandler(), request);HttpRequest result=this.context.vg();result.mZ(true);string newSheetId=responses[0].mx("sheetid");if(!StringUtil.SM(newSheetId)){result.uQ("SheetId",newSheetId);if(!StringUtil.SM(ctx.mg("sheetname"))){request.uQ("SheetId",newSheetId);this.context.Sk(new RenameSheetCommand(), request);}result.uQ("Success", "true");}else{result.uQ("Success", "false");}BatchBuilder.X(result,this.context.vC());this.context.vH();}

}internal class DeleteSheetCommand:ICommandHandler, IResponseHandler{
/// <summary>
/// Held for OnResponse, which finishes the command after the request returns.
/// </summary>
private ICommandContext context;
public string GetCommandName(){string name=null;return name;}
/// <summary>
/// SheetId is checked before SpreadsheetId, so when both are missing the error names SheetId.
/// </summary>
public void Execute(ICommandContext ctx){context=ctx;HttpRequest request=ctx.vg();StringUtil.Sz(ctx.vr(), request, false);string sheetId=ctx.mg("Sheetid");string spreadsheetId;
if(StringUtil.SM(sheetId)){throw new CommandException("500", "[{0}] parameter is required to perform this operation.", "SheetId");}
spreadsheetId=ctx.mg("spreadsheetid");if(StringUtil.SM(spreadsheetId)){throw new CommandException("500", "[{0}] parameter is required to perform this operation.", "SpreadsheetId");}TextBuffer2 body=new TextBuffer2();
body.It("{\"requests\": [{\"deleteSheet\": {");
// sheetId gets the false flag, which the other bodies use for numeric fields such as rowCount,
// while text fields like title get true.
body.It(SheetUtils.BuildField("sheetId", sheetId, false));
body.It("}}]}");
string url=StringUtil.FU("https://sheets.googleapis.com/v4/spreadsheets/{0}:batchUpdate", new [] { spreadsheetId });
request.uQ("url",url);
request.uQ("requesttype","POST");
request.uQ("postdata", body.ToString());
request.uQ("isstoredprocedure","true");
// Sent through Cw with this object as the response handler; OnResponse writes Success.
ctx.Cw(new BatchRequestHandler(), request, this);}

/// <summary>
/// Applies mv("*") to the output, then sets Success to "true" and calls vH.
/// </summary>
public void OnResponse(HttpRequest response){context.vC().mv("*");context.SS("Success","true");context.vH();}

}internal class BatchRequestHandler:RequestCommandBase{

/// <summary>
/// Names of key columns; empty unless given to the constructor, and read only by PrepareRequest.
/// </summary>
private RowData keyColumns=new RowData();

public BatchRequestHandler(RowData columns){keyColumns=columns;}

public BatchRequestHandler() {}
/// <summary>
/// Wraps l in a jsY and binds the request's JsonRowBuilder to this handler with B before returning
/// it.
/// </summary>
public override jlC CreateRequest(){jsY request=new jsY(l);JsonRowBuilder builder=request.t;builder.B(this);jlC result=request;return result;}
/// <summary>
/// The base API key check runs only when no apikey input is set.
/// </summary>
public override void CheckApiKey(){if(StringUtil.SM(l.mg("apikey"))){base.CheckApiKey();}}
/// <summary>
/// The message comes from the exception through Lf, or stays empty when error is null.
/// </summary>
public override void HandleError(System.Exception error){string message="";if(error!=null){message=StringUtil.Lf(error);}
// Both must hold: gcx.U() equals 401 and the message contains the credential text, with the true
// flag passed to SI.
bool invalidCredentials=(gcx.U()==Convert.ToInt32("401"))&&StringUtil.SI(message, "Request had invalid authentication credentials. Expected OAuth 2 access token, login cookie or other valid authentication credential", true);
// Reported as a 401 "Invalid credentials" record instead of the base handling.
if(invalidCredentials){throw new DerivedRecord("401", "Invalid credentials");}
base.HandleError(error);}
/// <summary>
/// Only when shouldUpdateKeyIndexes is "true": a new row is loaded with the key columns, and each
/// key is overwritten with the output's current value for that key. The output is then reset to
/// keyColumns and the va() values of that row are added.
/// </summary>
public override void PrepareRequest(ICommandContext context){if(StringUtil.mK(context.vr().mx("shouldUpdateKeyIndexes"), "true")){HttpRequest keyValues=context.vg();keyValues.mZ(true);keyValues.IF(keyColumns);KeyEnumerator keys=StringUtil.HH(keyColumns);while(keys.pL()){string key=(string)keys.pO();keyValues.uQ(key, context.vC().mx(key));}
// hidden is forced to "false" when the output has no value for it.
context.vC().IF(keyColumns);context.vC().IO(keyValues.va());context.vC().uQ("hidden", context.vC().mx("hidden")==null?"false":context.vC().mx("hidden"));}
// The base preparation runs on both paths.
base.PrepareRequest(context);}

}internal class ResizeSheetCommand:ICommandHandler{
/// <summary>
/// The fields mask limits the update to the two grid counts. With orientation ROWS the counts pass
/// through unchanged. Any other orientation swaps them, so ColumnCount 5 and RowCount 100 send
/// columnCount 100 and rowCount 5. The request copies the inputs and is posted to batchUpdate
/// through Sw.
/// </summary>
public void Execute(ICommandContext ctx){string orientation=ctx.mg("Orientation");string spreadsheetId=ctx.mg("SpreadSheetId");string sheetId=ctx.mg("SheetId");string columnCount=ctx.mg("ColumnCount");string rowCount=ctx.mg("RowCount");JsonBuilder json=new JsonBuilder();json.i("/json/requests[0]/updateSheetProperties/properties/sheetId", sheetId);json.T("/json/requests[0]/updateSheetProperties/fields","gridProperties.columnCount,gridProperties.rowCount",JsonFieldType<JsonFieldKind>.dkn);if(StringUtil.mK(orientation, "ROWS")){json.i("/json/requests[0]/updateSheetProperties/properties/gridProperties/columnCount", columnCount);json.i("/json/requests[0]/updateSheetProperties/properties/gridProperties/rowCount", rowCount);}else{json.i("/json/requests[0]/updateSheetProperties/properties/gridProperties/columnCount", rowCount);json.i("/json/requests[0]/updateSheetProperties/properties/gridProperties/rowCount", columnCount);}HttpRequest request=ctx.vg();StringUtil.Sz(ctx.vr(), request, false);request.uQ("url", "https://sheets.googleapis.com/v4/spreadsheets/"+spreadsheetId+":batchUpdate");request.uQ("postdata", json.ToString());request.uQ("requesttype","post");ctx.Sw(new BatchRequestHandler(), request);}
/// <summary>
/// Lets other code resize a sheet: the source's inputs are copied, then the ids and both counts are
/// overwritten before ResizeSheetCommand runs through Sw.
/// </summary>
public static void SendResize(ICommandContext ctx, HttpRequest source, string spreadsheetId, string sheetId, string columnCount, string rowCount){HttpRequest request=ctx.vg();StringUtil.Sz(source, request, false);request.uQ("SpreadSheetId", spreadsheetId);request.uQ("SheetId", sheetId);request.uQ("ColumnCount", columnCount);request.uQ("RowCount", rowCount);ctx.Sw(new ResizeSheetCommand(), request);}
public string GetCommandName(){string name=null;return name;}
}
internal class FormatCellsCommand:ICommandHandler, IResponseHandler{
/// <summary>
/// Held so OnResponse can write to the output after the request returns.
/// </summary>
private ICommandContext context;
public string GetCommandName(){string name=null;return name;}
public void Execute(ICommandContext ctx){context=ctx;HttpRequest request=ctx.vg();StringUtil.Sz(ctx.vr(), request, false);string spreadsheetId=ctx.mg("spreadsheetid");
if(StringUtil.SM(spreadsheetId)){throw new CommandException("500", "[{0}] parameter is required to perform this operation.", "SpreadsheetId");}
// SheetId is optional; a given value is rejected only when mF, with -1 as its fallback, returns a
// negative number.
string sheetId=ctx.mg("Sheetid");if(!StringUtil.SM(sheetId)&&StringUtil.mF(sheetId, -1)<0){throw new CommandException("500", "[{0}] parameter must be an integer greater than 0", "SheetId");}
string rangeText=ctx.mg("Range");if(StringUtil.SM(rangeText)){throw new CommandException("500", "[{0}] parameter is required to perform this operation.", "Range");}
// Start indexes are made zero-based and end indexes are left as they are, so "B2:D5" sends
// startRow 1, endRow 5, startColumn 1, endColumn 4. BackgroundColor is read as "r,g,b" with values
// 0–255, each turned into a fraction. The color fields are written only when a color is given.
RangeAddress range=new RangeAddress(rangeText);string startRow=StringUtil.SC(range.GetStartRow()-1);string endRow=StringUtil.SC(range.GetEndRow());string startColumn=StringUtil.SC(range.GetStartColumn()-1);string endColumn=StringUtil.SC(range.GetEndColumn());string backgroundColor=ctx.mg("BackgroundColor");string red="";string green="";string blue="";if(!StringUtil.SM(backgroundColor)){red=ConvertColorComponent(TextHelper.W(backgroundColor, ",")[0]);green=ConvertColorComponent(TextHelper.W(backgroundColor, ",")[1]);blue=ConvertColorComponent(TextHelper.W(backgroundColor, ",")[2]);}string bold=ctx.mg("Bold");string fontSize=ctx.mg("FontSize");string fontFamily=ctx.mg("FontFamily");JsonBuilder json=new JsonBuilder();json.T("/JSON/requests[0]/repeatCell/range/sheetId", sheetId, JsonFieldType<JsonFieldKind>.W);json.T("/JSON/requests[0]/repeatCell/range/startRowIndex", startRow, JsonFieldType<JsonFieldKind>.W);json.T("/JSON/requests[0]/repeatCell/range/endRowIndex", endRow, JsonFieldType<JsonFieldKind>.W);json.T("/JSON/requests[0]/repeatCell/range/startColumnIndex", startColumn, JsonFieldType<JsonFieldKind>.W);json.T("/JSON/requests[0]/repeatCell/range/endColumnIndex", endColumn, JsonFieldType<JsonFieldKind>.W);if(!StringUtil.SM(backgroundColor)){json.T("/JSON/requests[0]/repeatCell/cell/userEnteredFormat/backgroundColorStyle/rgbColor/red", red, JsonFieldType<JsonFieldKind>.W);json.T("/JSON/requests[0]/repeatCell/cell/userEnteredFormat/backgroundColorStyle/rgbColor/green", green, JsonFieldType<JsonFieldKind>.W);json.T("/JSON/requests[0]/repeatCell/cell/userEnteredFormat/backgroundColorStyle/rgbColor/blue", blue, JsonFieldType<JsonFieldKind>.W);}
// Font size is written with the same W kind as the range indexes.
if(!StringUtil.SM(fontSize)){json.T("/JSON/requests[0]/repeatCell/cell/userEnteredFormat/textFormat/fontSize", fontSize, JsonFieldType<JsonFieldKind>.W);}
// Font family is written with the dkn kind, as the other text values in these bodies are.
if(!StringUtil.SM(fontFamily)){json.T("/JSON/requests[0]/repeatCell/cell/userEnteredFormat/textFormat/fontFamily", fontFamily, JsonFieldType<JsonFieldKind>.dkn);}
// Bold uses the L kind, which the update body also uses for its "true" flag.
if(!StringUtil.SM(bold)){json.T("/JSON/requests[0]/repeatCell/cell/userEnteredFormat/textFormat/bold", bold, JsonFieldType<JsonFieldKind>.L);}
// The mask always lists backgroundColorStyle.rgbColor and textFormat, whatever inputs were given.
string fields="userEnteredFormat(backgroundColorStyle.rgbColor,textFormat)";json.T("/JSON/requests[0]/repeatCell/fields", fields, JsonFieldType<JsonFieldKind>.dkn);
string url=StringUtil.FU("https://sheets.googleapis.com/v4/spreadsheets/{0}:batchUpdate", new [] { spreadsheetId });
request.uQ("url",url);
request.uQ("requesttype","POST");
request.uQ("postdata", json.ToString());
// Cw sends the request with this object as handler; OnResponse finishes.
ctx.Cw(new BatchRequestHandler(), request, this);}
/// <summary>
/// The output is replaced with an empty row through IF before Success is set and vH is called.
/// </summary>
public void OnResponse(HttpRequest response){context.vC().IF(new RowData());context.SS("Success","true");context.vH();}
/// <summary>
/// Divides by 255 and cuts the text two places after the point, truncating rather than rounding:
/// "128" gives 0.50196… and becomes "0.50". "255" gives "1", which has no point and is returned
/// whole. double.Parse throws on text that isn't a number.
/// </summary>
public string ConvertColorComponent(string component){double value=double.Parse(component);double fraction=value/255.0;string text=StringUtil.Sv(fraction);if(text.Contains(".")){text=TextHelper.K(text,0,text.IndexOf(".")+3);}
string result=text;return result;}
}
/// <summary>
/// Resource manager whose seeded entries map known message texts to replacement texts, with static
/// helpers that format messages and build exceptions through ResourceStrings using the shared
/// Instance.
/// </summary>
internal class ErrorMessages2:ResourceManagerBase{

/// <summary>
/// Message text mapped to replacement text; every seeded replacement is empty.
/// </summary>
private Dictionary<string, string> messages=null;

/// <summary>
/// Shared instance passed to ResourceStrings by the static helpers.
/// </summary>
public static ErrorMessages2 Instance=new ErrorMessages2();

///<summary>
/// Constructor.
/// </summary>
protected internal ErrorMessages2(){messages=new Dictionary<string, string>();messages.U("Column {0} is required", "");messages.U("Operator {0} not supported", "");messages.U("The query field is not specified. When selecting files/folders without an ID, a query or a name to search by is required.","");}

/// <summary>
/// Replacement is tried only when code equals ResourceStrings.y, and used only when the mapped text
/// is non-empty. With the seeded empty entries, those messages come back unchanged.
/// </summary>
public string GetErrorMessage(string code, string message){string text=message;if(code.Equals(ResourceStrings.y)){string mapped=messages.e(message);if(!StringUtil.SM(mapped)){text=mapped;}}
string result=text;return result;}

/// <summary>
/// Formatting is done by ResourceStrings.K against the shared instance.
/// </summary>
public static string FormatMessage(string message, params object[] args){string result=ResourceStrings.K(Instance, message, args);return result;}

/// <summary>
/// Builds the exception through ResourceStrings.s with the shared instance.
/// </summary>
public static CommandException CreateException(string code, string message, params object[] args){CommandException error=ResourceStrings.s(Instance, code, message, args);return error;}

}internal class RangeOrdinalWriter:RowWriterBase{

/// <summary>
/// Makes sure the output's vb() and va() collections are cleared once per run, just before the
/// first row.
/// </summary>
private bool rowsCleared=false;

///<summary>
/// Constructor.
/// </summary>
public RangeOrdinalWriter(bool value) : base(value){}

/// <summary>
/// Reset on each start so every run clears the output again.
/// </summary>
public override void OnStart(ICommandContext context){base.OnStart(context);rowsCleared=false;}

/// <summary>
/// Only the first row clears. The base writer is always told last is false, whatever the caller
/// passed.
/// </summary>
protected internal override void WriteRowWithOrdinal(ICommandContext context, FHl row, int ordinal, bool last){bool clear=!rowsCleared;if(clear){context.vC().vb().Clear();context.vC().va().Clear();rowsCleared=true;}
// The ordinal is shifted by the range's start column minus one: range "C1:E9" (start column 3)
// turns ordinal 1 into 3. The range is parsed again for every row, and each row is emitted with
// vH.
base.WriteRowWithOrdinal(context, row, ordinal, false);RangeAddress range=new RangeAddress(context.mg("range"));ordinal=(ordinal)+(range.GetStartColumn())-(1);context.SS("other:Ordinal", ""+ordinal);context.vH();}

}internal class RangeAddress{
/// <summary>
/// Rows are 1-based; 0 means the cell had no row digits, as in "A:C".
/// </summary>
private int startRow;

private int endRow;

private int startColumn;

/// <summary>
/// Kept in step with startColumn by the setters: setting either one derives the other.
/// </summary>
private string startColumnName;

private int endColumn;

private string endColumnName;

/// <summary>
/// Letter table; index 0 is 'A', so values are position plus one.
/// </summary>
private static char[] Letters={'A','B','C','D','E','F','G','H','I','J','K','L','M','N','O','P','Q','R','S','T','U','V','W','X','Y','Z'};

/// <summary>
/// Upper-cased first, so "b2:d5" parses the same as "B2:D5".
/// </summary>
public RangeAddress(string range){Parse(range.ToUpper());}

/// <summary>
/// A colon inside the text splits start and end cells. A trailing colon throws. Without a colon
/// only the start cell is parsed, and the end keeps row 0 and a null name.
/// </summary>
private void Parse(string range){if(range.IndexOf(":")>-1&&!(range.IndexOf(":")==range.Length-1)){ParseCell(TextHelper.K(range, 0, range.IndexOf(":")), true);ParseCell(TextHelper.K(range, range.IndexOf(":")+1, range.Length), false);}else{if(range.IndexOf(":")>-1&&range.IndexOf(":")==range.Length-1){throw DocsErrorFactory.l("GoogleSheets Exception", "The range format was invalid. Use the format A1:C4 to specify a range.", new object[0]);}
ParseCell(range, true);}}

/// <summary>
/// R1C1 cells drop the first character, read digits as the row, skip one character and read digits
/// as the column: "R2C3" gives row 2 and column 3, named "C". A1 cells take leading letters as the
/// column and the rest as the row: "AB12" gives column AB (28) and row 12. A row that doesn't parse
/// becomes 0.
/// </summary>
private void ParseCell(string cell, bool isStart){if(isStart){if(IsR1C1(cell)){cell=TextHelper.K(cell,1);string part="";int pos=0;while(pos<cell.Length&&cell[pos]>='0' && !(cell[pos]>'9')){part=part+cell[pos];pos++;}SetStartRow(StringUtil.mF(part, 0));pos++;part="";while(pos<cell.Length&&cell[pos]>='0' && !(cell[pos]>'9')){part=part+cell[pos];pos++;}this.SetStartColumn(StringUtil.mF(part, 0));}else{string part="";int pos=0;while(pos<cell.Length&&cell[pos]>='A' && !(cell[pos]>'Z')){part=part+cell[pos];pos++;}SetStartRow(StringUtil.mF(TextHelper.K(cell, pos), 0));SetStartColumnName(part);}}else{if(IsR1C1(cell)){cell=TextHelper.K(cell,1);string part="";int pos=0;while(pos<cell.Length&&cell[pos]>='0' && !(cell[pos]>'9')){part=part+cell[pos];pos++;}SetEndRow(StringUtil.mF(part, 0));pos++;part="";while(pos<cell.Length&&cell[pos]>='0' && !(cell[pos]>'9')){part=part+cell[pos];pos++;}SetEndColumn(StringUtil.mF(part, 0));}else{string part="";int pos=0;while(pos<cell.Length&&cell[pos]>='A' && !(cell[pos]>'Z')){part=part+cell[pos];pos++;}SetEndRow(StringUtil.mF(TextHelper.K(cell, pos), 0));SetEndColumnName(part);}}}

/// <summary>
/// Keeps only the letters A–Z and compares them to "RC" with TextHelper.d, so "R2C3" yields "RC".
/// </summary>
private bool IsR1C1(string cell){string letters="";for(int pos=0;pos<cell.Length;pos++){if(!(cell[pos]<'A' || cell[pos]>'Z')){letters=letters+cell[pos];}}
bool result;if(TextHelper.d(letters, "RC")){result=true;}else{result=false;}
return result;}

/// <summary>
/// Bijective base 26: "AB" = 1×26 + 2 = 28, "Z" = 26. Characters outside A–Z count as 0.
/// </summary>
public static int ColumnNameToNumber(string name){name=name.ToUpper();int length=name.Length;int total=0;for(int index=0;index<name.Length;index++){total=(int)(total+(LetterValue(name[index])*Math.Pow(26d, (double)(length-(index+1)))));}
int result=total;return result;}

/// <summary>
/// 1-based position of the letter, or 0 when it is not in A–Z.
/// </summary>
private static int LetterValue(char letter){for(int index=0;index<Letters.Length;index++){if(letter==Letters[index]){int value=(index+1);return value;}}
return 0;}

/// <summary>
/// index must be 0–25, or the array lookup throws.
/// </summary>
private static string Letter(int index){string result=""+Letters[index];return result;}

/// <summary>
/// Takes a zero-based index and returns the column name, the reverse of ColumnNameToNumber minus
/// one. For 27: remaining 28, 27 % 26 = 1 gives "B", then (28−1)/26 = 1; 0 gives "A" in front, so
/// the result is "AB". An index of −1 or less gives an empty string.
/// </summary>
public static string ColumnNumberToName(int index){int remaining=(index+1);TextBuffer2 text=new TextBuffer2();while(remaining>0){int letterIndex=((remaining-1)%26);text.ut(0, Letter(letterIndex));remaining=(remaining-letterIndex)/26;}
string result=text.ToString();return result;}

public int GetStartRow(){int value=startRow;return value;}

public int GetEndRow(){int value=endRow;return value;}

public int GetStartColumn(){int value=startColumn;return value;}

public string GetStartColumnName(){string value=startColumnName;return value;}

public int GetEndColumn(){int value=endColumn;return value;}

public string GetEndColumnName(){string value=endColumnName;return value;}

public void SetStartRow(int row){startRow = row;}

public void SetEndRow(int row){endRow = row;}

/// <summary>
/// Column is 1-based; the name is derived from column−1 because ColumnNumberToName expects a
/// zero-based index.
/// </summary>
public void SetStartColumn(int column){startColumn = column;startColumnName = ColumnNumberToName(column-1);}

/// <summary>
/// The number is recomputed from the name, so both always describe the same column.
/// </summary>
public void SetStartColumnName(string name){startColumnName = name;startColumn=ColumnNameToNumber(name);}

public void SetEndColumn(int column){endColumn = column;endColumnName = ColumnNumberToName(column-1);}

public void SetEndColumnName(string name){endColumnName = name;endColumn=ColumnNameToNumber(name);}

/// <summary>
/// Row digits are left out when a row is 0, so "A:C" comes back as "A:C".
/// </summary>
public string ToRangeString(){TextBuffer2 text=new TextBuffer2(GetStartColumnName());if(GetStartRow()>0){text.It(GetStartRow());}
// The colon is always written, even when no end cell was parsed.
text.It(":");text.It(GetEndColumnName());if(GetEndRow()>0){text.It(GetEndRow());}
string result=text.ToString();return result;}

}internal class RenameSheetCommand:SpreadsheetOperation, ICommandHandler{
private ICommandContext context;
public string GetCommandName(){string name=null;return name;}
/// <summary>
/// The URL uses DestinationSpreadsheetId, so when CopySheetCommand calls this, the rename targets
/// the copy in the destination spreadsheet. Only the title is updated (fields "title"), and the
/// spreadsheet is not returned in the response. The request goes to BatchRequestHandler through Sw.
/// </summary>
public void Execute4(ICommandContext ctx){context=ctx;HttpRequest request=ctx.vg();StringUtil.Sz(ctx.vr(), request, false);this.Catalog="https://sheets.googleapis.com/v4/spreadsheets/"+ctx.mg("DestinationSpreadsheetId")+"/:batchUpdate";JsonBuilder json=new JsonBuilder();json.T("/json/includeSpreadsheetInResponse", "false", JsonFieldType<JsonFieldKind>.L);json.T("/json/requests[0]/updateSheetProperties/properties/title", ctx.mg("sheetname"), JsonFieldType<JsonFieldKind>.dkn);json.T("/json/requests[0]/updateSheetProperties/properties/sheetId", ctx.mg("sheetid"), JsonFieldType<JsonFieldKind>.dkn);json.T("/json/requests[0]/updateSheetProperties//fields", "title", JsonFieldType<JsonFieldKind>.dkn);request.uQ("url", this.Catalog);request.uQ("requesttype","post");request.uQ("postdata", json.ToString());context.Sw(new BatchRequestHandler(), request);}
}
/// <summary>
/// Static factories that choose a row source or writer by whether their dictionary has entries,
/// returning each as a jsz.
/// </summary>
internal abstract class ValueSourceFactory:ValueSourceBase{
/// <summary>
/// Named ranges win when namedRanges.h() is above zero; otherwise the single range text is used.
/// </summary>
public static jsz CreateCellSource(Dictionary<string, string> namedRanges, string range){jsz source;if(namedRanges.h()>0){source=new NamedRangeRowBuilder(namedRanges);}else{source=new RangeRowBuilder(range);}
return source;}

/// <summary>
/// A colored reader is used when colors.h() is above zero; otherwise the plain grid reader.
/// </summary>
public static jsz CreateRowSource(Dictionary<string, string> colors){jsz source;if(colors.h()>0){source=new ColoredGridRowReader(colors);}else{source=new GridRowReader();}
return source;}

/// <summary>
/// Always an OrientedRowWriter built from the settings, with no branching.
/// </summary>
public static jsz CreateSource(Dictionary<string, string> settings){jsz source=new OrientedRowWriter(settings);return source;}

}}
