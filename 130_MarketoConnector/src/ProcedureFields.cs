/*
 * FilterQueryFactory creates FilterQueryProvider instances, and each provider passes keyword
 * listing and translation to its own FilterQueryBuilder.
 */
namespace MarketoConnector
{
  class FilterQueryFactory : QueryFactoryBase
  {
    public override QueryProviderBase CreateQueryProvider()
    {
      QueryProviderBase provider;
      provider = (QueryProviderBase) new FilterQueryProvider();
      return provider;
    }
  }
  class FilterQueryProvider : QueryProviderBase
  {
    public override ItemList<string> GetKeywords()
    {
      ItemList<string> keywords;
      keywords = this.builder.GetKeywords();
      return keywords;
    }
    public override string Translate(string keyword, QueryContext context)
    {
      string result;
      result = this.builder.Translate(keyword, context);
      return result;
    }
    /// <summary>
    /// Each provider holds one builder for its whole lifetime.
    /// </summary>
    private FilterQueryBuilder builder = new FilterQueryBuilder();
  }
}
