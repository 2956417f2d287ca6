/*
 * Declares a function by name, type code and argument bounds only. Evaluate always returns null,
 * the function is always deterministic, and it is aggregate only when the five-argument
 * constructor is given true.
 */
using System.Data.SqlClient;

namespace QueryEngine {
internal sealed class SimpleFunction : SqlFunction {
	private bool aggregate;

	public SimpleFunction(string name, int resret, int argmin, int argmax) : this(name, resret, argmin, argmax, false) {
	}

	public SimpleFunction(string name, int resret, int argmin, int argmax, bool isAggregate) : base(name, resret, argmin, argmax) {
		aggregate = isAggregate;
	}

	public override object Evaluate(EvaluationContext c, object[] p) {
		object returnValue = null;
		return returnValue;
	}

	public override bool IsDeterministic() {
		return true;
	}

	public override bool IsAggregate() {
		return aggregate;
	}
}
}
