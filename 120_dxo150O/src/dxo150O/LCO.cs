/*
 * Renders items as a jQuery Mobile HTML page that is streamed to the feed writer bkg. HG writes
 * the document head and opens the list, Kz adds a list entry per item and buffers its detail page,
 * vu buffers error blocks, and Ha closes the list before adding the errors, the detail pages and
 * the closing tags. Only the page buffer is flushed, and it is replaced after each flush; the
 * detail pages and the errors stay in memory until Ha.
 */
#region Imports

using dx150O;
using dtt150O;
using System;

#endregion

namespace dxo150O
{
internal sealed class LCO : LxW, LxN

{
	private LNm page = new LNm();
	private LNm detailPages = new LNm();
	private LNm errors = new LNm();
	private LVs inputItem = null;
	private LOC operation = null;
	private int itemCounter = 1;
	private bool excludeRss = false;

	public LCO()
	{
	}

	public void HG(LOW context)
	{
		string title;
		LVC script;

		if (LDC.s("ex_non_rss", context.I)) excludeRss = true;

		if (inputItem == null) inputItem = context.R();

		title = "";

		// With a running script, the title comes from that script's operation; otherwise the
		// item's _opname value names an operation in context.I.O. A non-empty bjm on the operation
		// then replaces the title.
		if (context.I.bex.b() > 0)
		{
			script = (LVC)context.I.bex.c();

			if (script != null) operation = script.R();
		}
		else
		{
			title = inputItem.vX("_opname", false);

			if (title != null)
				operation = (LOC)context.I.O.x(title);
		}

		if (operation != null && !LDC.P(operation.bjm))
		{
			title = operation.bjm;
		}

		page.nD(M(title));
		page.nD("<div data-role=\"page\" id=\"items\">\n");
		page.nD("  <div data-role=\"header\">\n");
		page.nD("    <h1>").nD(LDC.Q(title)).nD("</h1>\n");
		page.nD("  </div>\n");
		page.nD("  <div data-role=\"content\">\n");
		page.nD("    <ul data-role=\"listview\" data-filter=\"true\">\n");
		Flush(context);
	}

	public void Kz(LOW context, LVs item)
	{
		string prefix = "item";
		// Ids count up from 1, giving item1, item2 and so on, and the same id links a list entry
		// to its detail page div.
		string itemId = prefix + (itemCounter++);
		// An item without rss:title gets a label such as Untitled item1.
		string itemTitle = FormatValues(item.vy("rss:title", true), "Untitled " + itemId, true);
		string text;
		LGY attributes;
		LNm extra;
		int index;
		string attribute;
		LDN info;
		LNm target;
		string value;

		page.nD("      <li>\n");

		text = FormatEscaped(item.vy("rsb:infourl", true));

		if (!LDC.P(text))
		{
			page.nD("        <h3 class=\"ui-li-heading\"><a href=\"").nD(text).nD("\" rel=\"external\">").nD(itemTitle).nD("</h3>");
		}

		page.nD("        <h3 class=\"ui-li-heading\"><a href=\"#").nD(itemId).nD("\">").nD(itemTitle).nD("</h3>");
		
		text = FormatEscaped(item.vy("phone:shortdesc", true));

		if (!LDC.P(text))
		{
			page.nD("        <p class=\"ui-li-desc\">").nD(text).nD("</p>\n");
		}

		page.nD("      </li>\n");
		// Only the list entry is sent here; the detail page goes into detailPages and is written
		// later by Ha.
		Flush(context);

		detailPages.nD("<div data-role=\"page\" id=\"").nD(itemId).nD("\">\n");
		detailPages.nD("  <div data-role=\"header\">\n");
		detailPages.nD("    <h1>").nD(itemTitle).nD("</h1>\n");
		detailPages.nD("  </div>\n");
		detailPages.nD("  <div data-role=\"content\">\n");

		// The returned strings serve as attribute names below, and sorting them gives the detail
		// page a stable order.
		attributes = item.ve(null, false);

		if (attributes.R() > 0) attributes.Sort();

		extra = new LNm();

		for(index = 0; index < attributes.R(); index++)
		{
			attribute = (string)attributes.c(index);
			info = LDC.Fc(attribute);

			if (info == null || (info.v != null && info.v.Equals("rss") && excludeRss)) continue;

			target = extra;

			// rss:title and rss:description go straight into the detail page, while other
			// attributes collect in extra, which is appended after the loop, so those two come
			// first.
			if (info.p.Equals("rss:title") || info.p.Equals("rss:description")) target = detailPages;

			target.nD("<h4>").nD(info.p).nD("</h4>\n");
			// rss:description is the only value written without escaping, so its markup reaches
			// the page as HTML.
			value = FormatValues(item.vy(attribute, true), !info.p.Equals("rss:description"));

			if (value.ToLower().StartsWith("http://") || value.ToLower().StartsWith("https://"))
			{
				target.nD("<a href=\"").nD(value).nD("\" rel=\"external\">").nD(value).nD("</a>");
			}
			else
			{
				target.nD(value).nD("\n");
			}
		}

		detailPages.nD(extra);
		detailPages.nD("  </div>\n");
		detailPages.nD("</div>\n");
	}

	public void Ha(LOW context)
	{
		page.nD("    </ul>\n");
		page.nD("  </div>\n");

		if (errors.t() > 0) page.nD(errors);

		page.nD("</div>\n");
		page.nD(detailPages);
		page.nD(R());
		Flush(context);
	}

	/// <summary>
	/// The error is buffered rather than written, so rendering goes on and the block appears when
	/// Ha runs; a null description is shown as empty text.
	/// </summary>
	public void vu(LOW context, CodedException error)
	{
		errors.nD("<div data-role=\"content\" data-theme=\"e\">\n");
		errors.nD("<h3>Error Code</h3>\n");
		errors.nD("<p>").nD(LDC.Q(error.i())).nD("</p>\n");
		errors.nD("<h3>Error Description</h3>\n");

		string description = error.N();
		if (description == null) description = "";

		errors.nD("<p>").nD(LDC.Q(description)).nD("</p>\n");
		errors.nD("</div>\n");
	}

	public static string M(string title)
	{
		LNm html = new LNm();

		html.nD("<!DOCTYPE html>\n");
		html.nD("<html>\n");
		html.nD("  <head>\n");
		html.nD("    <title>").nD(LDC.Q(title)).nD("</title>\n");
		html.nD("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n");
		html.nD("    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n");
		html.nD("    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
		html.nD("    <script language=javascript>\n");
		html.nD("      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n");
		html.nD("    </script>\n");
		html.nD("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n");
		html.nD("  </head>\n");
		html.nD("<body>\n");
		return html.ToString();
	}

	public static string R()
	{
		return "</body>\n</html>";
	}

	/// <summary>
	/// Builds one form field: a non-empty options list gives a select with the option equal to
	/// value marked as selected. Otherwise a name containing password forces a password input, a
	/// multiline or multi-line type gives a textarea, and any other type gives an input. A null
	/// type, value or description counts as empty.
	/// </summary>
	public static string A(string name, string id, string type, string value, string description,
		LGY options)
	{
		LNm html;
		int index;

		if (type == null) type = "";
		if (value == null) value = "";
		if (description == null) description = "";

		html = new LNm();
		html.nD("    <div data-role=\"fieldcontain\">\n");
		html.nD("      <label for=\"").nD(id).nD("\">").nD(LDC.Q(name)).nD(":</label>\n");

		if (options != null && options.R() > 0)
		{
			html.nD("    <select name=\"").nD(name).nD("\" id=\"").nD(id).nD("\">\n");

			for(index = 0; index < options.R(); index++)
			{
				html.nD("      <option value=\"").nD(options.i(index)).nD("\"");

				if (value.Equals(options.i(index)))
				{
					html.nD(" selected=\"true\"");
				}

				html.nD(">").nD(LDC.Q((string)options.i(index))).nD("</option>\n");
			}

			html.nD("    </select>\n");
		}
		else
		{
			if (name.ToLower().IndexOf("password") >= 0) type = "password";

			if (type.ToLower().Equals("multiline") || type.ToLower().Equals("multi-line"))
			{
				html.nD("      <textarea cols=\"40\" rows=\"8\" name=\"").nD(name);
				html.nD("\" id=\"").nD(id).nD("\">");
				html.nD(value);
				html.nD("</textarea>\n");
			}
			else
			{
				html.nD("<input type=\"").nD(type);
				html.nD("\" name=\"").nD(name);
				html.nD("\" id=\"").nD(id);
				html.nD("\" value=\"").nD(value).nD("\" />\n");
			}
		}

		html.nD("<p>").nD(LDC.Q(description)).nD("</p>\n");
		html.nD("    </div>\n");
		return html.ToString();
	}

	/// <summary>
	/// Writes and flushes the encoded page buffer to bkg when it exists and then starts a new
	/// buffer; with no bkg the text is dropped. A failure comes back as a CodedException that
	/// carries the original message.
	/// </summary>
	private void Flush(LOW context)
	{
		byte[] data;

		try
		{
			data = LkD.h(page.ToString());

			if (context.bkg != null)
			{
				context.bkg.HX(data);
				context.bkg.HK();
			}

			page = new LNm();
		}
		catch (Exception ex)
		{
			throw new CodedException("rsb:iphone_repsonse", "Unable to write Phone HTML to the response." +
				"The write failed because of the following error." + LkV.U(ex));
		}
	}

	private static string FormatEscaped(LGY values)
	{
		string text = FormatValues(values, "", true);
		return text;
	}

	private static string FormatValues(LGY values, bool escape)
	{
		string text = FormatValues(values, "", escape);
		return text;
	}

	/// <summary>
	/// A null or empty list gives defaultText. A single value replaces the default, while several
	/// values are appended to it with &lt;br/&gt; between them, so a and b with an empty default
	/// give a&lt;br/&gt;b.
	/// </summary>
	private static string FormatValues(LGY values, string defaultText, bool escape)
	{
		string text = defaultText;
		int index;

		if (values != null)
		{
			if (values.R() == 1)
			{
				text = escape ? LDC.Q((string)values.c(0)) : (string)values.c(0);
			}
			else
			{
				for(index = 0; index < values.R(); index++)
				{
					if (index != 0) text += "<br/>";
					text += escape ? LDC.Q((string)values.c(index)) : (string)values.c(index);
				}
			}
		}

		return text;
	}
}
}
