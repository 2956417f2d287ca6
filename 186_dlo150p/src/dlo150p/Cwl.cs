/*
 * Renders a self-contained date picker as one string of markup: include output, a scoped style
 * block, a script that builds YUI Dialog and Calendar widgets, and the HTML input and button they
 * attach to. Vz reads up to five positional parameters (id, label, start date, callback, image
 * path) and checks the id and callback with IsScriptName. It then writes every fragment into one
 * buffer in page order. The id is spliced into the picker's CSS selectors, JavaScript variable
 * names and element ids, so several pickers on one page keep separate state. bi returns a fixed
 * descriptor listing the same inputs in the same order.
 */
using System;

namespace dlo150p {
  class Cwl: CCx {
    /// <summary>
    /// Returns a constant descriptor. Its input order (id, label, startdate, callback, imgpath)
    /// matches the positions Vz reads from parameters, and imgpath's default '.' matches the value
    /// imagePath starts with.
    /// </summary>
    public string bi() {
      string info = "<rsb:info title='[rss:attr | yuidatepicker(id[, label][, startdate][, callback][, imgpath])]' desc='Creates a date picker UI element.'><ns prefix=HTML             name=http://www.formatters-ns.example/formatters/html /><input name='id' desc='Unique Id for the date picker element.' required='true' default=''/><input name='label' desc='The optional label of the date picker element.' default=''/><input name='startdate' desc='The optional initial date value.' default=''/><input name='callback' desc='The optional name of the JavaScript function to call after the date is selected.' default=''/><input name='imgpath' desc='The optional image path of the date picker.' default='.'/><output desc='YUI date picker UI element.'/></rsb:info>";
      return info;
    }
    /// <summary>
    /// Builds the output from parameters alone, indexed by position. Only the id is required; each
    /// later slot is optional but sits after the earlier ones, so passing a callback also means
    /// passing slots 1 and 2.
    /// </summary>
    public string Vz(string[] values, string[] parameters) {
      string id = "";
      string includes;
      string label = "";
      string startDate = "";
      string callback = "";
      string imagePath = ".";
      string imageSrc = null;
      System.DateTime date;
      Cue buffer;
      string result;
      // An empty parameters array fails here, before anything is written.
      bool flag = parameters.Length >= 1;
      if (!flag) {
        throw new CodedException(Cru.IL(this), "YuiDatePicker Formatter requires an Id parameter.");
      }
      flag = parameters.Length <= 0;
      if (!flag) {
        id = parameters[0];
        // The id becomes part of JavaScript identifiers and CSS selectors, so dots are refused
        // here; an id like 'a.b' would yield an invalid declaration such as 'var a.bState'.
        if (!IsScriptName(id, false)) {
          throw new CodedException(Cru.IL(this), "YuiDatePicker id parameter is incorrect.");
        }
      }
      // label stays empty unless a second parameter exists and Cru.qn returns false for it; the
      // same gate applies to the start date and the callback below.
      flag = parameters.Length <= 1 || Cru.qn(parameters[1]);
      if (!flag) {
        label = parameters[1];
      }
      flag = parameters.Length <= 2 || Cru.qn(parameters[2]);
      if (!flag) {
        startDate = parameters[2];
        // The raw text is parsed and rewritten as month/day/year, the same order the select
        // handler later writes into the input. Any exception from either step becomes a
        // CodedException carrying the original input text, because startDate is reassigned only
        // after formatting succeeds.
        try {
          date = Cru.Ic(startDate);
          startDate = Cru.nt(date, "MM'/'dd'/'yyyy");
        } catch (System.Exception) {
          throw new CodedException(Cru.IL(this), "YuiDatePicker date parameter is incorrect " + startDate);
        }
      }
      flag = parameters.Length <= 3 || Cru.qn(parameters[3]);
      if (!flag) {
        callback = parameters[3];
        // Dots are allowed here so a callback can be a member path such as 'app.onPick', which is
        // emitted as 'app.onPick();'.
        if (!IsScriptName(callback, true)) {
          throw new CodedException(Cru.IL(this), "YuiDatePicker callback parameter is incorrect.");
        }
      }
      // Unlike the other optional slots, the image path is taken whenever a fifth parameter
      // exists, without the Cru.qn check.
      flag = parameters.Length <= 4;
      if (!flag) {
        imagePath = parameters[4];
      }
      // With the default '.', the image source is './calendar.png'; an imgpath of 'img' gives
      // 'img/calendar.png'.
      imageSrc = imagePath + "/calendar.png";
      // The Cwm.S fragments are collected first and placed ahead of all generated markup in the
      // result.
      includes = Cwm.S("/build/fonts/fonts-min.css,/build/button/assets/skins/sam/button.css,/build/container/assets/skins/sam/container.css,/build/calendar/assets/skins/sam/calendar.css", "css");
      includes += Cwm.S("/build/yahoo-dom-event/yahoo-dom-event.js,/build/dragdrop/dragdrop-min.js,/build/element/element-min.js,/build/button/button-min.js,/build/container/container-min.js,/build/calendar/calendar-min.js", "javascript");
      includes += Cwm.S("jquery", "jquery");
      includes += Cwm.S("clearBody", "clearBody");
      buffer = new Cue();
      // With id 'dp1', these rules target '#dp1container', '#dp1cal' and so on, so they touch only
      // this picker's dialog. The '.datefield' rules further down carry no id and apply to every
      // picker on the page.
      buffer.Mj("<style type='text/css'>\r\n");
      buffer.Mj("/* Clear calendar's float, using dialog inbuilt form element */\r\n");
      buffer.Mj("#" + id + "container .bd form {\r\n");
      buffer.Mj("  clear:left;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj("/* Have calendar squeeze upto bd bounding box */\r\n");
      buffer.Mj("#" + id + "container .bd {\r\n");
      buffer.Mj("    padding:0;\r\n");
      buffer.Mj("}");
      buffer.Mj("#" + id + "container .hd {\r\n");
      buffer.Mj("    text-align:left;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj("/* Center buttons in the footer */\r\n");
      buffer.Mj("#" + id + "container .ft .button-group {\r\n");
      buffer.Mj("    text-align:center;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj("/* Prevent border-collapse:collapse from bleeding through in IE6, IE7 */\r\n");
      buffer.Mj("#" + id + "container_c.yui-overlay-hidden table {\r\n");
      buffer.Mj("    *display:none;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj("/* Remove calendar's border and set padding in ems instead of px, so we can specify an width in ems for the container */\r\n");
      buffer.Mj("#" + id + "cal {\r\n");
      buffer.Mj("    border:none;\r\n");
      buffer.Mj("    padding:1em;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj("/* Datefield look/feel */\r\n");
      buffer.Mj(".datefield {\r\n");
      buffer.Mj("    position:relative;\r\n");
      buffer.Mj("    left:10px;\r\n");
      buffer.Mj("    white-space:nowrap;\r\n");
      buffer.Mj("    padding:5px;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj(".datefield input,\r\n");
      buffer.Mj(".datefield button,\r\n");
      buffer.Mj(".datefield label  {\r\n");
      buffer.Mj("    vertical-align:middle;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj(".datefield label  {\r\n");
      buffer.Mj("    font-weight:bold;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj(".datefield button  {\r\n");
      buffer.Mj("");
      buffer.Mj("    margin-left:2px;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj(".datefield button img {\r\n");
      buffer.Mj("    padding:0;\r\n");
      buffer.Mj("    margin:0;\r\n");
      buffer.Mj("    vertical-align:middle;\r\n");
      buffer.Mj("}\r\n");
      buffer.Mj("</style>\r\n");
      buffer.Mj("<script type='text/javascript'>\r\n");
      // The flag is true when startDate is empty or null. The State variable therefore starts as
      // 'set' only when a start date was supplied and parsed.
      flag = !(startDate != "") || startDate == null;
      if (!flag) {
        buffer.Mj("var " + id + "State = 'set';\r\n");
      } else {
        buffer.Mj("var " + id + "State = 'unset';\r\n");
      }
      // Each JavaScript name is the id plus a suffix, for example 'dp1dialog', 'dp1calendar' and
      // 'dp1showBtn', so the variables of different pickers don't collide.
      buffer.Mj("YAHOO.util.Event.onDOMReady(function(){\r\n");
      buffer.Mj("    var Event = YAHOO.util.Event,\r\n");
      buffer.Mj("        Dom = YAHOO.util.Dom,\r\n");
      buffer.Mj("        " + id + "dialog,\r\n");
      buffer.Mj("        " + id + "calendar;\r\n");
      // Each parts array is joined with string.Concat into one line of output, giving the same
      // text as the '+' joins used elsewhere.
      string[] parts = new string[5];
      parts[0] = "    var ";
      parts[1] = id;
      parts[2] = "showBtn = Dom.get('";
      parts[3] = id;
      parts[4] = "show');\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("    Event.on(" + id + "showBtn, 'click', function() {\r\n");
      // The emitted script creates the dialog only while its variable is unset, so the document
      // click listener is registered once, on the first click of the show button.
      buffer.Mj("       // Lazy Dialog Creation - Wait to create the Dialog, and setup document click listeners, until the first time the button is clicked.\r\n");
      buffer.Mj("       if (!" + id + "dialog) {\r\n");
      buffer.Mj("           // Hide Calendar if we click anywhere in the document other than the calendar\r\n");
      buffer.Mj("           Event.on(document, 'click', function(e) {\r\n");
      buffer.Mj("               var " + id + "el = Event.getTarget(e);\r\n");
      parts = new string[5];
      parts[0] = "               var ";
      parts[1] = id;
      parts[2] = "dialogEl = ";
      parts[3] = id;
      parts[4] = "dialog.element;\r\n";
      buffer.Mj(string.Concat(parts));
      // The generated test hides the dialog only when the click target is neither the dialog
      // element nor the show button, and is not inside either of them.
      parts = new string[17];
      parts[0] = "               if (";
      parts[1] = id;
      parts[2] = "el != ";
      parts[3] = id;
      parts[4] = "dialogEl && !Dom.isAncestor(";
      parts[5] = id;
      parts[6] = "dialogEl, ";
      parts[7] = id;
      parts[8] = "el) && ";
      parts[9] = id;
      parts[10] = "el != ";
      parts[11] = id;
      parts[12] = "showBtn && !Dom.isAncestor(";
      parts[13] = id;
      parts[14] = "showBtn, ";
      parts[15] = id;
      parts[16] = "el)) {\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("                   " + id + "dialog.hide();\r\n");
      buffer.Mj("               }\r\n");
      buffer.Mj("           });\r\n");
      // resetHandler moves the visible page to the first selected date, or to today when nothing
      // is selected, then re-renders. It is wired to the default 'Reset' button below.
      buffer.Mj("           function " + id + "resetHandler() {\r\n");
      buffer.Mj("               // Reset the current calendar page to the select date, or\r\n");
      buffer.Mj("               // to today if nothing is selected.\r\n");
      parts = new string[5];
      parts[0] = "               var ";
      parts[1] = id;
      parts[2] = "selDates = ";
      parts[3] = id;
      parts[4] = "calendar.getSelectedDates();\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("               var " + id + "resetDate;\r\n");
      buffer.Mj("               if (" + id + "selDates.length > 0) {\r\n");
      parts = new string[5];
      parts[0] = "                   ";
      parts[1] = id;
      parts[2] = "resetDate = ";
      parts[3] = id;
      parts[4] = "selDates[0];\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("               } else {\r\n");
      parts = new string[5];
      parts[0] = "                   ";
      parts[1] = id;
      parts[2] = "resetDate = ";
      parts[3] = id;
      parts[4] = "calendar.today;\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("               }\r\n");
      parts = new string[5];
      parts[0] = "              ";
      parts[1] = id;
      parts[2] = "calendar.cfg.setProperty('pagedate', ";
      parts[3] = id;
      parts[4] = "resetDate);\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("              " + id + "calendar.render();\r\n");
      buffer.Mj("           }\r\n");
      buffer.Mj("            function " + id + "closeHandler() {\r\n");
      buffer.Mj("                " + id + "dialog.hide();\r\n");
      buffer.Mj("            }\r\n");
      parts = new string[5];
      parts[0] = "            ";
      parts[1] = id;
      parts[2] = "dialog = new YAHOO.widget.Dialog('";
      parts[3] = id;
      parts[4] = "container', {\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("                    visible:false,\r\n");
      // Positions the dialog against the element with id plus 'show', which is the button emitted
      // near the end of the markup.
      buffer.Mj("                    context:['" + id + "show', 'tl', 'bl'],\r\n");
      parts = new string[5];
      parts[0] = "                    buttons:[ {text:'Reset', handler: ";
      parts[1] = id;
      parts[2] = "resetHandler, isDefault:true}, {text:'Close', handler: ";
      parts[3] = id;
      parts[4] = "closeHandler}],\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("                    draggable:false,\r\n");
      buffer.Mj("                    close:true\r\n");
      buffer.Mj("                });\r\n");
      buffer.Mj(id + "dialog.setHeader('Pick A Date');\r\n");
      buffer.Mj(id + "dialog.setBody('<div id=\"" + id + "cal\"></div>');\r\n");
      buffer.Mj(id + "dialog.render(document.body);\r\n");
      // In IE only, the emitted code fires changeContent each time the dialog is shown.
      buffer.Mj("                " + id + "dialog.showEvent.subscribe(function() {\r\n");
      buffer.Mj("                    if (YAHOO.env.ua.ie) {\r\n");
      buffer.Mj("                        // Since we're hiding the table using yui-overlay-hidden, we\r\n");
      buffer.Mj("                        // want to let the dialog know that the content size has changed, when\r\n");
      buffer.Mj("                        // shown\r\n");
      buffer.Mj("                        " + id + "dialog.fireEvent('changeContent');\r\n");
      buffer.Mj("                    }\r\n");
      buffer.Mj("                });\r\n");
      buffer.Mj("            }\r\n");
      buffer.Mj("            // Lazy Calendar Creation - Wait to create the Calendar until the first time the button is clicked.\r\n");
      // The calendar is built inside the div with id plus 'cal'. That div exists only after
      // setBody and render above, which is why the dialog code comes first.
      buffer.Mj("            if (!" + id + "calendar) {\r\n");
      parts = new string[5];
      parts[0] = "                ";
      parts[1] = id;
      parts[2] = "calendar = new YAHOO.widget.Calendar('";
      parts[3] = id;
      parts[4] = "cal', {\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("                    iframe:false,          // Turn iframe off, since container has iframe support.\r\n");
      buffer.Mj("                    hide_blank_weeks:true  // Enable, to demonstrate how we handle changing height, using changeContent\r\n");
      buffer.Mj("                });\r\n");
      buffer.Mj("                " + id + "calendar.render();\r\n");
      // The select handler reads aDate as [year, month, day] by index and writes 'month/day/year'
      // into the input with id plus 'date' through jQuery. It then marks State as 'set', hides the
      // dialog and finally calls the callback, if one was given.
      buffer.Mj("                " + id + "calendar.selectEvent.subscribe(function(p_sType, p_aArgs) {\r\n");
      buffer.Mj("                    " + id + "State = 'set';\r\n");
      buffer.Mj("                        var aDate, nMonth, nDay, nYear;\r\n");
      buffer.Mj("                        if (p_aArgs) {\r\n");
      buffer.Mj("                            aDate = p_aArgs[0][0];\r\n");
      buffer.Mj("                            nMonth = aDate[1];\r\n");
      buffer.Mj("                            nDay = aDate[2];\r\n");
      buffer.Mj("                            nYear = aDate[0];\r\n");
      buffer.Mj("                            //tButton.set('label', (nMonth + '/' + nDay + '/' + nYear));\r\n");
      buffer.Mj("                            // Sync the Calendar instance's selected date with the date form fields\r\n");
      buffer.Mj("                           // Dom.get('" + id + "date').value = nMonth + '/' + nDay + '/' + nYear;\r\n");
      buffer.Mj("                            $('#" + id + "date').val(nMonth + '/' + nDay + '/' + nYear);\r\n");
      buffer.Mj("                            " + id + "State = 'set';\r\n");
      buffer.Mj("                        }\r\n");
      buffer.Mj("                    " + id + "dialog.hide();\r\n");
      // The callback call is emitted only when Cru.qn(callback) is false. callback starts as an
      // empty string and is replaced only by a fourth parameter.
      flag = Cru.qn(callback);
      if (!flag) {
        buffer.Mj(callback + "();\r\n");
      }
      buffer.Mj("                });\r\n");
      buffer.Mj("                " + id + "calendar.renderEvent.subscribe(function() {\r\n");
      buffer.Mj("                    // Tell Dialog it's contents have changed, which allows\r\n");
      buffer.Mj("                    // container to redraw the underlay (for IE6/Safari2)\r\n");
      buffer.Mj("                    " + id + "dialog.fireEvent('changeContent');\r\n");
      buffer.Mj("                });\r\n");
      buffer.Mj("            }\r\n");
      // On every click, before the dialog is shown, the calendar page moves to the first selected
      // date if there is one, so reopening shows the last pick.
      parts = new string[5];
      parts[0] = "            var ";
      parts[1] = id;
      parts[2] = "seldate = ";
      parts[3] = id;
      parts[4] = "calendar.getSelectedDates();\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("            if (" + id + "seldate.length > 0) {\r\n");
      buffer.Mj("                // Set the pagedate to show the selected date if it exists\r\n");
      parts = new string[5];
      parts[0] = "                ";
      parts[1] = id;
      parts[2] = "calendar.cfg.setProperty('pagedate', ";
      parts[3] = id;
      parts[4] = "seldate[0]);\r\n";
      buffer.Mj(string.Concat(parts));
      buffer.Mj("                " + id + "calendar.render();\r\n");
      buffer.Mj("            }\r\n");
      buffer.Mj("            " + id + "dialog.show();\r\n");
      buffer.Mj("        });\r\n");
      buffer.Mj("    });\r\n");
      buffer.Mj("</script>\r\n");
      // These element ids must match the script: id plus 'date' is the input the select handler
      // fills, and id plus 'show' is the button found by Dom.get and used as the dialog context.
      buffer.Mj("<div class='" + id + "box'>\r\n");
      buffer.Mj("   <div class='datefield'>\r\n");
      parts = new string[11];
      parts[0] = "      <label for='";
      parts[1] = id;
      parts[2] = "date'>";
      // The label is HTML-encoded before it is placed between the label tags.
      parts[3] = System.Net.WebUtility.HtmlEncode(label);
      parts[4] = " </label><input type='text' id='";
      parts[5] = id;
      parts[6] = "date' name='";
      parts[7] = id;
      parts[8] = "date' value='";
      parts[9] = startDate;
      parts[10] = "' />\r\n";
      buffer.Mj(string.Concat(parts));
      parts = new string[5];
      parts[0] = "\t\t\t\t\t\t<button class='";
      parts[1] = id;
      parts[2] = "button' type='button' id='";
      parts[3] = id;
      parts[4] = "show' title='Show Calendar'>\r\n";
      buffer.Mj(string.Concat(parts));
      // The image source is HTML-encoded before it is placed in the quoted src attribute.
      buffer.Mj("\t\t\t\t\t\t\t<img src='" + System.Net.WebUtility.HtmlEncode(imageSrc) + "' width='25' height='19' alt='Calendar' >\r\n");
      buffer.Mj("\t\t\t\t\t\t</button>\r\n");
      buffer.Mj("   </div>\r\n");
      buffer.Mj("</div>\r\n");
      // The result is the include output followed by the buffer's string, so the includes come
      // before the style block.
      result = includes + buffer.ToString();
      return result;
    }
    /// <summary>
    /// Returns true when every character is a letter, digit, '_' or '$', plus '.' when allowDots is
    /// set; char.IsLetterOrDigit also accepts non-ASCII letters. For example, 'dp_1' passes and
    /// 'dp-1' fails on '-'. An empty name passes because the loop never runs.
    /// </summary>
    private static bool IsScriptName(string name, bool allowDots) {
      foreach (char c in name) {
        if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || (allowDots && c == '.'))) {
          return false;
        }
      }
      return true;
    }
  }
}
