/*
 * Fetches a Salesforce analytics report with details and outputs one record per report row. Gm
 * settles q and I, builds the report URL, requests it through an Fzs with a Bearer value, and
 * hands the response to an HX parser with this object attached. GO and Ga set and clear flag
 * fields by element name, and Gy uses those flags to add text to rows, columnLabels and
 * detailColumns. After parser.B(resp), Gm pairs each row's cells with detailColumns by position.
 */
using System;
using ILUExecutionEngine;
using ILUExecutionEngine.Distribution;

using cdatajava;
using cdatajava.core;
using cdatajava.sax;
using cdatajava.sax.source;
using cdatajava.sax.handlers;

namespace rfo150q
{ 
internal class FqJ : FBq , Hs, HF{ public string Pm() {
string stringXml = @"<rsb:info desc='Get the custom report.'><ns prefix='sf' name='http://www.vendor-ns.example/ns?SfOps/v1/'/><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='reportId'  desc='The ID of the report.' required='true'/><input name='reportUrl' desc='The base report url of the report, like: https://na2.salesforce.com/' /><output name=*          desc='Output the records in report.' /></rsb:info>";
return stringXml; } public void Gm( FDX context){
// The serverurl and sessionid inputs are used directly only when both pass the check; if either
// fails, Y(context) is called instead.
if (( ! (FvE.Bj((((String)((context.WO("sessionid")))))))) && ( ! (FvE.Bj((((String)((context.WO("serverurl")))))))) ) { 
this.q= (((String)((context.WO("serverurl")))));
I= (((String)((context.WO("sessionid")))));} else { 
Y(context);}
string reportUrl = (((String)((context.WO("reportUrl")))));
string reportId = (((String)((context.WO("reportId")))));
string baseUrl = (((String)(this.q)));
int domainIndex = (baseUrl.IndexOf("salesforce.com/" ));
// The end bound lies just past "salesforce.com/" (15 characters). For q
// "X.salesforce.com/services/Soap/u/1/abc", domainIndex is 2, so the bounds 0 and 17 enclose
// "X.salesforce.com/".
baseUrl = (FwG.s(baseUrl,(int)(0),(int)(domainIndex + "salesforce.com/".Length)));
if(FvE.Bj((((String)(reportId)))) ) { 
 { 
throw new FvX("Unable to get customer report, please fill the report ID.");
}}
if(FvE.Bj((((String)(reportUrl)))) ) { 
reportUrl = (((String)(baseUrl)));}
// A missing trailing slash is added before e is appended. With reportUrl "B" and reportId "R1",
// the URL becomes "B/" followed by e, then "R1?includeDetails=true".
if(  !(reportUrl.EndsWith(@"/"))) { 
reportUrl += "/";}
reportUrl += e;
reportUrl = ( (String) ( ( (String)(reportUrl) ) + ( (String)(reportId) ) ) + "?includeDetails=true" );
FKE iconfig = (context.Wd());
iconfig.vP((((FDX)(context)).We()));
// "UsePlatformHTTP" is set to "false" on iconfig before Fzs is constructed from it.
iconfig.PS("UsePlatformHTTP","false" );
Fzs http = new Fzs(iconfig);
try{
http.F(@"Bearer " + (((String)(I))));
string resp = (((String)(http.w(reportUrl))));
HX parser = new HX();
// @"false"[0] == 't' compares 'f' with 't', so J receives false.
parser.J(@"false"[0] == 't');
parser.g(this);
parser.B((((String)(resp))));
// The i-th cell of each row is paired with the i-th entry of detailColumns. Its name is that
// column's entry in columnLabels, passed through FBl.M, and context.WP follows each completed row.
for(int m= 0; m < (((FJA)(rows))).J(); m++) { 
FJA results = (((FJA)(((((FJA)(rows))))).k((m))));
for(int i= 0; i < detailColumns.J(); i++) { 
string columnName = detailColumns.k(i).ToString();
string outputLabel = FBl.M(columnLabels.M(columnName));
string outputValue = results.k(i).ToString();
context.dO((((String)(outputLabel))),(((String)(outputValue))));
}
context.WP();
}
}finally{
http.k();
}
}public void Gy(byte[] bt) { 
string s;
s = FvE.yK(bt);
// Text that FwG.h pairs with emptyValue, a quoted dash, becomes an empty string. Other text longer
// than one character gets the bounds 1 and Length - 1, leaving out its first and last character,
// so "\"Acme\"" becomes Acme.
if(FwG.h(s,emptyValue)) { 
s = "";
} else if(s.Length > 1) { 
s = FwG.s(s, 1, s.Length - 1);
}
if(this.inLabel) { 
((FJA)(currentRow)).Add((object)s);}
if(inColumnLabel) { 
 { 
if(currentColumn!=null) { 
columnLabels.A(currentColumn, s); 
}
currentColumn = null;
}}
if(inDetailColumns) { 
detailColumns.Add((object)s);}}
public void GO(string localName){
if(FwG.h(localName,rowsTag)) { 
inRows = true;}
if(inRows) { 
 { 
if(FwG.h(localName,"dataCells")) { 
 { 
inDataCells = true;
currentRow = new FJA();
}}
}}
if(inDataCells) { 
 { 
if(FwG.h(localName,"label")) { 
 { 
this.inLabel = true;
}}
}}
if(FwG.h(localName,"detailColumnInfo")) { 
inColumnInfo = true;
} else if(inColumnInfo && ( ! (FwG.h(localName,"dataType")))  && ( ! (FwG.h(localName,"label"))) ) { 
currentColumn = localName;
} else if(inColumnInfo && FwG.h(localName,"label") ) { 
inColumnLabel = true;}
if(FwG.h(localName,"detailColumns")) { 
inDetailColumns = true;}}
public void Ga(string localName){
if(FwG.h(localName,rowsTag)) { 
inRows = false;}
if(inRows) { 
 { 
if(FwG.h(localName,"dataCells")) { 
 { 
inDataCells = false;
rows.Add((object)currentRow);
currentRow = (((FJA)(null)));
}}
}}
if(inDataCells) { 
 { 
if(FwG.h(localName,"label")) { 
 { 
this.inLabel = false;
}}
}}
if(FwG.h(localName,"detailColumnInfo")) { 
inColumnInfo = false;
}
if(inColumnInfo && FwG.h(localName,"label") ) { 
inColumnLabel = false;}
if(FwG.h(localName,"detailColumns")) { 
inDetailColumns = false;}}public void tb(string name, int index, string value) { 
}
public void tu(int code, string message) { 
}
public void tK(string name, string value) { 
}
public void GH(string text) { 
}
public void tm(string name, bool[] flags) { 
}
public void W(string first, string second, string third, string fourth, string fifth, bool flag) { 
}
public void tj(int code, string message) { 
}
public void tv(string name, int index, string value) { 
}
public void tq(int code, string message) { 
}
internal string rowsTag="rows";
internal string emptyValue = "\"-\"" ;
/// <summary>
/// Each flag starts false, since 'f' is not 't'.
/// </summary>
internal bool inRows = @"false"[0] == 't' ;
internal bool inDataCells = @"false"[0] == 't' ;
internal bool inLabel = @"false"[0] == 't' ;
internal bool inColumnInfo = @"false"[0] == 't' ;
internal bool inColumnLabel = @"false"[0] == 't' ;
internal bool inDetailColumns = @"false"[0] == 't' ;
internal FJA rows =  new FJA();
internal FJA currentRow = null;
internal FJn<String,String> columnLabels =  new FJn<String,String>();
internal string currentColumn = null;
internal FJA detailColumns =  new FJA();
public static string e = "services/data/v29.0/analytics/reports/" ;
}
}
