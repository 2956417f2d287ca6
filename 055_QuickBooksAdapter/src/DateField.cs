/*
 * Date field that accepts month/day/year input, rewrites it to YYYY-MM-DD and rejects anything
 * that does not then have that exact ten-character shape. SetLimitedValue drives the flow: it
 * trims the text, converts it through ConvertToIsoDate and NormalizeDate, then checks the digit
 * and dash positions. No length limit from the string base applies, because maxLength is zeroed
 * and this override does not read it.
 */
namespace QuickBooksAdapter
{
    using System;
    internal sealed class DateField : StringField
    {
        internal DateField()
        {
            base.originalValue = "";
        }

        internal DateField(object owner, string initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, initialValue, name, tagName, access, kind, flags)
        {
            this.maxLength = 0;
        }

        /// <summary>
        /// Pads a one-digit month or day with a leading zero and puts "20" before a two-digit year.
        /// For "3/7/24" the separators sit at 1 and 3, which gives month "03", day "07" and year
        /// "2024", so the result is "2024-03-07". Text with fewer than two separators is returned
        /// unchanged.
        /// </summary>
        private string NormalizeDate(string text, char separator)
        {
            string year = "";
            string month = "";
            string day = "";
            int first = text.IndexOf(separator);
            int second = text.IndexOf(separator, first + 1);
            if (second == -1)
            {
                return text;
            }
            if (first == 1)
            {
                month = "0";
            }
            month = month + StringUtil.Substring(text, 0, first);
            if ((second - first) == 2)
            {
                day = "0";
            }
            day = day + StringUtil.Substring(text, first + 1, second);
            if ((text.Length - second) == 3)
            {
                year = "20";
            }
            year = year + StringUtil.SubstringFrom(text, second + 1);
            return (year + "-" + month + "-" + day);
        }

        /// <summary>
        /// A slash anywhere selects slash splitting. A dash only counts at index 1 or 2, so an ISO
        /// date such as "2024-03-07", whose first dash is at index 4, passes through untouched.
        /// </summary>
        private string ConvertToIsoDate(string text)
        {
            if (text.IndexOf('/') != -1)
            {
                return this.NormalizeDate(text, '/');
            }
            if ((text.IndexOf('-') < 3) && (text.IndexOf('-') > -1))
            {
                return this.NormalizeDate(text, '-');
            }
            return text;
        }

        internal override void SetLimitedValue(string text)
        {
            if (text == null)
            {
                throw new RequestException(0x67, "Bad date format. Dates may be YYYY-MM-DD.");
            }
            // Text equal to the original value skips conversion and validation, so the starting
            // value can be stored back unchecked.
            if (!text.Equals(base.originalValue))
            {
                text = text.Trim();
                text = this.ConvertToIsoDate(text);
                bool valid = true;
                if (text.Length != 10)
                {
                    valid = false;
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if ((text[i] < '0') || (text[i] > '9'))
                        {
                            valid = false;
                        }
                    }
                    for (int j = 5; j < 7; j++)
                    {
                        if ((text[j] < '0') || (text[j] > '9'))
                        {
                            valid = false;
                        }
                    }
                    for (int k = 8; k < 10; k++)
                    {
                        if ((text[k] < '0') || (text[k] > '9'))
                        {
                            valid = false;
                        }
                    }
                    if (text[4] != '-')
                    {
                        valid = false;
                    }
                    if (text[7] != '-')
                    {
                        valid = false;
                    }
                }
                // Only the digit and dash positions are checked, not month or day ranges. Invalid
                // input throws before the stored value is replaced.
                if (!valid)
                {
                    throw new RequestException(0x67, "Bad date format " + text + ". Dates may be YYYY-MM-DD.");
                }
            }
            base.value = text;
        }
    }
}
