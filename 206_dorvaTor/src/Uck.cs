/*
 * Builds the HTML, CSS and JavaScript for a pop-up calendar date field from positional string
 * parameters, and also supplies a fixed descriptor of those parameters. Ge reads id, label, start
 * date, callback and image path in that order, and throws UgQ when the id, date or callback is
 * rejected. It then joins the strings from four UcP.H calls with a markup block built by repeated
 * Ull.SU appends. Every scoped selector, script variable and element id in that block starts with
 * the id, so each picker gets its own names. IsScriptName is the character check applied to the id
 * and the callback.
 */
using System;
using System.Net;




namespace dorvaTor
{
  class Uck : Al
  {
    /// <summary>
    /// Returns a constant descriptor whose declared inputs (id, label, startdate, callback,
    /// imgpath) follow the same positions Ge reads from parameters. Its imgpath default of '.'
    /// matches the initial value of imgPath in Ge.
    /// </summary>
    public String YB()
    {
      String info = @"<rsb:info title='[rss:attr | yuidatepicker(id[, label][, startdate][, callback][, imgpath])]' desc='Creates a date picker UI element.'><ns prefix=HTML             name=http://www.vendor.example/formatters/html /><input name='id' desc='Unique Id for the date picker element.' required='true' default=''/><input name='label' desc='The optional label of the date picker element.' default=''/><input name='startdate' desc='The optional initial date value.' default=''/><input name='callback' desc='The optional name of the JavaScript function to call after the date is selected.' default=''/><input name='imgpath' desc='The optional image path of the date picker.' default='.'/><output desc='YUI date picker UI element.'/></rsb:info>";

      return info;
    }


    /// <summary>
    /// Reads only the parameters array. For example, with id "due" the output has a container
    /// "duecontainer", a calendar div "duecal", a text input "duedate", a button "dueshow" and a
    /// global "dueState", all tied together by the shared prefix.
    /// </summary>
    public String Ge(string[] attributes, string[] parameters)
    {
      String id = "";

      String resources;

      String label = "";

      String startDate = "";

      String callback = "";

      String imgPath = ".";

      String imgSrc = null;

      DateTime parsedDate;

      Ull markup;

      String result;

      // Requires at least one parameter; an empty array throws here before any element is indexed.
      if (parameters.Length >= 1)
      {
      }
      else
      {
        throw new UgQ(Uni.fM(this), "YuiDatePicker Formatter requires an Id parameter.");
      }
      if (parameters.Length > 0)
      {
        id = parameters[0];
        // Dots are not allowed in the id because it is spliced directly into script identifiers
        // such as dueState and duecalendar as well as into CSS selectors.
        if (!IsScriptName(id, false))
        {
          throw new UgQ(Uni.fM(this), "YuiDatePicker id parameter is incorrect.");
        }
      }

      if (parameters.Length > 1)
      {
        // The label is taken only when Uni.MB does not return true for it; otherwise it stays "".
        if (Uni.MB(parameters[1]) != true)
        {
          label = parameters[1];
        }
      }

      if (parameters.Length > 2)
      {
        if (Uni.MB(parameters[2]) != true)
        {
          startDate = parameters[2];
          // If either Uni.lC or Uni.xo throws, startDate has not been reassigned yet, so the error
          // message shows the caller's original text.
          try
          {
            parsedDate = Uni.lC(startDate);
            startDate = Uni.xo(parsedDate, "MM'/'dd'/'yyyy");
          }
          catch (Exception)
          {
            throw new UgQ(Uni.fM(this), "YuiDatePicker date parameter is incorrect " + startDate);
          }
        }
      }

      if (parameters.Length > 3)
      {
        if (Uni.MB(parameters[3]) != true)
        {
          callback = parameters[3];
          // Dots are allowed here, so a member path like "app.onPick" passes. The value is later
          // emitted as "app.onPick();" inside the calendar's select handler.
          if (!IsScriptName(callback, true))
          {
            throw new UgQ(Uni.fM(this), "YuiDatePicker callback parameter is incorrect.");
          }
        }
      }

      if (parameters.Length > 4)
      {
        // The fifth parameter is used without the Uni.MB check. With no fifth parameter the source
        // is "./calendar.png", and with an empty one it is "/calendar.png".
        imgPath = parameters[4];
      }
      imgSrc = imgPath + "/calendar.png";


      // The strings from these four calls are placed ahead of the markup in the returned result,
      // in the order css, javascript, jquery, clearBody.
      resources = UcP.H("/build/fonts/fonts-min.css,/build/button/assets/skins/sam/button.css,/build/container/assets/skins/sam/container.css,/build/calendar/assets/skins/sam/calendar.css", "css");

      resources = resources + UcP.H("/build/yahoo-dom-event/yahoo-dom-event.js,/build/dragdrop/dragdrop-min.js,/build/element/element-min.js,/build/button/button-min.js,/build/container/container-min.js,/build/calendar/calendar-min.js", "javascript");

      resources = resources + UcP.H("jquery", "jquery");

      resources = resources + UcP.H("clearBody", "clearBody");
      //Emit script and style to clear any float added by the time the calendar renders
      markup = new Ull();
      markup.SU("<style type='text/css'>\r\n");
      markup.SU("/* Clear calendar's float, using dialog inbuilt form element */\r\n");
      // The id + "container" element named in these selectors is the one the dialog is created on
      // further down.
      markup.SU("#" + id + "container .bd form {\r\n");
      markup.SU("  clear:left;\r\n");
      markup.SU("}\r\n");

      markup.SU("/* Have calendar squeeze upto bd bounding box */\r\n");
      markup.SU("#" + id + "container .bd {\r\n");
      markup.SU("    padding:0;\r\n");
      markup.SU("}");

      markup.SU("#" + id + "container .hd {\r\n");
      markup.SU("    text-align:left;\r\n");
      markup.SU("}\r\n");

      markup.SU("/* Center buttons in the footer */\r\n");
      markup.SU("#" + id + "container .ft .button-group {\r\n");
      markup.SU("    text-align:center;\r\n");
      markup.SU("}\r\n");

      markup.SU("/* Prevent border-collapse:collapse from bleeding through in IE6, IE7 */\r\n");
      markup.SU("#" + id + "container_c.yui-overlay-hidden table {\r\n");
      markup.SU("    *display:none;\r\n");
      markup.SU("}\r\n");

      markup.SU("/* Remove calendar's border and set padding in ems instead of px, so we can specify an width in ems for the container */\r\n");
      // This targets the div that the dialog body is set to, so these rules style the calendar
      // itself.
      markup.SU("#" + id + "cal {\r\n");
      markup.SU("    border:none;\r\n");
      markup.SU("    padding:1em;\r\n");
      markup.SU("}\r\n");

      markup.SU("/* Datefield look/feel */\r\n");
      // The .datefield rules carry no id prefix, so each picker on a page emits the same shared
      // rules again.
      markup.SU(".datefield {\r\n");
      markup.SU("    position:relative;\r\n");
      markup.SU("    left:10px;\r\n");
      markup.SU("    white-space:nowrap;\r\n");
      markup.SU("    padding:5px;\r\n");
      markup.SU("}\r\n");

      markup.SU(".datefield input,\r\n");
      markup.SU(".datefield button,\r\n");
      markup.SU(".datefield label  {\r\n");
      markup.SU("    vertical-align:middle;\r\n");
      markup.SU("}\r\n");

      markup.SU(".datefield label  {\r\n");
      markup.SU("    font-weight:bold;\r\n");
      markup.SU("}\r\n");

      markup.SU(".datefield button  {\r\n");
      markup.SU("");
      markup.SU("    margin-left:2px;\r\n");
      markup.SU("}\r\n");

      markup.SU(".datefield button img {\r\n");
      markup.SU("    padding:0;\r\n");
      markup.SU("    margin:0;\r\n");
      markup.SU("    vertical-align:middle;\r\n");
      markup.SU("}\r\n");
      markup.SU("</style>\r\n");

      markup.SU("<script type='text/javascript'>\r\n");

      // The page-global State starts as 'set' only when a start date survived validation. The
      // select handler is the only emitted code that changes it, and it sets it to 'set'.
      if ((startDate != "") && (startDate != null))
      {
        markup.SU("var " + id + "State = 'set';\r\n");
      }
      else
      {
        markup.SU("var " + id + "State = 'unset';\r\n");
      }
      markup.SU("YAHOO.util.Event.onDOMReady(function(){\r\n");
      markup.SU("    var Event = YAHOO.util.Event,\r\n");
      markup.SU("        Dom = YAHOO.util.Dom,\r\n");
      markup.SU("        " + id + "dialog,\r\n");
      markup.SU("        " + id + "calendar;\r\n");

      markup.SU("    var " + id + "showBtn = Dom.get('" + id + "show');\r\n");
      // The first click builds the dialog and the calendar, each guarded by a falsy check. Later
      // clicks only re-page the calendar and show the dialog.
      markup.SU("    Event.on(" + id + "showBtn, 'click', function() {\r\n");
      markup.SU("       // Lazy Dialog Creation - Wait to create the Dialog, and setup document click listeners, until the first time the button is clicked.\r\n");
      markup.SU("       if (!" + id + "dialog) {\r\n");
      markup.SU("           // Hide Calendar if we click anywhere in the document other than the calendar\r\n");

      // Clicks outside both the dialog and the show button hide the dialog. Excluding the button
      // keeps clicks on it from hiding the dialog.
      markup.SU("           Event.on(document, 'click', function(e) {\r\n");
      markup.SU("               var " + id + "el = Event.getTarget(e);\r\n");
      markup.SU("               var " + id + "dialogEl = " + id + "dialog.element;\r\n");
      markup.SU("               if (" + id + "el != " + id + "dialogEl && !Dom.isAncestor(" + id + "dialogEl, " + id + "el) && " +
          id + "el != " + id + "showBtn && !Dom.isAncestor(" + id + "showBtn, " + id + "el)) {\r\n");
      markup.SU("                   " + id + "dialog.hide();\r\n");
      markup.SU("               }\r\n");
      markup.SU("           });\r\n");

      markup.SU("           function " + id + "resetHandler() {\r\n");
      markup.SU("               // Reset the current calendar page to the select date, or\r\n");
      markup.SU("               // to today if nothing is selected.\r\n");
      markup.SU("               var " + id + "selDates = " + id + "calendar.getSelectedDates();\r\n");
      markup.SU("               var " + id + "resetDate;\r\n");

      markup.SU("               if (" + id + "selDates.length > 0) {\r\n");
      markup.SU("                   " + id + "resetDate = " + id + "selDates[0];\r\n");
      markup.SU("               } else {\r\n");
      markup.SU("                   " + id + "resetDate = " + id + "calendar.today;\r\n");
      markup.SU("               }\r\n");

      markup.SU("              " +id + "calendar.cfg.setProperty('pagedate', " + id + "resetDate);\r\n");
      markup.SU("              " + id + "calendar.render();\r\n");
      markup.SU("           }\r\n");

      markup.SU("            function " + id + "closeHandler() {\r\n");
      markup.SU("                " + id + "dialog.hide();\r\n");
      markup.SU("            }\r\n");

      // The context option anchors the dialog's top-left corner to the show button's bottom-left
      // corner. Reset is the default button.
      markup.SU("            " + id + "dialog = new YAHOO.widget.Dialog('" + id + "container', {\r\n");
      markup.SU("                    visible:false,\r\n");
      markup.SU("                    context:['" + id + "show', 'tl', 'bl'],\r\n");
      markup.SU("                    buttons:[ {text:'Reset', handler: " + id + "resetHandler, isDefault:true}, {text:'Close', handler: " + id + "closeHandler}],\r\n");
      markup.SU("                    draggable:false,\r\n");
      markup.SU("                    close:true\r\n");
      markup.SU("                });\r\n");

      // These three unindented lines still run inside the first-click block, before the showEvent
      // subscription.
      markup.SU(id + "dialog.setHeader('Pick A Date');\r\n");
      markup.SU(id + "dialog.setBody('<div id=\"" + id + "cal\"></div>');\r\n");
      markup.SU(id + "dialog.render(document.body);\r\n");

      markup.SU("                " + id + "dialog.showEvent.subscribe(function() {\r\n");
      markup.SU("                    if (YAHOO.env.ua.ie) {\r\n");
      markup.SU("                        // Since we're hiding the table using yui-overlay-hidden, we\r\n");
      markup.SU("                        // want to let the dialog know that the content size has changed, when\r\n");
      markup.SU("                        // shown\r\n");
      markup.SU("                        " + id + "dialog.fireEvent('changeContent');\r\n");
      markup.SU("                    }\r\n");
      markup.SU("                });\r\n");
      markup.SU("            }\r\n");

      markup.SU("            // Lazy Calendar Creation - Wait to create the Calendar until the first time the button is clicked.\r\n");
      markup.SU("            if (!" + id + "calendar) {\r\n");
      // The calendar is rendered into the id + "cal" div, which exists only after the dialog has
      // been rendered above.
      markup.SU("                " + id + "calendar = new YAHOO.widget.Calendar('" + id + "cal', {\r\n");
      markup.SU("                    iframe:false,          // Turn iframe off, since container has iframe support.\r\n");
      markup.SU("                    hide_blank_weeks:true  // Enable, to demonstrate how we handle changing height, using changeContent\r\n");
      markup.SU("                });\r\n");
      markup.SU("                " + id + "calendar.render();\r\n");
      // The handler reads p_aArgs[0][0] as year, month and day at indices 0, 1 and 2. For example,
      // month 3 and day 7 produce "3/7/" followed by the year, without the zero padding of the
      // MM/dd/yyyy start value. The value is written through jQuery, which is why the jquery
      // resource is requested.
      markup.SU("                " + id + "calendar.selectEvent.subscribe(function(p_sType, p_aArgs) {\r\n");
      markup.SU("                    " + id + "State = 'set';\r\n");
      markup.SU("                        var aDate, nMonth, nDay, nYear;\r\n");
      markup.SU("                        if (p_aArgs) {\r\n");
      markup.SU("                            aDate = p_aArgs[0][0];\r\n");
      markup.SU("                            nMonth = aDate[1];\r\n");
      markup.SU("                            nDay = aDate[2];\r\n");
      markup.SU("                            nYear = aDate[0];\r\n");
      markup.SU("                            //tButton.set('label', (nMonth + '/' + nDay + '/' + nYear));\r\n");
      markup.SU("                            // Sync the Calendar instance's selected date with the date form fields\r\n");
      markup.SU("                           // Dom.get('" + id + "date').value = nMonth + '/' + nDay + '/' + nYear;\r\n");
      markup.SU("                            $('#" + id + "date').val(nMonth + '/' + nDay + '/' + nYear);\r\n");
      markup.SU("                            " + id + "State = 'set';\r\n");
      markup.SU("                        }\r\n");
      markup.SU("                    " + id + "dialog.hide();\r\n");
      // The callback call is emitted only when Uni.MB does not return true for it. It runs after
      // the dialog hides.
      if (Uni.MB(callback) != true)
      {
        markup.SU(callback + "();\r\n");
      }
      markup.SU("                });\r\n");

      markup.SU("                " + id + "calendar.renderEvent.subscribe(function() {\r\n");
      markup.SU("                    // Tell Dialog it's contents have changed, which allows\r\n");
      markup.SU("                    // container to redraw the underlay (for IE6/Safari2)\r\n");
      markup.SU("                    " + id + "dialog.fireEvent('changeContent');\r\n");
      markup.SU("                });\r\n");
      markup.SU("            }\r\n");

      // On every click the calendar is paged to the first selected date, if there is one, before
      // the dialog shows.
      markup.SU("            var " + id + "seldate = " + id + "calendar.getSelectedDates();\r\n");

      markup.SU("            if (" + id + "seldate.length > 0) {\r\n");
      markup.SU("                // Set the pagedate to show the selected date if it exists\r\n");
      markup.SU("                " + id + "calendar.cfg.setProperty('pagedate', " + id + "seldate[0]);\r\n");
      markup.SU("                " + id + "calendar.render();\r\n");
      markup.SU("            }\r\n");
      markup.SU("            " + id + "dialog.show();\r\n");
      markup.SU("        });\r\n");
      markup.SU("    });\r\n");
      markup.SU("</script>\r\n");
      markup.SU("<div class='" + id + "box'>\r\n");
      markup.SU("   <div class='datefield'>\r\n");
      // The label and startDate are HTML-encoded before going into text and the value attribute.
      // The id goes in as is, since its characters were restricted at the top.
      markup.SU("      <label for='" + id + "date'>" + WebUtility.HtmlEncode(label) + " </label><input type='text' id='" + id + "date' name='" + id + "date' value='" + WebUtility.HtmlEncode(startDate) + "' />\r\n");
      markup.SU("" +
          "\t\t\t\t\t\t<button class='" + id + "button' type='button' id='" + id + "show' title='Show Calendar'>\r\n");
      // The image source is encoded as well because imgPath is taken unchecked from the fifth
      // parameter.
      markup.SU("\t\t\t\t\t\t\t<img src='" + WebUtility.HtmlEncode(imgSrc) + "' width='25' height='19' alt='Calendar' >\r\n");
      markup.SU("\t\t\t\t\t\t</button>\r\n");
      markup.SU("   </div>\r\n");
      markup.SU("</div>\r\n");

      result = resources + markup.ToString();
      return result;
    }

    /// <summary>
    /// Stops at the first character that is not a letter, digit, '_', '$', or, when allowDots is
    /// set, '.'. char.IsLetterOrDigit also accepts non-ASCII letters and digits. Null is treated as
    /// an empty string, and an empty string yields true. For example, "my.fn" passes with allowDots
    /// set and fails without it.
    /// </summary>
    private static bool IsScriptName(String value, bool allowDots)
    {
      foreach (char c in value ?? "")
      {
        if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || (allowDots && c == '.')))
        {
          return false;
        }
      }
      return true;
    }

  }

}
