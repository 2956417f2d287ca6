using System;
using EvdeFen.ODBCm.Formatters;
namespace EvdeFen.ODBCm.Formatters.Function {
  /// <summary>
  /// Formatter for LTRIM: hands the single argument to a shared String_Trim instance.
  /// </summary>
  class Ltrim : BaseFormatter, IFormatter {

    /// <summary>
    /// Static, so one instance is shared by every call and every thread.
    /// </summary>
    private static String_Trim StringMethod = new String_Trim();

    public string GetAttributes() {
      // Formatter Documentation (must duplicate annotation)
      /*
      <rsb:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'>
        <input name='character_expression' desc='The character expression.' req='true'/>
        <output desc='The character expression with leading blanks removed.'/>
      </rsb:info>
      */
      string attr = @"<rsb:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading blanks removed.'/></rsb:info>";
      return attr;
    }

    public override string Run(string[] args) {
      if (args.Length != 1) {
        throw new FormatterException(GetType().Name, "You must set one parameter.");
      }

      // The empty array means no extra arguments are passed to the trim method.
      string result = StringMethod.BW(args[0], new string[0]);
      return result;
    }

  }
}
