/*
 * Small data holders for schema reading: eAB and eAh are public fields only, and eAv pairs a text
 * with a node, which Lf reads and cZ replaces. eAr is the only type with logic.
 */
namespace dno200d
{
internal sealed class eAB
{
public string G = "";
public string x = "";
public string V = "";
public string c = "";
public string A = "";
public string T = "";
public string S = "";
public wPo<eAB> J = new wPo<eAB>();
}
internal sealed class eAv : eAN
{
private string text = "";
public whK a = null;
public eAv(string value, whK node)
{
text = value;
a = node;
}
public string Lf()
{
string result = text;
return result;
}
public void cZ(string value)
{
text = value;
}
}
internal sealed class eAr
{
/// <summary>
/// Joins the comma-separated parts one at a time until eAA.u accepts the prefix, so "a,b,c" tries
/// "a" and then "a,b". The accepted prefix goes to h, any rest goes to cmu, and E becomes true. An
/// empty value changes nothing.
/// </summary>
public void x(string value, erL context)
{
if (!Av.ky(value))
{
string[] parts = wyU.h(value, ",");
h = value;
cmu = "";
string candidate = "";
for (int i = 0; i < parts.Length; i++)
{
if (candidate.Length > 0)
{
candidate += ",";
}
candidate += parts[i];
if (eAA.u(candidate, context))
{
E = true;
h = candidate;
if (h.Length < value.Length)
{
cmu = wyU.u(value, h.Length);
}
break;
}
}
}
}
public string h = "";
public string cmu = "";
public bool E = false;
}
internal sealed class eAh
{
public wwF<string, xyv> x = new wwF<string, xyv>();
public eAr[] i = null;
public string[] Y = null;
public int[] l = null;
public xyv[] R = null;
public xyv[] V = null;
public string[] I = null;
public int[] cmv = null;
public xyv[] k = null;
}
}
