/*
 * Runs ksA's setup, then hands a kHB operation and dgc to context.dV.
 */
namespace dxo230F {
internal class ksM : ksA, us
{
  public string UJ()
  {
    string text = "";
    return text;
  }

  public void ki(CGt context)
  {
    D(context);
    us operation = new kHB();
    context.dV(operation, dgc);
  }
}
}
