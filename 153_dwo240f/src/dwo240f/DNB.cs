/*
 * Uppercases a single string argument; Info returns the fixed descriptor and Mr does the
 * conversion.
 */
using MelmeTro;

using System;
using System.Web;

namespace dwo240f {
  class DNB : DMq, RSBFormatter {
    public String Info() {
      string info = "<rsb:info title='" +
              "UPPER" + " ( " +
              "character_expression" +
              " )' " +
              "desc='Returns the character expression with lowercase character data converted to uppercase.'>" +
              "<ns prefix=SqlString        " +
              "name=http://www.melmetro.com/formatters/string />" +
              "<input name='character_expression' " +
              "desc='The character expression.' " +
              "required='true' />" +
              "<output desc='The string in uppercase.'/>" +
              "</rsb:info>";
      return info;
    }
    /// <summary>
    /// Exactly one argument is required, otherwise the exception from DuB.c is thrown. A null
    /// argument is returned as null instead of failing, and ToUpper follows the current culture.
    /// </summary>
    public override string Mr(string[] a) {
      if(a.Length != 1)
        throw DuB.c("upper", "You must set one parameter.");
      string str;
      if(a[0] == null)
        str = null;
      else
        str = a[0].ToUpper();
      return str;
    }
  }
}
