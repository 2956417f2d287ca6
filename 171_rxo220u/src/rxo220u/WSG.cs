/*
 * Reads and writes the stylesheet part of a SpreadsheetML workbook. The start and end element
 * callbacks Wt and WP use the integer section to track which container is open. As elements end,
 * they build font, fill, border, number format and xf records into collections, and they keep the
 * raw markup of parts the class does not model. U turns a cell xf index into a Wcf style, b goes
 * the other way by registering a style's parts and returning an xf index, and Y writes everything
 * back out as styles XML. K seeds the collections when nothing was parsed, p clears them for
 * reuse, and two static tables map built-in format ids to codes and codes to category names.
 */
using System;

namespace rxo220u {
internal class WSG : WcO {
    /// <summary>
    /// Each table is created immediately before its filling method runs, so both w and n are
    /// populated before any static lookup such as R, j or C can reach them.
    /// </summary>
    static WSG() {
      w = new WQZ<string, string>();
      InitBuiltInFormats();
      n = new WQZ<string, string>();
      InitFormatCategories();
    }

      public WSG() {}

      /// <summary>
      /// Ids that are not listed here, such as 5 to 8, 23 to 30, 32 to 36 and 41 to 44, get no
      /// entry, so R returns null for them. Id "0" maps to the empty code, which the category table
      /// n files under General.
      /// </summary>
      private static void InitBuiltInFormats() {
         w.G();
         w.i("0", "");
         w.i("1", "0");
         w.i("2", "0.00");
         w.i("3", "#,##0");
         w.i("4", "#,##0.00");
         w.i("9", "0%");
         w.i("10", "0.00%");
         w.i("11", "0.00E+00");
         w.i("12", "# ?/?");
         w.i("13", "# ??/??");
         w.i("14", "m/d/yyyy");
         w.i("15", "d-mmm-yy");
         w.i("16", "d-mmm");
         w.i("17", "mmm-yy");
         w.i("18", "h:mm AM/PM");
         w.i("19", "h:mm:ss AM/PM");
         w.i("20", "h:mm");
         w.i("21", "h:mm:ss");
         w.i("22", "m/d/yyyy h:mm");
         w.i("31", "yyyy/m/d");
         w.i("37", "#,##0_);(#,##0)");
         w.i("38", "#,##0_);[Red](#,##0)");
         w.i("39", "#,##0.00_);(#,##0.00)");
         w.i("40", "#,##0.00_);[Red](#,##0.00)");
         w.i("45", "mm:ss");
         w.i("46", "[h]:mm:ss");
         w.i("47", "mm:ss.0");
         w.i("48", "##0.0E+0");
         w.i("49", "@");
      }

      /// <summary>
      /// Keys are compared as exact strings, so spacing, backslash escapes and the literal
      /// &amp;quot; and &amp;lt; entity text must match character for character. A code written
      /// with real quote characters will not hit the "&amp;quot;" entries and falls through to the
      /// date test in C.
      /// </summary>
      private static void InitFormatCategories() {
         n.G();
         n.i("", "General");
         n.i("0", "General");
         n.i("0.00%", "Percentage");
         n.i("0.00E+00", "Scientific");
         n.i("# ?/?", "Fraction");
         n.i("# ??/??", "Fraction");
         n.i("m/d/yyyy", "Date&Time");
         n.i("d-mmm-yy", "Date&Time");
         n.i("d-mmm", "Date&Time");
         n.i("yyyy/m/d", "Date&Time");
         n.i("0.00;[Red]0.00", "Number");
         n.i("0.00_);\\(0.00\\)", "Number");
         n.i("0.00_);[Red]\\(0.00\\)", "Number");
         n.i("#,##0.00;[Red]#,##0.00", "Number");
         n.i("&quot;$&quot;#,##0.00", "Currency");
         n.i("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00", "Currency");
         n.i("mmm-yy", "Date&Time");
         n.i("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy", "Date&Time");
         n.i("m/d;@", "Date&Time");
         n.i("m/d/yy;@", "Date&Time");
         n.i("mm/dd/yy;@", "Date&Time");
         n.i("[$-409]d\\-mmm;@", "Date&Time");
         n.i("[$-409]d\\-mmm\\-yy;@", "Date&Time");
         n.i("[$-409]mmm\\-yy;@", "Date&Time");
         n.i("[$-409]mmmm\\-yy;@", "Date&Time");
         n.i("[$-409]mmmm\\ d\\,\\ yyyy;@", "Date&Time");
         n.i("[$-409]m/d/yy\\ h:mm\\ AM/PM;@", "Date&Time");
         n.i("h:mm AM/PM", "Date&Time");
         n.i("h:mm:ss AM/PM", "Date&Time");
         n.i("h:mm", "Date&Time");
         n.i("m/d/yy\\ h:mm;@", "Date&Time");
         n.i("[$-409]mmmmm;@", "Date&Time");
         n.i("[$-409]mmmmm\\-yy;@", "Date&Time");
         n.i("[$-409]d\\-mmm\\-yy;@", "Date&Time");
         n.i("m/d/yyyy;@", "Date&Time");
         n.i("yyyy/m/d;@", "Date&Time");
         n.i("[$-409]d\\-mmm\\-yyyy;@", "Date&Time");
         n.i("[$-F400]h:mm:ss\\ AM/PM", "Date&Time");
         n.i("h:mm;@", "Date&Time");
         n.i("[$-409]h:mm\\ AM/PM;@", "Date&Time");
         n.i("h:mm:ss;@", "Date&Time");
         n.i("[$-409]h:mm:ss\\ AM/PM;@", "Date&Time");
         n.i("mm:ss.0;@", "Date&Time");
         n.i("[h]:mm:ss;@", "Date&Time");
         n.i("[$-40C]d\\-mmm;@", "Date&Time");
         n.i("#\\ ???/???", "Fraction");
         n.i("#\\ ?/2", "Fraction");
         n.i("#\\ ?/4", "Fraction");
         n.i("#\\ ?/8", "Fraction");
         n.i("#\\ ??/16", "Fraction");
         n.i("#\\ ?/10", "Fraction");
         n.i("#\\ ??/100", "Fraction");
         n.i("00000", "Special");
         n.i("0.00", "Number");
         n.i("00000\\-0000", "Special");
         n.i("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####", "Special");
         n.i("000\\-00\\-0000", "Special");
         n.i("h:mm:ss", "Date&Time");
         n.i("m/d/yyyy h:mm", "Date&Time");
         n.i("#,##0", "Number");
         n.i("#,##0_);(#,##0)", "Number");
         n.i("#,##0_);[Red](#,##0)", "Number");
         n.i("#,##0.00_);(#,##0.00)", "Number");
         n.i("#,##0.00", "Number");
         n.i("#,##0.00_);[Red](#,##0.00)", "Number");
         n.i("_(* #,##0_);_(* \\(#,##0\\);_(* &quot;-&quot;_);_(@_)", "Number");
         n.i("_(&quot;$&quot;* #,##0_);_(&quot;$&quot;* \\(#,##0\\);_(&quot;$&quot;* &quot;-&quot;_);_(@_)", "Currency");
         n.i("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)", "Number");
         n.i("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)", "Currency");
         n.i("mm:ss", "Date&Time");
         n.i("[h]:mm:ss", "Date&Time");
         n.i("mm:ss.0", "Date&Time");
         n.i("##0.0E+0", "Scientific");
         n.i("@", "Text");
         n.i("&quot;$&quot;#,##0_);\\(&quot;$&quot;#,##0\\)", "Currency");
         n.i("&quot;$&quot;#,##0_);[Red]\\(&quot;$&quot;#,##0\\)", "Currency");
         n.i("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)", "Currency");
         n.i("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)", "Currency");
         n.i("&quot;¥&quot;#,##0.00", "Currency");
         n.i("0%", "Percentage");
         n.i("[$-409]dd\\-mmm\\-yy;@", "Date&Time");
         n.i("0.0000", "Number");
         n.i("0.0", "Number");
         n.i("0.000", "Number");
         n.i("0.00000", "Number");
         n.i("0.000000", "Number");
         n.i("0.0000000", "Number");
         n.i("0.00000000", "Number");
         n.i("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00", "Currency");
         n.i("\\$#,##0_);\\(\\$#,##0\\)", "Currency");
         n.i("\\$#,##0_);[Red]\\(\\$#,##0\\)", "Currency");
         n.i("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)", "Currency");
         n.i("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;", "Currency");
         n.i("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;", "Currency");
         n.i("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;", "Currency");
         n.i("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;", "Currency");
         n.i("###.#", "Number");
      }

      /// <summary>
      /// A missing id yields null rather than an exception. For example, R("2") returns "0.00",
      /// while R("5") returns null because no entry exists for 5.
      /// </summary>
      public static string R(string formatId) {
          string r = null;
          if (w.A(formatId)) {
              r = w.S(formatId);
          }
          return r;
      }

      /// <summary>
      /// Reverse lookup: after the w.G(formatCode) guard, the keys are scanned linearly and the
      /// first key whose code equals formatCode is returned. Every code in w is distinct, so at
      /// most one key can match. For example, j("0.00%") returns "10", and an unlisted code returns
      /// null.
      /// </summary>
      public static string j(string formatCode) {
          string r = null;
          if (w.G(formatCode)) {
             
             foreach (string key in w.i()) {
                if (w.S(key).Equals(formatCode)) {
                   r = key;
                   break;
                }
             }
          }
          return r;
      }

      /// <summary>
      /// The result is never null. For example, C("0.00%") returns "Percentage". C("yyyy-mm-dd") is
      /// not a key, so the result depends on WSd.PK: "Date&amp;Time" when PK returns "date",
      /// otherwise "Unknown".
      /// </summary>
      public static string C(string formatCode) {
          string q = null;
          if (n.A(formatCode)) {
              q = n.S(formatCode);
          } else if (WSd.PK(formatCode).Equals("date")) {
              q = "Date&Time";
          } else {
              q = "Unknown";
          }
          return q;
      }

      /// <summary>
      /// Maps a format code to a category name; it is filled by the static constructor and read by
      /// C.
      /// </summary>
      public static WQZ<string, string> n;
      /// <summary>
      /// Maps a built-in number format id, held as a decimal string, to its format code; it is read
      /// by R and j.
      /// </summary>
      public static WQZ<string, string> w;
      /// <summary>
      /// Starts at 200, and p sets it back to 200.
      /// </summary>
      public static int A = 200;

      /// <summary>
      /// Records under construction between an element's start tag in Wt and its end tag in WP. WP
      /// sets each back to null once the record has been handed to its collection.
      /// </summary>
      private Font currentFont;
      private WWY currentFill;
      private Border currentBorder;
      private WWA currentXf;
      private Wcf defaultStyle;
      /// <summary>
      /// Raw markup captured through q() when these elements end in WP. Y writes it back unchanged,
      /// or writes fixed defaults when a value is still null.
      /// </summary>
      private string colorsXml;
      private string cellStylesXml;
      private string dxfsXml;
      private string tableStylesXml;
      private string extLstXml;

      /// <summary>
      /// 0 means no known section is open; 1 is cellStyleXfs, 2 cellXfs, 3 borders, 4 fonts, 5
      /// fills and 6 numFmts. Values 7 to 10 apply while the left, right, top or bottom edge of a
      /// border is open, which lets WP tell a border edge colour from a font colour.
      /// </summary>
      private int section = 0;
      /// <summary>
      /// Style xfs in document order. The first entry is the one turned into the default style when
      /// cellStyles ends.
      /// </summary>
      private cup cellStyleXfs = new cup();
      /// <summary>
      /// One-entry cache for U: the index last built and the Wcf built for it. The initial value of
      /// -1 forces a build on the first call.
      /// </summary>
      private int cachedXfIndex = -1;
      private Wcf cachedStyle = null;

      /// <summary>
      /// One-entry memo for b: the last style passed in and the xf index returned for it.
      /// </summary>
      private int lastXfIndex = -1;
      private Wcf lastStyle = null;

      /// <summary>
      /// Parsed and registered records. The ids written into xfs are positions in these
      /// collections.
      /// </summary>
      private WSu fonts = new WSu();
      private WWJ borders = new WWJ();
      private WWB numFmts = new WWB();
      private WSZ fills = new WSZ();
      private WWW cellXfs = new WWW();

      /// <summary>
      /// Section changes happen on a container's start tag and are undone in WP on its end tag. The
      /// edge states 7 to 10 are entered only from section 3, so left, right, top or bottom
      /// elements elsewhere fall through. The font, fill, border and xf branches create a fresh
      /// record in any section, but WP stores that record only when the matching section is open.
      /// </summary>
      protected internal override void Wt(string uri, string name, string qName, bool isEmpty) {
            if (name.Equals("cellStyleXfs")) {
                  this.section = 1;
            } else if (name.Equals("cellXfs")) {
                  this.section = 2;
            } else if (name.Equals("fonts")) {
                  this.section = 4; } else if (name.Equals("fills")) {
                  this.section = 5;
            } else if (name.Equals("borders")) {
                  this.section = 3;
            } else if (name.Equals("numFmts")) {
                  this.section = 6;
            } else if (name.Equals("left") && this.section == 3) {
                  this.section = 7;
            } else if (name.Equals("right") && this.section == 3) {
                  this.section = 8;
            } else if (name.Equals("top") && this.section == 3) {
                  this.section = 9;
            } else if (name.Equals("bottom") && this.section == 3) {
                  this.section = 10;
            } else if (name.Equals("font")) {
                  this.currentFont = new Font();
            } else if (name.Equals("fill")) {
                  this.currentFill = new WWY();
            } else if (name.Equals("border")) {
                  this.currentBorder = new Border();
            } else if (name.Equals("xf")) {
                  this.currentXf = new WWA();
            } else {
               // The listed names skip base.Y(). Most of them have their markup read back through
               // q() when they end in WP.
               if (!name.Equals("gradientFill") 
                     && !name.Equals("start")
                     && !name.Equals("end")
                     && !name.Equals("vertical")
                     && !name.Equals("horizontal") 
                     && !name.Equals("diagonal") 
                     && !name.Equals("protection") 
                     && !name.Equals("extLst") 
                     && !name.Equals("cellStyles") 
                     && !name.Equals("colors") 
                     && !name.Equals("dxfs") 
                     && !name.Equals("tableStyles")) {
                  base.Y();
               }
            }
      }

      /// <summary>
      /// Leaf elements such as sz, name or color are handled on their end tag, with attributes read
      /// through base.R. Because of this, a record's properties are filled in before the end tag of
      /// the enclosing font, fill, border or xf adds the record to its collection. Any exception
      /// raised while handling an element is rethrown wrapped in WWf.
      /// </summary>
      protected internal override void WP(string uri, string name, string qName, bool isEmpty) {
         try {
               // Closing any container returns to section 0. The later section == 0 branches for
               // colors, dxfs, tableStyles and a top-level extLst depend on this.
               if (name.Equals("cellStyleXfs")) {
                     this.section = 0;
               } else if (name.Equals("cellXfs")) {
                     this.section = 0;
               } else if (name.Equals("fonts")) {
                     this.section = 0; } else if (name.Equals("fills")) {
                     this.section = 0;
               } else if (name.Equals("borders")) {
                     this.section = 0;
               } else if (name.Equals("numFmts")) {
                     this.section = 0;
               } else if (name.Equals("numFmt") && this.section == 6) {
                     // Each custom format is recorded from its numFmtId and formatCode attributes,
                     // so numFmts.Y can later resolve an xf's id to a code.
                     NumberFormat p = new NumberFormat(base.R("numFmtId"), base.R("formatCode"));
                     this.numFmts.b(p);
               } else if (name.Equals("font") && this.section == 4) {
                     // The font is added only inside the fonts section; a font element ending
                     // elsewhere is dropped with its record.
                     this.fonts.G(this.currentFont);
                     this.currentFont = null;
               } else if (name.Equals("sz") && this.section == 4) {
                     this.currentFont.m = base.R("val");
               } else if (name.Equals("name") && this.section == 4) {
                     this.currentFont.l = base.R("val");
               } else if (name.Equals("b") && this.section == 4) {
                     // An element with an empty val counts as switched on and is stored as "1".
                     // Otherwise the value comes from this.d("val"). The same rule applies to
                     // italic and strike below.
                     this.currentFont.y = (base.R("val").Equals("") ? "1" : this.d("val"));
               } else if (name.Equals("i") && this.section == 4) {
                     this.currentFont.w = (base.R("val").Equals("") ? "1" : this.d("val"));
               } else if (name.Equals("strike") && this.section == 4) {
                     this.currentFont.q = (base.R("val").Equals("") ? "1" : this.d("val"));
               } else if (name.Equals("vertAlign") && this.section == 4) {
                     this.currentFont.S = base.R("val");
               } else if (name.Equals("u") && this.section == 4) {
                     // An underline element without a val attribute means single underline.
                     this.currentFont.N = (base.R("val").Equals("") ? "single" : base.R("val"));
               } else if (name.Equals("color") && this.section == 4) {
                     // A colour is flattened into one string of five key=value pairs, with an
                     // empty value for each absent attribute. ToFill later tests colours against
                     // the all-empty form of this same template.
                     this.currentFont.U = WSd.A("auto={0};indexed={1};rgb={2};tint={3};theme={4}", base.R("auto"), base.R("indexed"), base.R("rgb"), base.R("tint"), base.R("theme"));
               } else if (name.Equals("charset") && this.section == 4) {
                     // Font properties that the model does not break out are kept by appending
                     // their markup to A. The same is done for family, outline, shadow, condense,
                     // extend and scheme.
                     this.currentFont.A += this.q();
               } else if (name.Equals("family") && this.section == 4) {
                     this.currentFont.A += this.q();
               } else if (name.Equals("outline") && this.section == 4) {
                     this.currentFont.A += this.q();
               } else if (name.Equals("shadow") && this.section == 4) {
                     this.currentFont.A += this.q();
               } else if (name.Equals("condense") && this.section == 4) {
                     this.currentFont.A += this.q();
               } else if (name.Equals("extend") && this.section == 4) {
                     this.currentFont.A += this.q();
               } else if (name.Equals("scheme") && this.section == 4) {
                     this.currentFont.A += this.q();
               } else if (name.Equals("fill") && this.section == 5) {
                     this.fills.f(this.currentFill);
                     this.currentFill = null;
               } else if (name.Equals("patternFill") && this.section == 5) {
                     this.currentFill.A = base.R("patternType");
               } else if (name.Equals("fgColor") && this.section == 5) {
                     this.currentFill.f = WSd.A("auto={0};indexed={1};rgb={2};tint={3};theme={4}", base.R("auto"), base.R("indexed"), base.R("rgb"), base.R("tint"), base.R("theme"));
               } else if (name.Equals("bgColor") && this.section == 5) {
                     this.currentFill.O = WSd.A("auto={0};indexed={1};rgb={2};tint={3};theme={4}", base.R("auto"), base.R("indexed"), base.R("rgb"), base.R("tint"), base.R("theme"));
               } else if (name.Equals("gradientFill") && this.section == 5) {
                     // Gradient fills are not modelled; their markup is stored as-is in d.
                     this.currentFill.d = this.q();
               } else if (name.Equals("border") && this.section == 3) {
                     // Only the literal value "1" sets these border flags; any other value leaves
                     // the defaults.
                     if (base.R("diagonalDown").Equals("1")) {
                           this.currentBorder.dxx = true;
                     }
                     if (base.R("diagonalUp").Equals("1")) {
                           this.currentBorder.a = true;
                     }
                     if (base.R("outline").Equals("1")) {
                           this.currentBorder.N = true;
                     }
                     this.borders.j(this.currentBorder);
                     this.currentBorder = null;
               } else if (name.Equals("left") && this.section == 7) {
                     // An edge without a style attribute keeps its default style. Leaving the edge
                     // returns to section 3, so the next edge or the border end tag still matches.
                     if (base.R("style").Length > 0) {
                           this.currentBorder.V.s = base.R("style");
                     }
                     this.section = 3;
               } else if (name.Equals("right") && this.section == 8) {
                     if (base.R("style").Length > 0) {
                           this.currentBorder.d.s = base.R("style");
                     }
                     this.section = 3;
               } else if (name.Equals("top") && this.section == 9) {
                     if (base.R("style").Length > 0) {
                           this.currentBorder.q.s = base.R("style");
                     }
                     this.section = 3;
               } else if (name.Equals("bottom") && this.section == 10) {
                     if (base.R("style").Length > 0) {
                           this.currentBorder.s.s = base.R("style");
                     }
                     this.section = 3;
               } else if (name.Equals("start") && this.section == 3) {
                     this.currentBorder.m += this.q();
               } else if (name.Equals("end") && this.section == 3) {
                     this.currentBorder.m += this.q();
               } else if (name.Equals("vertical") && this.section == 3) {
                     this.currentBorder.m += this.q();
               } else if (name.Equals("horizontal") && this.section == 3) {
                     this.currentBorder.m += this.q();
               } else if (name.Equals("diagonal") && this.section == 3 && !this.q().Trim().Equals("<diagonal/>")) {
                     this.currentBorder.m += this.q();
               } else if (name.Equals("color") && this.section == 7) {
                     this.currentBorder.V.h = WSd.A("auto={0};indexed={1};rgb={2};tint={3};theme={4}", base.R("auto"), base.R("indexed"), base.R("rgb"), base.R("tint"), base.R("theme"));
               } else if (name.Equals("color") && this.section == 8) {
                     this.currentBorder.d.h = WSd.A("auto={0};indexed={1};rgb={2};tint={3};theme={4}", base.R("auto"), base.R("indexed"), base.R("rgb"), base.R("tint"), base.R("theme"));
               } else if (name.Equals("color") && this.section == 9) {
                     this.currentBorder.q.h = WSd.A("auto={0};indexed={1};rgb={2};tint={3};theme={4}", base.R("auto"), base.R("indexed"), base.R("rgb"), base.R("tint"), base.R("theme"));
               } else if (name.Equals("color") && this.section == 10) {
                     this.currentBorder.s.h = WSd.A("auto={0};indexed={1};rgb={2};tint={3};theme={4}", base.R("auto"), base.R("indexed"), base.R("rgb"), base.R("tint"), base.R("theme"));
               } else if (name.Equals("xf") && (this.section == 1 || this.section == 2)) {
                     this.currentXf.C = base.R("numFmtId");
                     this.currentXf.W = base.R("fontId");
                     this.currentXf.B = base.R("fillId");
                     this.currentXf.s = base.R("borderId");
                     this.currentXf.M = base.R("xfId");
                     if (base.R("quotePrefix").Equals("1")) {
                           this.currentXf.g = true;
                     }
                     if (base.R("pivotButton").Equals("1")) {
                           this.currentXf.o = true;
                     }
                     if (base.R("applyNumberFormat").Equals("1")) {
                           this.currentXf.F = true;
                     }
                     if (base.R("applyFont").Equals("1")) {
                           this.currentXf.R = true;
                     }
                     if (base.R("applyFill").Equals("1")) {
                           this.currentXf.m = true;
                     }
                     if (base.R("applyBorder").Equals("1")) {
                           this.currentXf.n = true;
                     }
                     if (base.R("applyAlignment").Equals("1")) {
                           this.currentXf.h = true;
                     }
                     if (base.R("applyProtection").Equals("1")) {
                           this.currentXf.X = true;
                     }
                     if (this.section == 1) {
                           this.cellStyleXfs.Add(this.currentXf);
                     } else {
                           this.cellXfs.q(this.currentXf);
                     }
                     this.currentXf = null;
               } else if (name.Equals("alignment") && (this.section == 1 || this.section == 2)) {
                     if (base.R("wrapText").Equals("1")) {
                           this.currentXf.S = true;
                     }
                     if (base.R("justifyLastLine").Equals("1")) {
                           this.currentXf.c = true;
                     }
                     if (base.R("shrinkToFit").Equals("1")) {
                           this.currentXf.dxy = true;
                     }
                     this.currentXf.a = base.R("textRotation");
                     this.currentXf.dxz = base.R("horizontal");
                     this.currentXf.U = base.R("vertical");
                     this.currentXf.dya = base.R("indent");
                     this.currentXf.I = base.R("relativeIndent");
                     this.currentXf.dyb = base.R("readingOrder");
               } else if (name.Equals("protection") && (this.section == 1 || this.section == 2)) {
                     this.currentXf.j = this.q();
               } else if (name.Equals("extLst") && (this.section == 1 || this.section == 2)) {
                     this.currentXf.dyc = this.q();
               } else if (name.Equals("cellStyles")) {
                     if (this.cellStyleXfs.O() > 0) {
                           WWA xf = (WWA)this.cellStyleXfs.C(0);
                           Wcf style = new Wcf();
                           string formatCode = this.numFmts.Y(xf.C);
                           style.K(formatCode);
                           Font font = (Font)this.fonts.K(pO.Qw(xf.W, 0));
                           style.A(font.l);
                           // A one-element array serves as the output slot for WSd.O; the size is
                           // applied only when WSd.O returns true.
                           double[] size = new double[] { 0.0 };
                           if (WSd.O(font.m, size)) {
                                 style.E(size[0]);
                           }
                           style.p(WSd.i(font.y, font.w));
                           style.U(WSd.K(font.q, font.S));
                           style.R(font.U);
                           style.lS(WSd.T(font.N));
                           if (xf.B != null && xf.B.Length > 0) {
                                 WWY fill = (WWY)this.fills.j(pO.Qw(xf.B, 0));
                                 style.w(fill.O);
                                 style.O(fill.f);
                                 if (!fill.A.Equals("")) {
                                       style.d(fill.A);
                                 }
                           }
                           if (xf.s != null && xf.s.Length > 0) {
                                 Border border = (Border)this.borders.O(pO.Qw(xf.s, 0));
                                 style.G(WSd.m(border.V.s));
                                 style.C(border.V.h);
                                 style.lm(WSd.m(border.d.s));
                                 style.z(border.d.h);
                                 style.ly(WSd.m(border.q.s));
                                 style.lw(border.q.h);
                                 style.S(WSd.m(border.s.s));
                                 style.q(border.s.h);
                           }
                           style.lq(xf.S);
                           style.ll(xf.a.Equals("") ? 0 : pO.Qw(xf.a, 0));
                           style.lU(xf.j);
                           style.l(WSd.PG(xf.dxz));
                           style.m(WSd.z(xf.U));

                           // The parsed style becomes the default only when lN reports it differs
                           // from Wcf.J; otherwise defaultStyle stays as it was.
                           if (!style.lN(Wcf.J)) {
                              this.defaultStyle = style;
                           }
                     }
                     this.cellStylesXml = this.q();
               } else if (name.Equals("colors") && this.section == 0) {
                     this.colorsXml = this.q();
               } else if (name.Equals("dxfs") && this.section == 0) {
                     this.dxfsXml = this.q();
               } else if (name.Equals("tableStyles") && this.section == 0) {
                     this.tableStylesXml = this.q();
               } else if (name.Equals("extLst") && this.section == 0) {
                     this.extLstXml = this.q();
               }
         } catch (Exception ex) {
               throw new WWf(ex);
         }
      }

      /// <summary>
      /// Copies the four edges' styles, converted through WSd.R, and their colours into a new
      /// Border. Diagonal flags, the outline flag and the extra markup in m keep their defaults.
      /// </summary>
      private Border ToBorder(Wcf a) {
          Border border = new Border();
          border.V.s = WSd.R(a.nQ());
          border.V.h = a.nV();
          border.d.s = WSd.R(a.nK());
          border.d.h = a.nE();
          border.q.s = WSd.R(a.nL());
          border.q.h = a.nG();
          border.s.s = WSd.R(a.b());
          border.s.h = a.G();
          return border;
      }

      /// <summary>
      /// x() combines strike and vertical alignment: 0 is none, 1 strike, 2 superscript, 3
      /// subscript, 4 strike with superscript and 5 strike with subscript. z() combines bold and
      /// italic: 0 none, 1 bold, 2 italic, 3 both. no() picks the underline, from none through
      /// doubleAccounting. Values outside these ranges leave the Font's defaults. U reads the same
      /// fields back through WSd.K and WSd.i.
      /// </summary>
      private Font ToFont(Wcf a) {
          Font font = new Font();
          font.l = a.Y();
          font.m = "" + a.d();
          if (a.x() == 0) {
                font.q = "0";
          } else if (a.x() == 1) {
                font.q = "1";
          } else if (a.x() == 5) {
                font.q = "1";
                font.S = "subscript";
          } else if (a.x() == 4) {
                font.q = "1";
                font.S = "superscript";
          } else if (a.x() == 2) {
                font.q = "0";
                font.S = "superscript";
          } else if (a.x() == 3) {
                font.q = "0";
                font.S = "subscript";
          }
          if (a.z() == 0) {
                font.y = "0";
                font.w = "0";
          } else if (a.z() == 1) {
                font.y = "1";
                font.w = "0";
          } else if (a.z() == 2) {
                font.y = "0";
                font.w = "1";
          } else if (a.z() == 3) {
                font.y = "1";
                font.w = "1";
          }
          if (a.no() == 0) {
                font.N = "none";
          } else if (a.no() == 1) {
                font.N = "single";
          } else if (a.no() == 2) {
                font.N = "double";
          } else if (a.no() == 3) {
                font.N = "singleAccounting";
          } else if (a.no() == 4) {
                font.N = "doubleAccounting";
          }
          font.U = a.i();
          return font;
      }

      /// <summary>
      /// A pattern of none with either colour set is promoted to solid. For example, pattern none
      /// with an fgColor rgb set becomes solid. When both colours are in the all-empty form, the
      /// pattern stays none.
      /// </summary>
      private WWY ToFill(Wcf a) {
          WWY fill = new WWY();
          fill.f = a.nW();
          fill.O = a.S();
          fill.A = a.nn();
          if (fill.A.Equals("none")) {
                if (!fill.O.Equals("auto=;indexed=;rgb=;tint=;theme=")
                            || !fill.f.Equals("auto=;indexed=;rgb=;tint=;theme=")) {
                      fill.A = "solid";
                }
          }
          return fill;
      }

      /// <summary>
      /// Clears the record collections, the style xfs and the captured cellStyles and extLst
      /// markup, and sets A back to 200. The colors, dxfs and tableStyles markup, the default style
      /// and the U and b caches are kept.
      /// </summary>
      public void p() {
          this.fonts.T();
          this.fills.E();
          this.borders.O();
          this.cellXfs.q();
          this.numFmts.j();
          this.cellStyleXfs.Clear();
          this.cellStylesXml = null;
          this.extLstXml = null;
          WSG.A = 200;
      }

      /// <summary>
      /// Null until a cellStyles element produces a style that differs from Wcf.J.
      /// </summary>
      public Wcf O() {
          return this.defaultStyle;
      }

      /// <summary>
      /// The default style, or Wcf.J when none was parsed, is split into a border, fill, font and
      /// number format, each is registered to obtain its index, and an xf built from those indexes
      /// is added. The gray125 fill is registered after the default fill, so on empty collections
      /// the default fill gets index 0 and gray125 gets index 1. Those are the two leading fills
      /// spreadsheet applications reserve.
      /// </summary>
      public void K() {
          Wcf xfStyle = this.defaultStyle == null ? Wcf.J : this.defaultStyle;
          Border border = this.ToBorder(xfStyle);
          WWY fill = this.ToFill(xfStyle);
          Font font = this.ToFont(xfStyle);
          NumberFormat numFmt = new NumberFormat("", xfStyle.nf());

          // Each call returns the record's index in its collection, which is then written into the
          // xf as a decimal string.
          int borderId = this.borders.w(border);
          int fontId = this.fonts.h(font);
          int fillId = this.fills.S(fill);

          // create xf and add it.
          WWA xf = new WWA();
          xf.s = "" + borderId;
          xf.B = "" + fillId;
          xf.W = "" + fontId;
          xf.C = this.numFmts.j(numFmt);
          this.cellXfs.h(xf);

          WWY patternFill = new WWY();
          patternFill.A = "gray125";// pattern type
          patternFill.f = "auto=;indexed=;rgb=;tint=;theme=";
          patternFill.O = "auto=;indexed=;rgb=;tint=;theme=";
          patternFill.d = "";
          this.fills.S(patternFill);
      }

      /// <summary>
      /// Sections are written in the order the SpreadsheetML schema requires: numFmts, fonts,
      /// fills, borders, cellStyleXfs, cellXfs, cellStyles, dxfs, tableStyles, colors, extLst. Each
      /// count attribute comes from its collection. Where nothing was parsed, fixed minimal markup
      /// takes the place of the section.
      /// </summary>
      public string Y() {
          ckS cvs = new ckS();

          cvs.Mg("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n");
          cvs.Mg("<styleSheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\" mc:Ignorable=\"x14ac x16r2 xr\" xmlns:x14ac=\"http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac\" xmlns:x16r2=\"http://schemas.microsoft.com/office/spreadsheetml/2015/02/main\" xmlns:xr=\"http://schemas.microsoft.com/office/spreadsheetml/2014/revision\">");

         cvs.Mg(WSd.A("<numFmts count=\"{0}\">", WSd.A(this.numFmts.f())));
         cvs.Mg(this.numFmts.K());
         cvs.Mg("");

         cvs.Mg(WSd.A("<fonts count=\"{0}\">", WSd.A(this.fonts.q())));
         cvs.Mg(this.fonts.G());
         cvs.Mg("</fonts>");

         cvs.Mg(WSd.A("<fills count=\"{0}\">", WSd.A(this.fills.C())));
         cvs.Mg(this.fills.O());
         cvs.Mg("</fills>");

         cvs.Mg(WSd.A("<borders count=\"{0}\">", WSd.A(this.borders.x())));
         cvs.Mg(this.borders.p());
         cvs.Mg("</borders>");

            // With no parsed style xfs, a single all-zero style xf is written, so xfId="0"
            // references still resolve.
            if (this.cellStyleXfs.O() == 0) {
               cvs.Mg("  <cellStyleXfs count=\"1\"> <xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" /></cellStyleXfs>");
            } else {
               cvs.Mg(WSd.A("<cellStyleXfs count=\"{0}\">", WSd.A(this.cellStyleXfs.O())));
               for (int index = 0; index < this.cellStyleXfs.O(); index++) {
                     WWA styleXf = (WWA)this.cellStyleXfs.C(index);
                     styleXf.O(cvs);
               }
               cvs.Mg("</cellStyleXfs>");
            }

         cvs.Mg(WSd.A("<cellXfs count=\"{0}\">", WSd.A(this.cellXfs.h())));
         cvs.Mg(this.cellXfs.Y());
         cvs.Mg("</cellXfs>");

         // The fallback is a single Normal cell style pointing at style xf 0.
         if (this.cellStylesXml == null) {
               cvs.Mg(" <cellStyles count=\"1\"><cellStyle name=\"Normal\" xfId=\"0\" builtinId=\"0\" /></cellStyles>");
         } else {
               cvs.Mg(this.cellStylesXml);
         }

         if (this.dxfsXml == null) {
               cvs.Mg("<dxfs count=\"0\" />");
         } else {
               cvs.Mg(this.dxfsXml);
         }

         if (this.tableStylesXml == null) {
               cvs.Mg("<tableStyles count=\"0\" defaultTableStyle=\"TableStyleMedium9\" defaultPivotStyle=\"PivotStyleLight16\" />");
         } else {
               cvs.Mg(this.tableStylesXml);
         }

         if (this.colorsXml != null) {
            cvs.Mg(this.colorsXml);
         }

         if (this.extLstXml != null) {
            cvs.Mg(this.extLstXml);
         }

         cvs.Mg("</styleSheet>");
         return cvs.ToString();
      }

      /// <summary>
      /// If the cell xf collection is empty, K seeds it first so that index 0 exists. For example,
      /// calling U(3) twice builds a Wcf from cell xf 3 on the first call and caches it; the second
      /// call returns cachedStyle.nc() without a rebuild. A font, fill or border id of "0" leaves
      /// that part of the Wcf at its defaults. Only Af exceptions are wrapped in WWf.
      /// </summary>
      public Wcf U(int index) {
          if (index != this.cachedXfIndex) {
                try {
                      if (this.cellXfs.h() == 0) {
                            this.K();
                      }
                      WWA xf = (WWA)this.cellXfs.Y(index);
                      Wcf style = new Wcf();
                      // A format id unknown to numFmts gives an empty format code instead of null.
                      string numFmt = this.numFmts.Y(xf.C) ?? "";
                      style.K(numFmt);
                      if (!xf.W.Equals("0")) {
                           Font font = (Font)this.fonts.K(pO.Qw(xf.W, 0));
                           style.A(font.l);
                           double[] size = new double[1];
                           if (WSd.O(font.m, size)) {
                                style.E(size[0]);
                           }
                           style.p(WSd.i(font.y, font.w));
                           style.U(WSd.K(font.q, font.S));
                           style.R(font.U);
                           style.lS(WSd.T(font.N));
                      }
                      if (!xf.B.Equals("0")) {
                           WWY fill = (WWY)this.fills.j(pO.Qw(xf.B, 0));
                           style.w(fill.O);
                           style.O(fill.f);
                           if (!fill.A.Equals("")) {
                                 style.d(fill.A);
                           }
                      }
                      if (!xf.s.Equals("0")) {
                           Border border = (Border)this.borders.O(pO.Qw(xf.s, 0));
                           style.G(WSd.m(border.V.s));
                           style.C(border.V.h);
                           style.lm(WSd.m(border.d.s));
                           style.z(border.d.h);
                           style.ly(WSd.m(border.q.s));
                           style.lw(border.q.h);
                           style.S(WSd.m(border.s.s));
                           style.q(border.s.h);
                      }
                      style.lq(xf.S);
                      // An empty textRotation means 0; any other value is parsed through pO.Qw.
                      style.ll(xf.a.Equals("") ? 0 : pO.Qw(xf.a, 0));
                      style.lU(xf.j);
                      style.l(WSd.PG(xf.dxz));
                      style.m(WSd.z(xf.U));
                      this.cachedXfIndex = index;
                      this.cachedStyle = style;
                      return style;
                } catch (Af ex) {
                      throw new WWf(ex);
                }
          }
          return this.cachedStyle.nc();
      }

      /// <summary>
      /// Returns the cell xf index for a style, registering the records it needs along the way. The
      /// style's flags decide which groups are written to the new xf; groups whose bits are absent
      /// stay at the WWA defaults. Each apply flag is set only when the resolved index is non-zero.
      /// </summary>
      public int b(Wcf style) {
          // A style equal to the previous one, as judged by lN, skips every lookup and gets the
          // same index again. Because lastStyle starts as null, the first call always goes
          // through.
          if (style.lN(this.lastStyle)) {
                return this.lastXfIndex;
          }

          // The six masks share no bits, so each flag bit counts toward at most one group. For
          // example, flags equal to 4 sets only hasNumFmt.
          int flags = style.f();
          bool hasFont = (12408 & flags) > 0;
          bool hasFill = (16768 & flags) > 0;
          bool hasBorder = (512 & flags) > 0;
          bool hasNumFmt = (4 & flags) > 0;
          bool hasAlignment = (3075 & flags) > 0;
          bool hasProtection = (32768 & flags) > 0;

          WWA xf = new WWA();
          if (hasFont) {
                int fontId = this.fonts.h(this.ToFont(style));
                xf.W = "" + fontId;
                xf.R = fontId != 0;
          }
          if (hasFill) {
                int fillId = this.fills.S(this.ToFill(style));
                xf.B = "" + fillId;
                xf.m = fillId != 0;
          }
          if (hasBorder) {
                int borderId = this.borders.w(this.ToBorder(style));
                xf.s = "" + borderId;
                xf.n = borderId != 0;
          }
          if (hasNumFmt) {
                string formatId = this.numFmts.j(new NumberFormat("", style.nf()));
                xf.C = formatId;
                xf.F = !xf.C.Equals("0");
          }
          if (hasAlignment) {
                // Rotation is written only when positive, so for a rotation of 0 xf.a keeps its
                // default and the apply-alignment flag depends on the other fields.
                if (style.nS() > 0) {
                      xf.a = "" + style.nS();
                }
                xf.S = style.nb();
                xf.dxz = WSd.PP(style.K());
                xf.U = WSd.Pv(style.E());
                // Alignment is marked applied when any alignment field is set. For example, wrap
                // off, rotation 0 and empty horizontal and vertical values give false.
                xf.h = xf.S || !xf.a.Equals("") || !xf.U.Equals("") || !xf.dxz.Equals("");
          }
          if (hasProtection) {
                xf.j = style.nH();
          }
          this.lastStyle = style;
          // cellXfs.h yields the index that the caller stores for the cell, and the memo is
          // updated so an equal style next time returns at once.
          this.lastXfIndex = this.cellXfs.h(xf);
          return this.lastXfIndex;
      }
   }
} // namespace rxo220u
