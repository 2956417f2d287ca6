/*
 * Emits the rate-limit figures recorded on the connection, one row per tenant.
 */
using dxo230F;

namespace dxo230F {
internal class kHP : kHj, us
{

  public string UJ()
  {
    string returnThis = "";
    return returnThis;
  }

  public void ki(CGt context)
  {
    l(context);
    kHr.t(context);
  }
}
}
