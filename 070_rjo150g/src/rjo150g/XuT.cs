/*
 * Formatter that compares the attribute value with the first parameter. It returns one of two
 * strings, "true" by default when they differ and "false" by default when they match. Optional
 * second and third parameters replace these defaults.
 */
using System;

namespace rjo150g {

 internal class XuT : Xon, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[rss:attr | notequals(value[, notequals][, equals])]'"
   + " desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'>"

   + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"

   + "<input name='value' desc='The string to compare with the attribute value.' required='true' />"
   + "<input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' />"
   + "<input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' />"

   + "<output desc='The string true/false or equals/notequals as described.'/>"

   + "</rsb:info>";
   return info;
  }

  /**
   * Formatter method.
   *
   * @param attrValue original value which needs to be formatted
   * @param paramValue an array of all the passed in parameters
   * @return formatted value
   */
  public override string Lh(string attrValue, string[] paramValue) {
   string eq, neq, outs;
   if(paramValue.Length < 1) {
    throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
   }

   // The second parameter is returned on inequality and the third on equality; each falls back
   // independently when absent.
   neq = paramValue != null && paramValue.Length > 1 ? paramValue[1] : "true";
   eq = paramValue != null && paramValue.Length > 2 ? paramValue[2] : "false";

   // string.Equals is an ordinal, case-sensitive comparison, so "A" and "a" count as not equal.
   // For example, "a" against "a" returns "false" by default.
   if(attrValue.Equals(paramValue[0])) {
    outs = eq;
   } else {
    outs = neq;
   }

   return outs;
  }
 }
}
