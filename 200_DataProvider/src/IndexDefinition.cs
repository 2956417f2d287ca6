/*
 * Holds an index's name, column list, associated SelectStatement and uniqueness flag; it passes
 * itself to a visitor's VisitReference and copies itself through a private copy constructor.
 */
namespace DataProvider {
public class IndexDefinition : IAcceptor, IProvider
{
  private readonly string name;
  private readonly RecordList2<string> columns;
  private readonly SelectStatement query;
  private readonly bool unique;
  public IndexDefinition(string name, RecordList2<string> columns,
      SelectStatement query, bool unique)
  {
    this.name = name;
    this.columns = columns;
    this.query = query;
    this.unique = unique;
  }
  private IndexDefinition(IndexDefinition source)
  {
    name = source.GetName();
    unique = source.IsUnique();
    // The copy gets its own column list through Clone and takes the query's Gh() result; the name
    // and the uniqueness flag are copied as values.
    columns = (RecordList2<string>) source.GetColumns().Clone();
    query = (SelectStatement) source.GetDataType().Gh();
  }

  public SelectStatement GetDataType(
  )
  {
    // Returns the stored query.
    SelectStatement result = query;
    return result;
  }
  public string GetName(
  )
  {
    string result = name;
    return result;
  }
  public RecordList2<string> GetColumns(
  )
  {
    RecordList2<string> result = columns;
    return result;
  }
  public void Accept(
      IVisitor visitor
  )
  {
    visitor.VisitReference(this);
  }
  public object Clone2()
  {
    object result = new IndexDefinition(this);
    return result;
  }
  public bool IsUnique()
  {
    bool result = unique;
    return result;
  }

}
}
