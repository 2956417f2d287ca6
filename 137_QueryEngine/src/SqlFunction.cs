/*
 * Base for SQL functions that never evaluates at bind time and instead describes the result as a
 * column. When the type code is -99, an aggregate's type is worked out from its single argument.
 */
using System.Data.SqlClient;

namespace QueryEngine {
internal abstract class SqlFunction : FunctionResult {

	private readonly string name;
	private readonly int returnType;
	private readonly int minArgs;
	private readonly int maxArgs;

	public abstract object Evaluate(EvaluationContext p0, object[] p1);

	public SqlFunction(string name, int idtype, int minarg, int maxarg) {
		this.name = name;
		returnType = idtype;
		minArgs = minarg;
		maxArgs = maxarg;
	}

	public string GetName() {
		string returnValue = name;
		return returnValue;
	}

	/// <summary>
	/// Returns the type code given as idtype.
	/// </summary>
	public int GetArgumentCount() {
		int returnValue = returnType;
		return returnValue;
	}

    public int GetMaxArgs() {
        int returnValue = maxArgs;
        return returnValue;
    }

    public int GetMinArgs() {
		int returnValue = minArgs;
		return returnValue;
	}

    public virtual bool IsDeterministic() {
		bool returnValue = false;
		return returnValue;
	}

    public virtual bool IsAggregate() {
		bool returnValue = false;
		return returnValue;
	}

	public virtual IParameterBinding BindArguments(IParameterBinding[] inputListOfParameters) {
		int retType = GetArgumentCount();

		// Only an aggregate with type code -99 takes its type from its argument, and it must have
		// exactly one. All other functions keep the code from the constructor.
		if (retType == -99 && IsAggregate()) {
			if (inputListOfParameters.Length != 1) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("Wrong list of parameters in the aggregate function {0}", GetName()), new object[0]);
			}

			// A constant argument supplies its type first, then a column's. If neither is set,
			// retType stays -99.
			if (inputListOfParameters[0].GetTarget() != null) {
				MarkerStyle exp1 = inputListOfParameters[0].GetTarget();
				retType = exp1.M();

			} else if (inputListOfParameters[0].GetSource() != null) {
				IColumnInfo col1 = inputListOfParameters[0].GetSource();
				retType = col1.mm();
			}

			// Example: SUM over an argument of type 10 binds as type 12, and over type 2 as 11;
			// other types pass through unchanged. AVG and MEDIAN keep 5, 6, 7 or 17 and turn
			// anything else into 8, and COUNT is always 11.
			if (StringUtil.Ay("SUM", GetName())) {
				switch (retType) { 
				case 2:
					retType = 11;
					break;
				case 10:
				case 11:
					retType = 12;
					break;
				}
			} else if (StringUtil.Ay("AVG", GetName()) || StringUtil.Ay("MEDIAN", GetName())) {
				switch (retType) {
				case 5:
				case 6:
				case 7:
				case 17:
					break;
				default:
					retType = 8;
					break;
				}
			} else if (StringUtil.Ay("COUNT", GetName())) {
				retType = 11;
			}
            SchemaBinding torr = new SchemaBinding(new ColumnDefinition3(-1, "", "", "", "", GetName(),
                GetName(), retType, 0, 0, 0, 0, false, false, false, true, true, false, false,
                null, null, null), null);
            return torr;
		} else {
            SchemaBinding torr = new SchemaBinding(new ColumnDefinition3(-1, "", "", "", "", GetName(),
            GetName(), retType, 0, 0, 0, 0, false, false, false, true, true, false, false,
            null, null, null), null);
            return torr;
        }

	}

    public virtual bool IsScalar() {
		bool returnValue = true;
		return returnValue;
	}
}
}
