/*
 * Finds the columns of a table by running a one-shot CSV export of a short search. ef builds the
 * export URL from the table's search text using A. il then feeds each returned row's fields into
 * rowScan. eD turns the scanned fields into columns with unique names, or falls back to default
 * columns when nothing was scanned. For saved searches it also adds the search-parameter and
 * $token$ columns.
 */
using System;
namespace fu230w{internal class wnU:wmf{private bool isSavedSearch=false;private bool isIndex=false;private qK rowScan=new qK();private bool noTypeDetection=false;private string searchText;
/// <summary>
/// A TypeDetectionScheme of None later makes every scanned column a string.
/// </summary>
public override void ef(){((wnD)(object)ddn).N("csv");RSo table=XS.y(((wKX)this).y,((wKX)this).y.nn("tablename"),true);isIndex=DK.cw(table.te("isIndex"),false);this.searchText=DK.cd(table.te("search"),"");isSavedSearch=DK.cw(table.te("savedSearch"),false);base.w="get";noTypeDetection=DK.cx(ddi.la("TypeDetectionScheme"),"None");ddj=base.L+table.te("OTHER:TABLEPATH")+"/export?"+wKa.d(A(table));ddi.DD("RowDelimiter","\n");ddi.DD("TrimSpaces","true");}
/// <summary>
/// Returns the values for Search parameters populated into query.
/// </summary>
/// <returns></returns>
public wwc A(RSo table){int depth=1;if(DK.cx(ddi.la("TypeDetectionScheme"),"Rowscan")){depth=DK.cb(ddi.la("RowScanDepth"),wKa.U);}
// The depth limits the search, so depth 50 appends " | head 50" and sets auto_finalize_ec to 50.
// Unless dds is set, the listed internal fields are also removed from the output.
wwv search=new wwv(table.te("search"));if(DK.Ix(search.ToString().Trim(),"|",false)){search.r(search.G()-search.x("|"));}search.lX(" | head "+depth);if(!dds){search.lX(" | fields - index, user, eventtype, _bkt, _cd, _indextime, _kv, _raw, _serial, _si, _sourcetype, _subsecond ");}wwc parameters=new wwc();parameters.T("search",search.ToString());parameters.T("exec_mode","oneshot");parameters.T("field_list","*");parameters.T("output_mode","csv");parameters.T("auto_finalize_ec",depth+"");return parameters;}
/// <summary>
/// Called before the final schema is returned.
/// </summary>
public override void eD(){if(isIndex&&rowScan.b().qR()==0){AddDefaultColumns();this.AddSourceColumns();}else{if(rowScan.b().qR()==0){AddDefaultColumns();}else{RKZ<string,string> usedNames=new RKZ<string,string>();RKZ<string,qB> types=rowScan.H();string name;qB type;string columnName;foreach(string field in DK.pO(DK.wL(rowScan.b()),true)){name=field;type=types.P(name);columnName=UniqueColumnName(name,usedNames);usedNames.fn(columnName.ToLower(),"");wmh column=new wmh(columnName,noTypeDetection?"string":type.d(),name);k.Add(column);}}
if(ddq){k.Add(new wmh("JobId","string","JobId"));}if(isSavedSearch){AddSearchParameterColumns();AddSavedSearchTokens(this.searchText);}}
base.eD();}
/// <summary>
/// Collects the values of each row for the row scan.
/// </summary>
public override void il(wSl row){www keys=DK.Hb(((wwc)row.Kn()));for(;keys.ma();){string key=(string)keys.mv();rowScan.T(key,row.la(key));}}
/// <summary>
/// The check ignores case. With "host" and "host_1" already used, "Host" tries Host_1, then returns
/// Host_2.
/// </summary>
private string UniqueColumnName(string name,RKZ<string,string> usedNames){string candidate;if(!usedNames.ContainsKey(name.ToLower())){return name;}
int suffix=1;
candidate=name+"_"+suffix;while(usedNames.ContainsKey(candidate.ToLower())){candidate=name+"_"+(++suffix);}
return candidate;}
/// <summary>
/// Index tables skip the _indextime column.
/// </summary>
private void AddDefaultColumns(){k.Add(new wmh("_raw","string","_raw"));k.Add(new wmh("_time","datetime","_time"));if(!isIndex){k.Add(new wmh("_indextime","string","_indextime"));}k.Add(new wmh("_cd","string","_cd"));}
private void AddSourceColumns(){k.Add(new wmh("source","string","source"));k.Add(new wmh("sourcetype","string","sourcetype"));}
private void AddSearchParameterColumns(){wmh column=new wmh("earliest","string","earliest");AddSearchParameter(column);column=new wmh("latest","string","latest");AddSearchParameter(column);column=new wmh("nosubstitution","boolean","nosubstitution");AddSearchParameter(column);}
/// <summary>
/// A column that already exists is only flagged, so a parameter never appears twice.
/// </summary>
private void AddSearchParameter(wmh column){int index=this.IndexOfColumn(column);if(index>-1){wmh existing=k.Dl(index);existing.V("other:issearchparam","true");existing.V("other:mirror","true");}else{column.V("other:issearchparam","true");column.V("other:mirror","true");k.Add(column);}}
private int IndexOfColumn(wmh column){int index=-1;for(wwD<wmh> columns=k.y();columns.MoveNext();){wmh current=columns.Current;index++;if(DK.cx(current.w(),column.w())){return index;}}
return -1;}
/// <summary>
/// Each $name$ token in the saved search becomes a parameter column without the dollar signs, so
/// "$host$" adds "host". A failure is logged at level 3 and not raised.
/// </summary>
private void AddSavedSearchTokens(string search){try{for(wwD<string>tokens=wnw.c(search,"\\$[a-zA-Z0-9-_]+?\\$").y();tokens.MoveNext();){string token=tokens.Current;AddSearchParameter(new wmh(token.Replace("$","")));}}catch(Exception ex){cD logger=f.hK();if(logger!=null){logger.CY(3,qU.a,ex);}}}}}
