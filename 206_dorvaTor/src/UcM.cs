/*
 * Builds the HTML for a YUI push button. YB returns an rsb:info descriptor of the id, label,
 * callback and href parameters. Ge turns the positional args into include tags from UcP.H,
 * followed by an inline script that creates the button when the DOM is ready. The values array is
 * never read; only args shape the output.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;

namespace dorvaTor {
  class UcM : Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | yuibutton(id[, label][, callback][, href])]' desc='Creates a button UI element.'>"
          + "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"
          + "<input name='id' desc='Unique Id for the button element.' required='true' default=''/>"
          + "<input name='label' desc='The optional label of the button.' default=''/>"
          + "<input name='callback' desc='The optional name of a JavaScript function to call on click.' default=''/>"
          + "<input name='href' desc='The optional destination of the button click event. If not specified a submit button is created.' default=''/>"
          + "<output desc='YUI button element.'/>"
      + "</rsb:info>";

      return format;
    }


    public String Ge(String[] values, String[] args) {
      String header = "";
      String label = "";
      String id = "";
      String type = "submit";
      String href = "";
      String callback = "";

      // args must be non-null and hold at least the id. A missing id is rejected before any markup
      // is built.
      if (args.Length < 1) {
        throw new UgQ(Uni.fM(this), "YuiSplitButton Formatter requires an Id parameter.");
      }

      if (args.Length > 0) {
        id = args[0];
        // The id is spliced unescaped into JavaScript names and element ids, so only letters,
        // decimal digits, underscore and dollar may appear. A null id is tested as the empty
        // string.
        if (!Regex.IsMatch(id ?? "", @"^[\p{L}\p{Nd}_$]*\z")) {
          throw new UgQ(Uni.fM(this), "YuiSplitButton Formatter requires a valid Id parameter.");
        }
      }

      if (args.Length > 1) {
        label = args[1];
      }

      // Only a fourth argument makes the button a link. With three or fewer args it stays a submit
      // button, even when a callback is given.
      if (args.Length > 3) {
        type = "link";
        href = args[3];
      }

      if (args.Length > 2) {
        callback = args[2];
      }

      // Each UcP.H call emits one kind of include. The paths are comma-separated, and each needs a
      // leading slash because UcP.H appends it directly after its base URL and version.
      header += UcP.H("/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css", "css");
      header += UcP.H("/build/yahoo-dom-event/yahoo-dom-event.js,/build/container/container_core-min.js,/build/menu/menu-min.js,/build/element/element-min.js,/build/button/button-min.js", "javascript");
      header += UcP.H("clearBody", "clearBody");

      Ull script = new Ull();

      // The output first closes a div, then emits the script. The button renders into the holder
      // div written at the end, whose id is the button id plus 'Holder', matching the container
      // option.
      script.SU("</div>\r\n");
      script.SU("<script>\r\n");
      script.SU("    YAHOO.util.Event.onDOMReady(function(){\r\n");
      script.SU("        var " + id + "Button = new YAHOO.widget.Button({\r\n");
      script.SU("            type: '" + type + "',\r\n");
      script.SU("            label: '" + HttpUtility.JavaScriptStringEncode(label) + "',\r\n");
      script.SU("            id: '" + id + "',\r\n");
      script.SU("            name: '" + id + "',\r\n");
      // type is only ever 'submit' or 'link' here. A link gets the encoded href; a submit button
      // gets the value id plus 'value', so id 'save' posts 'savevalue'.
      if (type.ToLower().Equals("link")) {
        script.SU(" href: '" + HttpUtility.JavaScriptStringEncode(href) + "',\r\n");
      } else {
        script.SU(" value: '" + id + "value',\r\n");
      }
      script.SU("container: '" + id + "Holder'\r\n");
      script.SU("});\r\n");

      // The click handler is attached by its name, as a string, only when Uni.MB returns false for
      // the callback.
      if (!Uni.MB(callback)) {
        script.SU(id + "Button.on('click', '" + HttpUtility.JavaScriptStringEncode(callback) + "');\r\n");
      }

      script.SU("});\r\n");
      script.SU("</script>\r\n");

      script.SU("<div id='" + id + "Holder'></div>\r\n");

      // The include tags come before the script, so the YUI files are requested before the inline
      // code that uses them.
      return header + script.ToString();
    }
  }
}
