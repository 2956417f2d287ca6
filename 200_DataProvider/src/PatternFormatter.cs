/*
 * Starts from the base dialect's name-case options and switches to "?" parameter markers, no
 * catalog or schema qualifiers, and backtick quoting.
 */
namespace DataProvider
{
  internal class PatternFormatter : DialectProviderE
  {
    public override NameCaseOptions CreateFormatter()
    {
      NameCaseOptions options = base.CreateFormatter();
      options.SetParameterMarker("?");
      options.SetSupportsCatalogs(false);
      options.SetSupportsSchemas(false);
      options.SetQuoteFormat("`{0}`");
      return options;
    }
  }
}
