/*
 * Map between XjS columns, ordered by Qx and then by QS().g().
 */
using System.Collections.Generic;
namespace ks230A
{
  internal class Xjg : Xje<XjS,XjS>
  {
    public Xjg() : base(KeyComparer)
    {
    }
    private static gP KeyComparer=new gP();
    public sealed class gP : IComparer<XjS>
    {
      public int Compare(XjS left,XjS right)
      {
        // When either column reports wJ, the comparison returns -1, so such keys never match in
        // lookups.
        if(left.wJ()||right.wJ())
          return -1;
        int result;
        if((result=XwH.R(left.Qx(),right.Qx()))!=0)
          return result;
        return XwH.R(left.QS().g(),right.QS().g());
      }
    }
  }
}
