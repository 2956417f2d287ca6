/*
 * Derives the AVG result type from the type that base.ResolveType reports, and caches it after the
 * first call.
 */
namespace QueryRewriting {
  /// <summary>
  /// Implements the AVG aggregate function.
  /// </summary>
  internal sealed class AvgExpression : QGb {
    private TypeDescriptor resultType;

    public AvgExpression(AliasedColumn alias,ResultList<IQueryExecutor> arguments) : base(alias,"AVG",arguments) {}

    public override TypeDescriptor ResolveType(ContextBase context) {
      TypeDescriptor baseType;
      int typeCode;

      if (resultType==null) {
        baseType=base.ResolveType(context);
        typeCode=-1;
        // Codes 5, 6, 7 and 17 keep the argument's descriptor unchanged. Any other code, such as
        // 11, switches to code 8, with sizes taken from TypeMapper.i.
        switch (baseType.f) {
          case 5:
          case 6:
          case 7:
          case 17:
            break;
          default:
            typeCode=8;
            break;
        }
        if (typeCode==-1)
          resultType=baseType;
        else {
          int[] sizes=TypeMapper.i(context.GetHost(),typeCode,null,null,null,false);
          resultType=new TypeDescriptor(typeCode,sizes[0],sizes[1],sizes[2]);
        }
      }
      return resultType;
    }
  }
}
