/*
 * Reads a table one page at a time. ef builds the request URL and sends it either as a paged JSON
 * request or as a CSV export, setting the matching format on the wnD request. il is called for
 * each row and eW for each page; they share the row counter, the internal-name map and the header
 * values collected by InitHeaderRow. eW marks the last row of a full page with rows@next, and that
 * value becomes the next JSON request's offset.
 */
using System;
namespace fu230w{internal class wnS:wmP{private int rowCount=0;public override void ef(){
ddj=L+ddr.d();wwc parameters=ddr.P();InitHeaderRow();if(((wKa)this).I){SetupJsonRequest(parameters);}else{SetupCsvExport(parameters);}}
private void SetupJsonRequest(wwc parameters){((wnD)(object)ddn).N("json");ddk=((wKX)this).y.nn("repeatelementxpath");hZJ column;
// An offset is only sent when an earlier page left a rows@next value.
if(!DK.cr(((wKX)this).y.nn("rows@next"))){parameters.T("offset",((wKX)this).y.nn("rows@next"));}
// Each column's "other:internalname" value is gathered into internalNames, which il applies to the
// first row's column map.
parameters.T("count",e+"");parameters.T("output_mode","json");hZJ[]columns=((wKX)this).T.A();for(int index=0;index<columns.Length;index++){column=columns[index];XS.V(column,internalNames,"other:internalname");}
ddj+="?"+wKa.d(parameters);ddi.DD("ISSUBTABLE",ddr.F()+"");ddi.DD("pushrepeatelementname","true");
// SearchJobs tables also map the three field-metadata groups to their JSON paths.
if(DK.cx(((wKX)this).u,"SearchJobs")){((wKX)this).A.c("fieldMetadataEvents","/json/entry/content/fieldMetadataEvents/");((wKX)this).A.c("fieldMetadataStatic","/json/entry/content/fieldMetadataStatic/");((wKX)this).A.c("fieldMetadataResults","/json/entry/content/fieldMetadataResults/");}}
private void SetupCsvExport(wwc parameters){((wnD)(object)ddn).N("csv");parameters.T("field_list","*");parameters.T("output_mode","csv");parameters.T("output_time_format",wKa.q);parameters.T("truncate_report","0");
// The CSV export uses the same page size, with newline rows and trimmed spaces.
ddj+="/export?"+wKa.d(parameters);ddi.DD("requesttype","get");ddi.DD("pagesize",e+"");ddi.DD("url",ddj);ddi.DD("RowDelimiter","\n");ddi.DD("TrimSpaces","true");}
/// <summary>
/// Called before the next row of the current page is returned.
/// </summary>
/// <param name="row">The row data that is about to be returned.</param>
public override void il(wSl row){rowCount++;if(((wKa)this).u==null){((wKa)this).u=(wwc)row.Kn();XS.GI(((wKa)this).u,internalNames);}if(!ddr.F()||((wKa)this).u.ContainsKey("objectnamelist")){if(rowCount==e){if(this.pageProvider!=null){this.pageProvider.vR(""+rowCount);}}
// An Id that starts with "http" is rewritten through DP. If that fails, the Id is kept as it was.
string id=row.la("Id");if(!DK.cr(id)&&id.StartsWith("http")){try{row.DD("Id",new DP(id).L());}catch(Exception){}}
if(this.hasHeaderRow){ApplyHeaderRow(row);}((wKX)this).y.KD();}}
/// <summary>
/// Processes the Action string to invoke a server method for the current page.
/// </summary>
public override void eY(){this.pageProvider=(hEE)((wKX)this).y.ng("pageprovider");
if(((wKa)this).I&&(this.pageProvider is hUh)){((hUh)(object)this.pageProvider).F(true);}
// JSON reads run the paged request here. Otherwise a true wJn.A setting takes the wJX path, and
// the base action handles every other case.
if(((wKa)this).I){A();this.N(ddn,ddi,this,((wKX)this).A);}else if(DK.cw(ddi.la(wJn.A),false)){((wKX)this).y.nm(new wJX());}
else{base.eY();}}
/// <summary>
/// Called after every page is read to prepare sending out the rows.
/// </summary>
public override void eW(){wSl row;int count=0;while(count++<e&&this.U.C.KK()){row=this.U.C.Ke();if(count==e){row.DD("rows@next",DK.F());}
if(this.hasHeaderRow){ApplyHeaderRow(row);}
this.U.C.lB(((wKX)this).y);}
row=((wKX)this).y.Kf();if(row.KU()){XS.GI((wwc)row.Kn(),k(((wKX)this).T,ddr));}}
/// <summary>
/// Maps each column name to its internal name, falling back to the column name. It then maps each
/// model entry's lowercased first value to that value, so "Host" is stored under "host".
/// </summary>
public static RKZ<string,string> k(of table,wnh model){RKZ<string,string> names=new RKZ<string,string>();
hZJ column;string internalName;hZJ[]columns=table.A();for(int index=0;index<columns.Length;index++){column=columns[index];internalName=DK.cd(column.te("other:internalname"),column.o());names.fn(column.o(),internalName);}
www keys=model.G().F();for(;keys.ma();){string[]values=model.G().P(((string)keys.mv()));names.fn(values[0].ToLower(),values[0]);}
return names;}
protected internal override void ev(){if(wnh.o(j.u())){base.ev();}}
/// <summary>
/// Collects the header row values, if a header row is present.
/// </summary>
private void InitHeaderRow(){int count=ddr.J().H();if(count>0&&!hasHeaderRow){hasHeaderRow=true;headerNames=new string[count];headerValues=new string[count];RKZ<string,string> header=ddr.J();www keys=header.F();for(int index=0;keys.ma();index++){headerNames[index]=(string)keys.mv();headerValues[index]=header.P(headerNames[index]);}}}
/// <summary>
/// The same header values are written into every row.
/// </summary>
private void ApplyHeaderRow(wSl row){for(int index=headerNames.Length-1;index>=0;index--){row.DD(headerNames[index],headerValues[index]);}}
private string[] headerNames;private string[] headerValues;private bool hasHeaderRow=false;private RKZ<string,string> internalNames=new RKZ<string,string>();
public override bool ei(){const bool useDownload=false;return useDownload;}
private hEE pageProvider;}}
