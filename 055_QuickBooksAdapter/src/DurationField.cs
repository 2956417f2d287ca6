/*
 * Stores a time span as a signed count of minutes in the inherited int value, with isSet telling
 * an empty field apart from a zero span. Values arrive through ParseValue as a plain minute count
 * or a "PT#H#M" string, or through ParseColonFormat and ParseDecimalHours as "h:mm" or decimal
 * hours. GetRawValue writes the ISO 8601 form for XML, and GetValue gives the "h:mm" form to
 * callers.
 */
namespace QuickBooksAdapter
{
    using System;
    internal sealed class DurationField : IntField
    {
        internal bool isSet = false;

        internal DurationField()
        {
        }

        internal DurationField(object owner, int initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, initialValue, name, tagName, access, kind, flags)
        {
            this.isSet = false;
        }

        internal override void ParseValue(string text)
        {
            if (text.Equals(""))
            {
                this.isSet = false;
                base.value = 0;
            }
            else
            {
                // A plain integer is stored as minutes and marks the field as set.
                if (int.TryParse(text, out base.value))
                {
                    this.isSet = true;
                    return;
                }
                // The failed TryParse has already set the value to 0. The sign comes from a
                // leading '-', hours lie between T and H, and minutes lie between H and M. For
                // "-PT1H15M", T=2, H=4 and M=7, which gives hours "1", minutes "15" and a value of
                // -75. Without H, minutes are read from after T up to M, so "PT45M" gives 45.
                // Without T, reading starts at index 2.
                try
                {
                    text = text.Trim();
                    int hours = 0;
                    int minutes = 0;
                    int sign = (text[0] != '-') ? 1 : -1;
                    int hoursIndex = text.IndexOf("H");
                    int minutesIndex = text.IndexOf("M");
                    int timeIndex = text.IndexOf("T");
                    if (timeIndex == -1)
                    {
                        timeIndex = 1;
                    }
                    if (hoursIndex != -1)
                    {
                        hours = int.Parse(StringUtil.Substring(text, timeIndex + 1, hoursIndex));
                        if (minutesIndex != -1)
                        {
                            minutes = int.Parse(StringUtil.Substring(text, hoursIndex + 1, minutesIndex));
                        }
                    }
                    else
                    {
                        minutes = int.Parse(StringUtil.Substring(text, timeIndex + 1, minutesIndex));
                    }
                    base.value = ((60 * hours) + minutes) * sign;
                    this.isSet = true;
                }
                catch (Exception)
                {
                    // Any parse or index failure zeroes the value and reports code 0x6e, while
                    // isSet keeps its earlier state.
                    base.value = 0;
                    throw new RequestException(0x6e, "Invalid time interval representation " + text + ".");
                }
            }
        }

        /// <summary>
        /// Integer division truncates toward zero, so Abs gives whole hours for negatives as well.
        /// A value of -75 gives hours 1, minutes 15 and "-PT1H15M". An unset field writes "PT0H0M".
        /// </summary>
        internal override string GetRawValue()
        {
            int hours = Math.Abs(base.value / 60);
            int minutes = Math.Abs(base.value) - (60 * hours);
            return (((base.value >= 0) ? "" : "-") + "PT" + hours + "H" + minutes + "M");
        }

        internal override string ToXmlElement() => 
            ("<" + this.GetTagName() + ">" + this.GetRawValue() + "</" + this.GetTagName() + ">");

        /// <summary>
        /// An unset field returns "" rather than "0:00". Minutes are zero-padded, so 65 gives
        /// "1:05" and -75 gives "-1:15".
        /// </summary>
        internal string GetValue()
        {
            if (!this.isSet)
            {
                return "";
            }
            int hours = Math.Abs(base.value / 60);
            int minutes = Math.Abs(base.value) - (60 * hours);
            return (((base.value >= 0) ? "" : "-") + hours + ":" + ((minutes >= 10) ? "" : "0") + minutes);
        }

        /// <summary>
        /// Blank text is unset, while "0" is a set zero. Text with a decimal point goes to
        /// ParseDecimalHours; otherwise a colon is required, so "2:30" gives 150 and "-1:05" gives
        /// -65.
        /// </summary>
        internal void ParseColonFormat(string text)
        {
            text = text.Trim();
            if (text.Length == 0)
            {
                base.value = 0;
                this.isSet = false;
            }
            else if (text.Equals("0"))
            {
                base.value = 0;
                this.isSet = true;
            }
            else if (text.IndexOf('.') != -1)
            {
                this.ParseDecimalHours(text);
            }
            else
            {
                int hours = 0;
                int minutes = 0;
                int sign = 1;
                if (text[0] == '-')
                {
                    sign = -1;
                    text = StringUtil.SubstringFrom(text, 1);
                }
                int colonIndex = text.IndexOf(':');
                if (colonIndex == -1)
                {
                    throw new RequestException(0x6e, "This property must be in the format hours:minutes. The colon is required.");
                }
                hours = int.Parse(StringUtil.Substring(text, 0, colonIndex));
                if ((colonIndex + 1) < text.Length)
                {
                    minutes = int.Parse(StringUtil.SubstringFrom(text, colonIndex + 1));
                }
                else
                {
                    hours = int.Parse(text);
                }
                base.value = ((60 * hours) + minutes) * sign;
                this.isSet = true;
            }
        }

        /// <summary>
        /// The digits after the point become a share of an hour, rounded half-up to the nearest
        /// minute. "1.5" gives 60 plus 0.5 × 60, which is 90. "0.333" gives 19.98 minutes, which
        /// rounds to 20.
        /// </summary>
        internal void ParseDecimalHours(string text)
        {
            text = text.Trim();
            int hours = 0;
            double fraction = 0.0;
            int sign = 1;
            if (text[0] == '-')
            {
                sign = -1;
                text = StringUtil.SubstringFrom(text, 1);
            }
            int pointIndex = text.IndexOf('.');
            if (pointIndex == -1)
            {
                hours = int.Parse(text);
            }
            else
            {
                hours = int.Parse(StringUtil.Substring(text, 0, pointIndex));
                string digits = StringUtil.SubstringFrom(text, pointIndex + 1);
                fraction = int.Parse(digits) / Math.Pow(10.0, digits.Length);
            }
            while (fraction >= 1.0)
            {
                fraction /= 10.0;
            }
            fraction *= 60.0;
            double remainder = fraction - ((int) fraction);
            if (remainder >= 0.5)
            {
                fraction += 1.0;
            }
            base.value = ((hours * 60) + ((int) fraction)) * sign;
            this.isSet = true;
        }

        /// <summary>
        /// Any parsed value counts as modified, zero included; only an empty parse clears it.
        /// </summary>
        internal override bool IsModified() => 
            this.isSet;
    }
}
