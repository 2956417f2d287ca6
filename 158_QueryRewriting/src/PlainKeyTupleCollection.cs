/*
 * Key set for multi-column tuples: -99 as value type skips the type-16 text normalization, and
 * lookups use the key as given.
 */
namespace QueryRewriting
{
  using EvdeFen.Sql;
  internal sealed class PlainKeyTupleCollection : KeyTupleCollection
  {
    public PlainKeyTupleCollection (IExecutionContext context): base(-99, context) { }
    public override bool ContainsNormalized(IDataValue key)
    {
      bool result = this.ContainsKey(key);
      return result;
    }
  }
}
