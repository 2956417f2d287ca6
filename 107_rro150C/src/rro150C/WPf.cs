/*
 * Produces a YUI button widget for a page template. jD returns an XML description of the
 * formatter's inputs and output, and OB builds the markup from positional parameters. OB checks
 * the id, then uses WPj.l to add the CSS and script includes and a clearBody entry. It then emits
 * a closing div, an onDOMReady script that constructs the button, and the holder div the button
 * renders into.
 */
namespace rro150C
{
	using rro150V;
	using rro150s;
	using System.Text;

	internal class WPf : Yx
	{
		public string jD()
		{
			string WiElement = "<rsb:info title='[rss:attr | yuibutton(id[, label][, callback][, href])]' desc='Creates a button UI element.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='id' desc='Unique Id for the button element.' required='true' default=''/><input name='label' desc='The optional label of the button.' default=''/><input name='callback' desc='The optional name of a JavaScript function to call on click.' default=''/><input name='href' desc='The optional destination of the button click event. If not specified a submit button is created.' default=''/><output desc='YUI button element.'/></rsb:info>";

			return WiElement;
		}

		public string OB(string[] WiString, string[] WiParams)
		{
			string WiScript = "";
			string WiLabel = "";
			string WiId = "";
			string WiType = "submit";
			string WiUrl = "";
			string WiCallback = "";

			// Parameters are positional: id, label, callback, href. An empty array throws here.
			if (WiParams.Length < 1)
			{
				throw new CodedException(WIS.Px(this), "YuiSplitButton Formatter requires an Id parameter.");
			}

			if (WiParams.Length > 0)
			{
				WiId = WiParams[0];
				// Only letters, digits, underscore and dollar pass, because the id is written
				// unencoded into JavaScript names and strings. An empty id also passes.
				if (!System.Text.RegularExpressions.Regex.IsMatch(WiId ?? "", @"^[\p{L}\p{Nd}_$]*\z"))
				{
					throw new CodedException(WIS.Px(this), "YuiSplitButton Formatter requires a valid Id parameter.");
				}
			}

			if (WiParams.Length > 1)
			{
				WiLabel = WiParams[1];
			}

			// A fourth parameter switches the type from submit to link and becomes the href.
			if (WiParams.Length > 3)
			{
				WiType = "link";
				WiUrl = WiParams[3];
			}

			if (WiParams.Length > 2)
			{
				WiCallback = WiParams[2];
			}

			WiScript += WPj.l("/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css", "css");

			WiScript += WPj.l("/build/yahoo-dom-event/yahoo-dom-event.js,/build/container/container_core-min.js,/build/menu/menu-min.js,/build/element/element-min.js,/build/button/button-min.js", "javascript");

			WiScript += WPj.l("clearBody", "clearBody");

			StringBuilder WiInner = new StringBuilder();
			// The output opens with a closing div tag before the script block.
			WiInner.Append("</div>\r\n");
			WiInner.Append("<script>\r\n");
			WiInner.Append("    YAHOO.util.Event.onDOMReady(function(){\r\n");
			WiInner.Append("        var " + WiId + "Button = new YAHOO.widget.Button({\r\n");
			WiInner.Append("            type: '" + WiType + "',\r\n");
			WiInner.Append("            label: '" + System.Web.HttpUtility.JavaScriptStringEncode(WiLabel) + "',\r\n");
			WiInner.Append("            id: '" + WiId + "',\r\n");
			WiInner.Append("            name: '" + WiId + "',\r\n");

			// Link buttons get the encoded href. Submit buttons get the id plus "value", so id
			// "save" gives "savevalue".
			if ((WiType.ToLower()).Equals("link"))
			{
				WiInner.Append(" href: '" + System.Web.HttpUtility.JavaScriptStringEncode(WiUrl) + "',\r\n");
			}
			else
			{
				WiInner.Append(" value: '" + WiId + "value',\r\n");
			}

			WiInner.Append("container: '" + WiId + "Holder'\r\n");
			WiInner.Append("});\r\n");
			// The click handler is attached only when WIS.dl returns false for the callback, which
			// is passed as an encoded function name.
			if (!WIS.dl(WiCallback))
			{
				WiInner.Append(WiId + "Button.on('click', '" + System.Web.HttpUtility.JavaScriptStringEncode(WiCallback) + "');\r\n");
			}

			WiInner.Append("});\r\n");
			WiInner.Append("</script>\r\n");
			// The container option names this div, which is the id plus "Holder". It comes after
			// the script, and onDOMReady defers construction until the div exists.
			WiInner.Append("<div id='" + WiId + "Holder'></div>\r\n");

			string WiButton = WiScript + WiInner.ToString();
			return WiButton;
		}
	}
}
