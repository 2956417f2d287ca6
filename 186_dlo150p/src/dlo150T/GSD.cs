/*
 * Updates one worksheet cell. oC requires a value, then resolves a cells feed URL from cellsfeed,
 * from id rewritten to its cells path, or from the lookup K. It appends the row and column, builds
 * the body with a and writes it through t with an If-Match header of *. A reply starting with
 * <?xml sets success to true and reports the new value; any other reply, or a failed write,
 * becomes an SKO.
 */
using System;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using dlo150T;
 
namespace dlo150T { 
internal class GSD : GFN, yU { 

public void oC ( SaO input ) { 
string  cellUrl; 
string  col; 
string  row; 
string  value; 
string  auth; 
string  id; 
string  name; 
string  sheetName; 
string  cellsFeed; 
string  feedLink; 
string  body; 
string  response; 
  
 if (SKh . m ()) { 
SKh . Fs (input, null); 
} 
 ((SLy)this).C = input; 
 
cellUrl = ""; 
col = input.ph ("col"); 
row = input.ph ("row"); 
value = input.ph ("value"); 
 
 // The value check runs before auth and URL resolution, so a rejected value fails without any
 // request. row and col are not checked here.
 if (SKh . KO (value)) { 
throw GFM . e ("UpdateCellException", "No value specified for row {0} and column {1}", row, col); 
} 
 
auth = this.l (input, GFN.O); 
id = input.ph ("id"); 
name = input.ph ("name"); 
sheetName = input.ph ("sheetname"); 
cellsFeed = input.ph ("cellsfeed"); 
feedLink = input.ph ("feedlink"); 
 
 if (! SKh . KO (cellsFeed)) { 
cellUrl = cellsFeed; 
}else{ 
 if (! SKh . KO (id)) { 
cellUrl = id.Replace ("/worksheets/", "/cells/") + "/private/full"; 
}else{ 
 // K is reached only when KO rejects sheetname and also rejects name or feedlink.
 if (SKh . KO (sheetName) || (SKh . KO (name) && SKh . KO (feedLink))) { 
throw GFM . e ("UpdateCellException", "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink."); 
}else{ 
cellUrl = this.K (input, auth); 
 if (SKh . KO (cellUrl)) { 
throw GFM . e ("UpdateCellException", "The specified spreadsheet or worksheet cannot be found."); 
} 
} 
} 
} 
 
// Row 2 and column 3 make the URL end in /R2C3; both are appended exactly as given.
cellUrl += "/R" + row + "C" + col; 
body = this.a (cellUrl, col, row, value); 
response = null; 
try { 
SJC  headers; 
headers = new SJC ();
headers.e ("If-Match", "*"); 
response = this.t (SNM . W, body, auth, cellUrl, headers, "3.0"); 
} catch (Sah ex) { 
 if (! SKh . KO (response)) { 
throw new SKO (response); 
}else{ 
throw new SKO ((System.Exception) ex); 
} 
} 
 
 // The reply text itself becomes the error message when it does not start with <?xml.
 if (response.StartsWith ("<?xml")) { 
input.EA ("success", "true"); 
input.EC ("Cell value at row " + row + ", column " + col + " changed to: " + value, null); 
} else { 
throw new SKO (response); 
} 
} 
  
public string uQ () { 
SID  info; 
info = new SID (); 
info.Xp ("<rsb:info desc=\'Update a particular cell value in a Google worksheet.\'>"); 
info.Xp (SNM.V); 
info.Xp (SNM.m); 
info.Xp (SNM.T); 
info.Xp (SNM.csw); 
info.Xp (SNM.cta); 
info.Xp ("<input name=name       desc=\'The spreadsheet name.\' />");
info.Xp ("<input name=sheetname  desc=\'The worksheet name.\' default=\'sheet1\' />");
info.Xp ("<input name=id         desc=\'The ID for this worksheet. If you know the ID, enter it to avoid extra trips to the server. This can be obtained from the googleSheetListWorksheets operation. If left empty, the spreadsheet and worksheet names are required.\'/>"); 
info.Xp ("<input name=cellsfeed  desc=\'The cells feed of the worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the cellsfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.\'/>"); 
info.Xp ("<input name=row        desc=\'The row to edit(i.e. &apos;2&apos; to edit a cell in the second row).\' required=true />");
info.Xp ("<input name=col        desc=\'The column to edit(i.e. &apos;1&apos; to edit a cell in the first column).\'. required=true />");
info.Xp ("<input name=value      desc=\'The value to set in the cell specified by row and column.\' required=true />"); 
info.Xp (SNM.G); 
info.Xp ("<output name=success   desc=\'Indicates the success of the operation.\' />");
info.Xp ("</rsb:info>"); 
string  result;
result = info.ToString (); 
return result; 
} 
internal static string A = "sheetupdatecell";
 
} 
} 
