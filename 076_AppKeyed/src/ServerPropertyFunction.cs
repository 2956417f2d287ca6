/*
 * Built-in SERVERPROPERTY with one argument. When the first operand is an identifier that
 * TextComparer.T matches with EDITION, it returns a developer edition string tagged with the
 * process bitness. Any other input yields an empty string.
 */
using System;

namespace App.Keyed {

  internal sealed class ServerPropertyFunction : SystemFunction {
    public ServerPropertyFunction(string name, SqlTypeInfo typeInfo) : base(name, typeInfo, 16, 1, 1) { }

    public override object Evaluate(object[] args) {
      if (args != null && args.Length >= 1) {
        if (args[0] is FunctionExpression) {
          FunctionExpression expression = (FunctionExpression)args[0];
          ExecutionResult first = expression.O()[0];
          try {
            if (first is IdentifierExpression) {
              string property = (((IdentifierExpression)first)).Ua().R("");
              if (TextComparer.T(property, "EDITION")) {
                bool is32Bit = false;
                // A pointer size of 4 bytes means the process runs as 32-bit; otherwise it reports
                // 64-bit.
                is32Bit = IntPtr.Size == 4;
                if (is32Bit) return "Developer Edition (32-bit)";
                else return "Developer Edition (64-bit)";
              }
            }
          } catch (Exception e) { throw new DatabaseException(16, ExceptionFormatter.u(e)); }
        }
      }
      return "";
    }
  }   //cls

}   //nmsp
