/*
 * Writes several cells in one batch request. oC reads col, row and value as parallel repeated
 * inputs, requires matching nonzero counts and records the largest row number. It resolves the
 * cells feed URL from cellsfeed, id or the lookup K. When D, W and C are all set and that row
 * exceeds D, it first resizes the worksheet through t, then posts the body from y to the feed's
 * /batch URL through S. Each entry in the XML reply becomes one result carrying its id, batch
 * status and cell position.
 */
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using dlo150T;

namespace dlo150T { 
internal class GSx : GFN, yU { 

public void oC (SaO input) { 
int colCount; 
int rowCount; 
SJx  cells;
int maxRow; 
int i; 
SJC  cell;
string  auth; 
string  cellsUrl; 
string  id; 
string  name; 
string  sheetName; 
string  cellsFeed; 
string  feedLink; 
string  resizeBody; 
SJC  headers;
string  resizeResponse; 
string  batchBody; 
string  response; 
GGy  doc;
int entry;
 if (SKh . m ()) { 
SKh . Fs (input, null); 
} 
 ((SLy)this).C = input; 
// colCount and rowCount come from pW on col and row. Zero for either, or unequal values, ends the
// operation before any request.
colCount = input.pW ("col"); 
rowCount = input.pW ("row"); 
 
 if (colCount == 0 || rowCount == 0) { 
throw new SKO ("The \'col\' and \'row\' must be specified."); 
} 
 
 if (colCount != rowCount) { 
throw new SKO ("The \'col\' count doesn\'t equal to \'row\' count."); 
} 
 
cells = new SJx (); 
maxRow = 0; 
// colCount entries are read by index with EI, each becoming an SJC of col, row and value, with the
// value passed through SKh.Fq with an empty default. maxRow keeps the largest SKh.N result with
// default 0: rows 2, 7 and 3 give 7.
for (i = 0; i < colCount; i++) { 
cell = new SJC (); 
cell.e ("col", input.EI ("col", i)); 
cell.e ("row", input.EI ("row", i)); 
cell.e ("value", SKh . Fq (input.EI ("value", i), "")); 
cells.Add (cell); 
 
 if (maxRow < SKh . N (input.EI ("row", i), 0)) { 
maxRow = SKh . N (input.EI ("row", i), 0); 
} 
} 
 
auth = this.l (input, GFN.O); 
cellsUrl = ""; 
id = input.ph ("id"); 
name = input.ph ("name"); 
sheetName = input.ph ("sheetname"); 
cellsFeed = input.ph ("cellsfeed"); 
feedLink = input.ph ("feedlink"); 
 
 if (! SKh . KO (cellsFeed)) { 
cellsUrl = cellsFeed; 
}else{ 
 if (! SKh . KO (id)) { 
cellsUrl = id.Replace ("/worksheets/", "/cells/") + "/private/full"; 
}else{ 
 // K is reached only when KO rejects sheetname and also rejects name or feedlink; an empty result
 // from K gives a not-found SKO.
 if (SKh . KO (sheetName) || (SKh . KO (name) && SKh . KO (feedLink))) { 
throw GFM . e ("UpdateMultiCellsException", "You must specify (a) Id, (b) sheetname and name,  or (c) sheetname and feedlink."); 
}else{ 
cellsUrl = this.K (input, auth); 
 if (SKh . KO (cellsUrl)) { 
throw new SKO ("Specified spreadsheet or worksheet was not found. Please check the spreadsheet name and worksheet name, then try this again."); 
} 
} 
} 
} 
 
 // The resize runs only when D, W and C are all non-null and maxRow exceeds SKh.N(D, 0). With that
 // at 100 and maxRow 150, a receives SKh.Ks(150) and the body goes to C. Any failure there becomes
 // a Sah naming SheetUpdateMultiCells, and the batch is not attempted.
 if (D != null && W != null &&
C != null && maxRow > SKh . N (D, 0)) { 
try { 
resizeBody = this.a (sheetName, SKh . Ks (maxRow), W); 
headers = new SJC (); 
headers.e ("If-Match", "*"); 
resizeResponse = this.t (SNM . W, resizeBody, auth, C, headers, "3.0"); 
} catch (System.Exception) { 
throw new Sah ("SheetUpdateMultiCells", "Unable to resize the worksheet to insert new rows."); 
} 
} 
 
// y receives the cells URL before /batch is appended, so swapping these two lines would change the
// body.
batchBody = this.y (cellsUrl, cells); 
cellsUrl += "/batch"; 
response = ""; 
try { 
headers = new SJC (); 
headers.e ("If-Match", "*"); 
response = this.S (SNM . y, batchBody, auth, cellsUrl, headers); 
} catch (Sah ex) { 
 if (! SKh . KO (response)) { 
throw new SKO (response); 
}else{ 
throw new SKO ((System.Exception) ex); 
} 
} 
 
 if (response.StartsWith ("<?xml") ) { 
doc = new GGy (input, response); 
entry = 0;
// The reply's nodes are walked by index. Each node named entry, in any letter case, raises a
// counter from 1 used in the paths, so the third entry is read from /feed/entry[3]. Each entry
// produces one result through EC, titled Update plus its batch id.
for (i = 0; i < doc.y (); i++) {
 if (doc.VQ (i).ToLower ().Equals ("entry")) {
entry++;  
input.EA ("id", doc.f ("/feed/entry[" + entry + "]/id", (string) null));  
input.EA ("updated", doc.f ("/feed/entry[" + entry + "]/updated", (string) null));  
input.EA ("title", doc.f ("/feed/entry[" + entry + "]/title", (string) null));  
input.EA ("content", doc.f ("/feed/entry[" + entry + "]/content", (string) null));  
input.EA ("batchid", doc.f ("/feed/entry[" + entry + "]/batch:id", (string) null));  
// For these three batch elements, f gets an attribute name as its second argument instead of null.
// row and col come from R on the entry's gs:cell.
input.EA ("batchreason", doc.f ("/feed/entry[" + entry + "]/batch:status", "reason"));
input.EA ("batchtype", doc.f ("/feed/entry[" + entry + "]/batch:operation", "type"));
input.EA ("batchinterrupted", doc.f ("/feed/entry[" + entry + "]/batch:interrupted", "reason"));  
input.EA ("row", doc.R ("/feed/entry[" + entry + "]/gs:cell", "row", (string) null));  
input.EA ("col", doc.R ("/feed/entry[" + entry + "]/gs:cell", "col", (string) null));  
input.EC ("Update " + doc.f ("/feed/entry[" + entry + "]/batch:id", (string) null), null);  
} 
doc.Vf ("//"); 
} 
 
}else{ 
throw new SKO (response); 
} 
 
} 
 
/// <summary>
/// Describes the repeated inputs row#, col# and value#, and the outputs set for each updated cell.
/// </summary>
public string uQ () { 
SID  info; 
info = new SID (); 
info.Xp ("<rsb:info desc=\'Update a multiple cells value in a Google worksheet.\'>"); 
info.Xp (SNM.V); 
info.Xp (SNM.m); 
info.Xp (SNM.T); 
info.Xp (SNM.csw); 
info.Xp (SNM.cta); 
info.Xp ("<input name=name       desc=\'The spreadsheet name.\' />");
info.Xp ("<input name=sheetname  desc=\'The worksheet name.\' default=\'sheet1\' />");
info.Xp ("<input name=id         desc=\'The ID for this worksheet. If you know the ID, enter it to avoid extra trips to the server. This can be obtained from the googleSheetListWorksheets operation. If left empty, the spreadsheet and worksheet names are required.\'/>"); 
info.Xp ("<input name=cellsfeed  desc=\'The cells feed of the worksheet. This can be obtained from the googleSheetListWorksheets operation. If you know the cellsfeed, enter it to avoid the extra requests to the server. If left empty, the &apos;name&apos; and &apos;sheetname&apos; or id are required.\'/>"); 
info.Xp ("<input name=row#       desc=\'The row to edit(i.e. &apos;2&apos; to edit a cell in the second row).\' required=true />");
info.Xp ("<input name=col#       desc=\'The column to edit(i.e. &apos;1&apos; to edit a cell in the first column).\'. required=true />");
info.Xp ("<input name=value#     desc=\'The value to set in the cell specified by row and column.\' required=true />");
info.Xp (SNM.G); 
 
info.Xp ("<output name=id                desc=\'The id of updated cell.\' />");
info.Xp ("<output name=updated           desc=\'The updated time.\' />");
info.Xp ("<output name=title             desc=\'The title of the operation.\' />");
info.Xp ("<output name=content           desc=\'The content of the operation.\' />");
info.Xp ("<output name=batchid           desc=\'The batch id of the operation.\' />");
info.Xp ("<output name=batchreason       desc=\'The batch reason of the operation.\' />");
info.Xp ("<output name=batchtype         desc=\'The batch type of the operation.\' />");
info.Xp ("<output name=batchinterrupted  desc=\'The batch interrupted message of the operation.\' />");
info.Xp ("<output name=row               desc=\'The row of the updated batch.\' />");
info.Xp ("<output name=col               desc=\'The column of the updated batch.\' />");
info.Xp ("</rsb:info>"); 
string  result;
result = info.ToString (); 
return result; 
} 
internal static string e = "sheetupdatemulticells";
 
} 
} 
