/*
 * Turns positional string arguments into an HTML fragment for a calendar date picker. rz checks
 * the id and start date, then joins a resource string with one builder's text: a style block, a
 * script and the visible input markup. Almost every CSS selector, script variable and element id
 * is the id with a fixed suffix added, which ties the three parts together. The script runs on DOM
 * ready, creates the dialog and calendar on the first button click and writes the chosen date back
 * into the text input. dW returns a fixed description of the same five inputs.
 */
using System;
namespace dlo150T
{

    /// <summary>
    /// Pairs a fixed description (dW) with the method that builds the markup (rz), both under the
    /// SSE base type.
    /// </summary>
    internal class SUU : SSE
    {
        /// <summary>
        /// Returns a constant descriptor naming five inputs in the same order rz reads them from
        /// args: id, which is required, then label, startdate, callback and imgpath, whose default
        /// '.' matches rz's imagePath.
        /// </summary>
        public string dW()
        {
            string info = "<rsb:info title='[rss:attr | yuidatepicker(id[, label][, startdate][, callback][, imgpath])]' desc='Creates a date picker UI element.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='id' desc='Unique Id for the date picker element.' required='true' default=''/><input name='label' desc='The optional label of the date picker element.' default=''/><input name='startdate' desc='The optional initial date value.' default=''/><input name='callback' desc='The optional name of the JavaScript function to call after the date is selected.' default=''/><input name='imgpath' desc='The optional image path of the date picker.' default='.'/><output desc='YUI date picker UI element.'/></rsb:info>";
            return info;
        }

        /// <summary>
        /// The args are positional: index 0 is the id, 1 the label, 2 the start date, 3 the
        /// callback name and 4 the image path. Each missing index keeps the default set just below.
        /// </summary>
        public string rz(string[] values, string[] args)
        {
            string id = "";
            string resources;
            string label = "";
            string startDate = "";
            string callback = "";
            // Without a fifth argument the image source becomes "./calendar.png".
            string imagePath = ".";
            string imageSrc = null;
            DateTime date;
            SID builder;
            string result;
            // An empty args array throws here, before any output is built, because every generated
            // name depends on the id.
            bool condition = args.Length < 1;
            if (condition)
            {
                throw new Sah(SKh.xp(this), "YuiDatePicker Formatter requires an Id parameter.");
            }
            condition = args.Length > 0;
            if (condition)
            {
                id = args[0];
                // The id may hold only Unicode letters, decimal digits, underscores or dollar
                // signs up to the true end; \z also rejects a trailing newline. The pattern uses
                // *, so an empty id passes. A null is matched as "". Example: "due_1" yields
                // due_1State, due_1dialog and element ids due_1date and due_1show.
                if (!System.Text.RegularExpressions.Regex.IsMatch(id ?? "", @"^[\p{L}\p{Nd}_$]*\z"))
                {
                    throw new Sah(SKh.xp(this), "YuiDatePicker id parameter is incorrect.");
                }
            }
            // Label, start date and callback are each taken only when SKh.KO on the argument is
            // false. The image path at index 4 has no such check, so an empty fifth argument gives
            // "/calendar.png".
            condition = args.Length > 1 && !SKh.KO(args[1]);
            if (condition)
            {
                label = args[1];
            }
            condition = args.Length > 2 && !SKh.KO(args[2]);
            if (condition)
            {
                startDate = args[2];
                // The date text is parsed, then rewritten as two-digit month, two-digit day and
                // four-digit year. The slashes in the pattern are quoted so they are emitted as
                // literal characters. Any exception from either step is rethrown as Sah. Because
                // startDate is replaced only after both calls succeed, the message carries the
                // caller's original text.
                try
                {
                    date = SKh.xn(startDate);
                    startDate = SKh.FP(date, "MM'/'dd'/'yyyy");
                }
                catch (Exception)
                {
                    throw new Sah(SKh.xp(this), "YuiDatePicker date parameter is incorrect " + startDate);
                }
            }
            condition = args.Length > 3 && !SKh.KO(args[3]);
            if (condition)
            {
                callback = args[3];
            }
            condition = args.Length > 4;
            if (condition)
            {
                imagePath = args[4];
            }
            imageSrc = imagePath + "/calendar.png";
            // Resource entries are requested in this order: the CSS sheets for fonts, button,
            // container and calendar, then the matching scripts, then jquery and clearBody. The
            // combined string is placed before all generated markup.
            resources = SUy.O("/build/fonts/fonts-min.css,/build/button/assets/skins/sam/button.css,/build/container/assets/skins/sam/container.css,/build/calendar/assets/skins/sam/calendar.css", "css");
            resources += SUy.O("/build/yahoo-dom-event/yahoo-dom-event.js,/build/dragdrop/dragdrop-min.js,/build/element/element-min.js,/build/button/button-min.js,/build/container/container-min.js,/build/calendar/calendar-min.js", "javascript");
            resources += SUy.O("jquery", "jquery");
            resources += SUy.O("clearBody", "clearBody");
            builder = new SID();
            // Selectors are scoped by the id, so id "due" produces "#duecontainer .bd" and
            // "#duecal". Only the .datefield rules are shared by every picker on a page.
            builder.Xp("<style type='text/css'>\r\n");
            builder.Xp("/* Clear calendar's float, using dialog inbuilt form element */\r\n");
            builder.Xp("#" + id + "container .bd form {\r\n");
            builder.Xp("  clear:left;\r\n");
            builder.Xp("}\r\n");
            builder.Xp("/* Have calendar squeeze upto bd bounding box */\r\n");
            builder.Xp("#" + id + "container .bd {\r\n");
            builder.Xp("    padding:0;\r\n");
            builder.Xp("}");
            builder.Xp("#" + id + "container .hd {\r\n");
            builder.Xp("    text-align:left;\r\n");
            builder.Xp("}\r\n");
            builder.Xp("/* Center buttons in the footer */\r\n");
            builder.Xp("#" + id + "container .ft .button-group {\r\n");
            builder.Xp("    text-align:center;\r\n");
            builder.Xp("}\r\n");
            builder.Xp("/* Prevent border-collapse:collapse from bleeding through in IE6, IE7 */\r\n");
            builder.Xp("#" + id + "container_c.yui-overlay-hidden table {\r\n");
            builder.Xp("    *display:none;\r\n");
            builder.Xp("}\r\n");
            builder.Xp("/* Remove calendar's border and set padding in ems instead of px, so we can specify an width in ems for the container */\r\n");
            builder.Xp("#" + id + "cal {\r\n");
            builder.Xp("    border:none;\r\n");
            builder.Xp("    padding:1em;\r\n");
            builder.Xp("}\r\n");
            builder.Xp("/* Datefield look/feel */\r\n");
            builder.Xp(".datefield {\r\n");
            builder.Xp("    position:relative;\r\n");
            builder.Xp("    left:10px;\r\n");
            builder.Xp("    white-space:nowrap;\r\n");
            builder.Xp("    padding:5px;\r\n");
            builder.Xp("}\r\n");
            builder.Xp(".datefield input,\r\n");
            builder.Xp(".datefield button,\r\n");
            builder.Xp(".datefield label  {\r\n");
            builder.Xp("    vertical-align:middle;\r\n");
            builder.Xp("}\r\n");
            builder.Xp(".datefield label  {\r\n");
            builder.Xp("    font-weight:bold;\r\n");
            builder.Xp("}\r\n");
            builder.Xp(".datefield button  {\r\n");
            builder.Xp("");
            builder.Xp("    margin-left:2px;\r\n");
            builder.Xp("}\r\n");
            builder.Xp(".datefield button img {\r\n");
            builder.Xp("    padding:0;\r\n");
            builder.Xp("    margin:0;\r\n");
            builder.Xp("    vertical-align:middle;\r\n");
            builder.Xp("}\r\n");
            builder.Xp("</style>\r\n");
            builder.Xp("<script type='text/javascript'>\r\n");
            // The page-level State variable starts as 'set' only when a start date survived the
            // checks above, and 'unset' otherwise. The select handler below changes it to 'set'.
            condition = startDate != "" && startDate != null;
            if (condition)
            {
                builder.Xp("var " + id + "State = 'set';\r\n");
            }
            else
            {
                builder.Xp("var " + id + "State = 'unset';\r\n");
            }
            // The whole widget is wired once the DOM is ready. Only the button with id + "show"
            // gets a click listener, and everything else is built inside that listener.
            builder.Xp("YAHOO.util.Event.onDOMReady(function(){\r\n");
            builder.Xp("    var Event = YAHOO.util.Event,\r\n");
            builder.Xp("        Dom = YAHOO.util.Dom,\r\n");
            builder.Xp("        " + id + "dialog,\r\n");
            builder.Xp("        " + id + "calendar;\r\n");
            builder.Xp("    var " + id + "showBtn = Dom.get('" + id + "show');\r\n");
            builder.Xp("    Event.on(" + id + "showBtn, 'click', function() {\r\n");
            builder.Xp("       // Lazy Dialog Creation - Wait to create the Dialog, and setup document click listeners, until the first time the button is clicked.\r\n");
            // The dialog is created only on the first click. That click also registers a
            // document-wide listener that hides the dialog when a click lands outside both the
            // dialog and the show button. Including the button in that check keeps the opening
            // click from hiding the dialog again at once.
            builder.Xp("       if (!" + id + "dialog) {\r\n");
            builder.Xp("           // Hide Calendar if we click anywhere in the document other than the calendar\r\n");
            builder.Xp("           Event.on(document, 'click', function(e) {\r\n");
            builder.Xp("               var " + id + "el = Event.getTarget(e);\r\n");
            builder.Xp("               var " + id + "dialogEl = " + id + "dialog.element;\r\n");
            builder.Xp("               if (" + id + "el != " + id + "dialogEl && !Dom.isAncestor(" + id + "dialogEl, " + id + "el) && " + id + "el != " + id + "showBtn && !Dom.isAncestor(" + id + "showBtn, " + id + "el)) {\r\n");
            builder.Xp("                   " + id + "dialog.hide();\r\n");
            builder.Xp("               }\r\n");
            builder.Xp("           });\r\n");
            // Reset moves the calendar page to the first selected date. If nothing is selected it
            // falls back to the calendar's today, then renders again.
            builder.Xp("           function " + id + "resetHandler() {\r\n");
            builder.Xp("               // Reset the current calendar page to the select date, or\r\n");
            builder.Xp("               // to today if nothing is selected.\r\n");
            builder.Xp("               var " + id + "selDates = " + id + "calendar.getSelectedDates();\r\n");
            builder.Xp("               var " + id + "resetDate;\r\n");
            builder.Xp("               if (" + id + "selDates.length > 0) {\r\n");
            builder.Xp("                   " + id + "resetDate = " + id + "selDates[0];\r\n");
            builder.Xp("               } else {\r\n");
            builder.Xp("                   " + id + "resetDate = " + id + "calendar.today;\r\n");
            builder.Xp("               }\r\n");
            builder.Xp("              " + id + "calendar.cfg.setProperty('pagedate', " + id + "resetDate);\r\n");
            builder.Xp("              " + id + "calendar.render();\r\n");
            builder.Xp("           }\r\n");
            builder.Xp("            function " + id + "closeHandler() {\r\n");
            builder.Xp("                " + id + "dialog.hide();\r\n");
            builder.Xp("            }\r\n");
            // The dialog is anchored to the show button, with its top-left corner at the button's
            // bottom-left. It starts hidden and cannot be dragged.
            builder.Xp("            " + id + "dialog = new YAHOO.widget.Dialog('" + id + "container', {\r\n");
            builder.Xp("                    visible:false,\r\n");
            builder.Xp("                    context:['" + id + "show', 'tl', 'bl'],\r\n");
            builder.Xp("                    buttons:[ {text:'Reset', handler: " + id + "resetHandler, isDefault:true}, {text:'Close', handler: " + id + "closeHandler}],\r\n");
            builder.Xp("                    draggable:false,\r\n");
            builder.Xp("                    close:true\r\n");
            builder.Xp("                });\r\n");
            builder.Xp(id + "dialog.setHeader('Pick A Date');\r\n");
            // The body creates the div with id + "cal". The dialog must be rendered before the
            // calendar block below, which targets that div by id.
            builder.Xp(id + "dialog.setBody('<div id=\"" + id + "cal\"></div>');\r\n");
            builder.Xp(id + "dialog.render(document.body);\r\n");
            builder.Xp("                " + id + "dialog.showEvent.subscribe(function() {\r\n");
            builder.Xp("                    if (YAHOO.env.ua.ie) {\r\n");
            builder.Xp("                        // Since we're hiding the table using yui-overlay-hidden, we\r\n");
            builder.Xp("                        // want to let the dialog know that the content size has changed, when\r\n");
            builder.Xp("                        // shown\r\n");
            builder.Xp("                        " + id + "dialog.fireEvent('changeContent');\r\n");
            builder.Xp("                    }\r\n");
            builder.Xp("                });\r\n");
            builder.Xp("            }\r\n");
            builder.Xp("            // Lazy Calendar Creation - Wait to create the Calendar until the first time the button is clicked.\r\n");
            // The calendar is also created only once. On later clicks only the page-date
            // adjustment and dialog.show() run.
            builder.Xp("            if (!" + id + "calendar) {\r\n");
            builder.Xp("                " + id + "calendar = new YAHOO.widget.Calendar('" + id + "cal', {\r\n");
            builder.Xp("                    iframe:false,          // Turn iframe off, since container has iframe support.\r\n");
            builder.Xp("                    hide_blank_weeks:true  // Enable, to demonstrate how we handle changing height, using changeContent\r\n");
            builder.Xp("                });\r\n");
            builder.Xp("                " + id + "calendar.render();\r\n");
            // The handler reads p_aArgs[0][0] as year, month and day at indexes 0, 1 and 2. It
            // writes month/day/year into the input id + "date" through jQuery, which is why the
            // jquery resource is requested. The numbers are not padded, so month 3 and day 7 give
            // "3/7/" followed by the year, unlike the server-side MM/dd form.
            builder.Xp("                " + id + "calendar.selectEvent.subscribe(function(p_sType, p_aArgs) {\r\n");
            builder.Xp("                    " + id + "State = 'set';\r\n");
            builder.Xp("                        var aDate, nMonth, nDay, nYear;\r\n");
            builder.Xp("                        if (p_aArgs) {\r\n");
            builder.Xp("                            aDate = p_aArgs[0][0];\r\n");
            builder.Xp("                            nMonth = aDate[1];\r\n");
            builder.Xp("                            nDay = aDate[2];\r\n");
            builder.Xp("                            nYear = aDate[0];\r\n");
            builder.Xp("                            //tButton.set('label', (nMonth + '/' + nDay + '/' + nYear));\r\n");
            builder.Xp("                            // Sync the Calendar instance's selected date with the date form fields\r\n");
            builder.Xp("                           // Dom.get('" + id + "date').value = nMonth + '/' + nDay + '/' + nYear;\r\n");
            builder.Xp("                            $('#" + id + "date').val(nMonth + '/' + nDay + '/' + nYear);\r\n");
            builder.Xp("                            " + id + "State = 'set';\r\n");
            builder.Xp("                        }\r\n");
            builder.Xp("                    " + id + "dialog.hide();\r\n");
            // When a callback name is present, it is emitted as a call with no arguments. It runs
            // inside the select handler, after the dialog is hidden.
            condition = !SKh.KO(callback);
            if (condition)
            {
                builder.Xp(callback + "();\r\n");
            }
            builder.Xp("                });\r\n");
            // Each calendar render fires changeContent on the dialog, so the container can redraw
            // its underlay after the calendar changes height.
            builder.Xp("                " + id + "calendar.renderEvent.subscribe(function() {\r\n");
            builder.Xp("                    // Tell Dialog it's contents have changed, which allows\r\n");
            builder.Xp("                    // container to redraw the underlay (for IE6/Safari2)\r\n");
            builder.Xp("                    " + id + "dialog.fireEvent('changeContent');\r\n");
            builder.Xp("                });\r\n");
            builder.Xp("            }\r\n");
            // Before each show, the page date moves to the selected date, if there is one, so
            // reopening starts at the last choice.
            builder.Xp("            var " + id + "seldate = " + id + "calendar.getSelectedDates();\r\n");
            builder.Xp("            if (" + id + "seldate.length > 0) {\r\n");
            builder.Xp("                // Set the pagedate to show the selected date if it exists\r\n");
            builder.Xp("                " + id + "calendar.cfg.setProperty('pagedate', " + id + "seldate[0]);\r\n");
            builder.Xp("                " + id + "calendar.render();\r\n");
            builder.Xp("            }\r\n");
            builder.Xp("            " + id + "dialog.show();\r\n");
            builder.Xp("        });\r\n");
            builder.Xp("    });\r\n");
            builder.Xp("</script>\r\n");
            // The input id and the button id must match the ids used in the script: id + "date"
            // for the selected value and id + "show" for the click target. The label and the image
            // source pass through HtmlEncode before insertion.
            builder.Xp("<div class='" + id + "box'>\r\n");
            builder.Xp("   <div class='datefield'>\r\n");
            builder.Xp("      <label for='" + id + "date'>" + System.Net.WebUtility.HtmlEncode(label) + " </label><input type='text' id='" + id + "date' name='" + id + "date' value='" + startDate + "' />\r\n");
            builder.Xp("\t\t\t\t\t\t<button class='" + id + "button' type='button' id='" + id + "show' title='Show Calendar'>\r\n");
            builder.Xp("\t\t\t\t\t\t\t<img src='" + System.Net.WebUtility.HtmlEncode(imageSrc) + "' width='25' height='19' alt='Calendar' >\r\n");
            builder.Xp("\t\t\t\t\t\t</button>\r\n");
            builder.Xp("   </div>\r\n");
            builder.Xp("</div>\r\n");
            // The resource text always comes first, followed by the style block, the script and
            // the input markup in the order they were given to the builder.
            result = resources + builder.ToString();
            return result;
        }
    }

}
