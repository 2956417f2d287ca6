namespace App.ConnectionMetadata {
  /// <summary> Represents the base of the aggregate function types. </summary>
  internal abstract class AggregateFunction : FunctionBase {

    private bool m_allowsNulls;

    /// <summary> Executes an aggregate function. </summary>
    /// <param name="context"> The environment to evaluate variables and expressions. </param>
    /// <param name="args"> Function parameters to evaluate. </param>
    /// <returns> The final evaluated result. </returns>
    public abstract override object Evaluate(EvalContext context, object[] args);

    /// <summary> Constructs a new instance of AggregateFunction. </summary>
    /// <param name="name"> The name of this function. </param>
    /// <param name="datatype"> The return type of this function. </param>
    /// <param name="allowsNulls"> Indicates whether the function allows null values. </param>
    public AggregateFunction(string name, int datatype, bool allowsNulls) : base(name, datatype, 1, 1) {
      m_allowsNulls = allowsNulls;
    }

    /// <summary> Indicates whether this function is deterministic. </summary>
    /// <returns> Always <c>true</c>. </returns>
    public override bool IsDeterministic() {
      return true;
    }

    /// <summary> Validates the function definition encapsulated by this class containing name, arguments and datatype. </summary>
    /// <param name="parameters"> Function operands to be validated. </param>
    /// <returns> The metadata of the result provided by the function. </returns>
    public override FunctionArgument BindArguments(FunctionArgument[] parameters) {

      int dataType = lW();
      FunctionArgument result;

      bool e = dataType != -99 || !IsAggregate();
      if (!e) {

        // Function parameters must be provided.
        e = parameters.Length == 1;
        if (!e) {
          string source = "Function";
          string format = "Wrong list of parameters in the aggregate function {0}";
          object[] values = new object[1];
          values[0] = lb();
          throw SqlErrors.N(source, SqlErrors.Q(format, values), new object[0]);
        }

        // Extract the datatype of the operand.
        e = parameters[0].GetReference() == null;
        if (!e) {
          ColumnReference reference = parameters[0].GetReference();
          dataType = reference.r();
        } else {
          e = parameters[0].GetDescriptor() == null;
          if (!e) {
            EntityLink descriptor = parameters[0].GetDescriptor();
            dataType = descriptor.B();
          }
        }

        // Broaden the datatype of the variable.
        e = !KeywordValidator.sU("SUM", lb());
        if (!e) {
          int sumType = dataType;
          switch (sumType) {
          case 14:
            dataType = 11;
            break;
          case 10:
          case 11:
            dataType = 12;
            break;
          }
        } else {
          e = !KeywordValidator.sU("AVG", lb()) && !KeywordValidator.sU("MEDIAN", lb());
          if (!e) {
            int avgType = dataType;
            switch (avgType) {
            case 5:
            case 6:
            case 7:
            case 17:
              break;
            default:
              dataType = 8;
              break;
            }
          } else {
            e = !KeywordValidator.sU("COUNT", lb());
            if (!e) {
              dataType = 11;
            }
          }
        }

        result = new FunctionResult(new ColumnDescriptor2(-1, "", "", "", "", lb(), lb(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
      } else {
        result = new FunctionResult(new ColumnDescriptor2(-1, "", "", "", "", lb(), lb(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
      }
      return result;
    }

    /// <summary> Indicates whether the evaluation of this aggregate function would be initiated in combination with GROUP-BY statement execution. </summary>
    /// <returns> Defines whether this function is a aggregate function. If the return value is <c>true</c>, then this function would be aggregated. Defaults to <c>true</c>. </returns>
    public override bool IsAggregate() {
      return true;
    }

    /// <summary> Indicates whether this function allows null values. </summary>
    /// <returns> The value given to the constructor. </returns>
    public override bool AllowsNulls() {
      return m_allowsNulls;
    }
  }
}
