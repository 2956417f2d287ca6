/*
 * Emits the HTML and script for a YUI button. sQ reads the id, label, callback and href arguments,
 * adds the stylesheet, script and body-setup tags from Lkr.N, and then hands script.GW the lines
 * of a DOM-ready script that builds the button inside a holder div named id + "Holder". Every
 * argument placed inside a JavaScript string literal first passes through Qs.
 */
using System;
using System.Security;
using System.Text;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lkm : Ze
	{
		private static String Qs(String text)
		{
			StringBuilder sb = new StringBuilder();
			if (text != null)
			{
				foreach (char c in text)
				{
					if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c < ' ' || c == '\u2028' || c == '\u2029')
					{
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						sb.Append(c);
					}
				}
			}
			return sb.ToString();
		}
		public String fx()
		{
			string info = "<rsb:info title='[rss:attr | yuibutton(id[, label][, callback][, href])]'" +
				" desc='Creates a button UI element.'><ns prefix=HTML             na" +
				"me=http://www.vendor.example/formatters/html /><input name='id' desc=" +
				"'Unique Id for the button element.' required='true' default=''/><input nam" +
				"e='label' desc='The optional label of the button.' default=''/><input name=" +
				"'callback' desc='The optional name of a JavaScript function to call on click" +
				".' default=''/><input name='href' desc='The optional destination of the butt" +
				"on click event. If not specified a submit button is created.'" +
				" default=''/><output desc='YUI button element.'/></rsb:info>";
			return info;
		}
		public String sQ(String[] values, String[] args)
		{
			String html = "", label = "", id = "", type = "submit", href = "", callback = "";
			Lme script;
			String result;
			// An id is required, so an empty args throws an Lva; the arguments are positional as
			// id, label, callback, href.
			bool skip = args.Length >= 1;
			if (!skip)
			{
				throw new Lva(LBL.gV(this), "YuiSplitButton Formatter requires an Id parameter.");
			}
			skip = args.Length <= 0;
			if (!skip)
			{
				id = args[0];
			}
			skip = args.Length <= 1;
			if (!skip)
			{
				label = args[1];
			}
			// A fourth argument switches type from "submit" to "link" and supplies the href; a
			// callback alone keeps the submit type.
			skip = args.Length <= 3;
			if (!skip)
			{
				type = "link";
				href = args[3];
			}
			skip = args.Length <= 2;
			if (!skip)
			{
				callback = args[2];
			}
			// The order matters: the stylesheets come first, then the scripts that define
			// YAHOO.widget.Button, which the inline script needs, and then the "clearBody" block
			// that Lkr.N matches after lower-casing.
			html += Lkr.N("/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css", "css");
			html += Lkr.N("/build/yahoo-dom-event/yahoo-dom-event.js,/build/container/container_core-min.js,/build/menu/menu-min.js,/build/element/element-min.js,/build/button/button-min.js", "javascript");
			html += Lkr.N("clearBody", "clearBody");
			script = new Lme();
			script.GW("</div>\r\n");
			script.GW("<script>\r\n");
			script.GW("    YAHOO.util.Event.onDOMReady(function(){\r\n");
			script.GW("        var button = new YAHOO.widget.Button({\r\n");
			script.GW("            type: \'" + type + "\',\r\n");
			script.GW("            label: \'" + Qs(label) + "\',\r\n");
			script.GW("            id: \'" + Qs(id) + "\',\r\n");
			script.GW("            name: \'" + Qs(id) + "\',\r\n");
			// A link button gets an href, and a submit button gets a value of id + "value"; for id
			// "save" that is "savevalue".
			skip = !type.ToLower().Equals("link");
			if (!skip)
			{
				script.GW(" href: \'" + Qs(href) + "\',\r\n");
			}
			else
			{
				script.GW(" value: \'" + Qs(id + "value") + "\',\r\n");
			}
			script.GW("container: \'" + Qs(id + "Holder") + "\'\r\n");
			script.GW("});\r\n");
			// The click handler line is added only when LBL.BH(callback) is false.
			skip = LBL.BH(callback);
			if (!skip)
			{
				script.GW("button.on(\'click\', \'" + Qs(callback) + "\');\r\n");
			}
			script.GW("});\r\n");
			script.GW("</script>\r\n");
			// The holder div is escaped with SecurityElement.Escape because it is written into an
			// HTML attribute and not a script string.
			script.GW("<div id=\'" + SecurityElement.Escape(id + "Holder") + "\'></div>\r\n");
			result = html + script.ToString();
			return result;
		}
	}
}
