/*
 * Base for scalar SQL functions, holding a name, a type code and argument bounds. A call whose
 * arguments are all constants is folded by evaluating it at bind time. Subclasses get helpers to
 * check argument counts, detect SQL nulls, drop non-finite doubles and read boolean connection
 * settings.
 */
using System;
using System.Data.SqlClient;

namespace QueryEngine {
internal abstract class ScalarFunctionBase : FunctionResult {
    protected static FunctionHelpers Helper = new FunctionHelpers();
	private readonly string name;
	private readonly int returnType;
	private readonly int minArgs;
	private readonly int maxArgs;

	public abstract object Evaluate(EvaluationContext p0, object[] p1);

	public ScalarFunctionBase(string name, int idtype, int minarg, int maxarg) {
		this.name = name;
		returnType = idtype;
		minArgs = minarg;
		maxArgs = maxarg;
	}

	public string GetName() {
		return name;
	}

	public virtual int[] GetParameterTypes() {
		return null;
	}

	/// <summary>
	/// Returns the type code passed as idtype, which BindArguments uses as the result type.
	/// </summary>
	public int GetArgumentCount() {
		return returnType;
	}

	public virtual bool IsVariadic() {
		return false;
	}

    public int GetMaxArgs() {
        return maxArgs;
    }

    public int GetMinArgs() {
		return minArgs;
	}

    public virtual bool IsScalar() {
		return true;
	}

    public virtual bool IsDeterministic() {
		return false;
	}

    public virtual bool IsAggregate() {
		return false;
	}

	/// <summary>
	/// The loop stops at the first binding that is null or has no target, so j equals p.Length only
	/// when every argument is a constant.
	/// </summary>
	public virtual IParameterBinding BindArguments(IParameterBinding[] p) {
		int j = 0;
		while (j < p.Length) {
			if (p[j] == null || p[j].GetTarget() == null) {
				break;
			} j++;
		}

		// Example: with two constant arguments j is 2, so Evaluate runs once with a null context
		// and its result is wrapped as a constant. An empty array, or any non-constant argument,
		// takes the else branch and yields a column of the function's type. A null p throws at
		// p.Length.
		if (p.Length == j && p.Length > 0) {
			object[] values = new Object[p.Length];

			for (int i = 0; i < p.Length; i++) {
				values[i] = IdentifierValidator.I(p[i].GetTarget());
			}

			object retval = Evaluate(null, values);
			return new SchemaBinding(null, new MarkerStyle(GetArgumentCount(), retval, (Alias)null));
		} else {
            SchemaBinding torr = new SchemaBinding(new ColumnDefinition3(-1, "", "", "", "", GetName(),
                GetName(), GetArgumentCount(), 0, 0, 0, 0, false, false, false, true, true, false, false,
                null, null, null), null);
            return torr;
        }
	}

	protected void ValidateArguments(object[] w) {
		int n = w == null ? 0 : w.Length;
		// Equal bounds mean a fixed count, checked for 0 to 5, 7 and 8. Unequal bounds give a
		// range where -1 switches off that end. Example: bounds 1 and 3 with four arguments throw
		// the range message. A null array counts as zero arguments.
		if (minArgs == maxArgs) {
			// fixed parameters
			if (minArgs == 0 && n != 0) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("No parameters are accepted.", new object[0]), new object[0]);
			}
			if (minArgs == 1 && n != 1) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("You must set one parameter.", new object[0]), new object[0]);
			}
			if (minArgs == 2 && n != 2) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("Two parameters are required.", new object[0]), new object[0]);
			}
			if (minArgs == 3 && n != 3) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("You must set three parameters.", new object[0]), new object[0]);
			}
			if (minArgs == 4 && n != 4) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("You must set four parameters.", new object[0]), new object[0]);
			}
			if (minArgs == 5 && n != 5) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("You must set five parameters.", new object[0]), new object[0]);
			}
			if (minArgs == 7 && n != 7) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("You must set seven parameters.", new object[0]), new object[0]);
			}
			if (minArgs == 8 && n != 8) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("Eight parameters are required.", new object[0]), new object[0]);
			}
		} else {	// range of parameters
			if (minArgs > -1 && n < minArgs) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("You must set {0} to {1} parameters.", minArgs, maxArgs), new object[0]);
			}
			if (maxArgs > -1 && n > maxArgs) {
				throw ExceptionFactory.S("Function", ExceptionFactory.p("You must set {0} to {1} parameters.", minArgs, maxArgs), new object[0]);
			}
		}

	}

	/// <summary>
	/// True for a C# null or for a MarkerStyle whose kind is DataKind.Null, so both forms of a
	/// missing value are treated alike.
	/// </summary>
	protected bool IsTrueValue(object value) {
		if (value == null) {
			return true;
		}
		return (value is MarkerStyle && ((MarkerStyle)value).U() == DataKind.Null);
	}

	/// <summary>
	/// NaN and both infinities become null, and any other value comes back boxed.
	/// </summary>
	protected object ToNullableDouble(double d) {
		if (Double.IsNaN(d) || Double.IsInfinity(d)) {
			return null;
		}
		return d;
	}

    /// <summary>
    /// Falls back to d whenever the raw setting is missing or is not a bool.
    /// </summary>
    protected bool GetBoolOption(IResultSource g, ConnectionOption n, bool d) {
		object returnValue = g.GetRawSetting(n);

		if (returnValue is bool) {
			return (bool)returnValue;
		}
		return d;
	}
}
}
