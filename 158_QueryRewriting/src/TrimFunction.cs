/*
 * Trims characters from the start, the end or both ends of a text, as chosen by a LEADING,
 * TRAILING or BOTH keyword. With two arguments the characters are spaces; with three, the middle
 * argument lists them. Each listed character counts on its own, so trimming goes on while the next
 * character matches any of them. The text is returned as is when nothing is removed.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class TrimFunction : ScalarFunctionBase
    {
        public TrimFunction() : base("TRIM", 16, 1, 3)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            if(!AllArgumentsValid(args, true))
            {
                return null;
            }

            string text = null;
            string trimChars = " ";
            int mode = Both;
            string position = ValueConverter.pn(args[0], null);
            // The keyword is matched through StringUtil.nk; any other value throws before the text
            // is read.
            if(StringUtil.nk("LEADING", position))
            {
                mode = Leading;
            }
            else
            {
                if(StringUtil.nk("TRAILING", position))
                {
                    mode = Trailing;
                }
                else
                {
                    if(StringUtil.nk("BOTH", position))
                    {
                        mode = Both;
                    }
                    else
                    {
                        throw FunctionErrors.CreateException("Function", "Function '{0}': The first parameter is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", new object[] { GetName() });
                    }
                }
            }

            // With a single argument, text stays null and goes straight to the StringUtil.uu check
            // below.
            if(args.Length == 2)
            {
                text = ValueConverter.pn(args[1], null);
            }
            else
            {
                if(args.Length == 3)
                {
                    trimChars = ValueConverter.pn(args[1], null);
                    text = ValueConverter.pn(args[2], null);
                }
            }

            // Only a three-argument call can set trimChars to null, when the middle argument
            // converts to null.
            if(trimChars == null)
            {
                return null;
            }
            if(StringUtil.uu(text))
            {
                return text;
            }
            if(mode == Leading)
            {
                return TrimLeading(trimChars, text);
            }
            if(mode == Trailing)
            {
                return TrimTrailing(trimChars, text);
            }
            return TrimBoth(trimChars, text);
        }

        /// <summary>
        /// Moves start forward while the character at start matches a candidate, then moves end
        /// back while the character before end matches, never letting end pass start. For trimChars
        /// "xy" and text "xyxabcyx", start stops at 3 and end at 6, and those bounds go to
        /// StringSlice.s. An empty trimChars matches nothing, so the text comes back unchanged.
        /// </summary>
        private static string TrimBoth(string trimChars, string text)
        {
            char[] chars = trimChars.ToCharArray();
            int start = 0;
            int end = text.Length;
            bool flag = true;
            for(; (start < end) && flag; )
            {
                flag = false;
                int j = 0;
                char[] candidates = chars;
                while(j < candidates.Length)
                {
                    char candidate = candidates[j];
                    if(text[start] == candidate)
                    {
                        flag = true;
                        start++;
                        break;
                    }
                    j++;
                }
            }

            flag = true;
            while((end > start) && flag)
            {
                flag = false;
                int j = 0;
                char[] candidates = chars;
                while(j < candidates.Length)
                {
                    char candidate = candidates[j];
                    if(text[end - 1] == candidate)
                    {
                        flag = true;
                        end--;
                        break;
                    }
                    j++;
                }
            }
            // When neither bound moved, the original string instance is returned without slicing;
            // a text made only of trim characters ends with start equal to end.
            string ret = (start > 0) || (end < text.Length) ? StringSlice.s(text, start, end) : text;
            return ret;
        }

        /// <summary>
        /// Uses the same forward scan as TrimBoth without the backward pass, with end left at
        /// text.Length; for "  ab " with a space, only start moves, to 2.
        /// </summary>
        private static string TrimLeading(string trimChars, string text)
        {
            char[] chars = trimChars.ToCharArray();
            int start = 0;
            int end = text.Length;

            for(bool flag = true; (start < end) && flag; )
            {
                flag = false;
                int j = 0;
                char[] candidates = chars;
                while(j < candidates.Length)
                {
                    char candidate = candidates[j];
                    if(text[start] == candidate)
                    {
                        flag = true;
                        start++;
                        break;
                    }
                    j++;
                }
            }
            string ret = start > 0 ? StringSlice.s(text, start, end) : text;
            return ret;
        }

        /// <summary>
        /// Uses the same backward scan as TrimBoth with start fixed at 0; the start &lt; end
        /// condition stops it before reading past the first character when every character matches.
        /// </summary>
        private static string TrimTrailing(string trimChars, string text)
        {
            char[] chars = trimChars.ToCharArray();
            int start = 0;
            int end = text.Length;
            bool flag = true;
            while(start < end && flag)
            {
                flag = false;
                int i = 0;
                char[] candidates = chars;
                while(i < candidates.Length)
                {
                    char candidate = candidates[i];
                    if(text[end - 1] == candidate)
                    {
                        flag = true;
                        end--;
                        break;
                    }
                    i++;
                }
            }

            return end < text.Length ? StringSlice.s(text, start, end) : text;
        }

        /// <summary>
        /// These are the mode values Invoke compares; Both is the starting value of mode.
        /// </summary>
        static int Leading = 0;
        static int Trailing = 1;
        static int Both = 2;
    }
}
