/*
 * Writes a response as one jQuery Mobile HTML document, built in stages. pG writes the head and
 * opens the main list page. ww adds one list entry per item and queues a separate page for that
 * item. wY collects error blocks. pQ closes the list and then appends the errors, the queued item
 * pages and the footer. The main-page markup in _page is sent to X after pG, after each ww and in
 * pQ, while item pages and errors wait in their own buffers until pQ. For this reason pG must run
 * first and pQ last.
 */
using System;
using System.Xml.XPath;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Web;


namespace welleFen
{
    /// <summary>
    /// 
    /// <h3>The mobile HTML writer.</h3>
    /// 
    /// <p>
    /// The mobile HTML writer writes the response as HTML pages that use the
    /// jQuery Mobile libraries. Every item is listed on the main page and gets
    /// a page of its own that shows its attributes.
    /// </p>
    /// 
    /// </summary>
    internal sealed class CHE : CFl, CFB
    {
        /// <summary>
        /// <p>Implements code needed when the response begins.</p>
        /// </summary>
        public void pG(Cpl context)
        {
            // The ex_non_rss setting read here controls the attribute filter used later in ww.
            if (CUN.g("ex_non_rss", context.N))
            {
                _excludeNonRss = true;
            }
            // The input item is fetched from the context only once and then reused.
            if (_input == null)
            {
                _input = context.T();
            }
            string title = "";
            // When the script stack bfx has entries, the operation comes from its top script and
            // the title stays empty unless that operation has a name. Otherwise the _opname input
            // value is used as the title and is looked up through context.N.R.
            if (context.N.bfx.e() > 0)
            {
                CRN script = (CRN)context.N.bfx.K();
                if (script != null)
                {
                    _operation = script.P();
                }
            }
            else
            {
                title = _input.wd("_opname", false);
                if (title != null)
                {
                    _operation = (CpN)context.N.R.j(title);
                }
            }
            // A non-empty operation name replaces whichever title was found above.
            if (_operation != null && !CUN.g(_operation.N))
            {
                title = _operation.N;
            }
            _page.Jk(F(title));
            _page.Jk("<div data-role=\"page\" id=\"items\">\n  <div data-role=\"header\">\n");
            _page.Jk("    <h1>").Jk(CUN.s(title)).Jk("</h1>\n");
            _page.Jk("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");
            // Flushing here sends the head and the opened list before any item arrives.
            this.Flush(context);
        }


        /// <summary>
        /// <p>Implements code that needs to be executed for every item.</p>
        /// </summary>
        public void ww(Cpl context, CyC item)
        {
            // The counter is post-incremented, so the first item gets "item1". That id is both the
            // list link target "#item1" and the id of its item page.
            string id = "item" + _itemCounter++;
            // Title values are escaped and joined with <br/>. An item with no title shows, for
            // example, "Untitled item1".
            string title = JoinValues(item.wG("rss:title", true), "Untitled " + id, true);
            _page.Jk("      <li>\n");
            string infoUrl = EscapeValues(item.wG("rsb:infourl", true));
            if (!CUN.g(infoUrl))
            {
                _page.Jk("        <h3 class=\"ui-li-heading\"><a href=\"").Jk(infoUrl).Jk("\" rel=\"external\">").Jk(title).Jk("");
            }
            _page.Jk("        <h3 class=\"ui-li-heading\"><a href=\"#").Jk(id).Jk("\">").Jk(title).Jk("");
            string shortDescription = EscapeValues(item.wG("phone:shortdesc", true));
            if (!CUN.g(shortDescription))
            {
                _page.Jk("        <p class=\"ui-li-desc\">").Jk(shortDescription).Jk("</p>\n");
            }
            _page.Jk("      </li>\n");
            // Each list entry is flushed as soon as it is built; the item's page stays in
            // _itemPages until pQ.
            this.Flush(context);
            _itemPages.Jk("<div data-role=\"page\" id=\"").Jk(id).Jk("\">\n");
            _itemPages.Jk("  <div data-role=\"header\">\n");
            _itemPages.Jk("    <h1>").Jk(title).Jk("</h1>\n");
            _itemPages.Jk("  </div>\n  <div data-role=\"content\">\n");
            // All attribute names of the item are taken and sorted alphabetically, so the detail
            // page lists them in a stable order.
            Cid names = item.wA(null, false);
            if (names.b() > 0)
            {
                names.Sort();
            }
            // Title and description are written straight into the item page. Every other attribute
            // goes through this buffer, so those two appear first and the rest follow in sorted
            // order.
            CmV otherAttributes = new CmV();
            for (int i = 0; i < names.b(); i++)
            {
                string name = (string)names.D(i);
                // Names that CUN.At cannot resolve are skipped silently.
                CUB attribute = CUN.At(name);
                if (attribute == null || (attribute.w != null && attribute.w.Equals("rss") && _excludeNonRss))
                {
                    continue;
                }
                CmV target = otherAttributes;
                if (attribute.K.Equals("rss:title") || attribute.K.Equals("rss:description"))
                {
                    target = _itemPages;
                }
                target.Jk("<h4>").Jk(attribute.K).Jk("</h4>\n");
                // Only rss:description is joined without escaping, so HTML in it reaches the page
                // as markup; every other attribute is escaped.
                string value = CombineValues(item.wG(name, true), !attribute.K.Equals("rss:description"));
                if (value.ToLower().StartsWith("http://") || value.ToLower().StartsWith("https://"))
                {
                    target.Jk("<a href=\"").Jk(value).Jk("\" rel=\"external\">").Jk(value).Jk("</a>");
                }
                else
                {
                    target.Jk(value).Jk("\n");
                }
            }
            _itemPages.Jk(otherAttributes);
            _itemPages.Jk("  </div>\n</div>\n");
        }


        /// <summary>
        /// <p>Implements cleanup code that is executed when the response is done.</p>
        /// </summary>
        public void pQ(Cpl context)
        {
            _page.Jk("    </ul>\n  </div>\n");
            // Error blocks are placed inside the main page, after the list, and only if wY
            // recorded any.
            if (_errors.Vf() > 0)
            {
                _page.Jk(_errors);
            }
            _page.Jk("</div>\n");
            // The item pages follow the closed main page, and the footer closes the document. All
            // of this goes out in the final flush.
            _page.Jk(_itemPages);
            _page.Jk(L());
            this.Flush(context);
        }


        /// <summary>
        /// <p>Implements code that generates an error message.</p>
        /// </summary>
        public void wY(Cpl context, CRt error)
        {
            // Errors are only buffered here. Since _errors is read only in pQ, an error recorded
            // after pQ is not written.
            _errors.Jk("<div data-role=\"content\" data-theme=\"e\">\n");
            _errors.Jk("<h3>Error Code</h3>\n");
            _errors.Jk("<p>").Jk(CUN.s(error.C())).Jk("</p>\n");
            _errors.Jk("<h3>Error Description</h3>\n");
            string description = error.T();
            // A missing description is shown as an empty paragraph.
            if (description == null)
            {
                description = "";
            }
            _errors.Jk("<p>").Jk(CUN.s(description)).Jk("</p>\n");
            _errors.Jk("</div>\n");
        }


        /// <summary>
        /// <p>Returns the HTML header.</p>
        /// </summary>
        /// <remarks>
        /// <p>Link script tags must be closed like ones <tt>&lt;script&gt;&lt;/script&gt;</tt>.</p>
        /// </remarks>
        public static string F(string title)
        {
            // The title is escaped before it is placed in the title element.
            CmV header = new CmV();
            header.Jk("<!DOCTYPE html>\n<html>\n  <head>\n");
            header.Jk("    <title>").Jk(CUN.s(title)).Jk("</title>\n");
            header.Jk("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
            // The mobileinit handler sits between the jQuery core script and the jQuery Mobile
            // script because jQuery Mobile fires that event while it loads. The handler switches
            // off Ajax form submission.
            header.Jk("    <script language=javascript>\n      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n    </script>\n");
            header.Jk("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n  </head>\n<body>\n");
            return header.ToString();
        }

        /// <summary>
        /// <p>Returns the HTML footer.</p>
        /// </summary>
        /// <remarks>This method cannot be overridden.</remarks>
        public static string L()
        {
            return "</body>\n</html>";
        }


        /// <summary>
        /// <p>Returns a HTML form control based on a item:var.</p>
        /// </summary>
        public static string F(string name, 
                               string id, 
                               string type, 
                               string value, 
                               string description, 
                               Cid options)
        {
            // Null type, value and description are turned into empty strings so the string calls
            // below cannot fail on them.
            if (type == null)
            {
                type = "";
            }
            if (value == null)
            {
                value = "";
            }
            if (description == null)
            {
                description = "";
            }
            CmV control = new CmV();
            control.Jk("    <div data-role=\"fieldcontain\">\n");
            control.Jk("      <label for=\"").Jk(id).Jk("\">").Jk(CUN.s(name)).Jk(":</label>\n");
            // A non-empty options list produces a select element. Each option whose text equals
            // the value is marked selected, and a null list falls through to the input branch.
            if (options != null && options.b() > 0)
            {
                control.Jk("    <select name=\"").Jk(name).Jk("\" id=\"").Jk(id).Jk("\">\n");
                for (int i = 0; i < options.b(); i++)
                {
                    control.Jk("      <option value=\"").Jk(options.n(i)).Jk("\"");
                    if (value.Equals(options.n(i)))
                    {
                        control.Jk(" selected=\"true\"");
                    }
                    control.Jk(">").Jk(CUN.s((string)options.n(i))).Jk("</option>\n");
                }
                control.Jk("    </select>\n");
            }
            else
            {
                // A name containing "password" in any case, such as "UserPassword", forces the
                // password type. This happens before the multiline test, so it also overrides a
                // multiline type.
                if (name.ToLower().IndexOf("password") >= 0)
                {
                    type = "password";
                }
                // "multiline" or "multi-line", in any case, gives a 40 by 8 textarea holding the
                // value; any other type, including an empty one, becomes an input element.
                if (type.ToLower().Equals("multiline") || type.ToLower().Equals("multi-line"))
                {
                    control.Jk("      <textarea cols=\"40\" rows=\"8\" name=\"").Jk(name);
                    control.Jk("\" id=\"").Jk(id).Jk("\">");
                    control.Jk(value);
                    control.Jk("</textarea>\n");
                }
                else
                {
                    control.Jk("<input type=\"").Jk(type);
                    control.Jk("\" name=\"").Jk(name);
                    control.Jk("\" id=\"").Jk(id);
                    control.Jk("\" value=\"").Jk(value).Jk("\" />\n");
                }
            }
            control.Jk("<p>").Jk(CUN.s(description)).Jk("</p>\n");
            control.Jk("    </div>\n");
            return control.ToString();
        }


        /// <summary>
        ///
        /// <p>Sends any data that is pending in the HTML
        /// buffer to the client and empties the content
        /// of the buffer.</p>
        /// 
        /// This method catches any exception and wraps
        /// it into a CRt.
        /// 
        /// </summary>
        private void Flush(Cpl context)
        {
            try
            {
                // The whole pending buffer is encoded with Cji.H, written to X and flushed. The
                // buffer is replaced even when X is null, so in that case its content is dropped.
                byte[] data = Cji.H(_page.ToString());
                if (context.X != null)
                {
                    context.X.VU(data);
                    context.X.pR();
                }
                _page = new CmV();
            }
            catch (System.Exception ex)
            {
                // Any exception during encoding or writing is wrapped into a CRt.
                throw new CRt("rsb:iphone_repsonse",
                              "Unable to write Phone HTML to the response.The write failed because of the following error." + Cjq.e(ex));
            }
        }


        /// <summary>
        /// <p>Escapes all HTML contained in an array
        /// and combines them into a string.</p>
        /// </summary>
        private static string EscapeValues(Cid values)
        {
            return JoinValues(values, "", true);
        }


        /// <summary>
        /// <p>Combines the values contained in an array into a string,
        /// escaping the HTML if requested.</p>
        /// </summary>
        private static string CombineValues(Cid values, bool escape)
        {
            return JoinValues(values, "", escape);
        }


        /// <summary>
        /// <p>Returns the the concatenation of the strings
        /// contained in the argument array.</p>
        /// </summary>
        private static string JoinValues(Cid values, string defaultValue, bool escape)
        {
            // A null list returns the default. A list with exactly one element returns that
            // element. A longer list joins its elements with <br/>; for example, "a" and "b" give
            // "a<br/>b". An empty list also keeps the default, because the loop body never runs.
            string result = defaultValue;
            if (values != null)
            {
                if (values.b() == 1)
                {
                    result = escape ? CUN.s((string)values.D(0)) : (string)values.D(0);
                }
                else
                {
                    if (values.b() > 1)
                    {
                        result = "";
                    }
                    for (int i = 0; i < values.b(); i++)
                    {
                        if (i != 0)
                        {
                            result = result + "<br/>";
                        }
                        result = result + (escape ? CUN.s((string)values.D(i)) : (string)values.D(i));
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Holds main-page markup not yet sent; Flush replaces it with a new buffer after each
        /// write.
        /// </summary>
        private CmV _page = new CmV();

        /// <summary>
        /// Gathers every item's page across all ww calls; it is emitted once, in pQ.
        /// </summary>
        private CmV _itemPages = new CmV();

        /// <summary>
        /// Error blocks from wY, appended into the main page in pQ.
        /// </summary>
        private CmV _errors = new CmV();

        private CyC _input = null;

        private CpN _operation = null;

        /// <summary>
        /// Starts at 1 so the generated ids begin with item1.
        /// </summary>
        private int _itemCounter = 1;

        /// <summary>
        /// Set once in pG from the ex_non_rss setting and read in ww.
        /// </summary>
        private bool _excludeNonRss = false;
    }
    //====================================================================
    // END CLASS
    //====================================================================
}
