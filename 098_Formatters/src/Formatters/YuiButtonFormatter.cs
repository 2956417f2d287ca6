/*
 * Renders a YUI button widget as HTML. Describe returns a metadata block listing the formatter's
 * inputs, and BuildButtonHtml turns positional parameters (id, label, callback, href) into CSS and
 * script includes plus an inline script that builds the button once the DOM is ready. Supplying a
 * fourth parameter switches the button from submit to link type.
 */
using System;

namespace Formatters {
    class YuiButtonFormatter : IFormatter {
        public string Describe() {
            string info = "" +
            "<mirorel:info title='[rss:attr | yuibutton(id[, label][, ca" +
            "llback][, href])]' desc='Creates a button UI element.'>" +
            "<ns prefix=HTML             name=http://www.melmetro.com/formatters/" +
            "html />" +
            "<input name='id' desc='Unique Id for the button eleme" +
            "nt.' required='true' default=''/>" +
            "<input name='label' desc='The optional label of the b" +
            "utton.' default=''/>" +
            "<input name='callback' desc='The optional name of a J" +
            "avaScript function to call on click.' default=''/>" +
            "<input name='href' desc='The optional destination of" +
            " the button click event. If not specified a submit bu" +
            "tton is created.' default=''/>" +
            "<output desc='YUI button element.'/></mirorel:info>";
            return info;
        }

    /// <summary>
    /// Output is the include markup followed by the script block and the holder div. For example,
    /// {"save","Save"} yields a submit button with value 'savevalue', container 'saveHolder' and no
    /// click handler.
    /// </summary>
    public string BuildButtonHtml(string[] attributeValues, string[] parameters) {
        string results = "";
        string id = "";
        string label = "";
        string callback = "";
        string buttonType = "submit";
        string href = "";
        string outputValue = "";

        if(parameters.Length < 1)
            throw new ConfigException(HttpUtil.GetFormatterName(this), "YuiSplitButton Formatter requires an Id parameter.");

        if(parameters.Length > 0)
            id = parameters[0];

        // The id is spliced unquoted into a JavaScript variable name, so only letters, decimal
        // digits, underscore and dollar are accepted. An empty id still matches because the
        // pattern allows zero characters.
        if(!System.Text.RegularExpressions.Regex.IsMatch(id ?? "", @"^[\p{L}\p{Nd}_$]*\z"))
            throw new ConfigException(HttpUtil.GetFormatterName(this), "YuiSplitButton Formatter requires a valid Id parameter.");

        if(parameters.Length > 1)
            label = parameters[1];

        // Any fourth parameter makes a link button, even an empty one.
        if(parameters.Length > 3) {
            buttonType = "link";
            href = parameters[3];
        }

        if(parameters.Length > 2) {
            callback = parameters[2];
        }


        results = results + YuiIncludeBuilder.BuildIncludes("/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css", "css");
        results = results + YuiIncludeBuilder.BuildIncludes("/build/yahoo-dom-event/yahoo-dom-event.js,/build/container/container_core-min.js,/build/menu/menu-min.js,/build/element/element-min.js,/build/button/button-min.js", "javascript");
        results = results + YuiIncludeBuilder.BuildIncludes("clearBody", "clearBody");

        LogBuilder t = new LogBuilder();
        // The holder div is written after the script. Because creation is deferred to onDOMReady,
        // the container already exists when the button is built.
        t.Append("</div>\r\n");
        t.Append("<script>\r\n");
        t.Append("    YAHOO.util.Event.onDOMReady(function(){\r\n");
        t.Append("        var " + id + "Button = new YAHOO.widget.Button({\r\n");
        t.Append("            type: '" + buttonType + "',\r\n");
        t.Append("            label: '" + System.Web.HttpUtility.JavaScriptStringEncode(label) + "',\r\n");
        t.Append("            id: '" + id + "',\r\n");
        t.Append("            name: '" + id + "',\r\n");
        // A link button gets the encoded href. A submit button instead posts the id plus "value".
        if(buttonType.ToLower().Equals("link")) {
            t.Append(" href: '" + System.Web.HttpUtility.JavaScriptStringEncode(href) + "',\r\n");
        } else {
            t.Append(" value: '" + id + "value',\r\n");
        }
        t.Append("container: '" + id + "Holder'\r\n");
        t.Append("});\r\n");

        // The callback is inserted as a raw function reference and is attached only when it is
        // non-empty.
        if(!HttpUtil.IsEmpty(callback)) {
            t.Append(id + "Button.on('click', " + callback + ");\r\n");
        }

        t.Append("});\r\n");
        t.Append("</script>\r\n");
        t.Append("<div id='" + id + "Holder'></div>\r\n");

        outputValue = results + t.ToString();

        return outputValue;


    }

    }
}
