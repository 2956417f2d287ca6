/*
 * Derives the MOD result type from the f values of its first two argument descriptors, builds a
 * new descriptor for it, and converts the value from the base QGb evaluation into that type,
 * passing null through.
 */
namespace QueryRewriting
{
internal sealed class ModuloFunction : QGb
{
  private TypeDescriptor resolvedType;

  public ModuloFunction (AliasedColumn column, ResultList<IQueryExecutor> arguments) : base(column, "MOD", arguments) {}

  public override object Evaluate (ContextBase context, IItemCollection items)
  {
    object value = base.Evaluate(context, items);
    if (value == null)
      return null;
    TypeDescriptor type = ResolveType(context);
    return context.GetPrimaryTable().ConvertWithDefault(value, type.f, type.e, null);
  }

  public override TypeDescriptor ResolveType (ContextBase context)
  {
    if (this.resolvedType == null)
    {
      int leftCode = F(0).GetResultSet(context).f;
      int rightCode = F(1).GetResultSet(context).f;
      int typeCode = -99;

      // Priority runs as follows: an 8 on either side wins, then a 7, then a 15. After those only
      // the right argument's code decides, so left 12 with right 11 resolves to 11. Any right code
      // outside the listed set throws InvalidExpression, even when the left one is listed.
      if (leftCode == 8 || rightCode == 8)
        typeCode = 8;
      else if (leftCode == 7 || rightCode == 7)
        typeCode = 7;
      else if (leftCode == 15 || rightCode == 15)
        typeCode = 15;
      else if (rightCode == 20)
        typeCode = 20;
      else if (rightCode == 12)
        typeCode = 12;
      else if (rightCode == 19)
        typeCode = 19;
      else if (rightCode == 11)
        typeCode = 11;
      else if (rightCode == 18)
        typeCode = 18;
      else if (rightCode == 10)
        typeCode = 10;
      else if (rightCode == 2)
        typeCode = 2;
      else if (rightCode == 14)
        typeCode = 14;

      if (typeCode == -99)
        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidExpression, "Invalid MOD expression.", new object[0]);
      // The first three entries of the array from TypeMapper.i fill the remaining descriptor
      // fields. The result is cached, so the host seen on the first call fixes it.
      int[] precision = TypeMapper.i(context.GetHost(), typeCode, null, null, null, false);
      this.resolvedType = new TypeDescriptor(typeCode, precision[0], precision[1], precision[2]);
    }
    return this.resolvedType;
  }
}
}
