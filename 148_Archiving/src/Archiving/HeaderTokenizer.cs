/*
 * Splits a comma- or semicolon-separated list of entries, each either a bare value or a name
 * followed by a value in angle brackets, and uses the result to rebuild part of an ObjectList of
 * AttributeItem2. MoveNextToken is called repeatedly, and each true return leaves one entry's name
 * and value readable through the getters. The state and position fields persist between calls.
 */
namespace Archiving
{
    using System;

    internal sealed class HeaderTokenizer
    {
        public static void ReplaceEntries(ObjectList c, string d, int f)
        {
            for (int i = c.Count - 1; i >= 0; i--)
            {
                // Every existing item tagged f is removed first, scanning backwards so that
                // RemoveAt does not shift unvisited indexes. Parsed entries are then appended with
                // the same tag and an empty third argument.
                if (((AttributeItem2) c[i]).dWR() == f)
                {
                    c.RemoveAt(i);
                }
            }
            HeaderTokenizer tokenizer = new HeaderTokenizer(d);
            while (tokenizer.MoveNextToken())
            {
                c.Add(new AttributeItem2(tokenizer.GetCurrentName(), tokenizer.GetCurrentValue(), "", f));
            }
        }

        public static string JoinEntryNames(ObjectList c, int d)
        {
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < c.Count; i++)
            {
                AttributeItem2 item = (AttributeItem2) c[i];
                // Only items whose dWR() equals d are joined, separated by ", ".
                if (item.dWR() == d)
                {
                    if (builder.f() != 0)
                    {
                        builder.dCh(", ");
                    }
                    builder.dCh(item.dWT());
                }
            }
            return builder.K();
        }

        /// <summary>
        /// State 0 skips separators before an entry, state 1 reads a name or a bare value, and
        /// state 2 reads a value after '&lt;'.
        /// </summary>
        private int state = 0;
        private int position = 0;
        private int length = 0;
        private char[] chars = null;
        private string currentValue = "";
        private string currentName = "";
        internal HeaderTokenizer(string c)
        {
            this.chars = c.ToCharArray();
            this.length = this.chars.Length;
        }

        public bool MoveNextToken()
        {
            // Once the whole string has been used, further calls return false; an empty string
            // returns false at once.
            if (this.position == this.length)
            {
                return false;
            }
            // Example: for "\"Name\" <v1>, v2" the first call yields name Name and value v1, the
            // second yields an empty name and value v2, and the third returns false.
            this.currentName = this.currentValue = "";
            int num = this.position;
            int num2 = this.position;
            bool flag = false;
            while (this.position < this.length)
            {
                char ch = this.chars[this.position++];
                // Whitespace never moves num2, so whitespace at the end of a name or value is left
                // out of it.
                if (char.IsWhiteSpace(ch))
                {
                    continue;
                }
                if (this.state == 0)
                {
                    if ((ch == ',') || (ch == ';'))
                    {
                        continue;
                    }
                    num = this.position - 1;
                    this.state = 1;
                }
                if (this.state == 1)
                {
                    // A '<' outside quotes after some text turns that text into the name, with one
                    // double quote stripped from each end, and starts the value at the '<'.
                    if ((ch == '<') && (num2 > num) && !flag)
                    {
                        if (this.chars[num] == '"')
                        {
                            num++;
                        }
                        if (this.chars[num2 - 1] == '"')
                        {
                            num2--;
                        }
                        this.currentName = new string(this.chars, num, num2 - num);
                        num = this.position - 1;
                        this.state = 2;
                    }
                    else
                    {
                        if (ch == '"')
                        {
                            flag = !flag;
                        }
                        // A comma inside quotes does not end the entry, but a semicolon always
                        // does.
                        if ((!flag && (ch == ',')) || (ch == ';'))
                        {
                            if (this.chars[num] == '<')
                            {
                                num++;
                            }
                            if (this.chars[num2 - 1] == '>')
                            {
                                num2--;
                            }
                            this.currentValue = new string(this.chars, num, num2 - num);
                            this.state = 0;
                            return true;
                        }
                        // Inside quotes a backslash skips the following character, so an escaped
                        // quote does not toggle flag.
                        if (((ch == '\\') && flag) && (this.position < this.length))
                        {
                            this.position++;
                        }
                    }
                    num2 = this.position;
                }
                else if (this.state == 2)
                {
                    if ((ch == ',') || (ch == ';'))
                    {
                        // One '<' and one '>' are stripped from the ends of the value.
                        if (this.chars[num] == '<')
                        {
                            num++;
                        }
                        if (this.chars[num2 - 1] == '>')
                        {
                            num2--;
                        }
                        this.currentValue = new string(this.chars, num, num2 - num);
                        this.state = 0;
                        return true;
                    }
                    num2 = this.position;
                }
            }
            // The last entry has no trailing separator, so it ends here. If only separators and
            // whitespace were left, num equals num2 and false is returned.
            if (num != num2)
            {
                if (this.chars[num] == '<')
                {
                    num++;
                }
                if (this.chars[num2 - 1] == '>')
                {
                    num2--;
                }
                this.currentValue = new string(this.chars, num, num2 - num);
            }
            return (num != num2);
        }

        public string GetCurrentValue()
        {
            return this.currentValue;
        }

        public string GetCurrentName()
        {
            return this.currentName;
        }
    }
}
