/*
 * Finds a regular-expression match in the attribute value. The first parameter is the pattern, an
 * optional second picks a zero-based match, and an optional third names RegexOptions. Jh returns
 * the matched text and fz returns its rsb:info description.
 */
using System;

namespace valritec
{
    class Match : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "(pattern[, index][, option])]' desc='Searches the string represented by the attribute value for an occurrence of the regular expression supplied in the pattern parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='pattern' desc='The regular expression pattern to match.' required='true' /><input name='index'   desc='The optional numbered index of the match to return. The default is 0.' default='0'/><input name='option'   desc='The optional comma-separated list of regular expression options. Some of the commonly used options are IgnoreCase, Multiline, Singleline, and IgnorePatternWhitespace.' default='' /><output                     desc='The result of the regular expression match.'/></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            // The pattern is required, so an empty parameter array makes Jh throw Amy.
            if (parameters.Length < 1)
                throw new Amy(Any.Ql(this), "You must set at least one parameter.");
            // When Any.Rx(value) is true, the value comes back unchanged and no regex runs.
            if (!Any.Rx(value))
            {
                if (Any.Rx(parameters[0]))
                {
                    return "";
                }
                // -1 marks that no index was given and sends the call down the single-match path.
                // An explicit "0" reaches the same first match through Matches.
                int index = -1;
                if (parameters.Length > 1)
                {
                    index = Any.kw(parameters[1], 0);
                }

                var options = System.Text.RegularExpressions.RegexOptions.None;
                if (parameters.Length > 2)
                {
                    // Options are found by substring in the lowercased text, so any separator and
                    // any casing work. For example, "IgnoreCase, Multiline" sets both, and unknown
                    // words are ignored.
                    var options_list = parameters[2].ToLower();
                    if (options_list.IndexOf("singleline") >= 0)
                    {
                        options |= System.Text.RegularExpressions.RegexOptions.Singleline;
                    }
                    if (options_list.IndexOf("multiline") >= 0)
                    {
                        options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                    }
                    if (options_list.IndexOf("ignorecase") >= 0)
                    {
                        options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
                    }
                    if (options_list.IndexOf("ignorepatternwhitespace") >= 0)
                    {
                        options |= System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace;
                    }
                }


                // An explicit negative index such as "-2" also lands here and yields the first
                // match; it does not count from the end.
                if (index < 0)
                {
                    var m = System.Text.RegularExpressions.Regex.Match(value, parameters[0], options);
                    // With no match, Regex.Match gives an unsuccessful Match whose Value is an
                    // empty string.
                    return m.Value;
                }
                else
                {
                    var regex = new System.Text.RegularExpressions.Regex(parameters[0], options);
                    var matches = regex.Matches(value);
                    // Example: with two matches, index 2 returns an empty string. Index 1 returns
                    // the second match's whole text, not a capture group.
                    if (index >= matches.Count)
                    {
                        return "";
                    }
                    return matches[index].Value;
                }
            }
            else return value;
        }
    }
}
