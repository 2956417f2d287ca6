/*
 * Two static lookup tables for spreadsheet number formats. H maps built-in format ids, written as
 * decimal strings, to format codes. diz maps format codes to category names such as Date&Time or
 * Currency. J reads H, and diz is public so callers can read it directly. The static constructor
 * fills both tables.
 */
namespace rxo200P
{
    internal sealed class WXW
    {
        /// <summary>
        /// Ids without an entry here make J return null: 5 to 8, 23 to 30, 32 to 36, 41 to 44, and
        /// anything above 49.
        /// </summary>
        public static iii<string, string> H;
        /// <summary>
        /// Each of the 29 codes put into H is also given to diz with a category, so an H code can
        /// always be looked up here.
        /// </summary>
        public static iii<string, string> diz;

        /// <summary>
        /// H is loaded before diz, although neither loader reads the other table.
        /// </summary>
        static WXW()
        {
            H = new iii<string, string>();
            diz = new iii<string, string>();
            LoadBuiltInFormats();
            LoadFormatCategories();
        }

        /// <summary>
        /// Clears H first, so a rerun starts from an empty table. Id 0 maps to the empty string,
        /// which diz files under General along with "0".
        /// </summary>
        private static void LoadBuiltInFormats()
        {
            H.Clear();
            H.d("0", "");
            H.d("1", "0");
            H.d("2", "0.00");
            H.d("3", "#,##0");
            H.d("4", "#,##0.00");
            H.d("9", "0%");
            H.d("10", "0.00%");
            H.d("11", "0.00E+00");
            H.d("12", "# ?/?");
            H.d("13", "# ??/??");
            H.d("14", "m/d/yyyy");
            H.d("15", "d-mmm-yy");
            H.d("16", "d-mmm");
            H.d("17", "mmm-yy");
            H.d("18", "h:mm AM/PM");
            H.d("19", "h:mm:ss AM/PM");
            H.d("20", "h:mm");
            H.d("21", "h:mm:ss");
            H.d("22", "m/d/yyyy h:mm");
            H.d("31", "yyyy/m/d");
            H.d("37", "#,##0_);(#,##0)");
            H.d("38", "#,##0_);[Red](#,##0)");
            H.d("39", "#,##0.00_);(#,##0.00)");
            H.d("40", "#,##0.00_);[Red](#,##0.00)");
            H.d("45", "mm:ss");
            H.d("46", "[h]:mm:ss");
            H.d("47", "mm:ss.0");
            H.d("48", "##0.0E+0");
            H.d("49", "@");
        }

        /// <summary>
        /// Keys are stored exactly as written. Quotes appear as the entity &amp;quot; and &lt;
        /// appears as &amp;lt;, and each doubled backslash in the source is a single backslash in
        /// the key.
        /// </summary>
        private static void LoadFormatCategories()
        {
            diz.Clear();
            diz.d("", "General");
            diz.d("0", "General");
            diz.d("0.00%", "Percentage");
            diz.d("0.00E+00", "Scientific");
            diz.d("# ?/?", "Fraction");
            diz.d("# ??/??", "Fraction");
            diz.d("m/d/yyyy", "Date&Time");
            diz.d("d-mmm-yy", "Date&Time");
            diz.d("d-mmm", "Date&Time");
            diz.d("yyyy/m/d", "Date&Time");
            diz.d("0.00;[Red]0.00", "Number");
            // The key holds a single backslash before each parenthesis.
            diz.d("0.00_);\\(0.00\\)", "Number");
            diz.d("0.00_);[Red]\\(0.00\\)", "Number");
            diz.d("#,##0.00;[Red]#,##0.00", "Number");
            // This key holds the entity text &quot; around $, so a format code whose quotes have
            // already been unescaped does not match it.
            diz.d("&quot;$&quot;#,##0.00", "Currency");
            diz.d("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00", "Currency");
            diz.d("mmm-yy", "Date&Time");
            diz.d("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy", "Date&Time");
            diz.d("m/d;@", "Date&Time");
            diz.d("m/d/yy;@", "Date&Time");
            diz.d("mm/dd/yy;@", "Date&Time");
            diz.d("[$-409]d\\-mmm;@", "Date&Time");
            diz.d("[$-409]d\\-mmm\\-yy;@", "Date&Time");
            diz.d("[$-409]mmm\\-yy;@", "Date&Time");
            diz.d("[$-409]mmmm\\-yy;@", "Date&Time");
            diz.d("[$-409]mmmm\\ d\\,\\ yyyy;@", "Date&Time");
            diz.d("[$-409]m/d/yy\\ h:mm\\ AM/PM;@", "Date&Time");
            diz.d("h:mm AM/PM", "Date&Time");
            diz.d("h:mm:ss AM/PM", "Date&Time");
            diz.d("h:mm", "Date&Time");
            diz.d("m/d/yy\\ h:mm;@", "Date&Time");
            diz.d("[$-409]mmmmm;@", "Date&Time");
            diz.d("[$-409]mmmmm\\-yy;@", "Date&Time");
            diz.d("[$-409]d\\-mmm\\-yy;@", "Date&Time");
            diz.d("m/d/yyyy;@", "Date&Time");
            diz.d("yyyy/m/d;@", "Date&Time");
            diz.d("[$-409]d\\-mmm\\-yyyy;@", "Date&Time");
            diz.d("[$-F400]h:mm:ss\\ AM/PM", "Date&Time");
            diz.d("h:mm;@", "Date&Time");
            diz.d("[$-409]h:mm\\ AM/PM;@", "Date&Time");
            diz.d("h:mm:ss;@", "Date&Time");
            diz.d("[$-409]h:mm:ss\\ AM/PM;@", "Date&Time");
            diz.d("mm:ss.0;@", "Date&Time");
            diz.d("[h]:mm:ss;@", "Date&Time");
            diz.d("[$-40C]d\\-mmm;@", "Date&Time");
            diz.d("#\\ ???/???", "Fraction");
            diz.d("#\\ ?/2", "Fraction");
            diz.d("#\\ ?/4", "Fraction");
            diz.d("#\\ ?/8", "Fraction");
            diz.d("#\\ ??/16", "Fraction");
            diz.d("#\\ ?/10", "Fraction");
            diz.d("#\\ ??/100", "Fraction");
            diz.d("00000", "Special");
            diz.d("0.00", "Number");
            diz.d("00000\\-0000", "Special");
            diz.d("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####", "Special");
            diz.d("000\\-00\\-0000", "Special");
            diz.d("h:mm:ss", "Date&Time");
            diz.d("m/d/yyyy h:mm", "Date&Time");
            diz.d("#,##0", "Number");
            diz.d("#,##0_);(#,##0)", "Number");
            diz.d("#,##0_);[Red](#,##0)", "Number");
            diz.d("#,##0.00_);(#,##0.00)", "Number");
            diz.d("#,##0.00", "Number");
            diz.d("#,##0.00_);[Red](#,##0.00)", "Number");
            // Among these four-section accounting codes, the two containing $ are filed as
            // Currency and the other two as Number.
            diz.d("_(* #,##0_);_(* \\(#,##0\\);_(* &quot;-&quot;_);_(@_)", "Number");
            diz.d("_(&quot;$&quot;* #,##0_);_(&quot;$&quot;* \\(#,##0\\);_(&quot;$&quot;* &quot;-&quot;_);_(@_)", "Currency");
            diz.d("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)", "Number");
            diz.d("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)", "Currency");
            diz.d("mm:ss", "Date&Time");
            diz.d("[h]:mm:ss", "Date&Time");
            diz.d("mm:ss.0", "Date&Time");
            diz.d("##0.0E+0", "Scientific");
            diz.d("@", "Text");
            diz.d("&quot;$&quot;#,##0_);\\(&quot;$&quot;#,##0\\)", "Currency");
            diz.d("&quot;$&quot;#,##0_);[Red]\\(&quot;$&quot;#,##0\\)", "Currency");
            diz.d("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)", "Currency");
            diz.d("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)", "Currency");
            diz.d("&quot;¥&quot;#,##0.00", "Currency");
            diz.d("0%", "Percentage");
            diz.d("[$-409]dd\\-mmm\\-yy;@", "Date&Time");
            diz.d("0.0000", "Number");
            diz.d("0.0", "Number");
            diz.d("0.000", "Number");
            diz.d("0.00000", "Number");
            diz.d("0.000000", "Number");
            diz.d("0.0000000", "Number");
            diz.d("0.00000000", "Number");
            diz.d("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00", "Currency");
            diz.d("\\$#,##0_);\\(\\$#,##0\\)", "Currency");
            diz.d("\\$#,##0_);[Red]\\(\\$#,##0\\)", "Currency");
            diz.d("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)", "Currency");
            diz.d("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;", "Currency");
            diz.d("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;", "Currency");
            diz.d("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;", "Currency");
            diz.d("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;", "Currency");
            diz.d("###.#", "Number");
        }

        /// <summary>
        /// Returns the code for a built-in id, or null when H has no such key. For example, J("14")
        /// gives "m/d/yyyy", which diz files under Date&amp;Time, and J("5") gives null.
        /// </summary>
        public static string J(string formatId)
        {
            string format;
            bool missing = !H.ContainsKey(formatId);
            if (!missing)
            {
                format = H.F(formatId);
            }
            else
            {
                format = null;
            }
            return format;
        }
    }
}
