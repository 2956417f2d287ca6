/*
 * Implements template formatters that each turn an attribute value and optional string arguments
 * into a string. They cover case conversion, trimming, truncation, URL and XML coding, date parts
 * and conversions, month names, mail-to links and two YUI widgets. All but the two widget classes
 * derive from FormatterBase or DateFormatterBase and override Format(value, args), and every
 * formatter also returns an rsb:info markup string from GetDescription documenting its usage,
 * inputs and output. The date formatters pass the value to StringUtil.ParseDate along with
 * DateParser.Now() and rethrow any failure as a CacheException tagged with the formatter name. The
 * widget formatters implement IFormatter directly, call YuiResourceLoader.BuildTags for stylesheet
 * and script tags, and then append inline script and markup whose element and variable names are
 * all derived from the caller's id argument.
 */
using System;
using System.Globalization;

namespace CodeMessages {
    /// <summary>
    /// Lowercases the attribute value; takes no arguments and ignores rssFormatterArgs.
    /// </summary>
    internal class ToLowerFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            // The descriptor is an rsb:info element: the title shows the call syntax, ns groups
            // the formatter under a prefix, and output describes the result; formatters with
            // parameters add one input element per argument.
            string rssClassDoc = "<rsb:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='A lowercase version of the attribute value.'/></rsb:info>";

            return rssClassDoc;
        }
        /// <summary>
        /// value must not be null, since both branches call an instance method on it.
        /// </summary>
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn;
            // CultureInfo.Equals matches only when the current culture is tr-TR. Under that
            // culture, culture-sensitive lowering maps 'I' to dotless 'ı', while the invariant
            // path maps it to 'i', so "TITLE" becomes "title" rather than "tıtle". Every other
            // culture uses ToLower with the current culture.
            if (System.Globalization.CultureInfo.CurrentCulture.Equals(new CultureInfo("tr-TR"))) {
                toReturn = value.ToLowerInvariant();
            } else {
                toReturn = value.ToLower();
            }
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Wraps the attribute value as the visible text of an HTML mailto anchor whose target comes
    /// from the first argument.
    /// </summary>
    internal class MailToLinkFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            // The title is built from StringUtil.GetFormatterName(this) rather than a fixed name,
            // so the usage line shows whatever name that call reports for this instance.
            string rssClassDoc = "<rsb:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='email' desc='The email address of the recipient.' required='true' /><input name='subject' desc='The optional default subject to use for the email.' /><output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn;

            // The email address is mandatory; an empty argument array is reported as a
            // CacheException naming this formatter.
            if (rssFormatterArgs.Length < 1) {
                throw new CacheException(StringUtil.GetFormatterName(this), "You must set at least one parameter.");
            }

            // With a second argument the subject is appended as a query parameter.
            // Uri.EscapeDataString percent-encodes it, so "Hi there" becomes "Hi%20there". The
            // address and the link text are XML-encoded instead, so they fit inside the attribute
            // and element content. A null value displays as empty text.
            if (rssFormatterArgs.Length > 1) {
                toReturn = "<a href=\"mailto:" + StringUtil.XmlEncode(rssFormatterArgs[0], true) + "?subject=" + System.Uri.EscapeDataString(rssFormatterArgs[1]) + "\">" + StringUtil.XmlEncode(value ?? "", true) + "</a>";
            } else {
                // Only one argument: the same anchor without the subject query. Any arguments
                // after the second are ignored by the other branch.
                toReturn = "<a href=\"mailto:" + StringUtil.XmlEncode(rssFormatterArgs[0], true) + "\">" + StringUtil.XmlEncode(value ?? "", true) + "</a>";
            }
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Maps a 1-based month number held in the attribute value to its English month name.
    /// </summary>
    internal class MonthNameFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><output desc='The name of the month.' /></rsb:info>";
            return rssClassDoc;
        }
        /// <summary>
        /// The names are fixed English strings and are not localized through the current culture.
        /// </summary>
        public override String Format(String value, String[] rssFormatterArgs) {
            String[] months = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
            // The value is converted with StringUtil.ToInt, passing 1 as its second argument.
            int month = StringUtil.ToInt(value, 1);
            // Shifts the month to a zero-based index, so "3" becomes 2 and returns "March".
            month--;
            string toReturn;
            // Out-of-range numbers return the original text unchanged. For example, "13" gives
            // index 12 and "0" gives -1, and both return the input as is.
            if( month < 0 || month >= months.Length ) {
            	toReturn = value;
            } else {
            	toReturn = months[month];
            }
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Uppercases the attribute value; arguments are ignored.
    /// </summary>
    internal class ToUpperFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='An uppercase version of the attribute value.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn;
            // Under tr-TR, culture-sensitive uppercasing turns 'i' into dotted 'İ'; the invariant
            // path yields 'I', so "title" becomes "TITLE". Other cultures use ToUpper with the
            // current culture. value must be non-null.
            if (System.Globalization.CultureInfo.CurrentCulture.Equals(new CultureInfo("tr-TR"))) {
                toReturn = value.ToUpperInvariant();
            } else {
                toReturn = value.ToUpper();
            }
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Parses the attribute value as a date and formats it again, passing true to
    /// DateParser.Format.
    /// </summary>
    internal class ToUtcFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The date converted to UTC and formatted as specified.'/></rsb:info>";
            return rssClassDoc;
        }
        /// <summary>
        /// Arguments: [0] is the output format and [1] the input (parse) format. Both are optional.
        /// </summary>
        public override String Format(String value, String[] rssFormatterArgs) {
            try {
                String localFormat, localParseFormat;
                localParseFormat = null;
                localFormat = null;
                // A null argument array leaves both formats null, so parsing and formatting fall
                // back to DateParser's own handling of a null format.
                if (rssFormatterArgs != null) {
                    if (rssFormatterArgs.Length > 0) {
                        localFormat = rssFormatterArgs[0];
                    }
                    if (rssFormatterArgs.Length > 1) {
                        localParseFormat = rssFormatterArgs[1];
                    }
                    // With no output format, the parse format is reused for output. For example,
                    // toutc('', 'MM/dd/yyyy') both reads and writes MM/dd/yyyy.
                    if (StringUtil.IsNullOrEmpty(localFormat)) {
                        localFormat = localParseFormat;
                    }
                }
                // DateParser.Now() is passed as the second argument to ParseDate, and the third
                // narrows parsing to the given format when it is non-null.
                DateParser dt = StringUtil.ParseDate(value, DateParser.Now(), localParseFormat);
                return dt.Format(localFormat, true);
            } catch (Exception e) {
                throw new CacheException(StringUtil.GetFormatterName(this), StringUtil.GetExceptionMessage(e));
            }
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Removes leading and trailing white space with String.Trim, which strips every char for which
    /// char.IsWhiteSpace is true. A null value throws.
    /// </summary>
    internal class TrimFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "()]' desc='Trims leading and trailing white space from an attribute.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The trimmed string.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn = value.Trim();
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Removes trailing white space by delegating to StringUtil.TrimEnd; arguments are ignored.
    /// </summary>
    internal class TrimEndFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "()]' desc='Trims trailing white space from an attribute.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The trimmed string.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn = StringUtil.TrimEnd(value);
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Removes leading white space by delegating to StringUtil.TrimStart; arguments are ignored.
    /// </summary>
    internal class TrimStartFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "()]' desc='Trims leading white space from an attribute.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The trimmed string.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn = StringUtil.TrimStart(value);
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Shortens the attribute value to at most the character count given as the single argument.
    /// </summary>
    internal class TruncateFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='count' desc='The number of characters in the resulting string.' required='true' /><output desc='The truncated string.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            // The count is required; an empty argument array raises a CacheException.
            if (rssFormatterArgs.Length < 1) {
                throw new CacheException(StringUtil.GetFormatterName(this), "You must set one parameter.");
            }

            // The count is read with StringUtil.ToInt, which takes 1 as its second argument.
            int amountToTruncate = StringUtil.ToInt(rssFormatterArgs[0], 1);
            // Only strings longer than the count are cut, and negative counts leave the value
            // intact. For example, "abcdef" with 3 gives "abc", "ab" with 3 stays "ab", and any
            // string with -1 is returned whole. A count of 0 yields an empty string.
            if (amountToTruncate >= 0 && value.Length > amountToTruncate) {
                value = JsonUtil.Substring(value, 0, amountToTruncate);
            }
            String toReturn = value;
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// URL-decodes the attribute value through StringUtil.UrlDecode; arguments are ignored.
    /// </summary>
    internal class UrlDecodeFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The result of URL decoding.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn = StringUtil.UrlDecode(value);
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// URL-encodes the attribute value through StringUtil.UrlEncode; arguments are ignored.
    /// </summary>
    internal class UrlEncodeFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | urlencode()]' desc='Converts the attribute value to a URL encoded string.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The result of URL encoding.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn = StringUtil.UrlEncode(value);
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Returns the current time from DateParser.Now(); the attribute value is not read.
    /// </summary>
    internal class UtcNowFormatter : DateFormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | " + StringUtil.GetFormatterName(this).ToLower() + "([outputformat])]' desc='Returns the current system UTC date and time.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            // The output format is the first argument when one exists, otherwise null. true is
            // passed as Format's second argument, as in the toutc formatter.
            String toReturn = DateParser.Now().Format(rssFormatterArgs != null && rssFormatterArgs.Length > 0 ? rssFormatterArgs[0] : null, true);
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Parses the attribute value as a date and reports its weekday as a number from 0 to 6.
    /// </summary>
    internal class DayOfWeekFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "([inputformat])]' desc='Returns the day of the week as an integer where Monday is 0 and Sunday is 6.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week as an integer.' /></rsb:info>";
            return rssClassDoc;
        }
        /// <summary>
        /// The optional first argument is the input format; without it, null is passed to
        /// ParseDate.
        /// </summary>
        public override String Format(String value, String[] rssFormatterArgs) {
            try {
                String inputFormat = null;
                if (rssFormatterArgs != null && rssFormatterArgs.Length > 0) {
                    inputFormat = rssFormatterArgs[0];
                }
                DateParser dt = StringUtil.ParseDate(value, DateParser.Now(), inputFormat);
                // Shifts GetDayOfWeek's result down by one, so a result of 1 gives 0 and 6 gives
                // 5.
                int dayOfWeek = dt.GetDayOfWeek() - 1;
                // Only a result of 0 goes negative; it wraps to 6, keeping the output within 0 to
                // 6.
                if (dayOfWeek < 0) {
                    dayOfWeek = 6;
                }
                return StringUtil.IntToString(dayOfWeek);
            } catch (Exception e) {
                throw new CacheException(StringUtil.GetFormatterName(this), StringUtil.GetExceptionMessage(e));
            }
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// XML-decodes the attribute value.
    /// </summary>
    internal class XmlDecodeFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title = '[rss:attr | xmldecode()]' desc='Converts the attribute value to a XML decoded string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The result of XML decoding.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn;
            // Null and empty inputs both return "" without calling StringUtil.XmlDecode, so the
            // output is never null.
            if (StringUtil.IsNullOrEmpty(value)) {
                toReturn = "";
            } else {
                toReturn = StringUtil.XmlDecode(value);
            }
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// XML-encodes the attribute value, passing true to StringUtil.XmlEncode as the mail-to
    /// formatter does.
    /// </summary>
    internal class XmlEncodeFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | xmlencode()]' desc='Converts the attribute value to a XML encoded string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The result of XML encoding.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            String toReturn;
            // Null and empty inputs short-circuit to "", so a missing attribute produces an empty
            // string rather than reaching the encoder.
            if (StringUtil.IsNullOrEmpty(value)) {
                toReturn = "";
            } else {
                toReturn = StringUtil.XmlEncode(value, true);
            }
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Returns the year of the parsed date as a decimal string.
    /// </summary>
    internal class YearFormatter : FormatterBase, IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | " + StringUtil.GetFormatterName(this) + "([inputformat])]' desc='Returns the year component of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The year.'/></rsb:info>";
            return rssClassDoc;
        }
        public override String Format(String value, String[] rssFormatterArgs) {
            try {
                String inputFormat = null;
                if (rssFormatterArgs != null && rssFormatterArgs.Length > 0) {
                    inputFormat = rssFormatterArgs[0];
                }
                // Parses with the optional input format from the first argument; failures surface
                // as CacheException from the catch below.
                DateParser dt = StringUtil.ParseDate(value, DateParser.Now(), inputFormat);
                return StringUtil.IntToString(dt.GetYear());
            } catch (Exception e) {
                throw new CacheException(StringUtil.GetFormatterName(this), StringUtil.GetExceptionMessage(e));
            }
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Emits a YUI button: resource tags, a script that builds the widget once the DOM is ready,
    /// and the holder div the widget renders into.
    /// </summary>
    internal class YuiButtonFormatter : IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | yuibutton(id[, label][, callback][, href])]' desc='Creates a button UI element.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='id' desc='Unique Id for the button element.' required='true' default=''/><input name='label' desc='The optional label of the button.' default=''/><input name='callback' desc='The optional name of a JavaScript function to call on click.' default=''/><input name='href' desc='The optional destination of the button click event. If not specified a submit button is created.' default=''/><output desc='YUI button element.'/></rsb:info>";
            return rssClassDoc;
        }
        /// <summary>
        /// Arguments by position: [0] id (required), [1] label, [2] click handler expression, [3]
        /// link target. The values array is not read.
        /// </summary>
        public string Format(string[] values, string[] rssFormatterArgs) {
            string toReturn = "";
            string label = "";
            string id = "";
            string buttonType = "submit";
            string url = "";
            string handler = "";
            // An empty argument array is rejected before any output is built.
            if (rssFormatterArgs.Length < 1) {
                throw new CacheException(StringUtil.GetFormatterName(this), "YuiSplitButton Formatter requires an Id parameter.");
            }
            if (rssFormatterArgs.Length > 0) {
                id = rssFormatterArgs[0];
                // The id is spliced unescaped into JavaScript variable names, quoted strings and
                // element ids. The pattern therefore admits only letters, decimal digits, '_' and
                // '$', with \z anchoring the true end of the string. The * quantifier also accepts
                // an empty id, and a null id is tested as "".
                if (!System.Text.RegularExpressions.Regex.IsMatch(id ?? "", @"^[\p{L}\p{Nd}_$]*\z")) {
                    throw new CacheException(StringUtil.GetFormatterName(this), "YuiSplitButton Formatter requires a valid Id parameter.");
                }
            }
            if (rssFormatterArgs.Length > 1) {
                label = rssFormatterArgs[1];
            }
            // The mere presence of a fourth argument switches the button to a link, even if that
            // argument is empty.
            if (rssFormatterArgs.Length > 3) {
                buttonType = "link";
                url = rssFormatterArgs[3];
            }
            // The handler is inserted later as a raw JavaScript expression, so it must name a
            // function or be an inline function literal.
            if (rssFormatterArgs.Length > 2) {
                handler = rssFormatterArgs[2];
            }
            // Stylesheets come first, then the scripts in the order BuildTags receives them, so
            // the dependent widget files follow the files they load on.
            toReturn += YuiResourceLoader.BuildTags("/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css", "css");
            toReturn += YuiResourceLoader.BuildTags("/build/yahoo-dom-event/yahoo-dom-event.js,/build/container/container_core-min.js,/build/menu/menu-min.js,/build/element/element-min.js,/build/button/button-min.js", "javascript");
            // "clearBody" yields the inline block that sets the body skin class and resets the
            // page margins.
            toReturn += YuiResourceLoader.BuildTags("clearBody", "clearBody");

            TextBuilder sb = new TextBuilder();
            // The generated fragment opens with a closing </div> tag before the script.
            sb.Append("</div>\r\n");
            sb.Append("<script>\r\n");
            sb.Append("    YAHOO.util.Event.onDOMReady(function(){\r\n");
            // For id "save" the script declares saveButton and gives the widget id and name
            // "save".
            sb.Append("        var " + id + "Button = new YAHOO.widget.Button({\r\n");
            sb.Append("            type: '" + buttonType + "',\r\n");
            // Label and link target pass through JavaScriptStringEncode, so quotes in them cannot
            // end the single-quoted literals.
            sb.Append("            label: '" + System.Web.HttpUtility.JavaScriptStringEncode(label) + "',\r\n");
            sb.Append("            id: '" + id + "',\r\n");
            sb.Append("            name: '" + id + "',\r\n");
            // A link button gets an href. A submit button instead gets the value id + "value", for
            // example "savevalue".
            if (buttonType.ToLower().Equals("link")) {
                sb.Append(" href: '" + System.Web.HttpUtility.JavaScriptStringEncode(url) + "',\r\n");
            } else {
                sb.Append(" value: '" + id + "value',\r\n");
            }
            // The container is the id + "Holder" div emitted after the script. onDOMReady delays
            // construction until that div exists.
            sb.Append("container: '" + id + "Holder'\r\n");
            sb.Append("});\r\n");
            // A click listener is attached only when a handler was given, using the variable
            // declared above, for example saveButton.on('click', fn).
            if (!StringUtil.IsNullOrEmpty(handler)) {
                sb.Append(id + "Button.on('click', " + handler + ");\r\n");
            }
            sb.Append("});\r\n");
            sb.Append("</script>\r\n");
            // This holder div must keep the name built in the container line, or the widget has
            // nowhere to render.
            sb.Append("<div id='" + id + "Holder'></div>\r\n");
            toReturn += sb.ToString();
            return toReturn;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Turns a comma-separated resource list into HTML tags for stylesheets, scripts or fixed
    /// inline blocks.
    /// </summary>
    internal class YuiResourceLoader {
        /// <summary>
        /// The type is compared case-insensitively: "javascript", "css", "clearbody" and "jquery"
        /// are recognized, and any other type produces "".
        /// </summary>
        public static string BuildTags(string resourceList, string type) {
            // Each comma-separated entry is handled separately; an entry is a path appended to the
            // hosted YUI base address and its version segment.
            string[] Urls = JsonUtil.Split(resourceList, ",");
            string html = "";
            String YUIVersion = "2.8.0r4";
            int pos = -1;
            for (int i = 0; i < Urls.Length; i++) {
                string resource = Urls[i];
                // pos starts at -1 and is never changed, so this test lets every entry through.
                if (pos < 0) {
                    // Lowering here is what lets callers pass "clearBody" and still match
                    // "clearbody".
                    type = type.ToLower();
                    if (type.Equals("javascript")) {
                        // Each script entry becomes its own tag, so "/a.js,/b.js" yields two
                        // script tags in list order, each followed by CRLF.
                        html += "<script type='text/javascript' src='http://yui.yahooapis.com/" + YUIVersion + resource + "'></script>\r\n";
                    } else if (type.Equals("css")) {
                        html += "<link rel='stylesheet' type='text/css' href='http://yui.yahooapis.com/" + YUIVersion + resource + "'/>\r\n";
                    } else if (type.Equals("clearbody")) {
                        html += "<script>YAHOO.util.Event.onDOMReady(function(){  document.body.className = 'yui-skin-sam';});</script><style type='text/css'>   body {    margin:0;    padding:0;  }  .yui-dt table { width:100%;}</style>";
                    } else if (type.Equals("jquery")) {
                        html += "<script type='text/javascript' src='http://ajax.googleapis.com/ajax/libs/jquery/1.4/jquery.min.js'></script>";
                    }
                }
            }
            return html;
        }
    }
}

namespace CodeMessages {
    /// <summary>
    /// Emits a YUI date picker: a text input, a button that opens a calendar dialog, scoped styles,
    /// and the script that wires them together. Every name is built from the id.
    /// </summary>
    internal class YuiDatePickerFormatter : IFormatter {
        public string GetDescription() {
            string rssClassDoc = "<rsb:info title='[rss:attr | yuidatepicker(id[, label][, startdate][, callback][, imgpath])]' desc='Creates a date picker UI element.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='id' desc='Unique Id for the date picker element.' required='true' default=''/><input name='label' desc='The optional label of the date picker element.' default=''/><input name='startdate' desc='The optional initial date value.' default=''/><input name='callback' desc='The optional name of the JavaScript function to call after the date is selected.' default=''/><input name='imgpath' desc='The optional image path of the date picker.' default='.'/><output desc='YUI date picker UI element.'/></rsb:info>";
            return rssClassDoc;
        }
        /// <summary>
        /// Arguments by position: [0] id (required), [1] label, [2] start date, [3] callback name,
        /// [4] image folder. The values array is not read.
        /// </summary>
        public string Format(string[] values, string[] rssFormatterArgs) {
            string id = "";
            string toReturn;
            string label = "";
            string startDate = "";
            string handler = "";
            string imgPath = ".";
            String imgSrc = null;
            // Without an id there is nothing to name the elements, so the call fails at once.
            if (rssFormatterArgs.Length < 1) {
				throw new CacheException(StringUtil.GetFormatterName(this), "YuiDatePicker Formatter requires an Id parameter.");
            }
            if (rssFormatterArgs.Length > 0) {
                id = rssFormatterArgs[0];
                // Same identifier check as the button: letters, digits, '_' and '$' only, because
                // the id becomes part of JavaScript names such as idState and of CSS selectors.
                if (!System.Text.RegularExpressions.Regex.IsMatch(id ?? "", @"^[\p{L}\p{Nd}_$]*\z")) {
                    throw new CacheException(StringUtil.GetFormatterName(this), "YuiDatePicker id parameter is incorrect.");
                }
            }
            // Empty label, date and callback arguments are treated as absent and keep their ""
            // defaults.
            if (rssFormatterArgs.Length > 1 && !StringUtil.IsNullOrEmpty(rssFormatterArgs[1])) {
                label = rssFormatterArgs[1];
            }
            if (rssFormatterArgs.Length > 2 && !StringUtil.IsNullOrEmpty(rssFormatterArgs[2])) {
                startDate = rssFormatterArgs[2];
                try {
                    // The start date is parsed with StringUtil.ToDateTime. Any parse failure
                    // becomes a CacheException that quotes the rejected text.
                    DateTime dtStartdate = StringUtil.ToDateTime(startDate);
                    // The date is normalised to month/day/year. In .NET custom format syntax the
                    // quoted slashes are literal, so the separator stays '/' rather than the
                    // culture's date separator. This matches the M/D/Y text the calendar writes
                    // back.
                    startDate = StringUtil.FormatDateTime(dtStartdate, "MM'/'dd'/'yyyy");
                } catch (Exception) {
                    throw new CacheException(StringUtil.GetFormatterName(this), "YuiDatePicker date parameter is incorrect " + startDate);
                }
            }
            if (rssFormatterArgs.Length > 3 && !StringUtil.IsNullOrEmpty(rssFormatterArgs[3])) {
                handler = rssFormatterArgs[3];
            }
            // Unlike the other options, an empty fifth argument is kept, which changes the image
            // path from "." to "".
            if (rssFormatterArgs.Length > 4) {
                imgPath = rssFormatterArgs[4];
            }
            // For example, "." gives "./calendar.png", "img" gives "img/calendar.png", and ""
            // gives "/calendar.png".
            imgSrc = imgPath + "/calendar.png";
            // Stylesheets load before scripts. The script list starts with the shared
            // yahoo-dom-event file and ends with the calendar file.
            toReturn = YuiResourceLoader.BuildTags("/build/fonts/fonts-min.css,/build/button/assets/skins/sam/button.css,/build/container/assets/skins/sam/container.css,/build/calendar/assets/skins/sam/calendar.css", "css");
            toReturn += YuiResourceLoader.BuildTags("/build/yahoo-dom-event/yahoo-dom-event.js,/build/dragdrop/dragdrop-min.js,/build/element/element-min.js,/build/button/button-min.js,/build/container/container-min.js,/build/calendar/calendar-min.js", "javascript");
            // jQuery is loaded because the select handler writes the chosen date with
            // $('#...date').val(...).
            toReturn += YuiResourceLoader.BuildTags("jquery", "jquery");
            toReturn += YuiResourceLoader.BuildTags("clearBody", "clearBody");
            TextBuilder sb = new TextBuilder();
            // Every rule except the shared .datefield ones is scoped with the id prefix, for
            // example #duecontainer, so several pickers on one page style independently.
            sb.Append("<style type='text/css'>\r\n");
            sb.Append("/* Clear calendar's float, using dialog inbuilt form element */\r\n");
            sb.Append("#" + id + "container .bd form {\r\n");
            sb.Append("  clear:left;\r\n");
            sb.Append("}\r\n");
            sb.Append("/* Have calendar squeeze upto bd bounding box */\r\n");
            sb.Append("#" + id + "container .bd {\r\n");
            sb.Append("    padding:0;\r\n");
            sb.Append("}");
            sb.Append("#" + id + "container .hd {\r\n");
            sb.Append("    text-align:left;\r\n");
            sb.Append("}\r\n");
            sb.Append("/* Center buttons in the footer */\r\n");
            sb.Append("#" + id + "container .ft .button-group {\r\n");
            sb.Append("    text-align:center;\r\n");
            sb.Append("}\r\n");
            sb.Append("/* Prevent border-collapse:collapse from bleeding through in IE6, IE7 */\r\n");
            sb.Append("#" + id + "container_c.yui-overlay-hidden table {\r\n");
            sb.Append("    *display:none;\r\n");
            sb.Append("}\r\n");
            sb.Append("/* Remove calendar's border and set padding in ems instead of px, so we can specify an width in ems for the container */\r\n");
            sb.Append("#" + id + "cal {\r\n");
            sb.Append("    border:none;\r\n");
            sb.Append("    padding:1em;\r\n");
            sb.Append("}\r\n");
            sb.Append("/* Datefield look/feel */\r\n");
            sb.Append(".datefield {\r\n");
            sb.Append("    position:relative;\r\n");
            sb.Append("    left:10px;\r\n");
            sb.Append("    white-space:nowrap;\r\n");
            sb.Append("    padding:5px;\r\n");
            sb.Append("}\r\n");
            sb.Append(".datefield input,\r\n");
            sb.Append(".datefield button,\r\n");
            sb.Append(".datefield label  {\r\n");
            sb.Append("    vertical-align:middle;\r\n");
            sb.Append("}\r\n");
            sb.Append(".datefield label  {\r\n");
            sb.Append("    font-weight:bold;\r\n");
            sb.Append("}\r\n");
            sb.Append(".datefield button  {\r\n");
            sb.Append("");
            sb.Append("    margin-left:2px;\r\n");
            sb.Append("}\r\n");
            sb.Append(".datefield button img {\r\n");
            sb.Append("    padding:0;\r\n");
            sb.Append("    margin:0;\r\n");
            sb.Append("    vertical-align:middle;\r\n");
            sb.Append("}\r\n");
            sb.Append("</style>\r\n");
            sb.Append("<script type='text/javascript'>\r\n");
            // The page-level idState flag starts as 'set' only when a start date was supplied. The
            // select handler sets it to 'set' once the user picks a date.
            if (!startDate.Equals("") && startDate != null) {
                sb.Append("var " + id + "State = 'set';\r\n");
            } else {
                sb.Append("var " + id + "State = 'unset';\r\n");
            }
            sb.Append("YAHOO.util.Event.onDOMReady(function(){\r\n");
            sb.Append("    var Event = YAHOO.util.Event,\r\n");
            sb.Append("        Dom = YAHOO.util.Dom,\r\n");
            sb.Append("        " + id + "dialog,\r\n");
            sb.Append("        " + id + "calendar;\r\n");
            // The trigger is the button with id + "show" emitted in the markup below; renaming
            // either one breaks the binding.
            sb.Append("    var " + id + "showBtn = Dom.get('" + id + "show');\r\n");
            sb.Append("    Event.on(" + id + "showBtn, 'click', function() {\r\n");
            sb.Append("       // Lazy Dialog Creation - Wait to create the Dialog, and setup document click listeners, until the first time the button is clicked.\r\n");
            // The dialog and its document click listener are created on the first click only.
            // Later clicks reuse the same dialog.
            sb.Append("       if (!" + id + "dialog) {\r\n");
            sb.Append("           // Hide Calendar if we click anywhere in the document other than the calendar\r\n");
            // A click anywhere outside both the dialog and the show button hides the dialog.
            // Excluding the button stops the opening click from closing it straight away.
            sb.Append("           Event.on(document, 'click', function(e) {\r\n");
            sb.Append("               var " + id + "el = Event.getTarget(e);\r\n");
            sb.Append("               var " + id + "dialogEl = " + id + "dialog.element;\r\n");
            sb.Append("               if (" + id + "el != " + id + "dialogEl && !Dom.isAncestor(" + id + "dialogEl, " + id + "el) && " + id + "el != " + id + "showBtn && !Dom.isAncestor(" + id + "showBtn, " + id + "el)) {\r\n");
            sb.Append("                   " + id + "dialog.hide();\r\n");
            sb.Append("               }\r\n");
            sb.Append("           });\r\n");
            // Reset moves the calendar page to the first selected date, or to today when nothing
            // is selected, and then re-renders.
            sb.Append("           function " + id + "resetHandler() {\r\n");
            sb.Append("               // Reset the current calendar page to the select date, or\r\n");
            sb.Append("               // to today if nothing is selected.\r\n");
            sb.Append("               var " + id + "selDates = " + id + "calendar.getSelectedDates();\r\n");
            sb.Append("               var " + id + "resetDate;\r\n");
            sb.Append("               if (" + id + "selDates.length > 0) {\r\n");
            sb.Append("                   " + id + "resetDate = " + id + "selDates[0];\r\n");
            sb.Append("               } else {\r\n");
            sb.Append("                   " + id + "resetDate = " + id + "calendar.today;\r\n");
            sb.Append("               }\r\n");
            sb.Append("              " + id + "calendar.cfg.setProperty('pagedate', " + id + "resetDate);\r\n");
            sb.Append("              " + id + "calendar.render();\r\n");
            sb.Append("           }\r\n");
            sb.Append("            function " + id + "closeHandler() {\r\n");
            sb.Append("                " + id + "dialog.hide();\r\n");
            sb.Append("            }\r\n");
            // The dialog is anchored with its top-left corner at the show button's bottom-left
            // corner and has Reset (default) and Close buttons.
            sb.Append("            " + id + "dialog = new YAHOO.widget.Dialog('" + id + "container', {\r\n");
            sb.Append("                    visible:false,\r\n");
            sb.Append("                    context:['" + id + "show', 'tl', 'bl'],\r\n");
            sb.Append("                    buttons:[ {text:'Reset', handler: " + id + "resetHandler, isDefault:true}, {text:'Close', handler: " + id + "closeHandler}],\r\n");
            sb.Append("                    draggable:false,\r\n");
            sb.Append("                    close:true\r\n");
            sb.Append("                });\r\n");
            // The body holds the id + "cal" div. The dialog must be rendered into the document
            // before that div exists for the calendar constructed below.
            sb.Append("" + id + "dialog.setHeader('Pick A Date');\r\n");
            sb.Append("" + id + "dialog.setBody('<div id=\"" + id + "cal\"></div>');\r\n");
            sb.Append("" + id + "dialog.render(document.body);\r\n");
            sb.Append("                " + id + "dialog.showEvent.subscribe(function() {\r\n");
            sb.Append("                    if (YAHOO.env.ua.ie) {\r\n");
            sb.Append("                        // Since we're hiding the table using yui-overlay-hidden, we\r\n");
            sb.Append("                        // want to let the dialog know that the content size has changed, when\r\n");
            sb.Append("                        // shown\r\n");
            sb.Append("                        " + id + "dialog.fireEvent('changeContent');\r\n");
            sb.Append("                    }\r\n");
            sb.Append("                });\r\n");
            sb.Append("            }\r\n");
            sb.Append("            // Lazy Calendar Creation - Wait to create the Calendar until the first time the button is clicked.\r\n");
            // The calendar is also built lazily, after the dialog, because its host element lives
            // inside the dialog body.
            sb.Append("            if (!" + id + "calendar) {\r\n");
            sb.Append("                " + id + "calendar = new YAHOO.widget.Calendar('" + id + "cal', {\r\n");
            sb.Append("                    iframe:false,          // Turn iframe off, since container has iframe support.\r\n");
            sb.Append("                    hide_blank_weeks:true  // Enable, to demonstrate how we handle changing height, using changeContent\r\n");
            sb.Append("                });\r\n");
            sb.Append("                " + id + "calendar.render();\r\n");
            // On selection the chosen date is written to the text input as month/day/year without
            // zero padding, for example 3/7/2024, the dialog is hidden and the optional callback
            // runs.
            sb.Append("                " + id + "calendar.selectEvent.subscribe(function(p_sType, p_aArgs) {\r\n");
            sb.Append("                    " + id + "State = 'set';\r\n");
            sb.Append("                        var aDate, nMonth, nDay, nYear;\r\n");
            sb.Append("                        if (p_aArgs) {\r\n");
            sb.Append("                            aDate = p_aArgs[0][0];\r\n");
            sb.Append("                            nMonth = aDate[1];\r\n");
            sb.Append("                            nDay = aDate[2];\r\n");
            sb.Append("                            nYear = aDate[0];\r\n");
            sb.Append("                            //tButton.set('label', (nMonth + '/' + nDay + '/' + nYear));\r\n");
            sb.Append("                            // Sync the Calendar instance's selected date with the date form fields\r\n");
            sb.Append("                           // Dom.get('" + id + "date').value = nMonth + '/' + nDay + '/' + nYear;\r\n");
            // Writing through jQuery targets the input with id + "date" from the markup below.
            sb.Append("                            $('#" + id + "date').val(nMonth + '/' + nDay + '/' + nYear);\r\n");
            sb.Append("                            " + id + "State = 'set';\r\n");
            sb.Append("                        }\r\n");
            sb.Append("                    " + id + "dialog.hide();\r\n");
            // The callback name is emitted raw and called with no arguments after the dialog
            // hides.
            if (!StringUtil.IsNullOrEmpty(handler)) {
                sb.Append("" + handler + "();\r\n");
            }
            sb.Append("                });\r\n");
            // Each calendar render fires changeContent on the dialog so its size and underlay are
            // recalculated.
            sb.Append("                " + id + "calendar.renderEvent.subscribe(function() {\r\n");
            sb.Append("                    // Tell Dialog it's contents have changed, which allows\r\n");
            sb.Append("                    // container to redraw the underlay (for IE6/Safari2)\r\n");
            sb.Append("                    " + id + "dialog.fireEvent('changeContent');\r\n");
            sb.Append("                });\r\n");
            sb.Append("            }\r\n");
            // Before each show, the calendar pages to the current selection when there is one, so
            // reopening returns to the picked month.
            sb.Append("            var " + id + "seldate = " + id + "calendar.getSelectedDates();\r\n");
            sb.Append("            if (" + id + "seldate.length > 0) {\r\n");
            sb.Append("                // Set the pagedate to show the selected date if it exists\r\n");
            sb.Append("                " + id + "calendar.cfg.setProperty('pagedate', " + id + "seldate[0]);\r\n");
            sb.Append("                " + id + "calendar.render();\r\n");
            sb.Append("            }\r\n");
            sb.Append("            " + id + "dialog.show();\r\n");
            sb.Append("        });\r\n");
            sb.Append("    });\r\n");
            sb.Append("</script>\r\n");
            // For id "due" the markup yields a dueBox wrapper, the label for duedate, the input
            // duedate holding the normalised start date, and the button dueshow.
            sb.Append("<div class='" + id + "box'>\r\n");
            sb.Append("   <div class='datefield'>\r\n");
            // The label is HTML-encoded. The start date needs no encoding here because it was
            // either reformatted to digits and slashes or left empty.
            sb.Append("      <label for='" + id + "date'>" + System.Web.HttpUtility.HtmlEncode(label) + " </label><input type='text' id='" + id + "date' name='" + id + "date' value='" + startDate + "' />\r\n");
            sb.Append("\t\t\t\t\t\t<button class='" + id + "button' type='button' id='" + id + "show' title='Show Calendar'>\r\n");
            // The image path is HTML-encoded because it comes straight from the fifth argument.
            sb.Append("\t\t\t\t\t\t\t<img src='" + System.Web.HttpUtility.HtmlEncode(imgSrc) + "' width='25' height='19' alt='Calendar' >\r\n");
            sb.Append("\t\t\t\t\t\t</button>\r\n");
            sb.Append("   </div>\r\n");
            sb.Append("</div>\r\n");
            toReturn += sb.ToString();
            return toReturn;
        }
    }
}
