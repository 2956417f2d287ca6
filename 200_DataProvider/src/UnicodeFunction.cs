namespace DataProvider
{
  /// <summary>
  /// Implements UNICODE(text), returning the UTF-16 code unit of the first character.
  /// </summary>
  internal class UnicodeFunction : ScalarFunction
  {
    public UnicodeFunction() : base("UNICODE", 11, 1, 1)
    {
    }

    public override object Evaluate(FormulaContext context, object[] args)
    {
      this.ValidateArguments(args);
      if (this.IsTrueValue(args[0]))
      {
        return 0;
      }
      // An empty string has no first character, so it yields null.
      string text = Functions.ReadString(args[0], null);
      return text.Length > 0 ? (object) (int) text[0] : null;
    }
  }
}
