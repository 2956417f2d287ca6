/*
 * Builds an RTF document from four separate pieces: a font table, a color table and a body
 * collected as calls arrive, and a header that BuildDocument assembles around them at the end.
 * AddFont and AddColor return the indexes that AppendRun later takes as its font and color
 * arguments, so a run can only name a font or color after it has been added. EncodeText escapes
 * text according to a code page. The two static maps convert between code pages and RTF charset
 * numbers, with the constructor's default code page as the fallback. All output goes through the
 * Bn method of the builders.
 */
using Microsoft.VisualBasic;
using System;
using System.Data;

namespace App.Failures
{
    /*
	** Builder for RTF text
	*/
    internal sealed class RtfDocumentWriter
    {
        /// <summary>
        /// Default code page, written as \ansicpg in the header and used by AppendRun when a run
        /// gives textCharset -1.
        /// </summary>
        private int codePage;
        /// <summary>
        /// RTF charset derived from the default code page; AddFont uses it when the font charset is
        /// -1 or 0, and it is -1 when the code page is not in the map.
        /// </summary>
        private int charset;
        /// <summary>
        /// Index of the last font added; -1 means the table is still empty, which AddFont uses to
        /// write \fonttbl only once.
        /// </summary>
        private int fontIndex = -1;
        /// <summary>
        /// Same scheme as fontIndex, for the color table and \colortbl.
        /// </summary>
        private int colorIndex = -1;
        /// <summary>
        /// Receives the assembled document in BuildDocument, where the ToString results of the
        /// other three builders are passed to it.
        /// </summary>
        private XmlBuilder dHeader = new XmlBuilder();
        private XmlBuilder dFonts = new XmlBuilder();
        private XmlBuilder dColors = new XmlBuilder();
        private XmlBuilder dBody = new XmlBuilder();

        /// <summary>
        /// Maps the code page once; for example 1252 gives charset 0, and 0 gives charset 1, whose
        /// code page CodePageForCharset maps back to 0, the value EncodeText treats as Unicode
        /// escaping.
        /// </summary>
        public RtfDocumentWriter(int defaultCodePage)
        {
            codePage = defaultCodePage;
            charset = CharsetForCodePage(defaultCodePage);
        }
        /*
		** Simply return the complete "document" text
		*/
        public string BuildDocument()
        {
            OpenGroup(dHeader);
            AppendControl(dHeader, "rtf1");
            /* The version number should be "1" */
            AppendControl(dHeader, "ansi");

            AppendControl(dHeader, ("ansicpg" + codePage));
            AppendControl(dHeader, "deff0");
            AppendControl(dHeader, "deflang1033");
            AppendControl(dHeader, "deflangfe2052");
            OpenGroup(dHeader);
            AppendText(dHeader, dFonts.ToString());
            CloseGroup(dHeader);
            OpenGroup(dHeader);
            AppendText(dHeader, dColors.ToString());
            CloseGroup(dHeader);
            AppendControl(dHeader, "viewkind0");
            AppendControl(dHeader, "uc1");
            AppendText(dHeader, dBody.ToString());
            CloseGroup(dHeader);

            string document;
            document = dHeader.ToString();

            return document;
        }

        /*
		** Add a font to the fonts table and return its index
		*/
        public int AddFont(string name, int fontCharset)
        {
            int index;
            // The first call puts \fonttbl before any entry, and each entry is its own group. A
            // first AddFont("Arial", 0) with code page 1252 gives \fonttbl{\f0\fnil\fcharset0
            // Arial;} and returns 0; the next call writes \f1 and returns 1.
            if (fontIndex == -1)
            {
                AppendControl(dFonts, "fonttbl");
            }
            fontIndex++;
            OpenGroup(dFonts);
            AppendControl(dFonts, "f" + fontIndex);
            AppendControl(dFonts, "fnil");
            // Both -1 and 0 fall back to the default charset, so an explicit charset 0 is written
            // as the default charset rather than as 0.
            AppendControl(dFonts, "fcharset" + (fontCharset == -1 || fontCharset == 0 ? charset : fontCharset));
            // Only charset 0 leaves the name unescaped; any other value, -1 included, runs it
            // through EncodeText with the code page mapped from that charset.
            if (fontCharset == 0)
            {
                AppendText(dFonts, " " + name);
            }
            else
            {
                AppendText(dFonts, " " + EncodeText(name, CodePageForCharset(fontCharset)));
            }
            AppendText(dFonts, ";");
            CloseGroup(dFonts);
            index = fontIndex;
            return index;
        }

        /*
		** Add a color to the colors table and return its index
		*/
        public int AddColor(int red, int green, int blue)
        {
            int index;
            // As with fonts, \colortbl is written once, and each entry ends with ';'. A first
            // AddColor(255, 0, 0) gives \colortbl\red255\green0\blue0; and returns 0.
            if (colorIndex == -1)
            {
                AppendControl(dColors, "colortbl");
            }
            colorIndex++;
            // A component of -1 is left out, so AddColor(-1, -1, -1) adds a bare ';' entry, which
            // RTF reads as the automatic color; it still takes up an index.
            if (red != -1)
            {
                AppendControl(dColors, "red" + red);
            }
            if (green != -1)
            {
                AppendControl(dColors, "green" + green);
            }
            if (blue != -1)
            {
                AppendControl(dColors, "blue" + blue);
            }
            AppendText(dColors, ";");
            index = colorIndex;
            return index;
        }

        /*
		** Add text to the text body
		*/
        public void AppendRun(string text, int font, int color, int textCharset, int fontSize, bool bold, bool italic, bool strike, bool outline, bool shadow, string underline, string vertAlign)
        {
            string[] lines;
            int lineIndex;
            ObjectList pops;
            char last;
            string option;
            int
                popIndex;
            // A null text adds nothing. Only \r\n splits lines, so a lone \n stays in the text,
            // and EncodeText escapes it as \'0a.
            if (text != null)
            {
                lines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);
                if (lines != null)
                {
                    // UBound plus one is the number of segments. Split returns at least one
                    // segment, so an empty string still produces the formatting controls and a
                    // space.
                    for (lineIndex = 0; lineIndex < Information.UBound(lines) + 1; lineIndex++)
                    {
                        // Each segment after the first starts a new paragraph with \par and resets
                        // paragraph formatting with \pard; every character control is then written
                        // again for that segment.
                        if (lineIndex > 0)
                        {
                            AppendControl(dBody, "par");
                            AppendControl(dBody, "pard");
                        }
                        /* Save the number of pops we'll have to do after this text */
                        pops = new ObjectList();
                        if (font != -1)
                        {
                            AppendControl(dBody, "f" + font);
                        }
                        if (color != -1)
                        {
                            AppendControl(dBody, "cf" + color);
                        }
                        // Size is doubled because \fs counts half-points: a fontSize of 11 gives
                        // \fs22, and 0 writes no size control.
                        if (fontSize != 0)
                        {
                            AppendControl(dBody, "fs" + (fontSize * 2));
                        }
                        if (bold)
                        {
                            PushOption(dBody, pops, "b", "b0");
                        }
                        if (italic)
                        {
                            PushOption(dBody, pops, "i", "i0");
                        }
                        if (strike)
                        {
                            PushOption(dBody, pops, "strike", "strike0");
                        }
                        if (outline)
                        {
                            PushOption(dBody, pops, "outl", "outl0");
                        }
                        if (shadow)
                        {
                            PushOption(dBody, pops, "shad", "shad0");
                        }
                        if (underline != null)
                        {
                            if (underline.Equals("single") || underline.Equals("singleAccounting"))
                            {
                                PushOption(dBody, pops, "ul", "ul0");
                            }
                            else if (underline.Equals("double") || underline.Equals("doubleAccounting"))
                            {
                                PushOption(dBody, pops, "uldb", "uldb0");
                            }
                            else if (underline.Equals("none"))
                            {
                                AppendControl(dBody, "ul0");
                            }
                        }

                        // baseline writes \nosupersub at once; superscript and subscript push
                        // \nosupersub as their off-word; any other value is ignored.
                        if (vertAlign != null)
                        {
                            if (vertAlign.Equals("baseline"))
                            {
                                AppendControl(dBody, "nosupersub");
                            }
                            else if (vertAlign.Equals("superscript"))
                            {
                                PushOption(dBody, pops, "super", "nosupersub");
                            }
                            else if (vertAlign.Equals("subscript"))
                            {
                                PushOption(dBody, pops, "sub", "nosupersub");
                            }
                        }

                        /* We need at least one space character after an option, before the text */
                        if (dBody.L() > 0)
                        {
                            // When L() is positive, the character q gives for L()-1 is tested. A
                            // trailing letter or digit would otherwise merge with the text into
                            // one control word: \b followed by Hello would read as \bHello.
                            last = dBody.q(dBody.L() - 1);
                            if (char.IsLetter(last) || char.IsDigit(last))
                            {
                                dBody.Bn(" ");
                            }
                        }
                        else
                        {
                            // When L() is not positive, a space is passed anyway, so the first run
                            // also begins with a delimiter.
                            dBody.Bn(" ");
                        }

                        // textCharset -1 uses the default code page; any other value is mapped
                        // through CodePageForCharset, so 128 gives 932.
                        AppendText(dBody, EncodeText(lines[lineIndex], textCharset == -1 ? codePage : CodePageForCharset(textCharset)));
                        // Off-words are taken from the end, index O()-1, and removed through
                        // RemoveAt, so they are written in reverse of the order they were pushed:
                        // bold then italic closes with \i0 then \b0.
                        while (pops.O() > 0)
                        {
                            popIndex = pops.O() - 1;
                            option = (string)pops.a(popIndex);
                            pops.RemoveAt(popIndex);
                            AppendControl(dBody, option);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes the on-word now and records the off-word that AppendRun writes after the text.
        /// </summary>
        private void PushOption(XmlBuilder target, ObjectList pops, string onOption, string offOption)
        {
            AppendControl(target, onOption);
            pops.Add(offOption);
        }
        /// <summary>
        /// A control word is a backslash followed by the word with no delimiter; a caller that
        /// follows it with text must add the space, as AddFont and AppendRun do.
        /// </summary>
        private void AppendControl(XmlBuilder target, string word)
        {
            target.Bn("\\").Bn(word);
        }
        private void AppendText(XmlBuilder target, string value)
        {
            target.Bn(value);
        }
        private void OpenGroup(XmlBuilder target)
        {
            target.Bn("{");
        }
        private void CloseGroup(XmlBuilder target)
        {
            target.Bn("}");
        }
        /// <summary>
        /// Escapes text for RTF, and null comes back as null. Characters below 32 and from 128 to
        /// 255 become \'hh of their own code, so é (233) becomes \'e9 whatever the page code.
        /// Backslash and braces become \'5c, \'7b and \'7d, and other ASCII passes through.
        /// </summary>
        protected internal string EncodeText(string text, int pageCode)
        {
            string encoded;
            if (text == null)
            {
                encoded = text;
            }
            else
            {
                XmlBuilder builder;
                int[] limits;
                char ch;
                int index;
                int byteIndex;
                limits = new int[] { text.Length, 0 };
                builder = new XmlBuilder();
                if (pageCode == 0)
                {
                    builder.Bn("\\uc0");
                }

                for (index = 0; index < limits[0]; (index)++)
                {
                    ch = text[index];
                    if ((ch < 32) || (ch >= 128 && ch <= 255))
                    {
                        builder.Bn("\\" + "'" + HexByte((byte)ch));
                    }
                    else if (ch < 128)
                    {
                        if (ch == 92) //This is the '\' character  
                        {
                            // Builds \'5c, the hex escape for a backslash.
                            builder.Bn(@"\'" + 5 + "c");
                        }
                        else if (ch == 123) //This is the '{' character  
                        {
                            builder.Bn(@"\'7b");
                        }
                        else if (ch == 125) //This is the '}' character  
                        {
                            builder.Bn(@"\'7d");
                        }
                        else
                        {
                            builder.Bn(ch);
                        }
                    }
                    else
                    {
                        if (pageCode == 0)
                        {

                            builder.Bn("\\u" + (int)ch);
                        }
                        else
                        {
                            byte[] bytes = System.Text.Encoding.GetEncoding(pageCode).GetBytes(ch.ToString());
                            for (byteIndex = 0; byteIndex < bytes.Length; (byteIndex)++)
                            {
                                builder.Bn(@"\'" + HexByte(bytes[byteIndex]));
                            }
                        }
                    }
                }
                if (pageCode == 0)
                {
                    builder.Bn("\\ud");
                }
                encoded = builder.ToString();
            }
            return encoded;
        }
        /// <summary>
        /// Two lowercase hex digits, zero-padded: 10 gives 0a and 255 gives ff.
        /// </summary>
        public string HexByte(byte b)
        {
            string hex;

            hex = b.ToString("x2");

            return hex;
        }
        /*
		* Get the RTF character set for a given code page
		*/
        public static int CharsetForCodePage(int pageCode)
        {
            // Code pages not listed return -1. Each listed pair also appears reversed in
            // CodePageForCharset, so 1252 maps to 0 and back to 1252.
            int result = -1;
            switch (pageCode)
            {
                case 0: result = 1; break;
                case 1252: result = 0; break;
                case 10000: result = 77; break;
                case 42: result = 2; break;
                case 10001: result = 78; break;
                case 10003: result = 79; break;
                case 10008: result = 80; break;
                case 10002: result = 81; break;
                case 10005: result = 83; break;
                case 10004: result = 84; break;
                case 10006: result = 85; break;
                case 10081: result = 86; break;
                case 10021: result = 87; break;
                case 10029: result = 88; break;
                case 10007: result = 89; break;
                case 932: result = 128; break;
                case 949: result = 129; break;
                case 1361: result = 130; break;
                case 936: result = 134; break;
                case 950: result = 136; break;
                case 1253: result = 161; break;
                case 1254: result = 162; break;
                case 1258: result = 163; break;
                case 1255: result = 177; break;
                case 1256: result = 178; break;
                case 1257: result = 186; break;
                case 1251: result = 204; break;
                case 874: result = 222; break;
                case 1250: result = 238; break;
                case 437: result = 254; break;
                case 850: result = 255; break;
            }
            return result;
        }
        /*
		* Get the code page from a given RTF character set
		*
		* This mapping is the reverse of the code page to charset mapping above.
		*/
        public static int CodePageForCharset(int rtfCharset)
        {
            // Charsets not listed return -1, which AddFont and AppendRun then hand to EncodeText
            // as the page code.
            int result = -1;
            switch (rtfCharset)
            {
                case 0: result = 1252; break;
                case 1: result = 0; break;
                case 2: result = 42; break;
                case 77: result = 10000; break;
                case 78: result = 10001; break;
                case 79: result = 10003; break;
                case 80: result = 10008; break;
                case 81: result = 10002; break;
                case 83: result = 10005; break;
                case 84: result = 10004; break;
                case 85: result = 10006; break;
                case 86: result = 10081; break;
                case 87: result = 10021; break;
                case 88: result = 10029; break;
                case 89: result = 10007; break;
                case 128: result = 932; break;
                case 129: result = 949; break;
                case 130: result = 1361; break;
                case 134: result = 936; break;
                case 136: result = 950; break;
                case 161: result = 1253; break;
                case 162: result = 1254; break;
                case 163: result = 1258; break;
                case 177: result = 1255; break;
                case 178: result = 1256; break;
                case 186: result = 1257; break;
                case 204: result = 1251; break;
                case 222: result = 874; break;
                case 238: result = 1250; break;
                case 254: result = 437; break;
                case 255: result = 850; break;
            }
            return result;
        }
    }
}
