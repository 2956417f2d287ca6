/*
 * Builds a help screen for command-line options and writes it to the console. The public PrintHelp
 * passes the default width through overloads that render into one HelpWriter in a fixed order:
 * header, option table, footer. PrintOptions makes two passes over the options sorted by
 * OptionComparator: the first builds each option's prefix text and records the widest, the second
 * pads each prefix to that width, adds the description and wraps it so continuation lines indent
 * under the description column. FindWrapPos chooses each break point, RenderWrappedText applies
 * them, and Rtrim and CreatePadding handle spacing.
 */
using System;
using System.Collections;

namespace rno150J
{
    internal sealed class HelpFormatter
    {
        /// <summary>
        /// Target line width in columns; lines are broken at spaces so most stay within it, and
        /// only a single word longer than the line exceeds it.
        /// </summary>
        public int DefaultWidth = 100;
        /// <summary>
        /// Spaces placed before every option prefix.
        /// </summary>
        public int DefaultLeftPad = 1;
        /// <summary>
        /// Spaces between the padded prefix column and the description; it also adds to the indent
        /// of continuation lines.
        /// </summary>
        public int DefaultDescPad = 3;
        public string DefaultNewLine = Environment.NewLine;
        /// <summary>
        /// Both prefixes are strings, so changing their length shifts every column computed from
        /// the prefix widths.
        /// </summary>
        public string DefaultOptPrefix = "-";
        public string DefaultLongOptPrefix = "--";
        /// <summary>
        /// One shared comparator instance used to sort options on every PrintOptions call.
        /// </summary>
        private IComparer optionComparator = new OptionComparator();

        /// <summary>
        /// Prints a header and the options at DefaultWidth with an empty footer.
        /// </summary>
        public void PrintHelp(string header, pUp options)
        {
            PrintHelp(DefaultWidth, header, options, "");
        }


        /// <summary>
        /// Renders everything into a fresh in-memory HelpWriter first, then sends the whole text to
        /// the console in a single Console.Write.
        /// </summary>
        private void PrintHelp(int width, string header, pUp options, string footer)
        {
            HelpWriter writer = new HelpWriter();
            PrintHelp(writer, width, header, options, DefaultLeftPad, DefaultDescPad, footer);
            Console.Write(writer.ToString());
            writer.Flush();

        }

        /// <summary>
        /// The header and footer are each printed only when XUG.DB returns false for them; the
        /// option table is printed in every case.
        /// </summary>
        private void PrintHelp(HelpWriter writer, int width, string header, pUp options,
                              int leftPad, int descPad, string footer)
        {

            bool isEmpty = XUG.DB(header);
            if (!isEmpty)
            {
                PrintWrapped(writer, width, header);
            }
            PrintOptions(writer, width, options, leftPad, descPad);
            isEmpty = XUG.DB(footer);
            if (!isEmpty)
            {
                PrintWrapped(writer, width, footer);
            }
        }

        /**
         * Renders the specified options into the writer.
         *
         * @param writer The writer to place the rendered options into.
         * @param width The number of characters to display per line
         * @param options The command line options
         * @param leftPad The number of characters of padding to be prefixed
         * to each line
         * @param descPad The number of characters of padding to be prefixed
         * to each description line
         */
        private void PrintOptions(HelpWriter writer, int width, pUp options,
                                     int leftPad, int descPad)
        {
            // Collects every rendered option line; it is written to the writer only once, after
            // the second pass.
            XOW buffer = new XOW();
            string leftPadding = CreatePadding(leftPad);
            string descPadding = CreatePadding(descPad);
            // Largest prefix measure seen in the first pass; every prefix is padded up to it so
            // descriptions line up.
            int max = 0;

            XOW optionBuffer;
            XAZ prefixList = new XAZ();
            // Sorting first fixes the order for both passes, so the prefix at position i in
            // prefixList belongs to the option at position i.
            XFW <pUX> optionList = options.G();
            optionList.Sort(this.optionComparator);
            pUX option;
            bool flag;
            foreach (pUX item in optionList)
            {
                option = item;

                optionBuffer = new XOW(8);
                // With no w() value the prefix is leftPadding, three spaces, the long prefix and
                // r(); with leftPadding " " and r() "verbose" that gives "    --verbose".
                flag = !(option.w() == null);
                if (!flag)
                {
                    optionBuffer.CB(leftPadding).CB("   " + DefaultLongOptPrefix).CB(option.r());
                }
                else
                {
                    // A w() value gives "-" plus w(); when A() is true ",--" plus r() follows, so
                    // w() "v" and r() "verbose" give " -v,--verbose".
                    optionBuffer.CB(leftPadding).CB(DefaultOptPrefix).CB(option.w());
                    flag = !option.A();
                    if (!flag)
                    {
                        optionBuffer.CB(',').CB(DefaultLongOptPrefix).CB(option.r());
                    }
                }

                // When m() is true, K() decides between " <" + X() + ">" and a single trailing
                // space; when m() is false nothing is added.
                flag = !option.m();
                if (!flag)
                {
                    flag = !option.K();
                    if (!flag)
                    {
                        optionBuffer.CB(" <").CB(option.X()).CB(">");
                    }
                    else
                    {
                        optionBuffer.CB(' ');
                    }
                }

                // The builder object itself is stored, and the second pass turns it back into text
                // with ToString.
                prefixList.Add(optionBuffer);

                // j() serves as the prefix length here and in the padding step below.
                max = optionBuffer.j() > max ? optionBuffer.j() : max;
            }

            int index = 0;
            int nextLineTabStop;

            foreach (pUX item in optionList)
            {
                option = item;

                // index advances once per option, in step with the loop, so it stays aligned with
                // the first pass.
                optionBuffer = new XOW(prefixList.K( index++ ).ToString());
                // Pads shorter prefixes with spaces up to max; for example max 14 and a prefix
                // measuring 10 get 4 spaces.
                flag = optionBuffer.j() >= max;
                if (!flag) {
                    optionBuffer.CB(CreatePadding(max - optionBuffer.j()));
                }

                optionBuffer.CB(descPadding);
                // Continuation lines start at the description column: with max 14 and descPad 3
                // they are indented 17 spaces.
                nextLineTabStop = max + descPad;
                // An option whose u() is null gets no description, only its padded prefix, whose
                // trailing spaces Rtrim removes during wrapping.
                flag = option.u() == null;
                if (!flag)
                {
                    optionBuffer.CB(option.u());
                }

                // Each option is wrapped into the shared buffer and ended with DefaultNewLine.
                RenderWrappedText(buffer, width, nextLineTabStop, optionBuffer.ToString());
                buffer.CB(DefaultNewLine);
            }


            // WriteLine adds one more line break after the last option's own newline, so the table
            // ends with a blank line.
            writer.WriteLine(buffer.ToString());
        }


        /// <summary>
        /// Header and footer wrap with a tab stop of 0, so their continuation lines are not
        /// indented.
        /// </summary>
        private void PrintWrapped(HelpWriter writer, int width, string text)
        {
            PrintWrapped(writer, width, 0, text);
        }
        private void PrintWrapped(HelpWriter writer, int width, int nextLineTabStop,
                                 string text)
        {
            XOW buffer = new XOW(text.Length);

            RenderWrappedText(buffer, width, nextLineTabStop, text);
            writer.WriteLine(buffer.ToString());
        }

        /// <summary>
        /// Writes text into buffer wrapped at width and returns the same buffer. Example with width
        /// 20 and tab stop 5: "alpha beta gamma delta epsilon" breaks at the space at index 16,
        /// giving "alpha beta gamma", then "     delta epsilon", 18 characters, which fits, so it
        /// is added whole.
        /// </summary>
        private XOW RenderWrappedText(XOW buffer, int width, int nextLineTabStop,
                                   string text)
        {

            // A result of -1 means the whole text fits, or cannot be broken, and is added in one
            // piece.
            int pos = FindWrapPos(text, width, 0);
            string padding;

            XOW result;
            bool flag = !(pos == -1);
            if (!flag)
            {
                // Only trailing whitespace is removed when the text fits on one line.
                buffer.CB(Rtrim(text));
                result=buffer;
            }
            else
            {
                // The first line carries no indent; a break taken at a newline or tab includes
                // that character, and Rtrim drops it before DefaultNewLine is added.
                buffer.CB( Rtrim( XFY.E( text, 0, pos ) ) ).
                CB(DefaultNewLine);

                // A tab stop at or beyond width would leave no room for text after the padding, so
                // it drops to a single space.
                flag = nextLineTabStop < width;
                if (!flag)
                {
                    nextLineTabStop = 1;
                }

                // The padding is built once and placed before every continuation line.
                padding = CreatePadding(nextLineTabStop);

                while (true)
                {
                    // The remainder after pos is trimmed at both ends and then indented, so
                    // leading spaces from the break point do not widen the indent.
                    text = padding + XFY.A(text, pos).Trim();
                    pos = FindWrapPos(text, width, 0);
                    flag = !(pos == -1);
                    if (!flag)
                    {
                        buffer.CB(text);
                        result = buffer;
                        break;
                    }

                    // If the only break found is the last padding space at nextLineTabStop - 1,
                    // the cut would take nothing but padding and the same word would come back on
                    // every pass without end; forcing pos to width splits the long word so each
                    // pass moves forward.
                    flag = text.Length <= width || !(pos == nextLineTabStop - 1);
                    if (!flag)
                    {
                        pos = width;
                    }
                    buffer.CB(Rtrim(XFY.E(text, 0, pos))).
                    CB(DefaultNewLine);
                }
            }
            return result;
        }

        /**
         * Locates the next text to wrap on.
         */
        private int FindWrapPos(string text, int width, int startPos)
        {
            // Returns the index at which to cut, or -1 when the text from startPos fits within
            // width or has no later space, newline or carriage return.
            int pos = -1;

            // A newline or tab at an index no greater than width wins over any space and the cut
            // goes just after it; the newline is checked first, and the && short-circuit keeps its
            // index in pos. Example: "ab\ncd" at width 10 returns 3.
            int newlinePos = text.IndexOf('\n', startPos);
            pos = newlinePos;

            int result;
            bool flag = (newlinePos == -1 || pos > width) &&
            ((pos = text.IndexOf('\t', startPos)) == -1 || pos > width);
            if (!flag)
            {
                result = pos + 1;
            }
            else
            {
                // Text that ends before startPos + width needs no break.
                flag = startPos + width < text.Length;
                if (!flag)
                {
                    result = -1;
                }
                else
                {
                    // Searches backward from the width limit for a space, newline or carriage
                    // return, so the cut lands on the last such character that fits.
                    pos = startPos + width;
                    char ch;

                    while (pos >= startPos &&
                           (ch = text[pos]) != ' ' &&
                           ch != '\n' && ch != '\r')
                    {
                        --pos;
                    }
                    // A hit only at startPos or before means one word fills the whole width.
                    flag = pos <= startPos;
                    if (!flag)
                    {
                        result = pos;
                    }
                    else
                    {
                        // Falls back to the first space, newline or carriage return after the
                        // limit, so a long word stays whole on an overlong line; no such character
                        // later in the text gives -1.
                        pos = startPos + width;

                        while (pos < text.Length && (ch = text[pos]) != ' ' &&
                               ch != '\n' && ch != '\r')
                        {
                            ++pos;
                        }
                        result = pos == text.Length ? -1 : pos;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns length spaces; a length of zero gives an empty string because the loop never
        /// runs.
        /// </summary>
        private string CreatePadding(int length)
        {
            XOW buffer = new XOW(length);
            int i = 0;
            while (i < length)
            {
                buffer.CB( ' ' );
                i++;

            }

            string padding = buffer.ToString();
            return padding;

        }
        /// <summary>
        /// Null and empty input come back unchanged; otherwise Char.IsWhiteSpace trailing
        /// characters, including \r and \n, are cut off, so "ab \r\n" becomes "ab".
        /// </summary>
        private string Rtrim(string text)
        {
            int end;
            string result;
            bool isEmpty = text == null || text.Length == 0;
            if (isEmpty)
            {
                result = text;
            }
            else
            {
                end = text.Length;

                while (end > 0 && Char.IsWhiteSpace(text[end - 1]))
                {
                    --end;
                }
                result = XFY.E( text, 0, end );
            }
            return result;
        }

           /// <summary>
           /// Orders options by comparing their v() values with CompareTo; the casts throw
           /// InvalidCastException for any object that is not a pUX.
           /// </summary>
           private sealed class OptionComparator : IComparer
           {
                public int Compare(object first, object second)
                {
                    pUX firstOption = (pUX)first;
                    pUX secondOption = (pUX)second;

                    // A null v() on the first option throws NullReferenceException here.
                    int result = firstOption.v().CompareTo(secondOption.v());
                    return result;

                }
           }
    }
}
