/*
 * Formatters here turn an attribute value, or all of its values, plus string arguments into a
 * result string: path and file queries, string tests and edits, math, dates, XML flattening and
 * HTML output. Each class with a body pairs xM, which returns a fixed rsb:info descriptor of the
 * call syntax, inputs and output, with Lh, which does the work. Classes deriving from Xon or XoW
 * override Lh(string value, string[] args) for a single value. XnX, Xnv, Xnj, XnZ and XQr
 * implement Lh(string[] values, string[] args) instead. Predicates return caller-chosen
 * substitutes for "true"/"false", argument errors throw XHa tagged with Xor.EQ(this), and only XQG
 * keeps per-instance state, built in its constructor.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace rjo150g
{
	/// <summary>
	/// Evaluates the text of its first argument as an expression; the attribute values passed to Lh
	/// are not read.
	/// </summary>
	internal class XnX : jr
	{
		/// <summary>
		/// The title here is fixed text, unlike most descriptors below, which splice in
		/// Xor.EQ(this).
		/// </summary>
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | expr(expression)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Only args[0] is read. When Xor.Xk(s) holds, the text is returned as given without
		/// parsing. Otherwise XFu.X parses it and E(null) evaluates it. A parse failure, caught as
		/// XFi, becomes an Xoa whose message can point at the failing position.
		/// </summary>
		public string Lh(string[] values, string[] args) {
			string s = ""; string errstr; int i; string retVal;
			// The count check runs first so the args[0] read below cannot go out of range.
			if (args.Length < 1) {
				throw new XHa(Xor.EQ(this), "You must set one parameter.");
			}
			s = args[0];
			if ((Xor.Xk(s))) {
				retVal = s;
			} else {
				try {
					retVal = XFu.X(s).E(null);
				} catch (XFi e) {
					errstr = "Invalid expression syntax.";
					// b() is read as a position. A value above zero appends the expression between
					// two Xor.ccl pieces, then b()-1 spaces and a caret. So b() = 3 adds two
					// spaces and '^', a third-column marker. Zero or less leaves just the plain
					// message.
					if (e.b() > 0) {
						errstr = errstr + Xor.ccl + s + Xor.ccl;
						for (i = 0; i < e.b() - 1; i++) {
							errstr += " ";
						}
						errstr += "^";
					}
					throw new Xoa(errstr);
				}
			}
			return retVal;
		}
	}

	// Modifier
	internal class Xny : Xon, jr
	{
		/// <summary>
		/// The title follows whatever Xor.EQ gives for the actual instance, so subclasses such as
		/// XnG get their own title text.
		/// </summary>
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the creation time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The creation time of a file.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			XoH dt;
			System.IO.FileInfo fi;
			string tmpValue;
			// A value naming neither an existing file nor an existing directory yields an empty
			// string rather than an error. The || lets directories through as well as files.
			if (Xor.Xk(value) || !(System.IO.File.Exists(value) || System.IO.Directory.Exists(value))) {
				tmpValue = "";
			} else {
				fi = new System.IO.FileInfo(value);
				// The creation time is wrapped in XoH and rendered by ud with the "s" specifier,
				// the same specifier the modification-time modifier uses.
				dt = new XoH(fi.CreationTime);
				tmpValue = dt.ud("s");
			}
			return tmpValue;
		}				
	}

	/// <summary>
	/// Adds no members, so it behaves exactly as Xny under its own class.
	/// </summary>
	internal class XnG : Xny
	{
	}

	// Predicate
	internal class XnH: Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			// args may be null or short. Each missing slot falls back to the literal "true" or
			// "false", so with no arguments this acts as a plain boolean test.
			string ifexist = ((args != null && args.Length > 0) ? args[0] : "true");
			string ifnotexist = ((args != null && args.Length > 1) ? args[1] : "false");
			string tmpValue;
			// An empty value, or one that fails Xor.y, gives ifnotexist. No file system call is
			// made directly in this method; the test is delegated to Xor.y.
			if (Xor.Xk(value) || !Xor.y(value)) {tmpValue = ifnotexist;} else {
				tmpValue = ifexist;
			}
			return tmpValue;
		}
	}

	// Modifier
	internal class Xns : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			string tmpValue;
			if (Xor.Xk(value)) {
				tmpValue = "";
			} else {
				// Path.GetExtension keeps the leading dot and returns an empty string when there
				// is no extension: "docs/report.htm" gives ".htm", "README" gives "".
				tmpValue = Path.GetExtension(value);
			}
			return tmpValue;
		}
	}

	/// <summary>
	/// Inherits Xns unchanged.
	/// </summary>
	internal class Xna : Xns
	{
	}

	// Modifier
	internal class Xne : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The last modification time of a file.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			XoH dt;
			System.IO.FileInfo fi;
			string tmpValue;

			// Same existence rule as the creation-time modifier: a path to nothing yields an empty
			// string.
			if (Xor.Xk(value) || !(System.IO.File.Exists(value) || System.IO.Directory.Exists(value))) {
				tmpValue = "";
			} else {
				fi = new System.IO.FileInfo(value);
				// LastWriteTime is the modification time. It goes through XoH and ud("s") exactly
				// like the creation time, so both outputs share one format.
				dt = new XoH(fi.LastWriteTime);
				tmpValue = dt.ud("s");
			}
			return tmpValue;

		}
	}

	/// <summary>
	/// Inherits Xne unchanged.
	/// </summary>
	internal class Xnm : Xne
	{
	}

	// Modifier
	internal class Xnr : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The name of the file including the file extension.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			string tmpValue;
			// Values caught by Xor.Xk or Xor.Xh give an empty string before any path parsing.
			if (Xor.Xk(value) || Xor.Xh(value)) {
				tmpValue = "";
			} else {
				// Path.GetFileName returns everything after the last directory separator,
				// extension included: "docs/report.htm" gives "report.htm". A path ending in a
				// separator gives "".
				tmpValue = Path.GetFileName(value);
			}
			return tmpValue;
		}
	}

	/// <summary>
	/// Inherits Xnr unchanged.
	/// </summary>
	internal class XnD : Xnr
	{
	}

	// Modifier
	internal class XnF : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The size of the file.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			System.IO.FileInfo fi;
			string tmpValue;
			if (Xor.Xk(value)) {
				tmpValue = "";
			} else {
				fi = new System.IO.FileInfo(value);
				// FileInfo.Length is the size in bytes. Concatenating it with "" produces its
				// decimal text, so 2048 becomes "2048".
				tmpValue = (fi.Length + "");
			}
			return tmpValue;
		}
	}

	/// <summary>
	/// Inherits XnF unchanged.
	/// </summary>
	internal class Xno : XnF
	{
	}

	// Modifier
	internal class XnC : XoW, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this).ToLower() + "()]' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://www.scripting.example/formatters/date /><output desc='Current system file time expressed as a date and time.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			// Both value and args are ignored. The XoH from XoH.g() is formatted with the "file"
			// specifier.
			string r = XoH.g().ud("file");
			return r;
		}
	}

	// Modifier
	internal class Xnn : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			int c = 0; string r;
			// args[0] is the substring to find. args[1], when present, is the start index, passed
			// through Xor.AX with 0 as its fallback.
			if (args.Length < 1) {
				throw new XHa(Xor.EQ(this), "You must set at least one parameter.");
			}
			if (args.Length > 1) c = Xor.AX(args[1], 0);
			// The start is clamped into 0..value.Length-1 before the search. For "abcabc", a start
			// of 10 becomes 5, so searching "c" returns 5, and a start of -3 becomes 0. On an
			// empty value the upper bound is -1, and the Max below brings it back to 0.
			c = Math.Min(c, value.Length - 1);
			c = Math.Max(c, 0);
			// IndexOf(string, int) compares using the current culture. A miss gives -1, which is
			// handed to Xor.Xl like any other index.
			r = Xor.Xl(value.IndexOf(args[0], c));
			return r;
		}

	}

	/// <summary>
	/// Inherits Xnn unchanged.
	/// </summary>
	internal class XnQ : Xnn
	{
	}

	/// <summary>
	/// Flattens an XML attribute value into a list of node texts chosen by an XPath.
	/// </summary>
	internal class Xnu : XoW, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			Xms output = new Xms();
			String separator = ",";
			String outputstr;

			// An empty value or a missing xpath argument skips parsing entirely, leaving the
			// collection empty.
			if (!Xor.Xk(value) && args.Length > 0) {
				if (args.Length > 1) {
					separator = args[1];
				}
				
				try {
					System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
					// Clearing XmlResolver keeps LoadXml from fetching external DTDs or entities
					// that the input references.
					xd.XmlResolver = null;
					xd.LoadXml(value);

					System.Xml.XmlNode rootnode = xd.DocumentElement;
					// The xpath runs relative to the document element, and each selected node
					// contributes its InnerText, which includes the text of all its descendants.
					// For <r><a>1</a><a>2</a></r> and xpath "a", the collected items are "1" and
					// "2".
					System.Xml.XmlNodeList myLst = rootnode.SelectNodes(args[0]);
					foreach (System.Xml.XmlNode node in myLst) {
						output.Add(node.InnerText);
					}
				} catch (Exception e) {
					// Any failure, from malformed XML to a bad xpath expression, is rethrown as
					// Xoa with the xpath appended to the message.
					throw new Xoa(Xor.Ek(e) + " For xpath = " + args[0]);
				}
			}

			// The collected items are nested inside a second Xms. That outer collection goes to
			// Xor.Xo along with the separator, which defaults to a comma.
			Xms temp = new Xms();
			temp.Add(output);

			outputstr = Xor.Xo(temp, separator, false);
			return outputstr;
		}
	}

	/// <summary>
	/// Floors a numeric attribute value.
	/// </summary>
	internal class XnB : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'><ns prefix=Math             name=http://www.scripting.example/formatters/math /><output desc='The largest integer greater than or equal to the specified attribute value.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			// Xor.U receives value with 0 as its second argument. Math.Floor rounds toward
			// negative infinity, so 2.7 gives 2 and -2.3 gives -3.
			string r = Xor.XC(Math.Floor(Xor.U(value, 0d)));
			return r;
		}
	}


	// Modifier
	internal class Xnl: Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.scripting.example/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='The filetime converted to a valid datetime string.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Xor.AI receives value and XoH.g(), and ud formats the result with args[0], or null when
		/// no format is given. An exception from either step is rewrapped as XHa with Xor.EQ(this)
		/// and Xor.Ek's text.
		/// </summary>
		public override string Lh(string value, string[] args) {
			try {
				XoH c = Xor.AI(value, XoH.g());
				return c.ud(args != null && args.Length > 0 ? args[0] : null);
			} catch(Exception ex) {
				throw new XHa(Xor.EQ(this), Xor.Ek(ex));
			}
		}
	}

	// Modifier
	internal class XnT : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the absolute path for the specified path string.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The fully qualified location path.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Empty values give an empty string; anything else goes to Xor.Xb as is.
		/// </summary>
		public override string Lh(string value, string[] args) {
			string r;
			if (Xor.Xk(value)) {
				r = "";
			} else {
				r = Xor.Xb(value);
			}
			return r;
		}
	}

	/// <summary>
	/// Inherits XnT unchanged.
	/// </summary>
	internal class XnW : XnT
	{

	}

	// Modifier
	internal class Xnv: jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The current working directory.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// values and args are ignored. Only IOException is turned into XHa. Other exceptions from
		/// GetCurrentDirectory, such as UnauthorizedAccessException, propagate as they are.
		/// </summary>
		public string Lh(string[] values, string[] args) {
			try {
				return System.IO.Directory.GetCurrentDirectory();
			} catch (System.IO.IOException x) {
				throw new XHa(Xor.EQ(this), @"Could not get current directory: " + Xor.Ek(x));
			}
		}
	}

	// Modifier 
	internal class Xni : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><output desc='The number of characters.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// The count is String.Length, meaning UTF-16 code units, so a character outside the Basic
		/// Multilingual Plane counts as 2. Values caught by Xor.Xk give Xor.Xl(0) without reading
		/// value.Length.
		/// </summary>
		public override string Lh(string value, string[] args) {
			string r;
			if (Xor.Xk(value)) {
				r = Xor.Xl(0);
			} else {
				r = Xor.Xl(value.Length);
			}
			return r;
		}
	}

	// Modifier
	internal class Xnp : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The root directory path.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			string tmpValue;
			if (Xor.Xk(value)) {
				tmpValue = "";
			} else {
				tmpValue = Xor.Xi(value);
			}
			return tmpValue;
		}
	}

	// Modifier
	internal class Xnj : jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://www.scripting.example/formatters/graphics' /><input name='label'  desc='The optional chart label.' default='' /><input name='width'  desc='The optional width of the chart. Default is 400.' default='400' /><input name='height' desc='The optional height of the chart. Default is 600.' default='600' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Emits one &lt;img&gt; per attribute value, back to back with nothing between them. Width
		/// and height come from args[1] and args[2], defaulting to 225 and 125. The label is
		/// args[0] when given, otherwise the value with a "%" suffix, so a value of 40 is labelled
		/// "40%".
		/// </summary>
		public string Lh(string[] values, string[] args) {
			string r = "", width="225", height="125", dtext; int i;
			if (args.Length > 1)
				width = args[1];
			if (args.Length > 2)
				height = args[2];
			for (i = 0; i < values.Length; i++) {
				dtext = values[i]+"%";
				if (args.Length > 0)
					dtext = args[0];
				r += "<img src='";
				// The whole URL, including "&" separators, is HTML-encoded so it can sit inside
				// the single-quoted src attribute; the value and label are URL-encoded first.
				r += System.Net.WebUtility.HtmlEncode("http://chart.apis.google.com/chart?chs=" + width + "x" + height + "&cht=gom&chd=t:" + System.Uri.EscapeDataString(values[i] ?? "") + "&chl=" + System.Uri.EscapeDataString(dtext ?? ""));
				r += "'>";
			}
			return r;
		}
	}

	// Modifier
	internal class XnZ : jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://www.scripting.example/formatters/graphics' /><input name='width'  desc='The optional width of the output. Default is 400.' default='400' /><input name='height' desc='The optional height of the output. Default is 600.' default='600' /><input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Width, height and output encoding come from args[0], args[1] and args[2], defaulting to
		/// 150, 150 and UTF-8. Each value becomes its own &lt;img&gt;, with the value URL-escaped
		/// inside an HTML-encoded URL as in the gauge modifier.
		/// </summary>
		public string Lh(string[] values, string[] args) {
			string r = "", width = "150", height = "150", encoding = "UTF-8"; int i;
			
			if (args.Length > 0)
				width = args[0];
			if (args.Length > 1)
				height = args[1];
			if (args.Length > 2)
				encoding = args[2];

			for (i = 0; i < values.Length; i++) {
				r += "<img src='";				
				r += System.Net.WebUtility.HtmlEncode("http://chart.apis.google.com/chart?chs=" + width + "x" + height + "&cht=qr&chl=" + System.Uri.EscapeDataString(values[i] ?? "") + "&choe=" + encoding);
				r += "'>";
			}
			return r;
		}
	}

	// Predicate
	internal class XQk: Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'><ns prefix=Math             name=http://www.scripting.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  /><input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' /><output desc='The string true/false or ifgreater/ifnotgreater as described.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Both sides go through Xor.U with 0 as fallback, and the test is strict. A value of 5
		/// against 5 returns ifnotgreater; 5.5 against 5 returns ifgreater.
		/// </summary>
		public override string Lh(string value, string[] args) {
			double a, b;
			string ifgreater, ifnotgreater, r;
			if (args.Length < 1) {
				throw new XHa(Xor.EQ(this), "You must set one parameter.");
			}
			a = Xor.U(value, 0d);
			b = Xor.U(args[0], 0d);
			ifgreater = ((args != null && args.Length > 1) ? args[1] : "true");
			ifnotgreater = ((args != null && args.Length > 2) ? args[2] : "false");
			r = (a > b ? ifgreater : ifnotgreater);
			return r;
		}
		
	}

	/// <summary>
	/// Inherits XQk unchanged.
	/// </summary>
	internal class XQX: XQk
	{
	}

	// Modifier
	internal class XQy : XoW, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'><ns prefix=Miscellaneous    name=http://www.scripting.example/formatters/misc /><input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/><output desc='The new GUID.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			bool printslashes = false;
			if ((args != null) && (args.Length > 0)) {
				// Only args[0] is consulted, through Xor.Ak with false as fallback.
				printslashes = Xor.Ak(args[0], false);
			}

			// Guid.ToString() gives the hyphenated 36-character form. Removing the hyphens leaves
			// 32 hex digits, and printslashes controls whether they stay.
			string guid = Guid.NewGuid().ToString();

			if (!printslashes) {
				guid = guid.Replace("-", "");
			}

			return guid;
		}
	}

	// Modifier
	internal class XQG: Xon, jr
	{
		/// <summary>
		/// Both regexes and the colors collection are set in the constructor and only read
		/// afterwards. colors maps role names such as "tag" and "arg value" to the CSS colors both
		/// match evaluators insert.
		/// </summary>
		Regex tagRegex = null;
		Regex attrValueRegex = null;
		System.Collections.Specialized.NameValueCollection colors;
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "()]' desc='Colorizes RSBScript for easier viewing.'><ns prefix=HTML             name=http://www.scripting.example/formatters/html /><output desc='The colorized HTML string.' /></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Only tag matches are rewritten. Regex.Replace copies the text between tags unchanged, so
		/// that text gets no HTML escaping in this method.
		/// </summary>
		public override string Lh(string value, string[] args) {
			string tmpValue = value;
			tmpValue = tagRegex.Replace(tmpValue, new MatchEvaluator(ColorizeTag));
			return tmpValue;
		}

		#region "ctor" 
		public XQG() {
			colors = new System.Collections.Specialized.NameValueCollection();
			colors.Add("tag", "#0000FF");
			colors.Add("element", "#0000FF");
			colors.Add("args", "#0000A0");
			colors.Add("arg value", "#FF0080");
			colors.Add("comment", "#008000");
			colors.Add("equals", "#000000");

			// Capture groups: starttag is '<' with optional '/' and '?' runs, element runs up to
			// whitespace, '?' or '>', args lazily takes what follows, and endtag is optional '/',
			// '?' and '-' runs before '>'. For <a href='x'/> the groups are "<", "a", " href='x'"
			// and "/>".
			tagRegex = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)", RegexOptions.Singleline);
			// Matches '=' followed by optional whitespace and a quoted run. The lazy .*? stops at
			// the first closing quote character, so each attribute value is colored separately.
			attrValueRegex = new Regex("=\\s*[\"|'].*?[\"|']", RegexOptions.Compiled | RegexOptions.Singleline);
		}
		#endregion
	

		#region "private" 
		string ColorizeTag(Match match) {
			string tmpStr1 = "";
			string starttag = match.Groups["starttag"].Value;
			string element = match.Groups["element"].Value;
			string args = match.Groups["args"].Value;
			string endtag = match.Groups["endtag"].Value;
			string rstr;

			// Comments are spotted by element "!--" together with end "-->"; the comment body is
			// emitted from args, escaped.
			if ((element == "!--") && (endtag == "-->")) {
				// The comment body comes from args with &, < and > escaped, so markup inside a
				// comment shows as text.
				tmpStr1 = tmpStr1 + "<span style='color:" + colors["comment"] + "'>" + "&lt;--" + args.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "--&gt;" + " </span>";
			} else {

				// starttag and endtag can only hold '<', '/', '?', '-' and '>', so escaping the
				// angle brackets is enough for them.
				tmpStr1 = tmpStr1 + "<span style='color:" + colors["tag"] + "'>" + starttag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
				tmpStr1 = tmpStr1 + "<span style='color:" + colors["element"] + "'>" + element.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;") + "</span>";
				// Ampersands and angle brackets in args are escaped first. Quotes are left alone,
				// so attrValueRegex still finds the ="..." and ='...' runs afterwards.
				if (!args.Equals(""))
					tmpStr1 = tmpStr1 + "<span style='color:" + colors["args"] + "'>" + attrValueRegex.Replace(args.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;"), new MatchEvaluator(ColorizeAttrValue)) + "</span>";

				tmpStr1 = tmpStr1 + "<span style='color:" + colors["tag"] + "'>" + endtag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";

			}
			rstr = tmpStr1;
			return rstr;
		}

		string ColorizeAttrValue(Match match) {
			string tmpStr1;

			// match.Value begins with '=', which Substring(1) drops because a separately colored
			// '=' is emitted just before. Whitespace after the '=' stays inside the value span.
			tmpStr1 = "<span style='color:" + colors["equals"] + "'>=</span><span style='color:" + colors["arg value"] + "'>" + match.Value.Substring(1) + "</span>";
			return tmpStr1;
		}
		#endregion
	}

	// Modifier
	internal class XQH : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'><ns prefix=HTML             name=http://www.scripting.example/formatters/html /><input name='keyword' desc='The keyword to highlight.' required='true'/><output desc='The highlighted HTML string.' /></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// The keyword, passed through Xor.Ef, is wrapped in \b anchors and matched ignoring case.
		/// The replacement is the keyword as typed, so highlighting "cat" in "Cat sat" puts "cat"
		/// inside the span. A keyword caught by Xor.Xk returns value untouched.
		/// </summary>
		public override string Lh(string value, string[] args) {
			string format;
			string expr; string r;
			if (args.Length < 1) {
				throw new XHa(Xor.EQ(this), "You must set one parameter.");
			}
			if (Xor.Xk(args[0])) {
				r = value;
			} else {
				format = @"<span style='background-color:#FFFF00'>" + args[0] + @"</span>";
				expr = @"\b" + Xor.Ef(args[0]) + @"\b";
				r = Regex.Replace(value, expr, format, RegexOptions.IgnoreCase);
			}
			return r;
		}
	}


	/// <summary>
	/// Decodes HTML entities in the attribute value.
	/// </summary>
	internal class XQs : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'><ns prefix=HTML             name=http://www.scripting.example/formatters/html /><output desc='The result of HTML decoding.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Values caught by Xor.Xk give an empty string; all others go to Xor.Ea.
		/// </summary>
		public override string Lh(string value, string[] args) {
			string tmpValue;
			if (Xor.Xk(value)) {
				tmpValue = "";
			} else {
				tmpValue = Xor.Ea(value);
			}
			return tmpValue;
		}
	}


	/// <summary>
	/// Encodes the attribute value for HTML, optionally escaping spaces.
	/// </summary>
	internal class XQa : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'><ns prefix=HTML             name=http://www.scripting.example/formatters/html /><input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/><output desc='The result of HTML encoding.'/></rsb:info>";
			return rsb_info;
		}

		public override string Lh(string value, string[] args) {
			string tmpValue;
			if (Xor.Xk(value)) {
				tmpValue = "";
			} else {
				// Only a first argument equal to "true", in any letter case, enables space
				// escaping; "yes" or "1" count as false.
				if (args != null && args.Length > 0) {
					tmpValue = Xor.Av(value, args[0].ToLower().Equals("true"));
				} else {
					tmpValue = Xor.Av(value, false);
				}
			}
			return tmpValue;
		}
	}

	/// <summary>
	/// Adds nothing to XCj.
	/// </summary>
	internal class XQe : XCj
	{
	}


	// Predicate
	internal class XQm: Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='value'      desc='The value that will be compared with the attribute value.' required='true' /><input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  /><input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' /><output desc='The result of the match.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// The first argument is required. ifmatch and ifnotmatch default to "true" and "false",
		/// and yHC.b(value, args[0]) picks between them.
		/// </summary>
		public override string Lh(string value, string[] args) {
			string ifmatch = "true"; string ifnotmatch = "false"; string r;
			if (args.Length < 1) {
				throw new XHa(Xor.EQ(this), "You must set at least one parameter.");				
			}
			if (args.Length > 1) ifmatch = args[1];
			if (args.Length > 2) ifnotmatch = args[2];
			r = (yHC.b(value, args[0]) ? ifmatch : ifnotmatch);
			return r;
		}				
	}

	/// <summary>
	/// Joins every value of a multi-valued attribute into one string.
	/// </summary>
	internal class XQr: jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='separator' desc='The optional separator.' default=' ' /><output desc='All the values of the attribute concatenated using the separator.'/>.'</rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// values must be non-null, but args may be null, leaving the single-space separator. The
		/// separator goes only between items: ["a","b","c"] with "," gives "a,b,c", one item comes
		/// back alone, and an empty array gives "".
		/// </summary>
		public string Lh(string[] values, string[] args) {
			string separator = " ";
			string text = "";
			int i;
			string r;
			if (values == null) {
				throw new XHa(Xor.EQ(this), "The attribute must exist for it to be exploded.");
			}
			if (args != null && args.Length > 0) {
				separator = args[0];
			}
			for (i = 0; i < values.Length; i++) {
				if (i != 0) {
					text += @separator;
				}
				text += values[i];
			}
			r = text;
			return r;
		}
	}

	// Modifier
	internal class XQD : Xon, jr
	{
		internal static int[] O;

		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | insert(integer_index, string)]' desc='Inserts the specified string at the specified index.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='index' desc='The zero-based index of the position in the original value where the new string should be inserted.' required='true' /><input name='string' desc='The string to insert into the original value.' required='true' /><output desc='The updated string.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Both an index and a string are required. The index goes through Xor.AX with 0 as
		/// fallback and is clamped into 0..value.Length, so on "abc" an index of 10 becomes 3 and
		/// -2 becomes 0. That places args[1] at the end or the start instead of failing.
		/// </summary>
		public override string Lh(string value, string[] args) {
			int c; string s; string r;
			if (args.Length < 2) {
				throw new XHa(Xor.EQ(this), "Not enough arguments.");
			}
			c = Xor.AX(args[0], 0);
			c = Math.Max(c, 0);
			c = Math.Min(c, value.Length);
			s = args[1];
			r = Xry.P(value, 0, c) + s + Xry.a(value, c);
			return r;
		}

	}

	// Predicate
	internal class XQF : Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | "+Xor.EQ(this)+"([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' /><input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' /><output desc='The string true/false or ifalpha/ifnotalpha as described.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Every char must pass char.IsLetter, and the first failure ends the scan. "abc" gives
		/// ifalpha, "ab1" stops at '1' with ifnotalpha, and a value caught by Xor.Xk gives
		/// ifnotalpha without scanning.
		/// </summary>
		public override string Lh(string value, string[] args) {
			string ifalpha = ((args != null && args.Length > 0) ? args[0] : "true");
			string ifnotalpha = ((args != null && args.Length > 1) ? args[1] : "false");
			int i;
			char cC;
			string tmpValue;

			if (Xor.Xk(value)) {
				tmpValue = ifnotalpha;
			} else {
				tmpValue = ifalpha;
				for (i = 0; i < value.Length; i++) {
					cC = value[i];
					if (!char.IsLetter(cC)) {
						tmpValue = ifnotalpha;
						break;
					}
				}
			}
			return tmpValue;
		}
	}

	/// <summary>
	/// Inherits XQF unchanged.
	/// </summary>
	internal class XQo : XQF
	{
	}

	// Predicate
	internal class XQC: Xon, jr
	{
		public string xM() {
			string rsb_info = "<rsb:info title='[rss:attr | " + Xor.EQ(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' /><input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' /><output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/></rsb:info>";
			return rsb_info;
		}

		/// <summary>
		/// Same scan as the alphabetic predicate but with char.IsLetterOrDigit, which accepts any
		/// Unicode letter or decimal digit. "a1b2" gives ifalphanum; "a-1" stops at '-' with
		/// ifnotalphanum.
		/// </summary>
		public override string Lh(string value, string[] args) {
			string ifalphanum = ((args != null && args.Length > 0) ? args[0] : "true");
			string ifnotalphanum = ((args != null && args.Length > 1) ? args[1] : "false");
			int i;
			char cC;
			string tmpValue;

			if (Xor.Xk(value)) {
				tmpValue = ifnotalphanum;
			} else {
				tmpValue = ifalphanum;
				for (i = 0; i < value.Length; i++) {
					cC = value[i];
					if (!char.IsLetterOrDigit(cC)) {
						tmpValue = ifnotalphanum;
						break;
					}
				}
			}
			return tmpValue;
		}
	}

	/// <summary>
	/// Inherits XQC unchanged.
	/// </summary>
	internal class XQn : XQC
	{

	}
}
