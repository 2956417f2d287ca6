/*
 * Declares an internal subclass whose only constructor passes both strings, in order, to its base.
 */
namespace EvdeFen.Raldebex.Salesforce {
  internal class HQW : HQa {
    public HQW(string first, string second) : base(first, second) {
    }
  }
}
