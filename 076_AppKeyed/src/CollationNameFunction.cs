/*
 * Evaluates a one-argument built-in call: when the argument is a function expression whose first
 * operand is an identifier, it looks up that identifier's text with dUP.D and returns X() of the
 * match. Errors inside the lookup become DatabaseException code 16.
 */
using System;

namespace App.Keyed {

  internal sealed class CollationNameFunction : SystemFunction {

    public CollationNameFunction(string name, SqlTypeInfo typeInfo) : base(name, typeInfo, 16, 1, 1) { }

    public override object Evaluate(object[] args) {
      if (args != null && args.Length >= 1) {
        if (args[0] is FunctionExpression) {
          FunctionExpression expression = (FunctionExpression)args[0];
          if (expression.O().Count > 0) {
            ExecutionResult first = expression.O()[0];
            try {
              if (first is IdentifierExpression) {
                string name = (((IdentifierExpression)first)).Ua().R("");
                ExecutionOptions options = dUP.D(name);
                if (options != null) { return options.X(); }
              }
            } catch (Exception e) { throw new DatabaseException(16, ExceptionFormatter.u(e)); }
          }
        }
      }
      // Null covers a missing or non-function argument, an empty operand list, a non-identifier
      // operand, and a name with no match.
      return null;
    }

  }   //cls

}   //nmsp
