/*
 * Counts how often each distinct attribute-array string occurs and collects the strings that reach
 * the highest count. It parses and orders those strings with DecimalHelper.SortDescending, then
 * returns the one at the 1-based index parameter. The result is an empty string when countMap.d()
 * equals the element count or when fewer modes exist than the index asks for.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// arraymode([index])
  /// </summary>
  internal class ArrayModeFormatter: IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | arraymode([index])]' desc='Returns the mode of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The index of modes.' required='1' /><output desc='Return the mode value when the mode exist in the array, or return an empty.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTvs">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public string ResolvePath (string[] strTvs, string[] strParams) {
      ObjectList modeList = new ObjectList();
      int index = 1;
      // The index defaults to 1 and is clamped to at least 1, so 0 or a negative value picks the
      // first mode.
      if((strParams != null) && (strParams.Length > 0)) {
        index = StringUtil.tk(strParams[0], 1);
        index = (index < 1) ? 1 : index;
      }

      CookieJar countMap = new CookieJar();
      int max = 0;
      // For 3, 1, 3, 2, 1 the counts end at 2, 2 and 1, so max is 2 and both 3 and 1 become modes.
      for( int i = 0; ((strTvs != null) && (i < strTvs.Length)); i++) {
        string val = strTvs[i];
        int count = 1;
        if(countMap.ContainsKey(val)) {
          // A stored count is read back through ToString and StringUtil.tk, with fallback 0,
          // before one is added.
          count = (StringUtil.tk(countMap.Y(val).ToString(), 0) + 1);
        }
        countMap.U(val, count);
        if((count > max)) {
          max = count;
        }
      }
      ConnectionStringEnumerator en = countMap.W();
      while(en.ie()) {
        string key = (string)en.ib();
        if((max == StringUtil.Sw(countMap.Y(key).ToString()))) {
          modeList.Add(key);
        }
      }
      // Modes are matched as raw strings but ordered only after parsing. A mode key that
      // ParseDecimal cannot read throws ParseException.
      NumericValue[] temp = new NumericValue[modeList.iD()];
      for( int i = 0; i < modeList.iD(); i++) {
        temp[i] = DecimalHelper.ParseDecimal(modeList.q(i).ToString(), NumericValue.Q);
      }
      temp = DecimalHelper.SortDescending(temp);
      if((countMap.d() != strTvs.Length) && (temp.Length >= index)) {
        return DecimalHelper.FormatDecimal(temp[(index - 1)]);
      } else {
        return "";
      }

    }
  }
}
