/*
 * Holds small helpers for expression parsing, value sniffing, streams and logging, and most of
 * them work alone. The tokenizer is the main flow. A caller builds it with the expression and a
 * flag mask, then calls NextToken while HasInput is true, reading GetLastKind and GetPosition
 * after each call. The cursor is kept between calls, so each call resumes where the last one
 * stopped. A lone '=' raises EvaluationException with a 1-based position. LogCategory keeps shared
 * static templates that its chain methods copy before changing, and ConcatenatedStream moves
 * forward through its inner streams in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QueryRewriting
{
    /// <summary>
    /// Cuts an expression into tokens one call at a time. The text, the cursor and the kind of the
    /// last token survive between calls, so the caller pulls tokens in sequence rather than getting
    /// a list.
    /// </summary>
    internal sealed class ExpressionTokenizer
    {
        private string text;
        private int position;
        /// <summary>
        /// Kind of the token the last NextToken call returned: 1 for an operator, 2 for an operand
        /// (digits, '.', '@', letters, or the literals true and false), 3 for a quoted string that
        /// opened the token, and -1 when nothing set a kind.
        /// </summary>
        private int lastKind;
        /// <summary>
        /// Only bit 1 is tested in this class, and it turns quote handling on; with it clear, quote
        /// characters fall through to the operator branch.
        /// </summary>
        private int flags = 0;

        public ExpressionTokenizer(string expression, int flags)
        {
            text = StringUtil2.vN(expression);
            position = 0;
            // -1 until the first token is read, matching the value NextToken resets to on every
            // call.
            lastKind = -1;
            this.flags = flags;
        }

        public bool HasInput()
        {
            return !StringUtil2.CZ(text) && position < text.Length;
        }

        /// <summary>
        /// Returns null once position reaches the end. Otherwise it scans from position and stops
        /// at the first character of a different kind, leaving position on that character so the
        /// next call starts there. For "a&lt;=3" the first call stops on '&lt;' with position 1 and
        /// kind 2. The second takes '&lt;' and '=' and leaves position at 3 with kind 1. The third
        /// reaches the end and returns with kind 2.
        /// </summary>
        public string NextToken()
        {
            if (!HasInput())
            {
                return null;
            }
            // Resetting here makes the kind describe only the token this call produces, never one
            // left over from the previous call.
            lastKind = -1;
            TextBuilder token = new TextBuilder();
            // 0 is outside quotes, 1 inside single quotes, 2 inside double quotes, and 3 and 4 are
            // the single and double states right after a backslash.
            int quoteState = 0;
            for (; position < text.Length; position++)
            {
                char c = text[position];
                // All quote handling sits behind flag bit 1. Every character after an opening
                // quote is handled in this block and skips the whitespace and operator rules
                // below.
                if ((flags & 1) != 0)
                {
                    if (quoteState == 0)
                    {
                        if (c == '\'')
                        {
                            quoteState = 1;
                        }
                        else if (c == '"')
                        {
                            quoteState = 2;
                        }
                        // The opening quote is consumed without being kept, and the loop moves on
                        // to the first character inside.
                        if (quoteState != 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // A backslash is dropped and only switches to the escaped state. The next
                        // character is kept whatever it is, even the closing quote, and the state
                        // falls back to 1 or 2. Because states 3 and 4 are excluded here, a
                        // doubled backslash keeps exactly one backslash.
                        if (c == '\\' && quoteState != 3 && quoteState != 4)
                        {
                            quoteState = quoteState == 1 ? 3 : 4;
                        }
                        else
                        {
                            if ((quoteState == 1 && c == '\'') || (quoteState == 2 && c == '"'))
                            {
                                // Moving past the closing quote before returning makes the next
                                // call start after it rather than reopen a string.
                                position++;
                                // Kind 3 is set only when nothing earlier in this call chose a
                                // kind. Operand characters before the quote leave the kind at 2.
                                if (lastKind == -1)
                                {
                                    lastKind = 3;
                                }
                                return token.ToString();
                            }
                            if (quoteState == 3)
                            {
                                quoteState = 1;
                            }
                            if (quoteState == 4)
                            {
                                quoteState = 2;
                            }
                            token.Md(c);
                        }
                        // This continue keeps spaces and operator characters inside quotes from
                        // reaching the rules below.
                        continue;
                    }
                }
                // Whitespace is skipped without ending the current token.
                if (char.IsWhiteSpace(c))
                {
                    continue;
                }
                // Digits, '.' and '@' all count as operand characters and share kind 2 with
                // letters.
                if (char.IsDigit(c) || c == '.' || c == '@')
                {
                    if (lastKind == -1)
                    {
                        lastKind = 2;
                    }
                    if (lastKind == 2)
                    {
                        // Where D() is zero, '0' is passed to Md before the '.' itself.
                        if (c == '.' && token.D() == 0)
                        {
                            token.Md('0');
                        }
                        token.Md(c);
                    }
                    else if (lastKind == 1)
                    {
                        return token.ToString();
                    }
                }
                else if (char.IsLetter(c))
                {
                    if (lastKind == -1)
                    {
                        lastKind = 2;
                    }
                    // true and false are only tried where D() is zero. A match, in any letter
                    // case, moves position past the word and returns "1" or "0" at once with kind
                    // 2.
                    if (token.D() > 0)
                    {
                        token.Md(c);
                    }
                    else
                    {
                        if (MatchKeyword("true"))
                        {
                            return "1";
                        }
                        if (MatchKeyword("false"))
                        {
                            return "0";
                        }
                        token.Md(c);
                    }
                }
                else
                {
                    // Any other non-space character is an operator. It either starts a token of
                    // kind 1 or ends an operand already in progress.
                    if (lastKind == -1)
                    {
                        lastKind = 1;
                    }
                    if (lastKind == 1)
                    {
                        token.Md(c);
                        // Two-character operators are **, <=, >=, ==, =~, =#, != and ||; every
                        // other operator character stands alone. Each TryAppendNext call only
                        // peeks one character ahead, so "***" yields "**" and then "*".
                        switch (c)
                        {
                            case '*':
                                TryAppendNext(token, '*');
                                break;
                            case '<':
                                TryAppendNext(token, '=');
                                break;
                            case '>':
                                TryAppendNext(token, '=');
                                break;
                            case '=':
                                // A lone '=' is not allowed. The alternatives are tried in the
                                // order '=', '~', '#', and the || short-circuit means at most one
                                // second character is consumed.
                                if (!(TryAppendNext(token, '=') || TryAppendNext(token, '~') || TryAppendNext(token, '#')))
                                {
                                    // Position still points at the '=' here, so position + 1 is
                                    // its 1-based column. For "a = b" the error reports position
                                    // 3.
                                    throw new EvaluationException(position + 1, "Unknown operator.");
                                }
                                break;
                            case '!':
                                TryAppendNext(token, '=');
                                break;
                            case '&':
                                TryAppendNext(token, '&');
                                break;
                            case '|':
                                TryAppendNext(token, '|');
                                break;
                        }
                        // TryAppendNext leaves position on the last operator character it took, so
                        // this step is what moves the cursor past the whole operator.
                        position++;
                        return token.ToString();
                    }
                    // An operator character ends an operand without being consumed, so the next
                    // call begins on it.
                    if (lastKind == 2)
                    {
                        return token.ToString();
                    }
                }
            }
            // Reached at end of text. A remainder of only whitespace returns "" with kind -1, and
            // an unclosed quote returns its content without ever getting kind 3.
            return token.ToString();
        }

        /// <summary>
        /// Zero-based index of the next unread character.
        /// </summary>
        public int GetPosition()
        {
            return position;
        }

        public int GetLastKind()
        {
            return lastKind;
        }

        /// <summary>
        /// Advances position only on a match. The length test returns false when fewer than
        /// keyword.Length characters remain. Otherwise the text StringHelper.Y gives for position
        /// and position + length is lowercased and compared with the lowercased keyword.
        /// </summary>
        private bool MatchKeyword(string keyword)
        {
            int length = keyword.Length;
            if (text.Length < position + length)
            {
                return false;
            }
            if (!StringHelper.Y(text, position, position + length).ToLower().Equals(keyword.ToLower()))
            {
                return false;
            }
            position += length;
            return true;
        }

        /// <summary>
        /// Peeks at the character after position and consumes it only when it equals expected,
        /// leaving position on it. The caller's later position++ then steps past both characters.
        /// </summary>
        private bool TryAppendNext(TextBuilder token, char expected)
        {
            if (position + 1 >= text.Length || text[position + 1] != expected)
            {
                return false;
            }
            token.Md(expected);
            position++;
            return true;
        }
    }

    /// <summary>
    /// Carries the position where evaluation failed alongside the message; the tokenizer stores a
    /// 1-based column.
    /// </summary>
    internal class EvaluationException : Exception
    {
        private int position;

        public EvaluationException(int position, string message) : base(message)
        {
            this.position = position;
        }

        public EvaluationException(int position, string message, Exception inner) : base(message, inner)
        {
            this.position = position;
        }

        public int GetPosition()
        {
            return position;
        }

        /// <summary>
        /// Lets a caller replace the stored position after construction; ToString reads the current
        /// value.
        /// </summary>
        public void SetPosition(int position)
        {
            this.position = position;
        }

        /// <summary>
        /// For example, position 3 with the tokenizer's message gives "Evaluation error at position
        /// 3: Unknown operator."
        /// </summary>
        public override string ToString()
        {
            return "Evaluation error at position " + position + ": " + Message;
        }
    }

    /// <summary>
    /// Decides from a string's leading characters alone whether it starts like a date. It returns
    /// at the first decisive character and never checks the rest of the string.
    /// </summary>
    internal class DateFormatDetector : IPathFilter
    {
        private string[] monthNames;
        private string[] monthShortNames;
        private string[] dayNames;
        private string[] dayShortNames;
        private ResultList<string> dateWords;

        /// <summary>
        /// States: 0 before the first token, 2 after eight digits, 3 after four, 4 after two, 5
        /// after one; there is no state 1. The whole string is read only for leading whitespace and
        /// for spaces after two digits. An empty or all-whitespace value falls out of the loop as
        /// false.
        /// </summary>
        public bool Matches(string value)
        {
            int length = value.Length;
            int state = 0;
            int index = 0;
            while (index < length)
            {
                char c = value[index];
                switch (state)
                {
                    case 0:
                        if (char.IsWhiteSpace(c))
                        {
                            index++;
                            break;
                        }
                        // Month and day names are tried before digits, so a name at the start
                        // settles the result at once.
                        if (StartsWithMonthName(value, index))
                        {
                            return true;
                        }
                        if (StartsWithDayName(value, index))
                        {
                            return true;
                        }
                        // Longer runs are tried first. "12345" is too short for eight digits, so
                        // it takes four, moves to state 3 and tests the date words at index 4 on
                        // '5'. "123" takes two, moves to state 4 and tests at index 2.
                        if (IsDigitRun(value, index, 8))
                        {
                            index += 8;
                            state = 2;
                        }
                        else if (IsDigitRun(value, index, 4))
                        {
                            index += 4;
                            state = 3;
                        }
                        else if (IsDigitRun(value, index, 2))
                        {
                            index += 2;
                            state = 4;
                        }
                        else if (char.IsDigit(c))
                        {
                            index++;
                            state = 5;
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    case 2:
                        // Eight digits count only when a 'T' follows directly.
                        return c == 'T';
                    case 3:
                        return c == '-' || c == '/' || StartsWithDateWord(value, index);
                    case 4:
                        // After two digits, any of - / : . decides the match straight away.
                        if (c == '-' || c == '/' || c == ':' || c == '.')
                        {
                            return true;
                        }
                        // Only the space character is skipped here, and the loop stays in state 4,
                        // so several spaces between the digits and a month name still match.
                        if (c == ' ')
                        {
                            index++;
                            break;
                        }
                        return StartsWithMonthName(value, index) || StartsWithDateWord(value, index);
                    case 5:
                        return c == '-' || c == '/' || StartsWithDateWord(value, index);
                }
            }
            // Reached when the text ends while still waiting for a separator, as with "12" or
            // "2024" alone.
            return false;
        }

        /// <summary>
        /// Both the full and the short name arrays are scanned. Entries for which CZ is true are
        /// skipped, and the first name that StringUtil2.Y accepts at index settles the result.
        /// StartsWithDayName follows the same pattern.
        /// </summary>
        private bool StartsWithMonthName(string value, int index)
        {
            foreach (string name in monthNames)
            {
                if (!StringUtil2.CZ(name) && StringUtil2.Y(value, index, name, 0, name.Length))
                {
                    return true;
                }
            }
            foreach (string name in monthShortNames)
            {
                if (!StringUtil2.CZ(name) && StringUtil2.Y(value, index, name, 0, name.Length))
                {
                    return true;
                }
            }
            return false;
        }

        private bool StartsWithDayName(string value, int index)
        {
            foreach (string name in dayNames)
            {
                if (!StringUtil2.CZ(name) && StringUtil2.Y(value, index, name, 0, name.Length))
                {
                    return true;
                }
            }
            foreach (string name in dayShortNames)
            {
                if (!StringUtil2.CZ(name) && StringUtil2.Y(value, index, name, 0, name.Length))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false when the run would pass the end of value, which is how short strings fall
        /// through to the shorter runs.
        /// </summary>
        private bool IsDigitRun(string value, int index, int count)
        {
            int end = index + count;
            if (value.Length < end)
            {
                return false;
            }
            for (int i = index; i < end; i++)
            {
                if (!char.IsDigit(value[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The using block disposes the enumerator on every exit, including the early return on a
        /// match.
        /// </summary>
        private bool StartsWithDateWord(string value, int index)
        {
            using (RowEnumerator<string> enumerator = dateWords.c())
            {
                while (enumerator.MoveNext())
                {
                    string word = enumerator.Current;
                    if (!StringUtil2.CZ(word) && StringUtil2.Y(value, index, word, 0, word.Length))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Decides from leading characters whether a string starts like a clock time: one or two
    /// digits, then a colon and a digit, or digits followed by one of the suffixes, or a keyword at
    /// the start. For "9:30", '9' moves to state 1, ':' to state 3, and '3' returns true.
    /// </summary>
    internal class TimeFormatDetector : IPathFilter
    {
        private ResultList<string> suffixes;
        private string[] keywords;

        public bool Matches(string value)
        {
            int length = value.Length;
            int state = 0;
            int index = 0;
            while (index < length)
            {
                char c = value[index];
                switch (state)
                {
                    case 0:
                        if (char.IsWhiteSpace(c))
                        {
                            index++;
                            break;
                        }
                        if (char.IsDigit(c))
                        {
                            index++;
                            state = 1;
                            break;
                        }
                        // A first character that is not a digit is judged by the keywords alone.
                        return StartsWithKeyword(value, index);
                    case 1:
                        if (char.IsDigit(c))
                        {
                            index++;
                            state = 2;
                            break;
                        }
                        if (c == ':')
                        {
                            index++;
                            state = 3;
                            break;
                        }
                        // After one digit, anything other than a second digit or a colon is tested
                        // against the suffixes at that index.
                        return StartsWithSuffix(value, index);
                    case 2:
                        if (c == ':')
                        {
                            index++;
                            state = 3;
                            break;
                        }
                        // Two digits not followed by a colon go to the suffix test. "12pm" tests
                        // at index 2 on 'p', and "123" tests on '3'.
                        return StartsWithSuffix(value, index);
                    case 3:
                        // Only the first character after the colon is checked, so "9:3x" is
                        // accepted.
                        return char.IsDigit(c);
                }
            }
            // Reached when the text ends first, as with "", "7" or "9:".
            return false;
        }

        private bool StartsWithSuffix(string value, int index)
        {
            // The using block disposes the suffix enumerator even when a match returns early.
            using (RowEnumerator<string> enumerator = suffixes.c())
            {
                while (enumerator.MoveNext())
                {
                    string suffix = enumerator.Current;
                    if (!StringUtil2.CZ(suffix) && StringUtil2.Y(value, index, suffix, 0, suffix.Length))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool StartsWithKeyword(string value, int index)
        {
            foreach (string keyword in keywords)
            {
                if (!StringUtil2.CZ(keyword) && StringUtil2.Y(value, index, keyword, 0, keyword.Length))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// With only a private constructor and no members, no code outside the class can create an
    /// instance.
    /// </summary>
    internal class StaticHelpers2
    {
        private StaticHelpers2()
        {
        }
    }

    /// <summary>
    /// Presents the streams array as one read-only sequence read front to back. currentIndex points
    /// at the stream being read and only ever grows.
    /// </summary>
    internal class ConcatenatedStream : ReadOnlyStream
    {
        private readonly Stream[] streams;
        private int currentIndex;

        /// <summary>
        /// One call can span several inner streams. For inner streams of 3 and 5 bytes and a
        /// request for 6 from the start, assuming each inner Read returns all it can, the first
        /// stream gives 3 and then 0. The index then moves on and the second stream gives 3 more,
        /// so 6 is returned.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new NullReferenceException();
            }
            // Rejects a negative offset or count, or a range that runs past the end of buffer,
            // before any inner stream is touched.
            if (offset < 0 || count < 0 || count > buffer.Length - offset)
            {
                throw new Exception();
            }
            if (count == 0)
            {
                return 0;
            }
            int start = offset;
            while (currentIndex < streams.Length && count > 0)
            {
                if (streams[currentIndex] == null)
                {
                    throw new InvalidOperationException("Encountered invalid stream!");
                }
                int read = streams[currentIndex].Read(buffer, offset, count);
                // A zero-byte read is taken as the end of that stream. The index moves on and is
                // never moved back, so a stream that later gains data is not read again.
                if (read == 0)
                {
                    currentIndex++;
                }
                else
                {
                    offset += read;
                    count -= read;
                }
            }
            // When no byte was read because every stream is exhausted, 0 is returned.
            return offset - start;
        }

        /// <summary>
        /// Sums the Length of every inner stream, so each one must support Length.
        /// </summary>
        public override long Length
        {
            get
            {
                long total = 0L;
                for (int i = 0; i < streams.Length; i++)
                {
                    total += streams[i].Length;
                }
                return total;
            }
        }

        /// <summary>
        /// Adds the full length of each stream before currentIndex, then the Position of the
        /// current one. Lengths 10 and 5 with index 1 at position 2 give 12. Once every stream is
        /// passed, the total is just the sum of all lengths.
        /// </summary>
        public override long Position
        {
            get
            {
                long total = 0L;
                for (int i = 0; i < currentIndex; i++)
                {
                    long length = streams[i].Length;
                    // A stream before currentIndex whose Position is still short of its Length
                    // throws rather than giving a misleading total.
                    if (length > streams[i].Position)
                    {
                        throw new InvalidOperationException("A stream was left in an invalid state.");
                    }
                    total += length;
                }
                if (currentIndex < streams.Length)
                {
                    total += streams[currentIndex].Position;
                }
                return total;
            }
        }
    }

    /// <summary>
    /// Every member here does nothing or returns a constant: the parent argument is ignored,
    /// IsFaulted is false, and Observe and Dispose have empty bodies. Only Rethrow has an effect,
    /// throwing the exception it is given.
    /// </summary>
    internal class DisposableGuard : IDisposable
    {
        private DisposableGuard(DisposableGuard parent)
        {
        }

        public bool IsFaulted()
        {
            return false;
        }

        public static DisposableGuard CreateScope()
        {
            return new DisposableGuard(null);
        }

        public static void Observe(Exception ex)
        {
        }

        /// <summary>
        /// Declared void but never returns normally: Observe runs first, then the same exception
        /// object is thrown.
        /// </summary>
        public static void Rethrow(Exception ex)
        {
            Observe(ex);
            throw ex;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Growable last-in first-out stack of ints. Slots 0 to count - 1 hold live values, with the
    /// top at count - 1.
    /// </summary>
    internal class IntStack2
    {
        private int[] items;
        private int capacity;
        private int count;

        /// <summary>
        /// Starts with 64 slots.
        /// </summary>
        public IntStack2() : this(64)
        {
        }

        /// <summary>
        /// The capacity should be above zero: Grow doubles it, so a zero capacity would stay zero
        /// and the first Push would index past the array.
        /// </summary>
        public IntStack2(int capacity)
        {
            items = new int[capacity];
            this.capacity = capacity;
            count = 0;
        }

        /// <summary>
        /// Doubles the storage, so 64 becomes 128 on the 65th push. items, the new array and count
        /// are handed to ArrayCopier.Y before the swap.
        /// </summary>
        private void Grow()
        {
            int[] grown = new int[capacity * 2];
            ArrayCopier.Y(items, 0, grown, 0, count);
            items = grown;
            capacity *= 2;
        }

        /// <summary>
        /// Growing only when count equals capacity guarantees that items[count] exists for the
        /// write.
        /// </summary>
        public void Push(int value)
        {
            if (count == capacity)
            {
                Grow();
            }
            items[count] = value;
            count++;
        }

        /// <summary>
        /// There is no emptiness check, so callers must test IsEmpty first. On an empty stack,
        /// count becomes -1 and the array access throws IndexOutOfRangeException.
        /// </summary>
        public int Pop()
        {
            count--;
            return items[count];
        }

        public int Size()
        {
            return count;
        }

        public bool IsEmpty()
        {
            return count == 0;
        }

        /// <summary>
        /// Only count is reset. The array and its capacity are kept, and old values are overwritten
        /// by later pushes.
        /// </summary>
        public void Clear()
        {
            count = 0;
        }
    }

    internal class EmptyContext
    {
        public EmptyContext()
        {
        }
    }

    /// <summary>
    /// Adds nothing to Queue&lt;T&gt;; items come out in the order they were enqueued.
    /// </summary>
    internal class OrderedQueue<T> : Queue<T>
    {
        public OrderedQueue()
        {
        }
    }

    /// <summary>
    /// Log category prefix with optional connection, host, thread, detail and message parts. The
    /// static instances act as shared templates, and the chain methods change a private copy
    /// instead of the template.
    /// </summary>
    internal class LogCategory : IChainBuilder
    {
        protected internal readonly string category;
        protected internal readonly string subcategory;
        protected internal string connectionId;
        protected internal string host;
        protected internal string threadId;
        protected internal string detail;
        protected internal string message;
        /// <summary>
        /// Marks an instance made by GetWritable. Only such instances are changed in place by the
        /// chain methods.
        /// </summary>
        private bool isCopy;
        /// <summary>
        /// Category, then "." and the subcategory when one is given, each passed through
        /// StringUtil2.xC and then StringUtil2.Cy.
        /// </summary>
        private string fullName;

        private LogCategory(string category) : this(category, (string)null)
        {
        }

        private LogCategory(string category, string subcategory) : this(category, subcategory, true)
        {
        }

        /// <summary>
        /// Every call with register true adds fullName to the shared registry. Copies pass false,
        /// so the registry holds only template names.
        /// </summary>
        private LogCategory(string category, string subcategory, bool register)
        {
            this.category = category;
            this.subcategory = subcategory;
            isCopy = false;
            fullName = StringUtil2.Cy(StringUtil2.xC(category)) + (subcategory != null ? "." + StringUtil2.Cy(StringUtil2.xC(subcategory)) : "");
            if (register)
            {
                registeredNames.Add(fullName);
            }
        }

        public string BuildDetail()
        {
            return fullName;
        }

        public static string[] GetRegisteredNames()
        {
            return StringUtil2.xr(registeredNames);
        }

        /// <summary>
        /// The first chain call on a template returns a fresh copy; later calls on that copy change
        /// it and return the same object. LogCategory.SqlCache.ChainKey("7").ChainValue("done")
        /// yields one copy with connectionId "7" and message "done", and leaves SqlCache unchanged.
        /// </summary>
        public IChainBuilder ChainKey(string value)
        {
            LogCategory copy = GetWritable();
            copy.connectionId = value;
            return copy;
        }

        public IChainBuilder ChainText(string value)
        {
            LogCategory copy = GetWritable();
            copy.host = value;
            return copy;
        }

        /// <summary>
        /// The long value goes through StringUtil2.Ca before being stored as threadId.
        /// </summary>
        public IChainBuilder ChainLong(long value)
        {
            LogCategory copy = GetWritable();
            copy.threadId = StringUtil2.Ca(value);
            return copy;
        }

        public IChainBuilder ChainName(string value)
        {
            LogCategory copy = GetWritable();
            copy.detail = value;
            return copy;
        }

        public IChainBuilder ChainValue(string value)
        {
            LogCategory copy = GetWritable();
            copy.message = value;
            return copy;
        }

        /// <summary>
        /// Build names do not match the Chain names: BuildText returns the value set by ChainKey
        /// and BuildKey the one set by ChainText. BuildName returns threadId, BuildValue the
        /// subcategory, BuildLabel the category and BuildTitle the message.
        /// </summary>
        public string BuildText()
        {
            return connectionId;
        }

        public string BuildKey()
        {
            return host;
        }

        public string BuildName()
        {
            return threadId;
        }

        public string BuildValue()
        {
            return subcategory;
        }

        public string BuildLabel()
        {
            return category;
        }

        public string BuildTitle()
        {
            return message;
        }

        public string BuildSummary()
        {
            StringBuilder builder = new StringBuilder();
            AppendToBuilder(builder);
            return builder.ToString();
        }

        /// <summary>
        /// Writes "[host|connection|thread]" and a tab, then the bracketed category part, then the
        /// message and a space. A null builder returns with nothing written. Defaults and
        /// StringUtil2.UC results are stored back into the fields, so a later call sees those
        /// values rather than the originals.
        /// </summary>
        public void AppendToBuilder(StringBuilder builder)
        {
            if (builder == null)
            {
                return;
            }
            if (connectionId == null || connectionId.Length == 0)
            {
                connectionId = "0";
            }
            if (host == null || host.Length == 0)
            {
                host = " ";
            }
            if (threadId == null || threadId.Length == 0)
            {
                threadId = "T-Id";
            }
            host = StringUtil2.UC(host, 5, true);
            connectionId = StringUtil2.UC(connectionId, 5, true);
            threadId = StringUtil2.UC(threadId, 5, true);
            builder.Append("[").Append(host).Append("|").Append(connectionId).Append("|").Append(threadId).Append("]\t");
            // Category "SQL ", subcategory "Cache " and detail "hit" give "[SQL |Cache: hit] ".
            // The subcategory is trimmed only when a detail follows; without one it is written as
            // stored. With no subcategory the shape is "[category: detail] ", and with no category
            // this part is left out.
            if (category != null && subcategory != null)
            {
                builder.Append("[").Append(category).Append("|");
                if (detail != null)
                {
                    builder.Append(subcategory.Trim()).Append(": ").Append(detail);
                }
                else
                {
                    builder.Append(subcategory);
                }
                builder.Append("] ");
            }
            else if (category != null)
            {
                builder.Append("[").Append(category);
                if (detail != null)
                {
                    builder.Append(": ").Append(detail);
                }
                builder.Append("] ");
            }
            if (message != null)
            {
                builder.Append(message).Append(" ");
            }
        }

        /// <summary>
        /// Returns this when already a copy. Otherwise it builds an unregistered instance with the
        /// same category and subcategory, carries over connectionId, host, detail and message, and
        /// marks it as a copy.
        /// </summary>
        private LogCategory GetWritable()
        {
            if (isCopy)
            {
                return this;
            }
            LogCategory copy = new LogCategory(category, subcategory, false);
            copy.connectionId = connectionId;
            copy.host = host;
            copy.detail = detail;
            copy.message = message;
            copy.isCopy = true;
            return copy;
        }

        /// <summary>
        /// Must stay above the templates below. Static field initializers run in text order, so
        /// each template's constructor finds this list already created; placed after them, the
        /// first Add would hit a null field.
        /// </summary>
        private static ResultList<string> registeredNames = new ResultList<string>();
        /// <summary>
        /// Templates made at type initialization, each adding its full name to the registry. Most
        /// subcategory names are six characters, several padded with spaces, so those prefixes
        /// print at a common width.
        /// </summary>
        public static LogCategory InfoGeneral = new LogCategory("INFO");
        public static LogCategory InfoConnect = new LogCategory("INFO", "Connec");
        public static LogCategory InfoMessage = new LogCategory("INFO", "Messag");
        public static LogCategory ExecGeneral = new LogCategory("EXEC");
        public static LogCategory ExecMessage = new LogCategory("EXEC", "Messag");
        public static LogCategory ExecNormalize = new LogCategory("EXEC", "Normlz");
        public static LogCategory ExecOrigin = new LogCategory("EXEC", "Origin");
        public static LogCategory ExecPage = new LogCategory("EXEC", "Page  ");
        public static LogCategory ExecParsed = new LogCategory("EXEC", "Parsed");
        public static LogCategory HttpGeneral = new LogCategory("HTTP");
        public static LogCategory HttpKerberos = new LogCategory("HTTP", "KERB  ");
        public static LogCategory HttpMessage = new LogCategory("HTTP", "Messag");
        public static LogCategory HttpUnpack = new LogCategory("HTTP", "Unpack");
        public static LogCategory HttpResponse = new LogCategory("HTTP", "Res   ");
        public static LogCategory HttpRequest = new LogCategory("HTTP", "Req   ");
        public static LogCategory WsdlGeneral = new LogCategory("WSDL");
        public static LogCategory SslGeneral = new LogCategory("SSL ");
        public static LogCategory SslCertificate = new LogCategory("SSL ", "Certif");
        public static LogCategory AuthGeneral = new LogCategory("AUTH");
        public static LogCategory AuthMessage = new LogCategory("AUTH", "Messag");
        public static LogCategory AuthOAuth = new LogCategory("AUTH", "OAUTH ");
        public static LogCategory AuthKerberos = new LogCategory("AUTH", "KRBROS");
        public static LogCategory SqlGeneral = new LogCategory("SQL ");
        public static LogCategory SqlBulk = new LogCategory("SQL ", "Bulk  ");
        public static LogCategory SqlCache = new LogCategory("SQL ", "Cache ");
        public static LogCategory SqlMessage = new LogCategory("SQL ", "Messag");
        public static LogCategory SqlResultSet = new LogCategory("SQL ", "ResSet");
        public static LogCategory SqlTranscript = new LogCategory("SQL ", "Transc");
        public static LogCategory MetaGeneral = new LogCategory("META");
        public static LogCategory MetaCache = new LogCategory("META", "Cache ");
        public static LogCategory MetaSchema = new LogCategory("META", "Schema");
        public static LogCategory MetaMemStore = new LogCategory("META", "MemSto");
        public static LogCategory MetaStorage = new LogCategory("META", "Storag");
        public static LogCategory FuncGeneral = new LogCategory("FUNC");
        public static LogCategory FuncErrorMessage = new LogCategory("FUNC", "Errmsg");
        public static LogCategory TcpGeneral = new LogCategory("TCP ");
        public static LogCategory TcpSend = new LogCategory("TCP ", "Send  ");
        public static LogCategory TcpReceive = new LogCategory("TCP ", "Receiv");
        public static LogCategory FtpGeneral = new LogCategory("FTP ");
        public static LogCategory FtpInfo = new LogCategory("FTP ", "Info");
        public static LogCategory FtpClient = new LogCategory("FTP ", "Client");
        public static LogCategory FtpServer = new LogCategory("FTP ", "Server");
        public static LogCategory SftpGeneral = new LogCategory("SFTP");
        public static LogCategory SftpInfo = new LogCategory("SFTP", "INFO");
        public static LogCategory SftpToServer = new LogCategory("SFTP", "TO_SERVER");
        public static LogCategory SftpFromServer = new LogCategory("SFTP", "FROM_SERVER");
        public static LogCategory PopGeneral = new LogCategory("POP ");
        public static LogCategory PopClient = new LogCategory("POP ", "Client");
        public static LogCategory PopServer = new LogCategory("POP ", "Server");
        public static LogCategory PopStatus = new LogCategory("POP ", "Status");
        public static LogCategory SmtpGeneral = new LogCategory("SMTP ");
        public static LogCategory SmtpClient = new LogCategory("SMTP ", "Client");
        public static LogCategory SmtpServer = new LogCategory("SMTP ", "Server");
        public static LogCategory SmtpStatus = new LogCategory("SMTP ", "Status");
        public static LogCategory OdbcGeneral = new LogCategory("ODBC");
        public static LogCategory OdbcDebug = new LogCategory("ODBC", "DEBUG");
        public static LogCategory CoreGeneral = new LogCategory("CORE");
        public static LogCategory CoreClient = new LogCategory("CORE", "TLCLNT");
        public static LogCategory DaemonGeneral = new LogCategory("DEMN");
        public static LogCategory StorageGeneral = new LogCategory("STRG");
        public static LogCategory CloudJournalGeneral = new LogCategory("CLJB");
        public static LogCategory CloudJournalCommit = new LogCategory("CLJB", "COMMIT");
        public static LogCategory SourceGeneral = new LogCategory("SRCE");
        public static LogCategory KafkaGeneral = new LogCategory("KFKA");
        public static LogCategory TransferGeneral = new LogCategory("TRFT");
        public static LogCategory DrdaGeneral = new LogCategory("DRDA");
        public static LogCategory MongoGeneral = new LogCategory("MNGO");
        public static LogCategory CbasGeneral = new LogCategory("CBAS");
        public static LogCategory ImapGeneral = new LogCategory("IMAP");
        public static LogCategory HiveGeneral = new LogCategory("HIVE");
        public static LogCategory RealGeneral = new LogCategory("REAL");
        public static LogCategory ZokpGeneral = new LogCategory("ZOKP");
        public static LogCategory SsisGeneral = new LogCategory("SSIS");
        public static LogCategory SsisLookup = new LogCategory("SSIS", "LOOKUP");
        public static LogCategory SsisSource = new LogCategory("SSIS", "SOURCE");
        public static LogCategory SsisDestination = new LogCategory("SSIS", "DESTNA");
        public static LogCategory SsisExecute = new LogCategory("SSIS", "EXECUT");
        public static LogCategory TpjeGeneral = new LogCategory("TPJE");
        public static LogCategory TpjeTrace = new LogCategory("TPJE", "TRACE ");
    }

    /// <summary>
    /// Keeps keys and values in two parallel lists. Every change calls the same operation on both
    /// with the same index, so the key at position i pairs with the value at i. One lock on keys
    /// guards both lists.
    /// </summary>
    internal class LruCache<TKey, TValue>
    {
        private int capacity;
        private ColumnList<TKey> keys;
        private ColumnList<TValue> values;

        /// <summary>
        /// Holds at most 20 entries by default.
        /// </summary>
        public LruCache() : this(20)
        {
        }

        public LruCache(int capacity)
        {
            this.capacity = capacity;
            keys = new ColumnList<TKey>(capacity);
            values = new ColumnList<TValue>(capacity);
        }

        public bool ContainsKey(TKey key)
        {
            lock (keys)
            {
                return keys.Contains(key);
            }
        }

        /// <summary>
        /// A missing key throws LogException rather than returning a default. The value is read
        /// before E and U run on both lists in the same order, so the pair stays aligned.
        /// </summary>
        public TValue Get(TKey key)
        {
            lock (keys)
            {
                int index = keys.IndexOf(key);
                if (index < 0)
                {
                    throw new LogException("LRUCache", "Invalid key.");
                }
                TValue value = values.k(index);
                keys.E(index);
                values.E(index);
                keys.U(key, 0);
                values.U(value, 0);
                return value;
            }
        }

        /// <summary>
        /// An existing key takes the first branch, so the capacity check runs only for a new key.
        /// </summary>
        public void Put(TKey key, TValue value)
        {
            lock (keys)
            {
                int index = keys.IndexOf(key);
                if (index >= 0)
                {
                    keys.E(index);
                    values.E(index);
                }
                else if (keys.U() == capacity)
                {
                    keys.E(keys.U() - 1);
                    values.E(values.U() - 1);
                }
                keys.U(key, 0);
                values.U(value, 0);
            }
        }

        /// <summary>
        /// result is a one-slot output array; a null or empty array throws before any lookup. The
        /// key is checked again under the lock because another thread may change the lists between
        /// the first check and taking the lock, and Get would throw for a key gone by then. The
        /// lock is reentrant, so the nested locks in ContainsKey and Get do not block this thread.
        /// </summary>
        public bool TryGet(TKey key, TValue[] result)
        {
            if (result == null || result.Length < 1)
            {
                throw new LogException("LRUCache", "No space to return value.");
            }
            if (!ContainsKey(key))
            {
                return false;
            }
            lock (keys)
            {
                if (!ContainsKey(key))
                {
                    return false;
                }
                result[0] = Get(key);
            }
            return true;
        }
    }

    internal class MimeTypeMap
    {
        private static PropertyDictionary<string, string> types;

        /// <summary>
        /// Runs once, before the type is first used. Keys are lowercase extensions without a dot.
        /// Some extensions share a type, such as htm and html or jpg and jpeg, and mid and midi
        /// carry a value listing two types separated by a comma.
        /// </summary>
        static MimeTypeMap()
        {
            types = new PropertyDictionary<string, string>();
            types.W("aac", "audio/aac");
            types.W("abw", "application/x-abiword");
            types.W("apng", "image/apng");
            types.W("arc", "application/x-freearc");
            types.W("avif", "image/avif");
            types.W("avi", "video/x-msvideo");
            types.W("azw", "application/vnd.amazon.ebook");
            types.W("bin", "application/octet-stream");
            types.W("bmp", "image/bmp");
            types.W("bz", "application/x-bzip");
            types.W("bz2", "application/x-bzip2");
            types.W("cda", "application/x-cdf");
            types.W("csh", "application/x-csh");
            types.W("css", "text/css");
            types.W("csv", "text/csv");
            types.W("doc", "application/msword");
            types.W("docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            types.W("eot", "application/vnd.ms-fontobject");
            types.W("epub", "application/epub+zip");
            types.W("gz", "application/gzip");
            types.W("gif", "image/gif");
            types.W("htm", "text/html");
            types.W("html", "text/html");
            types.W("ico", "image/vnd.microsoft.icon");
            types.W("ics", "text/calendar");
            types.W("jar", "application/java-archive");
            types.W("jpeg", "image/jpeg");
            types.W("jpg", "image/jpeg");
            types.W("js", "text/javascript");
            types.W("json", "application/json");
            types.W("jsonld", "application/ld+json");
            types.W("mid", "audio/midi, audio/x-midi");
            types.W("midi", "audio/midi, audio/x-midi");
            types.W("mjs", "text/javascript");
            types.W("mp3", "audio/mpeg");
            types.W("mp4", "video/mp4");
            types.W("mpeg", "video/mpeg");
            types.W("mpkg", "application/vnd.apple.installer+xml");
            types.W("odp", "application/vnd.oasis.opendocument.presentation");
            types.W("ods", "application/vnd.oasis.opendocument.spreadsheet");
            types.W("odt", "application/vnd.oasis.opendocument.text");
            types.W("oga", "audio/ogg");
            types.W("ogv", "video/ogg");
            types.W("ogx", "application/ogg");
            types.W("opus", "audio/opus");
            types.W("otf", "font/otf");
            types.W("png", "image/png");
            types.W("pdf", "application/pdf");
            types.W("php", "application/x-httpd-php");
            types.W("ppt", "application/vnd.ms-powerpoint");
            types.W("pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
            types.W("rar", "application/vnd.rar");
            types.W("rtf", "application/rtf");
            types.W("sh", "application/x-sh");
            types.W("svg", "image/svg+xml");
            types.W("tar", "application/x-tar");
            types.W("tif", "image/tiff");
            types.W("tiff", "image/tiff");
            types.W("ts", "video/mp2t");
            types.W("ttf", "font/ttf");
            types.W("txt", "text/plain");
            types.W("vsd", "application/vnd.visio");
            types.W("wav", "audio/wav");
            types.W("weba", "audio/webm");
            types.W("webm", "video/webm");
            types.W("webp", "image/webp");
            types.W("woff", "font/woff");
            types.W("woff2", "font/woff2");
            types.W("xhtml", "application/xhtml+xml");
            types.W("xls", "application/vnd.ms-excel");
            types.W("xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            types.W("xml", "application/xml");
            types.W("xul", "application/vnd.mozilla.xul+xml");
            types.W("zip", "application/zip");
            types.W("3gp", "video/3gpp");
            types.W("3g2", "video/3gpp2");
            types.W("7z", "application/x-7z-compressed");
            types.W("ai", "application/postscript");
        }

        public MimeTypeMap()
        {
        }
    }

    /// <summary>
    /// Orders by the numeric UTF-16 values of the characters, with no culture rules. "B" sorts
    /// before "a" because 66 is less than 97.
    /// </summary>
    internal class OrdinalStringComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return string.CompareOrdinal(x, y);
        }

        public OrdinalStringComparer()
        {
        }
    }

    internal class PlatformInfo
    {
        /// <summary>
        /// The four Win32 and WinCE IDs map to "Windows". Any other ID, such as PlatformID.Xbox,
        /// gives "".
        /// </summary>
        public static string GetPlatformName()
        {
            PlatformID platform = Environment.OSVersion.Platform;
            if (platform == PlatformID.Win32NT || platform == PlatformID.Win32S || platform == PlatformID.Win32Windows || platform == PlatformID.WinCE)
            {
                return "Windows";
            }
            if (platform == PlatformID.Unix)
            {
                return "Unix";
            }
            if (platform == PlatformID.MacOSX)
            {
                return "Mac";
            }
            return "";
        }

        public PlatformInfo()
        {
        }
    }
}
