/*
 * Pairs a Catalog with an Expression schema; both references are fixed by the constructor and
 * returned by two getters.
 */
namespace DataProvider {
  public sealed class TableContext {
    
    // Fields:
    private readonly Catalog catalog;
    
    private readonly Expression schema;
    
    // Constructors:
    public TableContext(Catalog catalog, Expression schema) {
      this.catalog=catalog;
      this.schema=schema;
    }
    
    public Catalog GetCatalog() {
      Catalog a=catalog;
      return a;
    }
    
    public Expression GetSchema() {
      Expression a=schema;
      return a;
    }
  }
}
