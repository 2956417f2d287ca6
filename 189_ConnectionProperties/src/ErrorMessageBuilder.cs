/*
 * Collects error details from values reported along a path and turns them into a
 * ProviderException. BeginMessage starts a capture at the first path that fits pathPrefix.
 * EndMessage then passes each non-null value inside that capture to ProcessValue until the
 * starting path ends again. ProcessValue checks each value against the configured rules and sorts
 * it into found names, titles and descriptions by matching the path against key lists and alias
 * patterns. BuildMessage returns the matched rule if there is one, and otherwise builds a message
 * from the collected descriptions.
 */
using System;

namespace ConnectionProperties
{
    internal class ErrorMessageBuilder : ErrorBuilderBase
    {
        /// <summary>
        /// Error code used when no name was collected.
        /// </summary>
        protected internal static readonly String DefaultErrorCode = "500";

        private ConfigRule matchedRule;

        private bool capturing;

        private bool keepFormatting;

        private string pathPrefix;

        private string capturePath;

        private readonly ValueList<string> foundNames;

        private readonly ValueList<string> foundTitles;

        private readonly ValueList<string> foundDescriptions;

        protected internal ValueList<string> titles;

        protected internal ValueList<string> names;

        protected internal ValueList<string> descriptions;

        protected internal ValueList<string> titleAliases;

        protected internal ValueList<string> nameAliases;

        protected internal ValueList<string> descriptionAliases;

        protected internal ValueList<string> ruleKeys;

        protected internal ValueList<ConfigRule> rules;

        public virtual ProviderException BuildMessage()
        {
            ProviderException result;
            // A matched rule takes precedence over anything collected.
            if (null != matchedRule)
            {
                return matchedRule;
            }
            result = null;
            // With no collected description nothing is built, and null is returned.
            if (0 < foundDescriptions.G())
            {
                String code = DefaultErrorCode;
                SqlBuilder message = new SqlBuilder();
                if (0 < foundNames.G())
                {
                    code = foundNames.C(0);
                    // Names and descriptions are paired by position up to the shorter list. For
                    // example, names [A, B] and descriptions [x, y., z] give "[A] x. [B] y. " with
                    // code A, and z is not used.
                    int count = System.Math.Min(foundDescriptions.G(), foundNames.G());
                    for (int i = 0; i < count; i++)
                    {
                        String name = foundNames.C(i);
                        String text = foundDescriptions.C(i);
                        message.Av("[").Av(name).Av("] ").Av(text).Av(text.EndsWith(".") ? " " : ". ");
                    }
                }
                else
                {
                    foreach (string text in foundDescriptions)
                    {
                        message.Av(text).Av(text.EndsWith(".") ? " " : ". ");
                    }
                }
                // If the code matches any collected title under StringUtil2.gM, no exception is
                // built and null is returned.
                foreach (string title in foundTitles)
                {
                    if (StringUtil2.gM(code, title))
                    {
                        return null;
                    }
                }
                result = new ProviderException(code, message.ToString());
            }
            return result;
        }

        public void BeginMessage(SqlBuilder path)
        {
            String current = path.ToString();
            // A capture starts only when none is running and either no prefix is set or the path
            // starts with the prefix; a begin inside a running capture does not change
            // capturePath.
            if (!(capturing || (null != pathPrefix && !current.StartsWith(pathPrefix))))
            {
                capturing = true;
                capturePath = current;
            }
        }

        public void EndMessage(SqlBuilder path, String value)
        {
            if (capturing)
            {
                String current = path.ToString();
                if (null != value)
                {
                    ProcessValue(current, value);
                }
                // The capture ends when the path that started it ends, so values on deeper paths
                // are processed before that.
                if (current.Equals(capturePath))
                {
                    capturing = false;
                }
            }
        }

        private void ProcessValue(String key, String value)
        {
            if (null != ruleKeys && ruleKeys.Contains(key))
            {
                // Visits each position of key in ruleKeys, using the same index into rules, and
                // stops at the first rule that fits: when StringUtil2.gM matches rule.e() with
                // "CONTAINS", the value must contain rule.F(), and otherwise it must equal
                // rule.F().
                for (int index = ruleKeys.IndexOf(key); index < ruleKeys.G() && index != -1; index = ruleKeys.IndexOf(key, index + 1))
                {
                    ConfigRule rule = rules.C(index);
                    if (StringUtil2.gM(rule.e(), "CONTAINS"))
                    {
                        if (value.Contains(rule.F()))
                        {
                            matchedRule = new ConfigRule("", value);
                            matchedRule.N(rule);
                            break;
                        }
                    }
                    else
                    {
                        if (value.Equals(rule.F()))
                        {
                            matchedRule = new ConfigRule("", value);
                            matchedRule.N(rule);
                            break;
                        }
                    }
                }
            }
            // Empty values are still checked against the rules but are never collected.
            if (0 < value.Length)
            {
                // The three checks are independent, so one path can count as a name, a title and a
                // description at once; keepFormatting chooses between StringUtil2.Ad and
                // StringUtil2.AL for the stored text.
                if (false == StringUtil2.Ak(FindKey(key, names, this.nameAliases)))
                {
                    if (keepFormatting)
                    {
                        foundNames.Add(StringUtil2.Ad(value));
                    }
                    else
                    {
                        foundNames.Add(StringUtil2.AL(value));
                    }
                }
                if (false == StringUtil2.Ak(FindKey(key, titles, titleAliases)))
                {
                    if (keepFormatting)
                    {
                        foundTitles.Add(StringUtil2.Ad(value));
                    }
                    else
                    {
                        foundTitles.Add(StringUtil2.AL(value));
                    }
                }
                if (false == StringUtil2.Ak(FindKey(key, descriptions, descriptionAliases)))
                {
                    if (keepFormatting)
                    {
                        foundDescriptions.Add(StringUtil2.Ad(value));
                    }
                    else
                    {
                        foundDescriptions.Add(StringUtil2.AL(value));
                    }
                }
            }
        }

        private static String FindKey(String key, ValueList<string> exactKeys, ValueList<string> patterns)
        {
            // Exact keys are tried before patterns and the first hit wins; null means the path
            // fits neither list.
            foreach (string candidate in exactKeys)
            {
                if (StringUtil2.gM(candidate, key))
                {
                    return candidate;
                }
            }
            foreach (string pattern in patterns)
            {
                if (StringUtil2.Qo(pattern, key))
                {
                    return pattern;
                }
            }
            return null;
        }
    }
}
