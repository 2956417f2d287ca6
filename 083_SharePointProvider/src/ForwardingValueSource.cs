/*
 * Both IQueryOperation overrides pass straight through to the one CamlQueryBuilder this class
 * owns: GetNames returns its required columns, and Resolve returns the query it builds for the
 * given authority and context.
 */
namespace SharePointProvider {
  internal class ForwardingValueSource : IQueryOperation {
    private CamlQueryBuilder builder = new CamlQueryBuilder();
    public ForwardingValueSource() {
    }
    public override ItemList2<string> GetNames() {
      ItemList2<string> authorities = builder.GetRequiredColumns();
      return authorities;
    }
    public override string Resolve(string sAuthority, IValueContext oTrans) {
      string sAuth = builder.BuildQuery(sAuthority, oTrans);
      return sAuth;
    }
  }
}
