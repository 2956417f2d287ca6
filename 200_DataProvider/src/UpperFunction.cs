/*
 * Returns the first argument as an upper-case string using the current culture, or null when
 * IsTrueValue holds for it.
 */
using System;

namespace DataProvider
{
  internal class UpperFunction : ScalarFunction
  {
    public UpperFunction() : base("UPPER", 0x10, 1, 1)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      if (this.IsTrueValue(args[0]))
      {
        return null;
      }
      string str = Functions.ReadString(args[0], "");
      return str.ToUpper();
    }
  }
}
