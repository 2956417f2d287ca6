/*
 * A hash set of XMi nodes that XjQ uses as parameters.
 */
using System.Collections.Generic;
namespace ks230A
{
  internal class Xjz : HashSet<XMi>
  {
    public Xjz()
    {
    }
  }
}
