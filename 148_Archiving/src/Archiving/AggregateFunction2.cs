namespace Archiving
{
  /// <summary>
  /// The base of the aggregate functions.
  /// </summary>
  internal abstract class AggregateFunction2 : ColumnMatch
  {
    /// <summary>
    /// The name of the function.
    /// </summary>
    private readonly string name;

    /// <summary>
    /// The type code of the result.
    /// </summary>
    private readonly int typeCode;

    /// <summary>
    /// The length of the result.
    /// </summary>
    private readonly int length;

    /// <summary>
    /// The scale of the result.
    /// </summary>
    private readonly int scale;

    /// <summary>
    /// Calls the function.
    /// </summary>
    /// <param name="context">The connection context.</param>
    /// <param name="args">The arguments.</param>
    /// <returns>Returns the result of the function.</returns>
    public abstract object Invoke(ConnectionContext context, object[] args);

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="name">The name of the function.</param>
    /// <param name="typeCode">The type code of the result.</param>
    /// <param name="length">The length of the result.</param>
    /// <param name="scale">The scale of the result.</param>
    public AggregateFunction2(string name, int typeCode, int length, int scale)
    {
      this.name = name;
      this.typeCode = typeCode;
      this.length = length;
      this.scale = scale;
    }

    public string GetName()
    {
      return this.name;
    }

    public int GetTypeCode()
    {
      return this.typeCode;
    }

    public int GetScale()
    {
      return this.scale;
    }

    public int GetLength()
    {
      return this.length;
    }

    public virtual bool IsNullable()
    {
      return false;
    }

    public virtual bool SupportsAnyType()
    {
      return false;
    }

    /// <summary>
    /// Builds the result column of the function for the given arguments.
    /// </summary>
    /// <param name="args">The arguments.</param>
    /// <returns>Returns the result column.</returns>
    public virtual AggregateArgument ResolveAggregate(AggregateArgument[] args)
    {
      int resultType = this.GetTypeCode();

      // Code -99 marks a function whose result type comes from its one argument.
      if (resultType == -99 && this.SupportsAnyType()) {
        if (args.Length != 1)
          throw ErrorBuilder.V("Wrong list of parameters in the aggregate function {0}", new object[] { this.GetName() });

        if (args[0].SE() != null) {
          AggregateCall call = args[0].SE();
          resultType = call.f();
        }
        else if (args[0].SQ() != null) {
          ColumnDefinition column = args[0].SQ();
          resultType = column.Precision();
        }

        // These are substring tests on the name, so any name that contains SUM, AVG, MEDIAN or
        // COUNT takes that rule.
        if (StringUtil2.ContainsItem("SUM", this.GetName())) {
          switch (resultType) {
            // Here SUM widens only the signed small types; type 2 is not widened, which differs
            // from SumFunction.
            case 14:
              resultType = 11;
              break;
            case 10:
            case 11:
              resultType = 12;
              break;
          }
        }
        else if (StringUtil2.ContainsItem("AVG", this.GetName()) || StringUtil2.ContainsItem("MEDIAN", this.GetName())) {
          switch (resultType) {
            // AVG and MEDIAN keep types 5, 6, 7 and 17 and turn every other type into 8.
            case 5:
            case 6:
            case 7:
            case 17:
              break;
            default:
              resultType = 8;
              break;
          }
        }
        else if (StringUtil2.ContainsItem("COUNT", this.GetName())) {
          // COUNT always yields type 11, whatever its argument type.
          resultType = 11;
        }
      }

      // The result column is built with length and scale 0, not with the stored length and scale.
      return new ColumnResult(new global::ColumnDefinition(-1, "", "", "", "", this.GetName(), this.GetName(), resultType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
    }

    public virtual bool SupportsMerge()
    {
      return true;
    }
  }
}
