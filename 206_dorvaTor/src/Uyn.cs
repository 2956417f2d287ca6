using dorvaTor;

namespace dorvaTor
{
  /// <summary>
  /// Adds nothing to Uyd, so it has the same alphabetic test.
  /// </summary>
  class Uyn : Uyd
  {
  }
}
