using dorvaTor;

namespace dorvaTor
{
  /// <summary>
  /// Adds nothing to UyS, so it has the same alphanumeric test.
  /// </summary>
  class Uyr : UyS
  {
  }
}
