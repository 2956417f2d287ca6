/*
 * Handler for rsb:continue: it rejects any attributes, and each run calls context.i, passes its
 * cbd to Va, then throws LVU.
 */
namespace dxo150O;

internal sealed class LVm : Lxs
{
  private Lkm element;

  public LVm(Lkm node)
  {
    this.element = node;
    if (node.cbb != null && node.cbb.R() != 0)
      throw new LVE("rsb:continue", "rsb:continue should not have any attributes.", this.element);
  }

  public void Hl(LOW context)
  {
    context.i();
    context.Va(this.element.cbd);
    throw new LVU(this.element);
  }
}
