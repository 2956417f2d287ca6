using System;
using System.IO;

namespace QueryRewriting {
/// <summary>
/// Incapsulate standard actions during generation of target code.
/// </summary>
internal abstract class CodeWriter
{
// where text is collected
protected internal TextBuilder output = new TextBuilder();

/// <summary>
/// Never goes below zero; Outdent clamps it.
/// </summary>
private int indentLevel = 0;

public abstract String GetLanguage();

/// <summary>
/// Local variable utility
/// </summary>
private PropertyDictionary<String,int> variableCounters = new PropertyDictionary<String,int>();


/// <summary>
/// Create an empty context.
/// Define a default variable.
/// </summary>
public CodeWriter()
{
	try {
		// Registers "ctx" with index 0, so the first context name is plain "ctx".
		this.NextVariable("ctx");
	} catch (LogException) {
	}
}

public override String ToString()
{
	String r = output.ToString();
	return r;
}			
// Code

/// <summary>
/// Increase indent level.
/// </summary>
/// <returns>Self reference.</returns>
public CodeWriter Indent()
{
	indentLevel++;
	// Indents only the current line; later lines pick up the level in WriteNewLine.
	output.Md("  ");
	CodeWriter _this_ = this;
	return _this_;
}

/// <summary>
/// Decrease indent level.
/// </summary>
/// <returns>Self reference.</returns>
public CodeWriter Outdent()
{
	indentLevel--;
	if (indentLevel < 0) {
		indentLevel = 0;
	}
	// Removes one trailing indent unit if the text ends with one, undoing an Indent on the same
	// line.
	if (output.D() >= "  ".Length
			&& "  ".Equals(StringHelper.c(output,output.D() - "  ".Length))) {
		output.k(output.D() - "  ".Length);
	}

	CodeWriter _this_ = this;
	return _this_;
}

/// <summary>
/// new line with indention
/// </summary>
/// <returns></returns>
public CodeWriter WriteNewLine()
{
	output.Md(StringUtil2.w);
	int ii = indentLevel;
	while (ii > 0) {
		output.Md("  ");
		ii--;
	}

	CodeWriter _this_ = this;
	return _this_;
}

/// <summary>
/// Add end of line sign.
/// </summary>
/// <returns>Self reference.</returns>
public CodeWriter EndStatement()
{
	CodeWriter _this_ = this.Write(";").WriteNewLine();
	return _this_;
}

/// <summary>
/// Add text of code or comments.
/// </summary>
/// <param name="code">Text of code or comments.</param>
/// <returns>Self reference.</returns>
public CodeWriter Write(String code)
{
	if (code != null) {
		output.Md(code);
	}

	CodeWriter _this_ = this;
	return _this_;
}

/// <summary>
/// Add plain text to target code.
/// </summary>
/// <param name="str">Plain text to be added as is.</param>
/// <returns>Self reference.</returns>
public CodeWriter WriteComment(String str)
{
	 // Every newline in the text starts a new line that also begins with "//".
	 WriteEscaped(str, "//", "//", "");
	CodeWriter _this_ = this;
	return _this_;
}


/// <summary>
/// Add plain text to target code.
/// </summary>
/// <param name="cap">Node whose text is added.</param>
/// <returns>Self reference.</returns>
public CodeWriter WriteNode(ScriptNode cap)
{
	CodeWriter _this_ = this.WriteComment(cap.dgq.c(cap.dgk, cap.dgl));
	return _this_;
}

/// <summary>
/// Add formated text to target code.
/// </summary>
/// <param name="ptn">Formated code to display.</param>
/// <param name="objs">Objects filling the code.</param>
/// <returns>Self reference.</returns>
public CodeWriter WriteFormat(String ptn, params String[] objs )
{
	output.Md(StringUtil2.gB(ptn,objs));
	CodeWriter _this_ = this;
	return _this_;
}

/// <summary>
/// Add text as is in double quotes.
/// </summary>
/// <param name="code">Text to display in double quotes.</param>
/// <returns>Self reference.</returns>
public CodeWriter WriteQuoted(String code)
{
	// Multi-line text becomes joined string literals, each new line starting with a concatenation.
	CodeWriter _this_ = this.WriteEscaped(code, "\"", "  + \"", "\"");
	return _this_;
}

/// <summary>
/// Remove characters from target code.
/// </summary>
/// <param name="len">Number of characters to remove.</param>
/// <returns>Self reference.</returns>
public CodeWriter TrimTrailing(int len)
{
	// A len greater than the output length gives a negative position.
	output.k(output.D() - len);
	CodeWriter _this_ = this;
	return _this_;
}

/// <summary>
/// Get the variable name by the convention.
/// Basically add the last value of the variable.
/// </summary>
/// <param name="basename">Base name of the variable.</param>
/// <returns>Name of the variable.</returns>
public string GetVariable(String basename)
{
	// The counter is -1 once every name for this base has been released, and the lookup then
	// throws.
	if (StringUtil2.CZ(basename) || !variableCounters.ContainsKey(basename)
		|| variableCounters.Y(basename) < 0) {
		throw new LogException("rsb:compile", "Cannot find variable named: " + basename + ".");
	}
	int num = variableCounters.Y(basename);
	// Index 0 gives the bare name, so names go x, x1, x2.
	if (num>0 ) {
		basename = basename + num;
	}
	String _ret = basename;
	return _ret;
}


	/// <summary>
/// Generate and remember a variable name.
/// </summary>
/// <param name="basename">Base name of the variable.</param>
/// <returns>Name of the variable.</returns>
public string NextVariable(String basename)
{
	if (StringUtil2.CZ(basename)) {
		throw new LogException("rsb:compile", "The basename should not be empty.");
	}

	int num = -1;
	if (variableCounters.ContainsKey(basename)) {
		num = variableCounters.Y(basename);
	}
	// A new base starts at -1 and becomes 0.
	variableCounters.W(basename, num + 1);

	String _ret = this.GetVariable(basename);
	return _ret;
}

/// <summary>
/// Forget last variable with the base name.
/// </summary>
/// <param name="basename">Base name of the variable.</param>
/// <returns>Name of the last added variable.</returns>
public string ReleaseVariable(String basename)
{
	if (StringUtil2.CZ(basename)) {
		throw new LogException("rsb:compile", "The basename should not be empty.");
	}

	String _ret = this.GetVariable(basename);
	// Returns the name in use before the counter drops; releasing "ctx1" makes "ctx" current
	// again.
	variableCounters.W(basename, variableCounters.Y(basename) - 1);
	return _ret;
}

/// <summary>
/// Get context name. Increase the counter.
/// </summary>
/// <returns>Context variable name.</returns>
public string NextContextVariable()
{
	String ctxName = this.NextVariable("ctx");
	return ctxName;
}

/// <summary>
/// Get context name.
/// </summary>
/// <returns>Context variable name.</returns>
public string CurrentContextVariable()
{
	String ctxName = this.GetVariable("ctx");
	return ctxName;
}

/// <summary>
/// Decrease context counter - get parent context.
/// </summary>
/// <returns>Context variable name.</returns>
public string ReleaseContextVariable()
{
	String ctxName = this.ReleaseVariable("ctx");
	return ctxName;
}

/// <summary>
/// Add current context name.
/// </summary>
/// <returns>Self reference.</returns>
public CodeWriter WriteContextVariable()
{
	CodeWriter _this_ = this.Write(CurrentContextVariable());
	return _this_;
}

/// <summary>
/// Escape and add Text value as is.
/// </summary>
/// <param name="text">Text to display.</param>
/// <param name="quo">Quoting sign.</param>
/// <param name="esc">Escape prefix.</param>
/// <param name="nl">New line sign.</param>
/// <returns>Self reference.</returns>
protected internal CodeWriter WriteEscaped(String text, String quo, String esc, String nl)
{
	if (text == null) {
		return this.Write("null");
	}

	output.Md(quo);
	// Quotes and backslashes get a backslash before them; other control characters become their
	// escape sequences.
	for(int p = 0; p < text.Length; p++)
	{
		char c = text[p];
		switch (c) {
		case '"':
		case '\\':
			output.Md('\\').Md(c);
			break;
		case '\b':
			output.Md("\\b");
			break;
		case '\t':
			output.Md("\\t");
			break;
		case '\n':
			output.Md("\\n").Md(nl);
			WriteNewLine();
			output.Md(esc);
			break;
		case '\f':
			output.Md("\\f");
			break;
		case '\r':
			output.Md("\\r");
			break;
		default:
			output.Md(c);
			break;
		}
	}

	output.Md(nl);
	CodeWriter _this_ = this;
	return _this_;
}
		
/// <summary>
/// Make a legal class name.
/// </summary>
/// <param name="Text">Text to convert.</param>
/// <returns>Legal name.</returns>
protected internal static String SanitizeIdentifier(String Text)
{
	Text = StringUtil2.Uf(Text, ".", "_");
	Text = StringUtil2.Uf(Text, ":", "_");
	Text = StringUtil2.Uf(Text, "-", "_");
	String _ret = Text;
	return _ret;
}

/// <summary>
/// Unsupported operation invoked - throw the exception.
/// </summary>
/// <param name="msg">Message to display.</param>
public void Unsupported(String msg)       
{
	throw new LogException("rsb:compile", msg + " is not supported in " + GetLanguage() + ".");
}

/// <summary>
/// Create a package identifier from a directory.
/// </summary>
/// <param name="tPath">Path to make an account.</param>
/// <returns>Legal package name.</returns>
public static String GetPackagePath(String tPath)
{
	String _ret = GetNamespacePath(tPath, false);
	return _ret;
}

/// <summary>
/// Create a package identifier from a directory.
/// </summary>
/// <param name="tPath">Path to make an account.</param>
/// <param name="appendTest">If true then use the lower case root package.</param>
/// <returns>Legal package name.</returns>
public static String GetNamespacePath(String tPath, Boolean appendTest)
{
	/*replace "/" with "\\"*/
    tPath = StringUtil2.Uf(tPath, "/", "\\");

	String[] fp = StringUtil2.Ue(tPath, true, "\\");
	RowValues fv = new RowValues();
	if (appendTest) {
		fv.Add("melmetro");
	} else {
		fv.Add("MelmeTro");
	}

	// The last path part is treated as the file name and left out. ".." removes the last part,
	// which can include the root name; "~" is skipped.
	for (int I = 0; I < fp.Length - 1; I++) {
		if (fp[I].Equals("..")) {
			if (fv.p() > 0) {
				fv.R(fv.p() - 1);
			}
		} else if (fp[I].Equals("~")) {
			// ignore
		} else {
			fv.Add(SanitizeIdentifier(fp[I]));
		}
	}

	String packageName = StringUtil2.kj(".", (String[])fv.ToArray(typeof(String)));
	return packageName;
}

/// <summary>
/// Get a class name from a file name.
/// </summary>
/// <param name="cn">Path to file.</param>
/// <returns>Class name.</returns>
public static String GetClassName(String cn)
{
	cn = StringUtil2.Uf(cn, "/", "\\");

	String[] qm = StringUtil2.Ue(cn, true, "\\");
	if (qm.Length <= 0) {
		throw new LogException("", "Cannot get class name from filename: " + cn);
	}

	// The class name is the last path part with ".", ":" and "-" turned into underscores, so
	// "a.b.cs" becomes "a_b_cs".
	String _ret = SanitizeIdentifier(qm[qm.Length - 1]);
	return _ret;
}

}

}
