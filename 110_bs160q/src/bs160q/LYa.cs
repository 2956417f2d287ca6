/*
 * Returns a regular-expression match from the attribute value. The pattern is required, an
 * optional second parameter picks which match to return, and an optional third lists option names.
 */
using System;
using System.Text.RegularExpressions;

namespace bs160q {
	internal class LYa : LBc, Ze {
		public string fx() {
			string tq = "<rsb:info title='[rss:attr | " + LBL.gV(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='pattern' desc='The regular expression pattern to match.' required='true' /><input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/><input name='option'   desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' /><output                     desc='The result of the regular expression match.'/></rsb:info>";
			return tq;
		}
		public override string sQ(string val, string[] pc) {
			if (pc.Length < 1)
				throw new Lva(LBL.gV(this), "You must set at least one parameter.");
			string rtf;
			// When LBL.BH(val) holds, the value is returned as it came; when LBL.BH holds for the
			// pattern, empty text is returned.
			if (LBL.BH(val))
				rtf = val;
			else if (LBL.BH(pc[0]))
				rtf = "";
			else {
				int index = -1;
				if (pc.Length > 1)
					index = LBL.w(pc[1], 0);
				RegexOptions opts = RegexOptions.None;
				if (pc.Length > 2) {
					// Options are found by a lower-cased substring search, so "IgnoreCase,
					// Multiline" sets both flags and unknown names are ignored.
					string options = pc[2].ToLower();
					if (options.IndexOf("singleline") >= 0)
						opts |= RegexOptions.Singleline;
					if (options.IndexOf("multiline") >= 0)
						opts |= RegexOptions.Multiline;
					if (options.IndexOf("ignorecase") >= 0)
						opts |= RegexOptions.IgnoreCase;
					if (options.IndexOf("ignorepatternwhitespace") >= 0)
						opts |= RegexOptions.IgnorePatternWhitespace;
				}
				// With no index parameter, or a negative one, Regex.Match returns the first match,
				// or empty text when nothing matches.
				if (index < 0) {
					rtf = Regex.Match(val, pc[0], opts).Value;
				} else {
					Regex regex = new Regex(pc[0], opts);
					// Example: val "a1b22", pattern "\d+" and index 1 give "22", while index 2 is
					// past Count and gives empty text.
					MatchCollection matches = regex.Matches(val);
					if (index >= matches.Count)
						rtf = "";
					else
						rtf = matches[index].Value;
				}
			}
			return rtf;
		}
	}
}
