/*
 * Feed and script handlers live here. LEY turns a stream of items into one jQuery Mobile HTML
 * document: Et writes the head and opens a filterable list, each jY call adds a list entry and a
 * hidden detail page, and EK closes the list and appends the held detail pages and error blocks.
 * LEU hands each header, item and footer to an LsB formatter and writes the text straight out. LEs
 * holds no attributes and forwards every item call to whatever context.c() returns at that moment.
 * LER, LEC and LEq are keywords built from an LXX node's attributes: they print text, push an item
 * with temporary title and description overrides, and run another script as a template. LEL throws
 * as soon as it is built and again if it is run.
 */
namespace ck150y
{
    /// <summary>
    /// List entries are sent as they arrive, but detail pages and error blocks stay in memory until
    /// EK. Memory therefore grows with the number of items, and the call order must be Et, then any
    /// jY and jh calls, then EK.
    /// </summary>
    internal sealed class LEY : LRU, LRR
    {
        /// <summary>
        /// Holds list markup not yet sent. FlushOutput writes it to context.r and replaces it with
        /// a new buffer, so it never holds text that has already been written.
        /// </summary>
        private LtX output = new LtX();
        /// <summary>
        /// Collects a detail page from every jY call. It is appended to output only in EK, after
        /// the list markup is closed.
        /// </summary>
        private LtX pages = new LtX();
        /// <summary>
        /// Holds the error blocks built by jh. EK places them inside the items page after the list,
        /// and only when at least one was recorded.
        /// </summary>
        private LtX errors = new LtX();
        /// <summary>
        /// Taken from context.H() on the first Et and reused after that. Its _opname value is the
        /// fallback used to find the operation.
        /// </summary>
        private LUA input = null;
        private LqL operation = null;
        /// <summary>
        /// Numbers the detail pages from 1. Each jY takes the next value, so the ids run item1,
        /// item2 and so on and stay unique within one instance.
        /// </summary>
        private int itemCounter = 1;
        /// <summary>
        /// Only ever set to true, never cleared. While true, attributes in the rss namespace are
        /// left out of detail pages.
        /// </summary>
        private bool skipRssAttributes = false;

        public void Et(LqU context)
        {
            // Turns on rss skipping when LsL.M matches ex_non_rss against context.n.
            if (LsL.M("ex_non_rss", context.n))
            {
                this.skipRssAttributes = true;
            }
            if (this.input == null)
            {
                this.input = context.H();
            }
            // Picks the title. When context.n.L holds a script, the operation comes from that
            // script; otherwise it is looked up by the input's _opname. A non-empty bmz on the
            // operation then replaces the title, and if neither source applies the title stays
            // empty.
            string title = "";
            if (context.n.L.D() > 0)
            {
                LUL script = (LUL)context.n.L.s();
                if (script != null)
                {
                    this.operation = script.D();
                }
            }
            else
            {
                // Only reached when context.n.L is empty. When wS returns null, no operation
                // lookup is made.
                title = this.input.wS("_opname", false);
                if (title != null)
                {
                    this.operation = (LqL)context.n.bhz.R(title);
                }
            }
            if (this.operation != null && !LsL.O(this.operation.bmz))
            {
                title = this.operation.bmz;
            }
            // Writes the document head and opens the items page with its filterable listview. The
            // list stays open until EK closes it, so Et must run before any jY.
            this.output.XS(M(title));
            this.output.XS("<div data-role=\"page\" id=\"items\">\n  <div data-role=\"header\">\n");
            this.output.XS("    <h1>").XS(LsL.D(title)).XS("</h1>\n");
            this.output.XS("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");
            // Sends the head at once, so the client can start rendering before any items arrive.
            FlushOutput(context);
        }

        /// <summary>
        /// Each item produces two parts: a list entry, which is flushed immediately, and a detail
        /// page, which is added to pages and written only by EK.
        /// </summary>
        public void jY(LqU context, LUA item)
        {
            string prefix = "item";
            // Uses post-increment, so the first item gets the id item1 and the counter moves on to
            // 2.
            string pageId = prefix + itemCounter++;
            // Uses the joined, escaped rss:title values. When the item has no title values, it
            // falls back to text such as "Untitled item3".
            string title = JoinValues(item.wp("rss:title", true), "Untitled " + pageId, true);
            output.XS("      <li>\n");
            // Joined and escaped like the title. It is empty when the item has no rsb:infourl, and
            // then no external heading is written.
            string infoUrl = EscapedText(item.wp("rsb:infourl", true));
            if (!LsL.O(infoUrl))
            {
                // With an info URL the entry also gets a heading that links out with rel=external.
                // The in-page heading below is written in every case.
                output.XS("        <h3 class=\"ui-li-heading\"><a href=\"").XS(infoUrl).XS("\" rel=\"external\">").XS(title).XS("");
            }
            // The #pageId anchor targets the detail page written to pages below, which uses the
            // same id.
            output.XS("        <h3 class=\"ui-li-heading\"><a href=\"#").XS(pageId).XS("\">").XS(title).XS("");
            // An optional one-line summary under the heading. It is written only when
            // phone:shortdesc has a non-empty joined value.
            string shortDescription = EscapedText(item.wp("phone:shortdesc", true));
            if (!LsL.O(shortDescription))
            {
                output.XS("        <p class=\"ui-li-desc\">").XS(shortDescription).XS("</p>\n");
            }
            output.XS("      </li>\n");
            FlushOutput(context);
            pages.XS("<div data-role=\"page\" id=\"").XS(pageId).XS("\">\n");
            pages.XS("  <div data-role=\"header\">\n");
            pages.XS("    <h1>").XS(title).XS("</h1>\n");
            pages.XS("  </div>\n  <div data-role=\"content\">\n");
            // The attribute names are sorted, so each detail page lists its attributes in the same
            // order every time.
            LVE attributeNames = item.wv(null, false);
            if (attributeNames.Q() > 0)
            {
                attributeNames.Sort();
            }
            LtX details = new LtX();
            for (int i = 0; i < attributeNames.Q(); i++)
            {
                string attributeName = (string)attributeNames.g(i);
                // Skips names that LsL.jD cannot parse (a null result), and rss-namespace names
                // when skipRssAttributes is set.
                LsR parsedName = LsL.jD(attributeName);
                if (parsedName == null || (parsedName.I != null && parsedName.I.Equals("rss") && this.skipRssAttributes))
                {
                    continue;
                }
                // rss:title and rss:description go straight into the page, and every other
                // attribute goes into details. Because details is appended after the loop, title
                // and description always appear above the other attributes, whatever the sort
                // order.
                LtX target = details;
                if (parsedName.j.Equals("rss:title") || parsedName.j.Equals("rss:description"))
                {
                    target = this.pages;
                }
                target.XS("<h4>").XS(LsL.D(parsedName.j)).XS("</h4>\n");
                // Only rss:description values are passed with escape set to false, so they are not
                // run through LsL.D; every other value is.
                string value = ValueText(item.wp(attributeName, true), !parsedName.j.Equals("rss:description"));
                if (value.ToLower().StartsWith("http://") || value.ToLower().StartsWith("https://"))
                {
                    target.XS("<a href=\"").XS(value).XS("\" rel=\"external\">").XS(value).XS("</a>");
                }
                else
                {
                    target.XS(value).XS("\n");
                }
            }
            // Adds the collected non-title attributes after the title and description blocks, then
            // closes the page.
            pages.XS(details);
            pages.XS("  </div>\n</div>\n");
        }

        /// <summary>
        /// Closes the list and its content div, inserts any error blocks, and closes the items
        /// page. It then appends every held detail page and the closing body and html tags, and
        /// flushes once more.
        /// </summary>
        public void EK(LqU context)
        {
            this.output.XS("    </ul>\n  </div>\n");
            if (this.errors.y() > 0)
            {
                this.output.XS(this.errors);
            }
            this.output.XS("</div>\n");
            this.output.XS(this.pages);
            this.output.XS(W());
            FlushOutput(context);
        }

        /// <summary>
        /// Writes nothing to the response. The block waits in errors until EK, so an error reported
        /// after EK never appears. A null description is written as an empty paragraph.
        /// </summary>
        public void jh(LqU context, LUV error)
        {
            this.errors.XS("<div data-role=\"content\" data-theme=\"e\">\n");
            this.errors.XS("<h3>Error Code</h3>\n");
            this.errors.XS("<p>").XS(LsL.D(error.y())).XS("</p>\n");
            this.errors.XS("<h3>Error Description</h3>\n");
            string description = error.g();
            if (description == null)
            {
                description = "";
            }
            this.errors.XS("<p>").XS(LsL.D(description)).XS("</p>\n");
            this.errors.XS("</div>\n");
        }

        /// <summary>
        /// Builds the head with the page title and loads jQuery and jQuery Mobile. The mobileinit
        /// handler is bound before the jQuery Mobile script loads, so ajaxFormsEnabled is already
        /// false when that script initialises.
        /// </summary>
        public static string M(string title)
        {
            LtX x = new LtX();
            x.XS("<!DOCTYPE html>\n<html>\n  <head>\n");
            x.XS("    <title>").XS(LsL.D(title)).XS("</title>\n");
            x.XS("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
            x.XS("    <script language=javascript>\n      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n    </script>\n");
            x.XS("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n  </head>\n<body>\n");
            return x.ToString();
        }

        public static string W()
        {
            return "</body>\n</html>";
        }

        /// <summary>
        /// Builds one fieldcontain block for a form field. It uses a select when options is
        /// non-empty, a textarea when the type is multiline or multi-line, and an input otherwise.
        /// Null type, value and description become empty strings.
        /// </summary>
        public static string H(string name, string id, string type, string value, string description, LVE options)
        {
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
            LtX x = new LtX();
            x.XS("    <div data-role=\"fieldcontain\">\n");
            x.XS("      <label for=\"").XS(id).XS("\">").XS(LsL.D(name)).XS(":</label>\n");
            // A non-empty options list always gives a select. The password and multiline handling
            // is then skipped.
            if (options != null && options.Q() > 0)
            {
                x.XS("    <select name=\"").XS(name).XS("\" id=\"").XS(id).XS("\">\n");
                for (int i = 0; i < options.Q(); i++)
                {
                    x.XS("      <option value=\"").XS(options.I(i)).XS("\"");
                    // Marks the option equal to value as selected. The comparison is exact, so
                    // repeated options can all be marked.
                    if (value.Equals(options.I(i)))
                    {
                        x.XS(" selected=\"true\"");
                    }
                    x.XS(">").XS(LsL.D((string)options.I(i))).XS("</option>\n");
                }
                x.XS("    </select>\n");
            }
            else
            {
                // A name containing "password" in any case forces the type to password, overriding
                // the type given. For example, name "UserPassword" with type "multiline" gives a
                // password input, not a textarea.
                if (name.ToLower().IndexOf("password") >= 0)
                {
                    type = "password";
                }
                if (type.ToLower().Equals("multiline") || type.ToLower().Equals("multi-line"))
                {
                    x.XS("      <textarea cols=\"40\" rows=\"8\" name=\"").XS(name);
                    x.XS("\" id=\"").XS(id).XS("\">");
                    x.XS(value);
                    x.XS("</textarea>\n");
                }
                else
                {
                    x.XS("<input type=\"").XS(type);
                    x.XS("\" name=\"").XS(name);
                    x.XS("\" id=\"").XS(id);
                    x.XS("\" value=\"").XS(value).XS("\" />\n");
                }
            }
            x.XS("<p>").XS(LsL.D(description)).XS("</p>\n");
            x.XS("    </div>\n");
            return x.ToString();
        }

        /// <summary>
        /// Encodes the pending output with LXL.V. When context.r exists, it writes the bytes and
        /// calls Ej; in every case it then starts a new buffer, so text is discarded when there is
        /// no response. Any failure, including one during encoding, is rethrown as an LUV with the
        /// text from LXR.g appended.
        /// </summary>
        private void FlushOutput(LqU context)
        {
            try
            {
                byte[] bytes = LXL.V(this.output.ToString());
                if (context.r != null)
                {
                    context.r.EC(bytes);
                    context.r.Ej();
                }
                this.output = new LtX();
            }
            catch (System.Exception e)
            {
                throw new LUV("rsb:iphone_repsonse", "Unable to write Phone HTML to the response.The write failed because of the following error." + LXR.g(e));
            }
        }

        /// <summary>
        /// Always escapes and uses an empty default, so an item without the attribute gives an
        /// empty string.
        /// </summary>
        private static string EscapedText(LVE values)
        {
            return JoinValues(values, "", true);
        }

        /// <summary>
        /// Like EscapedText, except the caller chooses whether the values go through LsL.D.
        /// </summary>
        private static string ValueText(LVE values, bool escape)
        {
            return JoinValues(values, "", escape);
        }

        /// <summary>
        /// Returns defaultText when values is null or holds no entries. A single value is returned
        /// on its own. Several values are appended with &lt;br/&gt; between them, each passed
        /// through LsL.D when escape is true; for example ValueText of a and b gives a&lt;br/&gt;b.
        /// </summary>
        private static string JoinValues(LVE values, string defaultText, bool escape)
        {
            string text = defaultText;
            if (values != null)
            {
                if (values.Q() == 1)
                {
                    text = (escape ? LsL.D((string)values.g(0)) : ((string)values.g(0)));
                }
                else
                {
                    for (int i = 0; i < values.Q(); i++)
                    {
                        if (i != 0)
                        {
                            text += "<br/>";
                        }
                        text += (escape ? LsL.D((string)values.g(i)) : ((string)values.g(i)));
                    }
                }
            }
            return text;
        }
    }

    /// <summary>
    /// Construction throws LUt with the node's y, so any node using this keyword fails as soon as
    /// it is built.
    /// </summary>
    internal sealed class LEL : LRz, LRA, LRR
    {
        public LEL(LXX node)
            : base(node)
        {
            throw new LUt("deprecated", "The rsb:pipe keyword has been deprecated. Please change the script to use rsb:call.", y);
        }

        public override void Ed(LqU context)
        {
            // Gives the same message as the constructor, raised as an LUV.
            throw new LUV("deprecated", "The rsb:pipe keyword has been deprecated. Please change the script to use rsb:call.");
        }
    }

    /// <summary>
    /// Holds no attributes of its own. Every override asks context.c() for the current item at call
    /// time and forwards to it, so the target can change between two calls on the same instance.
    /// </summary>
    internal sealed class LEs : LUA
    {
        private string separator = "_";
        /// <summary>
        /// The only state used. All reads and writes go through its c() result.
        /// </summary>
        private LqU context = null;

        public LEs(LqU context)
        {
            this.context = context;
        }

        public override void wf(string name, string value)
        {
            LUA current = this.context.c();
            current.wf(name, value);
        }

        public override void EZ(LUA other)
        {
            LUA current = this.context.c();
            current.EZ(other);
        }

        public override void wB(string name, string value)
        {
            LUA current = this.context.c();
            current.wB(name, value);
        }

        public override void Xq(string name)
        {
            LUA current = this.context.c();
            current.Xq(name);
        }

        public override void EK()
        {
            LUA current = this.context.c();
            current.EK();
        }

        public override LUA wt(string name, bool flag)
        {
            LUA current = this.context.c();
            return current.wt(name, flag);
        }

        public override void wr(LUA other, bool flag)
        {
            LUA current = this.context.c();
            current.wr(other, flag);
        }

        public override string wd(string name, bool flag)
        {
            LUA current = this.context.c();
            return current.wd(name, flag);
        }

        public override string iC(string name, bool flag, int index)
        {
            LUA current = this.context.c();
            return current.iC(name, flag, index);
        }

        public override int wn(string name, bool flag)
        {
            LUA current = this.context.c();
            return current.wn(name, flag);
        }

        public override LVE wp(string name, bool flag)
        {
            LUA current = this.context.c();
            return current.wp(name, flag);
        }

        public override string wS(string name, bool flag)
        {
            LUA current = this.context.c();
            return current.wS(name, flag);
        }

        public override LVE Et()
        {
            LUA current = this.context.c();
            return current.Et();
        }

        public override string Xj(string name)
        {
            LUA current = this.context.c();
            return current.Xj(name);
        }

        public override LVG EB()
        {
            LUA current = this.context.c();
            return current.EB();
        }

        public override LVE wv(string name, bool flag)
        {
            LUA current = this.context.c();
            return current.wv(name, flag);
        }

        public override void wa(string name, string value)
        {
            LUA current = this.context.c();
            current.wa(name, value);
        }

        public override bool wC(string name, string value)
        {
            LUA current = this.context.c();
            return current.wC(name, value);
        }

        public override void wm(string name, string value)
        {
            LUA current = this.context.c();
            current.wm(name, value);
        }

        public override void wG(string name, string value)
        {
            LUA current = this.context.c();
            current.wG(name, value);
        }

        public override void wG(string name, LVE values)
        {
            LUA current = this.context.c();
            current.wG(name, values);
        }

        public override void Xi(LVE values)
        {
            LUA current = this.context.c();
            current.Xi(values);
        }
    }

    /// <summary>
    /// Print keyword. The content is the node's text plus anything added through F. Ed writes it to
    /// context.s() and, when printtofeed is set, also to context.r.
    /// </summary>
    internal sealed class LER : LRA
    {
        private LCR expression;
        private LXX node;
        private LtX text = new LtX();

        /// <summary>
        /// Set by literal="true". O then returns the raw text and never builds an expression.
        /// </summary>
        internal bool L = false;
        /// <summary>
        /// Set by printtofeed="true". Ed then also copies the output to context.r.
        /// </summary>
        internal bool E = false;

        public LER(LXX node)
        {
            this.node = node;
            // Starts with the node's own text. F can append more before the first evaluation.
            this.text.XS(this.node.j);
            LVX attributes = this.node.h.e();
            while (attributes.Em())
            {
                LXD attribute = (LXD)attributes.EC();
                string name = attribute.M();
                string value = attribute.g();
                // Only printtofeed and literal are accepted, and only the value true (in any case)
                // sets a flag. Any other name throws LUt. A known name with another value, such as
                // literal="false", also falls through to the throw.
                if (LtV.oX(name, "printtofeed") && value.ToLower().Equals("true"))
                {
                    this.E = true;
                }
                else if (LtV.oX(name, "literal") && value.ToLower().Equals("true"))
                {
                    this.L = true;
                }
                else
                {
                    throw new LUt("rsb:print", "Unknown attribute \"" + name + "\".", this.node);
                }
            }
        }

        /// <summary>
        /// Appends to the text. O keeps the parsed expression after its first use, so text added
        /// after the first non-literal evaluation is not seen.
        /// </summary>
        internal void F(string value)
        {
            this.text.XS(value);
        }

        public void Ed(LqU context)
        {
            context.M();
            context.jR(this.node.r);
            try
            {
                // LBX.Q chooses the encoder in y: LXL.c when true, LXL.V otherwise.
                byte[] bytes = y(context, LBX.Q);
                LRB stream = context.s();
                if (stream != null)
                {
                    stream.EC(bytes);
                }
                // The same bytes go to context.r. There is no Ej call here, unlike the flushes in
                // LEY and LEU.
                if (this.E && context.r != null)
                {
                    context.r.EC(bytes);
                }
            }
            catch (System.Exception e)
            {
                // Any failure, including an evaluation error, is rethrown as LUt tied to this
                // node.
                throw new LUt("rsb:print", LXR.g(e), this.node);
            }
        }

        internal byte[] y(LqU context, bool flag)
        {
            byte[] bytes;
            if (flag)
            {
                bytes = LXL.c(O(context));
            }
            else
            {
                bytes = LXL.V(O(context));
            }
            return bytes;
        }

        /// <summary>
        /// Literal mode returns the text as is. Otherwise the text is parsed into an LCR once, with
        /// false as the third argument, and reused on later calls.
        /// </summary>
        internal string O(LqU context)
        {
            string result = "";
            if (this.L)
            {
                result = this.text.ToString();
            }
            else
            {
                if (this.expression == null)
                {
                    this.expression = new LCR(this.text.ToString(), this.node, false);
                }
                result = this.expression.O(context);
            }
            return result;
        }
    }

    /// <summary>
    /// Feed handler that leaves all rendering to an LsB formatter. Et writes the jG header, jY
    /// writes each item's Eo text and EK writes the lm footer. Each piece is flushed at once, and a
    /// null or empty piece writes nothing.
    /// </summary>
    internal sealed class LEU : LRU, LRR
    {
        private LsB formatter = null;
        private LtX buffer = new LtX();

        public LEU(LsB formatter)
        {
            this.formatter = formatter;
        }

        public void jY(LqU context, LUA item)
        {
            // Each item gets a new Lqt wrapper with P(false) before it is formatted.
            Lqt wrapper = new Lqt(item);
            wrapper.P(false);
            string formatted = this.formatter.Eo(wrapper);
            if (formatted != null && !formatted.Equals(""))
            {
                this.buffer.XS(formatted);
                Flush(context);
            }
        }

        public void EK(LqU context)
        {
            string footer = this.formatter.lm();
            if (footer != null && !footer.Equals(""))
            {
                this.buffer.XS(footer);
                Flush(context);
            }
        }

        /// <summary>
        /// Same pattern as LEY's flush. Without context.r the buffer is dropped, and failures
        /// become LUV.
        /// </summary>
        private void Flush(LqU context)
        {
            try
            {
                byte[] bytes = LXL.V(this.buffer.ToString());
                if (context.r != null)
                {
                    context.r.EC(bytes);
                    context.r.Ej();
                }
                this.buffer = new LtX();
            }
            catch (System.Exception e)
            {
                throw new LUV("rsb:repsonse", "Unable to write to the response.The write failed because of the following error." + LXR.g(e));
            }
        }

        /// <summary>
        /// Errors are not collected. The given LUV is thrown again to the caller.
        /// </summary>
        public void jh(LqU context, LUV error)
        {
            throw error;
        }

        public void Et(LqU context)
        {
            // The header is built from context.I() wrapped in Lqt, with null as the second
            // argument.
            string header = this.formatter.jG(new Lqt(context.I()), null);
            if (header != null && !header.Equals(""))
            {
                this.buffer.XS(header);
                Flush(context);
            }
        }
    }

    /// <summary>
    /// Push keyword. It hands one item to context.jM after optionally setting its title, its
    /// description and an evdefen marker. Title and description are restored afterwards.
    /// </summary>
    internal sealed class LEC : LRA
    {
        private LCR encodingExpr;
        private LCR descriptionExpr;
        private LCR itemExpr;
        /// <summary>
        /// Set again on every Ed and kept in the field, so it holds the last pushed item between
        /// runs.
        /// </summary>
        private LUA item;
        private LCR metaExpr;
        private LXX node;
        private LCR titleExpr;

        public LEC(LXX node)
        {
            this.node = node;
            LVX attributes = this.node.h.e();
            while (attributes.Em())
            {
                LXD attribute = (LXD)attributes.EC();
                string name = attribute.M();
                string value = attribute.g();
                // item and title must match exactly through LtV.oX. desc, meta and encod are
                // prefix matches on the lowercased name, so description, metadata and encoding
                // also match. Any other name throws LUt.
                if (LtV.oX(name, "item"))
                {
                    this.itemExpr = new LCR(value, this.node);
                    continue;
                }
                if (LtV.oX(name, "title"))
                {
                    this.titleExpr = new LCR(value, this.node);
                    continue;
                }
                if (name.ToLower().StartsWith("desc"))
                {
                    this.descriptionExpr = new LCR(value, this.node);
                    continue;
                }
                if (name.ToLower().StartsWith("meta"))
                {
                    this.metaExpr = new LCR(value, this.node);
                    continue;
                }
                if (name.ToLower().StartsWith("encod"))
                {
                    this.encodingExpr = new LCR(value, this.node);
                    continue;
                }
                throw new LUt("rsb:push", "Unknown attribute " + name + ".", this.node);
            }
        }

        public void Ed(LqU context)
        {
            context.M();
            context.jR(this.node.r);
            bool useEvdefen = false;
            string description = null;
            string title = null;
            LVE oldDescription = null;
            LVE oldTitle = null;
            // encoding="evdefen" (in any case) adds _evdefen_description=true to the item. Unlike
            // title and description, this marker is not removed in the finally block below.
            if (this.encodingExpr != null && this.encodingExpr.O(context).ToLower().Equals("evdefen"))
            {
                useEvdefen = true;
            }
            if (this.itemExpr != null)
            {
                // When item is given, its evaluated name is looked up with context.k, and a name
                // that finds nothing throws. Otherwise context.x() supplies the item.
                this.item = context.k(this.itemExpr.O(context));
                if (this.item == null)
                {
                    throw new LUt("rsb:push", "No such item " + this.itemExpr.O(context), this.node);
                }
            }
            else
            {
                this.item = context.x();
            }
            if (this.titleExpr != null)
            {
                title = this.titleExpr.O(context);
            }
            // With no description attribute, the child nodes run with context's stream swapped for
            // a buffer. Their output becomes the description and is also copied to the previous
            // stream when one exists.
            if (this.descriptionExpr == null)
            {
                LRB previousStream = null;
                try
                {
                    Ltf buffer = new Ltf();
                    // Saves the current stream, so the finally block can restore it even if a
                    // child throws.
                    previousStream = context.qa();
                    context.je(buffer);
                    LVE children = this.node.Xi();
                    LVX childEnumerator = children.e();
                    while (childEnumerator.Em())
                    {
                        LXX child = (LXX)childEnumerator.EC();
                        // Children whose p is null are skipped.
                        LRA handler = (LRA)child.p;
                        if (handler != null)
                        {
                            handler.Ed(context);
                        }
                    }
                    byte[] bytes = buffer.y();
                    if (bytes.Length > 0)
                    {
                        if (previousStream != null)
                        {
                            previousStream.EC(bytes);
                        }
                        description = LXL.A(bytes);
                    }
                }
                catch (System.IO.IOException)
                {
                    throw new LUt("rsb:push", "Unable to write to the template stream.", this.node);
                }
                finally
                {
                    context.je(previousStream);
                    // Output that decodes to an empty string counts as no description, so the
                    // item's existing rss:description is left as it was.
                    if (description != null && description.Equals(""))
                    {
                        description = null;
                    }
                }
            }
            else
            {
                description = this.descriptionExpr.O(context);
            }
            // Reads the old values with wp(..., false) before overwriting them, so the finally
            // block can put them back.
            if (description != null)
            {
                oldDescription = this.item.wp("rss:description", false);
                this.item.wG("rss:description", description);
            }
            if (title != null)
            {
                oldTitle = this.item.wp("rss:title", false);
                this.item.wG("rss:title", title);
            }
            if (useEvdefen)
            {
                this.item.wG("_evdefen_description", "true");
            }
            LUA meta = null;
            if (this.metaExpr != null)
            {
                meta = context.k(this.metaExpr.O(context));
            }
            // A meta item that is found is passed to context.jD before jM and undone by qK
            // afterwards. A meta name that resolves to nothing is ignored without an error.
            if (meta != null)
            {
                context.jD(meta);
            }
            try
            {
                // The finally block restores the old title and description even if jM throws. The
                // item's values therefore change only for the duration of the push.
                context.jM(this.item);
            }
            finally
            {
                if (description != null)
                {
                    this.item.wG("rss:description", oldDescription);
                }
                if (title != null)
                {
                    this.item.wG("rss:title", oldTitle);
                }
                if (meta != null)
                {
                    context.qK();
                }
            }
        }
    }

    /// <summary>
    /// Render keyword. It runs another script as a template in a child context, rejects templates
    /// that are already running, and either streams the output or buffers it. Errors go through the
    /// catch children, then the finally child runs, and any pending error is thrown last.
    /// </summary>
    internal sealed class LEq : LRA, LRO, LRR
    {
        private LXX node;
        private LCR inputExpr;
        private LCR outputExpr;
        private LCR templateExpr = null;
        private LCR targetExpr = null;
        /// <summary>
        /// The single rsb:finally child. Em throws if a second one is added.
        /// </summary>
        internal LCX bos = null;
        /// <summary>
        /// Catch handlers in the order Em added them. HandleError tries them in that order.
        /// </summary>
        private LVE catchHandlers = new LVE();
        private string configurationError = null;
        /// <summary>
        /// Set by HandleError and thrown at the end of Ed, after bos has run. It is cleared before
        /// the throw, so a later Ed starts with no pending error.
        /// </summary>
        private LUV pendingError = null;
        /// <summary>
        /// Filled through LsL.Q on every Ed. It is merged into the child's _input first, ahead of
        /// any named input items.
        /// </summary>
        private LUA inputItem = new LUA("rsb:render input item");
        private string onError = null;
        /// <summary>
        /// LsL.Q fills this array. Only element 0, the template path, is read.
        /// </summary>
        private string[] templateParts = new string[2];

        public LEq(LXX node)
        {
            this.node = node;
            this.catchHandlers = new LVE();
            LVX attributes = this.node.h.e();
            while (attributes.Em())
            {
                LXD attribute = (LXD)attributes.EC();
                string name = attribute.M();
                string value = attribute.g();
                // template is a prefix match. in/input, out/output, to and onerror must match
                // exactly. Anything else throws, and a missing template throws after the loop.
                if (name.ToLower().StartsWith("template"))
                {
                    this.templateExpr = new LCR(value, this.node);
                    continue;
                }
                if (LtV.oX(name, "in") || LtV.oX(name, "input"))
                {
                    this.inputExpr = new LCR(value, this.node);
                    continue;
                }
                if (LtV.oX(name, "out") || LtV.oX(name, "output"))
                {
                    this.outputExpr = new LCR(value, this.node);
                    continue;
                }
                if (LtV.oX(name, "to"))
                {
                    this.targetExpr = new LCR(value, this.node);
                    continue;
                }
                if (LtV.oX(name, "onerror"))
                {
                    this.onError = value;
                    continue;
                }
                throw new LUt("rsb:render", "Unknown keyword parameter " + name + ".", this.node);
            }
            if (this.templateExpr == null)
            {
                throw new LUt("rsb:render", "The parameter template must be specified.", this.node);
            }
            if (this.configurationError != null)
            {
                throw new LUt("rsb:render", this.configurationError, this.node);
            }
        }

        public void Ed(LqU context)
        {
            context.M();
            context.jR(this.node.r);
            LqU caller = context;
            LqU child = null;
            Ltf buffer = null;
            LsL.Q(this.templateExpr.O(context), this.inputItem, this.templateParts);
            string basePath = (string)context.F.s();
            // The path is resolved against the first entry of context.F. x() runs before the path
            // of script.y is read.
            LCD script = new LCD(LsL.I(context, basePath, this.templateParts[0]), basePath);
            script.x();
            // The template's normalised path is compared with every script in context.n.L. A
            // match, such as a template rendering itself, throws before anything runs.
            string scriptPath = LsL.jR(LsL.x(script.y.M()));
            for (int i = 0; i < context.n.L.D(); i++)
            {
                LUL running = (LUL)context.n.L.s(i);
                string runningPath = LsL.jR(LsL.x(running.M()));
                if (runningPath.Equals(scriptPath))
                {
                    throw new LUt("rsb:render", "Unable to render template because scripts circular references.", this.node);
                }
            }
            // Pushed onto context.n.L for the run and popped by O() in the finally block, so
            // nested renders see it in the check above.
            context.n.L.O(script.y);
            // Output goes to a private buffer when to is set or onerror is clear; otherwise the
            // child writes straight to the caller's stream. Buffered bytes are used only after the
            // template succeeds, so a failing template leaves no partial output.
            if (this.targetExpr != null || (this.onError != null && LtV.oX(this.onError, "clear")))
            {
                buffer = new Ltf();
                child = context.iG(this, null, buffer);
            }
            else
            {
                child = context.iG(this, null, caller.qa());
            }
            // The child shares n and bni with the caller.
            child.n = caller.n;
            child.bni = caller.bni;
            LUA childInput = child.R("_input");
            childInput.EZ(this.inputItem);
            if (this.inputExpr != null)
            {
                // The evaluated list is lowercased and passed to LsL.z. Each resulting name must
                // resolve through context.k, and the items are merged in the order listed.
                LVE names = LsL.z(this.inputExpr.O(context).ToLower(), null);
                for (int i = 0; i < names.Q(); i++)
                {
                    LUA source = context.k((string)names.g(i));
                    if (source == null)
                    {
                        throw new LUt("rsb:render", "Item " + ((string)names.g(i)) + " used as an input item does not exist.", this.node);
                    }
                    childInput.EZ(source);
                }
            }
            if (this.outputExpr != null)
            {
                // Each output name is fetched through caller.g and added to child.X under its blt
                // key.
                LVE names = LsL.z(this.outputExpr.O(context).ToLower(), null);
                for (int i = 0; i < names.Q(); i++)
                {
                    LUA outputItem = caller.g((string)names.g(i));
                    child.X.A(outputItem.blt, outputItem);
                }
            }
            try
            {
                script.W(child);
                if (buffer != null)
                {
                    byte[] bytes = buffer.y();
                    try
                    {
                        // Buffered bytes are written to the caller's stream when there is no to,
                        // or into an attribute named by to. Empty output writes nothing.
                        if (bytes != null && bytes.Length > 0)
                        {
                            if (this.targetExpr == null)
                            {
                                caller.qa().EC(bytes);
                            }
                            else
                            {
                                // A to value with a dot, such as out.body, sets attribute body on
                                // caller item out. With no dot, or a dot at the start, the whole
                                // string names an attribute on caller.x().
                                string target = this.targetExpr.O(context);
                                int dotIndex = target.IndexOf('.');
                                LUA targetItem = null;
                                if (dotIndex > 0)
                                {
                                    targetItem = caller.R(LtV.I(target, 0, dotIndex));
                                    target = LtV.oE(target, dotIndex + 1);
                                }
                                else
                                {
                                    targetItem = caller.x();
                                }
                                targetItem.wG(target, LXL.b(bytes));
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw new LUt("rsb:render", LXR.g(e), this.node);
                    }
                }
            }
            catch (LUD)
            {
            }
            catch (LUV error)
            {
                // LUV errors go to HandleError. An LUD, caught just above, ends the render with no
                // error.
                HandleError(context, error);
            }
            finally
            {
                // Always pops the template, then runs bos, then throws any pending error. If bos
                // throws while an error is pending, the pending error is the one that escapes.
                context.n.L.O();
                try
                {
                    if (this.bos != null)
                    {
                        this.bos.Ed(context);
                    }
                }
                finally
                {
                    if (this.pendingError != null)
                    {
                        LUV error = this.pendingError;
                        this.pendingError = null;
                        throw error;
                    }
                }
            }
        }

        /// <summary>
        /// Handlers run in order: each receives the error through R and is executed, and the first
        /// whose Ew returns true stops the loop. If none claims it, the original error becomes
        /// pending. If a handler throws an LUV, that error becomes pending instead.
        /// </summary>
        private void HandleError(LqU context, LUV error)
        {
            bool handled = false;
            try
            {
                for (int i = 0; i < this.catchHandlers.Q(); i++)
                {
                    LUY handler = (LUY)this.catchHandlers.g(i);
                    handler.R(error);
                    handler.Ed(context);
                    if (handled = handler.Ew())
                    {
                        break;
                    }
                }
            }
            catch (LUV handlerError)
            {
                this.pendingError = handlerError;
                handled = true;
            }
            if (!handled)
            {
                this.pendingError = error;
            }
        }

        /// <summary>
        /// Called for each child node. Catch handlers are added to the list and a single finally is
        /// stored, each moved through node.P. Any other child sets configurationError.
        /// </summary>
        public void Em(LXX child)
        {
            if (child.p is LUY)
            {
                this.node.P(child);
                this.catchHandlers.x(child.p);
            }
            else if (child.p is LCX)
            {
                if (this.bos == null)
                {
                    this.bos = (LCX)child.p;
                }
                else
                {
                    throw new LUt("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.node);
                }
                this.node.P(child);
            }
            else
            {
                this.configurationError = "Only rsb:catch or rsb:finally may be used within rsb:render.";
            }
        }

        /// <summary>
        /// Items pushed to this node are ignored.
        /// </summary>
        public void jY(LqU context, LUA item)
        {
        }
    }
}
