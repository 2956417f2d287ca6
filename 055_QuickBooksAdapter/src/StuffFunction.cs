using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

/// <summary>
/// Inserts a string into another string. It deletes a specified length of characters in the first string at the start position and then inserts the second string into the first string at the 
/// start position.
/// Syntax: STUFF(character_expression , start , length , replaceWith_expression)
/// Arguments
/// character_expression - Is an expression of character data. character_expression can be a constant, variable, or column.
/// start - Is the start position, an integer value. If start or length is negative, a null string is returned. If start is longer than the first character_expression, a null string is returned. start 
/// can be of type bigint.
/// length - Is the number of characters to delete, an integer. If length is longer than the first character_expression, deletion occurs up to the last character in replaceWith_expression. length can be 
/// of type bigint.
/// replaceWith_expression - Is the character expression that will replace length characters of character_expression beginning at start.
/// </summary>
internal class StuffFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the " +
                      "specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string " +
                      "/><input name='character_expression' desc='The string expression.' req='true' /><input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is " +
                      "longer than the string to be modified, character_expression, null is returned.' req='true' /><input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to " +
                      "the last character in replaceWith_expression.' req='true' /><input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /><output " +
                      "desc='The new string.'/></rsb:info>";
        return info;
    }
    /// <summary>
    /// Positions are 1-based: start is lowered by one right after parsing. STUFF("abcdef", 2, 3,
    /// "xyz") keeps "a", inserts "xyz" and resumes at index 4, giving "axyzef".
    /// </summary>
    public override String Evaluate(String[] args) {
      if (args == null || args.Length != 4) {
        throw FunctionErrors.Create(StringHelper2.GetName(this), "You must set four parameters.");
      }

      // Return null.
      if (args[0] == null) {
        return null;
      }

      // Get the parameters.
      String cexp = args[0];
      // A null replaceWith acts as empty in string concatenation, so a null fourth argument
      // deletes without inserting.
      String replaceWith = args[3];
      int start;
      try {
          start = Int32.Parse(args[1]) - 1;
      } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must specify an integer for the start position.");
      }
      int length;
      try {
          length = Int32.Parse(args[2]);
      } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must specify an integer for the length.");
      }
      // A start below 1 or past the last character, or a negative length, gives null instead of an
      // error. A start one past the end also gives null, so text cannot be appended this way.
      if (start < 0 || start >= cexp.Length || length < 0) {
        return null;
      }

      // Return the result.
      return cexp.Substring(0, start) + replaceWith + cexp.Substring(Math.Min(cexp.Length, start + length));
    }
}
}
