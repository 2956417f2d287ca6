using EvdeFen.ODBCm.Formatters;
namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for RTRIM: delegates to a shared String_TrimEnd instance.
  /// </summary>
  class Rtrim : BaseFormatter, IFormatter {

    /// <summary>
    /// Static, so one instance is shared by every call.
    /// </summary>
    private static String_TrimEnd StringMethod = new String_TrimEnd();

    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'>
        <input name='character_expression' desc='The character expression.' req='true'/>
        <output desc='The character expression with no trailing blanks.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with no trailing blanks.'/></rsb:info>";
      return attr;
    }

    public override string Run(string[] args) {
      if (args.Length != 1) {
        throw new FormatterException(GetType().Name, "You must set one parameter.");
      }

      // The empty array means the method gets no extra arguments.
      string result = StringMethod.BW(args[0], new string[0]);
      return result;
    }
  }
}
