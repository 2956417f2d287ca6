namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for REPLACE: passes the search and replacement strings to a shared String_Replace
  /// instance.
  /// </summary>
  class Replace : BaseFormatter, IFormatter {

    private static String_Replace StringMethod = new String_Replace();

    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'>
        <input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' />
        <input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/>
        <input name='string_replacement' desc='The replacement string.' req='true'/>
        <output desc='The new string.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' /><input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/><input name='string_replacement' desc='The replacement string.' req='true'/><output desc='The new string.'/></rsb:info>";
      return attr;
    }

    public override string Run(string[] args) {
      // Exactly three arguments are required, and a null array is also rejected here.
      if (args == null || args.Length != 3) {
        throw new FormatterException(GetType().Name, "You must set three parameters.");
      }
      // Any null argument makes the whole result null, before the replace runs.
      if (args[0] == null || args[1] == null || args[2] == null) {
        return null;
      }
      // The pattern and replacement travel as the method's argument array, in that order.
      return StringMethod.BW(args[0], new string[] { args[1], args[2] });
    }

  }
}
