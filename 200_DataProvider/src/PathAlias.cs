/*
 * Pairs a path token with the folder text that ExpandPathAliases substitutes for it.
 */
namespace DataProvider
{
  internal sealed class PathAlias
  {
    public readonly string Token;
    public readonly string Value;

    public PathAlias(string token, string value)
    {
      Token = token;
      Value = value;
    }
  }
}
