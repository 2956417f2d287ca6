/*
 * Passes a string argument through StringUtil.vt. It returns null when IsTrueValue holds for the
 * argument and throws for any other type, without trying a conversion.
 */
namespace DataProvider
{
  internal class XmlEscapeFunction : ScalarFunction
  {
    public XmlEscapeFunction() : base("XML_ESCAPE", 0x10, 1, 1)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      if (this.IsTrueValue(args[0]))
      {
        return null;
      }
      if (args[0] is string)
      {
        return StringUtil.vt((string) args[0]);
      }
      throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The parameter is not a valid value.", new object[0]), new object[0]);
    }
  }
}
