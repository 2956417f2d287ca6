/*
 * Answers whether a word is a reserved query keyword and supplies the list of comparison
 * operators. Each lookup is built on the first call and then cached in a static field, so later
 * calls reuse the same dictionary or array.
 */
namespace Configuration
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal sealed class QueryKeywords
  {
		public static bool Enabled = true;

    public static bool IsKeyword(string word)
    {
      bool result;
      if(keywords == null)
      {
        Dictionary<string, bool> set = new Dictionary<string, bool>();
        set.Add("oauth", true);
        set.Add("transactions", true);
        set.Add("orderby", true);
        set.Add("limit", true);
        keywords = set;
      }
      // The word is lower-cased with the current culture before lookup, so "OrderBy" and "ORDERBY"
      // both match the stored "orderby".
      result = keywords.ContainsKey(word.ToLower());
      return result;
    }

    public static string[] GetOperators()
    {
      List<string> list;
      string[] result;
      if(operators == null)
      {
        list = new List<string>();
        list.Add("=");
        list.Add(">");
        list.Add("<");
        list.Add(">=");
        list.Add("<=");
        list.Add("AND");
        operators = list.ToArray<string>();
      }
      // The cached array itself is returned, so changes a caller makes to its elements show up in
      // every later call.
      result = operators;
      return result;
    }

    #region Static APIs
    private static string[] operators;
    #endregion

    private static volatile Dictionary<string, bool> keywords;
  }
}
