/*
 * Reads INI-style text into sections of entries and answers lookups by section and key, ignoring
 * case. Parse decodes the stream as UTF-8, splits it on \n and passes each line to the current
 * IniSection. It starts with an unnamed default section at index 0 and switches section on each
 * [name] line. Lookups go through an index from a lowercased name to a list position, while the
 * lists keep every line, comments and blanks included, in file order. Unescape removes surrounding
 * quotes and resolves backslash escapes in keys and values.
 */
namespace Archiving
{
    using Archiving;
    using System;
    using System.IO;

    internal class IniFile
    {
        /// <summary>
        /// Maps a lowercased section name to its position in sections; the default section is
        /// stored under the empty string.
        /// </summary>
        KeyedStore<string, int> sectionIndex = new KeyedStore<string, int>();

        ValueList<IniSection> sections = new ValueList<IniSection>();

        public IniFile()
        {
            // The index is recorded before Add, so it equals the new section's position, 0.
            this.sectionIndex.e("", this.sections.n());

            this.sections.Add(new IniSection(null));
        }

        /// <summary>
        /// Names come in file order; the first is null for the default section.
        /// </summary>
        public ValueList<string> SectionNames()
        {
            ValueList<string> list = new ValueList<string>();

            for (int i = 0; i < this.sections.n(); i++)
            {
                list.Add(sections.w(i).GetName());
            }

            return list;
        }

        public ValueList<string> FindAllEntries(string section)
        {
            // A null pattern makes FindValues return every key in the section.
            return FindEntries(section, null);
        }

        /// <summary>
        /// Null selects the default section; returns null for an unknown section, otherwise the
        /// matching keys rather than their values.
        /// </summary>
        public ValueList<string> FindEntries(string section, string section2)
        {
            if (section == null)
            {
                section = "";
            }

            section = section.ToLower();

            if (!sectionIndex.ContainsKey(section))
            {
                return null;
            }

            return sections.w(sectionIndex.e(section)).FindValues(section2);
        }

        /// <summary>
        /// Returns null both for an unknown section and for an unknown key.
        /// </summary>
        public string GetValue(string section, string key)
        {
            if (section == null)
            {
                section = "";
            }

            section = section.ToLower();

            if (!sectionIndex.ContainsKey(section))
            {
                return null;
            }

            return sections.w(sectionIndex.e(section)).GetValue(key);
        }

        public static IniFile OpenFile(string filename)
        {
            return Load(null, filename);
        }

        public static IniFile Load(IConnectionContext session, string filename)
        {
            if (StringUtil.IsBlank(filename))
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Filename must be set."));
            }

            ByteBlob stream = null;
            // Without a session the name is opened as a local file, and a missing file becomes a
            // converted error; with a session the stream comes from StringUtil.f.
            if (session == null)
            {
                try
                {
                    stream = new BufferedReadStream(new CompressionStream(filename));
                }
                catch (FileNotFoundException exception)
                {
                    throw ExceptionFactory.ConvertException(exception, new ErrorReport("Cannot open file: " + StringUtil.GetExceptionMessage(exception)));
                }
            }
            else
            {
                stream = StringUtil.f(session, filename);
            }

            return Parse(stream);
        }

        internal static IniFile Parse(ByteBlob stream)
        {
            if (stream == null)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("InputStream is null."));
            }

            IniFile self = new IniFile();

            // The whole stream is read and decoded as UTF-8 before it is split into lines on \n.
            string s = StringUtil.lo(StringUtil.Ro(stream), "utf-8");
            string[] lines = StringUtil.Wh(s, false, "\n");

            // Lines before the first header go to the default section.

            IniSection section = self.sections.w(0);

            for (int i = 0; i < lines.Length; i++)
            {
                string sLine = StringUtil.lx(lines[i]);

                // A header needs both brackets after StringUtil.lx; the name keeps its case while
                // the index key is lowercased, e.g. [Main] is stored as Main under main.
                if (sLine.StartsWith("[") && sLine.EndsWith("]"))
                {
                    // Start a new section.

                    string name = sLine.Substring(1, sLine.Length - 1 - 1);

                    section = new IniSection(name);
                    self.sectionIndex.e(name.ToLower(), self.sections.n());

                    self.sections.Add(section);
                }
                else
                {
                    // Include in the current section.

                    section.ParseLine(sLine);
                }
            }

            return self;
        }

        /// <summary>
        /// Null yields an empty string; matching outer quotes are removed first, e.g. the
        /// double-quoted text a\tb becomes a, a tab character and b.
        /// </summary>
        public static string Unescape(string s)
        {
            HtmlWriter sb = new HtmlWriter();

            if (s == null)
            {
                return sb.ToString();
            }

            if (s.Length >= 2 && (s.StartsWith("\"") && s.EndsWith("\"") || s.StartsWith("'") && s.EndsWith("'")))
            {
                s = s.Substring(1, s.Length - 1 - 1);
            }

            // Iterate through characters of the string to find escapes.

            for (int i = 0; i < s.Length; i++)
            {
                char currentChar = s[i];
                // A lone backslash at the end is kept, since an escape needs a following
                // character.
                if (currentChar == '\\' && i < s.Length - 1)
                {
                    char escapedChar = s[i + 1];
                    switch (escapedChar)
                    {
                        // Escaped punctuation stands for the character itself.
                        case '\"':
                        case '#':
                        case '\'':
                        case ':':
                        case ';':
                        case '=':
                        case '\\':
                            sb.pF(escapedChar);
                            i++;
                            continue;

                        case 'b':
                            sb.pF('\b'); i++;
                            continue;
                        case 'f':
                            sb.pF('\f'); i++;
                            continue;
                        case 'n':
                            sb.pF('\n'); i++;
                            continue;
                        case 'r':
                            sb.pF('\r'); i++;
                            continue;
                        case 't':
                            sb.pF('\t'); i++;
                            continue;
                        case '0':
                            sb.pF('\0'); i++;
                            continue;
                        default:
                            // \x needs four hex digits within the string; otherwise the backslash
                            // is kept and the following characters are copied as usual.
                            if (escapedChar == 'x' && i < s.Length - 5)
                            {
                                char digit1 = s[i + 2];
                                char digit2 = s[i + 3];
                                char digit3 = s[i + 4];
                                char digit4 = s[i + 5];

                                if (IsHexDigit(digit1) && IsHexDigit(digit2) && IsHexDigit(digit3) && IsHexDigit(digit4))
                                {
                                    // Digits combine most significant first, each shifted by 4
                                    // bits, e.g. 0,0,4,1 gives 0x41, which is 'A'.
                                    char unescapedChar = (char)((HexValue(digit1) << 12)
                                            + (HexValue(digit2) << 8)
                                            + (HexValue(digit3) << 4)
                                            + HexValue(digit4));

                                    sb.pF(unescapedChar);
                                    i += 5;
                                    continue;
                                }
                            }
                            break;
                    }
                }

                sb.pF(currentChar);
            }

            return sb.ToString();
        }

        private static bool IsHexDigit(char c)
        {
            bool result = (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
            return result;
        }

        /// <summary>
        /// Valid only after IsHexDigit: subtracting '0' gives 0 to 9, lowercase letters drop 32
        /// more and letters drop 7 more, e.g. 'a' gives 97-48=49, then 17, then 10.
        /// </summary>
        private static int HexValue(char c)
        {
            int hex = c - '0';
            if (c >= 'a' && c <= 'f')
            {
                hex -= 32;
            }

            if (hex > 9)
            {
                hex -= 7;
            }

            return hex;
        }
    }

    /// <summary>
    /// Keeps one section's lines in order, with keyIndex pointing each lowercased key at its entry
    /// position.
    /// </summary>
    internal sealed class IniSection
    {
        string name = null;

        KeyedStore<string, int> keyIndex = new KeyedStore<string, int>();

        ValueList<IniEntry> entries = new ValueList<IniEntry>();

        public IniSection(string name)
        {
            this.name = name;
        }

        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// Only key/value entries (Kind 0) are checked; a blank pattern or * matches all, otherwise
        /// WildcardMatcher compares the lowercased key and pattern, and keys are returned in their
        /// original case.
        /// </summary>
        public ValueList<string> FindValues(string key)
        {
            ValueList<string> list = new ValueList<string>();
            for (int i = 0; i < entries.n(); i++)
            {
                IniEntry entry = entries.w(i);
                if (entry.Kind == 0 && (StringUtil.IsBlank(key) || key.Equals("*") || WildcardMatcher.MatchPattern(entry.Key.ToLower(), key.ToLower())))
                {
                    list.Add(entry.Key);
                }
            }

            return list;
        }

        public string GetValue(string key)
        {
            // A null key maps to the empty key; entries parsed without a separator return null.
            if (key == null)
            {
                key = "";
            }

            key = key.ToLower();

            if (!this.keyIndex.ContainsKey(key))
            {
                return null;
            }

            string value = entries.w(this.keyIndex.e(key)).Value;
            return value;
        }

        /// <summary>
        /// Kind 2 is a blank line and Kind 1 a comment starting with ; or #; otherwise the first =
        /// or : that is outside quotes and not escaped splits key from value, e.g. a\=b=c gives key
        /// a=b and value c.
        /// </summary>
        public void ParseLine(string sLine)
        {
            sLine = StringUtil.lx(sLine);

            IniEntry entry = new IniEntry();

            if (StringUtil.IsBlank(sLine))
            {
                entry.Kind = 2;
                entry.Value = sLine;
            }
            else if (sLine.StartsWith(";") || sLine.StartsWith("#"))
            {
                entry.Kind = 1;
                entry.Value = sLine;
            }
            else
            {
                entry.Kind = 0;

                bool quoted = sLine.StartsWith("\"") || sLine.StartsWith("'");
                // The line is non-blank here, so index 0 exists; quote is used only while quoted
                // is true.
                char quote = sLine[0];
                int j = quoted ? 1 : 0;

                for (; j < sLine.Length; j++)
                {
                    char c = sLine[j];
                    if (c == '\\' && j < sLine.Length - 1)
                    {
                        j++;
                    }
                    else if (quoted && c == quote)
                    {
                        // After the closing quote, separators count again, e.g. "a=b"=c gives key
                        // a=b once Unescape removes the quotes.
                        quoted = false;
                    }
                    else if (!quoted && (c == '=' || c == ':'))
                    {
                        break;
                    }
                }

                entry.Key = IniFile.Unescape(StringUtil.lx(sLine.Substring(0, j - 0)));

                // Without a separator j equals the length and Value stays null.
                if (j < sLine.Length)
                {
                    entry.Value = IniFile.Unescape(StringUtil.lx(sLine.Substring(j + 1)));
                }

                // The index is recorded before Add, so it equals the new entry's position.
                this.keyIndex.e(entry.Key.ToLower(), entries.n());
            }

            this.entries.Add(entry);
        }
    }

    /// <summary>
    /// Kind is 0 for key/value, 1 for comment and 2 for blank; for 1 and 2 Value holds the line
    /// text and Key stays null.
    /// </summary>
    internal sealed class IniEntry
    {
        public int Kind = 0;

        public string Value = null;

        public string Key = null;
    }
}
