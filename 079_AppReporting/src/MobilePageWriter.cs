/*
 * Renders a feed as a jQuery Mobile HTML page in three phases that must run in order. WriteHeader
 * opens the document and a filterable list, each WriteItem adds a list entry plus a separate
 * detail page, and WriteFooter closes the list and emits everything held back. List markup sits in
 * page and is flushed to the response as UTF-8 after the header, after every item and at the
 * footer. Detail pages and error blocks accumulate in details and errors until the footer.
 */
using System;
namespace App.Reporting
{
	internal sealed class MobilePageWriter : IFeedRenderer, IOutputHandler
	{
		private TextBuilder page = new TextBuilder();
		private TextBuilder details = new TextBuilder();
		private TextBuilder errors = new TextBuilder();
		private FeedResponse input = null;
		private Operation operation = null;
		/// <summary>
		/// Items are numbered from 1 to build the anchor ids item1, item2 and so on, which link
		/// list entries to their detail pages.
		/// </summary>
		private int itemIndex = 1;
		private bool excludeNonRss = false;
		public void WriteHeader(FeedRequestBatch batch)
		{
			if(FeedHelpers.IsOptionSet("ex_non_rss", batch.Settings))
			{
				excludeNonRss = true;
			}
			if(input == null)
			{
				input = batch.GetInput();
			}
			string title = "";
			// The title comes from the operation on top of the operation stack when there is one.
			// Otherwise it comes from the operation named by the input's _opname, and that raw
			// name stays the title unless the operation has a non-empty Title. With an empty
			// stack, _opname "list" and no Title on the operation, the page is titled "list".
			if(batch.Settings.OperationStack.Count() > 0)
			{
				OperationNode node = (OperationNode)batch.Settings.OperationStack.Peek();
				if(node != null)
				{
					operation = node.GetOperation();
				}
			}
			else
			{
				title = input.GetOptionalString("_opname", false);
				if(title != null)
				{
					operation = (Operation)batch.Settings.Operations.Get(title);
				}
			}
			if(operation != null && !FeedHelpers.IsNullOrEmpty(operation.Title))
			{
				title = operation.Title;
			}
			page.Append(BuildPageHeader(title));
			page.Append("<div data-role=\"page\" id=\"items\">\n  <div data-role=\"header\">\n");
			page.Append("    <h1>").Append(FeedHelpers.HtmlEncode(title)).Append("</h1>\n");
			page.Append("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");
			Flush(batch);
		}
		public void WriteItem(FeedRequestBatch batch, FeedResponse item)
		{
			// itemIndex is read and then incremented, so the first item gets id "item1".
			string id = "item" + this.itemIndex++;
			// The fallback applies when rss:title is missing or empty, so a third item with no
			// title shows "Untitled item3". The title is HTML-encoded here and reused, already
			// encoded, in the detail page.
			string title = JoinValues(item.GetValues("rss:title", true), "Untitled " + id, true);
			page.Append("      <li>\n");
			string infoUrl = EncodeValues(item.GetValues("rsb:infourl", true));
			if(!FeedHelpers.IsNullOrEmpty(infoUrl) && (infoUrl.ToLower().StartsWith("http://") || infoUrl.ToLower().StartsWith("https://")))
			{
				page.Append("        <h3 class=\"ui-li-heading\"><a href=\"").Append(infoUrl).Append("\" rel=\"external\">").Append(title).Append("");
			}
			page.Append("        <h3 class=\"ui-li-heading\"><a href=\"#").Append(id).Append("\">").Append(title).Append("");
			string shortDescription = EncodeValues(item.GetValues("phone:shortdesc", true));
			if(!FeedHelpers.IsNullOrEmpty(shortDescription))
			{
				page.Append("        <p class=\"ui-li-desc\">").Append(shortDescription).Append("</p>\n");
			}
			page.Append("      </li>\n");
			// The list entry is flushed now, while the detail page built below stays in details
			// until WriteFooter.
			Flush(batch);
			details.Append("<div data-role=\"page\" id=\"").Append(id).Append("\">\n");
			details.Append("  <div data-role=\"header\">\n");
			details.Append("    <h1>").Append(title).Append("</h1>\n");
			details.Append("  </div>\n  <div data-role=\"content\">\n");
			// Field names are sorted so the detail page lists them in alphabetical order.
			ValueList names = item.SelectValues(null, false);
			if(names.Count() > 0)
			{
				names.Sort();
			}
			TextBuilder otherFields = new TextBuilder();
			for(int i = 0; i < names.Count(); i++)
			{
				string name = (string)names.At(i);
				QualifiedName qualified = FeedHelpers.ParseName(name);
				// Names that FeedHelpers.ParseName cannot parse are skipped.
				if(qualified == null || (qualified.Prefix != null && qualified.Prefix.Equals("rss") && excludeNonRss))
				{
					continue;
				}
				TextBuilder target = otherFields;
				// rss:title and rss:description go straight into details, while other fields
				// collect in otherFields and are appended afterwards, so those two come first.
				if(qualified.Name.Equals("rss:title") || qualified.Name.Equals("rss:description"))
				{
					target = details;
				}
				target.Append("<h4>").Append(qualified.Name).Append("</h4>\n");
				// rss:description is left unencoded so its HTML markup renders; every other field
				// is HTML-encoded.
				bool encode = !qualified.Name.Equals("rss:description");
				string value = FormatValues(item.GetValues(name, true), encode);
				if(value.ToLower().StartsWith("http://") || value.ToLower().StartsWith("https://"))
				{
					string link = encode ? value : FeedHelpers.HtmlEncode(value);
					target.Append("<a href=\"").Append(link).Append("\" rel=\"external\">").Append(link).Append("</a>");
				}
				else
				{
					target.Append(value).Append("\n");
				}
			}
			details.Append(otherFields);
			details.Append("  </div>\n</div>\n");
		}
		public void WriteFooter(FeedRequestBatch batch)
		{
			page.Append("    </ul>\n  </div>\n");
			// Errors buffered by WriteError appear after the list, inside the items page and
			// before the detail pages.
			if(errors.Length() > 0)
			{
				page.Append(errors);
			}
			page.Append("</div>\n");
			page.Append(details);
			page.Append(BuildPageFooter());
			Flush(batch);
		}
		public void WriteError(FeedRequestBatch batch, FeedException error)
		{
			// Errors are not written at once; they are kept until WriteFooter so they land inside
			// the page markup.
			errors.Append("<div data-role=\"content\" data-theme=\"e\">\n");
			errors.Append("<h3>Error Code</h3>\n");
			errors.Append("<p>").Append(FeedHelpers.HtmlEncode(error.GetCode())).Append("</p>\n");
			errors.Append("<h3>Error Description</h3>\n");
			string description = error.GetDescription();
			if(description == null)
			{
				description = "";
			}
			errors.Append("<p>").Append(FeedHelpers.HtmlEncode(description)).Append("</p>\n");
			errors.Append("</div>\n");
		}
		public static string BuildPageHeader(string title)
		{
			TextBuilder header = new TextBuilder();
			header.Append("<!DOCTYPE html>\n<html>\n  <head>\n");
			header.Append("    <title>").Append(FeedHelpers.HtmlEncode(title)).Append("</title>\n");
			header.Append("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
			header.Append("    <script language=javascript>\n      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n    </script>\n");
			header.Append("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n  </head>\n<body>\n");
			return header.ToString();
		}
		public static string BuildPageFooter()
		{
			return "</body>\n</html>";
		}
		/// <summary>
		/// Null type, value and description count as empty. Non-empty options produce a select,
		/// with the option equal to value marked selected. Otherwise a name containing "password"
		/// in any case forces a password input, "multiline" or "multi-line" gives a 40 by 8
		/// textarea, and anything else gives an input of the given type. For example, name
		/// "DbPassword" with type "text" renders type="password".
		/// </summary>
		public static string BuildFormField(string name, string id, string type, string value, string description, ValueList options)
		{
			if(type == null)
			{
				type = "";
			}
			if(value == null)
			{
				value = "";
			}
			if(description == null)
			{
				description = "";
			}
			TextBuilder field = new TextBuilder();
			field.Append("    <div data-role=\"fieldcontain\">\n");
			field.Append("      <label for=\"").Append(FeedHelpers.HtmlEncode(id)).Append("\">").Append(FeedHelpers.HtmlEncode(name)).Append(":</label>\n");
			if(options != null && options.Count() > 0)
			{
				field.Append("    <select name=\"").Append(FeedHelpers.HtmlEncode(name)).Append("\" id=\"").Append(FeedHelpers.HtmlEncode(id)).Append("\">\n");
				for(int i = 0; i < options.Count(); i++)
				{
					field.Append("      <option value=\"").Append(FeedHelpers.HtmlEncode((string)options.Get(i))).Append("\"");
					if(value.Equals(options.Get(i)))
					{
						field.Append(" selected=\"true\"");
					}
					field.Append(">").Append(FeedHelpers.HtmlEncode((string)options.Get(i))).Append("</option>\n");
				}
				field.Append("    </select>\n");
			}
			else
			{
				if(name.ToLower().IndexOf("password") >= 0)
				{
					type = "password";
				}
				if(type.ToLower().Equals("multiline") || type.ToLower().Equals("multi-line"))
				{
					field.Append("      <textarea cols=\"40\" rows=\"8\" name=\"").Append(FeedHelpers.HtmlEncode(name));
					field.Append("\" id=\"").Append(FeedHelpers.HtmlEncode(id)).Append("\">");
					field.Append(FeedHelpers.HtmlEncode(value));
					field.Append("</textarea>\n");
				}
				else
				{
					field.Append("<input type=\"").Append(FeedHelpers.HtmlEncode(type));
					field.Append("\" name=\"").Append(FeedHelpers.HtmlEncode(name));
					field.Append("\" id=\"").Append(FeedHelpers.HtmlEncode(id));
					field.Append("\" value=\"").Append(FeedHelpers.HtmlEncode(value)).Append("\" />\n");
				}
			}
			field.Append("<p>").Append(FeedHelpers.HtmlEncode(description)).Append("</p>\n");
			field.Append("    </div>\n");
			return field.ToString();
		}
		private void Flush(FeedRequestBatch batch)
		{
			try
			{
				byte[] data = ByteConverter.GetUtf8Bytes(page.ToString());
				if(batch.Response != null)
				{
					batch.Response.Write(data);
					batch.Response.Flush();
				}
				// page is reset only after a successful write, so on failure its text is written
				// again with the next flush. With no Response, the text is discarded.
				page = new TextBuilder();
			}
			catch(Exception ex)
			{
				throw new FeedException("rsb:iphone_repsonse", "Unable to write Phone HTML to the response.The write failed because of the following error." + CodedMessageBase.GetMessage(ex));
			}
		}
		private static string EncodeValues(ValueList values)
		{
			return JoinValues(values, "", true);
		}
		private static string FormatValues(ValueList values, bool encode)
		{
			return JoinValues(values, "", encode);
		}
		/// <summary>
		/// A null or empty list yields the fallback, one value yields that value, and several are
		/// joined with "&lt;br/&gt;", so ["a", "b"] gives "a&lt;br/&gt;b". Each value is
		/// HTML-encoded when encode is true.
		/// </summary>
		private static string JoinValues(ValueList values, string fallback, bool encode)
		{
			string result = fallback;
			if(values != null)
			{
				if(values.Count() == 1)
				{
					result = encode ? FeedHelpers.HtmlEncode((string)values.At(0)) : (string)values.At(0);
				}
				else if(values.Count() > 1)
				{
					result = "";
					for(int i = 0; i < values.Count(); i++)
					{
						if(i != 0)
						{
							result += "<br/>";
						}
						result += encode ? FeedHelpers.HtmlEncode((string)values.At(i)) : (string)values.At(i);
					}
				}
			}
			return result;
		}
	}
}
