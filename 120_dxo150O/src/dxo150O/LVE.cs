/*
 * Coded exception tied to a script node, whose detail gains the node's file and relative line
 * number.
 */
namespace dxo150O;

internal class LVE : CodedException
{
  internal Lkm I;
  internal string c = "";
  internal int L = 0;

  private static string Location(Lkm node)
  {
    string str = "";
    if (node != null && node.m.ccg != null)
      str = "\n File: " + LDC.M(node.m.ccg) + "\n Line: " + (object) (node.cbd - node.m.ccf);
    return str;
  }

  internal LVE(string code, string message, Lkm node)
    : base(code, message, LVE.Location(node))
  {
    if (node != null && node.m != null)
    {
      this.c = LDC.M(node.m.ccg);
      this.L = node.cbd - node.m.ccf;
    }
    this.I = node;
  }
}
