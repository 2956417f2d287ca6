/*
 * Wraps one WWX instance held in workbook and forwards almost every public call to it, while the
 * callbacks ss and HH are passed on to the owner when it implements Wcl. The string-keyed
 * i(string) parses a setting with WWR and walks a long chain of name tests. For most names, a true
 * config.m() reads the value back as text, and a false one applies config's value and returns "".
 * A second WWX, lookupWorkbook, is created lazily by d and dropped by n. tM joins its arguments,
 * routes them through HH and returns the single result slot.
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
internal class WSA : WcQ, Wcl
{
/// <summary>
/// Replaced rather than cleared by n(), and every forwarding method reads this field at call time,
/// so none of them keeps hold of an old instance.
/// </summary>
private WWX workbook = new WWX();
/// <summary>
/// Stays null until d first gets a non-empty source, and n sets it back to null.
/// </summary>
private WWX lookupWorkbook = null;
/// <summary>
/// Null when the owner does not implement Wcl, and ss and HH then do nothing.
/// </summary>
private Wcl listener = null;
public WSA(object owner, object context)
{
// context is not used here, and a null owner also fails the is test, which leaves listener null.
bool notListener = !(owner is Wcl);
if (!notListener)
{
listener = (Wcl)owner;
}
// Registers this instance through yi, and n repeats the call for each replacement WWX.
workbook.yi(this);
}
public void h()
{
n();
}
public void d(string source)
{
// Both null and "" return at once, so no lookup instance is created for them.
bool valid = source != null && !source.Equals("");
if (!valid)
{
return;
}
bool create = lookupWorkbook == null;
if (create)
{
lookupWorkbook = new WWX();
lookupWorkbook.yi(this);
// Set only when the lookup instance is created; this is the same p().v field that the
// IgnoreCalculationErrors setting exposes on the main workbook.
lookupWorkbook.p().v = true;
}
// Later calls reuse the existing lookup instance, passing each new source to Gt and then calling
// z(false) on its p().
lookupWorkbook.Gt(source);
lookupWorkbook.p().z(false);
}
public string q()
{
string result = workbook.wq();
return result;
}
public void h(string value)
{
workbook.GQ(value);
}
public int E()
{
int result = workbook.lz();
return result;
}
public void p(int value)
{
workbook.GU(value);
}
public string O()
{
string result = workbook.lK();
return result;
}
public void T(string value)
{
workbook.GX(value);
}
public int x()
{
int result = workbook.q();
return result;
}
public int C()
{
int result = workbook.U();
return result;
}
public void Y(int value)
{
workbook.O(value);
}
public string w()
{
string result = workbook.R().K();
return result;
}
public void l(string value)
{
workbook.ym(value);
}
public bool V()
{
bool result = workbook.R().m();
return result;
}
public void b(bool value)
{
workbook.yh(value);
}
public string b()
{
string result = workbook.lI();
return result;
}
public void A()
{
workbook.yA(false);
}
public void i(int first, int second)
{
workbook.G(first, second);
}
public void b(int first, int second)
{
workbook.w(first, second);
}
public void C(int value)
{
workbook.GR(value);
}
public void E(string value)
{
workbook.Gt(value);
}
public void U(int first, int second)
{
workbook.V(first, second);
}
public void K(int first, int second)
{
workbook.x(first, second);
}
public void S()
{
// C() reads U() from the same workbook, so S passes the workbook's current U() value back into GS.
workbook.GS(C());
}
public void w(string value)
{
// z(false) on p() runs before Gm here, while d calls them in the opposite order on the lookup
// instance.
workbook.p().z(false);
workbook.Gm(value);
}
public void w(int first, int second, int third, int fourth)
{
workbook.R(first, second, third, fourth);
}
public void E(int index, string value)
{
workbook.i(index, value);
}
public void n()
{
// Replaces rather than resets the main WWX and drops the lookup one, so any options applied
// through i(string) are lost; h() does only this.
workbook = new WWX();
workbook.yi(this);
lookupWorkbook = null;
}
/// <summary>
/// Each branch tests the name with config.f, and a name matching no branch throws WWf 517 carrying
/// the whole setting text. Reads return early, and applies fall through to return "". For example,
/// for ActiveSheet with config.m() true the result is workbook.S() as text, such as "2"; otherwise
/// workbook.S(config.w()) is called and "" is returned.
/// </summary>
public string i(string setting)
{
WWR config = new WWR(setting);
int index;
string result;
bool skip = !config.f("ActiveSheet");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.S() + "";
return result;
}
workbook.S(config.w());
}
else
{
skip = !config.f("MergedRangeCount");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.ww() + "";
return result;
}
}
else
{
skip = !config.f("MergedRange");
if (!skip)
{
skip = !config.m();
if (!skip)
{
index = config.n();
result = workbook.GF(index);
return result;
}
}
else
{
skip = !config.f("IgnoreCalculationErrors");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.p().v + "";
return result;
}
workbook.p().v = config.O();
}
else
{
skip = !config.f("UseR1C1Reference");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.p().dvp + "";
return result;
}
workbook.p().dvp = config.O();
}
else
{
skip = !config.f("Use1904Dates");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.p().dvo + "";
return result;
}
workbook.p().dvo = config.O();
}
else
{
skip = !config.f("RangeRowDelimiter");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.p().dvu;
return result;
}
workbook.p().dvu = config.x();
}
else
{
skip = !config.f("FrozenRows");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.R().Tq() + "";
return result;
}
}
else
{
skip = !config.f("FrozenColumns");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.R().TG() + "";
return result;
}
}
else
{
skip = !config.f("AutoRecalculate");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.p().J + "";
return result;
}
workbook.p().J = config.O();
}
else
{
skip = !config.f("RowCount");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.R().G() + "";
return result;
}
workbook.GN(config.w());
}
else
{
skip = !config.f("ColumnCount");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.R().d() + "";
return result;
}
workbook.GL(config.w());
}
else
{
skip = !config.f("NamedRange");
if (!skip)
{
// Inverted test: the lookup runs only when config.m() is false, taking the name from config.x(),
// and a true m() falls through to "". The other branches written as skip = config.m() follow the
// same pattern.
skip = config.m();
if (!skip)
{
result = workbook.Gd(config.x());
return result;
}
}
else
{
skip = !config.f("RemoveNamedRange");
if (!skip)
{
skip = config.m();
if (!skip)
{
workbook.GZ(config.x());
}
}
else
{
skip = !config.f("AddNamedRange");
if (!skip)
{
skip = config.m();
if (!skip)
{
workbook.yG(config.x());
}
}
else
{
skip = !config.f("ListNamedRanges");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.wS();
return result;
}
}
else
{
skip = !config.f("NumberFormatCategory");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.wy();
return result;
}
}
else
{
skip = !config.f("FormulaParserLog");
if (!skip)
{
skip = config.m();
if (!skip)
{
workbook.d(config.x());
}
}
else
{
skip = !config.f("ReadNullAsEmpty");
if (!skip)
{
skip = !config.m();
if (!skip)
{
// ReadNullAsEmpty calls O() with no argument when m() is true and p(config.O()) otherwise, and
// neither path returns early, so the result is always "".
workbook.O();
}
else
{
workbook.p(config.O());
}
}
else
{
skip = !config.f("EmptyRows");
if (!skip)
{
skip = !config.m();
if (!skip)
{
// Booleans returned by workbook methods become lowercase "true" or "false", while bool fields read
// through p() use + "", which gives "True" or "False".
result = workbook.lS() ? "true" : "false";
return result;
}
}
else
{
skip = !config.f("RefDimension");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.K();
return result;
}
}
else
{
skip = !config.f("XMLCheckPendingException");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.G() ? "true" : "false";
return result;
}
workbook.b(config.O());
}
else
{
skip = !config.f("LoadAllSheet");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.d() ? "true" : "false";
return result;
}
workbook.U(config.O());
}
else
{
skip = !config.f("InsertWithFormat");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.C() ? "true" : "false";
return result;
}
workbook.C(config.O());
}
else
{
skip = !config.f("LoadSelectedSheet");
if (!skip)
{
skip = !config.m();
if (!skip)
{
// Passes the workbook's own U() result into Gh, so nothing from the setting is used.
workbook.Gh(workbook.U());
}
}
else
{
skip = !config.f("AutoFitColumnWidth");
if (!skip)
{
skip = !config.m();
if (!skip)
{
workbook.wm();
}
}
else
{
skip = !config.f("AutoFitRowHeight");
if (!skip)
{
skip = !config.m();
if (!skip)
{
workbook.wl();
}
}
else
{
skip = !config.f("CloseInputStreamAfterLoad");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.w() ? "true" : "false";
return result;
}
workbook.i(config.O());
}
else
{
skip = !config.f("CloseOutputStreamAfterSave");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.l();
return result;
}
workbook.A(config.O());
}
else
{
skip = !config.f("DPI");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.A() + "";
return result;
}
workbook.GW(config.w());
}
else
{
skip = !config.f("CommentContent");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.wU();
return result;
}
}
else
{
skip = !config.f("ExistComment");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.wA() ? "true" : "false";
return result;
}
}
else
{
skip = !config.f("DeleteComment");
if (!skip)
{
skip = !config.m();
if (!skip)
{
workbook.wN();
}
}
else
{
skip = !config.f("CopyStyleWithValue");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.lw() ? "true" : "false";
return result;
}
workbook.GG(config.O());
}
else
{
// These three style tests are not in else branches. Each is tried in turn, and only a matching
// name with m() true returns. A style name with m() false therefore runs through the rest of the
// chain and ends at the 517 exception.
skip = !config.f("CellHasStyle") || !config.m();
if (!skip)
{
result = workbook.lv() ? "true" : "false";
return result;
}
skip = !config.f("RowHasStyle") || !config.m();
if (!skip)
{
result = workbook.lC() ? "true" : "false";
return result;
}
skip = !config.f("ColumnHasStyle") || !config.m();
if (!skip)
{
result = workbook.lt() ? "true" : "false";
return result;
}
skip = !config.f("AllDimension");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.z();
return result;
}
}
else
{
skip = !config.f("CopyPrinterSettings");
if (!skip)
{
skip = config.m();
if (!skip)
{
workbook.GK(config.w());
}
}
else
{
skip = !config.f("PrinterSettings");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.wX();
return result;
}
}
else
{
skip = !config.f("DirectCopy");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.ly() ? "true" : "false";
return result;
}
workbook.Gy(config.O());
}
else
{
skip = !config.f("RowValuesLastIndex");
if (!skip)
{
skip = config.m();
if (!skip)
{
result = workbook.GC(config.w()) + "";
return result;
}
}
else
{
skip = !config.f("ColumnValuesLastIndex");
if (!skip)
{
skip = config.m();
if (!skip)
{
result = workbook.Gb(config.w()) + "";
return result;
}
}
else
{
skip = !config.f("ExpandNamedRangeOnNextInsert");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.p().p + "";
return result;
}
workbook.p().p = config.O();
}
else
{
skip = !config.f("RTFCodePage");
if (!skip)
{
skip = config.m();
if (!skip)
{
workbook.GA(config.w());
}
}
else
{
skip = !config.f("DeleteOnSave");
if (!skip)
{
skip = config.m();
if (!skip)
{
workbook.Gi(config.O());
}
}
else
{
skip = !config.f("ContainsImage");
if (!skip)
{
skip = !config.m();
if (!skip)
{
result = workbook.lG() ? "true" : "false";
return result;
}
}
else
{
skip = !config.f("CopyImage");
if (!skip)
{
skip = config.m();
if (!skip)
{
workbook.Ge(config.q());
}
}
else
{
skip = !config.f("ResetWorkbook");
if (!skip)
{
// ResetWorkbook does not consult m(), so any setting with this name calls m() on the workbook.
workbook.m();
}
else
{
skip = !config.f("ShowDataValidations");
if (!skip)
{
skip = config.m();
if (!skip)
{
workbook.h(config.O());
}
}
else
{
throw new WWf(517, "Invalid Config: " + setting);
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
}
result = "";
return result;
}
public void ss(int code, string message)
{
bool noListener = listener == null;
if (!noListener)
{
// Forwarded only when an owner listener exists; otherwise the code and message are dropped.
listener.ss(code, message);
}
}
public void HH(string name, string arguments, string[] results)
{
bool noListener = listener == null;
if (!noListener)
{
listener.HH(name, arguments, results);
}
}
/// <summary>
/// args[0] must be a string naming the call, and the remaining items are joined with commas. For
/// example, {"SUM", 1, 2} calls HH("SUM", "1,2", results), and a single-element array gives "".
/// results is one slot preset to "", so "" comes back when there is no listener or the listener
/// does not fill it.
/// </summary>
public object tM(object[] args)
{
string joined = "";
int index = 1;
string[] results;
object value;
while (index < args.Length)
{
joined = joined + args[index];
bool last = index == args.Length - 1;
if (!last)
{
joined += ",";
}
index++;
}
string[] buffer = new string[1];
buffer[0] = "";
results = buffer;
HH((string)(args[0]), joined, results);
value = results[0];
return value;
}
public void x(cIZ stream)
{
workbook.G(stream);
}
public int R(int index)
{
int result = workbook.Gp(index);
return result;
}
}
}
