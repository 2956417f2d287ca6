/*
 * Renames a worksheet. oC resolves the spreadsheet's worksheet feed from feedlink, from id's last
 * path segment under GFN.m, or from the lookup w by name. It copies the inputs into a new item
 * pointed at that feed and runs GSW through Ek to list the worksheets. The first worksheet whose
 * ggl:sheetname equals oldName supplies the edit link, row count and column count. These go to a
 * with newName, and t sends the resulting body to that edit link with If-Match *.
 */
using System;
using System.Xml.XPath;
using dlo150T;

namespace dlo150T { 
internal class GSa : GFN, yU { 

public string uQ () { 
SID  info; 
info = new SID (); 
info.Xp ("<rsb:info desc=\'Rename an exisitng Google worksheet.\'>"); 
info.Xp (SNM.V); 
info.Xp (SNM.m); 
info.Xp (SNM.T); 
info.Xp (SNM.csw); 
info.Xp (SNM.cta); 
info.Xp ("<input  name=name     desc=\'The spreadsheet name. If left blank the feedlink or id is required.\' />"); 
info.Xp ("<input  name=feedlink desc=\'The feed link of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.\' />"); 
info.Xp ("<input  name=id       desc=\'The ID of the spreadsheet. This can be obtained from the googleSheetListSpreadsheets operation.\'/>"); 
info.Xp ("<input  name=oldName  desc=\'The old name of the worksheet.\' required=true/>");
info.Xp ("<input  name=newName  desc=\'The new name for the worksheet.\' required=true/>");
info.Xp (SNM.G); 
info.Xp ("<output name=success    desc=\'Whether the operation was successful or not.\' />");
info.Xp ("</rsb:info>");
string  result;
result = info.ToString (); 
return result; 
} 
 
public void oC ( SaO input ) { 
 
string  auth; 
string  feedUrl; 
string  feedLink; 
string  id; 
string  name; 
Sxh  listInput; 
string  attr; 
string  editLink; 
string  rowCount; 
string  colCount; 
string  oldName; 
Sxh [] sheets; 
Sxh  sheet; 
string  newName; 
string  body; 
SJC  headers; 
string  response; 
GGy  doc; 
 
  
 if (SKh . m ()) { 
SKh . Fs (input, null); 
} 
 ((SLy)this).C = input; 
auth = this.l (input, GFN.O); 
 
feedUrl = ""; 
feedLink = input.ph ("feedlink"); 
id = input.ph ("id"); 
name = input.ph ("name"); 
 
 if (! SKh . KO (feedLink)) { 
feedUrl = feedLink; 
}else{ 
 if (! SKh . KO (id)) { 
// SIR.t gets the index just after the last slash in id, and its result is placed between
// worksheets/ and /private/full.
feedUrl = GFN.m + "worksheets/" + SIR . t (id, id.LastIndexOf ("/") + 1) + "/private/full"; 
}else{ 
 if (! SKh . KO (name)) { 
feedUrl = this.w (input, auth); 
 if (SKh . KO (feedUrl)) { 
throw GFM . e ("RenameWorksheetException", "The specified spreadsheet or worksheet cannot be found."); 
} 
}else{ 
throw GFM . e ("RenameWorksheetException", "The feed link, Id, or name must be specified."); 
} 
} 
} 
  
// Every input attribute is copied onto listInput, and feedlink is then replaced by the resolved
// URL, so the listing targets that spreadsheet.
listInput = input.pb (); 
String[] attrs = input.dL().ListAttrs();
for (int i = 0; i < attrs.Length; i++)
 { 
	attr = attrs[i]; 
 	listInput.SetAttr (attr , input.ph (attr)); 
 }
   
listInput.SetAttr ("feedlink" , feedUrl); 
editLink = ""; 
rowCount = ""; 
colCount = ""; 
oldName = input.ph ("oldName"); 
sheets = ((Saa)(object)input).Ek (new GSW (), listInput); 
Sxh[] sheetArray = sheets;
for (int i = 0; i < sheetArray.Length; i++)
 { 
	sheet = sheetArray[i]; 
 	
	 // Names are compared exactly with Equals and the loop stops at the first match. With no
	 // match, editLink stays empty and the check below throws RenameWorksheetException.
	 if (sheet.GetAttr ("ggl:sheetname").Equals (oldName)) {
 		editLink = sheet.GetAttr ("ggl:editlink"); 
 		rowCount = sheet.GetAttr ("ggl:rowcount"); 
 		colCount = sheet.GetAttr ("ggl:colcount"); 
 		break ; 
 	} 
 }
   
 if (SKh . KO (editLink)) { 
throw GFM . e ("RenameWorksheetException", "Sheet cannot be renamed: No sheet with name {0} can be found.", oldName); 
} 
listInput.SetAttr ("sheetname" , oldName); 
newName = input.ph ("newName"); 
// The found row and column counts are passed to a unchanged, alongside the new name.
body = this.a (newName, rowCount, colCount); 
headers = new SJC ();
headers.e ("If-Match", "*"); 
response = this.t (SNM . W, body, auth, editLink, headers, "3.0"); 
 
 // A GGy is built from the reply before success is set; a reply not starting with <?xml is thrown
 // as an SKO.
 if (response.StartsWith ("<?xml") ) { 
doc = new GGy (input, response); 
input.EA ("success", "true"); 
input.EC ("Worksheet renamed.", null); 
}else{ 
throw new SKO (response); 
} 
 
} 
 
public static string P = "sheetrenameworksheet";
 
} 
} 
