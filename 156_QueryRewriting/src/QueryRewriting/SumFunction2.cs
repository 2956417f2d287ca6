/*
 * Replaces SUM's base result type for some codes. The f values 2, 18, 19, 14, 10 and 11 map to
 * another code whose descriptor fields come from TypeMapper.i, while every other code keeps the
 * base descriptor unchanged.
 */
namespace QueryRewriting
{
internal sealed class SumFunction2 : QGb
{
  private TypeDescriptor resolvedType;

  public SumFunction2 (AliasedColumn column, ResultList<IQueryExecutor> arguments) : base(column, "SUM", arguments) {}

  public override TypeDescriptor ResolveType (ContextBase context)
  {
    if (resolvedType == null) 
    {
      TypeDescriptor baseType = base.ResolveType(context);
      int typeCode = -1;

      // Example: a base f of 18 becomes code 20, with a descriptor built from the first three
      // TypeMapper.i entries; a base f of 12 matches no case and is returned as it is.
      switch (baseType.f)
      {
        case 2: 
          typeCode = 19; 
          break;
        case 18:
        case 19: 
          typeCode = 20;
          break;
        case 14: 
          typeCode = 11;
          break;
        case 10:
        case 11: 
          typeCode = 12;
          break;
      }
      
      if (typeCode == -1) 
        resolvedType = baseType;
      else 
      {
        int[] precision = TypeMapper.i(context.GetHost(), typeCode, null, null, null, false); 
        resolvedType = new TypeDescriptor(typeCode, precision[0], precision[1], precision[2]);
      }
    }
    return resolvedType;
  }
}
}
