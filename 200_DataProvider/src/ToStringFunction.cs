/*
 * Returns the first argument read as a string, with "" both for a null argument and for a null or
 * empty argument array.
 */
namespace DataProvider
{
  internal class ToStringFunction : ScalarFunction
  {
    public ToStringFunction() : base("TOSTRING", 0x10, 1, 1)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      if ((args != null) && (args.Length > 0))
      {
        return Functions.ReadString(args[0], "");
      }
      return "";
    }
  }
}
