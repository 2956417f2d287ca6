/*
 * Implements rsb:finally. The constructor accepts only a parent whose J() is call, try, render or
 * script, and Hl runs every child module in order.
 */
namespace dxo150O {
 using System;
 using dxo164O;
 using dxo183O;

 internal sealed class LfU : Lxs
 {
  private Lkm node;
  public LfU(Lkm element)
  {
   node = element;
   // The parent is passed through LOq.R before its J() is checked.
   LOq.R(node.w());
   if (!node.w().J().Equals("call") &&
       !node.w().J().Equals("try") &&
       !node.w().J().Equals("render") &&
       !node.w().J().Equals("script"))
    throw new LVE("rsb:finally", "rsb:finally is not allowed as a child of " + node.w().b() + ".", node);
  }

  public void Hl(LOW context)
  {
   context.i();
   context.Va(node.cbd);
   LGY list = node.Y();
   LGU iter = list.b();
   while (iter.He())
   {
    Lkm childNode = (Lkm) iter.HX();
    Lxs module = (Lxs) childNode.u;
    if (module != null) module.Hl(context);
   }
  }
 }
}
