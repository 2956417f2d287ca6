/*
 * Field-only holder: strings F, p, n, a string map Y, a jBS of pFg, and a private parameterGroups
 * map.
 */
namespace fn200a
{
internal class pFu
{
public   string F = "";
public   WjL<string, string> Y = new WjL<string, string>();
public   jBS<pFg> e = new jBS<pFg>();
public   string p = "";
public   string n = "";
private   WjL<pFp, jBS<pkW>> parameterGroups = new WjL<pFp, jBS<pkW>>();
        public pFu()
        {
        }
}
}
