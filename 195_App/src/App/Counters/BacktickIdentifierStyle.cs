using System.IO.Compression;

namespace App.Counters
{
  /// <summary>
  /// Couchbase specific override for SQL translation engine
  /// </summary>
  internal class BacktickIdentifierStyle : IdentifierStyleBase
  {
    public override IdentifierSpec GetIdentifierFormat()
    {
      // Identifiers are wrapped in backticks, the same quoting QuoteIdentifier produces.
      IdentifierSpec Patterns = new IdentifierSpec("`{0}`", IdentifierSpec.w.N(), true, false, true, false, false, true);
      return Patterns;
    }
  }
}
