/*
 * Renders a YUI date picker widget as one HTML fragment from positional options: an id, then an
 * optional label, start date, callback name and image path. Info returns descriptor markup that
 * documents these inputs. Format checks and normalizes the options, then asks
 * FormatterYuiResourceLoader for the CSS and script includes. It then appends id-scoped styles, an
 * inline script and the input-and-button markup. Generated DOM ids, container selectors and
 * JavaScript variables are all built by prefixing the id, so the script, styles and markup only
 * connect through that shared string.
 */
using System;
using System.Text;
namespace EvdeFen.SchemaGenerator {
  class FormatterYuiDatePicker : IFormatter {
    /// <summary>
    /// Returns a fixed descriptor whose input defaults mirror the starting values Format assigns,
    /// such as '.' for imgpath.
    /// </summary>
    public string Info() {
      string sResult = "<rsb:info title='[rss:attr | yuidatepicker(id[, label][, startdate][, callback][, imgpath])]' desc='Creates a date picker UI element.'>" +
        "<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
        "<input name='id' desc='Unique Id for the date picker element.' required='true' default=''/>" +
        "<input name='label' desc='The optional label of the date picker element.' default=''/>" +
        "<input name='startdate' desc='The optional initial date value.' default=''/>" +
        "<input name='callback' desc='The optional name of the JavaScript function to call after the date is selected.' default=''/>" +
        "<input name='imgpath' desc='The optional image path of the date picker.' default='.'/>" +
        "<output desc='YUI date picker UI element.'/>" +
        "</rsb:info>";
      return sResult;
    }
    /// <summary>
    /// args is not read. All inputs come from options by position, and missing trailing entries
    /// keep the defaults set below.
    /// </summary>
    public string Format(string[] args, string[] options) {
      string label = "";
      string id = "";
      string startdate = "";
      string callback = "";
      string imgpath = ".";
      string imgsrc = null;
      // An empty options array is rejected before any indexing, so options[0] below is always
      // present. A null array would instead throw NullReferenceException on the Length access.
      if (options.Length < 1)
        throw new FormatterInvalidParameter(GetType(), "YuiDatePicker Formatter requires an Id parameter.");
      if (options.Length > 0)
        id = options[0];
      // The id is pasted unquoted into JavaScript identifiers, CSS selectors and HTML attribute
      // values, so it is limited to Unicode letters, decimal digits, underscore and dollar sign.
      // Because the quantifier is *, an empty id also matches, and a null id is tested as an empty
      // one.
      if (!System.Text.RegularExpressions.Regex.IsMatch(id ?? "", @"^[\p{L}\p{Nd}_$]*\z"))
        throw new FormatterInvalidParameter(GetType(), "YuiDatePicker id parameter is incorrect.");
      // An empty label entry keeps the empty default. The label is HTML-encoded when written, so
      // it may hold any text.
      if (options.Length > 1 && !Common.IsEmpty(options[1]))
        label = options[1];
      if (options.Length > 2 && !Common.IsEmpty(options[2]))
      {
        startdate = options[2];
        try
        {
          // Convert.ToDateTime parses with the current culture, so which input forms are accepted
          // depends on the server's locale settings.
          DateTime date = Convert.ToDateTime(startdate);
          // The quoted slashes are literal. Output is therefore always a two-digit month,
          // two-digit day and four-digit year joined by '/', even when the culture's date
          // separator differs. This is the same month/day/year order the select handler writes.
          startdate = date.ToString("MM'/'dd'/'yyyy");
        }
        catch (Exception) { 
          // Any parse failure, whether a FormatException or another exception, is reported as
          // FormatterInvalidParameter carrying the raw text.
          throw new FormatterInvalidParameter(GetType(), "YuiDatePicker date parameter is incorrect " + startdate);
        }
      }
      // Only emptiness is tested for the callback. Its text is emitted verbatim as a call
      // statement inside the select handler.
      if (options.Length > 3 && !Common.IsEmpty(options[3]))
        callback = options[3];
      // Unlike the other options, an empty imgpath is taken as given. That gives the image source
      // '/calendar.png' instead of the default './calendar.png'.
      if (options.Length > 4)
        imgpath = options[4];
      imgsrc = imgpath + "/calendar.png";
      // The resource includes go first in the result, so stylesheets and libraries precede the
      // inline script. jQuery is requested because the select handler writes the field through
      // $().
      string res = FormatterYuiResourceLoader.Format("/build/fonts/fonts-min.css,/build/button/assets/skins/sam/button.css,/build/container/assets/skins/sam/container.css,/build/calendar/assets/skins/sam/calendar.css", "css");
      res += FormatterYuiResourceLoader.Format("/build/yahoo-dom-event/yahoo-dom-event.js,/build/dragdrop/dragdrop-min.js,/build/element/element-min.js,/build/button/button-min.js,/build/container/container-min.js,/build/calendar/calendar-min.js", "javascript");
      res += FormatterYuiResourceLoader.Format("jquery", "jquery");
      res += FormatterYuiResourceLoader.Format("clearBody", "clearBody");

      StringBuilder sb = new StringBuilder();
      // Container rules are scoped with the id prefix so several pickers can share a page. The
      // .datefield rules below are global and shared by all of them.
      sb.Append("<style type='text/css'>\r\n");
      sb.Append("/* Clear calendar's float, using dialog inbuilt form element */\r\n");
      sb.Append("#" + id + "container .bd form {\r\n");
      sb.Append("  clear:left;\r\n");
      sb.Append("}\r\n");
      sb.Append("/* Have calendar squeeze upto bd bounding box */\r\n");
      sb.Append("#" + id + "container .bd {\r\n");
      sb.Append("    padding:0;\r\n");
      sb.Append("}");
      sb.Append("#" + id + "container .hd {\r\n");
      sb.Append("    text-align:left;\r\n");
      sb.Append("}\r\n");
      sb.Append("/* Center buttons in the footer */\r\n");
      sb.Append("#" + id + "container .ft .button-group {\r\n");
      sb.Append("    text-align:center;\r\n");
      sb.Append("}\r\n");
      sb.Append("/* Prevent border-collapse:collapse from bleeding through in IE6, IE7 */\r\n");
      // The asterisk before display is a CSS hack honoured only by old Internet Explorer versions,
      // matching the comment above it.
      sb.Append("#" + id + "container_c.yui-overlay-hidden table {\r\n");
      sb.Append("    *display:none;\r\n");
      sb.Append("}\r\n");
      sb.Append("/* Remove calendar's border and set padding in ems instead of px, so we can specify an width in ems for the container */\r\n");
      sb.Append("#" + id + "cal {\r\n");
      sb.Append("    border:none;\r\n");
      sb.Append("    padding:1em;\r\n");
      sb.Append("}\r\n");
      sb.Append("/* Datefield look/feel */\r\n");
      sb.Append(".datefield {\r\n");
      sb.Append("    position:relative;\r\n");
      sb.Append("    left:10px;\r\n");
      sb.Append("    white-space:nowrap;\r\n");
      sb.Append("    padding:5px;\r\n");
      sb.Append("}\r\n");
      sb.Append(".datefield input,\r\n");
      sb.Append(".datefield button,\r\n");
      sb.Append(".datefield label  {\r\n");
      sb.Append("    vertical-align:middle;\r\n");
      sb.Append("}\r\n");
      sb.Append(".datefield label  {\r\n");
      sb.Append("    font-weight:bold;\r\n");
      sb.Append("}\r\n");
      sb.Append(".datefield button  {\r\n");
      sb.Append("    margin-left:2px;\r\n");
      sb.Append("}\r\n");
      sb.Append(".datefield button img {\r\n");
      sb.Append("    padding:0;\r\n");
      sb.Append("    margin:0;\r\n");
      sb.Append("    vertical-align:middle;\r\n");
      sb.Append("}\r\n");
      sb.Append("</style>\r\n");


      sb.Append("<script type='text/javascript'>\r\n");
      // The page-level state variable starts as 'set' only when a valid start date was supplied.
      // The select handler also sets it to 'set', and nothing in this output returns it to
      // 'unset'.
      if (startdate != "" && startdate != null)
      {
        sb.Append("var " + id + "State = 'set';\r\n");
      }
      else
      {
        sb.Append("var " + id + "State = 'unset';\r\n");
      }
      sb.Append("YAHOO.util.Event.onDOMReady(function(){\r\n");
      sb.Append("    var Event = YAHOO.util.Event,\r\n");
      sb.Append("        Dom = YAHOO.util.Dom,\r\n");
      sb.Append("        " + id + "dialog,\r\n");
      sb.Append("        " + id + "calendar;\r\n");
      sb.Append("    var " + id + "showBtn = Dom.get('" + id + "show');\r\n");
      // All dialog and calendar setup runs inside the button's click handler, guarded by existence
      // checks. Widgets are therefore built on the first click only, and only for pickers actually
      // used.
      sb.Append("    Event.on(" + id + "showBtn, 'click', function() {\r\n");
      sb.Append("       // Lazy Dialog Creation - Wait to create the Dialog, and setup document click listeners, until the first time the button is clicked.\r\n");
      sb.Append("       if (!" + id + "dialog) {\r\n");
      sb.Append("           // Hide Calendar if we click anywhere in the document other than the calendar\r\n");
      sb.Append("           Event.on(document, 'click', function(e) {\r\n");
      sb.Append("               var " + id + "el = Event.getTarget(e);\r\n");
      sb.Append("               var " + id + "dialogEl = " + id + "dialog.element;\r\n");
      // Clicks on the show button itself are excluded, so the opening click reaching the document
      // listener does not hide the dialog straight away.
      sb.Append("               if (" + id + "el != " + id + "dialogEl && !Dom.isAncestor(" + id + "dialogEl, " + id + "el) && " + id + "el != " + id + "showBtn && !Dom.isAncestor(" + id + "showBtn, " + id + "el)) {\r\n");
      sb.Append("                   " + id + "dialog.hide();\r\n");
      sb.Append("               }\r\n");
      sb.Append("           });\r\n");


      sb.Append("           function " + id + "resetHandler() {\r\n");
      sb.Append("               // Reset the current calendar page to the select date, or\r\n");
      sb.Append("               // to today if nothing is selected.\r\n");
      sb.Append("               var " + id + "selDates = " + id + "calendar.getSelectedDates();\r\n");
      sb.Append("               var " + id + "resetDate;\r\n");
      sb.Append("               if (" + id + "selDates.length > 0) {\r\n");
      sb.Append("                   " + id + "resetDate = " + id + "selDates[0];\r\n");
      sb.Append("               } else {\r\n");
      sb.Append("                   " + id + "resetDate = " + id + "calendar.today;\r\n");
      sb.Append("               }\r\n");
      sb.Append("              " + id + "calendar.cfg.setProperty('pagedate', " + id + "resetDate);\r\n");
      sb.Append("              " + id + "calendar.render();\r\n");
      sb.Append("           }\r\n");
      sb.Append("            function " + id + "closeHandler() {\r\n");
      sb.Append("                " + id + "dialog.hide();\r\n");
      sb.Append("            }\r\n");

      // The context pair aligns the dialog's top-left corner with the button's bottom-left corner,
      // so the dialog drops down just below the field.
      sb.Append("            " + id + "dialog = new YAHOO.widget.Dialog('" + id + "container', {\r\n");
      sb.Append("                    visible:false,\r\n");
      sb.Append("                    context:['" + id + "show', 'tl', 'bl'],\r\n");
      sb.Append("                    buttons:[ {text:'Reset', handler: " + id + "resetHandler, isDefault:true}, {text:'Close', handler: " + id + "closeHandler}],\r\n");
      sb.Append("                    draggable:false,\r\n");
      sb.Append("                    close:true\r\n");
      sb.Append("                });\r\n");

      sb.Append(id + "dialog.setHeader('Pick A Date');\r\n");
      // The calendar's host div exists only after setBody and render, so this dialog block must
      // run before the calendar is constructed below.
      sb.Append(id + "dialog.setBody('<div id=\"" + id + "cal\"></div>');\r\n");
      sb.Append(id + "dialog.render(document.body);\r\n");
      sb.Append("                " + id + "dialog.showEvent.subscribe(function() {\r\n");
      sb.Append("                    if (YAHOO.env.ua.ie) {\r\n");
      sb.Append("                        // Since we're hiding the table using yui-overlay-hidden, we\r\n");
      sb.Append("                        // want to let the dialog know that the content size has changed, when\r\n");
      sb.Append("                        // shown\r\n");
      sb.Append("                        " + id + "dialog.fireEvent('changeContent');\r\n");
      sb.Append("                    }\r\n");
      sb.Append("                });\r\n");
      sb.Append("            }\r\n");
      sb.Append("            // Lazy Calendar Creation - Wait to create the Calendar until the first time the button is clicked.\r\n");
      // On the first click this runs after the dialog block above, so the id + 'cal' div is
      // already in the document when the calendar attaches to it.
      sb.Append("            if (!" + id + "calendar) {\r\n");
      sb.Append("                " + id + "calendar = new YAHOO.widget.Calendar('" + id + "cal', {\r\n");
      sb.Append("                    iframe:false,          // Turn iframe off, since container has iframe support.\r\n");
      sb.Append("                    hide_blank_weeks:true  // Enable, to demonstrate how we handle changing height, using changeContent\r\n");
      sb.Append("                });\r\n");
      sb.Append("                " + id + "calendar.render();\r\n");
      sb.Append("                " + id + "calendar.selectEvent.subscribe(function(p_sType, p_aArgs) {\r\n");
      sb.Append("                    " + id + "State = 'set';\r\n");
      sb.Append("                        var aDate, nMonth, nDay, nYear;\r\n");
      sb.Append("                        if (p_aArgs) {\r\n");
      // YUI passes each selected date as a [year, month, day] array, so index 0 is the year. The
      // field receives month/day/year without zero padding, unlike the padded start date.
      sb.Append("                            aDate = p_aArgs[0][0];\r\n");
      sb.Append("                            nMonth = aDate[1];\r\n");
      sb.Append("                            nDay = aDate[2];\r\n");
      sb.Append("                            nYear = aDate[0];\r\n");
      sb.Append("                            //tButton.set('label', (nMonth + '/' + nDay + '/' + nYear));\r\n");
      sb.Append("                            // Sync the Calendar instance's selected date with the date form fields\r\n");
      sb.Append("                           // Dom.get('" + id + "date').value = nMonth + '/' + nDay + '/' + nYear;\r\n");
      sb.Append("                            $('#" + id + "date').val(nMonth + '/' + nDay + '/' + nYear);\r\n");
      sb.Append("                            " + id + "State = 'set';\r\n");
      sb.Append("                        }\r\n");
      sb.Append("                    " + id + "dialog.hide();\r\n");
      // The callback is called with no arguments, once per selection, after the dialog has been
      // hidden.
      if (!Common.IsEmpty(callback))
        sb.Append(callback + "();\r\n");
      sb.Append("                });\r\n");
      sb.Append("                " + id + "calendar.renderEvent.subscribe(function() {\r\n");
      sb.Append("                    // Tell Dialog it's contents have changed, which allows\r\n");
      sb.Append("                    // container to redraw the underlay (for IE6/Safari2)\r\n");
      // The dialog resizes after each render because hide_blank_weeks changes the calendar's
      // height from month to month.
      sb.Append("                    " + id + "dialog.fireEvent('changeContent');\r\n");
      sb.Append("                });\r\n");
      sb.Append("            }\r\n");
      // On every open the page moves to the first selected date, so reopening shows the month last
      // picked. With no selection the calendar stays on its current page.
      sb.Append("            var " + id + "seldate = " + id + "calendar.getSelectedDates();\r\n");
      sb.Append("            if (" + id + "seldate.length > 0) {\r\n");
      sb.Append("                // Set the pagedate to show the selected date if it exists\r\n");
      sb.Append("                " + id + "calendar.cfg.setProperty('pagedate', " + id + "seldate[0]);\r\n");
      sb.Append("                " + id + "calendar.render();\r\n");
      sb.Append("            }\r\n");
      sb.Append("            " + id + "dialog.show();\r\n");
      sb.Append("        });\r\n");
      sb.Append("    });\r\n");
      sb.Append("</script>\r\n");
      sb.Append("<div class='" + id + "box'>\r\n");
      sb.Append("   <div class='datefield'>\r\n");
      // The input's id and name are id + 'date', the element the select handler writes into.
      // startdate here is either empty or the normalized digits-and-slashes form.
      sb.Append("      <label for='" + id + "date'>" + System.Net.WebUtility.HtmlEncode(label) + " </label><input type='text' id='" + id + "date' name='" + id + "date' value='" + startdate + "' />\r\n");
      // This button's id, id + 'show', is the element the script looks up with Dom.get and uses as
      // the dialog's context anchor.
      sb.Append("\t\t\t\t\t\t<button class='" + id + "button' type='button' id='" + id + "show' title='Show Calendar'>\r\n");
      sb.Append("\t\t\t\t\t\t\t<img src='" + System.Net.WebUtility.HtmlEncode(imgsrc) + "' width='25' height='19' alt='Calendar' >\r\n");
      sb.Append("\t\t\t\t\t\t</button>\r\n");
      sb.Append("   </div>\r\n");
      sb.Append("</div>\r\n");
      // The resource includes are concatenated ahead of the widget markup, keeping the order the
      // inline script depends on.
      string result = res + sb.ToString();
      return result;
    }
  }
} 
