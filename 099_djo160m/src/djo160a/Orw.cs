/*
 * Renders a YUI date picker as one HTML string. ME checks up to five positional parameters: id,
 * label, start date, callback and image path. It then joins the stylesheet and script includes
 * returned by Orn.g with an inline style block, an inline script, and the markup for a text field
 * and a button. The id is spliced into each CSS selector, element id and JavaScript variable it
 * emits, so each picker on a page gets its own names. The script builds the YUI Dialog and
 * Calendar only on the first button click and copies the chosen date into the text field. iO
 * returns the formatter's descriptor, which is also passed to each OPg that ME throws.
 */
using System;
using System.Net;
using System.Text;

namespace djo160a
{
    class Orw : bF
    {
        /// <summary>
        /// Returns a fixed descriptor listing the five inputs in the order ME reads them, with id
        /// required and imgpath defaulting to '.', matching the defaults ME sets.
        /// </summary>
        public string iO()
        {
            string info = @"<rsb:info title='[rss:attr | yuidatepicker(id[, label][, startdate][, callback][, imgpath])]' desc='Creates a date picker UI element.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='id' desc='Unique Id for the date picker element.' required='true' default=''/><input name='label' desc='The optional label of the date picker element.' default=''/><input name='startdate' desc='The optional initial date value.' default=''/><input name='callback' desc='The optional name of the JavaScript function to call after the date is selected.' default=''/><input name='imgpath' desc='The optional image path of the date picker.' default='.'/><output desc='YUI date picker UI element.'/></rsb:info>";
            return info;
        }

        /// <summary>
        /// Each optional parameter keeps its default when it is missing or empty, except imgpath,
        /// which is taken whenever present; an empty fifth parameter therefore gives an image
        /// source of '/calendar.png'.
        /// </summary>
        public string ME(string[] inputs, string[] parameters)
        {

	        // Default values
	        string id = "";
	        string label = "";
	        string date = "";
	        string callback = "";
            string imgPath = ".";
	        string imgForNotif = null;
	

	        if (parameters.Length < 1)
	        {
		        // At least one entry is required, even though that entry may be empty; the message
		        // travels in an OPg together with the iO descriptor.
		        throw new OPg(this.iO(), "YuiDatePicker Formatter requires an Id parameter.");
	        } 
			
	        if (parameters.Length > 0)
	        {
		        id = parameters[0];
		        // An empty id skips this check and is accepted, in which case the emitted names
		        // lose their prefix, e.g. the state variable becomes just 'State' and the dialog
		        // element 'container'. A non-empty id must pass IsScriptName without dots, because
		        // it is glued onto JavaScript variable names such as id + 'dialog'.
		        if (!string.IsNullOrEmpty(id) && !IsScriptName(id, false))
		        {
			        throw new OPg(this.iO(), "YuiDatePicker id parameter is incorrect.");
		        }
	        }
					
	        if (parameters.Length > 1 && !string.IsNullOrEmpty(parameters[1]))
	        {
		        label = parameters[1];
	        }
			
	        if (parameters.Length > 2 && !string.IsNullOrEmpty(parameters[2]))
	        {
				date = parameters[2];


				try
				{
					// DateTime.Parse follows the current culture, and any failure is turned into
					// an OPg naming the bad text. The quoted slashes in the format force a literal
					// '/' instead of the culture's date separator, so the field holds a two-digit
					// month, two-digit day and four-digit year.
					DateTime startDate = DateTime.Parse(date);
					date = startDate.ToString("MM'/'dd'/'yyyy");
				}
				catch (Exception)
				{
					throw new OPg(this.iO(), "YuiDatePicker date parameter is incorrect " + date);
				}
	        }

	        if (parameters.Length > 3 && !string.IsNullOrEmpty(parameters[3]))
	        {
		        callback = parameters[3];
		        // Dots are allowed so a namespaced function such as ns.fn passes, while 'ns.',
		        // '1x' or text with parentheses fails; the name is later emitted verbatim as
		        // callback + '();'.
		        if (!IsScriptName(callback, true))
		        {
			        throw new OPg(this.iO(), "YuiDatePicker callback parameter is incorrect.");
		        }
	        }			

	        if (parameters.Length > 4)
	        {
		        imgPath = parameters[4];
	        }
			
	        // The file name always follows a slash, so the default '.' yields './calendar.png' and
	        // a path already ending in '/' gives a double slash.
	        imgForNotif = imgPath + "/calendar.png";
	
	        // These lines are necessary for the plugin to work.
	        string s = "/build/fonts/fonts-min.css,/build/button/assets/skins/sam/button.css,/build/container/assets/skins/sam/container.css,/build/calendar/assets/skins/sam/calendar.css";
	        string css = Orn.g(s, "css");

	        string scripts = "/build/yahoo-dom-event/yahoo-dom-event.js,/build/dragdrop/dragdrop-min.js,/build/element/element-min.js,/build/button/button-min.js,/build/container/container-min.js,/build/calendar/calendar-min.js";
	        string javascript = Orn.g(scripts, "javascript");

	        string _jQueryScript = Orn.g("jquery", "jquery");
            string _clearBody = Orn.g("clearBody", "clearBody");

	        // These includes are placed ahead of the inline script built below, whose first
	        // statement calls YAHOO.util.Event.onDOMReady and whose select handler uses $.
	        javascript = javascript + _jQueryScript + _clearBody;
	
	        StringBuilder header = new StringBuilder();



	        // The style sets up any additional CSS which we need
	        header.Append("<style type='text/css'>\r\n");
	        header.Append("/* Clear calendar's float, using dialog inbuilt form element */\r\n");
	        // Rules prefixed with the id target only this picker's dialog, so several pickers can
	        // share a page; the .datefield rules further down are unscoped and apply to every
	        // picker.
	        header.Append("#" + id + "container .bd form {\r\n");
	        header.Append("  clear:left;\r\n");
	        header.Append("}\r\n");
	        header.Append("/* Have calendar squeeze upto bd bounding box */\r\n");
	        header.Append("#" + id + "container .bd {\r\n");
	        header.Append("    padding:0;\r\n");
	        header.Append("}");
	        header.Append("#" + id + "container .hd {\r\n");
	        header.Append("    text-align:left;\r\n");
	        header.Append("}\r\n");
	        header.Append("/* Center buttons in the footer */\r\n");
	        header.Append("#" + id + "container .ft .button-group {\r\n");
	        header.Append("    text-align:center;\r\n");
	        header.Append("}\r\n");
	        header.Append("/* Prevent border-collapse:collapse from bleeding through in IE6, IE7 */\r\n");
	        header.Append("#" + id + "container_c.yui-overlay-hidden table {\r\n");
	        header.Append("    *display:none;\r\n");
	        header.Append("}\r\n");
	        header.Append("/* Remove calendar's border and set padding in ems instead of px, so we can specify an width in ems for the container */\r\n");
	        header.Append("#" + id + "cal {\r\n");
	        header.Append("    border:none;\r\n");
	        header.Append("    padding:1em;\r\n");
	        header.Append("}\r\n");
	        header.Append("/* Datefield look/feel */\r\n");
	        header.Append(".datefield {\r\n");
	        header.Append("    position:relative;\r\n");
	        header.Append("    left:10px;\r\n");
	        header.Append("    white-space:nowrap;\r\n");
	        header.Append("    padding:5px;\r\n");
	        header.Append("}\r\n");
	        header.Append(".datefield input,\r\n");
	        header.Append(".datefield button,\r\n");
	        header.Append(".datefield label  {\r\n");
	        header.Append("    vertical-align:middle;\r\n");
	        header.Append("}\r\n");
	        header.Append(".datefield label  {\r\n");
	        header.Append("    font-weight:bold;\r\n");
	        header.Append("}\r\n");
	        header.Append(".datefield button  {\r\n");
	        header.Append("");
	        header.Append("    margin-left:2px;\r\n");
	        header.Append("}\r\n");
	        header.Append(".datefield button img {\r\n");
	        header.Append("    padding:0;\r\n");
	        header.Append("    margin:0;\r\n");
	        header.Append("    vertical-align:middle;\r\n");
	        header.Append("}\r\n");
	        header.Append("</style>\r\n");

	        // This JavaScript is to maintain a state
	        header.Append("<script type='text/javascript'>\r\n");

	        // Emits a page-level variable named id + 'State'. It is 'set' when a valid start date
	        // was given and 'unset' otherwise; the select handler later switches it to 'set'.
	        if (date != "" && date != null)
	        {
		        header.Append("var " + id + "State = 'set';\r\n");
	        }
	        else
	        {
		        header.Append("var " + id + "State = 'unset';\r\n");
	        }


	        // This is required for the whole thing to work, and it is YUI DatePicker APP part of it
	        header.Append("YAHOO.util.Event.onDOMReady(function(){\r\n");
	        // Event, Dom, the dialog and the calendar live in the onDOMReady closure, so they
	        // persist across clicks and stay undefined until the first click creates them.
	        header.Append("    var Event = YAHOO.util.Event,\r\n");
	        header.Append("        Dom = YAHOO.util.Dom,\r\n");
            header.Append("        " + id + "dialog,\r\n");
            header.Append("        " + id + "calendar;\r\n");
            header.Append("    var " + id + "showBtn = Dom.get('" + id + "show');\r\n");
            header.Append("    Event.on(" + id + "showBtn, 'click', function() {\r\n");
            header.Append("       // Lazy Dialog Creation - Wait to create the Dialog, and setup document click listeners, until the first time the button is clicked.\r\n");
            header.Append("       if (!" + id + "dialog) {\r\n");
            header.Append("           // Hide Calendar if we click anywhere in the document other than the calendar\r\n");
            // Because this registration sits inside the !dialog branch, the document listener is
            // added once per picker rather than on every click. It hides the dialog only for
            // clicks outside both the dialog and the show button.
            header.Append("           Event.on(document, 'click', function(e) {\r\n");
            header.Append("               var " + id + "el = Event.getTarget(e);\r\n");
            header.Append("               var " + id + "dialogEl = " + id + "dialog.element;\r\n");
            header.Append("               if (" + id + "el != " + id + "dialogEl && !Dom.isAncestor(" + id + "dialogEl, " + id + "el) && " + id + "el != " + id + "showBtn && !Dom.isAncestor(" + id + "showBtn, " + id + "el)) {\r\n");
            header.Append("                   " + id + "dialog.hide();\r\n");
            header.Append("               }\r\n");
            header.Append("           });\r\n");
            header.Append("           function " + id + "resetHandler() {\r\n");
            header.Append("               // Reset the current calendar page to the select date, or\r\n");
            header.Append("               // to today if nothing is selected.\r\n");
            header.Append("               var " + id + "selDates = " + id + "calendar.getSelectedDates();\r\n");
            header.Append("               var " + id + "resetDate;\r\n");
            header.Append("               if (" + id + "selDates.length > 0) {\r\n");
            header.Append("                   " + id + "resetDate = " + id + "selDates[0];\r\n");
            header.Append("               } else {\r\n");
            header.Append("                   " + id + "resetDate = " + id + "calendar.today;\r\n");
            header.Append("               }\r\n");
            // Reset moves the displayed month back to the selected date, or to today when nothing
            // is selected, and re-renders; it changes neither the selection nor the text field.
            header.Append("              " + id + "calendar.cfg.setProperty('pagedate', " + id +"resetDate);\r\n");
            header.Append("              " + id + "calendar.render();\r\n");
            header.Append("           }\r\n");
            header.Append("            function " + id + "closeHandler() {\r\n");
            header.Append("                " + id + "dialog.hide();\r\n");
            header.Append("            }\r\n");
            header.Append("            " + id + "dialog = new YAHOO.widget.Dialog('" + id + "container', {\r\n");
            header.Append("                    visible:false,\r\n");
            header.Append("                    context:['" + id + "show', 'tl', 'bl'],\r\n");
            header.Append("                    buttons:[ {text:'Reset', handler: " + id + "resetHandler, isDefault:true}, {text:'Close', handler: " + id + "closeHandler}],\r\n");
            header.Append("                    draggable:false,\r\n");
            header.Append("                    close:true\r\n");
            header.Append("                });\r\n");
            header.Append(id + "dialog.setHeader('Pick A Date');\r\n");
            // The id + 'cal' div exists only in this dialog body, so the dialog must be given its
            // body and rendered before the calendar below attaches to that element.
            header.Append(id + "dialog.setBody('<div id=\"" + id + "cal\"></div>');\r\n");
            header.Append(id + "dialog.render(document.body);\r\n");
            header.Append("                " + id + "dialog.showEvent.subscribe(function() {\r\n");
            // On Internet Explorer only, each show fires changeContent so the container measures
            // again the table that the yui-overlay-hidden style rule hides.
            header.Append("                    if (YAHOO.env.ua.ie) {\r\n");
            header.Append("                        // Since we're hiding the table using yui-overlay-hidden, we\r\n");
            header.Append("                        // want to let the dialog know that the content size has changed, when\r\n");
            header.Append("                        // shown\r\n");
            header.Append("                        " + id + "dialog.fireEvent('changeContent');\r\n");
            header.Append("                    }\r\n");
            header.Append("                });\r\n");
            header.Append("            }\r\n");
            header.Append("            // Lazy Calendar Creation - Wait to create the Calendar until the first time the button is clicked.\r\n");
            // Runs only on the first click, after the branch above has rendered the id + 'cal' div
            // into document.body.
            header.Append("            if (!" + id + "calendar) {\r\n");
            header.Append("                " + id + "calendar = new YAHOO.widget.Calendar('" + id + "cal', {\r\n");
            header.Append("                    iframe:false,          // Turn iframe off, since container has iframe support.\r\n");
            header.Append("                    hide_blank_weeks:true  // Enable, to demonstrate how we handle changing height, using changeContent\r\n");
            header.Append("                });\r\n");
            header.Append("                " + id + "calendar.render();\r\n");
            header.Append("                " + id + "calendar.selectEvent.subscribe(function(p_sType, p_aArgs) {\r\n");
            header.Append("                    " + id + "State = 'set';\r\n");
            header.Append("                        var aDate, nMonth, nDay, nYear;\r\n");
            header.Append("                        if (p_aArgs) {\r\n");
            // The first selected date arrives as [year, month, day]. It is written into the id +
            // 'date' input as month/day/year without zero padding, so a date picked in the browser
            // can differ in width from the server-formatted start date. The $ call needs the
            // jQuery include.
            header.Append("                            aDate = p_aArgs[0][0];\r\n");
            header.Append("                            nMonth = aDate[1];\r\n");
            header.Append("                            nDay = aDate[2];\r\n");
            header.Append("                            nYear = aDate[0];\r\n");
            header.Append("                            //tButton.set('label', (nMonth + '/' + nDay + '/' + nYear));\r\n");
            header.Append("                            // Sync the Calendar instance's selected date with the date form fields\r\n");
            header.Append("                           // Dom.get('" + id + "date').value = nMonth + '/' + nDay + '/' + nYear;\r\n");
            header.Append("                            $('#" + id + "date').val(nMonth + '/' + nDay + '/' + nYear);\r\n");
            header.Append("                            " + id + "State = 'set';\r\n");
            header.Append("                        }\r\n");
            header.Append("                    " + id + "dialog.hide();\r\n");
            // When a callback passed validation, a call to it with no arguments is emitted as the
            // last statement of the select handler, after the dialog is hidden.
            if (!string.IsNullOrEmpty(callback))
            {
                header.Append(callback + "();\r\n");
            }
            header.Append("                });\r\n");
            // Every calendar render, including month changes, fires changeContent on the dialog so
            // its size follows the calendar, whose height varies because hide_blank_weeks is on.
            header.Append("                " + id + "calendar.renderEvent.subscribe(function() {\r\n");
            header.Append("                    // Tell Dialog it's contents have changed, which allows\r\n");
            header.Append("                    // container to redraw the underlay (for IE6/Safari2)\r\n");
            header.Append("                    " + id + "dialog.fireEvent('changeContent');\r\n");
            header.Append("                });\r\n");
            header.Append("            }\r\n");
            // On every click, including later ones, the calendar page is moved to the current
            // selection before the dialog is shown.
            header.Append("            var " + id + "seldate = " + id + "calendar.getSelectedDates();\r\n");
            header.Append("            if (" + id + "seldate.length > 0) {\r\n");
            header.Append("                // Set the pagedate to show the selected date if it exists\r\n");
            header.Append("                " + id + "calendar.cfg.setProperty('pagedate', " + id + "seldate[0]);\r\n");
            header.Append("                " + id + "calendar.render();\r\n");
            header.Append("            }\r\n");
            header.Append("            " + id + "dialog.show();\r\n");
            header.Append("        });\r\n");
            header.Append("    });\r\n");
            header.Append("</script>\r\n");

            header.Append("<div class='" + id + "box'>\r\n");
            header.Append("   <div class='datefield'>\r\n");
            // The input's id and name are id + 'date', the element the select handler writes to.
            // Label, date and image path are HTML-encoded, while id is inserted as it stands, its
            // characters limited by IsScriptName.
            header.Append("      <label for='" + id + "date'>" + WebUtility.HtmlEncode(label) + " </label><input type='text' id='" + id + "date' name='" + id + "date' value='" + WebUtility.HtmlEncode(date) + "' />\r\n");
            // id + 'show' is the element the inline script fetches with Dom.get and uses as the
            // dialog's context anchor, aligning the dialog's top-left corner with the button's
            // bottom-left corner.
            header.Append("\t\t\t\t\t\t" + "<button class='" + id + "button' type='button' id='" + id + "show' title='Show Calendar'>\r\n");
            header.Append("\t\t\t\t\t\t\t<img src='" + WebUtility.HtmlEncode(imgForNotif) + "' width='25' height='19' alt='Calendar' >\r\n");
            header.Append("\t\t\t\t\t\t</button>\r\n");
            header.Append("   </div>\r\n");
            header.Append("</div>\r\n");


	        
						

	        // The output order is CSS includes, then script includes (YUI list, jQuery,
	        // clearBody), then the inline style, inline script and markup.
	        string output = css + javascript + header.ToString();
	         
	        return output;
        }

        /// <summary>
        /// Splits on '.' only when allowDots is true, then requires each segment to be non-empty,
        /// not start with a digit, and contain only letters, digits, '_' or '$'.
        /// char.IsLetterOrDigit also accepts non-ASCII letters. Examples: 'pick_1' passes; with
        /// allowDots, 'ns.fn' passes but 'ns.' fails on its empty last segment; without allowDots,
        /// 'ns.fn' fails on the dot.
        /// </summary>
        private static bool IsScriptName(string name, bool allowDots)
        {
            // Null or empty input is rejected here, though ME calls this only for non-empty
            // values.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (string part in allowDots ? name.Split('.') : new string[] { name })
            {
                if (part.Length == 0 || char.IsDigit(part[0]))
                {
                    return false;
                }
                foreach (char c in part)
                {
                    if (!char.IsLetterOrDigit(c) && c != '_' && c != '$')
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
