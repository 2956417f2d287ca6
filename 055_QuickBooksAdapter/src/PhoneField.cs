/*
 * Phone field whose ParseValue stores incoming text as-is, while SetLimitedValue, used for caller
 * input, may check the shape. When IsLenient() or the session's CheckVersion("6.0") returns true,
 * the trimmed text is stored with no check.
 */
namespace QuickBooksAdapter
{
    using System;
    internal sealed class PhoneField : StringField
    {
        internal PhoneField(object owner, string initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, initialValue, name, tagName, access, kind, flags)
        {
            this.maxLength = 0;
        }

        internal override void ParseValue(string text)
        {
            base.value = text;
        }

        internal override void SetLimitedValue(string text)
        {
            if (text == null)
            {
                throw new RequestException(0x66);
            }
            if (this.IsLenient())
            {
                base.value = text.Trim();
            }
            else if (this.GetSession().CheckVersion("6.0"))
            {
                base.value = text.Trim();
            }
            else
            {
                // Text equal to the original value skips the checks. Otherwise the trimmed text
                // must be ten characters with a dash at index 2 and digits elsewhere, or eleven
                // characters with dashes at indexes 3 and 6 and digits elsewhere. Anything shorter
                // than ten fails at once. Every failure raises code 0x66, and on success the
                // untrimmed text is what gets stored.
                if (!text.Equals(base.originalValue))
                {
                    bool valid = true;
                    string trimmed = text.Trim();
                    if (trimmed.Length < 10)
                    {
                        throw new RequestException(0x66);
                    }
                    if (trimmed.Length != 10)
                    {
                        valid = false;
                    }
                    else
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            if (i == 2)
                            {
                                valid = valid && (trimmed[2] == '-');
                            }
                            else
                            {
                                valid = valid && ((trimmed[i] >= '0') && (trimmed[i] <= '9'));
                            }
                        }
                    }
                    if (!valid && (trimmed.Length == 11))
                    {
                        valid = true;
                        for (int j = 0; j < 11; j++)
                        {
                            if ((j == 3) || (j == 6))
                            {
                                valid = valid && (trimmed[j] == '-');
                            }
                            else
                            {
                                valid = valid && ((trimmed[j] >= '0') && (trimmed[j] <= '9'));
                            }
                        }
                    }
                    if (!valid)
                    {
                        throw new RequestException(0x66);
                    }
                }
                base.value = text;
            }
        }
    }
}
