using rsbip150F;

namespace App.Items
{
  /// <summary>
  /// An instance is expected to be used for a single query, a subsequent query will require a new instance.
  /// </summary>
  internal class QueryBuilderAdapter : so
  {
    /// <summary>
    /// The builder keeps per-query state, such as cached criteria and select columns. That is why
    /// one adapter must not be reused across queries.
    /// </summary>
    private EvdezaCrmQueryBuilder builder = new EvdezaCrmQueryBuilder();

    public override fqY<string> GetKnownKeys()
    {
      fqY<string> vec = builder.GetKnownKeys();

      return vec;
    }

    public override string GetParameterValue(string key, Yg queryLine)
    {
      string retval = builder.GetParameterValue(key, queryLine);

      return retval;
    }
  }
}
