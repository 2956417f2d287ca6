/*
 * Implements attribute formatters for the MelmeTro.RSBFormatter interface. Each one turns an
 * attribute value plus optional string parameters into a result string covering dates, numbers,
 * strings, paths, files, XML and chart image tags. Every class pairs Info, which returns an
 * rsb:info XML block describing its call syntax, inputs and output, with Format, which does the
 * work. Most classes derive from JEP or JEI and override Format(string, string[]); ExprFormatter,
 * GetCwdFormatter and the two chart formatters instead take their values as a string array and
 * have no base class. Classes that declare only an empty constructor reuse their base formatter's
 * Info and Format under a second type name. No class declares fields, so results depend on the
 * arguments and on outside state such as files or the working directory.
 */
using System;
using System.Linq;
using System.Web.UI.HtmlControls;

namespace dwo240f {
internal class DayOfWeekFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.scripting.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></rsb:info>";
	}
	/// <summary>
	/// Gets an Af from LA.d(s, Af.gf(), format) and maps dt.DV() to an English day name.
	/// </summary>
	public override string Format(string s, string[] ss) {
	try {
	string format = null;
	// Only the first parameter is read; with no parameters the format stays null and LA.d receives
	// null.
	if(ss != null && ss.Length > 0) {
	format = ss[0];
	}
	Af dt = LA.d(s, Af.gf(), format);
	// DV() is shifted down by one, so 1 lands on Monday and 6 on Saturday. A DV() of 0 gives -1,
	// which is moved to 6 and so lands on Sunday. A DV() of 7 also gives 6 and Sunday, while 8 or
	// more reaches default.
	int index = dt.DV()  - 1;
	if(index < 0) { index = 6; }
	switch(index) {
	case 0: return "Monday";
	case 1: return "Tuesday";
	case 2: return "Wednesday";
	case 3: return "Thursday";
	case 4: return "Friday";
	case 5: return "Saturday";
	case 6: return "Sunday";
	// Any index outside 0 to 6 throws here, and the catch below replaces this exception with a new
	// one.
	default: throw new MelmeTro.RSBException(LA.hn(this), "Unknown day of week.");
	}
	} catch(Exception ex) {
		// Every exception from the try block, including the one thrown by default, is rethrown as
		// an RSBException whose message is LA.hx(ex), so callers see a single exception type.
		throw new MelmeTro.RSBException(LA.hn(this), LA.hx(ex));
	}
	
	}
	public DayOfWeekFormatter() {} // default imp.
} // end class DayOfWeekFormatter
internal class DayOfYearFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "([inputformat])]' desc='Returns the day of year expressed as a value between 1 and 366 for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.scripting.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the year.' /></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	try {
	string format = null;
	if(ss != null && ss.Length > 0) {
	format = ss[0];
	}
	Af dt = LA.d(s, Af.gf(), format);
	// The day number comes from dt.Dq() and is turned into a string by LA.Gj; failures are
	// rethrown as RSBException the same way as in DayOfWeekFormatter.
	return LA.Gj(dt.Dq());
	} catch(Exception ex) {
		throw new MelmeTro.RSBException(LA.hn(this), LA.hx(ex));
	}

	}
	public DayOfYearFormatter() {} // default imp.
} // end class DayOfYearFormatter
internal class DecimalFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	// The default of 2 places is also handed to LA.LQ as its second argument alongside the first
	// parameter.
	int places = 2;
	if(ss != null && ss.Length > 0) {
		places = LA.LQ(ss[0], places);
	}
	// The attribute value goes through JLP.U with Lf.s as the second argument before any
	// formatting.
	Lf lv = JLP.U(s, Lf.s);
	// Passing false as the second CultureInfo argument means user changes to the en-US settings on
	// the machine do not affect the output.
	LI nf = LI.o(new System.Globalization.CultureInfo("en-US", false));
	// A negative places count skips all three calls, so nf.m receives the value exactly as JLP.U
	// returned it and nf keeps what LI.o set up.
	if(places >= 0) {
		nf.t(places);
		nf.e(places);
		// The same places count goes to nf.t, nf.e and lv.w (with LX.w), so the formatter and the
		// value it formats both use it.
		lv = lv.w(places, LX.w);	
	}
	return nf.m(lv);
	}
	public DecimalFormatter() {} // default imp.
} // end class DecimalFormatter
internal class DefFormatter : JEI, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></rsb:info>";
	}
	public override string Format(string attrValue, string[] param) {
	// With fewer than two parameters tosend is the attribute value itself; otherwise it is the
	// second parameter.
	String tosend = param.Length < 2 ? attrValue : param[1];
	// A null attribute returns the first parameter, or "" when there is none; any non-null value,
	// even "", returns tosend. For example, a null value with ["none", "set"] gives "none", "abc"
	// with the same parameters gives "set", and "abc" with only ["none"] gives "abc".
	return attrValue == null ? param.Length < 1 ? "" : param[0] : tosend;
	}
	public DefFormatter() {} // default imp.
} // end class DefFormatter
internal class DirectoryNameFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The directory name.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {

	try {
	// When LA.Gh(s) is true the result is "" and LA.F is never called.
	if(LA.Gh(s)) {
	return "";
	}
	// Any exception from LA.F sends control to the catch block below, which cuts the text at the
	// last slash of either kind instead.
	return LA.F(s);
	} catch(Exception) {
	// this part makes the parsing a little lenient; if the string
	// we pass in here is not actually a path then our last ditch effort
	// will be to cut off whatever there is after the last slash character
	int i = Math.Max(s.LastIndexOf("\\"), s.LastIndexOf("/"));
	// Example: "a\b/c.txt" has its last slash at index 3, giving "a\b"; a value with no slash is
	// returned unchanged.
	String path = s;
	if(i >= 0) {
	path = s.Substring(0, i);
	}
	// A result of just "." or ".." becomes "", so "./x" and "../x" both yield "".
	if(path.Equals("..") || path.Equals(".")) {
		return "";
	}
	return path;
	}
	} // end function Format
	public DirectoryNameFormatter() {} // default imp.
} // end class DirectoryNameFormatter
internal class DirExistsFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	// ss may be null here; the defaults are "true" and "false", and each is replaced only by a
	// parameter at its own position.
	string ifexist = (ss != null && ss.Length > 0) ? ss[0] : "true";
	string ifnotexist = (ss != null && ss.Length > 1) ? ss[1] : "false";
	// The checks run left to right and stop at the first that decides, so LA.jR runs only when
	// LA.Gh(s) is false and LA.Q only when LA.jR(s) is true. The value must fail LA.Gh and pass
	// both LA.jR and LA.Q to give ifexist.
	return(LA.Gh(s) || !LA.jR(s) || !LA.Q(s)) ? ifnotexist : ifexist;
	} // end function Format
	public DirExistsFormatter() {} // default imp.
} // end class DirExistsFormatter
internal class DivideFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://www.scripting.example/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
		Lf dv = JLP.U(s, Lf.s);
		// The divisor defaults to 2, and that default is also handed to JLP.U as its second
		// argument when a parameter is present.
		Lf divisor = Lf.vQ(2L);
		if(ss != null && ss.Length > 0) {
			divisor = JLP.U(ss[0], divisor);
		}
	// The quotient comes from dv.U with the divisor, 10 and LX.w, and is then turned into a string
	// by JLP.v.
	return JLP.v(dv.U(divisor, 10, LX.w));
	}
	public DivideFormatter() {} // default imp.
} // end class DivideFormatter
/// <summary>
/// Adds no members, so Info and Format behave exactly as in DivideFormatter.
/// </summary>
internal class DivFormatter : DivideFormatter {
	public DivFormatter() {} // default imp.
} // end class DivFormatter
internal class EmptyFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='value'      desc='The value that will be used if the attribute is empty.' required='true' /><output desc='The result of the empty comparison.'/></rsb:info>";
	}
	public override string Format(string s, String[] ss) {
	// One parameter is required; it is what an empty attribute value returns.
	if(ss.Length < 1) {
	throw new MelmeTro.RSBException(LA.hn(this), "You must set one parameter.");
	}
	if(s.Length <= 0) {
	return ss[0];
	}
	// For a non-empty value, a second parameter replaces it, and without one the value itself
	// comes back. "x" with ["d"] gives "x", "x" with ["d", "y"] gives "y", and "" with either
	// gives "d".
	return ss.Length < 2 ? s : ss[1];
	}
	public EmptyFormatter() {} // default imp.
} // end class EmptyFormatter
internal class EndsWithFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	// At least the substring is required; a second and third parameter, if given, replace "true"
	// and "false".
	if(ss.Length < 1) {
	throw new MelmeTro.RSBException(LA.hn(this), "You must set at least one parameter.");
	}
	string ifequals = (ss != null && ss.Length > 1) ? ss[1] : "true";
	string ifnotequals = (ss != null && ss.Length > 2) ? ss[2] : "false";
	// String.EndsWith(string) compares using the current culture, so the outcome follows the
	// culture of the running thread; "report.pdf" with [".pdf"] gives "true".
	return s.EndsWith(ss[0]) ? ifequals : ifnotequals;
	} // end function Format
	public EndsWithFormatter() {} // default imp.
} // end class EndsWithFormatter
internal class EqualsFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	string ifequals = "true";
	string ifnotequals = "false";
	if(ss.Length < 1) {
	throw new MelmeTro.RSBException(LA.hn(this), "You must set at least one parameter.");
	}
	if(ss.Length > 1) {
	ifequals = ss[1];
	}
	if(ss.Length > 2) {
	ifnotequals = ss[2];
	}
	// String.Equals(string) compares ordinally and is case-sensitive, so "ABC" with ["abc"] gives
	// "false" or the third parameter.
	return s.Equals(ss[0]) ? ifequals : ifnotequals;
	}
	public EqualsFormatter() {} // default imp.
} // end class EqualsFormatter
internal class EscapeCharacterFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://www.scripting.example/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	// Both the character to escape and the escape character are required, and each must be
	// non-empty; either check failing throws an RSBException.
	if(ss.Length < 2) {
	throw new MelmeTro.RSBException(LA.hn(this), "You passed an incorrect number of arguments to " + LA.hn(this));
	}
	if(ss[0].Length <= 0 || ss[1].Length <= 0) {
	throw new MelmeTro.RSBException(LA.hn(this), "You passed incorrect arguments to " + LA.hn(this));
	}
	string result = "";
	// Only the first character of each parameter is used, so ["ab", "cd"] escapes 'a' with 'c'.
	char toEscape = ss[0][0];
	char escapeWith = ss[1][0];
	// Characters are copied in order, and only occurrences of toEscape change the output.
	for(int i = 0; i < s.Length; i++) {
	if(s[i] == toEscape) {
		// A doubled toEscape is treated as already escaped: one copy is emitted and the second
		// skipped (or emitted too when escapeWith is toEscape), so "a''b" with ' and \ gives
		// "a'b", while "a'b" gives "a\'b".
		if(i + 1 < s.Length && s[i + 1] == toEscape) {
		result += s[i];
		// When both parameters are the same character, a doubled one stays doubled and a single
		// one is doubled, so with ' and ' both "a'b" and "a''b" give "a''b".
		if(escapeWith == toEscape) {
		result += s[i];
		}
		// Skipping the second character stops it from being examined again as the start of another
		// pair. So with ' and \ the value "'''" gives "'\'": the first two collapse to one and the
		// third is escaped.
		i++;
		} else {
		result += escapeWith;
		result += s[i];
		}
	} else {
	result += s[i];
	}
	}
	return result;
	} // end function Format
	public EscapeCharacterFormatter() {} // default imp.
} // end class EscapeCharacterFormatter
internal class ExtendTabsFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	int width = 8;
	if(ss != null && ss.Length > 0) {
	// LA.LQ receives 8 as its second argument alongside the parameter.
	width = LA.LQ(ss[0], 8);
	}
	string spaces = "";
	// A width of zero or less leaves spaces empty, so every tab is simply removed.
	for(int i = 0; i < width; i++) {
	spaces += " ";
	}
	// Each tab becomes the same fixed run of spaces regardless of its column, so "ab\tc" with
	// width 4 gives "ab", four spaces and "c", rather than padding to the next multiple of 4.
	return s.Replace("\t", spaces);
	} // end function Format
	public ExtendTabsFormatter() {} // default imp.
} // end class ExtendTabsFormatter
internal class ExprFormatter : MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | expr(expression[, param1][, param2]...)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></rsb:info>";
	}
	/// <summary>
	/// The expression is the first parameter, and the remaining parameters are its arguments.
	/// </summary>
	public string Format(string[] s, string[] ss) {
	if(ss.Length < 1) {
	throw new MelmeTro.RSBException(LA.hn(this), "You must set one parameter.");
	}
	string expression = ss[0];
	// When LA.Gh(expression) is true the expression is returned as given, without evaluation.
	if(LA.Gh(expression)) {
	return expression;
	}
	try {
	// args is sized for the parameters after the expression. With only the expression it stays
	// empty and JAA.c is not called; otherwise JAA.c is handed ss from index 1 and args from index
	// 0 with that count.
	string[] args = new string[ss.Length - 1];
	if(ss.Length > 1) {
		JAA.c(ss, 1, args, 0, ss.Length - 1);
	}
	// The expression goes to qJ.n with 1, the returned object's n receives args, and its result is
	// returned as the formatted value.
	return qJ.n(expression, 1).n(args);
	} catch(qE e) {
	string msg = "Invalid expression syntax.";
	// When e.c() is positive the message gains LA.C, the expression and LA.C again, then e.c() - 1
	// spaces and a caret; for e.c() of 4 that is three spaces then "^". Exceptions other than qE
	// pass through unchanged.
	if(e.c() > 0) {
		msg = msg + LA.C + expression + LA.C;
		for(int i = 0; i < e.c() - 1; i++) {
		msg += " ";
		}
		msg += "^";
	}
	// The syntax error is rethrown as EM rather than as RSBException.
	throw new EM(msg);
	}
	} // end function Format
	public ExprFormatter() {} // default imp.
} // end class ExprFormatter
internal class FileCreationTimeFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the creation time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The creation time of a file.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	if(LA.Gh(s)) {
		return "";
	}
	// FileInfo does not need the file to exist, and for a missing file CreationTime reports a
	// fixed default date instead of throwing; the local time is wrapped in an Af and formatted
	// with DI("s").
	System.IO.FileInfo info = new System.IO.FileInfo(s);
	Af dt = new Af(info.CreationTime);
	return dt.DI("s");
	} // end function Format
	public FileCreationTimeFormatter() {} // default imp.
} // end class FileCreationTimeFormatter
/// <summary>
/// Adds no members, so Info and Format behave as in FileCreationTimeFormatter.
/// </summary>
internal class FileCTimeFormatter : FileCreationTimeFormatter {
	public FileCTimeFormatter() {} // default imp.
} // end class FileCTimeFormatter
internal class FileExistsFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	string ifexist = (ss != null && ss.Length > 0) ? ss[0] : "true";
	string ifnotexist = (ss != null && ss.Length > 1) ? ss[1] : "false";
	// Unlike DirExistsFormatter there is no LA.jR test; ifexist needs LA.Gh(s) to be false and
	// LA.Q(s) to be true.
	return (LA.Gh(s) || !LA.Q(s)) ? ifnotexist : ifexist;
	} // end function Format
	public FileExistsFormatter() {} // default imp.
} // end class FileExistsFormatter
internal class FileExtensionFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	if(LA.Gh(s)) { return ""; }
	// Path.GetExtension keeps the leading period and returns "" when there is none, so
	// "docs/page.htm" gives ".htm" and "docs/readme" gives "".
	return System.IO.Path.GetExtension(s);
	} // end function Format
	public FileExtensionFormatter() {} // default imp.
} // end class FileExtensionFormatter
/// <summary>
/// Adds no members, so Info and Format behave as in FileExtensionFormatter.
/// </summary>
internal class FileExtFormatter : FileExtensionFormatter {
	public FileExtFormatter() {} // default imp.
} // end class FileExtFormatter
internal class FileModifiedTimeFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The last modification time of a file.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	if(LA.Gh(s)) {
		return "";
	}
	System.IO.FileInfo info = new System.IO.FileInfo(s);
	// Works like the creation-time formatter but reads LastWriteTime in local time, again
	// formatted with DI("s").
	Af dt = new Af(info.LastWriteTime);
	return dt.DI("s");
	} // end function Format
	public FileModifiedTimeFormatter() {} // default imp.
} // end class FileModifiedTimeFormatter
/// <summary>
/// Adds no members, so Info and Format behave as in FileModifiedTimeFormatter.
/// </summary>
internal class FileMTimeFormatter : FileModifiedTimeFormatter {
	public FileMTimeFormatter() {} // default imp.
} // end class FileMTimeFormatter
internal class FileNameFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The name of the file including the file extension.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	// Values for which LA.Gh or LA.jR is true give "" before Path.GetFileName runs.
	if(LA.Gh(s) || LA.jR(s)) { return ""; }
	// Path.GetFileName returns what follows the last directory separator, so "a/b/c.txt" gives
	// "c.txt" and a value ending in a separator gives "".
	return System.IO.Path.GetFileName(s);
	} // end function Format
	public FileNameFormatter() {} // default imp.
} // end class FileNameFormatter
/// <summary>
/// Adds no members, so Info and Format behave as in FileNameFormatter.
/// </summary>
internal class GetFileNameFormatter : FileNameFormatter {
	public GetFileNameFormatter() {} // default imp.
} // end class GetFileNameFormatter
internal class FindFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	// The substring is required; the optional start index comes from the second parameter through
	// LA.LQ, with 0 as its second argument.
	if(ss.Length < 1) {
		throw new MelmeTro.RSBException(LA.hn(this), "You must set at least one parameter.");
	}
	int i = ss.Length > 1 ? LA.LQ(ss[1], 0) : 0;
	// The start is clamped to 0 through s.Length - 1, so "abcabc" with ["c", "10"] starts at 5 and
	// returns "5", and a negative start searches from 0. For an empty value Min gives -1 and Max
	// lifts it back to 0.
	i = Math.Min(i, s.Length - 1);
	i = Math.Max(i, 0);
	// String.IndexOf(string, int) compares using the current culture and gives -1 when the
	// substring is absent; LA.Gj turns the index into the result.
	return LA.Gj(s.IndexOf(ss[0], i));
	}
	public FindFormatter() {} // default imp.
} // end class FindFormatter
/// <summary>
/// Adds no members, so Info and Format behave as in FindFormatter.
/// </summary>
internal class IndexOfFormatter : FindFormatter {
	public IndexOfFormatter() {} // default imp.
} // end class IndexOfFormatter
/// <summary>
/// Adds no members, so Info and Format behave as in DirectoryNameFormatter.
/// </summary>
internal class DirNameFormatter : DirectoryNameFormatter {
	public DirNameFormatter() {} // default imp.
} // end class DirNameFormatter
internal class FileSizeFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The size of the file.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	if(LA.Gh(s)) {
		return "";
	}
	// Unlike the time formatters, FileInfo.Length throws FileNotFoundException for a missing file;
	// the byte count is returned as an integer string.
	System.IO.FileInfo info = new System.IO.FileInfo(s);
	return "" + info.Length;
	} // end function Format
	public FileSizeFormatter() {} // default imp.
} // end class FileSizeFormatter
/// <summary>
/// Adds no members, so Info and Format behave as in FileSizeFormatter.
/// </summary>
internal class GetFileSizeFormatter : FileSizeFormatter {
	public GetFileSizeFormatter() {} // default imp.
} // end class GetFileSizeFormatter
internal class FileTimeNowFormatter : JEI, MelmeTro.RSBFormatter {
	public string Info() {
	// Unlike the other titles, the name from LA.hn is lower-cased here.
	return "<rsb:info title='[rss:attr | " + LA.hn(this).ToLower() + "()]' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://www.scripting.example/formatters/date /><output desc='Current system file time expressed as a date and time.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	// The attribute value and parameters are ignored; the result is Af.gf() formatted with
	// DI("file").
	return Af.gf().DI("file");
	}
	public FileTimeNowFormatter() {} // default imp.
} // end class FileTimeNowFormatter
internal class FlattenXmlFormatter : JEI, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	JAL list = new JAL();
	string sep = ",";
	// With a value for which LA.Gh is true, or with no XPath parameter, parsing is skipped and the
	// result is built from an empty list with the default separator.
	if(!LA.Gh(s) && ss.Length > 0) {
		if(ss.Length > 1) {
		sep = ss[1];
		}
		try {
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		// A null XmlResolver stops LoadXml from fetching external DTDs or entities that the input
		// refers to.
		doc.XmlResolver = null;
		doc.LoadXml(s);
		System.Xml.XmlNode root = doc.DocumentElement;
		// The XPath is evaluated against the document element, so for "<r><a>1</a><a>2</a></r>"
		// the relative path "a" selects both children and yields "1" and "2". Each node
		// contributes its InnerText, which includes the text of all its descendants.
		System.Xml.XmlNodeList nl = root.SelectNodes(ss[0]);
		foreach(System.Xml.XmlNode node in nl) {
		list.Add(node.InnerText);
		}
		} catch(Exception e) {
		// XML and XPath errors alike are rethrown as EM, with the XPath appended to the message.
		throw new EM(LA.hx(e) + " For xpath = " + ss[0]);
		}
	}
	
	JAL resultSet = new JAL();
	// The collected texts become the single item of a second JAL, which is passed to LA.x with sep
	// and two false arguments.
	resultSet.Add(list);
	string answer = LA.x(resultSet, sep, false, false);
		
	return answer;
	} // end function Format
	public FlattenXmlFormatter() {} // default imp.
} // end class FlattenXmlFormatter
internal class FloorFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'><ns prefix=Math             name=http://www.scripting.example/formatters/math /><output desc='The largest integer greater than or equal to the specified attribute value.'/></rsb:info>";
	}
	public override string Format(string attrValue, string[] args) {
	Lf lv = JLP.U(attrValue, Lf.s);
	// The value goes to lv.w with 0 and LX.g, the same method DecimalFormatter calls with LX.w,
	// and JLP.v turns the result into a string.
	string toR = JLP.v(lv.w(0, LX.g));
	return toR;
	}
	public FloorFormatter() {} // default imp.
} // end class FloorFormatter
internal class FromFileTimeFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.scripting.example/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='The filetime converted to a valid datetime string.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	try {
	Af dt = LA.Lr(s, Af.gf());
	// Without a parameter DI receives null as the output format; any exception from LA.Lr or DI is
	// rethrown as RSBException with LA.hx(ex) as the message.
	String outputformat = (ss != null && ss.Length > 0) ? ss[0] : null;
	return dt.DI(outputformat);
	} catch(Exception ex) {
		throw new MelmeTro.RSBException(LA.hn(this), LA.hx(ex));
	}
	}
	public FromFileTimeFormatter() {} // default imp.
} // end class FromFileTimeFormatter
internal class FullPathFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the absolute path for the specified path string.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The fully qualified location path.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	if(LA.Gh(s)) {
		return "";
	}
	// The value goes through Eh.Q and then LA.jp; when LA.Gh(s) is true, "" is returned before
	// either is called.
	return LA.jp(Eh.Q(s));
	}
	public FullPathFormatter() {} // default imp.
} // end class FullPathFormatter
/// <summary>
/// Adds no members, so Info and Format behave as in FullPathFormatter.
/// </summary>
internal class AbsolutePathFormatter : FullPathFormatter {
	public AbsolutePathFormatter() {} // default imp.
} // end class AbsolutePathFormatter
internal class GetCwdFormatter : MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The current working directory.'/></rsb:info>";
	}
	/// <summary>
	/// Both arguments are ignored; the result is the process's working directory at the moment of
	/// the call, so it follows any change made elsewhere in the process.
	/// </summary>
	public string Format(string[] s, string[] ss) {
	try {
	return System.IO.Directory.GetCurrentDirectory();
	} catch(System.IO.IOException e) {
	// Only IOException is wrapped; other exceptions from GetCurrentDirectory pass through
	// unchanged.
	throw new MelmeTro.RSBException(LA.hn(this), "Could not get current directory: " + LA.hx(e));
	}
	}
	public GetCwdFormatter() {} // default imp.
} // end class GetCwdFormatter
internal class GetLengthFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://www.scripting.example/formatters/string /><output desc='The number of characters.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	// Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane counts
	// as 2; when LA.Gh(s) is true the result is LA.Gj(0).
	return LA.Gh(s) ? LA.Gj(0) : LA.Gj(s.Length);
	}
	public GetLengthFormatter() {} // default imp.
} // end class GetLengthFormatter
internal class PathRootFormatter : JEP, MelmeTro.RSBFormatter {
	public string Info() {
	return "<rsb:info title='[rss:attr | " + LA.hn(this) + "()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'           name='http://www.scripting.example/formatters/path' /><output desc='The root directory path.'/></rsb:info>";
	}
	public override string Format(string s, string[] ss) {
	// LA.jT is called only when LA.Gh(s) is false.
	return LA.Gh(s) ? "" : LA.jT(s);
	}
	public PathRootFormatter() {} // default imp.
} // end class PathRootFormatter
internal class GoogleMeterFormatter : MelmeTro.RSBFormatter	{
	public string Info() {
	return "<rsb:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://www.scripting.example/formatters/graphics' /><input name='label'  desc='The optional chart label.' default='' /><input name='width'  desc='The optional width of the chart. Default is 400.' default='400' /><input name='height' desc='The optional height of the chart. Default is 600.' default='600' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
	}
	/// <summary>
	/// Each value in ss produces one img tag, and the tags are joined with no separator; an empty
	/// ss gives "". Parameters are label, width and height in that order, with width 225 and height
	/// 125 when they are absent.
	/// </summary>
	public string Format(string[] ss, string[] param) {
	String s = "";
	String width = "225";
	String height = "125";
	
	if(param.Length > 1) {
	width = param[1];
	}
	
	if(param.Length > 2) {
	height = param[2];
	}
	
	for(int i = 0; i < ss.Length; i++) {
	
	String dv = ss[i] + "%";
	// A first parameter becomes the label for every image; otherwise each value's own text
	// followed by "%" is used, so a null value gets the label "%".
	if(param.Length > 0) {
		dv = param[0];
	}
	
	s += "<img src='";
	// The value and label are URL-escaped with Uri.EscapeDataString, then the whole link is
	// HTML-encoded for the single-quoted src attribute. For the value "40" with no parameters the
	// query holds chs=225x125, chd=t:40 and chl=40%25, and each & becomes &amp;.
	s += System.Net.WebUtility.HtmlEncode("http://chart.apis.google.com/chart?chs=" + width + "x" + height + "&cht=gom&chd=t:" + System.Uri.EscapeDataString(ss[i] ?? "") + "&chl=" + System.Uri.EscapeDataString(dv ?? ""));
	
	s += "'>";
	
	}
	return s;
	}
	public GoogleMeterFormatter() {} // default imp.
} // end class GoogleMeterFormatter
internal class GoogleQrCodeFormatter : MelmeTro.RSBFormatter	{
	public string Info() {
	return "<rsb:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://www.scripting.example/formatters/graphics' /><input name='width'  desc='The optional width of the output. Default is 400.' default='400' /><input name='height' desc='The optional height of the output. Default is 600.' default='600' /><input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
	}
	/// <summary>
	/// Parameters are width, height and encoding in that order, defaulting to 150, 150 and "UTF-8";
	/// each value in ss becomes one img tag, and an empty ss gives "".
	/// </summary>
	public string Format(string[] ss, string[] param) {
	String s = "";
	String encoding = "UTF-8";
	String width = "150";
	String height = "150";
	
	if(param.Length > 0) {
	width = param[0];
	}
	
	if(param.Length > 1) {
	height = param[1];
	}
	
	if(param.Length > 2) {
	encoding = param[2];
	}
	
	// For "a b" with no parameters the link carries chs=150x150, chl=a%20b and choe=UTF-8, and a
	// null value is sent as an empty chl.
	for(int i = 0; i < ss.Length; i++) {
	s += "<img src='";
	// The value is URL-encoded into the query before the link is HTML-encoded.
	s += System.Net.WebUtility.HtmlEncode("http://chart.apis.google.com/chart?chs=" + width + "x" + height + "&cht=qr&chl=" + System.Uri.EscapeDataString(ss[i] ?? "") + "&choe=" + encoding);
	s += "'>";
	}
return s;
	}
	public GoogleQrCodeFormatter() {} // default imp.
} // end class GoogleQrCodeFormatter
} // end namespace
