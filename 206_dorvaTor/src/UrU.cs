/*
 * Evaluates the expression in args[0] through UdF.E(...).q(null) and reports syntax failures with
 * a caret marker.
 */
namespace dorvaTor 
{
using System;

internal class UrU : Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | expr(expression)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></rsb:info>";
		return instruction;
	}

	/// <summary>
	/// Unlike the other formatters, this one takes an array of values and never reads it.
	/// </summary>
	public string Ge(string[] values, string[] args) {
		
		if (args.Length < 1) {
			throw new UgQ(Uni.fM(this), "You must set one parameter.");
		}

		string expression=args[0];
		if (Uni.MB(expression)) {
			return expression;
		}

		try {
			return UdF.E(expression).q(null);
		} catch (Udt e) {
			string message = "Invalid expression syntax.";

			// With a t() of 3, the expression is followed by two spaces and a caret. A t() of zero
			// or less leaves only the base message.
			if (e.t()>0) {
				message = message + Uni.cjs + expression + Uni.cjs;
				for (int i=0; i<e.t() - 1; i++) {
					message += " ";
				}

				message += "^";
			}
			
			// Only Udt is caught and turned into an UnQ. Any other exception passes through
			// unchanged.
			throw new UnQ(message);
		}

	}
}
}
