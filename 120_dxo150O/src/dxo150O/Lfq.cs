/*
 * Implements rsb:first. The constructor accepts only a parent module of type LVf or Lfk and
 * rejects any attributes, and Hl runs each child module in order.
 */
namespace dxo150O {
 using dxo164O;
 using dxo183O;

 internal sealed class Lfq : Lxs
 {
  private Lkm node;

  public Lfq(Lkm element)
  {
   node = element;

   LOq.R(node.w());

   if (!(node.w().u is LVf) &&
       !(node.w().u is Lfk))
    throw new LVE("rsb:first", "rsb:first can only be within rsb:call or rsb:enum.", node);

   // A null attribute list counts as having no attributes.
   if (element.cbb != null && element.cbb.R() != 0)
    throw new LVE("rsb:first", "rsb:first should not have any attributes.", node);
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
