/*
 * Reads and writes the styles part of a spreadsheet package. As an XmlElementHandler it receives
 * start and end callbacks, and uses the section field to tell which list a child belongs to:
 * fonts, fills, borders, number formats or the two xf lists. It builds Font, Fill, Border and
 * CellFormat objects in the current* fields and hands each to its list when its element closes.
 * Blocks it does not model (colors, dxfs, tableStyles, cellStyles, extLst) are stored as strings
 * and written back by BuildXml. GetCellStyle turns a cell format index into a CellStyle2, and
 * AddCellStyle turns a CellStyle2 back into an index, finding or adding the parts it needs.
 */
using System;

namespace App.Failures
{
    internal class StyleSheet : XmlElementHandler
    {
        /// <summary>
        /// ReadColor fills these five placeholders in order from the auto, indexed, rgb, tint and
        /// theme attributes of the element that is closing, so every color is carried as one flat
        /// string rather than as an object.
        /// </summary>
        private const string ColorFormat = "auto={0};indexed={1};rgb={2};tint={3};theme={4}";
        /// <summary>
        /// The same pattern with all five values empty; CreateFill compares colors against it and
        /// EnsureDefaultStyles assigns it, to mean a color with no attributes.
        /// </summary>
        private const string EmptyColor = "auto=;indexed=;rgb=;tint=;theme=";

        /// <summary>
        /// Values for the section field. The first six mark which top-level list is open. Left to
        /// Bottom mark one side inside a border and are only entered from SectionBorders.
        /// EndElement returns to SectionBorders when that side closes.
        /// </summary>
        private const int SectionNone = 0;
        private const int SectionCellStyleXfs = 1;
        private const int SectionCellXfs = 2;
        private const int SectionBorders = 3;
        private const int SectionFonts = 4;
        private const int SectionFills = 5;
        private const int SectionNumFmts = 6;
        private const int SectionLeft = 7;
        private const int SectionRight = 8;
        private const int SectionTop = 9;
        private const int SectionBottom = 10;

        /// <summary>
        /// Items under construction. StartElement creates one when its element opens, EndElement
        /// fills it from child elements, and when the element closes it is handed to its list and
        /// the field is set back to null.
        /// </summary>
        private Font currentFont;
        private Fill currentFill;
        private Border currentBorder;
        private CellFormat currentFormat;
        /// <summary>
        /// Style built from the first cellStyleXfs entry when the cellStyles block closes;
        /// EnsureDefaultStyles falls back to CellStyle2.gxc while this is null.
        /// </summary>
        private CellStyle2 defaultStyle = null;
        /// <summary>
        /// Unmodelled blocks, held as the strings g() returned when each one closed, and written
        /// back by BuildXml. A null field makes BuildXml write a fixed default for that block or
        /// leave it out.
        /// </summary>
        private string colorsXml = null;
        private string cellStylesXml = null;
        private string dxfsXml = null;
        private string tableStylesXml = null;
        private string extLstXml = null;
        /// <summary>
        /// Maps a number format code to a display category name. Keys are compared as exact
        /// strings, so codes containing quotes only match in their &amp;quot; form.
        /// </summary>
        public static CommentMap<string, string> FormatCodes;
        /// <summary>
        /// Maps a built-in number format id, held as a decimal string, to its format code.
        /// </summary>
        public static CommentMap<string, string> BuiltInFormats;
        public static int StyleLimit;
        /// <summary>
        /// Runs once before the type is first used, so both maps are filled before any static
        /// lookup can run.
        /// </summary>
        static StyleSheet()
        {
            FormatCodes = new CommentMap<string, string>();
            BuiltInFormats = new CommentMap<string, string>();
            StyleLimit = 200;
            InitBuiltInFormats();
            InitFormatCategories();
        }
        private static void InitBuiltInFormats()
        {
            BuiltInFormats.V();
            // Id "0" maps to the empty code, which FormatCodes in turn maps to General.
            BuiltInFormats.w("0", "");
            BuiltInFormats.w("1", "0");
            BuiltInFormats.w("2", "0.00");
            BuiltInFormats.w("3", "#,##0");
            BuiltInFormats.w("4", "#,##0.00");
            BuiltInFormats.w("9", "0%");
            BuiltInFormats.w("10", "0.00%");
            BuiltInFormats.w("11", "0.00E+00");
            BuiltInFormats.w("12", "# ?/?");
            BuiltInFormats.w("13", "# ??/??");
            BuiltInFormats.w("14", "m/d/yyyy");
            BuiltInFormats.w("15", "d-mmm-yy");
            BuiltInFormats.w("16", "d-mmm");
            BuiltInFormats.w("17", "mmm-yy");
            BuiltInFormats.w("18", "h:mm AM/PM");
            BuiltInFormats.w("19", "h:mm:ss AM/PM");
            BuiltInFormats.w("20", "h:mm");
            BuiltInFormats.w("21", "h:mm:ss");
            BuiltInFormats.w("22", "m/d/yyyy h:mm");
            BuiltInFormats.w("31", "yyyy/m/d");
            BuiltInFormats.w("37", "#,##0_);(#,##0)");
            BuiltInFormats.w("38", "#,##0_);[Red](#,##0)");
            BuiltInFormats.w("39", "#,##0.00_);(#,##0.00)");
            BuiltInFormats.w("40", "#,##0.00_);[Red](#,##0.00)");
            BuiltInFormats.w("45", "mm:ss");
            BuiltInFormats.w("46", "[h]:mm:ss");
            BuiltInFormats.w("47", "mm:ss.0");
            BuiltInFormats.w("48", "##0.0E+0");
            BuiltInFormats.w("49", "@");
        }
        /// <summary>
        /// Every code in BuiltInFormats also appears here as a key. That means a code from
        /// GetBuiltInFormatCode always has a category; for example id "10" gives "0.00%", which
        /// gives Percentage.
        /// </summary>
        private static void InitFormatCategories()
        {
            FormatCodes.V();
            FormatCodes.w("", "General");
            FormatCodes.w("0", "General");
            FormatCodes.w("0.00%", "Percentage");
            FormatCodes.w("0.00E+00", "Scientific");
            FormatCodes.w("# ?/?", "Fraction");
            FormatCodes.w("# ??/??", "Fraction");
            FormatCodes.w("m/d/yyyy", "Date&Time");
            FormatCodes.w("d-mmm-yy", "Date&Time");
            FormatCodes.w("d-mmm", "Date&Time");
            FormatCodes.w("yyyy/m/d", "Date&Time");
            FormatCodes.w("0.00;[Red]0.00", "Number");
            FormatCodes.w("0.00_);\\(0.00\\)", "Number");
            FormatCodes.w("0.00_);[Red]\\(0.00\\)", "Number");
            FormatCodes.w("#,##0.00;[Red]#,##0.00", "Number");
            FormatCodes.w("&quot;$&quot;#,##0.00", "Currency");
            FormatCodes.w("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00", "Currency");
            FormatCodes.w("mmm-yy", "Date&Time");
            FormatCodes.w("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy", "Date&Time");
            FormatCodes.w("m/d;@", "Date&Time");
            FormatCodes.w("m/d/yy;@", "Date&Time");
            FormatCodes.w("mm/dd/yy;@", "Date&Time");
            FormatCodes.w("[$-409]d\\-mmm;@", "Date&Time");
            FormatCodes.w("[$-409]d\\-mmm\\-yy;@", "Date&Time");
            FormatCodes.w("[$-409]mmm\\-yy;@", "Date&Time");
            FormatCodes.w("[$-409]mmmm\\-yy;@", "Date&Time");
            FormatCodes.w("[$-409]mmmm\\ d\\,\\ yyyy;@", "Date&Time");
            FormatCodes.w("[$-409]m/d/yy\\ h:mm\\ AM/PM;@", "Date&Time");
            FormatCodes.w("h:mm AM/PM", "Date&Time");
            FormatCodes.w("h:mm:ss AM/PM", "Date&Time");
            FormatCodes.w("h:mm", "Date&Time");
            FormatCodes.w("m/d/yy\\ h:mm;@", "Date&Time");
            FormatCodes.w("[$-409]mmmmm;@", "Date&Time");
            FormatCodes.w("[$-409]mmmmm\\-yy;@", "Date&Time");
            FormatCodes.w("[$-409]d\\-mmm\\-yy;@", "Date&Time");
            FormatCodes.w("m/d/yyyy;@", "Date&Time");
            FormatCodes.w("yyyy/m/d;@", "Date&Time");
            FormatCodes.w("[$-409]d\\-mmm\\-yyyy;@", "Date&Time");
            FormatCodes.w("[$-F400]h:mm:ss\\ AM/PM", "Date&Time");
            FormatCodes.w("h:mm;@", "Date&Time");
            FormatCodes.w("[$-409]h:mm\\ AM/PM;@", "Date&Time");
            FormatCodes.w("h:mm:ss;@", "Date&Time");
            FormatCodes.w("[$-409]h:mm:ss\\ AM/PM;@", "Date&Time");
            FormatCodes.w("mm:ss.0;@", "Date&Time");
            FormatCodes.w("[h]:mm:ss;@", "Date&Time");
            FormatCodes.w("[$-40C]d\\-mmm;@", "Date&Time");
            FormatCodes.w("#\\ ???/???", "Fraction");
            FormatCodes.w("#\\ ?/2", "Fraction");
            FormatCodes.w("#\\ ?/4", "Fraction");
            FormatCodes.w("#\\ ?/8", "Fraction");
            FormatCodes.w("#\\ ??/16", "Fraction");
            FormatCodes.w("#\\ ?/10", "Fraction");
            FormatCodes.w("#\\ ??/100", "Fraction");
            FormatCodes.w("00000", "Special");
            FormatCodes.w("0.00", "Number");
            FormatCodes.w("00000\\-0000", "Special");
            FormatCodes.w("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####", "Special");
            FormatCodes.w("000\\-00\\-0000", "Special");
            FormatCodes.w("h:mm:ss", "Date&Time");
            FormatCodes.w("m/d/yyyy h:mm", "Date&Time");
            FormatCodes.w("#,##0", "Number");
            FormatCodes.w("#,##0_);(#,##0)", "Number");
            FormatCodes.w("#,##0_);[Red](#,##0)", "Number");
            FormatCodes.w("#,##0.00_);(#,##0.00)", "Number");
            FormatCodes.w("#,##0.00", "Number");
            FormatCodes.w("#,##0.00_);[Red](#,##0.00)", "Number");
            FormatCodes.w("_(* #,##0_);_(* \\(#,##0\\);_(* &quot;-&quot;_);_(@_)", "Number");
            FormatCodes.w("_(&quot;$&quot;* #,##0_);_(&quot;$&quot;* \\(#,##0\\);_(&quot;$&quot;* &quot;-&quot;_);_(@_)", "Currency");
            FormatCodes.w("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)", "Number");
            FormatCodes.w("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)", "Currency");
            FormatCodes.w("mm:ss", "Date&Time");
            FormatCodes.w("[h]:mm:ss", "Date&Time");
            FormatCodes.w("mm:ss.0", "Date&Time");
            FormatCodes.w("##0.0E+0", "Scientific");
            FormatCodes.w("@", "Text");
            FormatCodes.w("&quot;$&quot;#,##0_);\\(&quot;$&quot;#,##0\\)", "Currency");
            FormatCodes.w("&quot;$&quot;#,##0_);[Red]\\(&quot;$&quot;#,##0\\)", "Currency");
            FormatCodes.w("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)", "Currency");
            FormatCodes.w("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)", "Currency");
            FormatCodes.w("&quot;¥&quot;#,##0.00", "Currency");
            FormatCodes.w("0%", "Percentage");
            FormatCodes.w("[$-409]dd\\-mmm\\-yy;@", "Date&Time");
            FormatCodes.w("0.0000", "Number");
            FormatCodes.w("0.0", "Number");
            FormatCodes.w("0.000", "Number");
            FormatCodes.w("0.00000", "Number");
            FormatCodes.w("0.000000", "Number");
            FormatCodes.w("0.0000000", "Number");
            FormatCodes.w("0.00000000", "Number");
            FormatCodes.w("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00", "Currency");
            FormatCodes.w("\\$#,##0_);\\(\\$#,##0\\)", "Currency");
            FormatCodes.w("\\$#,##0_);[Red]\\(\\$#,##0\\)", "Currency");
            FormatCodes.w("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)", "Currency");
            FormatCodes.w("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;", "Currency");
            FormatCodes.w("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;", "Currency");
            FormatCodes.w("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;", "Currency");
            FormatCodes.w("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;", "Currency");
            FormatCodes.w("###.#", "Number");
        }
        /// <summary>
        /// Returns null when BuiltInFormats.q does not accept the id, so callers must handle null
        /// for ids outside the table.
        /// </summary>
        public static string GetBuiltInFormatCode(string id)
        {
            if (BuiltInFormats.q(id))
            {
                return BuiltInFormats.b(id);
            }
            return null;
        }
        /// <summary>
        /// Reverse lookup by value. After the BuiltInFormats.x guard, it walks the ids from F() and
        /// returns the first whose code equals formatCode by an ordinal, case-sensitive comparison;
        /// for example "0.00%" gives "10". It returns null when nothing matches, and the cost is
        /// linear in the table size.
        /// </summary>
        public static string FindBuiltInFormatId(string formatCode)
        {
            if (BuiltInFormats.x(formatCode))
            {
                foreach (string id in BuiltInFormats.F())
                {
                    if (BuiltInFormats.b(id).Equals(formatCode))
                    {
                        return id;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Resolves a category in two steps. An exact hit in FormatCodes wins, so "0.00" gives
        /// Number. Otherwise CellUtil.xq classifies the code, and only a result of "date" gives
        /// Date&amp;Time. Anything else yields "Unknown" rather than null.
        /// </summary>
        public static string GetFormatCategory(string formatCode)
        {
            if (FormatCodes.q(formatCode))
            {
                return FormatCodes.b(formatCode);
            }
            if (CellUtil.xq(formatCode).Equals("date"))
            {
                return "Date&Time";
            }
            return "Unknown";
        }
        /// <summary>
        /// Reads the color attributes of the element currently being handled, so it only gives a
        /// meaningful result when called from EndElement for a color-bearing element.
        /// </summary>
        private string ReadColor()
        {
            return CellUtil.x(ColorFormat, new string[] { x("auto"), x("indexed"), x("rgb"), x("tint"), x("theme") });
        }
        /// <summary>
        /// Only tracks position and creates empty items; attributes are read later, in EndElement.
        /// The order of tests matters: list names such as "fonts" are checked before item names
        /// such as "font". A side name such as "left" only changes section while a borders list is
        /// open.
        /// </summary>
        protected internal override void StartElement(string uri, string localName, string qName, bool isEmpty)
        {
            if (localName.Equals("cellStyleXfs"))
            {
                section = SectionCellStyleXfs;
            }
            else if (localName.Equals("cellXfs"))
            {
                section = SectionCellXfs;
            }
            else if (localName.Equals("fonts"))
            {
                section = SectionFonts;
            }
            else if (localName.Equals("fills"))
            {
                section = SectionFills;
            }
            else if (localName.Equals("borders"))
            {
                section = SectionBorders;
            }
            else if (localName.Equals("numFmts"))
            {
                section = SectionNumFmts;
            }
            else if (localName.Equals("left") && section == SectionBorders)
            {
                section = SectionLeft;
            }
            else if (localName.Equals("right") && section == SectionBorders)
            {
                section = SectionRight;
            }
            else if (localName.Equals("top") && section == SectionBorders)
            {
                section = SectionTop;
            }
            else if (localName.Equals("bottom") && section == SectionBorders)
            {
                section = SectionBottom;
            }
            else if (localName.Equals("font"))
            {
                currentFont = new Font();
            }
            else if (localName.Equals("fill"))
            {
                currentFill = new Fill();
            }
            else if (localName.Equals("border"))
            {
                currentBorder = new Border();
            }
            else if (localName.Equals("xf"))
            {
                currentFormat = new CellFormat();
            }
            else if (localName.Equals("gradientFill") || localName.Equals("start") || localName.Equals("end") || localName.Equals("vertical") || localName.Equals("horizontal") || localName.Equals("diagonal") || localName.Equals("protection") || localName.Equals("extLst") || localName.Equals("cellStyles") || localName.Equals("colors") || localName.Equals("dxfs") || localName.Equals("tableStyles"))
            {
                base.b();
            }
        }
        /// <summary>
        /// As each element closes, the element name and the section pick one branch. That branch
        /// reads attributes with x() and updates the current item, a list, or one of the raw XML
        /// fields. Every exception raised here is rethrown wrapped in ProcessingException.
        /// </summary>
        protected internal override void EndElement(string uri, string localName, string qName, bool isEmpty)
        {
            try
            {
                // True while inside either xf list. Both lists share the xf, alignment, protection
                // and extLst handling below, and the xf branch checks section again to choose its
                // target list.
                bool inFormats = section == SectionCellStyleXfs || section == SectionCellXfs;
                // Closing a list ends its section, so later top-level elements such as colors or
                // dxfs are seen with SectionNone.
                if (localName.Equals("cellStyleXfs") || localName.Equals("cellXfs") || localName.Equals("fonts") || localName.Equals("fills") || localName.Equals("borders") || localName.Equals("numFmts"))
                {
                    section = SectionNone;
                }
                else if (localName.Equals("numFmt") && section == SectionNumFmts)
                {
                    // Registered as soon as it closes, so a custom id and code pair is available
                    // to GetFormatCode for later lookups.
                    NumberFormat numberFormat = new NumberFormat(x("numFmtId"), x("formatCode"));
                    numberFormats.RegisterFormat(numberFormat);
                }
                else if (localName.Equals("font") && section == SectionFonts)
                {
                    // The finished font goes to the list, and currentFont is cleared so no later
                    // child can alter it.
                    fonts.AddFont(currentFont);
                    currentFont = null;
                }
                else if (localName.Equals("sz") && section == SectionFonts)
                {
                    currentFont.FontSize = x("val");
                }
                else if (localName.Equals("name") && section == SectionFonts)
                {
                    currentFont.FontName = x("val");
                }
                else if (localName.Equals("b") && section == SectionFonts)
                {
                    // An empty val means the element was present without one, as in <b/>, which
                    // counts as on and becomes "1". Otherwise the value from base.j is stored. The
                    // i and strike branches follow the same rule.
                    currentFont.Bold = x("val").Equals("") ? "1" : base.j("val");
                }
                else if (localName.Equals("i") && section == SectionFonts)
                {
                    currentFont.Italic = x("val").Equals("") ? "1" : base.j("val");
                }
                else if (localName.Equals("strike") && section == SectionFonts)
                {
                    currentFont.Strike = x("val").Equals("") ? "1" : base.j("val");
                }
                else if (localName.Equals("vertAlign") && section == SectionFonts)
                {
                    currentFont.VertAlign = x("val");
                }
                else if (localName.Equals("u") && section == SectionFonts)
                {
                    // A bare <u/> means single underline; any other val text is kept as given, for
                    // example "double".
                    currentFont.Underline = x("val").Equals("") ? "single" : x("val");
                }
                else if (localName.Equals("color") && section == SectionFonts)
                {
                    currentFont.Color = ReadColor();
                }
                else if ((localName.Equals("charset") || localName.Equals("family") || localName.Equals("outline") || localName.Equals("shadow") || localName.Equals("condense") || localName.Equals("extend") || localName.Equals("scheme")) && section == SectionFonts)
                {
                    currentFont.ExtraXml += this.g();
                }
                else if (localName.Equals("fill") && section == SectionFills)
                {
                    fills.AddFill(currentFill);
                    currentFill = null;
                }
                else if (localName.Equals("patternFill") && section == SectionFills)
                {
                    currentFill.PatternType = x("patternType");
                }
                else if (localName.Equals("fgColor") && section == SectionFills)
                {
                    currentFill.FgColor = ReadColor();
                }
                else if (localName.Equals("bgColor") && section == SectionFills)
                {
                    currentFill.BgColor = ReadColor();
                }
                else if (localName.Equals("gradientFill") && section == SectionFills)
                {
                    // Unlike the font and border extras, this replaces the fill's ExtraXml instead
                    // of appending to it.
                    currentFill.ExtraXml = this.g();
                }
                else if (localName.Equals("border") && section == SectionBorders)
                {
                    // The diagonal and outline flags are attributes of the border element itself,
                    // so they are read only when the whole border closes, after its sides. Each
                    // flag is set only for the exact value "1".
                    if (x("diagonalDown").Equals("1"))
                    {
                        currentBorder.DiagonalDown = true;
                    }
                    if (x("diagonalUp").Equals("1"))
                    {
                        currentBorder.DiagonalUp = true;
                    }
                    if (x("outline").Equals("1"))
                    {
                        currentBorder.Outline = true;
                    }
                    borders.AddBorder(currentBorder);
                    currentBorder = null;
                }
                else if (localName.Equals("left") && section == SectionLeft)
                {
                    // A side without a style attribute keeps its default style. Closing the side
                    // returns to SectionBorders so the next side can be recognised.
                    if (x("style").Length > 0)
                    {
                        currentBorder.Left.Style = x("style");
                    }
                    section = SectionBorders;
                }
                else if (localName.Equals("right") && section == SectionRight)
                {
                    if (x("style").Length > 0)
                    {
                        currentBorder.Right.Style = x("style");
                    }
                    section = SectionBorders;
                }
                else if (localName.Equals("top") && section == SectionTop)
                {
                    if (x("style").Length > 0)
                    {
                        currentBorder.Top.Style = x("style");
                    }
                    section = SectionBorders;
                }
                else if (localName.Equals("bottom") && section == SectionBottom)
                {
                    if (x("style").Length > 0)
                    {
                        currentBorder.Bottom.Style = x("style");
                    }
                    section = SectionBorders;
                }
                else if ((localName.Equals("start") || localName.Equals("end") || localName.Equals("vertical") || localName.Equals("horizontal")) && section == SectionBorders)
                {
                    currentBorder.ExtraXml += this.g();
                }
                else if (localName.Equals("diagonal") && section == SectionBorders && !this.g().Trim().Equals("<diagonal/>"))
                {
                    currentBorder.ExtraXml += this.g();
                }
                else if (localName.Equals("color") && section == SectionLeft)
                {
                    currentBorder.Left.Color = ReadColor();
                }
                else if (localName.Equals("color") && section == SectionRight)
                {
                    currentBorder.Right.Color = ReadColor();
                }
                else if (localName.Equals("color") && section == SectionTop)
                {
                    currentBorder.Top.Color = ReadColor();
                }
                else if (localName.Equals("color") && section == SectionBottom)
                {
                    currentBorder.Bottom.Color = ReadColor();
                }
                else if (localName.Equals("xf") && inFormats)
                {
                    currentFormat.NumFmtId = x("numFmtId");
                    currentFormat.FontId = x("fontId");
                    currentFormat.FillId = x("fillId");
                    currentFormat.BorderId = x("borderId");
                    currentFormat.XfId = x("xfId");
                    if (x("quotePrefix").Equals("1"))
                    {
                        currentFormat.ApplyProtection = true;
                    }
                    if (x("pivotButton").Equals("1"))
                    {
                        currentFormat.ApplyQuotePrefix = true;
                    }
                    if (x("applyNumberFormat").Equals("1"))
                    {
                        currentFormat.ApplyNumberFormat = true;
                    }
                    if (x("applyFont").Equals("1"))
                    {
                        currentFormat.ApplyFont = true;
                    }
                    if (x("applyFill").Equals("1"))
                    {
                        currentFormat.ApplyFill = true;
                    }
                    if (x("applyBorder").Equals("1"))
                    {
                        currentFormat.ApplyBorder = true;
                    }
                    if (x("applyAlignment").Equals("1"))
                    {
                        currentFormat.ApplyAlignment = true;
                    }
                    if (x("applyProtection").Equals("1"))
                    {
                        currentFormat.ApplyLocked = true;
                    }
                    // The same xf handling serves both lists; section decides whether the entry
                    // goes to cellStyleFormats or to cellFormats.
                    if (section == SectionCellStyleXfs)
                    {
                        cellStyleFormats.Add(currentFormat);
                    }
                    else
                    {
                        cellFormats.AddFormat(currentFormat);
                    }
                    currentFormat = null;
                }
                else if (localName.Equals("alignment") && inFormats)
                {
                    if (x("wrapText").Equals("1"))
                    {
                        currentFormat.WrapText = true;
                    }
                    if (x("justifyLastLine").Equals("1"))
                    {
                        currentFormat.JustifyLastLine = true;
                    }
                    if (x("shrinkToFit").Equals("1"))
                    {
                        currentFormat.ShrinkToFit = true;
                    }
                    currentFormat.TextRotation = x("textRotation");
                    currentFormat.Horizontal = x("horizontal");
                    currentFormat.Vertical = x("vertical");
                    currentFormat.Indent = x("indent");
                    currentFormat.RelativeIndent = x("relativeIndent");
                    currentFormat.ReadingOrder = x("readingOrder");
                }
                else if (localName.Equals("protection") && inFormats)
                {
                    // Protection content is kept whole in LeadingXml; GetCellStyle later passes it
                    // to the style through wN.
                    currentFormat.LeadingXml = this.g();
                }
                else if (localName.Equals("extLst") && inFormats)
                {
                    currentFormat.TrailingXml = this.g();
                }
                else if (localName.Equals("cellStyles"))
                {
                    if (cellStyleFormats.O() > 0)
                    {
                        CellFormat format = (CellFormat)cellStyleFormats.a(0);
                        CellStyle2 style = new CellStyle2();
                        string formatCode = numberFormats.GetFormatCode(format.NumFmtId);
                        style.wi(formatCode);
                        // The font id is resolved unconditionally, whereas the fill and border ids
                        // are first checked for null or empty.
                        Font font = (Font)fonts.GetFont(StringUtil2.pu(format.FontId, 0));
                        style.e(font.FontName);
                        // A one-element array used as an output slot; size[0] is only applied when
                        // CellUtil.p returns true.
                        double[] size = new double[1];
                        if (CellUtil.p(font.FontSize, size))
                        {
                            style.Y(size[0]);
                        }
                        style.M(CellUtil.M(font.Bold, font.Italic));
                        style.N(CellUtil.q(font.Strike, font.VertAlign));
                        style.F(font.Color);
                        style.wG(CellUtil.xl(font.Underline));
                        if (format.FillId != null && format.FillId.Length > 0)
                        {
                            Fill fill = (Fill)fills.GetFill(StringUtil2.pu(format.FillId, 0));
                            style.s(fill.BgColor);
                            style.x(fill.FgColor);
                            if (!fill.PatternType.Equals(""))
                            {
                                style.wQ(fill.PatternType);
                            }
                        }
                        if (format.BorderId != null && format.BorderId.Length > 0)
                        {
                            Border border = (Border)borders.GetBorder(StringUtil2.pu(format.BorderId, 0));
                            style.wL(CellUtil.Y(border.Left.Style));
                            style.ww(border.Left.Color);
                            style.wo(CellUtil.Y(border.Right.Style));
                            style.ws(border.Right.Color);
                            style.wu(CellUtil.Y(border.Top.Style));
                            style.wJ(border.Top.Color);
                            style.b(CellUtil.Y(border.Bottom.Style));
                            style.V(border.Bottom.Color);
                        }
                        style.wb(format.WrapText);
                        style.wV(format.TextRotation.Equals("") ? 0 : StringUtil2.pu(format.TextRotation, 0));
                        style.wN(format.LeadingXml);
                        style.L(CellUtil.xW(format.Horizontal));
                        style.w(CellUtil.xx(format.Vertical));
                        // defaultStyle is replaced only when the we test against CellStyle2.gxc
                        // returns false.
                        if (!style.we(CellStyle2.gxc))
                        {
                            defaultStyle = style;
                        }
                    }
                    // The cellStyles block itself is also kept as text, for BuildXml to write
                    // back.
                    cellStylesXml = this.g();
                }
                else if (localName.Equals("colors") && section == SectionNone)
                {
                    colorsXml = this.g();
                }
                else if (localName.Equals("dxfs") && section == SectionNone)
                {
                    dxfsXml = this.g();
                }
                else if (localName.Equals("tableStyles") && section == SectionNone)
                {
                    tableStylesXml = this.g();
                }
                else if (localName.Equals("extLst") && section == SectionNone)
                {
                    extLstXml = this.g();
                }
            }
            catch (Exception ex)
            {
                throw new ProcessingException(ex);
            }
        }
        /// <summary>
        /// The reverse of the border reading in GetCellStyle. Each side's style code is converted
        /// with CellUtil.z and its color copied, giving a Border that FindOrAddBorder can match
        /// against existing entries.
        /// </summary>
        private Border CreateBorder(CellStyle2 style)
        {
            Border border = new Border();
            border.Left.Style = CellUtil.z(style.nM());
            border.Left.Color = style.nd();
            border.Right.Style = CellUtil.z(style.nw());
            border.Right.Color = style.ne();
            border.Top.Style = CellUtil.z(style.nV());
            border.Top.Color = style.na();
            border.Bottom.Style = CellUtil.z(style.a());
            border.Bottom.Color = style.j();
            return border;
        }
        /// <summary>
        /// Turns the style's numeric codes back into the string attributes used in the styles XML.
        /// The first switch maps 0 to plain, 1 to strike, 2 to superscript, 3 to subscript, 4 to
        /// strike with superscript and 5 to strike with subscript. Any other value leaves Strike
        /// and VertAlign as Font sets them.
        /// </summary>
        private Font CreateFont(CellStyle2 style)
        {
            Font font = new Font();
            font.FontName = style.U();
            font.FontSize = style.p().ToString();
            switch (style.V())
            {
                case 0:
                    font.Strike = "0";
                    break;
                case 1:
                    font.Strike = "1";
                    break;
                case 5:
                    font.Strike = "1";
                    font.VertAlign = "subscript";
                    break;
                case 4:
                    font.Strike = "1";
                    font.VertAlign = "superscript";
                    break;
                case 2:
                    font.Strike = "0";
                    font.VertAlign = "superscript";
                    break;
                case 3:
                    font.Strike = "0";
                    font.VertAlign = "subscript";
                    break;
            }
            // Code 0 means neither bold nor italic, 1 bold only, 2 italic only and 3 both; for
            // example 3 gives Bold "1" and Italic "1".
            switch (style.q())
            {
                case 0:
                    font.Bold = "0";
                    font.Italic = "0";
                    break;
                case 1:
                    font.Bold = "1";
                    font.Italic = "0";
                    break;
                case 2:
                    font.Bold = "0";
                    font.Italic = "1";
                    break;
                case 3:
                    font.Bold = "1";
                    font.Italic = "1";
                    break;
            }
            // Codes 0 to 4 map to none, single, double, singleAccounting and doubleAccounting;
            // other codes leave Underline unset.
            switch (style.np())
            {
                case 0:
                    font.Underline = "none";
                    break;
                case 1:
                    font.Underline = "single";
                    break;
                case 2:
                    font.Underline = "double";
                    break;
                case 3:
                    font.Underline = "singleAccounting";
                    break;
                case 4:
                    font.Underline = "doubleAccounting";
                    break;
            }
            font.Color = style.g();
            return font;
        }
        /// <summary>
        /// A pattern of "none" with any color that differs from EmptyColor is changed to "solid".
        /// For example, pattern none with fg "auto=;indexed=;rgb=FFFF0000;tint=;theme=" becomes
        /// solid. Only when both colors equal EmptyColor does "none" stay.
        /// </summary>
        private Fill CreateFill(CellStyle2 style)
        {
            Fill fill = new Fill();
            fill.FgColor = style.h();
            fill.BgColor = style.w();
            fill.PatternType = style.nT();
            if (fill.PatternType.Equals("none"))
            {
                bool noColors = fill.BgColor.Equals(EmptyColor) && fill.FgColor.Equals(EmptyColor);
                if (!noColors)
                {
                    fill.PatternType = "solid";
                }
            }
            return fill;
        }
        /// <summary>
        /// Empties the six lists and clears the cellStyles and extLst text, so another styles part
        /// can be read into this handler.
        /// </summary>
        public void Reset()
        {
            fonts.Clear();
            fills.Clear();
            borders.Clear();
            cellFormats.Clear();
            numberFormats.Clear();
            cellStyleFormats.Clear();
            cellStylesXml = null;
            extLstXml = null;
            StyleLimit = 200;
        }
        /// <summary>
        /// Returns the default style resolved from cellStyles, or null when none was read.
        /// </summary>
        public CellStyle2 GetCurrentStyle()
        {
            return defaultStyle;
        }
        /// <summary>
        /// Makes sure cellFormats holds an entry built from the default style, or from
        /// CellStyle2.gxc when none was read, and that fills holds a gray125 fill. Border, fill,
        /// font and number format are resolved first because the format stores only their ids.
        /// </summary>
        public void EnsureDefaultStyles()
        {
            CellStyle2 style = defaultStyle == null ? CellStyle2.gxc : defaultStyle;
            Border border = CreateBorder(style);
            Fill fill = CreateFill(style);
            Font font = CreateFont(style);
            NumberFormat numberFormat = new NumberFormat("", style.nR());
            int borderId = borders.FindOrAddBorder(border);
            int fontId = fonts.FindOrAddFont(font);
            int fillId = fills.FindOrAddFill(fill);
            CellFormat format = new CellFormat();
            format.BorderId = borderId.ToString();
            format.FillId = fillId.ToString();
            format.FontId = fontId.ToString();
            // A custom code gets an id from GetOrAddId, and the returned id string is stored as
            // is.
            format.NumFmtId = numberFormats.GetOrAddId(numberFormat);
            cellFormats.FindOrAddFormat(format);
            // The gray125 fill is looked up after the default fill, through FindOrAddFill, so an
            // existing equal fill is reused.
            Fill grayFill = new Fill();
            grayFill.PatternType = "gray125";
            grayFill.FgColor = EmptyColor;
            grayFill.BgColor = EmptyColor;
            grayFill.ExtraXml = "";
            fills.FindOrAddFill(grayFill);
        }
        /// <summary>
        /// Writes the stylesheet in a fixed element order: numFmts, fonts, fills, borders,
        /// cellStyleXfs, cellXfs, cellStyles, dxfs, tableStyles, colors, extLst. The count
        /// attributes come from the list sizes at the moment of the call.
        /// </summary>
        public string BuildXml()
        {
            XmlBuilder xml = new XmlBuilder();
            xml.Bn("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n");
            xml.Bn("<styleSheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\" mc:Ignorable=\"x14ac x16r2 xr\" xmlns:x14ac=\"http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac\" xmlns:x16r2=\"http://schemas.microsoft.com/office/spreadsheetml/2015/02/main\" xmlns:xr=\"http://schemas.microsoft.com/office/spreadsheetml/2014/revision\">");
            xml.Bn(CellUtil.x("<numFmts count=\"{0}\">", new string[] { CellUtil.I(numberFormats.Count()) }));
            xml.Bn(numberFormats.ToXml());
            xml.Bn("");
            xml.Bn(CellUtil.x("<fonts count=\"{0}\">", new string[] { CellUtil.I(fonts.Count()) }));
            xml.Bn(fonts.ToXml());
            xml.Bn("</fonts>");
            xml.Bn(CellUtil.x("<fills count=\"{0}\">", new string[] { CellUtil.I(fills.Count()) }));
            xml.Bn(fills.ToXml());
            xml.Bn("</fills>");
            xml.Bn(CellUtil.x("<borders count=\"{0}\">", new string[] { CellUtil.I(borders.Count()) }));
            xml.Bn(borders.ToXml());
            xml.Bn("</borders>");
            // With no style xfs read, a single entry using id 0 for number format, font, fill and
            // border is written in their place.
            if (cellStyleFormats.O() == 0)
            {
                xml.Bn("  <cellStyleXfs count=\"1\"> <xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" /></cellStyleXfs>");
            }
            else
            {
                xml.Bn(CellUtil.x("<cellStyleXfs count=\"{0}\">", new string[] { CellUtil.I(cellStyleFormats.O()) }));
                for (int index = 0; index < cellStyleFormats.O(); index++)
                {
                    CellFormat format = (CellFormat)cellStyleFormats.a(index);
                    format.WriteXml(xml);
                }
                xml.Bn("</cellStyleXfs>");
            }
            xml.Bn(CellUtil.x("<cellXfs count=\"{0}\">", new string[] { CellUtil.I(cellFormats.Count()) }));
            xml.Bn(cellFormats.ToXml());
            xml.Bn("</cellXfs>");
            // Blocks that were not read get minimal defaults: one Normal cell style, an empty dxfs
            // list and an empty tableStyles element. colors and extLst are simply left out.
            if (cellStylesXml == null)
            {
                xml.Bn(" <cellStyles count=\"1\"><cellStyle name=\"Normal\" xfId=\"0\" builtinId=\"0\" /></cellStyles>");
            }
            else
            {
                xml.Bn(cellStylesXml);
            }
            if (dxfsXml == null)
            {
                xml.Bn("<dxfs count=\"0\" />");
            }
            else
            {
                xml.Bn(dxfsXml);
            }
            if (tableStylesXml == null)
            {
                xml.Bn("<tableStyles count=\"0\" defaultTableStyle=\"TableStyleMedium9\" defaultPivotStyle=\"PivotStyleLight16\" />");
            }
            else
            {
                xml.Bn(tableStylesXml);
            }
            if (colorsXml != null)
            {
                xml.Bn(colorsXml);
            }
            if (extLstXml != null)
            {
                xml.Bn(extLstXml);
            }
            xml.Bn("</styleSheet>");
            return xml.ToString();
        }
        /// <summary>
        /// Builds a CellStyle2 from the cell format at index by resolving its font, fill, border
        /// and number format ids. A repeat request for the same index is answered from cachedStyle
        /// through nq(). When no cell formats exist yet, EnsureDefaultStyles adds one first.
        /// </summary>
        public CellStyle2 GetCellStyle(int index)
        {
            CellStyle2 result;
            try
            {
                if (index == cachedIndex)
                {
                    return cachedStyle.nq();
                }
                if (cellFormats.Count() == 0)
                {
                    EnsureDefaultStyles();
                }
                CellFormat format = (CellFormat)cellFormats.GetFormat(index);
                CellStyle2 style = new CellStyle2();
                // A number format id with no code behind it gives an empty format code.
                string formatCode = numberFormats.GetFormatCode(format.NumFmtId) ?? "";
                style.wi(formatCode);
                // Id "0" skips the lookup, so CellStyle2's own values stand in for entry 0. For
                // example, FontId "0" leaves the font name and size as a new CellStyle2 has them.
                // Fill and border follow the same rule.
                if (!format.FontId.Equals("0"))
                {
                    Font font = (Font)fonts.GetFont(StringUtil2.pu(format.FontId, 0));
                    style.e(font.FontName);
                    double[] size = new double[1];
                    if (CellUtil.p(font.FontSize, size))
                    {
                        style.Y(size[0]);
                    }
                    style.M(CellUtil.M(font.Bold, font.Italic));
                    style.N(CellUtil.q(font.Strike, font.VertAlign));
                    style.F(font.Color);
                    style.wG(CellUtil.xl(font.Underline));
                }
                if (!format.FillId.Equals("0"))
                {
                    Fill fill = (Fill)fills.GetFill(StringUtil2.pu(format.FillId, 0));
                    style.s(fill.BgColor);
                    style.x(fill.FgColor);
                    if (!fill.PatternType.Equals(""))
                    {
                        style.wQ(fill.PatternType);
                    }
                }
                if (!format.BorderId.Equals("0"))
                {
                    Border border = (Border)borders.GetBorder(StringUtil2.pu(format.BorderId, 0));
                    style.wL(CellUtil.Y(border.Left.Style));
                    style.ww(border.Left.Color);
                    style.wo(CellUtil.Y(border.Right.Style));
                    style.ws(border.Right.Color);
                    style.wu(CellUtil.Y(border.Top.Style));
                    style.wJ(border.Top.Color);
                    style.b(CellUtil.Y(border.Bottom.Style));
                    style.V(border.Bottom.Color);
                }
                style.wb(format.WrapText);
                // An empty rotation counts as 0.
                style.wV(format.TextRotation.Equals("") ? 0 : StringUtil2.pu(format.TextRotation, 0));
                style.wN(format.LeadingXml);
                style.L(CellUtil.xW(format.Horizontal));
                style.w(CellUtil.xx(format.Vertical));
                // The cache is updated only after a complete build.
                cachedIndex = index;
                cachedStyle = style;
                result = style;
            }
            catch (QueryWrapperException ex)
            {
                throw new ProcessingException(ex);
            }
            return result;
        }
        /// <summary>
        /// Converts a style into a cell format index, sharing list entries through the FindOrAdd
        /// calls. A style that passes the we check against the one added last gets the previous
        /// index back at once, without touching any list.
        /// </summary>
        public int AddCellStyle(CellStyle2 style)
        {
            if (style.we(lastAddedStyle))
            {
                return lastFormatIndex;
            }
            // Each mask is ANDed with the flags from style.M(), and a nonzero result switches that
            // part on; parts left off keep the CellFormat defaults. For example, flags of 4 give 0
            // against 12408, 16768, 512, 3075 and 32768, so only the number format is set.
            int flags = style.M();
            bool hasFont = (12408 & flags) > 0;
            bool hasFill = (16768 & flags) > 0;
            bool hasBorder = (512 & flags) > 0;
            bool hasNumberFormat = (4 & flags) > 0;
            bool hasAlignment = (3075 & flags) > 0;
            bool hasProtection = (32768 & flags) > 0;
            CellFormat format = new CellFormat();
            if (hasFont)
            {
                int fontId = fonts.FindOrAddFont(CreateFont(style));
                format.FontId = fontId.ToString();
                // ApplyFont is true only when the font is not at index 0. The fill and border
                // branches use the same rule.
                format.ApplyFont = fontId != 0;
            }
            if (hasFill)
            {
                int fillId = fills.FindOrAddFill(CreateFill(style));
                format.FillId = fillId.ToString();
                format.ApplyFill = fillId != 0;
            }
            if (hasBorder)
            {
                int borderId = borders.FindOrAddBorder(CreateBorder(style));
                format.BorderId = borderId.ToString();
                format.ApplyBorder = borderId != 0;
            }
            if (hasNumberFormat)
            {
                string numFmtId = numberFormats.GetOrAddId(new NumberFormat("", style.nR()));
                format.NumFmtId = numFmtId;
                // Id "0" does not set ApplyNumberFormat; any other id does.
                format.ApplyNumberFormat = !format.NumFmtId.Equals("0");
            }
            if (hasAlignment)
            {
                // Rotation is written only when positive, so 0 or a negative value leaves
                // TextRotation as CellFormat sets it.
                if (style.nj() > 0)
                {
                    format.TextRotation = style.nj().ToString();
                }
                format.WrapText = style.nU();
                format.Horizontal = CellUtil.xv(style.e());
                format.Vertical = CellUtil.xs(style.R());
                // Alignment counts as applied when wrapping is on, or when any of rotation,
                // vertical or horizontal is non-empty.
                format.ApplyAlignment = format.WrapText || !format.TextRotation.Equals("") || !format.Vertical.Equals("") || !format.Horizontal.Equals("");
            }
            if (hasProtection)
            {
                format.LeadingXml = style.ng();
            }
            // Kept for the shortcut at the top of the method. The index comes from
            // FindOrAddFormat, so a style whose format already exists gets the existing index.
            lastAddedStyle = style;
            lastFormatIndex = cellFormats.FindOrAddFormat(format);
            return lastFormatIndex;
        }
        /// <summary>
        /// Current position in the styles XML; see the Section constants.
        /// </summary>
        private int section = SectionNone;
        /// <summary>
        /// Style xfs in document order; entry 0 feeds defaultStyle, and BuildXml writes them all.
        /// </summary>
        private ObjectList cellStyleFormats = new ObjectList();
        /// <summary>
        /// GetCellStyle cache; starting at -1 means the first call with a non-negative index always
        /// builds a style.
        /// </summary>
        private int cachedIndex = -1;
        private CellStyle2 cachedStyle = null;
        /// <summary>
        /// Shortcut state for AddCellStyle; both fields are written together after each add.
        /// </summary>
        private int lastFormatIndex = -1;
        private CellStyle2 lastAddedStyle = null;
        private FontList fonts = new FontList();
        private BorderList borders = new BorderList();
        private NumberFormatList numberFormats = new NumberFormatList();
        private FillList fills = new FillList();
        private CellFormatList cellFormats = new CellFormatList();
    }
}
