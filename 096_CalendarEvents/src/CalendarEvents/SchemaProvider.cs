/*
 * Answers SELECT queries against built-in metadata tables such as sys_tables, sys_tablecolumns,
 * sys_keycolumns, sys_procedures, sys_connection_props, sys_sqlinfo and DUAL. For each query it
 * builds both the rows and a column layout, then wraps them in a ResultSetReader keyed by the
 * lower-cased table name. BuildReader evaluates the WHERE condition first, and when that yields
 * null or false it fetches no rows but still returns the full layout. Otherwise GetMetadataRows
 * fetches rows, narrowed by a TableName or ProcedureName value taken from the condition. Any other
 * table name gets its layout from a recursive sys_tablecolumns query. FillTable and BuildTable
 * copy column descriptions into DataTable rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace CalendarEvents{internal partial class SchemaProvider{private static ItemList<AttributeItemBase
> capabilities;private DataConnection connection;public SchemaProvider(DataConnection connection){this.connection=connection;}internal static void FillTable(SchemaColumnNames table,
System.Collections.Generic.List<AttributeItemBase> rows){int index=0;for(;index<rows.Count;index++){AttributeItemBase row=rows[index];System.
Data.DataRow dataRow=table.NewRow();System.Type type=SchemaRows.GetSystemType(row);dataRow[SchemaColumnNames.v]=SchemaRows.GetColumnName(row);dataRow[
SchemaColumnNames.I]=SchemaRows.GetIsKey(row);dataRow[SchemaColumnNames.q]=SchemaRows.GetIsUnique(row);dataRow[SchemaColumnNames.l]=SchemaRows.GetOrdinal(row);dataRow[SchemaColumnNames.O]=type;dataRow[SchemaColumnNames.g]=SchemaRows.GetTableName(row);dataRow[SchemaColumnNames.w]=SchemaRows.GetBaseServerName(row);dataRow[SchemaColumnNames.c]=
SchemaRows.GetBaseSchemaName(row);dataRow[SchemaColumnNames.k]=SchemaRows.GetBaseCatalogName(row);dataRow[SchemaColumnNames.f]=SchemaRows.GetBaseTableName(row);dataRow[SchemaColumnNames.Y]=SchemaRows.GetBaseColumnName(row);dataRow[SchemaColumnNames.R]=SchemaRows.GetDescription(row);dataRow[SchemaColumnNames.a]
=type;dataRow[SchemaColumnNames.e]=type;dataRow[SchemaColumnNames.d]=SchemaRows.GetIsReadOnly(row);dataRow[SchemaColumnNames.B]=SchemaRows.GetIsGenerated(row);dataRow[SchemaColumnNames.T]=SchemaRows.GetIsExpression(row);dataRow[SchemaColumnNames.X]=SchemaRows.GetIsNullable(row);dataRow[SchemaColumnNames
.s]=SchemaRows.GetColumnSize(row);table.Rows.Add(dataRow);}}internal static SchemaColumnNames BuildTable(System.Collections.Generic.List<AttributeItemBase>
 rows){SchemaColumnNames table=new SchemaColumnNames();FillTable(table,rows);return table;}public ReaderBase BuildReader(SqlParser parser,ItemList<
QueryParameter> parameters){if(parser.j()==null){throw ErrorFactory2.m(400,LocalizedText.x("Only SELECT queries can be executed on metadata tables."
));}SelectDefinition select=parser.j();ItemList<AttributeItemBase> rows=new ItemList<AttributeItemBase>();object evaluated=select.bre==null?null:select.bre.ao(this.connection.bmt);if(!(select.bre!=null&&(evaluated==null||
evaluated.Equals(false)))){rows=this.GetMetadataRows(select,parameters);}ItemList<AttributeItemBase> columns=null;StringMap<string,ItemList<AttributeItemBase>> columnMap=new StringMap<string,ItemList<AttributeItemBase>>();string 
catalog=this.connection.aC();string schema=this.connection.aH();int ordinal;if(StringUtil2.NT("sys_procedures",select.m)){columns=new ItemList<AttributeItemBase>();ordinal=0;columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_procedures","Id",ordinal++,"string"
,true,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_procedures","ProcedureName",ordinal++,"string",false,true))
;columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_procedures","SchemaName",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,
schema,"sys_procedures","CatalogName",ordinal++,"string",false,true));}else{if(StringUtil2.NT(
"sys_procedureparameters",select.m)){columns=new ItemList<AttributeItemBase>();ordinal=0;columns.Add
(SchemaRows.CreateColumnSchema(catalog,schema,"sys_procedureparameters","Id",ordinal++,"string",true,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_procedureparameters","ProcedureName",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_procedureparameters","ParameterName",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_procedureparameters","Ordinal",ordinal++,"int",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_procedureparameters","DataType",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_procedureparameters","SystemDataType",ordinal++,"Type",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_procedureparameters","Description",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_procedureparameters","Direction",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_procedureparameters","Scale",ordinal++,"int",false,true));}else{if(StringUtil2.NT("sys_tables"
,select.m)){columns=TablesSchema(catalog,schema);}else{if(StringUtil2.NT("sys_views",select.m)){columns=SchemaProvider.ViewsSchema(catalog,schema);}else{if(StringUtil2.NT(
"sys_tablecolumns",select.m)||StringUtil2.NT("sys_viewcolumns",select.m)){columns=SchemaProvider.TableColumnsSchema(catalog,schema);}else{if(StringUtil2.NT(
"sys_connection_props",select.m)){ordinal=0;columns=new ItemList<AttributeItemBase>();columns.Add(
SchemaRows.CreateColumnSchema(catalog,schema,"sys_connection_props","Name",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_connection_props","ShortDescription",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_connection_props","Type",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_connection_props","Values",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_connection_props","Default",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_connection_props","Category",ordinal++,"string",false,true));}else{if(StringUtil2.NT(
"sys_keycolumns",select.m)){columns=SchemaProvider.KeyColumnsSchema(catalog,schema);}else{if(StringUtil2.NT("sys_sqlinfo",select.m)||StringUtil2.LC(select.m)){columns
=new ItemList<AttributeItemBase>();columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_connection_props",
"Name",0,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_connection_props","Value",1,
"string",false,true));}else{if(StringUtil2.NT("DUAL",select.m)){columns=new ItemList<AttributeItemBase>();columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"DUAL","DUMMY",0,"string",false,true));}else{SqlParser columnQuery=SqlParser.F(
"Select * from sys_tablecolumns WHERE TableName='"+select.m.Replace("'","''")+"'");columns=this.GetMetadataRows(columnQuery.
j(),null);}}}}}}}}}columnMap.O((select.m??"").ToLowerInvariant(),columns);ReaderBase reader=new ResultSetReader(rows,columnMap,select,this.connection);return reader
;}public static ItemList<AttributeItemBase> TablesSchema(string catalog,string schema){ItemList<AttributeItemBase> columns=new ItemList<AttributeItemBase>();int ordinal=0;columns.
Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_tables","Id",ordinal++,"string",true,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_tables",
"SchemaName",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_tables","TableName",ordinal++,
"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_tables","CatalogName",ordinal++,"string",false,
true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_tables","Type",ordinal++,"string",false,true));ItemList<AttributeItemBase> result=columns;return result;}public static ItemList<AttributeItemBase> 
ViewsSchema(string catalog,string schema){ItemList<AttributeItemBase> columns;columns=new ItemList<AttributeItemBase>();int ordinal=0;columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_views","Id",ordinal++,"string",true,true));
// Gives sys_views the same five columns as TablesSchema: Id as the only key, then SchemaName,
// TableName, CatalogName and Type at ordinals 0 to 4. Table and view listings therefore share one
// layout and differ only in table name. TableColumnsSchema below numbers differently. It passes
// index+1 as the ordinal and reads the type from SchemaRows.ColumnTypes[index] before
// incrementing, so its first column gets ordinal 1 and entry 0. Its column list must stay aligned
// with ColumnTypes, because reordering either shifts every later type.
columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_views","SchemaName",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_views","TableName",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_views",
"CatalogName",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_views","Type",ordinal++,
"string",false,true));ItemList<AttributeItemBase> result=columns;return result;}public static
 ItemList<AttributeItemBase> TableColumnsSchema(string catalog,string schema){ItemList<AttributeItemBase> columns=new ItemList<AttributeItemBase>();int index=0;columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","Id",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),true,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","ColumnName",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","ColumnOrdinal",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","Ordinal",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","TableName",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","BaseServerName",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","BaseSchemaName",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","BaseCatalogName",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,
schema,"sys_tablecolumns","BaseTableName",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(
catalog,schema,"sys_tablecolumns","BaseColumnName",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(
SchemaRows.CreateColumnSchema(catalog,schema,"sys_tablecolumns","IsDBGenerated",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows
.CreateColumnSchema(catalog,schema,"sys_tablecolumns","ColumnSize",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","IsLong",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","IsKey",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","IsRowVersion",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","SystemDataType",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema
,"sys_tablecolumns","DataType",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","IsNullable",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","IsExpression",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","IsHidden",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","IsReadOnly",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","Description",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog
,schema,"sys_tablecolumns","IsAutoIncrement",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","IsUnique",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_tablecolumns","NonVersionedProviderType",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add
(SchemaRows.CreateColumnSchema(catalog,schema,"sys_tablecolumns","AllowDBNull",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(
SchemaRows.CreateColumnSchema(catalog,schema,"sys_tablecolumns","ProviderType",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(
SchemaRows.CreateColumnSchema(catalog,schema,"sys_tablecolumns","NumericScale",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.Add(
SchemaRows.CreateColumnSchema(catalog,schema,"sys_tablecolumns","NumericPrecision",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true));columns.
Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_tablecolumns","ORDINAL_POSITION",index+1,ConnectionStringCodec.V(SchemaRows.ColumnTypes[index++]),false,true)
);ItemList<AttributeItemBase> result=columns;return result;}public static ItemList<AttributeItemBase> KeyColumnsSchema(string catalog,string schema){ItemList<AttributeItemBase> columns=new ItemList<AttributeItemBase>();int ordinal=0;columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_keycolumns","TableName",
ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_keycolumns","ColumnName",ordinal++,"string",
false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,"sys_keycolumns","IsKey",ordinal++,"boolean",false,true));columns.Add
(SchemaRows.CreateColumnSchema(catalog,schema,"sys_keycolumns","IsForeignKey",ordinal++,"boolean",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_keycolumns","ReferencedTableName",ordinal++,"string",false,true));columns.Add(SchemaRows.CreateColumnSchema(catalog,schema,
"sys_keycolumns","ReferencedColumnName",ordinal++,"string",false,true));ItemList<AttributeItemBase> result=columns;return result;}public static ItemList<AttributeItemBase> FilterRows
(string attribute,string comparison,string value,ItemList<AttributeItemBase> rows){ItemList<AttributeItemBase> matches=new ItemList<AttributeItemBase>();ItemEnumerator<AttributeItemBase> enumerator=rows.m();try{AttributeItemBase row;string current;bool isMatch;while(enumerator.MoveNext()){row=enumerator.Current;current=row.GetAttr(attribute);if(current!=null){isMatch=
false;if(OptionMatcher.g(comparison,"LIKE")){isMatch=LikeMatcher.x(current,LikeToWildcard(value));}else{if(comparison.Equals("=")){isMatch=OptionMatcher.g(current,value);}}if(
isMatch){matches.Add(row);}}}}finally{if(enumerator!=null){((System.IDisposable)enumerator).Dispose();}}return matches;}private static string
 LikeToWildcard(string pattern){char escape='\\';bool escaped=false;XmlBuilder builder=new XmlBuilder();int index=0;for(;index<pattern.Length;index++){char ch=pattern[index];bool wasEscaped=escaped;if(!escaped&&ch==escape){escaped=true
;}else{escaped=false;}if(!escaped){if(!wasEscaped&&ch=='%'){builder.XG("*");}else{if(!wasEscaped&&ch=='_'){builder.XG("?"
);}else{builder.XG(ch);}}}}return builder.ToString();}public static ItemList<AttributeItemBase> GetRestrictedRows(Condition condition){ItemList<AttributeItemBase> allRows=SchemaProvider.GetCapabilities();ItemList<AttributeItemBase> result;if(condition is ComparisonCondition){ComparisonCondition comparison=(ComparisonCondition)condition;if(comparison.H!=null&&comparison.t!=null&&comparison.X!=null){result=
SchemaProvider.FilterRows(comparison.H.s,comparison.t,comparison.X.s,allRows);}else{result=allRows;}}else{result=allRows;}return result;}public static string GetPropertyValue(string
 name){ItemList<AttributeItemBase> rows=SchemaProvider.GetCapabilities();rows=SchemaProvider.FilterRows("Name","=",name,rows);string value;if
(rows.B()>0){value=rows.L(0).GetAttr("Value");}else{value=null;}return value;}public static bool PropertyMatches(string
 name,string expected){bool matches=SchemaProvider.PropertyContainsItem(name,expected,false);return matches;}public static bool PropertyContainsItem(string name,string expected,
bool isList){string value=SchemaProvider.GetPropertyValue(name);if(value!=null){if(isList){string[] items=StringUtil2.NM(value,',');int index=0;for(;index<items.
Length;index++){string item=items[index];string trimmed=item.Trim();if(OptionMatcher.g(trimmed,expected)){return true;}}}else{return 
OptionMatcher.g(value,expected);}}return false;}public static ItemList<AttributeItemBase> GetCapabilities(){if(
SchemaProvider.capabilities==null){SchemaProvider.capabilities=new ItemList<AttributeItemBase>();string aggregates="";if(SchemaProvider.IsFeatureEnabled("aggs"
)){aggregates="AVG, COUNT, MAX, MIN, SUM, DISTINCT";}SchemaProvider.capabilities.Add(SchemaProvider.CreateProperty("AGGREGATE_FUNCTIONS",aggregates));
// The whole capability list is built on the first call and kept in the static field, so later
// calls reuse it. COUNT is YES or NO from the count flag. SUPPORTED_OPERATORS writes ", " only
// before entries after the first, so {"=", "LIKE"} gives "=, LIKE"; a null array leaves the value
// empty. GROUP_BY stays "NO" unless groupby is on. In that case groupbynorelation picks
// NO_RELATION over EQUALS_SELECT, and groupbycollate appends ", SQL_GB_COLLATE", giving for
// example "EQUALS_SELECT, SQL_GB_COLLATE". These Name/Value rows are what sys_sqlinfo returns
// through GetRestrictedRows.
SchemaProvider.capabilities.Add(SchemaProvider.CreateProperty("COUNT",SchemaProvider.IsFeatureEnabled("count")?"YES":"NO"));XmlBuilder operators=new XmlBuilder();if(SchemaProvider.GetSupportedOperators()!=null){string[] supported=SchemaProvider.GetSupportedOperators();int index=0;for(;index<supported.Length;index++)
{string op=supported[index];if(operators.L()>0){operators.XG(", ");}operators.XG(op);}}SchemaProvider.capabilities.Add(SchemaProvider.CreateProperty(
"SUPPORTED_OPERATORS",operators.ToString()));string groupBy="NO";if(SchemaProvider.IsFeatureEnabled("groupby")){groupBy="";if(SchemaProvider.IsFeatureEnabled(
"groupbynorelation")){groupBy="NO_RELATION";}else{groupBy="EQUALS_SELECT";}if(SchemaProvider.IsFeatureEnabled("groupbycollate"
)){groupBy+=", SQL_GB_COLLATE";}}SchemaProvider.capabilities.Add(SchemaProvider.CreateProperty("GROUP_BY",groupBy));string joins="";if(SchemaProvider.IsFeatureEnabled("joins")){
// The joins flag is checked first, so with both joins and joinsfull on, OJ_CAPABILITIES becomes
// "LEFT, RIGHT, FULL, INNER". With neither flag on, the local value stays empty but the property
// is written as "NO". OUTER_JOINS is YES as soon as either flag is on. SUBQUERIES follows the same
// pattern, with subqueries checked before subqueriesfull. The three function properties that
// follow come from provider options, or from the built-in lists when the option is not used.
// GetRestrictedRows applies only a plain comparison with all three parts present; any other
// condition returns the complete list unfiltered.
joins="LEFT, RIGHT, FULL, INNER";}else{if(SchemaProvider.IsFeatureEnabled("joinsfull")){joins=
"NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";}}SchemaProvider.capabilities.Add(SchemaProvider.CreateProperty(
"OJ_CAPABILITIES",(SchemaProvider.IsFeatureEnabled("joins")||SchemaProvider.IsFeatureEnabled("joinsfull"))?joins:"NO"));SchemaProvider.capabilities.Add(SchemaProvider.CreateProperty("OUTER_JOINS"
,(SchemaProvider.IsFeatureEnabled("joins")||SchemaProvider.IsFeatureEnabled("joinsfull"))?"YES":"NO"));string subqueries="";if(SchemaProvider.IsFeatureEnabled("subqueries")){subqueries
="COMPARISON, EXISTS, IN";}else{if(SchemaProvider.IsFeatureEnabled("subqueriesfull")){subqueries=
"COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";}}SchemaProvider.capabilities.Add(SchemaProvider.CreateProperty(
"SUBQUERIES",(SchemaProvider.IsFeatureEnabled("subqueries")||SchemaProvider.IsFeatureEnabled("subqueriesfull"))?subqueries:"NO"));SchemaProvider.capabilities.Add(SchemaProvider.CreateProperty(
"STRING_FUNCTIONS",SchemaProvider.GetStringFunctions()));SchemaProvider.capabilities.Add(SchemaProvider.CreateProperty("NUMERIC_FUNCTIONS",SchemaProvider.GetNumericFunctions()));SchemaProvider.capabilities.Add(SchemaProvider.
CreateProperty("TIMEDATE_FUNCTIONS",SchemaProvider.GetTimeDateFunctions()));}ItemList<AttributeItemBase> result=SchemaProvider.capabilities;return result
;}private static string GetStringFunctions(){string configured=GoogleProviderRegistry.ProviderOptions.r("StringFunctions");string result;if(!StringUtil2.
LC(configured)){XmlBuilder builder=new XmlBuilder();string[] names=StringUtil2.NM(
configured,',');int index=0;for(;index<names.Length;index++){string name=names[index];string trimmed=name.Trim();if(builder.L()>0){builder.
XG(",");}builder.XG(trimmed.ToUpper());}result=builder.ToString();}else{result=
"ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";}return result;}
/// <summary>
/// Works the same way as GetStringFunctions, but reads the NumericFunctions provider option. When
/// StringUtil2.LC accepts the configured text, it is split on commas, and each piece is trimmed,
/// upper-cased and joined with a bare comma. For example, the pieces "abs" and " floor" give
/// "ABS,FLOOR". Otherwise the fixed default list is returned. GetTimeDateFunctions below repeats
/// the same steps for TimeDateFunctions. Because the result ends up in the cached capability list,
/// an option changed after the first GetCapabilities call is not picked up.
/// </summary>
private static string GetNumericFunctions(){string configured=GoogleProviderRegistry.ProviderOptions.r("NumericFunctions");string result;if(!StringUtil2.LC(
configured)){XmlBuilder builder=new XmlBuilder();string[] names=StringUtil2.NM(configured,
',');int index=0;for(;index<names.Length;index++){string name=names[index];string trimmed=name.Trim();if(builder.L()>0){builder.
XG(",");}builder.XG(trimmed.ToUpper());}result=builder.ToString();}else{result=
"ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN"
;}return result;}private static string GetTimeDateFunctions(){string configured=GoogleProviderRegistry.ProviderOptions.r("TimeDateFunctions");string result
;if(!StringUtil2.LC(configured)){XmlBuilder builder=new XmlBuilder();string[]
 names=StringUtil2.NM(configured,',');int index=0;for(;index<names.Length;index++){string name=names[index];string trimmed=name.Trim();if(builder.
L()>0){builder.XG(",");}builder.XG(trimmed.ToUpper());}result=builder.ToString();}else{result=
"CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";}return result;}private static AttributeItemBase CreateProperty(string name,
string value){AttributeItemBase property=RecordFactory.CreateDefault();property.SetAttr("Name",name);property.SetAttr("Value",value);AttributeItemBase result=property;return result;}private
 static bool IsFeatureEnabled(string feature){bool enabled=FeatureFlags.A(feature);return enabled;}private static string[] GetSupportedOperators(){string[]
 operators=FeatureFlags.SY();return operators;}private ItemList<AttributeItemBase> GetMetadataRows(SelectDefinition select,ItemList<QueryParameter> parameters){string name=null;ItemList<AttributeItemBase> rows=
null;if(StringUtil2.NT(select.m,"sys_procedures")||StringUtil2.NT(select.m,"sys_procedureparameters")){name=this.GetRestrictionValue
(select,"ProcedureName",parameters);if(!StringUtil2.LC(name)){name=this.NormalizeProcedureName(name);}}else{name=this.GetRestrictionValue(select,"TableName",parameters);if(
name==null||name.Length<=0){name=this.GetRestrictionValue(select,"TABLE_NAME",parameters);}}if(StringUtil2.NT("sys_procedures",select.m)){rows
=this.connection.Tl(name);}else{if(StringUtil2.NT("sys_procedureparameters",select.m)){rows=this.GetProcedureParameters(name);}else{if(
StringUtil2.NT("sys_tables",select.m)){rows=this.connection.NS(name);}else{if(StringUtil2.NT("sys_views",select.m)){rows=this.
connection.Nh(name);}else{if(StringUtil2.NT("sys_tablecolumns",select.m)){rows=this.GetTableColumns(name);}else{if(StringUtil2.NT(
"sys_viewcolumns",select.m)){rows=this.GetViewColumns(name);}else{if(StringUtil2.NT("sys_keycolumns",select.m)){rows=this.GetKeyColumns
(name);}else{if(StringUtil2.NT("sys_connection_props",select.m)){System.Data.DataTable properties=SchemaConnectionBase.LoadConnectionProperties();rows=SchemaRows.
ReadDataTableRows(properties);}else{if(StringUtil2.NT("sys_sqlinfo",select.m)){rows=SchemaProvider.GetRestrictedRows(select.bre);}else{if(StringUtil2.NT("DUAL",select.m)
){this.connection.aZ();rows=new ItemList<AttributeItemBase>();AttributeItemBase dummy=RecordFactory.CreateDefault();dummy.SetAttr(
"DUMMY","X");rows.Add(dummy);}else{rows=new ItemList<AttributeItemBase>();}}}}}}}}}}
// GetMetadataRows has already picked its restriction before reaching here. Procedure tables use
// ProcedureName, passed through NormalizeProcedureName when non-empty; every other table tries
// TableName, then TABLE_NAME if the first is null or empty. DUAL calls connection.aZ and yields a
// single row with DUMMY set to "X". An unknown table name yields an empty list rather than null.
// In GetRestrictionValue, a missing token gives null. When token.x() is true, token.s is looked up
// in the parameters, and a failed lookup raises a 400 error naming it. Otherwise token.s itself is
// the value.
ItemList<AttributeItemBase> result=rows;return result;}private string GetRestrictionValue(SelectDefinition select,string column,
ItemList<QueryParameter> parameters){ParamToken token=ConnectionStringCodec.W(select.bre,column);string value;if(token==null){value=
null;}else{if(token.x()){QueryParameter parameter=ConnectionStringCodec.s(parameters,token.s);if(parameter==null){throw ErrorFactory2.m(400,LocalizedText.x(
"Parameter {0} was not found in the parameter collection.",token.s));}value=StringUtil2.km(parameter.m);}else
{value=token.s;}}return value;}private ItemList<AttributeItemBase> GetTableColumns(string tableName){tableName=tableName!=null?
 tableName:"";string baseName=SchemaRows.StripTableSuffix(tableName);ItemList<AttributeItemBase> tables,allColumns;int index;string name;ItemList<AttributeItemBase> columns,result;if(baseName!=null&&!baseName.Equals("")){result=this.connection.ar(baseName,LookupMode.Default);}else
{tables=this.connection.NS(tableName);allColumns=new ItemList<AttributeItemBase>();index=0;for(;index<tables.B();index++
){name=tables.L(index).GetAttr("TableName");columns=this.GetTableColumns(name);this.AddAll(columns,allColumns);}result=allColumns;}return result;}private ItemList<AttributeItemBase> GetViewColumns(string viewName){string baseName=SchemaRows.StripTableSuffix(viewName!=null?viewName:"");ItemList<AttributeItemBase> views,allColumns;int index;string name;ItemList<AttributeItemBase> columns,result;if(!StringUtil2.LC(baseName)){
// When stripping the suffix leaves a non-empty view name, its columns come straight from
// connection.ar with the default lookup mode. Otherwise every view that connection.Nh returns for
// the raw name is visited, and a recursive call fetches each view's columns by its TableName.
// AddAll concatenates the results in view order, so a query without a view restriction returns the
// columns of all views. This mirrors GetTableColumns, except that the listing call here receives
// the raw viewName, which can be null, rather than an empty string.
result=this.connection.ar(baseName,LookupMode.Default);}else{views=this.connection.Nh(viewName);allColumns=new ItemList<AttributeItemBase>(
);index=0;for(;index<views.B();index++){name=views.L(index).GetAttr("TableName");columns=this.GetViewColumns(name);this.AddAll(columns,allColumns);}result=allColumns;}
// GetKeyColumns replaces a null table name with an empty string before stripping the suffix. This
// means the later listing call through connection.NS always receives a string, even when the WHERE
// clause gives no table restriction. The method has the same structure as GetTableColumns but
// fetches key information through connection.ak instead of column lists. Its rows are meant to
// fill the six-column sys_keycolumns layout built by KeyColumnsSchema, whose IsKey and
// IsForeignKey columns are typed as boolean.
return result;}private ItemList<AttributeItemBase> GetKeyColumns(string tableName){tableName=tableName!=null?tableName:"";
// A non-empty base name goes directly to connection.ak for that one table. An empty one lists
// every table through connection.NS and recurses once per TableName attribute, so the combined
// result holds the key rows of all tables in listing order. GetProcedureParameters, which follows,
// works without recursion. For a named procedure it calls connection.TR once; otherwise it lists
// every procedure with connection.Tl and calls TR per ProcedureName, appending the parameter rows
// in order.
string baseName=SchemaRows.StripTableSuffix(tableName);ItemList<AttributeItemBase> tables,allColumns;int index;string name;ItemList<AttributeItemBase> columns,result;if(baseName!=null&&!baseName.Equals("")){result=this.connection.ak(baseName,LookupMode.Default);}else{tables=this.
connection.NS(tableName);allColumns=new ItemList<AttributeItemBase>();index=0;for(;index<tables.B();index++){name=tables.L(index
).GetAttr("TableName");columns=this.GetKeyColumns(name);this.AddAll(columns,allColumns);}result=allColumns;}return result;}private ItemList<AttributeItemBase> GetProcedureParameters(string procedureName){ItemList<AttributeItemBase> procedures,allParameters;int index;ItemList<AttributeItemBase> parameters,result;if(procedureName!=null&&!procedureName.Equals("")){result=this.connection.TR(procedureName);}else{procedures=this.connection.
Tl(procedureName);allParameters=new ItemList<AttributeItemBase>();index=0;for(;index<procedures.B();index++){parameters=this.connection
.TR(procedures.L(index).GetAttr("ProcedureName"));this.AddAll(parameters,allParameters);}result=allParameters;}return result;}private string NormalizeProcedureName(string
 name){ItemList<string> parts=this.SplitIdentifier(name);string catalog=this.connection.aC();string 
schema=this.connection.aH();if(parts.B()>1){if(catalog!=null&&OptionMatcher.g(catalog,parts.L(0))){parts.Remove(parts.L(0));}}if(parts.B()>
1){if(schema!=null&&OptionMatcher.g(schema,parts.L(0))){parts.Remove(parts.L(0));}}XmlBuilder builder=new XmlBuilder();ItemEnumerator<string> enumerator=parts.m();try{string part;while(enumerator.MoveNext()){part=enumerator.Current;if(builder.L()>0){builder.XG(".");}builder.XG
(part);}}finally{if(enumerator!=null){((System.IDisposable)enumerator).Dispose();}}string result=builder.ToString();return result;}private ItemList<string> SplitIdentifier(string identifier){SqlTokenizer tokenizer=new SqlTokenizer(identifier);ItemList<ParamToken> tokens=new ItemList<ParamToken>();while(!tokenizer.sd()){try{tokens.Add(tokenizer.y());}catch(System
.Exception ){}}ItemList<string> parts=
new ItemList<string>();ItemEnumerator<ParamToken> enumerator=tokens.m();try{ParamToken token;string text;string[] pieces;while(enumerator.MoveNext()){token=enumerator.Current;
// Tokens with l set are kept whole as one part. Any other token is split on dots, unless it equals
// ".", so a text such as "cal.dbo.proc" becomes the parts cal, dbo and proc. Tokens that throw
// while being read are skipped. NormalizeProcedureName uses these parts. While more than one part
// remains, it drops a leading part that matches the connection's catalog, then one that matches
// its schema, and rejoins the rest with dots. With catalog "cal" and schema "dbo", both
// "cal.dbo.proc" and "dbo.proc" become "proc", while a lone "proc" is never reduced.
if(token.l){parts.Add(token.s);}else{if(!token.Equals(".")){text=token.s;pieces=StringUtil2.NP(text,".");string[] values=pieces;int index=0;
// The pieces are appended left to right, so the order of parts follows the identifier text. This
// order matters because NormalizeProcedureName only ever compares and removes the first part.
for(;index<values.Length;index++){string piece=values[index];parts.Add(piece);}}}}}finally{if(enumerator!=null){((System.IDisposable)enumerator).Dispose();}}
// AddAll appends every item of source to target in index order and leaves source unchanged. The
// recursive column, key and parameter gatherers rely on this to combine per-table or per-procedure
// results without reordering them.
ItemList<string> result=parts;return result;}private void AddAll(ItemList<AttributeItemBase> source,ItemList<AttributeItemBase> target){int index=0;for(;index<source.B();
index++){target.Add(source.L(index));}}}}
