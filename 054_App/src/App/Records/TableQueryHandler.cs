/*
 * Serves the mailchimpQuery, mailchimpAdd, mailchimpUpdate and mailchimpDelete operations. It
 * turns the query definition into a resource path, field lists and a JSON body, then sends them
 * through request handlers, passing itself as the IRowSink. Execute sets the table flags,
 * pageSize, offset and resolvedIds that BuildResource, AppendColumns, ReadRow and
 * ReportAffectedRows read later. Paging spans calls: ReadRow writes rows@next after each full
 * page, and the next Execute resumes from that offset. For writes, ReadRow keeps the returned row
 * in pendingRow, which ReportAffectedRows emits after the affected-row count.
 */
using System;
using System.Globalization;

namespace App.Records {
internal class TableQueryHandler:ListOperationBase,IOperation,IRowSink {
private ColumnList columns;
private ConnectionSettings settings;
private bool isMemberTagsTable;
private bool isTagsTable;
private bool isQuery;
private bool useTransactionalApi;
private QueryDefinition query;

public void Execute(RequestContext context){
Initialize(context);
settings=(ConnectionSettings)context.dZ("connection");
bool supportEnhancedSql=PropertyChecker.Nv(settings.Oj("SupportEnhancedSQL"),true);
bool includeCustomFields=PropertyChecker.Nv(settings.Oj("IncludeCustomFields"),false);
query=(QueryDefinition)context.dZ("query");
string table=query.U().U();
isMemberTagsTable=PropertyChecker.P(table,"ListMemberTags_",true);
isTagsTable=PropertyChecker.NI(table,"ListMemberTags");
string operation=Parameters.kR("operation");
isQuery=PropertyChecker.NI(operation,"mailchimpQuery");
rowCount=0;
// The catch also receives the exception thrown just below, so a page size above 1000 surfaces as
// the Invalid Pagesize message quoting the setting.
try{
pageSize=PropertyChecker.b(settings.Oj("pagesize"),1000);
bool validPageSize=pageSize<=1000;
if(!validPageSize){
throw new MailChimpException("MailChimpError","Page size must be 1000 or less.");
}
}catch(MailChimpException){
throw new MailChimpException("MailChimpError","Invalid Pagesize: ["+settings.Oj("pagesize")+"]");
}
// rows@next is written by ReadRow after each full page; when it is present, this call resumes from
// that offset.
bool noNextPage=PropertyChecker.XE(context.dc("rows@next"));
if(!noNextPage){
string nextOffset=context.dc("rows@next");
Parameters.Eu("offset",nextOffset);
offset=PropertyChecker.b(nextOffset,0);
}
// A positive limit smaller than pageSize becomes the page size, and once offset reaches the limit
// nothing more is fetched. With limit 50, pageSize drops to 50, and a resumed call at offset 50
// returns at once.
if(isQuery){
int limit=query.H().l();
bool keepPageSize=limit<=0||!(limit<pageSize);
if(!keepPageSize){
pageSize=limit;
}
bool hasMore=limit<=0||offset<limit;
if(!hasMore){
return;
}
}
bool noListId=PropertyChecker.XE(QueryHelper.Iv(query.U().Xu(),"listid"));
if(!noListId){
SessionState.T(Connection,"listid",QueryHelper.Iv(query.U().Xu(),"listid"));
}
try{
// Any failure while loading the table's columns is rethrown as a MailChimpException carrying
// ErrorFormatter.P's message.
columns=QueryHelper.T(context,table);
}catch(System.Exception ex){
throw new MailChimpException("",ErrorFormatter.P(ex));
}
MailChimpFilterBuilder filterBuilder=new MailChimpFilterBuilder(columns,null,supportEnhancedSql);
if(PropertyChecker.XE(table)){
throw new MailChimpException("MailChimpError","No table specified");
}
if(PropertyChecker.XE(operation)){
throw new MailChimpException("MailChimpError","No operation specified");
}
string repeatXPath=GetRepeatXPath(table);
Parameters.Eu("xpath",repeatXPath);
Parameters.Eu("subRepeatElementXPaths",GetSubRepeatXPath());
Parameters.Eu("query:table",table);
Parameters.Eu("tablename",table);
Parameters.Eu("connectionobject",settings.Oj("connectionobject"));
string resource=Parameters.kR("resource");
filterBuilder.ScanFilter(query);
ParameterMap<string,ColumnParameter> filters=filterBuilder.GetMemberUpdates();
// Both transactional tables need a transactionalapikey parameter; the flag makes BuildResource
// take the resource and xpath stored for the table.
bool isTransactionalTable=PropertyChecker.NI(table,"TransactionalMessages")||PropertyChecker.NI(table,"TransactionalMessageContent");
if(isTransactionalTable){
if(PropertyChecker.XE(Parameters.kR("transactionalapikey"))){
throw new MailChimpException("MailChimp","Set Connection property TransactionalAPIKey to retrieve results from this table.");
}
useTransactionalApi=true;
}
Parameters.Eu("usetransactionalapi",useTransactionalApi+"");
if(useTransactionalApi){
JsonBuilder body=new JsonBuilder();
Parameters.Eu("errormessagepath","/json/message");
body.F("json/key",Parameters.kR("transactionalapikey"),JsonTypeCodes<JsonFieldCategory>.L);
// The window starts from DateValue.l() shifted by F(-2). A dateto filter alone moves the start to
// dateto shifted the same way, and a datefrom filter overrides the start outright. A start whose
// Rx() exceeds the end's is rejected.
if(PropertyChecker.NI(table,"TransactionalMessages")){
DateValue dateFrom=DateValue.l();
dateFrom.F(-2);
DateValue dateTo=DateValue.l();
if(filters.ContainsKey("dateto")){
dateTo=DateValue.A(filters.J("dateto").J(),false,true);
if(!filters.ContainsKey("datefrom")){
dateFrom=dateTo;
dateFrom.F(-2);
}
}
if(filters.ContainsKey("datefrom")){
dateFrom=DateValue.A(filters.J("datefrom").J(),false,true);
}
if(dateFrom.Rx()>dateTo.Rx()){
throw new MailChimpException("MailChimp","Column: DateFrom value should  be less than DateTo.");
}
body.F("json/date_from",dateFrom.yf("yyyy-MM-dd"),JsonTypeCodes<JsonFieldCategory>.L);
body.F("json/date_to",dateTo.yf("yyyy-MM-dd"),JsonTypeCodes<JsonFieldCategory>.L);
body.F("json/limit",pageSize+"",JsonTypeCodes<JsonFieldCategory>.I);
}
else if(PropertyChecker.NI(table,"TransactionalMessageContent")){
if(filters.ContainsKey("id")){
body.F("json/id",filters.J("id").J(),JsonTypeCodes<JsonFieldCategory>.L);
}else{
throw new MailChimpException("MailChimp","Column: Id is required.");
}
}
Parameters.Eu("postdata",body.ToString());
}
// For listmembers with no filters, a listid read from SessionState for the connection becomes an
// equality filter; the finally block calls Vf on listid even if that read throws.
bool addStoredListId=PropertyChecker.NI(table,"listmembers")&&filters.P()==0;
if(addStoredListId){
try{
string listId=(string)SessionState.s(Connection,"listid");
if(!PropertyChecker.XE(listId)){
filters.m("listid",new ColumnParameter("listid",listId,ColumnKind.Equal,new ColumnInfo("listid","listid")));
}
}
finally{
SessionState.o(context).Vf("listid");
}
}
// BuildResource returns null when an id placeholder cannot be resolved; then no request is sent
// for any operation and no affected-row count is reported.
string resourcePath=BuildResource(resource,table,filters,isQuery);
bool hasResource=!PropertyChecker.XE(resourcePath);
if(hasResource){
Parameters.Eu("resource",resourcePath);
TextAppender fields=new TextAppender();
TextAppender columnNames=new TextAppender();
TextAppender columnXPaths=new TextAppender();
TextAppender aggregates=new TextAppender();
TextAppender aggregateXPaths=new TextAppender();
ResultColumns<ColumnMeta> selectedColumns=query.U().jZ();
string id="";
// Merge-field tables are keyed by mergeid and all others by id; the id comes from the matching
// filter or stays empty.
string idColumn=table.StartsWith("ListMergeFields")?"mergeid":"id";
ColumnParameter idFilter=filters.J(idColumn);
if(idFilter!=null){
id=idFilter.J();
}
Parameters.Eu("id",id);
if(isQuery){
// An empty id means a collection response, so field paths get the repeat xpath prefix.
bool multiItem=PropertyChecker.XE(id);
// Every column is requested when the selection is null, when its first entry is "*" while x() is
// above 0, or when the table is a ListMemberTags_ table; otherwise only the named columns are
// requested.
bool selectListedColumns=selectedColumns!=null&&(selectedColumns.x()<=0||!selectedColumns.K(0).P().Equals("*"))&&!isMemberTagsTable;
if(!selectListedColumns){
AppendColumns(fields,columnNames,columnXPaths,aggregates,aggregateXPaths,repeatXPath,"*",multiItem);
}else{
ColumnEnumerator<ColumnMeta> columnEnumerator=selectedColumns.C();
try{
while(columnEnumerator.MoveNext()){
ColumnMeta selected=columnEnumerator.Current;
string selectedName=selected.P();
AppendColumns(fields,columnNames,columnXPaths,aggregates,aggregateXPaths,repeatXPath,selectedName,multiItem);
}
}finally{
if(columnEnumerator!=null){
((IDisposable)columnEnumerator).Dispose();
}
}
}
if(includeCustomFields&&PropertyChecker.NI(table,"listmembers")){
fields.ka(",members.merge_fields");
}
// fields and aggregates are lowercased before sending, while column names keep their case for the
// result.
Parameters.Eu("fields",fields.ToString().ToLower());
Parameters.Eu("columns",columnNames.ToString());
Parameters.Eu("columnxpaths",columnXPaths.ToString());
Parameters.Eu("aggregates",aggregates.ToString().ToLower());
Parameters.Eu("aggregatexpaths",aggregateXPaths.ToString());
Parameters.Eu("multiitemresponse",multiItem?"true":"false");
Parameters.Eu("offset",offset+"");
Parameters.Eu("count",pageSize+"");
try{
context.tR(new MailChimpResourceRequest(),Parameters,this);
}catch(MailChimpException ex){
// A 404 reply is swallowed only when SupportEnhancedSQL is on; the query then ends without
// rethrowing.
bool rethrow=!PropertyChecker.ma(ex).Contains("404 Not Found")||!supportEnhancedSql;
if(rethrow){
throw ex;
}
}
}else if(operation.Equals("mailchimpAdd")){
Parameters.Eu("multiitemresponse","false");
AppendColumns(fields,columnNames,columnXPaths,aggregates,aggregateXPaths,repeatXPath,"*",false);
Parameters.Eu("fields",fields.ToString().ToLower());
Parameters.Eu("columns",columnNames.ToString());
Parameters.Eu("columnxpaths",columnXPaths.ToString());
Parameters.Eu("aggregates",aggregates.ToString().ToLower());
Parameters.Eu("aggregatexpaths",aggregateXPaths.ToString());
// Insert bodies come from the filter builder's JSON for the query; an empty result aborts before
// any request is sent.
string postData=filterBuilder.BuildJsonBody(query);
if(PropertyChecker.XE(postData)){
throw new MailChimpException("MailChimp","Failed to generate post data for INSERT.");
}
Parameters.Eu("postdata",postData);
context.tR(new PostRequestHandler(),Parameters,this);
ReportAffectedRows();
}else if(operation.Equals("mailchimpUpdate")){
try{
Parameters.Eu("multiitemresponse","false");
AppendColumns(fields,columnNames,columnXPaths,aggregates,aggregateXPaths,repeatXPath,"*",false);
filterBuilder.LoadMemberUpdates(query);
// The WHERE clause pairs each column whose wi() is true with its value from Parameters, doubling
// single quotes so each value stays one literal: it's becomes 'it''s'.
TextAppender whereClause=new TextAppender();
for(int i=0;i<columns.P();i++){
ColumnInfo column=columns.i(i);
if(column.wi()){
string columnName=column.H();
string columnValue=Parameters.kR(columnName);
if(!PropertyChecker.XE(columnValue)){
if(whereClause.P()>0){
whereClause.ka("AND ");
}
whereClause.ka("[").ka(columnName).ka("]='").ka(columnValue.Replace("'","''")).ka("' ");
}
}
}
// The current record is read back with a SELECT on the same connection settings; its values fill
// in the columns the UPDATE does not set.
SqlQuery selectQuery=new SqlQueryExecutor().hI(settings,1,"SELECT * FROM ["+table+"] WHERE "+whereClause.ToString());
QueryCursor cursor=selectQuery.QL(new RecordReaderOptions());
ColumnInfo[] resultColumns=cursor.On();
KeyValueStore columnIndexes=new KeyValueStore();
// With no matching record, enhanced SQL mode reports 0 affected rows and returns; otherwise the
// update fails, naming the id and table.
if(!cursor.Od()){
if(supportEnhancedSql){
context.na().kO("*");
context.na().Eu("@isnonquery","true");
context.na().Eu("@affectedrows","0");
context.wS();
return;
}
throw new MailChimpException("MailChimp",PropertyChecker.tQ("No record found with id '{0}' on the table '{1}'.",new string[]{id,table}));
}
// Result positions are keyed by lowercased column name, so the lookup below ignores case.
for(int i=0;i<cursor.Ow();i++){
columnIndexes.o(resultColumns[i].H().ToLower(),i);
}
JsonBuilder updateBody=new JsonBuilder();
// Names returned by filterBuilder.W are lowercased into nulledColumns; such a column that has a
// current value is sent as an empty string.
string[] nulledNames=PropertyChecker.tv(filterBuilder.W(query.U()),true);
StringSet nulledColumns=new StringSet();
foreach(string nulledName in nulledNames){
nulledColumns.Add(nulledName.ToLower());
}
for(int i=0;i<columns.P();i++){
ColumnInfo column=columns.i(i);
// Columns with wi() or wt() true are never written into the update body.
if(column.wi()||column.wt()){
continue;
}
string columnName=column.H();
object currentObject=columnIndexes.ContainsKey(columnName.ToLower())?cursor.Op(PropertyChecker.b(columnIndexes.s(columnName.ToLower()).ToString(),0)):null;
string currentValue=currentObject==null?null:currentObject.ToString();
string newValue=null;
if(filters.J(columnName)!=null){
newValue=filters.J(columnName).J();
}
// A column name containing * resends its current value and ignores any new one.
if(columnName.Contains("*")){
newValue=currentValue;
}
bool isAggregate=PropertyChecker.Nv(column.BL("other:aggregate"),false);
int dataType=column.Y();
// A date column that gets no new value and whose current value starts with 0001-01-01 is left out
// of the body.
bool emptyDate=(dataType==5||dataType==6)&&PropertyChecker.XE(newValue)&&currentValue!=null&&currentValue.StartsWith("0001-01-01");
if(emptyDate){
continue;
}
// Type 8 current values are reparsed and written with the invariant culture, so "1,5" read under a
// comma-decimal culture goes out as 1.5. Date types 5 and 6 are reduced to yyyy-MM-dd on both
// sides.
if(dataType==8){
currentValue=double.Parse(currentValue).ToString(CultureInfo.InvariantCulture);
}else if(dataType==5||dataType==6){
if(!PropertyChecker.XE(currentValue)){
currentValue=DateValue.A(currentValue,false,true).yf("yyyy-MM-dd");
}
if(!PropertyChecker.XE(newValue)){
newValue=DateValue.A(newValue,false,false).yf("yyyy-MM-dd");
}
}
// Except on the campaigns table, a required column with neither a current nor a new value stops
// the update.
bool missingRequired=!PropertyChecker.NI(table,"campaigns")&&PropertyChecker.Nv(column.BL("required"),false)&&PropertyChecker.XE(currentValue)&&PropertyChecker.XE(newValue);
if(missingRequired){
throw new MailChimpException("MailChimp",PropertyChecker.tQ("A value for the column [{0}] is required to update {1}.",new string[]{columnName,table}));
}
// A nulled column with a current value sends an empty string; otherwise the new value is sent,
// else the current one. A column for which XE is true on both value and currentValue is skipped.
if(currentValue!=null||newValue!=null){
string value;
if(currentValue!=null&&nulledColumns.Contains(columnName.ToLower())){
value="";
}else if(newValue!=null){
value=newValue;
}else{
value=currentValue;
}
if(PropertyChecker.XE(value)&&PropertyChecker.XE(currentValue)){
continue;
}
// Aggregates use j. Type 3 uses dal, with the value lowercased, so True becomes true. Types 8, 11
// and 12 use I, and everything else uses L.
int valueType=JsonTypeCodes<JsonFieldCategory>.L;
if(isAggregate){
valueType=JsonTypeCodes<JsonFieldCategory>.j;
}else if(dataType==3){
valueType=JsonTypeCodes<JsonFieldCategory>.dal;
value=value.ToLower();
}else if(dataType==11||dataType==8||dataType==12){
valueType=JsonTypeCodes<JsonFieldCategory>.I;
}
updateBody.F("/json/"+column.BL("other:jsonpath"),value,valueType);
}
}
Parameters.Eu("fields",fields.ToString().ToLower());
Parameters.Eu("columns",columnNames.ToString());
Parameters.Eu("columnxpaths",columnXPaths.ToString());
Parameters.Eu("aggregates",aggregates.ToString().ToLower());
Parameters.Eu("aggregatexpaths",aggregateXPaths.ToString());
Parameters.Eu("postdata",updateBody.ToString());
try{
context.tR(new ResourceUpdateRequest(),Parameters,this);
ReportAffectedRows();
}catch(MailChimpException ex){
// A 404 in enhanced SQL mode reports 0 affected rows instead of failing.
bool rethrow=!PropertyChecker.ma(ex).Contains("404 Not Found")||!supportEnhancedSql;
if(!rethrow){
context.na().kO("*");
context.na().Eu("@isnonquery","true");
context.na().Eu("@affectedrows","0");
context.wS();
}else{
throw ex;
}
}
}catch(System.Exception ex){
// Every exception raised in the update block, MailChimpException included, is rethrown as a new
// MailChimpException built from ErrorFormatter.P.
throw new MailChimpException("",ErrorFormatter.P(ex));
}
}else if(operation.Equals("mailchimpDelete")){
if(PropertyChecker.XE(id)){
throw new MailChimpException("MailChimp","The id must be specified to perform a DELETE");
}
try{
// A successful delete counts one row, and ItemNotFoundException from the handler counts zero.
string affectedRows="1";
try{
context.Ot(new DeleteRequestHandler(),Parameters);
}catch(ItemNotFoundException){
affectedRows="0";
}
context.Oh("@affectedrows",affectedRows);
context.wS();
}catch(MailChimpException ex){
// The 404 handling matches the update path.
bool rethrow=!PropertyChecker.ma(ex).Contains("404 Not Found")||!supportEnhancedSql;
if(!rethrow){
context.na().kO("*");
context.na().Eu("@isnonquery","true");
context.na().Eu("@affectedrows","0");
context.wS();
}else{
throw ex;
}
}
}else{
throw new MailChimpException("MailChimp","Invalid operation ["+operation+"]");
}
}
}
/// <summary>
/// Only ListMemberTags_ tables get a nested repeat path, /json/members/tags; other tables get null.
/// </summary>
private string GetSubRepeatXPath(){
if(isMemberTagsTable){
return "/json/members/tags";
}
return null;
}
/// <summary>
/// Adds each column matching columnName, or every column for "*", to the field list. Each entry is
/// the column's jsonpath with slashes turned into dots, prefixed by the repeat xpath for multi-item
/// responses. For jsonpath stats/member_count and repeat xpath lists, the entry is
/// lists.stats.member_count. Aggregate columns go to the aggregate lists and the rest to the column
/// lists, each comma-separated.
/// </summary>
private void AppendColumns(TextAppender fields,TextAppender columnNames,TextAppender columnXPaths,TextAppender aggregates,TextAppender aggregateXPaths,string repeatXPath,string columnName,bool multiItem){
for(int i=0;i<columns.P();i++){
ColumnInfo column=columns.i(i);
bool include=!PropertyChecker.XE("other:internalname");
if(include){
bool matches=columnName.Equals("*")||columnName.ToLower().Equals(column.H().ToLower());
if(matches){
if(fields.P()>0){
fields.ka(",");
}
fields.ka(multiItem?repeatXPath+".":"").ka(column.BL("other:jsonpath").Replace('/','.'));
if(PropertyChecker.Nv(column.BL("other:aggregate"),false)){
if(aggregates.P()>0){
aggregates.ka(",");
}
if(aggregateXPaths.P()>0){
aggregateXPaths.ka(",");
}
aggregates.ka(column.H());
aggregateXPaths.ka(column.BL("other:jsonpath"));
}else{
if(columnNames.P()>0){
columnNames.ka(",");
}
if(columnXPaths.P()>0){
columnXPaths.ka(",");
}
columnNames.ka(column.H());
columnXPaths.ka(column.BL("other:jsonpath"));
}
}
}
}
}
/// <summary>
/// Execute replaces this from the pagesize setting and may shrink it to a query limit.
/// </summary>
private int pageSize=1000;
/// <summary>
/// Rows seen by ReadRow in this call; added to offset to give rows@next.
/// </summary>
private int rowCount=0;
private int offset=0;
/// <summary>
/// Placeholder values substituted by BuildResource, keyed by column name and copied into every
/// query row.
/// </summary>
private KeyValueStore resolvedIds=new KeyValueStore();
/// <summary>
/// The last row received during a write operation, emitted by ReportAffectedRows after the count.
/// </summary>
private ParameterCollection pendingRow=null;
/// <summary>
/// Resolves the request path in one of three ways: table metadata for member-tag and transactional
/// tables, the list id of the matching table for ListMembers_ and ListMergeFields_ names, or
/// placeholder substitution in the resource.
/// </summary>
private string BuildResource(string resource,string table,ParameterMap<string,ColumnParameter> filters,bool isQuery){
string path=resource==null?"":resource;
string lowerTable=table.ToLower();
if(isMemberTagsTable||useTransactionalApi){
ResourceInfo[] tables;
try{
tables=settings.hM(null,null,table);
}catch(System.Exception ex){
throw new MailChimpException("",ErrorFormatter.P(ex));
}
// Only the first metadata entry is used; an empty result means the table is unknown.
if(tables.Length<1){
throw new MailChimpException("",PropertyChecker.tQ("Table [{0}] not found.",new string[]{table}));
}
if(useTransactionalApi){
path=tables[0].BL("resource");
Parameters.Eu("xpath",tables[0].BL("xpath"));
}
else{
path=PropertyChecker.tQ("lists/{0}",new string[]{tables[0].BL("ListId")});
path+="/members";
}
}
else if(lowerTable.StartsWith("listmembers_")||lowerTable.StartsWith("listmergefields_")){
ResourceInfo[] tables;
try{
tables=settings.hh(null,null,null);
}catch(System.Exception ex){
throw new MailChimpException("",ErrorFormatter.P(ex));
}
// If no list entry matches the table name, path stays the incoming resource.
foreach(ResourceInfo info in tables){
string name=info.A();
if(TextUtil.Y(name,table)){
path=PropertyChecker.tQ("lists/{0}",new string[]{info.BL("ListId")});
if(lowerTable.StartsWith("listmembers_")){
path+="/members";
}else if(lowerTable.StartsWith("listmergefields_")){
path+="/merge-fields";
}
break;
}
}
}
else{
// Each placeholder names a column by its jsonpath. If the placeholder is id, the column whose
// jsonpath is id, ignoring case, supplies the value and {id} is replaced. The loop repeats while a
// brace is found past index 0.
while(path.IndexOf("{")>0){
int start=path.IndexOf("{");
string placeholder=TextUtil.U(path,start+1,path.IndexOf("}",start));
string columnName="";
string jsonPath="";
for(int i=0;i<columns.P();i++){
ColumnInfo column=columns.i(i);
jsonPath=column.BL("other:jsonpath");
if(jsonPath.ToLower().Equals(placeholder.ToLower())){
columnName=column.H();
break;
}
}
if(columnName.Equals("")){
throw new MailChimpException("MailChimp Error","Failed to build resource from inputs");
}
// When querying, a placeholder column marked required must be filtered.
bool missingRequired=isQuery&&!filters.ContainsKey(columnName.ToLower())&&PropertyChecker.Nv(columns.s(columnName).BL("required"),false);
if(missingRequired){
throw new MailChimpException("MailChimp Error","Column "+columnName+" is required when querying "+table+" table.");
}
// Values are taken in order from the filters, query criteria, selected columns, a value already
// stored in Context, then IdResolver. Values from criteria, selected columns and the resolver are
// also stored in Context.
string value;
if(filters.ContainsKey(columnName.ToLower())){
value=filters.J(columnName.ToLower()).J();
}else if(QueryHelper.Iv(query.U().Xu(),columnName)!=null){
value=QueryHelper.Iv(query.U().Xu(),columnName);
Context.Op(columnName,value);
}else if(QueryHelper.II(query.U().jZ(),columnName)!=null){
value=QueryHelper.II(query.U().jZ(),columnName);
Context.Op(columnName,value);
}else if(Context.dZ(columnName)!=null){
value=(string)Context.dZ(columnName);
}else{
IdResolver resolver=new IdResolver();
value=resolver.ResolveId(Context,Parameters,columnName,jsonPath,table,settings.Oj("logfile"),filters);
// An unresolvable id ends the build with null, which Execute treats as no resource.
if(PropertyChecker.XE(value)){
return null;
}
Parameters.Eu(columnName,value);
Context.Op(columnName,value);
}
path=path.Replace("{"+placeholder+"}",value);
resolvedIds.o(columnName,value);
}
}
return path;
}
/// <summary>
/// ListMembers_ and member-tag tables repeat over members and ListMergeFields_ tables over
/// merge_fields; other tables keep the xpath parameter.
/// </summary>
private string GetRepeatXPath(string table){
string lowerTable=table.ToLower();
if(lowerTable.StartsWith("listmembers_")||isMemberTagsTable){
return "members";
}
if(lowerTable.StartsWith("listmergefields_")){
return "merge_fields";
}
return Parameters.kR("xpath");
}
/// <summary>
/// With no returned row, tag tables report 1 affected row and others 0. With a row, the count of 1
/// is sent first, then pendingRow is passed with na() to PropertyChecker.IE and wS is called a
/// second time.
/// </summary>
private void ReportAffectedRows(){
if(pendingRow==null){
if(isTagsTable){
Context.Oh("@affectedrows",1+"");
Context.wS();
}else{
Context.Oh("@affectedrows",0+"");
Context.wS();
}
}else{
Context.Oh("@affectedrows",1+"");
Context.wS();
PropertyChecker.IE(pendingRow,Context.na(),false);
Context.wS();
}
}
public string Describe(){
string description="";
return description;
}
/// <summary>
/// Query rows get every resolved id added, and their empty or -001-11-30 date values are set to
/// null. For ListMemberTags_ tables, wS is called only when XE is false for the row's name. For
/// other operations, the latest row is kept in pendingRow.
/// </summary>
public void ReadRow(ParameterCollection row){
if(isQuery){
KeyEnumerator keys=resolvedIds.i();
while(keys.wk()){
string key=(string)keys.wd();
row.Eu(key,resolvedIds.s(key)+"");
}
rowCount++;
// After every full page, rows@next becomes offset plus rows seen: with offset 0 and pageSize 1000,
// row 1000 sets it to 1000 for the next Execute.
if(rowCount%pageSize==0){
Context.Oh("rows@next",(offset+rowCount)+"");
}
for(int i=0;i<columns.P();i++){
ColumnInfo column=columns.i(i);
string columnName=column.H();
string value=row.kR(columnName);
bool isDateValue=(column.Y()==5||column.Y()==6)&&value!=null;
if(isDateValue&&(value.Equals("")||value.StartsWith("-001-11-30"))){
row.Eu(columnName,(string)null);
}
}
if(isMemberTagsTable){
if(!PropertyChecker.XE(row.kR("name"))){
Context.wS();
}
}else{
Context.wS();
}
}else{
pendingRow=row;
}
}
}
}
