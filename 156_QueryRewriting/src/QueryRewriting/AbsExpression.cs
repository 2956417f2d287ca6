/*
 * Evaluates ABS by running base.Evaluate and converting its value to a result type that is
 * resolved once from F(0) and then cached. A null value is returned as is, before any type
 * resolution or conversion.
 */
namespace QueryRewriting {
  /// <summary>
  /// Implements the Abs function.
  /// </summary>
  internal sealed class AbsExpression : QGb {
    private TypeDescriptor resultType;

    public AbsExpression(AliasedColumn alias,ResultList<IQueryExecutor> arguments) : base(alias,"ABS",arguments) {}

    public override object Evaluate(ContextBase context,IItemCollection row) {
      object value;
      TypeDescriptor type;

      value=base.Evaluate(context,row);
      if (value==null) return null;
      type=ResolveType(context);

      return context.GetPrimaryTable().ConvertWithDefault(value,type.f,type.e,null);
    }

    public override TypeDescriptor ResolveType(ContextBase context) {
      int argumentCount;

      // The type is resolved on the first call only. It throws when c() is not positive or F(0)
      // yields no type, and after a success every later call returns the cached descriptor.
      if (resultType==null) {
        argumentCount=c();
        if (argumentCount > 0) resultType=F(0).GetResultSet(context);

        if (resultType==null) {
          throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.QueryError, "Invalid {0} expression.", new object[] { "ABS" });
        }
      }

      return resultType;
    }
  }
}
