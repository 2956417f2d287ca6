/*
 * Builds an HTML fragment for a YUI date picker from positional formatter parameters. JM returns a
 * fixed descriptor of the inputs, and rZ validates up to five of them (id, label, start date,
 * callback, image path). rZ then returns the output of the AKK.h calls followed by a generated
 * style block, script and markup. The id becomes the prefix of every element id, scoped CSS
 * selector and JavaScript variable, so two pickers with different ids on one page use separate
 * names. In the generated script, the dialog and calendar are only created on the first click of
 * the show button.
 */
using System;
using System.Windows.Forms;
using dlo150H;
using Microsoft.VisualBasic;

namespace dlo150H
{
	/// <summary>
	/// JM keeps no state and rZ works only on locals, so one instance can answer any number of
	/// calls.
	/// </summary>
	internal class AKx : AAG
	{


		/// <summary>
		/// The input order in this descriptor matches the parameterList indexes that rZ reads (id
		/// 0, label 1, startdate 2, callback 3, imgpath 4), and the imgpath default '.' matches
		/// rZ's initial image directory.
		/// </summary>
		public string JM()
		{
			string dmp = "<rsb:info title='[rss:attr | yuidatepicker(id[, label][, startdate][, callback][, imgpath])]' desc='Creates a date picker UI element.'><ns prefix=HTML             name=http://www.formatter-ns.example/formatters/html /><input name='id' desc='Unique Id for the date picker element.' required='true' default=''/><input name='label' desc='The optional label of the date picker element.' default=''/><input name='startdate' desc='The optional initial date value.' default=''/><input name='callback' desc='The optional name of the JavaScript function to call after the date is selected.' default=''/><input name='imgpath' desc='The optional image path of the date picker.' default='.'/><output desc='YUI date picker UI element.'/></rsb:info>";
			return dmp;
		}


		/// <summary>
		/// Each generated line is passed to sb.eL in a fixed order: style rules first, then the
		/// script that looks up elements by id, then the markup that carries those ids.
		/// </summary>
		public string rZ(string[] args, string[] parameterList)
		{

			// Carriage return plus line feed, appended to most emitted lines so the generated page
			// source is split into lines.
			string CRLF = ((char)13).ToString() + ((char)10).ToString();
			// cai holds the id, ild the label, ile the start date, ilf the callback name and ilg
			// the image directory; ilg starts as "." so the image defaults to "./calendar.png".
			string cai = "";
			string ilk = null;
			string ild = "";
			string ile = "";
			string ilf = "";
			string ilg = ".";

			string imgFile = null;

			DateTime ValueDate;

			// An empty list fails here, before any parameter is read, because the id is required.
			if (parameterList.Length < 1)
			{
				throw new AqH(AsH.@in(this), "YuiDatePicker Formatter requires an Id parameter.");
			}

			if (parameterList.Length > 0)
			{
				cai = parameterList[0];
				// Only letters, decimal digits, underscore and dollar are allowed, because the id
				// is pasted into JavaScript identifiers and CSS selectors; "start_1" passes,
				// "my-date" fails on the hyphen, and \z rejects a trailing newline. An empty id
				// also matches the pattern.
				if (!System.Text.RegularExpressions.Regex.IsMatch(cai ?? "", @"^[\p{L}\p{Nd}_$]*\z"))
				{
					throw new AqH(AsH.@in(this), "YuiDatePicker id parameter is incorrect.");
				}
			}

			// The label is taken only when AsH.YY returns false for it; otherwise ild stays "".
			if (parameterList.Length > 1 && !(AsH.YY(parameterList[1])))
			{
				ild = parameterList[1];
			}

			if (parameterList.Length > 2 && !(AsH.YY(parameterList[2])))
			{
				ile = parameterList[2];
				try
				{
					// The parsed date is rewritten with the month/day/year pattern, which is the
					// same order that the select handler later writes into the input.
					ValueDate = AsH.iq(ile);
					ile = AsH.pr(ValueDate, "MM'/'dd'/'yyyy");
				}
				catch (Exception)
				{
					// Any exception from parsing or formatting becomes an AqH that names the raw
					// value; the original exception is not kept.
					throw new AqH(AsH.@in(this), "YuiDatePicker date parameter is incorrect " + ile);
				}
			}

			if (parameterList.Length > 3 && !(AsH.YY(parameterList[3])))
			{
				ilf = parameterList[3];
			}
			// Unlike parameters 1 to 3, the image path is not checked with AsH.YY, so an empty
			// fifth parameter gives "/calendar.png".
			if (parameterList.Length > 4)
			{
				ilg = parameterList[4];
			}

			// Example: "." gives "./calendar.png" and "img" gives "img/calendar.png".
			imgFile = ilg + "/calendar.png";

			// The four AKK.h results are concatenated in this order and placed ahead of all
			// generated content. They name the YUI files and jQuery that the script uses through
			// YAHOO.util, YAHOO.widget and $.
			ilk = AKK.h("/build/fonts/fonts-min.css,/build/button/assets/skins/sam/button.css,/build/container/assets/skins/sam/container.css,/build/calendar/assets/skins/sam/calendar.css", "css");
			ilk += AKK.h("/build/yahoo-dom-event/yahoo-dom-event.js,/build/dragdrop/dragdrop-min.js,/build/element/element-min.js,/build/button/button-min.js,/build/container/container-min.js,/build/calendar/calendar-min.js", "javascript");
			ilk += AKK.h("jquery", "jquery");
			ilk += AKK.h("clearBody", "clearBody");

			var sb = new Aop();


			// Every rule below is scoped by an id-prefixed selector except the .datefield rules,
			// which all pickers on a page share.
			sb.eL("<style type='text/css'>" + CRLF);
			sb.eL("/* Clear calendar's float, using dialog inbuilt form element */" + CRLF);
			sb.eL("#" + cai + "container .bd form {" + CRLF);
			sb.eL("  clear:left;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL("/* Have calendar squeeze upto bd bounding box */" + CRLF);
			sb.eL("#" + cai + "container .bd {" + CRLF);
			sb.eL("    padding:0;" + CRLF);
			sb.eL("}");
			sb.eL("#" + cai + "container .hd {" + CRLF);
			sb.eL("    text-align:left;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL("/* Center buttons in the footer */" + CRLF);
			sb.eL("#" + cai + "container .ft .button-group {" + CRLF);
			sb.eL("    text-align:center;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL("/* Prevent border-collapse:collapse from bleeding through in IE6, IE7 */" + CRLF);
			sb.eL("#" + cai + "container_c.yui-overlay-hidden table {" + CRLF);
			sb.eL("    *display:none;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL("/* Remove calendar's border and set padding in ems instead of px, so we can specify an width in ems for the container */" + CRLF);
			sb.eL("#" + cai + "cal {" + CRLF);
			sb.eL("    border:none;" + CRLF);
			sb.eL("    padding:1em;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL("/* Datefield look/feel */" + CRLF);
			sb.eL(".datefield {" + CRLF);
			sb.eL("    position:relative;" + CRLF);
			sb.eL("    left:10px;" + CRLF);
			sb.eL("    white-space:nowrap;" + CRLF);
			sb.eL("    padding:5px;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL(".datefield input," + CRLF);
			sb.eL(".datefield button," + CRLF);
			sb.eL(".datefield label  {" + CRLF);
			sb.eL("    vertical-align:middle;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL(".datefield label  {" + CRLF);
			sb.eL("    font-weight:bold;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL(".datefield button  {" + CRLF);
			sb.eL("");
			sb.eL("    margin-left:2px;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL(".datefield button img {" + CRLF);
			sb.eL("    padding:0;" + CRLF);
			sb.eL("    margin:0;" + CRLF);
			sb.eL("    vertical-align:middle;" + CRLF);
			sb.eL("}" + CRLF);
			sb.eL("</style>" + CRLF);

			sb.eL("<script type='text/javascript'>" + CRLF);
			// ile is still "" unless a start date was accepted, so the page starts 'unset' without
			// one and 'set' with one.
			if (!(ile != "") || ile == null)
				sb.eL("var " + cai + "State = 'unset';" + CRLF);
			else 
				sb.eL("var " + cai + "State = 'set';" + CRLF);

			// On DOM ready only the button lookup and its click handler are set up; the dialog and
			// calendar variables stay undefined until the first click.
			sb.eL("YAHOO.util.Event.onDOMReady(function(){" + CRLF);
			sb.eL("    var Event = YAHOO.util.Event," + CRLF);
			sb.eL("        Dom = YAHOO.util.Dom," + CRLF);
			sb.eL("        " + cai + "dialog," + CRLF);
			sb.eL("        " + cai + "calendar;" + CRLF);

			sb.eL("    var " + cai + "showBtn = Dom.get('" + cai + "show');" + CRLF);
			sb.eL("    Event.on(" + cai + "showBtn, 'click', function() {" + CRLF);

			sb.eL("       // Lazy Dialog Creation - Wait to create the Dialog, and setup document click listeners, until the first time the button is clicked." + CRLF);
			// The block runs once per page. Its document listener hides the dialog on clicks
			// outside it, and it ignores the show button so the opening click does not hide the
			// dialog it is opening.
			sb.eL("       if (!" + cai + "dialog) {" + CRLF);

			sb.eL("           // Hide Calendar if we click anywhere in the document other than the calendar" + CRLF);
			sb.eL("           Event.on(document, 'click', function(e) {" + CRLF);
			sb.eL("               var " + cai + "el = Event.getTarget(e);" + CRLF);
			sb.eL("               var " + cai + "dialogEl = " + cai + "dialog.element;" + CRLF);
			sb.eL("               if (" + cai + "el != " + cai + "dialogEl && !Dom.isAncestor(" + cai + "dialogEl, " + cai + "el) && " + cai + "el != " + cai + "showBtn && !Dom.isAncestor(" + cai + "showBtn, " + cai + "el)) {" + CRLF);
			sb.eL("                   " + cai + "dialog.hide();" + CRLF);
			sb.eL("               }" + CRLF);
			sb.eL("           });" + CRLF);

			// Moves the visible month to the first selected date, or to today when nothing is
			// selected, then redraws.
			sb.eL("           function " + cai + "resetHandler() {" + CRLF);
			sb.eL("               // Reset the current calendar page to the select date, or" + CRLF);
			sb.eL("               // to today if nothing is selected." + CRLF);
			sb.eL("               var " + cai + "selDates = " + cai + "calendar.getSelectedDates();" + CRLF);
			sb.eL("               var " + cai + "resetDate;" + CRLF);

			sb.eL("               if (" + cai + "selDates.length > 0) {" + CRLF);
			sb.eL("                   " + cai + "resetDate = " + cai + "selDates[0];" + CRLF);
			sb.eL("               } else {" + CRLF);
			sb.eL("                   " + cai + "resetDate = " + cai + "calendar.today;" + CRLF);
			sb.eL("               }" + CRLF);

			sb.eL("              " + cai + "calendar.cfg.setProperty('pagedate', " + cai + "resetDate);" + CRLF);
			sb.eL("              " + cai + "calendar.render();" + CRLF);
			sb.eL("           }" + CRLF);

			sb.eL("            function " + cai + "closeHandler() {" + CRLF);
			sb.eL("                " + cai + "dialog.hide();" + CRLF);
			sb.eL("            }" + CRLF);


			// The context pair 'tl','bl' puts the dialog's top-left corner at the show button's
			// bottom-left corner. The body div with id cai+"cal" must be rendered before the
			// calendar is built into it below.
			sb.eL("            " + cai + "dialog = new YAHOO.widget.Dialog('" + cai + "container', {" + CRLF);
			sb.eL("                    visible:false," + CRLF);
			sb.eL("                    context:['" + cai + "show', 'tl', 'bl']," + CRLF);
			sb.eL("                    buttons:[ {text:'Reset', handler: " + cai + "resetHandler, isDefault:true}, {text:'Close', handler: " + cai + "closeHandler}]," + CRLF);
			sb.eL("                    draggable:false," + CRLF);
			sb.eL("                    close:true" + CRLF);
			sb.eL("                });" + CRLF);

			sb.eL("" + cai + "dialog.setHeader('Pick A Date');" + CRLF);
			sb.eL("" + cai + "dialog.setBody('<div id=\"" + cai + "cal\"></div>');" + CRLF);
			sb.eL("" + cai + "dialog.render(document.body);" + CRLF);

			sb.eL("                " + cai + "dialog.showEvent.subscribe(function() {" + CRLF);
			sb.eL("                    if (YAHOO.env.ua.ie) {" + CRLF);
			sb.eL("                        // Since we're hiding the table using yui-overlay-hidden, we" + CRLF);
			sb.eL("                        // want to let the dialog know that the content size has changed, when" + CRLF);
			sb.eL("                        // shown" + CRLF);
			sb.eL("                        " + cai + "dialog.fireEvent('changeContent');" + CRLF);
			sb.eL("                    }" + CRLF);
			sb.eL("                });" + CRLF);
			sb.eL("            }" + CRLF);

			sb.eL("            // Lazy Calendar Creation - Wait to create the Calendar until the first time the button is clicked." + CRLF);
			// This runs in the same first click, after the dialog has rendered the div that the
			// calendar targets.
			sb.eL("            if (!" + cai + "calendar) {" + CRLF);
			sb.eL("                " + cai + "calendar = new YAHOO.widget.Calendar('" + cai + "cal', {" + CRLF);
			sb.eL("                    iframe:false,          // Turn iframe off, since container has iframe support." + CRLF);
			sb.eL("                    hide_blank_weeks:true  // Enable, to demonstrate how we handle changing height, using changeContent" + CRLF);
			sb.eL("                });" + CRLF);
			sb.eL("                " + cai + "calendar.render();" + CRLF);
			// The indexes read from p_aArgs[0][0] are 0 for year, 1 for month and 2 for day. They
			// are written into the input with id cai+"date" as month/day/year via jQuery, after
			// which the state is set and the dialog is hidden.
			sb.eL("                " + cai + "calendar.selectEvent.subscribe(function(p_sType, p_aArgs) {" + CRLF);
			sb.eL("                    " + cai + "State = 'set';" + CRLF);
			sb.eL("                        var aDate, nMonth, nDay, nYear;" + CRLF);
			sb.eL("                        if (p_aArgs) {" + CRLF);
			sb.eL("                            aDate = p_aArgs[0][0];" + CRLF);
			sb.eL("                            nMonth = aDate[1];" + CRLF);
			sb.eL("                            nDay = aDate[2];" + CRLF);
			sb.eL("                            nYear = aDate[0];" + CRLF);
			sb.eL("                            //tButton.set('label', (nMonth + '/' + nDay + '/' + nYear));" + CRLF);

			sb.eL("                            // Sync the Calendar instance's selected date with the date form fields" + CRLF);
			sb.eL("                           // Dom.get('" + cai + "date').value = nMonth + '/' + nDay + '/' + nYear;" + CRLF);
			sb.eL("                            $('#" + cai + "date').val(nMonth + '/' + nDay + '/' + nYear);" + CRLF);
			sb.eL("                            " + cai + "State = 'set';" + CRLF);
			sb.eL("                        }" + CRLF);
			sb.eL("                    " + cai + "dialog.hide();" + CRLF);

			// When a callback name is given, a call with no arguments is emitted inside the select
			// handler after the dialog is hidden, so it runs after each selection.
			if (!(AsH.YY(ilf)))
				sb.eL(ilf + "();" + CRLF);

			sb.eL("                });" + CRLF);

			sb.eL("                " + cai + "calendar.renderEvent.subscribe(function() {" + CRLF);
			sb.eL("                    // Tell Dialog it's contents have changed, which allows" + CRLF);
			sb.eL("                    // container to redraw the underlay (for IE6/Safari2)" + CRLF);
			sb.eL("                    " + cai + "dialog.fireEvent('changeContent');" + CRLF);
			sb.eL("                });" + CRLF);
			sb.eL("            }" + CRLF);

			// This runs on every click, not just the first: if a date is selected, the calendar
			// pages to it before the dialog is shown.
			sb.eL("            var " + cai + "seldate = " + cai + "calendar.getSelectedDates();" + CRLF);
			sb.eL("            if (" + cai + "seldate.length > 0) {" + CRLF);
			sb.eL("                // Set the pagedate to show the selected date if it exists" + CRLF);
			sb.eL("                " + cai + "calendar.cfg.setProperty('pagedate', " + cai + "seldate[0]);" + CRLF);
			sb.eL("                " + cai + "calendar.render();" + CRLF);
			sb.eL("            }" + CRLF);

			sb.eL("            " + cai + "dialog.show();" + CRLF);
			sb.eL("        });" + CRLF);
			sb.eL("    });" + CRLF);
			sb.eL("</script>" + CRLF);
			// The ids cai+"date" and cai+"show" must match the ones the script looks up. The label
			// and image path are HTML-encoded before they are inserted.
			sb.eL("<div class='" + cai + "box'>" + CRLF);
			sb.eL("   <div class='datefield'>" + CRLF);
			sb.eL("      <label for='" + cai + "date'>" + System.Net.WebUtility.HtmlEncode(ild) + " </label><input type='text' id='" + cai + "date' name='" + cai + "date' value='" + ile + "' />" + CRLF);

			sb.eL("						<button class='" + cai + "button' type='button' id='" + cai + "show' title='Show Calendar'>" + CRLF);
			sb.eL("							<img src='" + System.Net.WebUtility.HtmlEncode(imgFile) + "' width='25' height='19' alt='Calendar' >" + CRLF);
			sb.eL("						</button>" + CRLF);
			sb.eL("   </div>" + CRLF);
			sb.eL("</div>" + CRLF);


			// The AKK.h output comes first so that the resources it names precede the script that
			// uses them.
			string DatePicker = ilk + sb.ToString();
			return DatePicker;
		}
	}
}
