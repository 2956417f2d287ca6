/*
 * Incremental, event-driven parser for tag markup. Text is appended chunk by chunk to docModel,
 * and Run walks it one char at a time through a state machine whose state lives in parserState, so
 * a construct split across chunks resumes where the last chunk stopped. As each piece ends (text,
 * element start and end, attribute, comment, processing instruction, declaration, bracketed
 * section, entity), a virtual callback runs, which by default forwards to the handler given to the
 * constructor. Positions such as cursor, textStart and tokenStart index docModel, and Compact
 * drops the reported prefix before each append and shifts them all. Callers feed text with G, v or
 * e and finish with D or I, which report pending text and reset everything for a new document.
 */
using System;
using System.Text;
namespace rxo220B
{
    /// <summary> Class that implements a parser for XML-style languages.</summary>
    internal class fwV
    {
        /// <summary>
        /// Bit flags stored per char in T, where a char may carry several. CHAR_IDENTIFIER marks
        /// chars allowed to start a tag name, tested in ID_TAG_OPEN and ID_END_TAG. CHAR_IDENT_NAME
        /// marks chars allowed anywhere in a tag, attribute or entity name. CHAR_WHITESPACE marks
        /// the separators skipped between attributes and trimmed from text.
        /// </summary>
        private const int CHAR_WHITESPACE = 1;
        private const int CHAR_IDENTIFIER = 2;
        private const int CHAR_IDENT_NAME = 4;

        /// <summary>
        /// Values of parserState, each selecting one case in Run; the state is kept between calls
        /// so a chunk may end in the middle of any construct.
        /// </summary>
        private const int ID_INITIAL = 0;
        private const int ID_TAG_NAME = 1;
        private const int ID_TAG_OPEN = 2;
        private const int ID_AFTER_ATTR = 3;
        private const int ID_ATTR_NAME = 4;
        private const int ID_AFTER_ATTR_NAME = 5;
        private const int ID_BEFORE_ATTR_VALUE = 6;
        private const int ID_ATTR_VALUE = 7;
        private const int ID_AFTER_TAG = 8;
        private const int ID_ATTR_VALUE_SINGLE = 11;
        private const int ID_ATTR_VALUE_DOUBLE = 12;
        private const int ID_END_TAG = 13;
        private const int ID_TEXT_ENTITY = 14;
        private const int ID_ATTR_VALUE_ENTITY = 15;
        private const int ID_SINGLE_VALUE_ENTITY = 16;
        private const int ID_DOUBLE_VALUE_ENTITY = 17;
        private const int ID_END_TAG_SKIP = 18;
        private const int ID_COMMENT_START = 19;
        private const int ID_COMMENT = 20;
        private const int ID_PI = 21;
        private const int ID_BANG = 22;
        private const int ID_DECL = 23;
        private const int ID_EVDEFEN = 24;
        private const int ID_EVDEFEN_START = 25;
        private const int ID_DECL_SINGLE = 26;
        private const int ID_DECL_DOUBLE = 27;
        private const int ID_DECL_BRACKET = 28;
        private const int ID_END_TAG_NAME = 29;
        private const int ID_COMMENT_DASH = 30;
        private const int ID_COMMENT_END = 31;
        private const int ID_TEXT_ESCAPE = 32;

        private void InitBlock()
        {
            // Runs first in the constructor, so tagSegmentMarkers exists before ResetState clears
            // the other containers.
            tagSegmentMarkers = new RRt<fwx>();
        }
        private int parserState = 0; //the current parser state
        private string tagName = null; //name of the current element
        private string attrName = null; //name of the current attribute
        /// <summary>Contains document model.</summary>
        protected System.Text.StringBuilder docModel = null;
        /// <summary>Stack of the names of the open elements.</summary>
        protected RRt<string> doctagModel = null;
        /// <summary>Contains logic to parse tags.</summary>
        protected RoC tagModel = null;
        private bool returnElements = true;
        protected fwE tagState = null;
        private fwG nodeState = null;
        /// <summary>Default or initial value for size of tree node book indexer.</summary>
        private int nodeBookSize = 3;
        /// <summary>Flag that indicates whether whitespace at the end of text is kept as text.</summary>
        private bool keepWhitespace = false;
        private bool normalizeAttrName = false;
        /// <summary>
        /// Index in docModel of the next char Run reads. After each parse call it equals
        /// docModel.Length, because Run stops only when cursor reaches the end it was given.
        /// </summary>
        private int cursor = 0;
        /// <summary>
        /// Set in ID_TAG_OPEN to the index of the '&lt;' being examined.
        /// </summary>
        private int tagStart = 0;
        /// <summary>
        /// Everything before flushPos has been reported and may be removed by Compact; it is moved
        /// up to markPos after each event.
        /// </summary>
        private int flushPos = 0;
        /// <summary>
        /// End of the construct being reported, usually just past its '&gt;' or terminator; copied
        /// into flushPos once the event has been sent.
        /// </summary>
        private int markPos = 0;
        /// <summary>
        /// Together with textEnd, the range in docModel of character data not yet reported; v
        /// returns it and FlushText empties it by moving textStart up to textEnd.
        /// </summary>
        private int textStart = 0;
        private int textEnd = 0;
        /// <summary>
        /// Range of the current tag name, attribute name, attribute value, comment, declaration or
        /// instruction body. The public accessors P, e, C and W read it, which is how an attribute
        /// value can be read while MM runs.
        /// </summary>
        private int tokenStart = 0;
        private int tokenEnd = 0;
        /// <summary>
        /// Entity or escape name, from just after the '&amp;' or '_' up to the char that ended it,
        /// excluding both.
        /// </summary>
        private int entityStart = 0;
        private int entityEnd = 0;
        // converted token value
        private RRb tokenReplacement = new RRb();
        // true if the token value contains replacements
        private bool tokenHasReplacements = false;
        /// <summary>
        /// Receiver of the callbacks; it stays null when the constructor's first argument is not an
        /// fft, and then every callback returns without effect.
        /// </summary>
        private fft handler = null;
        private bool isIncompleteRead = true;
        private bool isWarnForDefault = false;
        /// <summary>
        /// When true, '&amp;' and '_' count as plain characters in text and quoted attribute
        /// values, so ID_TEXT_ENTITY, ID_TEXT_ESCAPE and the quoted-value entity states are not
        /// entered.
        /// </summary>
        private bool ignoreEntities = false;
        /// <summary>
        /// When true, ResolveEntity and ResolveEscape skip the A callback, so the handler gets no
        /// chance to change a replacement.
        /// </summary>
        private bool suppressEntityCallback = false;
        /// <summary>
        /// Bit 1 turns on decoding of named and numeric entities in ResolveEntity; bit 2 turns on
        /// _xHHHH_ escapes in ResolveEscape. With a bit clear, that kind of reference is rebuilt
        /// from its source text.
        /// </summary>
        private int decodeOptions = 0;
        /// <summary>
        /// When true, a CR LF pair in text ends the current text event; see ID_INITIAL in Run.
        /// </summary>
        private bool splitLines = false;
        private string declaredEncoding = "";
        private RRt<fwx> tagSegmentMarkers;
        private static fwm reAttrValueIntentifier;
        /// <summary>
        /// Char class table shared by all instances, with 65536 entries, one per UTF-16 code unit,
        /// so indexing it with any char stays in range; each entry is an OR of the CHAR_ flags.
        /// </summary>
        public static byte[] T;
        /// <summary>
        /// Fills T once, before any instance exists or T is first read.
        /// </summary>
        static fwV()
        {
            // In this pattern group 1 is the word before '=', group 2 an optional opening quote,
            // and group 3 the value: everything up to the same quote when one was given, otherwise
            // a run of word chars; the trailing \2? consumes the closing quote. For
            // encoding='UTF-8', group 1 is encoding and group 3 is UTF-8.
            reAttrValueIntentifier = new fwm("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
            T = new byte[65536];
            T[(int)(' ')] |= (byte)CHAR_WHITESPACE;
            T[(int)('\t')] |= (byte)CHAR_WHITESPACE;
            T[(int)('\n')] |= (byte)CHAR_WHITESPACE;
            T[(int)('\r')] |= (byte)CHAR_WHITESPACE;
            T[(int)('\f')] |= (byte)CHAR_WHITESPACE;
            // ':' and '_' may start a name, like the letter ranges below; using |= lets a char
            // collect flags from several statements.
            T[(int)(':')] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
            T[(int)('_')] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
            {
                for (int i = (int)('A'); i <= (int)('Z'); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)('a'); i <= (int)('z'); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0x00C0); i <= (int)(0x00D6); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0x00D8); i <= (int)(0x00F6); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0x00F8); i <= (int)(0x02FF); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0x0370); i <= (int)(0x037D); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0x037F); i <= (int)(0x1FFF); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0x200C); i <= (int)(0x200D); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0x2070); i <= (int)(0x218F); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0x2C00); i <= (int)(0x2FEF); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0x3001); i <= (int)(0xD7FF); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0xF900); i <= (int)(0xFDCF); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            {
                for (int i = (int)(0xFDF0); i <= (int)(0xFFFD); i++) T[i] |= (byte)(CHAR_IDENTIFIER | CHAR_IDENT_NAME);
                ;
            }
            // These chars get only CHAR_IDENT_NAME, so they may continue a name but not start one:
            // "<1" is not taken as a tag, while "a-1" is read as one whole name.
            T[(int)('-')] |= (byte)CHAR_IDENT_NAME;
            T[(int)('.')] |= (byte)CHAR_IDENT_NAME;
            T[(int)(0x00B7)] |= (byte)CHAR_IDENT_NAME;
            {
                for (int i = (int)('0'); i <= (int)('9'); i++) T[i] |= (byte)CHAR_IDENT_NAME;
                ;
            }
            {
                for (int i = (int)(0x0300); i <= (int)(0x036F); i++) T[i] |= (byte)CHAR_IDENT_NAME;
                ;
            }
            {
                for (int i = (int)(0x203F); i <= (int)(0x2040); i++) T[i] |= (byte)CHAR_IDENT_NAME;
                ;
            }
        }
        /// <summary>
        /// Per-instance reference to the shared table T; the same array, not a copy.
        /// </summary>
        private byte[] ID_NAME_CHAR = T;
        /// <summary>
        /// Replaced with a new fwa on every StateReset; its W reads tag, attribute and end-tag
        /// names from the token range.
        /// </summary>
        private fwa escapeDecoder = null;
        /// <summary>Constructor.  Provides default variable initialization.</summary>
        public fwV(object r, object e)
        {
            // InitBlock must come before ResetState, which builds the remaining containers and
            // puts every position at 0.
            InitBlock();
            if (r is fft) handler = (fft)r;
            ResetState();
        }

        /// <summary>Releases the internal objects.</summary>
        public void W()
        {
            // Call this last: I, StateReset and the parse methods use docModel and doctagModel,
            // which stay null afterward.
            doctagModel = null;
            nodeState = null;
            tagModel = null;
            escapeDecoder = null;
            tagState = null;
            docModel = null;
            System.GC.SuppressFinalize(this);
        }

        /// <summary>Sets the entity decoding options.</summary>
        public void D(int options)
        {
            // Read again for each entity, so a change takes effect at the next entity the parser
            // reaches.
            decodeOptions = options;
        }

        /// <summary>Returns whether text is split at line breaks.</summary>
        public bool t()
        {
            bool value = splitLines;
            return value;
        }

        /// <summary>Sets whether text is split at line breaks.</summary>
        public void M(bool value)
        {
            splitLines = value;
        }

        /// <summary>Returns the current text.</summary>
        public string v()
        {
            // Needs textStart <= textEnd. The range uses current docModel positions, so read it
            // during a callback, before the next append compacts the buffer.
            string str = docModel.ToString(textStart, textEnd - textStart);
            return str;
        }

        /// <summary>Returns the token string as literally captured by the parser.</summary>
        public string P()
        {
            // Raw text of the token range with entities still in source form; during a callback
            // this is the attribute value, comment, declaration or instruction body being
            // reported.
            string str = docModel.ToString(tokenStart, tokenEnd - tokenStart);
            return str;
        }

        /// <summary>Returns the current token value with its replacements applied.</summary>
        public string e()
        {
            // A value that had entities is assembled in tokenReplacement by the entity states in
            // Run. The literal run after the last entity still lies between tokenStart and
            // tokenEnd and is handed to tokenReplacement before its text is taken. Otherwise the
            // text comes straight from docModel, and an empty or inverted range gives "", as for a
            // valueless attribute whose tokenStart is one past tokenEnd.
            string str;
            if (tokenHasReplacements)
            {
                if (tokenStart < tokenEnd) tokenReplacement.dU(docModel.ToString(tokenStart, tokenEnd - tokenStart));
                str = tokenReplacement.ToString();
            }
            else if (tokenEnd <= tokenStart) str = "";
            else str = docModel.ToString(tokenStart, tokenEnd - tokenStart);
            return str;
        }

        public string N(int start, int end)
        {
            // Text of docModel from start up to but not including end; the helpers use it for
            // entity names and token text.
            string str = docModel.ToString(start, end - start);
            return str;
        }

        /// <summary>Creates the internal objects; called by the constructor.</summary>
        private void ResetState()
        {
            // Creates the containers kept across resets; StateReset then clears them and builds a
            // fresh docModel and escapeDecoder.
            doctagModel = new RRt<string>();
            nodeState = new fwG();
            tagModel = new RoC();
            StateReset();
        }

        /// <summary>Clears internal parser states, setting them to their initial values.</summary>
        private void StateReset()
        {
            // Every position goes back to 0 so that all of them agree with the new, empty docModel
            // made at the end of this method.
            parserState = ID_INITIAL;
            tagName = "";
            attrName = "";
            cursor = 0;
            tagStart = 0;
            flushPos = 0;
            markPos = 0;
            textStart = 0;
            textEnd = 0;
            tokenStart = 0;
            tokenEnd = 0;
            entityStart = 0;
            entityEnd = 0;
            doctagModel.A();
            nodeState.b();
            tagState = null;
            tagModel.Clear();
            escapeDecoder = new fwa();
            docModel = new System.Text.StringBuilder();
        }

        public string k()
        {
            string str = e();
            return str;
        }

        /// <summary>Copies the current token to the start of the buffer.</summary>
        /// <returns> number of characters copied
        /// </returns>
        public int C(char[] buffer, int pos, int len)
        {
            // Copies min(len, token length) chars from tokenStart into buffer starting at index 0,
            // e.g. a 5-char token with len 3 copies 3 and returns 3; an empty or inverted token
            // copies nothing and returns 0.
            int result = 0;
            if (tokenEnd <= tokenStart) result = 0;
            else
            {
                int m = Math.Min(len, tokenEnd - tokenStart);
                docModel.CopyTo(tokenStart, buffer, 0, m);
                result = m;
            }
            return result;
        }

        /// <summary>
        /// Decodes escape sequences of the current token and returns the decoded string
        /// </summary>
        public string W(fwa ed)
        {
            string str;
            // A token of zero or negative length gives "" without calling ed; otherwise ed.W gets
            // docModel and the token bounds directly.
            bool decodable = tokenEnd - tokenStart > 0;
            if (!decodable)
            {
                str = "";
            }
            else
            {
                str = ed.W(docModel, tokenStart, tokenEnd);
            }
            return str;
        }

        /// <summary>Parses a string as the next part of the document.</summary>
        public void G(string str)
        {
            v(str);
        }

        /// <summary>Finishes the parse.</summary>
        public virtual void D()
        {
            // Reports what is pending and resets, after which the instance can take a new
            // document.
            I();
        }

        /// <summary>Appends a string to the document and parses it.</summary>
        public virtual void v(string str)
        {
            // Compact runs inside AppendText before the text is added, so cursor is already
            // shifted when cursor + l is taken; since cursor equals the buffer length between
            // calls, Run parses exactly the new chars. E.g. a 20-char buffer with flushPos 15
            // loses 15 chars, cursor becomes 5, a 4-char string is added and Run goes from 5 to 9.
            AppendText(str);
            int l = str.Length;
            ParseTo(cursor + l);
        }

        /// <summary>Appends characters to the document and parses them.</summary>
        public virtual void e(char[] str, int pos, int len)
        {
            // A null array or negative pos is ignored; a range past the array's end is cut to it,
            // e.g. length 10, pos 8, len 5 parses 2 chars.
            bool wellFormed = str != null && pos >= 0;
            if (!wellFormed)
            {
                return;
            }
            wellFormed = pos + len <= str.Length;
            if (!wellFormed)
            {
                len = str.Length - pos;
            }
            AppendChars(str, pos, len);
            ParseTo(cursor + len);
        }

        /// <summary>
        /// Reports any pending text and resets the internal state of the parser.
        /// </summary>
        public virtual void I()
        {
            // anyCurrentState is false only when no text is pending and the parser sits between
            // constructs or inside a text entity or escape. Then textEnd moves to cursor, so text
            // read since textStart but not yet closed by '<' is still reported. E.g. after
            // "<a>hello", textStart and textEnd both sit at 'h', textEnd moves to the end and
            // FlushText(0) sends "hello". A half-read tag is dropped by StateReset.
            bool anyCurrentState = textStart < textEnd || parserState != ID_AFTER_TAG && parserState != ID_INITIAL && parserState != ID_TEXT_ENTITY && parserState != ID_TEXT_ESCAPE;
            if (!anyCurrentState)
            {
                textEnd = cursor;
            }
            FlushText(0);
            StateReset();
        }

        private void EmitReplacement(string text)
        {
            // Sends the entity or escape result as a text event of its own. It then marks the
            // source up to markPos as reported and starts the next text at textEnd, which the
            // caller has already moved past the entity.
            if (text.Length > 0)
            {
                q(text);
                flushPos = markPos;
                textStart = textEnd;
            }
        }

        /// <summary>Reports the pending text; mode 0 as text, 1 as whitespace,
        /// 2 as text with its trailing whitespace reported apart, 3 as text without its trailing whitespace.</summary>
        private void FlushText(int mode)
        {
            int end;
            if (textStart < textEnd)
            {
                // The switch runs only while text is pending.
                switch (mode)
                {
                    // Text "hi  " gives q("hi") and MD("  "); with keepWhitespace set, the whole
                    // run goes to q.
                    case 2:
                        end = textEnd;
                        if (!keepWhitespace)
                        {
                            while (end > textStart && (ID_NAME_CHAR[(int)docModel[end - 1]] & CHAR_WHITESPACE) != 0) end--;
                        }
                        if (end > textStart)
                        {
                            q(docModel.ToString(textStart, end - textStart));
                        }
                        if (end < textEnd)
                        {
                            MD(docModel.ToString(end, textEnd - end));
                        }
                        break;
                    case 0:
                        q(v());
                        break;
                    case 1:
                        MD(v());
                        break;
                    case 3:
                        // Sends the trimmed text but leaves textStart at the start of the trailing
                        // whitespace, so that whitespace stays pending; flushPos moves only if
                        // something was sent.
                        end = textEnd;
                        while (end > textStart && (ID_NAME_CHAR[(int)docModel[end - 1]] & CHAR_WHITESPACE) != 0) end--;
                        if (end > textStart)
                        {
                            q(docModel.ToString(textStart, end - textStart));
                            flushPos = markPos;
                        }
                        textStart = end;
                        return;
                }
                // Modes 0 to 2 end here: the reported text and the source up to markPos count as
                // consumed.
                flushPos = markPos;
                textStart = textEnd;
            }
            else if (keepWhitespace || parserState != ID_AFTER_TAG)
            {
                // With nothing pending, textStart jumps to cursor so the next text starts there;
                // right after a tag, unless whitespace is kept, textStart stays where the tag code
                // put it.
                textStart = cursor;
            }
        }

        /// <summary>Decodes a predefined or numeric entity reference.</summary>
        private void DecodeEntity(System.Text.StringBuilder sb, int start, int end, RRb result)
        {
            // len counts only the name, without '&' and terminator: "lt" and "gt" have 2, "amp" 3,
            // "apos" and "quot" 4. Names are matched case-sensitively.
            int len = end - start;
            if (len == 2 && sb[start] == 'l' && sb[start + 1] == 't') result.dU('<');
            else if (len == 2 && sb[start] == 'g' && sb[start + 1] == 't') result.dU('>');
            else if (len == 3 && sb[start] == 'a' && sb[start + 1] == 'm' && sb[start + 2] == 'p') result.dU('&');
            else if (len == 4 && sb[start] == 'a' && sb[start + 1] == 'p' && sb[start + 2] == 'o' && sb[start + 3] == 's') result.dU('\'');
            else if (len == 4 && sb[start] == 'q' && sb[start + 1] == 'u' && sb[start + 2] == 'o' && sb[start + 3] == 't') result.dU('"');
            else if (len > 0 && sb[start] == '#')
            {
                try
                {
                    // '#' plus lowercase 'x' is hex, any other '#' decimal: "#x41" parses 0x41 =
                    // 65 and "#65" parses 65, both giving 'A', while "#X41" fails the decimal
                    // parse. A failed parse lands in the empty catch, so nothing is passed to
                    // result.
                    if (sb[start + 1] == 'x')
                    {
                        string hex = sb.ToString(start + 2, end - (start + 2));
                        result.dU((char)int.Parse(hex, System.Globalization.NumberStyles.HexNumber));
                    }
                    else
                    {
                        result.dU((char)int.Parse(sb.ToString(start + 1, end - (start + 1))));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private string ResolveEntity(char terminator)
        {
            // terminator is the char that ended the name. A ';' belongs to the entity and goes
            // into the rebuilt form; any other char does not, since the caller reads it again as
            // text.
            RRb result = new RRb(16);
            if ((decodeOptions & 1) != 0)
            {
                DecodeEntity(docModel, entityStart, entityEnd, result);
            }
            if (result.q() == 0)
            {
                // The source form is rebuilt piece by piece: for "&foo;" the pieces '&', "foo" and
                // ';' are passed to result, for "&foo " only '&' and "foo".
                string raw = N(entityStart, entityEnd);
                result.dU('&');
                result.dU(raw);
                if (terminator == ';') result.dU(terminator);
            }
            if (!suppressEntityCallback)
            {
                // The callback gets the bare entity name and result, and may swap in another
                // replacement before result is turned into a string.
                A(N(entityStart, entityEnd), result);
            }
            return result.ToString();
        }

        /// <summary>Decodes an escape of the form _xHHHH_.</summary>
        private void DecodeUnicodeEscape(System.Text.StringBuilder sb, int start, int end, RRb result)
        {
            // Needs 'x' plus exactly four more chars: "_x0041_" has the name "x0041" and parses
            // 0x41, 'A'; "_x41_" and "_X0041_" pass nothing.
            if (sb[start] == 'x' && end - (start + 1) == 4)
            {
                try
                {
                    string hex = sb.ToString(start + 1, end - (start + 1));
                    result.dU((char)int.Parse(hex, System.Globalization.NumberStyles.HexNumber));
                }
                catch (Exception)
                {
                }
            }
        }

        private string ResolveEscape(char terminator)
        {
            RRb result = new RRb(16);
            // Only an escape closed by '_' is decoded; the rebuilt form is '_', the name, and the
            // closing '_' when there was one.
            if ((decodeOptions & 2) != 0 && terminator == '_')
            {
                DecodeUnicodeEscape(docModel, entityStart, entityEnd, result);
            }
            if (result.q() == 0)
            {
                string raw = N(entityStart, entityEnd);
                result.dU('_');
                result.dU(raw);
                if (terminator == '_') result.dU(terminator);
            }
            if (!suppressEntityCallback)
            {
                A(N(entityStart, entityEnd), result);
            }
            return result.ToString();
        }

        private void EndTagName()
        {
            // tagName comes from the token range; tokenStart then moves to cursor for the first
            // attribute, and attrName is cleared.
            tagName = escapeDecoder.W(docModel, tokenStart, tokenEnd);
            tokenStart = cursor;
            attrName = "";
        }

        private void EndAttrName()
        {
            attrName = escapeDecoder.W(docModel, tokenStart, tokenEnd);
            tokenStart = cursor;
        }

        private void EndAttrValue()
        {
            // MM runs while tokenStart and tokenEnd still bound the value, so it can be read with
            // e or P; only then is the token reset and tokenHasReplacements cleared for the next
            // value.
            MM(attrName);
            attrName = "";
            tokenStart = cursor;
            tokenHasReplacements = false;
        }

        private void EmitEmptyElement()
        {
            // Begin and end events back to back, for a tag that closes itself.
            BeginElement(true);
            EndElement(true);
        }

        private void BeginElement(bool isEmpty)
        {
            // tagName goes to doctagModel before the begin event, for EndElement to use; the
            // prefix is always empty and the name doubles as the qualified name.
            doctagModel.q(tagName);
            l("", tagName, tagName, isEmpty);
        }

        private void EndElement(bool isEmpty)
        {
            // Pending text is reported first so it comes before the end event.
            FlushText(0);
            string name = doctagModel.h();
            // A self-closing tag reports its own tagName. Otherwise the string from
            // doctagModel.h() is kept when its length matches the end tag's token, and the end
            // tag's own text is used when it does not: if h() returns "ab", "</abc>" reports "abc"
            // but "</ax>" reports "ab".
            if (isEmpty)
            {
                name = tagName;
            }
            else if (name.Length != tokenEnd - tokenStart)
            {
                name = escapeDecoder.W(docModel, tokenStart, tokenEnd);
            }
            R("", name, name, isEmpty);
            // tokenStart and flushPos move past the end tag so Compact may drop it.
            tokenStart = cursor;
            flushPos = markPos;
        }

        private void EndComment()
        {
            // P here spans the comment body between "<!--" and "--".
            FlushText(0);
            MW(P());
            flushPos = markPos;
        }

        /// <summary>Reports a processing instruction and picks up its encoding attribute.</summary>
        private void EndProcessingInstruction()
        {
            FlushText(0);
            // The token runs from after "<?" to before "?>". RRR.M gets the text and the index
            // past its first space, and its result is matched with the pattern; each name accepted
            // by RRR.A against "encoding" stores its group 3 in declaredEncoding, so with several
            // the last one wins. The whole body, attributes included, then goes to Mc.
            string text = tokenStart < tokenEnd ? N(tokenStart, tokenEnd) : "";
            int space = text.IndexOf(" ");
            if (space > -1)
            {
                string attributes = RRR.M(text, space + 1);
                fwY match = reAttrValueIntentifier.q(attributes);
                if (match.Y())
                {
                    do
                    {
                        string name = match.O(1);
                        string value = match.O(3);
                        if (RRR.A(name, "encoding"))
                        {
                            declaredEncoding = value;
                        }
                    } while (match.v());
                }
            }
            Mc(text);
            flushPos = markPos;
            tokenStart = cursor;
        }

        private void EndDeclaration()
        {
            FlushText(0);
            // P spans from after "<!" to before '>', so "<!DOCTYPE x>" gives "DOCTYPE x".
            MG(P());
            flushPos = markPos;
        }

        private void EndEvdeFen()
        {
            // header is the token, from after "<![" to the inner '[' or to the ']' before '>';
            // content is the text range when a '[' was found. For "<![X[abc]]>" b gets "X" and
            // "abc".
            string header = P();
            string content = "";
            if (textEnd > textStart)
            {
                content = v();
            }
            b(header.Trim(), content);
            flushPos = markPos;
            // Text and token both restart past the section.
            textStart = cursor;
            tokenStart = cursor;
        }

        /// <summary>Removes the consumed part of the buffer and shifts the positions.</summary>
        private void Compact()
        {
            // In ID_INITIAL, pending text may start before flushPos; only the part before
            // textStart is removed and flushPos is pulled back to it, so that text survives. E.g.
            // flushPos 10 and textStart 6 remove 6 chars, and every position then drops by 6.
            if (parserState == ID_INITIAL && textStart < flushPos)
            {
                docModel.Remove(0, textStart);
                flushPos = textStart;
            }
            else if (flushPos > 0)
            {
                // Removal is capped at the buffer length.
                docModel.Remove(0, flushPos < docModel.Length ? flushPos : docModel.Length);
            }
            if (flushPos > 0)
            {
                // Each position shifts down by the removed count, and any that pointed into the
                // removed part becomes 0.
                tokenStart = tokenStart < flushPos ? 0 : tokenStart - flushPos;
                tokenEnd = tokenEnd < flushPos ? 0 : tokenEnd - flushPos;
                textStart = textStart < flushPos ? 0 : textStart - flushPos;
                textEnd = textEnd < flushPos ? 0 : textEnd - flushPos;
                markPos = markPos < flushPos ? 0 : markPos - flushPos;
                cursor = cursor < flushPos ? 0 : cursor - flushPos;
                entityStart = entityStart < flushPos ? 0 : entityStart - flushPos;
                entityEnd = entityEnd < flushPos ? 0 : entityEnd - flushPos;
                flushPos = 0;
            }
        }

        private void AppendText(string str)
        {
            // Compacting first keeps the buffer to the unreported tail plus the new text.
            Compact();
            docModel.Append(str);
        }

        private void AppendChars(char[] str, int pos, int len)
        {
            Compact();
            docModel.Append(str, pos, len);
        }

        private void ParseTo(int end)
        {
            Run(end);
        }

        /// <summary>Runs the parser over the buffer up to the given position.</summary>
        private void Run(int end)
        {
            // Each case handles the char just read in the current state. Inner loops consume runs
            // of chars and return when cursor reaches end, leaving parserState so the next call
            // continues the same run; a cursor-- makes the loop read the same char again in the
            // new state. For "<a x='1'>t</a>": the space ends the name and sends the begin event,
            // '=' ends the attribute name, the second quote sends MM, '<' sends "t" as text, and
            // '>' after "/a" sends the end event.
            while (cursor != end)
            {
                char ch = docModel[cursor++];
                string replacement;
                switch (parserState)
                {
                    case ID_TAG_OPEN:
                        // The char after '<' decides: a name start or '/', '?' or '!' opens a tag;
                        // anything else, as in "a < b", makes the '<' text by starting textStart
                        // at it.
                        tagStart = cursor - 2;
                        if ((ID_NAME_CHAR[(int)ch] & CHAR_IDENTIFIER) != 0 || ch == '/' || ch == '?' || ch == '!')
                        {
                            parserState = ID_TAG_NAME;
                        }
                        else
                        {
                            textStart = cursor - 2;
                            parserState = ID_INITIAL;
                        }
                        // the character is read again in the new state
                        cursor--;
                        break;
                    case ID_TAG_NAME:
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_IDENT_NAME) != 0)
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        // Whitespace after the name begins the element at once, so attribute
                        // events come after the begin event.
                        if ((ID_NAME_CHAR[(int)ch] & CHAR_WHITESPACE) != 0)
                        {
                            tokenEnd = cursor - 1;
                            EndTagName();
                            textStart = cursor;
                            if (docModel[cursor - 2] == '/') EmitEmptyElement();
                            else BeginElement(false);
                            parserState = ID_AFTER_ATTR;
                            break;
                        }
                        // '/' directly after '<' starts an end tag, '!' a comment, declaration or
                        // bracketed section, and '?' a processing instruction; pending text is
                        // reported before the last two.
                        markPos = cursor;
                        if (ch == '/' && docModel[cursor - 2] == '<')
                        {
                            parserState = ID_END_TAG;
                            tokenStart = cursor;
                            break;
                        }
                        if (ch == '!')
                        {
                            tokenStart = cursor;
                            FlushText(0);
                            parserState = ID_BANG;
                            break;
                        }
                        if (ch == '?')
                        {
                            tokenStart = cursor;
                            FlushText(0);
                            parserState = ID_PI;
                            break;
                        }
                        // Any other char ends the name: '/', as in "<a/>", begins an empty element
                        // and leaves the '>' to ID_AFTER_ATTR; anything else begins a normal
                        // element.
                        tokenEnd = cursor - 1;
                        EndTagName();
                        textStart = cursor;
                        if (ch == '/')
                        {
                            BeginElement(true);
                            parserState = ID_AFTER_ATTR;
                        }
                        else
                        {
                            BeginElement(false);
                            parserState = ID_AFTER_TAG;
                        }
                        break;
                    case ID_AFTER_TAG:
                        // Reports as whitespace any text between textStart and the current char,
                        // then reads the char again as text.
                        if (ch == '<' || !keepWhitespace)
                        {
                            markPos = cursor - 1;
                            textEnd = cursor - 1;
                            tokenStart = cursor - 1;
                            FlushText(1);
                        }
                        parserState = ID_INITIAL;
                        // the character is read again as text
                        cursor--;
                        break;
                    case ID_INITIAL:
                        // Scans text until '<' or, unless ignoreEntities, '&' or '_'.
                        while (ch != '<' && ((ch != '&' && ch != '_') || ignoreEntities))
                        {
                            // With splitLines, a CR followed by LF in the same chunk ends a line:
                            // textEnd takes in the LF, and for "ab\r\n" FlushText(2) sends "ab" as
                            // text and "\r\n" as whitespace. A CR that is the last char of a chunk
                            // is not paired.
                            if (ch == '\r' && splitLines && cursor < end && docModel[cursor] == '\n')
                            {
                                cursor++;
                                markPos = cursor - 1;
                                textEnd = cursor;
                                FlushText(2);
                            }
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        if (ch == '<')
                        {
                            markPos = cursor - 1;
                            textEnd = cursor - 1;
                            tokenStart = cursor;
                            FlushText(2);
                            parserState = ID_TAG_OPEN;
                        }
                        else
                        {
                            // '&' starts an entity and '_' an escape; textEnd stops before it so
                            // the text up to there can be flushed first.
                            textEnd = cursor - 1;
                            entityStart = cursor;
                            parserState = ch == '&' ? ID_TEXT_ENTITY : ID_TEXT_ESCAPE;
                        }
                        break;
                    case ID_AFTER_ATTR:
                        // Skips whitespace and '/' between attributes, with textStart following so
                        // it ends just past them.
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_WHITESPACE) != 0 || ch == '/')
                        {
                            textStart = cursor;
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        // A '/' just before '>' means "/>" and ends the element begun at its name;
                        // flushPos moves past the tag either way.
                        if (ch == '>')
                        {
                            markPos = cursor;
                            textStart = cursor;
                            if (docModel[cursor - 2] == '/') EndElement(true);
                            parserState = ID_AFTER_TAG;
                            flushPos = markPos;
                        }
                        else
                        {
                            tokenStart = cursor - 1;
                            parserState = ID_ATTR_NAME;
                        }
                        break;
                    case ID_ATTR_NAME:
                        // The name ends at '=', whitespace, '>' or '/'. In the last two cases the
                        // attribute is sent at once with an empty value, because EndAttrName left
                        // tokenStart one past tokenEnd.
                        if (ch == '=')
                        {
                            tokenEnd = cursor - 1;
                            EndAttrName();
                            parserState = ID_BEFORE_ATTR_VALUE;
                        }
                        else if ((ID_NAME_CHAR[(int)ch] & CHAR_WHITESPACE) != 0)
                        {
                            tokenEnd = cursor - 1;
                            EndAttrName();
                            parserState = ID_AFTER_ATTR_NAME;
                            tokenStart = cursor;
                        }
                        else if (ch == '>')
                        {
                            // A name followed straight by '>' becomes an attribute with an empty
                            // value. The element was already begun, so only "/>" ends it here.
                            tokenEnd = cursor - 1;
                            EndAttrName();
                            tokenEnd = cursor - 1;
                            EndAttrValue();
                            textStart = cursor;
                            if (docModel[cursor - 2] == '/') EndElement(true);
                            parserState = ID_AFTER_TAG;
                        }
                        else if (ch == '/')
                        {
                            tokenEnd = cursor - 1;
                            EndAttrName();
                            tokenEnd = cursor - 1;
                            EndAttrValue();
                            // After the '/', the state looks for '>' or another name, as after
                            // whitespace.
                            parserState = ID_AFTER_ATTR_NAME;
                        }
                        break;
                    case ID_AFTER_ATTR_NAME:
                        // After "name " the next non-space char decides: '=' brings a value, while
                        // '>' or another name ends this attribute without one, and a new name
                        // starts at this char.
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_WHITESPACE) != 0)
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        // tokenStart and tokenEnd are both cursor - 1 in the '>' and default
                        // cases, so an attribute ended here has an empty value.
                        tokenStart = cursor - 1;
                        switch (ch)
                        {
                            case '=':
                                parserState = ID_BEFORE_ATTR_VALUE;
                                break;
                            case '>':
                                markPos = cursor;
                                tokenEnd = cursor - 1;
                                EndAttrValue();
                                if (docModel[cursor - 2] == '/') EndElement(true);
                                parserState = ID_AFTER_TAG;
                                break;
                            default:
                                tokenEnd = cursor - 1;
                                EndAttrValue();
                                tokenStart = cursor - 1;
                                parserState = ID_ATTR_NAME;
                                break;
                        }
                        break;
                    case ID_BEFORE_ATTR_VALUE:
                        // Whitespace may sit between '=' and the value.
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_WHITESPACE) != 0)
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        switch (ch)
                        {
                            // A quoted value's token starts after the quote; an unquoted value's
                            // at its first char.
                            case '"':
                                parserState = ID_ATTR_VALUE_DOUBLE;
                                tokenStart = cursor;
                                break;
                            case '\'':
                                parserState = ID_ATTR_VALUE_SINGLE;
                                tokenStart = cursor;
                                break;
                            case '>':
                                markPos = cursor;
                                tokenEnd = cursor - 1;
                                EndAttrValue();
                                if (docModel[cursor - 2] == '/') EndElement(true);
                                parserState = ID_AFTER_TAG;
                                break;
                            // A value opening with '&' enters the entity state at once.
                            // tokenReplacement.Y(0) runs here directly, while ID_ATTR_VALUE and
                            // the quoted states call it only on a value's first entity, guarded by
                            // tokenHasReplacements.
                            case '&':
                                parserState = ID_ATTR_VALUE_ENTITY;
                                entityStart = cursor;
                                tokenHasReplacements = true;
                                tokenReplacement.Y(0);
                                break;
                            default:
                                tokenStart = cursor - 1;
                                parserState = ID_ATTR_VALUE;
                                break;
                        }
                        break;
                    case ID_ATTR_VALUE:
                        // An unquoted value ends at whitespace or '>'; '&' starts an entity.
                        while (ch != '&' && (ID_NAME_CHAR[(int)ch] & CHAR_WHITESPACE) == 0 && ch != '>')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        if (ch == '&')
                        {
                            if (!tokenHasReplacements)
                            {
                                tokenHasReplacements = true;
                                tokenReplacement.Y(0);
                            }
                            // tokenEnd marks the end of the literal run before '&', which the
                            // entity state hands on together with the replacement.
                            tokenEnd = cursor - 1;
                            parserState = ID_ATTR_VALUE_ENTITY;
                            entityStart = cursor;
                        }
                        else
                        {
                            // In "<a b=c/>", tokenEnd is pulled back one so the value is "c", not
                            // "c/", and the element is ended after MM.
                            bool isClose = ch == '>';
                            tokenEnd = cursor - 1;
                            bool selfClosing = docModel[cursor - 2] == '/';
                            if (isClose && selfClosing)
                            {
                                tokenEnd = cursor - 2;
                            }
                            markPos = cursor;
                            EndAttrValue();
                            if (isClose)
                            {
                                textStart = cursor;
                                if (selfClosing) EndElement(true);
                                parserState = ID_AFTER_TAG;
                            }
                            else
                            {
                                parserState = ID_AFTER_ATTR;
                            }
                        }
                        break;
                    case ID_ATTR_VALUE_SINGLE:
                        // Reads to the closing quote; '&' hands off to ID_SINGLE_VALUE_ENTITY
                        // unless ignoreEntities, with tokenEnd marking the literal run before it.
                        while (ch != '\'' && (ch != '&' || ignoreEntities))
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        if (ch == '\'')
                        {
                            tokenEnd = cursor - 1;
                            EndAttrValue();
                            parserState = ID_AFTER_ATTR;
                        }
                        else
                        {
                            if (!tokenHasReplacements)
                            {
                                tokenHasReplacements = true;
                                tokenReplacement.Y(0);
                            }
                            tokenEnd = cursor - 1;
                            entityStart = cursor;
                            parserState = ID_SINGLE_VALUE_ENTITY;
                        }
                        break;
                    case ID_ATTR_VALUE_DOUBLE:
                        // Same steps as the single-quoted case, for '"'.
                        while (ch != '"' && (ch != '&' || ignoreEntities))
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        if (ch == '"')
                        {
                            tokenEnd = cursor - 1;
                            EndAttrValue();
                            parserState = ID_AFTER_ATTR;
                        }
                        else
                        {
                            if (!tokenHasReplacements)
                            {
                                tokenHasReplacements = true;
                                tokenReplacement.Y(0);
                            }
                            tokenEnd = cursor - 1;
                            entityStart = cursor;
                            parserState = ID_DOUBLE_VALUE_ENTITY;
                        }
                        break;
                    case ID_END_TAG:
                        // Right after "</", a char that can't start a name, as in "</ " or "</1",
                        // sends the parser back to ID_INITIAL with textStart stepped back one, and
                        // the char is read again.
                        if (docModel[cursor - 2] == '/' && (ID_NAME_CHAR[(int)ch] & CHAR_IDENTIFIER) == 0)
                        {
                            textStart--;
                            parserState = ID_INITIAL;
                            cursor--;
                            break;
                        }
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_IDENT_NAME) != 0)
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        // The end tag's name is tokenStart to tokenEnd; the char after it is read
                        // again in ID_END_TAG_NAME.
                        parserState = ID_END_TAG_NAME;
                        tokenEnd = cursor - 1;
                        // the character after the name is read again
                        cursor--;
                        break;
                    case ID_END_TAG_NAME:
                        // Whitespace after the name is skipped one char per pass. The first other
                        // char ends the element, and if it is not '>', ID_END_TAG_SKIP consumes
                        // the rest up to '>'.
                        if ((ID_NAME_CHAR[(int)ch] & CHAR_WHITESPACE) == 0)
                        {
                            markPos = cursor;
                            EndElement(false);
                            parserState = ch != '>' ? ID_END_TAG_SKIP : ID_AFTER_TAG;
                        }
                        break;
                    case ID_END_TAG_SKIP:
                        // Unlike the other tag ends, this returns to ID_INITIAL rather than
                        // ID_AFTER_TAG.
                        if (ch == '>')
                        {
                            parserState = ID_INITIAL;
                        }
                        break;
                    case ID_EVDEFEN_START:
                        // After "<![", reads the header up to the inner '['. A "]>" before any '['
                        // ends the section with no content, the header then stopping before the
                        // ']'.
                        while (ch != '[' && !(ch == '>' && docModel[cursor - 2] == ']'))
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        if (ch == '[')
                        {
                            parserState = ID_EVDEFEN;
                            textStart = cursor;
                            tokenEnd = cursor - 1;
                        }
                        else
                        {
                            markPos = cursor;
                            tokenEnd = cursor - 2;
                            EndEvdeFen();
                            parserState = ID_INITIAL;
                        }
                        break;
                    case ID_EVDEFEN:
                        // Content runs until "]]>", and textEnd stops before the two brackets. For
                        // "<![X[abc]]>", tokenStart 3 and tokenEnd 4 hold "X", textStart is 5, and
                        // at the '>' in index 10 textEnd becomes 8, so the content is "abc".
                        while (!(ch == '>' && docModel[cursor - 2] == ']' && docModel[cursor - 3] == ']'))
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        markPos = cursor;
                        textEnd = cursor - 3;
                        EndEvdeFen();
                        parserState = ID_INITIAL;
                        break;
                    case ID_BANG:
                        // The char after "<!" chooses: '[' a bracketed section, '-' a possible
                        // comment, '>' an empty "<!>" that sends nothing, anything else a
                        // declaration.
                        switch (ch)
                        {
                            case '[':
                                tokenStart = cursor;
                                parserState = ID_EVDEFEN_START;
                                break;
                            case '-':
                                parserState = ID_COMMENT_START;
                                break;
                            case '>':
                                textStart = cursor;
                                parserState = ID_AFTER_TAG;
                                break;
                            default:
                                parserState = ID_DECL;
                                break;
                        }
                        break;
                    case ID_DECL:
                        // Reads to '>', but quoted strings and bracketed parts are skipped whole,
                        // so a '>' inside them does not end the declaration.
                        while (ch != '>' && ch != '[' && ch != '"' && ch != '\'')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        switch (ch)
                        {
                            case '>':
                                markPos = cursor;
                                tokenEnd = cursor - 1;
                                EndDeclaration();
                                parserState = ID_AFTER_TAG;
                                break;
                            case '[':
                                parserState = ID_DECL_BRACKET;
                                break;
                            case '"':
                                parserState = ID_DECL_DOUBLE;
                                break;
                            case '\'':
                                parserState = ID_DECL_SINGLE;
                                break;
                        }
                        break;
                    case ID_DECL_BRACKET:
                        // The bracketed part ends at the first ']', and scanning resumes in
                        // ID_DECL.
                        while (ch != ']')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        parserState = ID_DECL;
                        break;
                    case ID_DECL_SINGLE:
                        while (ch != '\'')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        parserState = ID_DECL;
                        break;
                    case ID_DECL_DOUBLE:
                        while (ch != '"')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        parserState = ID_DECL;
                        break;
                    case ID_TEXT_ENTITY:
                        // The name runs to the first char that is neither a name char nor '#'. The
                        // text before '&' is sent, then the replacement as a text event of its
                        // own.
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_IDENT_NAME) != 0 || ch == '#')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        markPos = cursor;
                        entityEnd = cursor - 1;
                        FlushText(0);
                        replacement = ResolveEntity(ch);
                        // A ';' is part of the entity and skipped; any other ending char is read
                        // again as text. For "a&lt;b" the events are "a", then the replacement
                        // built for "lt", then later text starting at "b".
                        textEnd = ch == ';' ? cursor : cursor - 1;
                        EmitReplacement(replacement);
                        parserState = ID_INITIAL;
                        if (ch != ';')
                        {
                            cursor--;
                        }
                        break;
                    case ID_ATTR_VALUE_ENTITY:
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_IDENT_NAME) != 0 || ch == '#')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        markPos = cursor;
                        entityEnd = cursor - 1;
                        // The literal run and the replacement both go to tokenReplacement, and the
                        // value continues unquoted; after ';' the next literal run starts past it,
                        // otherwise the ending char is read again.
                        replacement = ResolveEntity(ch);
                        // The literal run may be empty or inverted, as for a value opening with
                        // '&', where tokenEnd still marks the attribute name's end; the check
                        // keeps such a range out.
                        if (tokenEnd > tokenStart)
                        {
                            tokenReplacement.dU(N(tokenStart, tokenEnd));
                        }
                        tokenReplacement.dU(replacement);
                        parserState = ID_ATTR_VALUE;
                        if (ch != ';') cursor--;
                        else tokenStart = cursor;
                        break;
                    case ID_SINGLE_VALUE_ENTITY:
                        // Same steps as ID_ATTR_VALUE_ENTITY, returning to ID_ATTR_VALUE_SINGLE.
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_IDENT_NAME) != 0 || ch == '#')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        markPos = cursor;
                        entityEnd = cursor - 1;
                        replacement = ResolveEntity(ch);
                        tokenReplacement.dU(N(tokenStart, tokenEnd));
                        tokenReplacement.dU(replacement);
                        parserState = ID_ATTR_VALUE_SINGLE;
                        if (ch != ';') cursor--;
                        else tokenStart = cursor;
                        break;
                    case ID_DOUBLE_VALUE_ENTITY:
                        // Same steps as ID_ATTR_VALUE_ENTITY, returning to ID_ATTR_VALUE_DOUBLE.
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_IDENT_NAME) != 0 || ch == '#')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        markPos = cursor;
                        entityEnd = cursor - 1;
                        replacement = ResolveEntity(ch);
                        tokenReplacement.dU(N(tokenStart, tokenEnd));
                        tokenReplacement.dU(replacement);
                        parserState = ID_ATTR_VALUE_DOUBLE;
                        if (ch != ';') cursor--;
                        else tokenStart = cursor;
                        break;
                    case ID_PI:
                        // Reads to "?>"; the body sent runs from after "<?" to before "?>".
                        while (!(ch == '>' && docModel[cursor - 2] == '?'))
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        markPos = cursor;
                        tokenEnd = cursor - 2;
                        EndProcessingInstruction();
                        parserState = ID_AFTER_TAG;
                        break;
                    case ID_COMMENT_START:
                        // A second '-' starts the body after "<!--"; "<!-x" is read as a
                        // declaration instead.
                        if (ch == '-')
                        {
                            tokenStart = cursor;
                            parserState = ID_COMMENT;
                        }
                        else
                        {
                            parserState = ID_DECL;
                        }
                        break;
                    case ID_COMMENT:
                        // A '-' in the body moves to ID_COMMENT_DASH, and a non-'-' after it
                        // returns here.
                        while (ch != '-')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        parserState = ID_COMMENT_DASH;
                        break;
                    case ID_COMMENT_DASH:
                        if (ch == '-')
                        {
                            // For "<!--x-->", tokenStart is 4 and the second '-' gives tokenEnd 5,
                            // so MW gets "x"; markPos 8 already lies past the '>' that
                            // ID_COMMENT_END will read.
                            markPos = cursor + 1;
                            tokenEnd = cursor - 2;
                            EndComment();
                            parserState = ID_COMMENT_END;
                        }
                        else
                        {
                            parserState = ID_COMMENT;
                        }
                        break;
                    case ID_COMMENT_END:
                        // Any "--" ends the comment, so a char other than '>' right after it makes
                        // fwk be thrown.
                        if (ch != '>')
                        {
                            throw new fwk(204, "Invalid XML: extra characters in comment declaration.");
                        }
                        textStart = cursor;
                        parserState = ID_AFTER_TAG;
                        break;
                    case ID_TEXT_ESCAPE:
                        // The escape name runs over name chars up to '_'.
                        while ((ID_NAME_CHAR[(int)ch] & CHAR_IDENT_NAME) != 0 && ch != '_')
                        {
                            if (cursor == end) return;
                            ch = docModel[cursor++];
                        }
                        markPos = cursor;
                        entityEnd = cursor - 1;
                        FlushText(0);
                        replacement = ResolveEscape(ch);
                        textEnd = cursor;
                        EmitReplacement(replacement);
                        parserState = ID_INITIAL;
                        // Without a closing '_', textStart and cursor step back onto the ending
                        // char so it is read again as text, and flushPos and markPos follow. For
                        // "a_b c", "a" is sent, then the escape result for "b", and the space
                        // starts the next text.
                        if (ch != '_')
                        {
                            textStart--;
                            cursor--;
                            flushPos = markPos = cursor;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>Overridable parsing callback function for text.</summary>
        public virtual void q(string text)
        {
            // The callbacks below, except A, share this shape: with no handler they return,
            // otherwise they pass their arguments straight to one handler method.
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.np(text);
        }

        public virtual void I(string attribute, string value)
        {
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.KU(attribute, value);
        }

        public virtual void t(string text)
        {
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.nm(text);
        }

        /// <summary>Overridable parsing callback function for whitespace.</summary>
        public virtual void MD(string text)
        {
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.nn(text);
        }

        /// <summary>Overridable parsing callback function for entity replacements;
        /// the handler may change the replacement text.</summary>
        public virtual void A(string name, RRb buff)
        {
            // vector of size 1
            string[] args;
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            // Kr gets the current replacement in a one-element array and may put another string in
            // args[0]; args[0] is then passed back into buff after buff.Y(0), which is how
            // ResolveEntity and ResolveEscape see the change.
            args = new string[] { buff.ToString() };
            handler.Kr(name, args);
            buff.Y(0);
            buff.dU(args[0]);
        }

        /// <summary>Overridable parsing callback function for element begin events.</summary>
        public virtual void l(string prefix, string name, string qualifiedName, bool isEmpty)
        {
            // Called from BeginElement, before any attribute of that element.
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.JT(prefix, name, qualifiedName, isEmpty);
        }

        /// <summary>Overridable parsing callback function for element end events.</summary>
        public virtual void R(string prefix, string name, string qualifiedName, bool isEmpty)
        {
            // Pending text has already been reported; for a self-closing tag isEmpty is true and
            // the name is the begin tag's own.
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.Js(prefix, name, qualifiedName, isEmpty);
        }

        /// <summary>Overridable parsing callback function for element attribute events.</summary>
        public virtual void MM(string attribute)
        {
            // The value is not passed; during this call it is read through the token accessors.
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.JJQ(attribute);
        }

        /// <summary>Overridable parsing callback function for processing instructions.</summary>
        public virtual void Mc(string decl)
        {
            // decl is the whole instruction body, after declaredEncoding has been taken from it.
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.ng(decl);
        }

        /// <summary>Overridable parsing callback function for comments.</summary>
        public virtual void MW(string cmt)
        {
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.nQ(cmt);
        }

        /// <summary>Overridable parsing callback function for EVDEFEN sections.</summary>
        public virtual void b(string header, string elementContent)
        {
            // header is trimmed; elementContent is "" when the section had no '[' part.
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.Kg(header, elementContent);
        }

        /// <summary>Overridable parsing callback function for declarations.</summary>
        public virtual void MG(string doctype)
        {
            bool handleStub = handler != null;
            if (!handleStub)
            {
                return;
            }
            handler.nr(doctype);
        }
    }
}
