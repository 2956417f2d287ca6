/*
 * Parses a krb5-style configuration file one character at a time and reports its structure to an
 * IConfigHandler. Bytes read from a file are fed to a ChunkDecoder created with this parser as its
 * IParserHandler. ProcessChars runs each character through ProcessChar, a state machine over
 * section headers, tag = value lines, nested brace blocks, comments and include directives. Each
 * tag is reported with PushName before its value or nested block, and an open header section is
 * closed at the next header or at the end of input. Include and includedir directives parse other
 * files with a child parser that shares the handler and the include directories.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class Krb5ConfigParser : IParserHandler
    {
        /// <summary>
        /// Holds one of the ParserState constants; it is kept across chunks, so a token may span
        /// several reads.
        /// </summary>
        private int state;

        private IConfigHandler handler;

        private ChunkDecoder decoder;

        private SqlBuilder buffer;

        /// <summary>
        /// Starts at -1 and grows with each [header]; from 0 on, a new header or the end of input
        /// first closes the open section.
        /// </summary>
        private int sectionIndex;

        /// <summary>
        /// Directories searched for include names that have no directory part; created by the first
        /// AddIncludeDir call and shared with child parsers.
        /// </summary>
        private ItemList<string> includeDirs;

        /// <summary>
        /// Set when '{' follows '%' inside a value, so that the next '}' is kept as text instead of
        /// closing a block; for example, the value %{realm} stays as written.
        /// </summary>
        private bool literalBrace = false;

        /// <summary>
        /// The last tag name, used only in the error text for a missing '='.
        /// </summary>
        private String lastTag = "";

        /// <summary>
        /// Constructor.
        /// </summary>
        public Krb5ConfigParser(IConfigHandler configHandler)
        {
            handler = configHandler;
            decoder = new ChunkDecoder(1024, this);
            state = 0;
            sectionIndex = -1;
            buffer = new SqlBuilder(100);
        }

        public void AddIncludeDir(string dir)
        {
            if (includeDirs == null)
            {
                includeDirs = new ItemList<string>();
            }
            includeDirs.Add(dir);
        }

        public void ParseFile(string path)
        {
            ConfigFile file = new ConfigFile(path);
            string parent;
            // When file.V() or file.Q() is false, Fail throws and nothing is parsed.
            if (!file.V() || !file.Q())
            {
                Fail("Unable to open the file '" + path + "'");
            }
            file = new ConfigFile(path).o();
            parent = file.y();
            // A non-empty file.y() is registered as an include directory before parsing, so
            // IncludeFile can search it for names that have no directory part.
            if (null != parent && parent.Length > 0)
            {
                AddIncludeDir(parent);
            }
            ParseFromPath(path);
        }

        public void ParseStream(IByteSource source)
        {
            byte[] chunk = new byte[1024];
            int read = -1;
            // Loops while source.Q returns zero or more, passing that count to decoder.t.
            while (-1 < (read = source.Q(chunk)))
            {
                decoder.t(chunk, 0, read);
            }
            // A value with no final line break is still in buffer when input ends, so it is
            // reported here; text left over in any other state is not reported.
            if (0 < buffer.k())
            {
                if (ParserState.Value == state)
                {
                    OnValue(buffer.ToString());
                    buffer.i(0);
                    state = ParserState.SectionBody;
                }
            }
            // Sends one EndSection for the section of the last header, if any header was seen.
            if (-1 < sectionIndex)
            {
                OnEndSection();
            }
        }

        public void ParseFromPath(string path)
        {
            FileByteSource source = new FileByteSource(path);
            try
            {
                ParseStream(source);
            }
            finally
            {
                // Runs even when parsing throws.
                source.TO();
            }
        }

        public void ProcessChar(char ch)
        {
            switch (state)
            {
                // Used before the first header and after comment or include lines: '[' opens a
                // header, '#' a comment, and any other character starts a directive word.
                case ParserState.LineStart:
                    {
                        if (IsWhitespace(ch))
                        {
                            break;
                        }
                        if ('[' == ch)
                        {
                            state = ParserState.SectionHeader;
                        }
                        else
                        {
                            if ('#' == ch)
                            {
                                state = ParserState.Comment;
                            }
                            else
                            {
                                buffer.Av(ch);
                                state = ParserState.Directive;
                            }
                        }
                        break;
                    }

                case ParserState.SectionHeader:
                    {
                        // The header text is everything between '[' and ']', including spaces, so
                        // "[realms]" begins section "realms"; the section of the previous header
                        // is closed first.
                        if (']' == ch)
                        {
                            if (-1 < sectionIndex)
                            {
                                OnEndSection();
                            }
                            sectionIndex++;
                            OnBeginSection(buffer.ToString());
                            buffer.i(0);
                            state = ParserState.SectionBody;
                        }
                        else
                        {
                            buffer.Av(ch);
                        }
                        break;
                    }

                case ParserState.SectionBody:
                    {
                        if (IsWhitespace(ch))
                        {
                            break;
                        }
                        // '#' starts a comment only while buffer is empty.
                        if ('#' == ch && 0 == buffer.k())
                        {
                            state = ParserState.SectionComment;
                        }
                        else
                        {
                            if ('[' == ch)
                            {
                                state = ParserState.SectionHeader;
                            }
                            else
                            {
                                if ('}' == ch)
                                {
                                    // '}' closes the block opened by a '{' value, and the next
                                    // character is read in SectionBody again.
                                    OnEndSection();
                                    state = ParserState.SectionBody;
                                }
                                else
                                {
                                    buffer.Av(ch);
                                    state = ParserState.TagName;
                                }
                            }
                        }
                        break;
                    }

                case ParserState.TagName:
                    {
                        if (IsLineEnd(ch))
                        {
                            // A tag must be followed by '=' on the same line; a line break inside
                            // the tag makes Fail throw.
                            Fail("Invalid format. It expects no EOL in tag name.");
                        }
                        if ('=' == ch)
                        {
                            OnTag(buffer.ToString());
                            buffer.i(0);
                            state = ParserState.Value;
                        }
                        else
                        {
                            // A blank ends the tag, which is reported at once, and after that only
                            // blanks may come before '='.
                            if (IsBlank(ch))
                            {
                                OnTag(buffer.ToString());
                                buffer.i(0);
                                state = ParserState.AfterTagName;
                            }
                            else
                            {
                                buffer.Av(ch);
                            }
                        }
                        break;
                    }

                case ParserState.AfterTagName:
                    {
                        if (IsBlank(ch))
                        {
                            break;
                        }
                        if ('=' == ch)
                        {
                            state = ParserState.Value;
                        }
                        else
                        {
                            Object[] parts = new Object[] { "Invalid format. It expects a '=' but found '", ch, "'. Tag is: ", lastTag };
                            Fail(String.Concat(parts));
                        }
                        break;
                    }

                case ParserState.Value:
                    {
                        // Blanks before the value are skipped, while blanks inside or after it are
                        // kept: "kdc = host  " gives "host  ".
                        if (IsBlank(ch) && 0 == buffer.k())
                        {
                            break;
                        }
                        if ('{' == ch)
                        {
                            if (0 < buffer.k())
                            {
                                char last = buffer.D(buffer.k() - 1);
                                if ('%' == last)
                                {
                                    literalBrace = true;
                                    buffer.Av(ch);
                                    break;
                                }
                            }
                            // Opens a nested section named after the pending tag, so "REALM = {"
                            // begins section REALM.
                            OnBeginSection(null);
                            state = ParserState.SectionBody;
                        }
                        else
                        {
                            if ('}' == ch)
                            {
                                // A '}' in a value either ends a %{...} literal or closes the
                                // enclosing block without reporting the text gathered so far.
                                if (literalBrace)
                                {
                                    buffer.Av(ch);
                                    literalBrace = false;
                                }
                                else
                                {
                                    buffer.i(0);
                                    OnEndSection();
                                    state = ParserState.SectionBody;
                                }
                            }
                            else
                            {
                                if (IsLineEnd(ch))
                                {
                                    // A line break ends the value, so "kdc = kdc1" reports kdc1
                                    // for the tag kdc.
                                    OnValue(buffer.ToString());
                                    buffer.i(0);
                                    state = ParserState.SectionBody;
                                }
                                else
                                {
                                    buffer.Av(ch);
                                }
                            }
                        }
                        break;
                    }

                case ParserState.Comment:
                    {
                        // Comments before any header return to LineStart; comments inside a
                        // section go through SectionComment and return to SectionBody.
                        if (IsLineEnd(ch))
                        {
                            state = ParserState.LineStart;
                        }
                        break;
                    }

                case ParserState.SectionComment:
                    {
                        if (IsLineEnd(ch))
                        {
                            state = ParserState.SectionBody;
                        }
                        break;
                    }

                case ParserState.Directive:
                    {
                        // The first word of a line before any header ends at a blank; includedir
                        // is tested with StringSlicer.C before include, and any other word skips
                        // the rest of the line.
                        if (IsBlank(ch))
                        {
                            String directive = buffer.ToString();
                            buffer.i(0);
                            if (StringSlicer.C(directive, "includedir"))
                            {
                                state = ParserState.IncludeDir;
                            }
                            else
                            {
                                if (StringSlicer.C(directive, "include"))
                                {
                                    state = ParserState.Include;
                                }
                                else
                                {
                                    state = ParserState.SkipLine;
                                }
                            }
                        }
                        else
                        {
                            if (IsLineEnd(ch))
                            {
                                // A directive word that ends at a line break throws, so a bare
                                // word alone on its line is rejected.
                                Fail("Invalid 'include' command. It expects a filename.");
                            }
                            buffer.Av(ch);
                        }
                        break;
                    }

                case ParserState.Include:
                    {
                        if (IsLineEnd(ch))
                        {
                            // The name is everything after the first blank up to the line break,
                            // spaces included, so "include  a.conf" gives " a.conf".
                            String fileName = buffer.ToString();
                            buffer.i(0);
                            IncludeFile(fileName);
                            state = ParserState.LineStart;
                        }
                        else
                        {
                            buffer.Av(ch);
                        }
                        break;
                    }

                case ParserState.IncludeDir:
                    {
                        if (IsLineEnd(ch))
                        {
                            String dirName = buffer.ToString();
                            buffer.i(0);
                            IncludeDirectory(dirName);
                            state = ParserState.LineStart;
                        }
                        else
                        {
                            buffer.Av(ch);
                        }
                        break;
                    }

                case ParserState.SkipLine:
                    {
                        if (IsLineEnd(ch))
                        {
                            // Returns to SectionBody, so the following lines are read as tags even
                            // before any header.
                            state = ParserState.SectionBody;
                        }
                        break;
                    }
            }
        }

        public void ProcessChars(char[] chars, int start, int end)
        {
            int index;
            // A null array is ignored; characters from start up to, but not including, end are
            // processed in order.
            if (null != chars)
            {
                for (index = start; index < end; index++)
                {
                    ProcessChar(chars[index]);
                }
            }
        }

        /// <summary>
        /// LineStart is 0, which matches the initial state and the reset after an include.
        /// </summary>
        private sealed class ParserState
        {
            internal const int LineStart = 0;

            internal const int SectionHeader = 1;

            internal const int SectionBody = 2;

            internal const int TagName = 3;

            internal const int AfterTagName = 4;

            internal const int Value = 5;

            internal const int Comment = 6;

            internal const int SectionComment = 7;

            internal const int Directive = 8;

            internal const int Include = 9;

            internal const int IncludeDir = 10;

            internal const int SkipLine = 11;
        }

        private void OnBeginSection(String name)
        {
            if (null != handler)
            {
                handler.BeginSection(name);
            }
        }

        private void OnEndSection()
        {
            if (null != handler)
            {
                handler.EndSection();
            }
        }

        private void OnTag(String tag)
        {
            if (null != handler)
            {
                handler.PushName(tag);
                // lastTag is updated only when a handler is present.
                lastTag = tag;
            }
        }

        private void OnValue(String value)
        {
            if (null != handler)
            {
                handler.SetValue(value);
            }
        }

        private void IncludeFile(String path)
        {
            ConfigFile file = new ConfigFile(path);
            String name = file.e();
            String parent = file.y();
            // Only when StringUtil2.Ak accepts the parent from file.y() are the includeDirs tried
            // in order, and the first candidate whose V() is true is used; otherwise the path is
            // used as given.
            if (StringUtil2.Ak(parent))
            {
                if (null != includeDirs)
                {
                    for (int i = 0; i < includeDirs.fs(); i++)
                    {
                        ConfigFile candidate = new ConfigFile(StringUtil2.i(includeDirs.Kf(i), name));
                        if (candidate.V())
                        {
                            file = candidate;
                            break;
                        }
                    }
                }
            }
            // The file is parsed only when V() is true and r() is false; otherwise the include is
            // skipped without an error.
            if (file.V() && false == file.r())
            {
                try
                {
                    // A child parser with its own state and buffer reads the file into the same
                    // handler, so included sections join the same tree.
                    CreateChild().ParseFromPath(file.X());
                }
                finally
                {
                    // Resets state to LineStart even when the child throws.
                    state = 0;
                }
            }
        }

        private void IncludeDirectory(String path)
        {
            ConfigFile dir = new ConfigFile(path);
            if (dir.V() && dir.r())
            {
                String[] entries = dir.D();
                if (null != entries)
                {
                    // Each entry from dir.D() goes to IncludeFile in the order given.
                    for (int i = 0; i < entries.Length; i++)
                    {
                        IncludeFile(entries[i]);
                    }
                }
            }
        }

        private Krb5ConfigParser CreateChild()
        {
            Krb5ConfigParser child = new Krb5ConfigParser(handler);
            // The child gets the same handler and includeDirs list, but a fresh state, buffer and
            // sectionIndex.
            child.includeDirs = includeDirs;
            Krb5ConfigParser result = child;
            return result;
        }

        private static void Fail(String message)
        {
            // Throws a plain Exception, which Krb5Config logs or wraps.
            throw new Exception(message);
        }

        private static bool IsWhitespace(char ch)
        {
            // Blank means space or tab, and line end means CR or LF, so CRLF is two line ends: CR
            // ends a value and LF is then skipped as whitespace in SectionBody.
            bool result = IsBlank(ch) || IsLineEnd(ch);
            return result;
        }

        private static bool IsBlank(char ch)
        {
            bool result = ' ' == ch || '\t' == ch;
            return result;
        }

        private static bool IsLineEnd(char ch)
        {
            bool result = '\r' == ch || '\n' == ch;
            return result;
        }
    }
}
