namespace Configuration
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal sealed class QueryKeywords
  {
		public static bool Enabled = true;

    /// <summary>
    /// The keywords are built on first use. Matching ignores case, and a null word throws.
    /// </summary>
    public static bool IsKeyword(string word)
    {
      bool result;
      if(keywords == null)
      {
        keywords = new Dictionary<string, bool>();
        keywords.Add("oauth", true);
        keywords.Add("transactions", true);
        keywords.Add("orderby", true);
        keywords.Add("limit", true);
      }
      result = keywords.ContainsKey(word.ToLower());
      return result;
    }

    /// <summary>
    /// The list is built once, and every call returns that same array. A change to its elements is
    /// seen by every later caller.
    /// </summary>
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
      result = operators;
      return result;
    }

    #region Static APIs
    private static string[] operators;
    #endregion

    private static Dictionary<string, bool> keywords;
  }
}
