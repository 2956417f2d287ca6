/*
 * Masks the middle of a text for MASK. The first start characters and the last end characters are
 * kept, and every character between them becomes the single mask character. Empty or null text or
 * mask gives null. A mask longer than one character, or a negative start or end, raises a function
 * error.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;
using System.Linq;

namespace Evdefen.CSharp.Expression.Functions
{
    class Mask : RSqlFunction
    {
        public Mask() : base("MASK", 16, 2, 4) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);
            if (IsNull(args[0]) || IsNull(args[1])) { return null; }
            string text = ValueConverter.ToString(args[0], null);
            if (StringUtil.IsNullOrEmpty(text))
            {
                return null;
            }
            string lMaskToken = ValueConverter.ToString(args[1], null);
            if (StringUtil.IsNullOrEmpty(lMaskToken))
            {
                return null;
            }
            if (lMaskToken.Length > 1)
                throw ActionManager.CreateException("Function", ActionManager.Format(
                    "The value for mask_character must be a single character"));
            int start = 0;
            if (args.Length > 2) 
            {
                start = ValueConverter.ToInt(args[2], 0);
                if (start < 0)
                    throw ActionManager.CreateException("Function", ActionManager.Format(
                        "You must provide a positive number for {0} index.", "start"));
            }
            int end = 0;
            if (args.Length > 3)
            {
                end = ValueConverter.ToInt(args[3], 0);
                if (end < 0) 
                    throw ActionManager.CreateException("Function", ActionManager.Format(
                        "You must provide a positive number for {0} index.", "end"));
            }
            // Example: "123456789" with "*", 2 and 3 gives chars = 4 and "12****789". When start
            // plus end cover the whole text, chars is below 1 and the text is returned unmasked.
            int chars = text.Length - end - start;
            if (chars < 1) {
                return text;
            }
            StringBuffer res = new StringBuffer(JavaStrings.Substring(text, 0, start));
            for (int index1 = 0; index1 < chars; ++index1)
            {
                res.Append(lMaskToken);
            }
            // With end 0 nothing follows the mask, so the text is masked to its end.
            if (end > 0) 
            {
                res.Append(JavaStrings.Substring(text, text.Length - end));
            }
            return res.ToString();
        }
    }
}
