/*
 * Opens a package from a file name or a cIZ stream through a WWt entry manager, loading the
 * workbook, relationship, shared string and style parts in that order. Worksheet parts are cached
 * as sheets are selected by name with G. A sheet must be selected after opening, because the read
 * methods check worksheetPart through EnsureOpen and pass the shared string or style part to it. R
 * closes every part and the entry manager and reports failures through oo to a WSB owner instead
 * of throwing. U(string) reads or sets a few options, including the code page OpenFile hands to
 * the shared string part.
 */
using System;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using System.Runtime;
using System.Runtime.ConstrainedExecution;
using System.Reflection.Emit;
using System.Diagnostics.Contracts;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace rxo220u
{
internal class WSp : WSB
{
private object context;
private WWt entryManager;
private WcV workbookPart;
private Wcn relationshipPart;
private Wch sharedStringPart;
private WcX worksheetPart;
private WcM stylePart;
/// <summary>
/// Holds each worksheet part loaded since the last open, and G searches it before asking the entry
/// manager for a new one.
/// </summary>
private cup loadedSheets;
private cIZ inputStream;
private string fileName;
/// <summary>
/// Read only by OpenFile, so it must be set through U(string) before C or d to have any effect.
/// </summary>
private int rtfCodePage;
private WSB listener = null;
public WSp(object owner, object context)
{
bool notListener = !(owner is WSB);
if (!notListener)
{
listener = (WSB)owner;
}
loadedSheets = new cup();
this.context = context;
}
public void G(string sheetName)
{
int index;
WcX sheet;
// A name for which pO.YF is true is rejected with 553 before the cache is searched.
bool flag = !pO.YF(sheetName);
if (!flag)
{
throw new WWf(553, "Please specify a sheet name");
}
index = 0;
while (index < loadedSheets.O())
{
sheet = (WcX)loadedSheets.C(index);
// Compared with pO.QN against each cached part's h(), and the first match becomes current without
// being reloaded.
flag = !pO.QN(sheetName, sheet.h());
if (!flag)
{
worksheetPart = sheet;
return;
}
index++;
}
LoadSheet(sheetName);
}
public void C(string fileName)
{
this.fileName = fileName;
OpenFile();
}
public void d(cIZ stream)
{
// OpenFile tries fileName before the stream, so it is cleared first to stop a name left over from
// an earlier open from taking priority.
fileName = null;
inputStream = stream;
OpenFile();
}
public void R()
{
System.Exception error;
// Without an entry manager nothing is open, and R does nothing.
bool missing = entryManager == null;
if (!missing)
{
missing = workbookPart == null;
if (!missing)
{
try
{
workbookPart.C();
}
catch (System.Exception caught)
{
error = caught;
oo(554, "Workbook part close error: " + pO.Fh(error));
}
// The field is cleared after the close attempt even when that attempt threw, and the remaining
// parts are still closed.
workbookPart = null;
}
missing = relationshipPart == null;
if (!missing)
{
try
{
relationshipPart.C();
}
catch (System.Exception caught)
{
error = caught;
oo(554, "Workbook part close error: " + pO.Fh(error));
}
relationshipPart = null;
}
// The sheet cache is reset so no part of this package is reused by the next one.
loadedSheets = new cup();
missing = worksheetPart == null;
if (!missing)
{
try
{
worksheetPart.C();
}
catch (System.Exception caught)
{
error = caught;
oo(554, "Worksheet part close error: " + pO.Fh(error));
}
worksheetPart = null;
}
missing = sharedStringPart == null;
if (!missing)
{
try
{
sharedStringPart.C();
}
catch (System.Exception caught)
{
error = caught;
oo(554, "ShareString part close error: " + pO.Fh(error));
}
sharedStringPart = null;
}
missing = stylePart == null;
if (!missing)
{
try
{
stylePart.C();
}
catch (System.Exception caught)
{
error = caught;
oo(554, "Style part close error: " + pO.Fh(error));
}
}
try
{
entryManager.O();
}
catch (System.Exception caught)
{
error = caught;
oo(554, "EntryManager close error: " + pO.Fh(error));
}
entryManager = null;
missing = inputStream == null;
if (!missing)
{
try
{
inputStream.Jt();
}
catch (System.Exception caught)
{
error = caught;
oo(554, "InputStream close error: " + pO.Fh(error));
}
}
// The stream reference is cleared even when closing it failed. fileName is kept here; opening
// from a stream clears it.
inputStream = null;
}
}
public bool j()
{
// Throws 551 until a sheet has been selected with G, even while a file is open.
EnsureOpen();
bool result = worksheetPart.q();
return result;
}
public int C()
{
EnsureOpen();
int result = worksheetPart.d();
return result;
}
public int l()
{
EnsureOpen();
int result = worksheetPart.Y();
return result;
}
public string q()
{
EnsureOpen();
string result = worksheetPart.V(stylePart);
return result;
}
public string R(int index)
{
EnsureOpen();
string result = worksheetPart.R(index, stylePart);
return result;
}
public string f()
{
EnsureOpen();
string result = worksheetPart.E(sharedStringPart);
return result;
}
public string U()
{
EnsureOpen();
string result = worksheetPart.K(sharedStringPart);
return result;
}
public void oo(int code, string message)
{
bool noListener = listener == null;
if (!noListener)
{
listener.oo(code, message);
}
}
public string U(string setting)
{
WWR config = new WWR(setting);
string result;
bool skip = !config.f("Use1904");
if (!skip)
{
skip = !config.m();
if (!skip)
{
// Use1904 and Dimension return a value only when m() is true and the part exists; otherwise "" is
// returned rather than an error.
skip = workbookPart == null;
if (!skip)
{
result = workbookPart.h() ? "true" : "false";
return result;
}
}
}
else
{
skip = !config.f("Dimension");
if (!skip)
{
skip = !config.m();
if (!skip)
{
skip = worksheetPart == null;
if (!skip)
{
result = worksheetPart.n();
return result;
}
}
}
else
{
skip = !config.f("NamedRange");
if (!skip)
{
skip = config.m();
if (!skip)
{
result = workbookPart.q(config.q());
return result;
}
}
else
{
skip = !config.f("RTFCodePage");
if (!skip)
{
skip = config.m();
if (!skip)
{
// Stored only; it takes effect on the next OpenFile.
rtfCodePage = config.w();
}
}
else
{
throw new WWf(517, "Invalid Config: " + setting);
}
}
}
}
result = "";
return result;
}
private void EnsureOpen()
{
bool open = !(worksheetPart == null);
if (!open)
{
throw new WWf(551, "Please open a file first");
}
}
private void LoadSheet(string sheetName)
{
bool opened = !(entryManager == null);
if (!opened)
{
throw new WWf(551, "Please specify a file first");
}
// The part is built with the current workbook and relationship parts and loaded through the Wcp
// cast. It is added to the cache only after a successful load, and a failure is rethrown as 551.
worksheetPart = entryManager.E(sheetName, workbookPart, relationshipPart);
try
{
((Wcp)worksheetPart).p();
}
catch (WWf error)
{
throw new WWf(551, "Error loading worksheet part: " + pO.Fh(error));
}
loadedSheets.Add(worksheetPart);
}
private void OpenFile()
{
WWf error;
bool flag = entryManager == null;
if (!flag)
{
// An open without a prior R throws 555.
throw new WWf(555, "The component is busy, please close it first.");
}
flag = !pO.YF(fileName) || inputStream != null;
if (!flag)
{
// Neither a usable file name nor a stream is set, so 552 is thrown.
throw new WWf(552, "Please specify a file name");
}
// Assigned before any loading, so if a later step throws, entryManager stays set and the next open
// reports busy until R is called.
entryManager = new WWt(this.context);
try
{
flag = pO.YF(fileName);
if (!flag)
{
entryManager.m(fileName);
}
else
{
flag = inputStream == null;
if (!flag)
{
entryManager.f(inputStream);
}
}
}
catch (WWf caught)
{
error = caught;
throw new WWf(551, "Error loading file: " + pO.Fh(error));
}
workbookPart = entryManager.V();
try
{
workbookPart.p();
}
catch (WWf caught)
{
error = caught;
throw new WWf(551, "Error loading workbook part: " + pO.Fh(error));
}
relationshipPart = entryManager.x();
try
{
relationshipPart.p();
}
catch (WWf caught)
{
error = caught;
throw new WWf(551, "Error loading relationship part: " + pO.Fh(error));
}
sharedStringPart = entryManager.j();
try
{
// The code page is set before p() so that loading the shared strings uses it.
sharedStringPart.E(rtfCodePage);
sharedStringPart.p();
}
catch (WWf caught)
{
error = caught;
throw new WWf(551, "Error loading shareString part: " + pO.Fh(error));
}
stylePart = entryManager.K();
try
{
stylePart.p();
}
catch (WWf caught)
{
error = caught;
throw new WWf(551, "Error loading style part:" + pO.Fh(error));
}
}
}
}
