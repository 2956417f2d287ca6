/*
 * Deletes items from a table by one of two paths: SB first lets TryBatchDelete handle the request,
 * and only when that returns false does it load the table's column metadata into rows, put the key
 * names, types and values on W, and pass W to X. The batch path reads every row of a temporary
 * table, turns each row into a JSON attribute block, and sends the blocks through m in groups. iTE
 * forwards its two members to an iTr it creates itself.
 */
using System;
using System.Data.Common;
using System.Xml.XPath;
using System.Web.Script.Serialization;
using System.Runtime.InteropServices;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Management.Instrumentation;
using dds150K;
using System.Timers;
namespace dds150K {
internal class iTD : iTl , hX , Qk {
public void SB(ivT context){
// tableName is set before TryBatchDelete runs because the batch path writes it onto W.
this.M(context);iSB languageService = (iSB)context.nh("language.service");iGM connection = languageService.nn("_connection");tableName = C(context.nA("table"));if(!this.TryBatchDelete()){
	// rows is cleared before each metadata lookup because SY only ever appends to it, and
	// TryBatchDelete fills the same list.
	iGM query = languageService.nn("_query");W.YQ("query:table",context.nA("table"));W.YQ("connectionobject",connection.pY("connectionobject"));rows.Clear();context.cl(new hF(),W,this);for(int i = 0;i < rows.H() ;i++){
		// A row whose attribute name fails the iJM.IT test is stored in columnMap under name_type.
		// Otherwise a key row uses its column name as the attribute name and takes a type letter
		// from SystemDataType.
		iGM row = (iGM)rows.K(i);string attributeName = row.pY(iTw.T),valueType = row.pY(iTw.O);bool isKey = iJM.Z(row.pY("IsKey"),false);string columnName = row.pY("ColumnName");if(!iJM.IT(attributeName)){
			columnMap.f(attributeName+"_"+valueType,columnName);}else if(isKey){
			// int, integer and double give N, boolean gives B, and any other type gives S, so a
			// column typed Integer becomes N after lower-casing.
			string dataType = row.pY("SystemDataType").ToLower();if(dataType.Equals("int") || dataType.Equals("integer") || dataType.Equals("double") || dataType.Equals("double")){
				valueType = "N";}else if(dataType.Equals("boolean")){
				valueType = "B";}else{
				// A key is added to W only when W already holds a value for that column that
				// passes iJM.IT.
				valueType = "S";}attributeName = columnName;}if(!iJM.IT(W.pY(columnName)) && isKey){
			// A DynamoDBDelete condition is wrapped in an "Expected" block before it is stored on
			// W.
			W.YQ("key_name#",attributeName);W.YQ("key_valuetype#",valueType);W.YQ("key_value#",W.pY(columnName));}}string expected = query.pY("DynamoDBDelete");if(!iJM.IT(expected)){
		expected = "  \"Expected\": {\r\n"+expected+"\r\n  }";W.YQ("expected",expected);}W.YQ("tablename",tableName);rows.Clear();X(new iQB(),W,this);y();}}private bool TryBatchDelete() {
// If the query type is anything other than YJ.Ty.b, handled stays false and SB takes the
// single-item path.
bool handled = false;iSB languageService = (iSB)bze.nh("language.service");iGM query = languageService.nn("_query");YJ.Ty queryType = YJ.b(query);if(queryType == YJ.Ty.b){
	iGM connection = languageService.nn("_connection");iGM tableQuery = bze.nB();tableQuery.YQ("query:table",bze.nA("table"));tableQuery.YQ("connectionobject",connection.pY("connectionobject"));rows.Clear();bze.cl(new hF(),tableQuery,this);iEl columnsByName = new iEl();iEl keyColumns = new iEl();for(int i = 0;i < rows.H() ;i++){
		// columnsByName maps a lower-cased column name to attribute_type. keyColumns maps
		// attribute_type back to the column name for key columns only.
		iGM row = (iGM)rows.K(i);string attributeName = row.pY(iTw.T),attributeType = row.pY(iTw.O),columnName = row.pY("ColumnName");columnsByName.f(columnName.ToLower(),attributeName+"_"+attributeType);bool isKey = iJM.Z(row.pY("iskey"),false);if(isKey){
			// From here on the call counts as handled even if no rows follow, and a missing
			// TempSelectTable throws.
			keyColumns.f(attributeName+"_"+attributeType,columnName);}}handled = true;string tempTable = query.pY("TempSelectTable");if(iJM.IT(tempTable)){
		throw iQh.M("Delete","Unable to determine the name of the temporary table used to perform the batch operation.");}iDN itemJsons = new iDN();iDN itemKeys = new iDN();rows.Clear();YJ tempStore = new YJ(bze);iGM[] tempRows = tempStore.K(tempTable);if(tempRows.Length > 0){
		// Field names come only from the first temporary row and are used for every row.
		string[] fieldNames = tempRows[0].pn("*");for(int i = 0;i < tempRows.Length ;i++){
			iGM tempRow = tempRows[i];iEl keyValues = new iEl();iEi keyEnum = keyColumns.K();while(keyEnum.nk()){
				string key = (string)keyEnum.no();keyValues.f(key,tempRow.pY((string)keyColumns.L(key)));}itemKeys.P(keyValues,i);iEu json = new iEu();for(int k = 0;k < fieldNames.Length ;k++){
				// Fields whose value fails the iJM.IT test are left out of the item JSON.
				string field = fieldNames[k],valueType = "S",attributeName = field,value = tempRow.pY(field);if(iJM.IT(value)){
					continue;}if(columnsByName.ContainsKey(field.ToLower())){
					// The start argument reduces to LastIndexOf("_")+1, so Price_N yields type N
					// and attribute Price. Splitting at the last underscore keeps names like
					// unit_cost_N whole.
					string mapped = (string)columnsByName.L(field.ToLower());valueType = iEc.R(mapped,mapped.Length-(mapped.Length-mapped.LastIndexOf("_")-1));attributeName = iEc.R(mapped,0,mapped.LastIndexOf("_"));}else if(iJM.pU(value)){
					// A field with no metadata becomes N when iJM.pU accepts the value, NS or SS
					// when the value is bracketed, and S otherwise.
					valueType = "N";}else if(value.StartsWith("[") && value.EndsWith("]")){
					if(iTl.U(attributeName,value)){
						valueType = "NS";}else{
						valueType = "SS";}}if(json.K() > 0){
					// Only N and S values pass through iJM.ID. Set values are written as they
					// stand because they are already bracketed lists.
					json.pd(",\r\n");}json.pd("            "+iJM.ID(attributeName)+": {\r\n");if(valueType.Equals("N") || valueType.Equals("S")){
					json.pd("              "+iJM.ID(valueType)+": "+iJM.ID(value)+"\r\n");}else{
					// The array has keyColumns.P()+3 slots: Status, TableName and Operation, then
					// one slot per key column.
					json.pd("              "+iJM.ID(valueType)+": "+value+"\r\n");}json.pd("            }");}itemJsons.Add(json.ToString());}}tempStore.e("LastResultInfo");QB[] resultColumns = new QB[keyColumns.P()+3];resultColumns[0] = new QB("Status","VARCHAR",2000);resultColumns[1] = new QB("TableName","VARCHAR",255);resultColumns[2] = new QB("Operation","VARCHAR",30);int columnIndex = 3;iEi resultKeyEnum = keyColumns.K();while(resultKeyEnum.nk()){
		// Each index stays -1 when tempStore.W returns no column of that name.
		string key = (string)resultKeyEnum.no(),keyColumn = (string)keyColumns.L(key);resultColumns[columnIndex++] = new QB(keyColumn,"VARCHAR",255);}QB[] createdColumns = tempStore.W(resultColumns);string[] columnKeys = new string[createdColumns.Length];string lastKey = "";int statusIndex = -1,tableNameIndex = -1,operationIndex = -1,successIndex = -1;for(int i = 0;i < createdColumns.Length ;i++){
		if(createdColumns[i].X().Equals("Status")){
			statusIndex = i;}else if(createdColumns[i].X().Equals("TableName")){
			tableNameIndex = i;}else if(createdColumns[i].X().Equals("Operation")){
			operationIndex = i;}else if(createdColumns[i].X().Equals("Success")){
			successIndex = i;}else if(createdColumns[i].X().Equals("ErrorDescription") || createdColumns[i].X().Equals("ErrorMessage") || createdColumns[i].X().Equals("ErrorStatusCode")){
			}else{
			iEi keyEnum = keyColumns.K();while(keyEnum.nk()){
				// lastKey ends as the last key enumerated in the final inner loop that ran.
				string key = (string)keyEnum.no(),keyColumn = (string)keyColumns.L(key);lastKey = key;if(createdColumns[i].X().Equals(keyColumn)){
					// Retry settings are copied onto W only when the connection sets them.
					columnKeys[i] = key;break;}}}}if(!iJM.IT(connection.pY("retrycount"))){
		W.YQ("retrycount",connection.pY("retrycount"));}if(!iJM.IT(connection.pY("retrydelay"))){
		W.YQ("retrydelay",connection.pY("retrydelay"));}W.YQ("tablename",tableName);for(int i = 0;i < itemJsons.H() ;i++){
		// m is called each time the deleteitem_json count reaches 25.
		string itemJson = (string)itemJsons.y(i);W.YQ("deleteitem_json#",itemJson);if(W.pS("deleteitem_json") == 25){
			// Items left over after the last group of 25 are sent here.
			m(queryType,tempStore,tableName,itemKeys,createdColumns,columnKeys,lastKey,statusIndex,tableNameIndex,operationIndex,successIndex);}}if(W.pS("deleteitem_json") > 0){
		// tempStore.e is called on the temporary table only after every group has been sent.
		m(queryType,tempStore,tableName,itemKeys,createdColumns,columnKeys,lastKey,statusIndex,tableNameIndex,operationIndex,successIndex);}tempStore.e(tempTable);}bool result = handled;return result;}public string QE() {
iEu info = new iEu();info.pd("<rsb:info                     desc='Executes a stored procedure.'>");info.pd("<input name='*'               desc='Inputs may vary for various operations.' />");info.pd("<output name='tablename'           desc='Displayed table name.' />");info.pd("<output name='internaltablename'   desc='Internal table name.' />");info.pd("<output name='basetemplate'        desc='Base template for the table.' />");info.pd("</rsb:info>");string result = info.ToString();return result;}public void SY(iGM row){
// SY only appends the row it is given. columnMap is filled by SB's single-item path.
rows.Add(row);}private string tableName = "";private iDN rows = new iDN();private iEl columnMap = new iEl();}
internal class iTE : TG {
/// <summary>
/// iTE creates its iTr at construction, and Yr and Bn return the inner results unchanged.
/// </summary>
private iTr inner = null;public iTE() {
inner = new iTr();}
public override iEr<string> Yr() {
iEr<string> names = inner.Yr();return names;}public override string Bn(string name,cF context) {
string result = inner.Bn(name,context);return result;}}}
