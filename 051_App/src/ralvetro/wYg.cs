/*
 * Renders a result set as a jQuery Mobile HTML page and streams it to the response. xk writes the
 * head and opens a list page, IT adds one list entry per item and builds a separate item page for
 * it, Ny collects error blocks, and xg closes the list and appends the errors, all item pages and
 * the footer. Flush writes out only page, starting a fresh buffer after xk, each IT and xg, while
 * itemPages and errors grow until xg. xk must run first and xg last.
 */
using ralvetro;
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Security.Cryptography;

namespace ralvetro
{
	internal sealed class wYg : wTY , fce
	{
        /// <summary>
        /// page holds only text not yet written, since Flush replaces it after each write.
        /// </summary>
        private mXR page = new mXR();
         private mXR itemPages = new mXR();
         private mXR errors = new mXR();
         private waI input = null;
         private wjk operation = null;
         /// <summary>
         /// Counter for item page ids; starting at 1 gives item1, item2 and so on, used both as the
         /// list link target and the page id.
         /// </summary>
         private int itemCount = 1;
         private bool excludeNonRss = false;
#region  Protected Internal Methods


        public  void xk( wjB response )
        {
            // excludeNonRss is only ever switched on by this check, never back off.
            if (wBR.X("ex_non_rss", response.gck))
            {
                excludeNonRss = true;
            }
            // input is set from response.X() only when not already assigned.
            if (this.input == null)
            {
                this.input = response.X();
            }

            string pageTitle = "";
            // When response.gck.w.C() is above 0 its entry supplies the operation; otherwise the
            // operation is looked up by the _opname input value, which also serves as the fallback
            // title.
            if (response.gck.w.C() > 0)
            {
                wzw oRes = (wzw)response.gck.w.O();
                if (oRes != null)
                {
                    this.operation = oRes.S();
                }
            }
            else
            {
                pageTitle = this.input.Nm("_opname", false);
                if (pageTitle != null)
                {
                    this.operation = (wjk)response.gck.H.K(pageTitle);
                }
            }

            // The operation's m replaces the title when wBR.i does not reject it.
            if (this.operation != null && !wBR.i(this.operation.m))
            {
                pageTitle = this.operation.m;
            }
            this.page.fV(K(pageTitle));

            this.page.fV("<div data-role=\"page\" id=\"items\">\n  <div data-role=\"header\">\n");
            this.page.fV("    <h1>").fV(wBR.W(pageTitle)).fV("</h1>\n");
            this.page.fV("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");

            this.Flush(response);
        }


        public  void IT( wjB response , waI elem )
        {
            string itemPage = "item";
            // Post-increment: the first item gets number 1 and the counter moves to 2.
            int itemPageNum = this.itemCount++;
            itemPage = itemPage + itemPageNum;

            // A missing rss:title gives Untitled plus the page id, for example Untitled item1.
            string title = FormatValues( elem.Nf( "rss:title" , true ) , "Untitled " + itemPage , true );

            this.page.fV("      <li>\n");
            string linkUrl = FormatValues( elem.Nf( "rsb:infourl" , true )  );
            if (!wBR.i(linkUrl))
            {
                this.page.fV("        <h3 class=\"ui-li-heading\"><a href=\"").fV(linkUrl).fV("\" rel=\"external\">").fV(title).fV("");
            }
            this.page.fV("        <h3 class=\"ui-li-heading\"><a href=\"#").fV(itemPage).fV("\">").fV(title).fV("");
            string desc = FormatValues( elem.Nf( "phone:shortdesc" , true ) );
            if (!wBR.i(desc))
            {
                this.page.fV("        <p class=\"ui-li-desc\">").fV(desc).fV("</p>\n");
            }
            this.page.fV("      </li>\n");

            // The list entry is flushed at once; the detail page is only kept in itemPages and
            // written by xg.
            this.Flush(response);

            this.itemPages.fV("<div data-role=\"page\" id=\"" + itemPage + "\">\n");
            this.itemPages.fV("  <div data-role=\"header\">\n");
            this.itemPages.fV("    <h1>" + title + "</h1>\n");
            this.itemPages.fV("  </div>\n  <div data-role=\"content\">\n");
            // The item's variables are sorted before rendering, so field order is the same for
            // every item.
            wzz vars = elem.Nr(null, false);
            if (vars.U() > 0)
            {
                vars.Sort();
            }
            mXR sbs = new mXR();
            for (int i = 0; i < vars.U(); i++)
            {
                string varObj = (string)vars.i(i);
                wBa cfg = wBR.NZ( varObj );
                // Variables for which wBR.NZ returns null are skipped, as are those whose cfg.j
                // equals rss while excludeNonRss is on.
                if ((cfg == null) || ((cfg.j != null) && cfg.j.Equals("rss") && excludeNonRss))
                {
                    continue;
                }
                mXR sb = sbs;

                // rss:title and rss:description go straight into itemPages and the rest into sbs,
                // which is appended afterwards, so these two come before all other fields.
                if (cfg.y.Equals("rss:title") || cfg.y.Equals("rss:description"))
                {
                    sb = this.itemPages;
                }
                sb.fV("<h4>" + wBR.W(cfg.y) + "</h4>\n");
                // rss:description is inserted without wBR.W; every other field passes through it.
                string data = FormatValues(elem.Nf(varObj, true), !cfg.y.Equals("rss:description"));
                if (data.ToLower().StartsWith("http://") || data.ToLower().StartsWith("https://"))
                {
                    sb.fV("<a href=\"" + data + "\" rel=\"external\">" + data + "</a>" );
                }
                else
                {
                    sb.fV( data + "\n" );
                }
            }
            this.itemPages.fV(sbs);
            this.itemPages.fV("  </div>\n</div>\n");
        }

        public  void xg( wjB response )
        {
            this.page.fV("    </ul>\n  </div>\n");
            // Error blocks appear inside the list page, after the list, only when any were
            // collected.
            if (this.errors.G() > 0)
            {
                this.page.fV(this.errors);
            }
            this.page.fV("</div>\n");
            this.page.fV(this.itemPages);
            this.page.fV(n());

            this.Flush( response );
        }

        // collect error messages so they can be displayed on the page

        public  void Ny( wjB response , Ucw exception)
        {
            // Each error adds a block with the code from exception.J() and the text from
            // exception.q(), a null message being shown as empty.
            this.errors.fV("<div data-role=\"content\" data-theme=\"e\">\n");
            this.errors.fV("<h3>Error Code</h3>\n");
            this.errors.fV("<p>").fV( wBR.W(exception.J() )).fV("</p>\n");
            this.errors.fV("<h3>Error Description</h3>\n");
            string msg = exception.q();
            if (msg == null) msg = "";
            this.errors.fV("<p>").fV( wBR.W(msg) ).fV("</p>\n");
            this.errors.fV("</div>\n");
        }

        /// <summary>
        /// When b.u is null nothing is written, but page is still replaced, so that text is
        /// dropped. Any exception during the write is rethrown as Ucw with the rsb:iphone_repsonse
        /// code.
        /// </summary>
        private void Flush( wjB b)
        {
            try
            {

                byte[] data = waD.v( this.page.ToString() );
                if( b.u != null )
                {
                    b.u.my( data ) ;
                    b.u.rT() ;
                }

                this.page = new mXR();
            }
            catch (System.Exception e)
            {
                throw new Ucw("rsb:iphone_repsonse", "Unable to write Phone HTML to the response." + "The write failed because of the following error." + wgg.U(e));
            }
        }

          public static string n()
        {
            string footer = "</body>\n</html>";
            return footer;
        }

       
        private static string FormatValues( wzz wg )
        {
            string str = FormatValues( wg , "" , true);
            return str;
        }

        private static string FormatValues( wzz wg , bool grl)
        {
            string str = FormatValues( wg , "" , grl );
            return str;
        }

        /// <summary>
        /// A null or empty list returns str; a single value is returned alone and several are
        /// joined with &lt;br/&gt;. grl decides whether each value passes through wBR.W.
        /// </summary>
        private static string FormatValues( wzz wg , string str , bool grl )
        {
            string trs = str;
            if (wg != null)
            {
                if( wg.U() == 1)
                {
                    trs = grl ? wBR.W( (string)wg.i( 0 ) ) : (string)wg.i( 0 );
                }
                else
                {
                    for( int i=0 ; i<wg.U() ; i++)
                    {
                        if( i > 0 ) trs += "<br/>";
                        trs += grl ? wBR.W( (string)wg.i( i ) ) : (string)wg.i( i );
                    }
                }
            }
            string teh = trs;
            return teh;
        }

		/// <summary>
		/// Builds the document head that loads jQuery and jQuery Mobile and turns off Ajax form
		/// handling on mobileinit; hp becomes the title after wBR.W.
		/// </summary>
		public static string K(string hp)
        {
            mXR bfb = new mXR();
            bfb.fV("<!DOCTYPE html>\n<html>\n  <head>\n");
            bfb.fV("    <title>").fV(wBR.W(hp)).fV("</title>\n");
            bfb.fV("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
            bfb.fV("    <script language=javascript>\n      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n    </script>\n");
            bfb.fV("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n  </head>\n<body>\n");
            string hk = bfb.ToString();
            return hk;
        }

        /// <summary>
        /// Builds one form field: a select when options has entries, marking the option equal to
        /// value as selected, else a textarea for multiline or multi-line types and an input
        /// otherwise. Null type, value and desc are treated as empty.
        /// </summary>
        public static string G(string axa, string id, string type, string value, string desc, wzz options)
        {
            if (type == null) type = "";
            if (value == null) value = "";
            if (desc == null) desc = "";
            mXR bfb = new mXR();
            bfb.fV("    <div data-role=\"fieldcontain\">\n");
            bfb.fV("      <label for=\"" + wBR.W(id) + "\">").fV(wBR.W(axa)).fV(":</label>\n");
            if ((options != null) && (options.U() > 0))
            {
                bfb.fV("    <select name=\"" + wBR.W(axa) + "\" id=\"" + wBR.W(id) + "\">\n");
                for (int i = 0; i < options.U(); i++)
                {
                    bfb.fV("      <option value=\"" + wBR.W((string)options.X(i)) + "\"");
                    if(value.Equals( options.X(i) ))
                    {
                        bfb.fV(" selected=\"true\"");
                    }
                    bfb.fV(">").fV(wBR.W((string)options.X(i))).fV("</option>\n");
                }
                bfb.fV("    </select>\n");
            }
            else
            {
                // Any label containing password, in any letter case, forces a password input and
                // overrides type.
                if (axa.ToLower().IndexOf("password") >= 0)
                {
                    type = "password";
                }
                if (type.ToLower().Equals("multiline") || type.ToLower().Equals("multi-line"))
                {
                    bfb.fV("      <textarea cols=\"40\" rows=\"8\" name=\"" + wBR.W(axa) + "\" id=\"" + wBR.W(id) + "\">");
                    bfb.fV(wBR.W(value));
                    bfb.fV("</textarea>\n");
                }
                else
                {
                    bfb.fV("<input type=\"" + wBR.W(type) + "\" name=\"" + wBR.W(axa) + "\" id=\"" + wBR.W(id) + "\" value=\"" + wBR.W(value) + "\" />\n");
                }
            }
            bfb.fV("<p>").fV(wBR.W(desc)).fV("</p>\n");
            bfb.fV("    </div>\n");
            string hk = bfb.ToString();
            return hk;
        }


#endregion  
    }
}
