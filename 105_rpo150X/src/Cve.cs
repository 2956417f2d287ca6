/*
 * Builds a jQuery Mobile HTML page for a list of items and streams it to btj. DF writes the
 * document head and opens the list, titled from the current operation. Un adds one list entry per
 * item and flushes it at once, while that item's detail page is held in detailPages. Um collects
 * error blocks, and DY closes the list and then appends the errors, all detail pages and the
 * closing tags. The static k overloads and P supply the page head, a single form field and the
 * page tail.
 */
using System;
using System.Web;

namespace rpo150X
{
	/// <summary>
	/// This class implements the rsb:iphone method.
	/// </summary>
	internal sealed class Cve: Cqa , CqS
	{
		private CMH page=new CMH();
		private CMH detailPages=new CMH();
		private CMH errors=new CMH();
		private Col  inputItem=null;
		private Caq operation=null;
		private int itemCounter=1;
		private bool excludeNonRss=false;
				
		#region CqS Members

		public void DF(Caa context)
		{
			// The ex_non_rss flag is read from context.bte on every DF call and, once set, stays
			// set for this instance.
			if (Ceq.S("ex_non_rss", context.bte))
				excludeNonRss=true;

			if (inputItem==null)
				inputItem=context.h();
			
			String title="";
			// When frames are on the stack, the operation comes from the top frame. Otherwise it
			// is looked up in context.bte.a by the _opname value of the input item.
			if (context.bte.d.u() > 0)
			{
				Coq frame=(Coq)context.bte.d.k();
				if (frame!=null)
					operation=frame.c();
			}
			else
			{
				title=inputItem.Uo("_opname", false);
				if (title!=null)
					operation=(Caq)context.bte.a.a(title);
			}

			if (operation!=null && !Ceq.a(operation.m))
				title=operation.m;
			page.Tb(Cve.k(title));
			page.Tb("<div data-role=\"page\" id=\"items\">\n  <div data-role=\"header\">\n");
			page.Tb("    <h1>").Tb(Ceq.y(title)).Tb("</h1>\n");
			page.Tb("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");
			Flush(context);
		}
		public void Un(Caa context,  Col item)
		{
			// Anchors count from item1 and link each list entry to its detail page. The counter
			// belongs to the instance, so ids stay unique within one page.
			String anchor="item"+(itemCounter++);
			String title=JoinValues(item.UL("rss:title", true), "Untitled "+anchor, true);
			page.Tb("      <li>\n");
			String infoUrl=JoinValues(item.UL("rsb:infourl", true));
			if (!Ceq.a(infoUrl) && IsLinkable(infoUrl))
			{
				page.Tb("        <h3 class=\"ui-li-heading\"><a href=\"").Tb(infoUrl).Tb("\" rel=\"external\">").Tb(title).Tb("");
			}
			page.Tb("        <h3 class=\"ui-li-heading\"><a href=\"#").Tb(anchor).Tb("\">").Tb(title).Tb("");
			String shortDesc=JoinValues(item.UL("phone:shortdesc", true));
			if (!Ceq.a(shortDesc))
			{
				page.Tb("        <p class=\"ui-li-desc\">").Tb(shortDesc).Tb("</p>\n");
			}
			page.Tb("      </li>\n");
			Flush(context);
			
			detailPages.Tb("<div data-role=\"page\" id=\"").Tb(anchor).Tb("\">\n");
			detailPages.Tb("  <div data-role=\"header\">\n");
			detailPages.Tb("    <h1>").Tb(title).Tb("</h1>\n");
			detailPages.Tb("  </div>\n  <div data-role=\"content\">\n");
			// Names are sorted so detail fields appear alphabetically. Names for which Ceq.HE
			// returns null are skipped, as are those whose h is rss while excludeNonRss is set.
			CHM names=item.UC(null, false);
			if (names.N() > 0)
				names.Sort();
			CMH otherFields=new CMH();
			int index=0;
			while(index < names.N())
			{
				String name=(String)names.M(index);
				CeS element=Ceq.HE(name);
				if (element==null || (element.h!=null && element.h.Equals("rss") && excludeNonRss))
					{ index++; continue; }

				// rss:title and rss:description go straight into detailPages, while other fields
				// gather in otherFields, which is appended after them, so those two lead the
				// detail page.
				CMH target=otherFields;
				if (element.T.Equals("rss:title") || element.T.Equals("rss:description"))
					target=detailPages;
				target.Tb("<h4>").Tb(element.T).Tb("</h4>\n");
				// Descriptions are joined without escaping, so their markup is kept; every other
				// value is HTML-escaped through Ceq.y.
				String value=JoinValues(item.UL(name, true), !element.T.Equals("rss:description"));
				if (value.ToLower().StartsWith("http://") || value.ToLower().StartsWith("https://"))
					target.Tb("<a href=\"").Tb(value).Tb("\" rel=\"external\">").Tb(value).Tb("</a>");
				else
					target.Tb(value).Tb("\n");
				index++;
			}
			detailPages.Tb(otherFields);
			detailPages.Tb("  </div>\n</div>\n");
		}
		public void DY(Caa context)
		{
			page.Tb("    </ul>\n  </div>\n");
			if (errors.N() > 0)
				page.Tb(errors);
			page.Tb("</div>\n");
			page.Tb(detailPages);
			page.Tb(Cve.P());
			Flush(context);
		}
		public void Um(Caa context,  CoT error)
		{
			errors.Tb("<div data-role=\"content\" data-theme=\"e\">\n");
			errors.Tb("<h3>Error Code</h3>\n");
			errors.Tb("<p>").Tb(Ceq.y(error.a())).Tb("</p>\n");
			errors.Tb("<h3>Error Description</h3>\n");
			String message=error.M();
			if (message==null)message="";
			errors.Tb("<p>").Tb(Ceq.y(message)).Tb("</p>\n");
			errors.Tb("</div>\n");
		}
		#endregion
		
		#region Static Methods
		
		public static String k (String title)
		{
			CMH html=new CMH();
			html.Tb("<!DOCTYPE html>\n<html>\n  <head>\n");
			html.Tb("    <title>").Tb(Ceq.y(title)).Tb("</title>\n");
			html.Tb(	"    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n" + 
					"    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n" + 
					"    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
			html.Tb("    <script language=javascript>\n      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n    </script>\n");
			html.Tb("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n  </head>\n<body>\n");
			return html.ToString();
		}


		public static String P ()
		{
			return "</body>\n</html>";
		}

		public static String k (String name, String id, String type, String value, String help, CHM options)
		{
			if (type==null)type="";
			if (value==null)value="";
			if (help==null)help="";
			CMH html=new CMH();
			html.Tb("    <div data-role=\"fieldcontain\">\n");
			html.Tb("      <label for=\"").Tb(id).Tb("\">").Tb(Ceq.y(name)).Tb(":</label>\n");
			// A non-empty options list produces a select, marking the option equal to value as
			// selected. Otherwise a name containing password forces a password input, and
			// multiline or multi-line gives a textarea.
			if (options!=null && options.N() > 0)
			{
				html.Tb("    <select name=\"").Tb(name).Tb("\" id=\"").Tb(id).Tb("\">\n");
				int index=0;
				while(index < options.N())
				{
					html.Tb("      <option value=\"").Tb(options.d(index)).Tb("\"");
					if (value.Equals(options.d(index)))
						html.Tb(" selected=\"true\"");
					html.Tb(">").Tb(Ceq.y((String)options.d(index))).Tb("</option>\n");
					index++;
				}
				html.Tb("    </select>\n");
			}
			else
			{
				if (name.ToLower().IndexOf("password") >= 0)
					type="password";
				if (type.ToLower().Equals("multiline") || type.ToLower().Equals("multi-line"))
				{
					html.Tb("      <textarea cols=\"40\" rows=\"8\" name=\"").Tb(name);
					html.Tb("\" id=\"").Tb(id).Tb("\">");
					html.Tb(value);
					html.Tb("</textarea>\n");
				}
				else
				{
					html.Tb("<input type=\"").Tb(type);
					html.Tb("\" name=\"").Tb(name);
					html.Tb("\" id=\"").Tb(id);
					html.Tb("\" value=\"").Tb(value).Tb("\" />\n");
				}
			}
			html.Tb("<p>").Tb(Ceq.y(help)).Tb("</p>\n");
			html.Tb("    </div>\n");
			return html.ToString();
		}
		#endregion

		#region Utility Methods
		private void Flush (Caa context)
		{
			try
			{
				byte[] bytes=CTf.B(page.ToString());
				if (context.btj!=null)
				{
					context.btj.Gv(bytes);
					context.btj.DD();
				}
				// Only page is written and reset here; detailPages keeps growing until DY appends
				// it to page.
				page=new CMH();
			}	
			catch (Exception ex)
			{
				throw new CoT("rsb:iphone_repsonse", "Unable to write Phone HTML to the response."
				+ "The write failed because of the following error."+Cyk.u(ex));
			}
		}
		
		private static String JoinValues (CHM values)
		{
			return JoinValues(values, "", true);
		}

		private static bool IsLinkable (String url)
		{
			int colon=url.IndexOf(':');
			if (colon < 0)
				return true;
			int end=url.IndexOfAny(new char[] {'/', '?', '#'});
			if (end >= 0 && end < colon)
				return true;
			String scheme=url.Substring(0, colon).Trim().ToLower();
			return scheme.Equals("http") || scheme.Equals("https");
		}
	
		private static String JoinValues (CHM values, bool escape)
		{
			return JoinValues(values, "", escape);
		}
		private static String JoinValues (CHM values, String defaultValue, bool escape)
		{
			// A null or empty list gives defaultValue, and a single value replaces it. Several
			// values are appended with <br/> between them, so ["a","b"] with an empty default
			// yields a<br/>b.
			String result=defaultValue;
			if (values!=null)
			{
				if (values.N()==1)
					result=(escape) ? Ceq.y((String)values.M(0)) : (String)values.M(0);
				else
				{
					int index=0;
					while(index < values.N())
					{
						if (index!=0) result += "<br/>";
						result += (escape) ? Ceq.y((String)values.M(index)) : (String)values.M(index);
						index ++;
					}
				}
			}
			return result;
		}
		
		#endregion
	}
}
