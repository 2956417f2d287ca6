/*
 * Pairs a value with a WIW kind; IKc.ApplyEntries passes on the entries whose kind matches.
 */
namespace ixberia {
  internal class IKB {
    public object s = null;
    public WIW G = 0;

    public IKB(object value, WIW kind) {
      s = value; G = kind;
    }
  }

}
