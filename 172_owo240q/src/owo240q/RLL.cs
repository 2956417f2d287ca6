/*
 * Holds one column description, filled by RLh.u with quotes stripped from names.
 */
using EvdeFen.Core;

namespace owo240q {
  internal class RLL {
    public string q;
    public string w;
    public string l;
    public string R;
    public int Q;
    public string m;
    public int F;
    public string J;
    public bool a;
    public string c;
    internal static byte[] fR;
  }

}
