namespace rxo220B
{
	using System;
	using System.Data;
	using System.Text;
	using System.IO;
	using System.Runtime.CompilerServices;

    class RichTextString
    {
        /** 
         * The rtf text.
         */
        protected internal string RtfText;

        /** 
         * The identifier of the current code page.
         */
        private int codePage;

        /** 
         * The plain text.
         */
        public string Text = "";

        /** 
         * The run properties of the string.
         */
        protected internal Ron Properties = new Ron();

        /** 
         * Constructs a new instance of the RichTextString class using the
         * specified parameters.
         *
         * @param codePage the identifier of the code page
         */
        public RichTextString(int codePage)
        {
            this.codePage = codePage;
        }

        /** 
         * Builds the RtfText value from the run properties and returns the result.
         *
         * @return the RTF text
         */
        public string GetRtfText()
        {
            // preconditions
            bool check = this.RtfText != null || Properties == null;
            if (check)
            {
                return this.RtfText;
            }

            int count = -1;

            check = Properties.ContainsKey("count");
            if (check)
            {
                count = ParseInteger((string)Properties.D("count"), -1);
            }

            check = count < 0;
            if (check)
            {
                return this.RtfText;
            }

            // initialization
            RtfWriter writer = new RtfWriter(codePage);

            for (int index = 0; index <= count; index++)
            {
                string fontName = GetProperty(Properties, ("rFont_" + index), null);
                int fontIndex = -1;
                int characterSet = ParseInteger(GetProperty(Properties, ("charset_" + index), null), -1);

                check = fontName == null;
                if (!check)
                {
                    fontIndex = writer.AddFont(
                        fontName,
                        ParseInteger(GetProperty(Properties, ("charset_" + index), null), 0)
                        );
                }

                string colorValue = GetProperty(Properties, ("color_rgb_" + index), null);
                int colorIndex = -1;
                check = colorValue == null;
                if (!check)
                {
                    int rgb = (int)(pEG.BW(colorValue) & 0xFFFFFF);
                    colorIndex = writer.AddColor(
                        (rgb >> 16) & 0xFF,
                        (rgb >>  8) & 0xFF,
                        (rgb      ) & 0xFF
                        );
                }

                writer.AddText(GetProperty(Properties, ("t_" + index), null),
                        fontIndex,
                        colorIndex,
                        characterSet,
                        ParseInteger(GetProperty(Properties, ("sz_" + index), null), 0),

                        ParseBoolean(GetProperty(Properties, ("b_" + index), null), false),
                        ParseBoolean(GetProperty(Properties, ("i_" + index), null), false),
                        ParseBoolean(GetProperty(Properties, ("strike_" + index), null), false),
                        ParseBoolean(GetProperty(Properties, ("outline_" + index), null), false),
                        ParseBoolean(GetProperty(Properties, ("shadow_" + index), null), false),

                        GetProperty(Properties, ("u_" + index), null),
                        GetProperty(Properties, ("vertAlign_" + index), null)
                        );
            }

            this.RtfText = writer.ToRtf();

            // postconditions
            string result = this.RtfText;
            return result;
        }

        /** 
         * Retrieves the object stored against its specified key in the specified
         * collection.
         *
         * @param collection the collection
         * @param key        the object key
         * @param defaultValue the value returned if the key does not exist
         * @return the object value, or the default value if the key does not
         *         exist
         */
        private string GetProperty(Ron collection, string key, string defaultValue)
        {
            // preconditions

            string result;
            bool found = collection.ContainsKey(key);
            if (!found)
            {
                result = defaultValue;
            }
            else
            {
                result = (string)collection.D(key);
            }

            // postconditions
            return result;
        }

        /** 
         * Returns the boolean value represented by the specified value.
         *
         * @param value the boolean value to parse
         * @param defaultValue the value returned if the value is empty
         * @return the boolean
         */
        private bool ParseBoolean(string value, bool defaultValue)
        {
            // preconditions

            bool result;
            bool check = value != null && !value.Equals("");
            if (!check)
            {
                result = defaultValue;
            }
            else
            {
                check = value.ToUpper().Equals("TRUE") || value.Equals("1");
                if (check)
                {
                    result = true;
                }
                else
                {
                    check = value.ToUpper().Equals("FALSE") || value.Equals("0");
                    if (check)
                    {
                        result = false;
                    }
                    else
                    {
                        throw new System.Exception(
                            "Error parsing boolean value [" + value + "]."
                            );
                    }
                }
            }

            // postconditions
            var ret = result;
            return ret;
        }

        /** 
         * Returns the integer value represented by the specified value.
         *
         * @param value the integer value to parse
         * @param defaultValue the value returned if the value is empty
         * @return the integer
         */
        private int ParseInteger(string value, int defaultValue)
        {
            // preconditions

            int parsed, result;
            bool check = value != null && !value.Equals("");
            if (!check)
            {
                result = defaultValue;
            }
            else
            {
                check = int.TryParse(value, out parsed);
                if (!check)
                {
                    throw new System.Exception(
                        "Error parsing long value [" + value + "]."
                        );
                }
                result = parsed;
            }

            // postconditions
            return result;
        }
    }

    /**
     * The RtfWriter class contains methods to create rich text strings in the 
     * rich text format (RTF).
     * <br>
     * Supports ANSI and Unicode strings with formatting.
     * <br>
     * Support for multiple character sets and fonts.
     */
    sealed class RtfWriter
    {
        // body
        /** 
         * The identifier of the current code page.
         */
        private int codePage;

        /** 
         * The identifier of the current character set.
         */
        private int defaultCharacterSet;

        /** 
         * The index of the last font in the font table.
         */
        private int lastFontIndex = -1;

        /** 
         * The index of the last color in the color table.
         */
        private int lastColorIndex = -1;

        /** 
         * The buffer for the rtf document.
         */
        private RRb document = new RRb();

        /** 
         * The buffer used to build the font table.
         */
        private RRb fontTable = new RRb();

        /** 
         * The buffer used to build the color table.
         */
        private RRb colorTable = new RRb();

        /** 
         * The buffer used to build the rtf text.
         */
        private RRb body = new RRb();

        /** 
         * Constructs a new instance of the RtfWriter class using the
         * specified parameters.
         *
         * @param codePage the identifier of the code page
         */
        public RtfWriter(int codePage)
        {
            // preconditions

            // instantiation
            this.codePage = codePage;
            defaultCharacterSet = GetCharacterSet(codePage);

            // postconditions
        }

        /** 
         * Returns the RTF text.
         * 
         * @return returns the RTF text wrapped in formatting, font and
         * 		character set data.
         */
        public string ToRtf()
        {
            OpenGroup(document);
            AppendControl(document, "rtf1");
            AppendControl(document, "ansi");
            AppendControl(document, "ansicpg" + codePage);
            AppendControl(document, "deff0");
            AppendControl(document, "deflang1033");
            AppendControl(document, "deflangfe2052");
            OpenGroup(document);
            this.AppendText(document, fontTable.ToString());
            CloseGroup(document);
            OpenGroup(document);
            this.AppendText(document, colorTable.ToString());
            CloseGroup(document);
            AppendControl(document, "viewkind0");
            AppendControl(document, "uc1");
            this.AppendText(document, body.ToString());
            CloseGroup(document);

            string result = document.ToString();

            // postcondition
            return result;
        }

        /** 
         * Add a record to the font table and returns the font index.
         * 
         * @param fontName the type of font to display
         * @param characterSet the character set to use for encoding
         * @return the font number (index number) used for display
         */
        public int AddFont(string fontName, int characterSet)
        {
            int result;

            // preconditions
            bool check = lastFontIndex == -1;
            if (check)
            {
                AppendControl(fontTable, "fonttbl");
            }

            lastFontIndex++;
            OpenGroup(fontTable);
            AppendControl(fontTable, "f" + lastFontIndex);
            AppendControl(fontTable, "fnil");
            AppendControl(fontTable, "fcharset" + ((characterSet == -1 || characterSet == 0) ? defaultCharacterSet : characterSet));
            check = characterSet == 0;
            if (check)
            {
                this.AppendText(fontTable, " " + fontName);
            }
            else
            {
                this.AppendText(fontTable, " " + this.Encode(fontName, GetCodePage(characterSet)));
            }

            this.AppendText(fontTable, ";");
            CloseGroup(fontTable);

            result = lastFontIndex;
            // postconditions

            return result;
        }

        /** 
         * Add a record to the color table and returns the color index.
         * 
         * @param red the specified red component ranging from 0-255
         * @param green the specified green component ranging from 0-255
         * @param blue the specified blue component ranging from 0-255
         * @return the color number (index number) used for display
         */
        public int AddColor(int red, int green, int blue)
        {
            int result;

            // preconditions
            bool check = lastColorIndex == -1;
            if (check)
            {
                AppendControl(colorTable, "colortbl");
            }

            lastColorIndex++;
            check = red != -1;
            if (check)
            {
                AppendControl(colorTable, "red" + red);
            }

            check = green != -1;
            if (check)
            {
                AppendControl(colorTable, "green" + green);
            }

            check = blue != -1;
            if (check)
            {
                AppendControl(colorTable, "blue" + blue);
            }

            this.AppendText(colorTable, ";");

            result = lastColorIndex;

            // postconditions
            return result;
        }

        /** 
         * Adds formatted text to the rtf text.
         * <br>
         * Each line of the input string, separated by carriage returns and
         * line feeds (\r\n), starts a new paragraph.
         * 
         * @param text the input string to be encoded
         * @param font the index number of the font
         * @param fontColor the index number of the color
         * @param characterSet the character set
         * @param fontSize the size of the font
         * @param bold bold?
         * @param italic italic?
         * @param strikethrough strikethrough?
         * @param outline outline?
         * @param shadow shadow?
         * @param underline type of underline
         * @param vertAlign vertical alignment
         */
        public void AddText(string text, int font, int fontColor, int characterSet, int fontSize, bool bold, bool italic, bool strikethrough, bool outline, bool shadow, string underline, string vertAlign)
        {
            // method body 
            string[] lines;

            // preconditions
            bool check = text != null; 
            if (check)
            {
                lines = (text).Split(new string[] { "\r\n" }, StringSplitOptions.None);
                check = lines != null; 
                if (check)
                {
                    for (var line = 0; line < lines.Length; line++)
                    {
                        check = line > 0;
                        if (check)
                        {
                            AppendControl(body, "par");
                            AppendControl(body, "pard");
                        }

                        var closers = new RoC();

                        if (font != -1)  AppendControl(body, "f" + font);
                        if (fontColor != -1)  AppendControl(body, "cf" + fontColor);
                        if (fontSize != 0)   AppendControl(body, "fs" + (fontSize * 2));

                        if (bold)        AppendToggle(body, closers, "b", "b0");
                        if (italic)        AppendToggle(body, closers, "i", "i0");
                        if (strikethrough)        AppendToggle(body, closers, "strike", "strike0");
                        if (outline)        AppendToggle(body, closers, "outl", "outl0");
                        if (shadow)        AppendToggle(body, closers, "shad", "shad0");

                        if (underline != null)
                        {
                            if (underline.Equals("single") || underline.Equals("singleAccounting"))  AppendToggle(body, closers, "ul", "ul0");
                            else if (underline.Equals("double") || underline.Equals("doubleAccounting"))  AppendToggle(body, closers, "uldb", "uldb0");
                            else if (underline.Equals("none"))  AppendControl(body, "ul0");
                        }

                        if (vertAlign != null)
                        {
                            if (vertAlign.Equals("baseline"))  AppendControl(body, "nosupersub");
                            else if (vertAlign.Equals("superscript"))  AppendToggle(body, closers, "super", "nosupersub");
                            else if (vertAlign.Equals("subscript"))  AppendToggle(body, closers, "sub", "nosupersub");
                        }

                        if (body.q() > 0)
                        {
                            char last = body.q(body.q() - 1);
                            if (char.IsLetter(last) || char.IsDigit(last))
                            {
                                body.dU(" ");
                            }
                        }
                        else
                        {
                            body.dU(" ");
                        }

                        this.AppendText(body, this.Encode(lines[line],
                            (characterSet == -1) ? codePage : GetCodePage(characterSet)
                        ));

                        while (closers.Y() > 0)
                        {
                            var lastIndex = closers.Y()-1; 
                            var closer = (string)closers.h(lastIndex);
                            closers.RemoveAt(lastIndex);
                            AppendControl(body, closer);
                        }
                    }
                }
            }

        }

        /** 
         * Appends an rtf control and remembers the control that ends it.
         * 
         * @param builder the buffer for the rtf text
         * @param command the control that starts the format
         * @param closeCommand the control that ends the format
         */
        private void AppendToggle(RRb builder, RoC closers, string command, string closeCommand)
        {
            AppendControl(builder, command);
            closers.Add(closeCommand);
        }

        /** 
         * Appends an escape command to the rtf text.
         * 
         * @param builder the buffer for the rtf text
         * @param command the rtf control
         */
        private void AppendControl(RRb builder, string command)
        {
            builder.dU(@"\").dU(command);
        }

        /** 
         * Appends text to the rtf text.
         * 
         * @param builder the buffer for the rtf text
         * @param text the text to append
         */
        private void AppendText(RRb builder, string text)
        {
            builder.dU(text);
        }

        /** 
         * Appends an opening group marker to the rtf text.
         * 
         * @param builder the buffer for the rtf text
         */
        private void OpenGroup(RRb builder)
        {
            builder.dU(@"{");
        }

        /** 
         * Appends a closing group marker to the rtf text.
         * 
         * @param builder the buffer for the rtf text
         */
        private void CloseGroup(RRb builder)
        {
            builder.dU(@"}");
        }

        /** 
         * Adds rtf encoding to the string.
         *
         * @param text the value to be encoded
         * @param targetCodePage the code page, or 0 for Unicode
         * @return the encoded string value
         */
        protected internal string Encode(string text, int targetCodePage)
        {
            // preconditions

            string result;
            bool check = text != null;
            if (!check)
            {
                result = text;
            }
            else
            {
                // method body
                var builder = new RRb();
                int position = 0;
                int length = text.Length;
                check = targetCodePage == 0;
                if (check)
                {
                    builder.dU(@"\uc0");
                }

                while (position < length)
                {
                    char ch = text[position++];

                    check = (ch >= ' ' && ch < 0x80) || ch > 0xFF;
                    if (!check)
                    {
                        builder.dU(@"\'" + this.ToHex((byte)(ch)));
                    }
                    else if (ch < 0x80)
                    {
                        check = ch == '\\';
                        if (check)
                        {
                            builder.dU(@"\'5c");
                        }
                        else
                        {
                            check = ch == '{';
                            if (check)
                            {
                                builder.dU(@"\'7b");
                            }
                            else
                            {
                                check = ch == '}';
                                if (check)
                                {
                                    builder.dU(@"\'7d");
                                }
                                else
                                {
                                    builder.dU(ch);
                                }
                            }
                        }
                    }
                    else
                    {
                        check = targetCodePage == 0;
                        if (check)
                        {
                            builder.dU(@"\u" + ((int)ch).ToString()); // Unicode value
                        }
                        else
                        {
                            // Convert the Unicode character to specified 
                            // code page

                            // get a character set
                            var encoding = 
                            System.Text.Encoding.GetEncoding(targetCodePage);
                            // get the array of bytes representing the 
                            // Unicode character converted to the
                            // specified code page
                            var bytes = 
                            encoding.GetBytes(@"" + ch);
                            // add the new characters into the array
                            for (int byteIndex = 0; byteIndex < bytes.Length; byteIndex++)
                            {
                                builder.dU(@"\'" + this.ToHex(bytes[byteIndex]));
                            }
                        }
                    }
                }

                check = targetCodePage == 0;
                if (check)
                {
                    builder.dU(@"\ud");
                }

                result = builder.ToString();
            }

            // postconditions
            return result;
        }

        /**
         * Return the given byte as a 2 char hex string.
         *
         * @param value the byte to be converted to hex string
         * @return the encoded value of specified data
         */
        public string ToHex(byte value)
        {
            string result = value.ToString("x2");

            // postconditions
            return result;
        }

        /** 
         * Gets the character set for the given Windows code page.
         * 
         * @param codePage the value to convert
         * @return the character set, or -1 if the code page is unknown
         */
        public static int GetCharacterSet(int codePage)
        {
            int result = -1;

            switch (codePage)
            {
                case 0: result = 1; break; // DEFAULT_CHARSET
                case 42: result = 2; break; // SYMBOL_CHARSET
                case 437: result = 254; break; // OEM
                case 850: result = 255; break; // OEM
                case 874: result = 222; break; // THAI_CHARSET
                case 932: result = 128; break; // SHIFTJIS_CHARSET
                case 936: result = 134; break; // GB2312_CHARSET
                case 949: result = 129; break; // HANGEUL_CHARSET
                case 950: result = 136; break; // CHINESEBIG5_CHARSET
                case 1250: result = 238; break; // EASTEUROPE_CHARSET
                case 1251: result = 204; break; // RUSSIAN_CHARSET
                case 1252: result = 0; break; // ANSI_CHARSET
                case 1253: result = 161; break; // GREEK_CHARSET
                case 1254: result = 162; break; // TURKISH_CHARSET
                case 1255: result = 177; break; // HEBREW_CHARSET
                case 1256: result = 178; break; // ARABIC_CHARSET
                case 1257: result = 186; break; // BALTIC_CHARSET
                case 1258: result = 163; break; // VIETNAMESE_CHARSET
                case 1361: result = 130; break; // JOHAB_CHARSET

                case 10000: result = 77; break; // Mac Roman
                case 10001: result = 78; break; // Mac Japanese
                case 10003: result = 79; break; // Mac Korean
                case 10008: result = 80; break; // Mac Simplified Chinese
                case 10002: result = 81; break; // Mac Traditional Chinese
                case 10005: result = 83; break; // Mac Hebrew
                case 10004: result = 84; break; // Mac Arabic
                case 10006: result = 85; break; // Mac Greek
                case 10081: result = 86; break; // Mac Turkish
                case 10021: result = 87; break; // Mac Thai
                case 10029: result = 88; break; // Mac Central European
                case 10007: result = 89; break; // Mac Cyrillic
            }

            return result;
        }

        /**
         * Gets the Windows code page for the given character set.
         *
         * @param characterSet the character set
         * @return the corresponding code page, or -1 if the character set is unknown
         */
        public static int GetCodePage(int characterSet)
        {
            int result = -1;

            // body
            switch (characterSet)
            {
                case 0: result = 1252; break;  // ANSI_CHARSET
                case 1: result = 0; break;  // DEFAULT_CHARSET
                case 2: result = 42; break; // SYMBOL_CHARSET
                case 77: result = 10000; break; // Mac Roman
                case 78: result = 10001; break; // Mac Japanese
                case 79: result = 10003; break; // Mac Korean
                case 80: result = 10008; break; // Mac Simplified Chinese
                case 81: result = 10002; break; // Mac Traditional Chinese
                case 83: result = 10005; break; // Mac Hebrew
                case 84: result = 10004; break; // Mac Arabic
                case 85: result = 10006; break; // Mac Greek
                case 86: result = 10081; break; // Mac Turkish
                case 87: result = 10021; break; // Mac Thai
                case 88: result = 10029; break; // Mac Central European
                case 89: result = 10007; break; // Mac Cyrillic

                case 128: result = 932; break; // SHIFTJIS_CHARSET
                case 129: result = 949; break;  // HANGEUL_CHARSET
                case 130: result = 1361; break; // JOHAB_CHARSET

                case 134: result = 936; break;  // GB2312_CHARSET

                case 136: result = 950; break; // CHINESEBIG5_CHARSET

                case 161: result = 1253; break; // GREEK_CHARSET
                case 162: result = 1254; break; // TURKISH_CHARSET
                case 163: result = 1258; break; // VIETNAMESE_CHARSET
                case 177: result = 1255; break; // HEBREW_CHARSET
                case 178: result = 1256; break; // ARABIC_CHARSET

                case 186: result = 1257; break; // BALTIC_CHARSET
                case 204: result = 1251; break; // RUSSIAN_CHARSET

                case 222: result = 874; break; // THAI_CHARSET
                case 238: result = 1250; break; // EASTEUROPE_CHARSET

                case 254: result = 437; break;    // OEM
                case 255: result = 850; break; // OEM
            }

            // postconditions
            return result;
        }
    }

    /** 
     * Holds the strings of a shared string table and reads them from its
     * XML elements.
     */
    class SharedStringTable
    {
        /** 
         * Outside of a run or phonetic element.
         */
        private const int TextState = 0;

        /** 
         * Inside a phonetic element.
         */
        private const int PhoneticState = 1;

        /** 
         * Inside a run element.
         */
        private const int RunState = 2;

        /** 
         * The source of the attributes of the current element.
         */
        private pDR reader;

        /** 
         * The current reading state.
         */
        private int state = TextState;

        /** 
         * The string being read.
         */
        private RichTextString current = null;

        /** 
         * The index of the current run.
         */
        private int runIndex = 0;

        /** 
         * The strings of the table.
         */
        private RoC items = null;

        /** 
         * The code page used for new strings.
         */
        private int codePage = 0;

        public SharedStringTable()
        {
            items = new RoC();
        }

        /** 
         * Returns the string at the specified index.
         *
         * @param index the index of the string
         * @return the string
         */
        public RichTextString GetItem(int index)
        {
            RichTextString result = (RichTextString)items.h(index);
            return result;
        }

        /** 
         * Adds a plain string to the table.
         *
         * @param text the text of the string
         * @return the index of the new string
         */
        public int Add(string text)
        {
            RichTextString item = new RichTextString(codePage);
            item.Text = text;
            item.RtfText = text;
            int index = items.Y();
            items.Add(item);
            return index;
        }

        /** 
         * Sets the code page used for new strings.
         *
         * @param value the code page
         */
        public void SetCodePage(int value)
        {
            codePage = value;
        }

        /** 
         * Returns the table as XML.
         *
         * @return the XML of the table
         */
        public string ToXml()
        {
            RRb xml = new RRb();
            xml.dU("<sst xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"");
            xml.dU(fbE.u(" uniqueCount=\"{0}\">", new string[] { fbE.F(items.Y()) }));

            for (int index = 0; index < items.Y(); index++)
            {
                xml.dU("<si><t>");
                RichTextString item = (RichTextString)items.h(index);
                xml.dU(fbE.xA(item.Text));
                xml.dU("</t></si>");
            }

            xml.dU("");
            return xml.ToString();
        }

        /** 
         * Removes all strings from the table.
         */
        public void Clear()
        {
            items.Clear();
        }

        /** 
         * Sets the source of the element attributes, if none is set yet.
         *
         * @param value the attribute source
         */
        public void SetReader(pDR value)
        {
            if (reader == null)
            {
                reader = value;
            }
        }

        /** 
         * Handles the start of an element.
         *
         * @param name the name of the element
         */
        protected internal void StartElement(string name)
        {
            string value;

            if (name.Equals("si"))
            {
                current = new RichTextString(codePage);
                runIndex = -1;
                state = TextState;
            }
            else if (name.Equals("rPh"))
            {
                state = PhoneticState;
            }
            else if (name.Equals("r"))
            {
                state = RunState;
                runIndex++;
            }
            else if (name.Equals("t"))
            {
                if (state == TextState)
                {
                    runIndex++;
                }
            }

            if (state == RunState)
            {
                if (name.Equals("rFont") || name.Equals("charset") || name.Equals("family") || name.Equals("shadow")
                    || name.Equals("condense") || name.Equals("extend") || name.Equals("sz") || name.Equals("vertAlign")
                    || name.Equals("scheme"))
                {
                    value = GetAttribute("val");
                    if (value != null)
                    {
                        current.Properties.S(name + "_" + runIndex, value);
                    }
                }
                else if (name.Equals("b") || name.Equals("i") || name.Equals("strike") || name.Equals("outline"))
                {
                    value = GetAttribute("val");
                    current.Properties.S(name + "_" + runIndex, value == null ? "true" : value);
                }
                else if (name.Equals("color"))
                {
                    value = GetAttribute("rgb");
                    if (value != null)
                    {
                        current.Properties.S("color_rgb_" + runIndex, value);
                    }
                }
                else if (name.Equals("u"))
                {
                    value = GetAttribute("val");
                    current.Properties.S(name + "_" + runIndex, value == null ? "single" : value);
                }
            }
        }

        /** 
         * Handles the end of an element.
         *
         * @param name the name of the element
         * @param text the text content of the element
         */
        protected internal void EndElement(string name, string text)
        {
            if (name.Equals("si"))
            {
                current.Properties.S("count", runIndex.ToString());
                items.Add(current);
                current = null;
                state = TextState;
            }
            else if (name.Equals("t"))
            {
                if (state == TextState || state == RunState)
                {
                    if (current.Text == null)
                    {
                        current.Text = fbE.xR(text);
                    }
                    else
                    {
                        current.Text += fbE.xR(text);
                    }
                    current.Properties.S("t_" + runIndex, fbE.xR(text));
                }
            }
            else if (name.Equals("r"))
            {
                state = TextState;
            }
            else if (name.Equals("rPh"))
            {
                state = TextState;
            }
        }

        /** 
         * Returns the value of an attribute of the current element.
         *
         * @param name the name of the attribute
         * @return the attribute value, or null if it does not exist
         */
        private string GetAttribute(string name)
        {
            int count = reader.t();
            string result = null;

            for (int index = 0; index < count; index++)
            {
                if (name.Equals(reader.q(index)))
                {
                    result = reader.l(index);
                }
            }

            return result;
        }
    }

    /** 
     * Splits a formula into tokens.
     */
    sealed class FormulaTokenizer
    {
        // constructors
        public FormulaTokenizer() : this("")
        {
        }

        public FormulaTokenizer(string value)
        {
            SetContent(value);
        }

        // body
        /** 
         * The content to be tokenized.
         */
        private string content;

        /** 
         * The index of the current character.
         */
        private int position;

        /** 
         * The length of the current token.
         */
        private int tokenLength;

        /** 
         * The current character.
         */
        private char character;

        /** 
         * Sets the content of the content property and resets all properties.
         *
         * @param value the formula value to tokenize
         */
        public void SetContent(string value)
        {
            content = value;
            position = 0;
            tokenLength = 0;
        }

        /** 
         * Clears the current token.
         */
        public void ClearToken()
        {
            tokenLength = 0;
        }

        /** 
         * Returns the index of the current character.
         *
         * @return an integer containing the index of the current character
         */
        public int GetPosition()
        {
            int result = position;
            return result;
        }

        /** 
         * Gets the next token in the content.
         *
         * @return a String containing the characters in the next token
         */
        public string NextToken()
        {
            character = '\0';

            position += tokenLength;
            while (position < content.Length && fDt.b(content[position]))
            {
                position++;
            }

            if (position >= content.Length)
            {
                return null;
            }

            // gets the next token
            tokenLength = 0;

            //Check for a delimiter
            if (IsDelimiter(content[position]))
            {
                tokenLength = 1;//Found a delimiter, this is a token
            }
            else
            {
                //Check for contiguous alpha content
                string name = fDt.M(RRR.M(content, position));
                string alternative;
                if (name.Length <= 0) { if ((alternative = fDt.D(RRR.M(content, position))).Length > 0) { name = alternative; } }
                if (name.Length > 0)
                {
                    tokenLength = name.Length;
                }
                else
                {
                    //check for numeric content
                    if ((character = content[position]) == '.' || fDt.R(character))
                    {
                        //numeric section
                        tokenLength++;
                        while (position + tokenLength < content.Length && fDt.R(content[position + tokenLength]))
                        {
                            tokenLength++;
                        }

                        if (position + tokenLength < content.Length && content[position + tokenLength] == '.')
                        {
                            tokenLength++;
                        }

                        if (position + tokenLength < content.Length && content[position + tokenLength] == ':')
                        {
                            tokenLength++;
                            while (position + tokenLength < content.Length && fDt.M(RRR.M(content, position + tokenLength)).Length <= 0 && !IsDelimiter(content[position + tokenLength]))
                            {
                                tokenLength++;
                                if (position + tokenLength < content.Length && content[position + tokenLength] == '[')
                                {
                                    tokenLength++;
                                    if (position + tokenLength < content.Length && ((character = content[position + tokenLength]) == '+' || character == '-'))
                                    {
                                        tokenLength++;
                                    }
                                }
                            }
                        }

                        while (position + tokenLength < content.Length && fDt.R(content[position + tokenLength]))
                        {
                            tokenLength++;
                        }

                        if (position + tokenLength < content.Length && content[position + tokenLength] == 'E')
                        {
                            tokenLength++;
                            if (position + tokenLength < content.Length && (content[position + tokenLength] == '+' || content[position + tokenLength] == '-'))
                            {
                                tokenLength++;
                            }
                        }

                        while (position + tokenLength < content.Length && fDt.R(content[position + tokenLength]))
                        {
                            tokenLength++;
                        }
                    }
                    else if ((character = content[position]) == '"')
                    {
                        //string section
                        tokenLength++;
                        while (position + tokenLength < content.Length && (content[position + tokenLength] != '"' || (position + tokenLength + 2 < content.Length && content[position + tokenLength + 1] == '"')))
                        {
                            tokenLength += content[position + tokenLength] == '"' ? 2 : 1;
                        }

                        if (position + tokenLength < content.Length && content[position + tokenLength] == '"')
                        {
                            tokenLength++;
                        }
                    }
                    else if ((character = content[position]) == '\'')
                    {
                        //quoted name section
                        tokenLength++;
                        while (position + tokenLength < content.Length && (content[position + tokenLength] != '\'' || (position + tokenLength + 2 < content.Length && content[position + tokenLength + 1] == '\'')))
                        {
                            tokenLength += content[position + tokenLength] == '\'' ? 2 : 1;
                        }

                        if (position + tokenLength < content.Length && content[position + tokenLength] == '\'')
                        {
                            tokenLength++;
                        }
                        while (position + tokenLength < content.Length && fDt.M(RRR.M(content, position + tokenLength)).Length <= 0 && fDt.j(content[position + tokenLength]) && !IsDelimiter(content[position + tokenLength]))
                        {
                            tokenLength++;
                            if (position + tokenLength < content.Length && content[position + tokenLength] == '[')
                            {
                                tokenLength++;
                                if (position + tokenLength < content.Length && ((character = content[position + tokenLength]) == '+' || character == '-'))
                                {
                                    tokenLength++;
                                }
                            }
                        }
                        if (position + tokenLength < content.Length && content[position + tokenLength] == '!')
                        {
                            ReadReference();
                        }
                    }
                    else
                    {
                        ReadReference();
                    }
                }
            }

            string token = RRR.D(content, position, position + tokenLength);

            return token;
        }

        private void ReadReference()
        {
            while (position + tokenLength < content.Length && fDt.M(RRR.M(content, position + tokenLength)).Length <= 0 && !IsDelimiter(content[position + tokenLength]))
            {
                tokenLength++;
                if (position + tokenLength < content.Length && content[position + tokenLength] == '[')
                {
                    tokenLength++;
                    if (position + tokenLength < content.Length && ((character = content[position + tokenLength]) == '+' || character == '-'))
                    {
                        tokenLength++;
                    }
                }
            }
        }

        /** 
         * Determines of the specified character is a delimiter.
         *
         * @param value the character to check
         * @return true if the specified character is a delimiter character
         */
        private bool IsDelimiter(char value)
        {
            bool result;
            bool check = value != '(' && value != ')' && value != '{' && value != '}' && value != ';' && value != ',' && value != ' ';
            if (!check)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }
    }

    /** 
     * Holds four edge positions.
     */
    class CellBounds
    {
        //constructors
        public CellBounds(int right, int top, int left, int bottom)
        {
            this.right=right;
            this.top=top;
            this.left=left;
            this.bottom=bottom;
        }

        //Body
        /** 
        * TopPosition value.
        */
        private int top;

        /** 
        * LeftPosition value.
        */
        private int left;

        /** 
        * BottomPosition value.
        */
        private int bottom;

        /** 
        * RightPosition value.
        */
        private int right;

        /** 
        * Determines the TopPosition.
        */
        public int GetTop()
        {
            //post conditions
            int result = top;
            return result;
        }

        /** 
        * Determines the LeftPosition.
        */
        public int GetLeft()
        {
            //post conditions
            int result = left;
            return result;
        }

        /** 
        * Determines the BottomPosition.
        */
        public int GetBottom()
        {
            //post conditions
            int result = this.bottom;
            return result;
        }

        /** 
        * Determines the RightPosition.
        */
        public int GetRight()
        {
            //post conditions
            int result = this.right;
            return result;
        }
    }

    /** 
     * An exception thrown when the workbook storage reports an error.
     */
    class StorageException : System.SystemException
    {
        [System.Security.SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("code", code);
        }

        public StorageException()
        {
        }

        // constructors
        internal StorageException(hb error) : this(error.I(), error)
        {
        }

        public StorageException(string message, System.Exception inner) : base(message, inner)
        {
            bool hasInner = (!(inner == null));

            if (hasInner && inner is hb)
            {
                code = ((hb)inner).C();
            }

            // postconditions
        }

        // body

        /** 
         * The error code reported by the storage.
         */
        private int code = -1;
    }

    /** 
     * Wraps the workbook storage and turns its errors into StorageException.
     */
    class WorkbookStorage : fDi, System.IDisposable
    {
        // constructors
        public WorkbookStorage() : this(null)
        {
            // instantiation
        }

        public WorkbookStorage(foV listener)
            : this(listener, null)
        {
            // instantiation
        }

        private fbj storage = null;

        private foV listener = null;

        public WorkbookStorage(foV listener, object owner)
        {
            // preconditions

            // instantiation
            this.listener = listener;
            try
            {
                storage = new fbj(this, (owner == null) ? this : owner);
                storage.e(0);
                storage.O("");
            }
            catch (hb)
            {
            }

            // postconditions
        }

        /** 
         * Cleans up this class.
         */
        public void Dispose()
        {
            // preconditions
            bool hasStorage = (storage != null);

            // dispose
            if (hasStorage)
            {
                storage.k();
                storage = null;
            }

            // postconditions
        }

        /** 
         * Sets the listener that receives warnings.
         *
         * @param value the listener
         */
        public void SetListener(foV value)
        {
            // preconditions

            // method body
            this.listener = value;

            // postconditions
        }

        /** 
         * Determines the filename.
         *
         * @return a string containing the name of the current file
         */
        public string GetFileName()
        {
            // precondition

            // method body
            string result = storage.q();

            // postcondition
            return result;
        }

        /** 
         * Sets the filename.
         *
         * @param value the filename
         */
        public void SetFileName(string value)
        {
            // precondition

            // method body
            try
            {
                storage.Y(value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Determines the current sheet.
         *
         * @return an integer containing the index of the current sheet
         */
        public int GetSheet()
        {
            // precondition

            // method body
            int result = storage.t();

            // postcondition
            return result;
        }

        /** 
         * Sets the current sheet.
         *
         * @param value an integer containing the index of the current sheet
         */
        public void SetSheet(int value)
        {
            // precondition

            // method body
            try
            {
                storage.e(value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Determines the formula of the current cell.
         *
         * @return a string containing the formula of the current cell
         */
        public string GetFormula()
        {
            // precondition

            // method body
            string result = storage.X();

            // postcondition
            return result;
        }

        /** 
         * Sets the the formula.
         *
         * @param value a string containing the formula to set to the current cell
         */
        public void SetFormula(string value)
        {
            // precondition

            // method body
            try
            {
                storage.P(value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Sets the locked state.
         *
         * @param value a boolean indicating locked state
         */
        public void SetLocked(bool value)
        {
            // precondition

            // method body
            try
            {
                storage.X(value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Determines the current column.
         *
         * @return an integer containing the column in the current sheet
         */
        public int GetColumn()
        {
            // precondition

            // method body
            int result = storage.N();

            // postcondition
            return result;
        }

        /** 
         * Determines the current row.
         *
         * @return an integer containing the row in the current sheet
         */
        public int GetRow()
        {
            // precondition

            // method body
            int result = storage.M();

            // postcondition
            return result;
        }

        /** 
         * Sets the current column.
         *
         * @param value an integer containing the column in the current sheet
         */
        public void SetColumn(int value)
        {
            // precondition

            // method body
            try
            {
                storage.b(value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Determines the value of the current cell.
         *
         * @return a string containing the value of the current cell
         */
        public string GetValue()
        {
            // precondition

            // method body
            string result = storage.P();

            // postcondition
            return result;
        }

        /** 
         * Sets the value of the current cell.
         *
         * @param value a string containing the value to set to the current cell
         */
        public void SetValue(string value)
        {
            // precondition

            // method body
            try
            {
                storage.A(value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Determines the locked state.
         *
         * @return a boolean indicating locked state
         */
        public bool IsLocked()
        {
            // precondition

            // method body
            bool result = storage.G();

            // postcondition
            return result;
        }

        /** 
         * Loads the specified value into the storage.
         *
         * @param value the value to load
         * @return the result of the storage
         */
        public string Load(string value)
        {
            // precondition

            // method body
            try
            {
                return storage.h(value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        public void SetRowFormat(int row, int format)
        {
            // precondition

            // method body
            try
            {
                storage.F(row, format);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        public void SetColumnFormat(int column, int format)
        {
            // precondition

            // method body
            try
            {
                storage.O(column, format);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /**
         * Unlocks the storage.
         */
        public void Unlock()
        {
            // precondition

            // method body
            try
            {
                storage.R();
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /**
         * Gets the data of the storage.
         *
         * @return a string containing the data
         */
        public string GetData()
        {
            // precondition

            // method body
            try
            {
                return storage.D();
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /**
         * Gets the format index for the specified value.
         *
         * @param value the value to look up
         * @return an integer containing the format index
         */
        public int GetFormatIndex(int value)
        {
            // precondition

            // method body
            try
            {
                return storage.I(value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        public void SetRowHeight(int row, int height)
        {
            // precondition

            // method body
            try
            {
                storage.q(row, height);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        public void SetColumnWidth(int column, int width)
        {
            // precondition

            // method body
            try
            {
                storage.t(column, width);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        public void SetStandardColumnWidth(int width)
        {
            // precondition

            // method body
            try
            {
                storage.C(width);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Sets the name of the output file.
         *
         * @param value the name of the file to save
         */
        public void SetOutputFileName(string value)
        {
            // precondition

            // method body
            try
            {
                storage.W(value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /**
         * Removes all stored data.
         */
        public void ClearData()
        {
            // precondition

            // method body
            try
            {
                storage.O();
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Loads data into the storage.
         *
         * @param data contains the data to load
         */
        public void LoadData(string data)
        {
            // precondition

            try
            {
                storage.v(data);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }
            // postcondition
        }

        public void SetCellFormat(int first, int second, int third, int fourth)
        {
            // precondition

            // method body
            try
            {
                storage.e(first, second, third, fourth);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        public void SetOption(int option, string value)
        {
            // precondition

            // method body
            try
            {
                storage.M(option, value);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Sets the stream to read data from.
         *
         * @param stream is the stream object to source data from
         */
        public void SetStream(System.IO.Stream stream)
        {
            // precondition

            // method body
            try
            {
                storage.t((oSR)stream);
            }
            catch (hb error)
            {
                throw new StorageException(error);
            }

            // postcondition
        }

        /** 
         * Handles a warning raised by the storage.
         *
         * @param code the code which identifies the warning raised
         * @param message the accompanying message to the warning
         */
        public virtual void Kn(int code, string message)
        {
            // preconditions

            // method body
            if (listener != null)
            {
                listener.gE(code, message);
            }

            // postconditions
        }

        /**
        * Passes a custom property event on to the listener.
        */
        public virtual void pr(string first, string second, string[] values)
        {
            // preconditions

            // method body
            if (listener != null)
            {
                listener.pQ(first, second, values);
            }

            // postconditions
        }
    }
}
