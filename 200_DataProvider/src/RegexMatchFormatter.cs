/*
 * Searches the attribute value with a .NET regular expression and returns either the first match
 * or the match at a chosen position, optionally reduced to one capture group or to all groups. wD
 * reads up to four positional arguments in the order pattern, index, options, group, and getMatch
 * turns the selected Match into the returned text.
 */
using System;
using System.Text.RegularExpressions;
using DataProvider;
namespace DataProvider {
class RegexMatchFormatter : AttributeFormatterBase, IPathResolver {
public string GetRootName() {
  string schema = @"<rsb:info title='[rss:attr | " + StringUtil.xf(this) + @"(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='pattern' desc='The regular expression pattern to match.' required='true' /><input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/><input name='option'  desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' /><input name='group'   desc='The named group of the match to return.  Only valid if a name is provided in the regex.  Setting this value to \'all\' will return a comma-seperated list of all group matches in the specified index.' /><output                     desc='The result of the regular expression match.'/></rsb:info>";
  return schema;
}
public override string wD(string value, string[] values) {
	if (values.Length < 1) {
		throw new DetailedException(StringUtil.xf(this), "You must set at least one parameter.");
	}
	// Values that StringUtil.vO accepts are returned as they are, before the pattern is looked at.
	if (StringUtil.vO(value)) {
		return value;
	}
	if (StringUtil.vO(values[0])) {
		return "";
	}
	// -1 marks an absent index. Any negative index, given or defaulted, uses Regex.Match and its
	// first match, while 0 and above go through Matches.
	int iIndex = -1;
	if (values.Length > 1) {
		iIndex = StringUtil.tk(values[1], 0);
	}
	RegexOptions eOptions = RegexOptions.None;
	if (values.Length > 2) {
		// Flags are found by substring search in the lower-cased text, so any separator works and
		// "IgnoreCase|Multiline" sets both.
		string strOptions = values[2].ToLower();
		if (strOptions.IndexOf("singleline") >= 0) {
			eOptions |= RegexOptions.Singleline;
		}
		if (strOptions.IndexOf("multiline") >= 0) {
			eOptions |= RegexOptions.Multiline;
		}
		if (strOptions.IndexOf("ignorecase") >= 0) {
			eOptions |= RegexOptions.IgnoreCase;
		}
		if (strOptions.IndexOf("ignorepatternwhitespace") >= 0) {
			eOptions |= RegexOptions.IgnorePatternWhitespace;
		}
	}
	string strGroup = null;
	if (values.Length > 3) {
		strGroup = values[3];
	}
	if (iIndex < 0) {
		return getMatch(Regex.Match(value, values[0], eOptions), strGroup);
	} else {
		Regex objMatcher = new Regex(values[0], eOptions);
		MatchCollection objMatches = objMatcher.Matches(value);
		// An index past the last match gives an empty string rather than an exception.
		if (iIndex >= objMatches.Count) {
			return "";
		} else {
			return getMatch(objMatches[iIndex], strGroup);
		}
	}
}
private string getMatch(Match m, String strGroup) {
	if (StringUtil.vO(strGroup)) {
		return m.Value;
	} else {
		if (StringUtil.tN(strGroup, "all")) {
			// For "all", group values are passed to NM in order from group 0, the whole match,
			// with a comma passed between neighbours.
			int numbOfMatchedGroups = m.Groups.Count;
			SqlBuilder returnString = new SqlBuilder();
			for (int i = 0; i < numbOfMatchedGroups; i++) {
				returnString.NM(m.Groups[i].Value);
				if (i < numbOfMatchedGroups - 1) {
					returnString.NM(',');
				}
			}
			return returnString.ToString();
		} else {
			// Group text that StringUtil.xR accepts is parsed to a group number. Anything else is
			// used as a group name.
			if (StringUtil.xR(strGroup)) {
				int iGroup = StringUtil.tk(strGroup, 0);
				return m.Groups[iGroup].Value;
			}
			return m.Groups[strGroup].Value;
		}
	}
}
}
}
