/*
 * Parses and evaluates bracketed formatter expressions in script strings, runs the children of an
 * else element, and answers attribute reads and writes on a session object. AZO scans text one
 * character at a time into literal pieces and AZy nodes. Each AZy holds an optional item, a name
 * and a chain of AZw formatters. At runtime AZO.s joins the pieces, and AZy.D runs the first AZw
 * against an attribute, item, feed or static function, then passes each result to the next AZw.
 * AZu accepts writes only for the two template cache attributes.
 */
using System;

namespace drarozo {
  /// <summary>
/// Rsb Session
/// </summary>

  internal sealed class AZu : AZr {
    public string r = "*";
    private BTO context = null;
	/// <summary>
	/// Returned for "authuser" when there is no session, or when the session's G() is null or
	/// empty.
	/// </summary>
	public string  D = "";

    public AZu(BTO ctxt)
    {
      context = ctxt;
      I = "_rsb";
    }

    /// <summary>
    /// Builds a new instance on the same context with r set to s and leaves the receiver unchanged;
    /// bJustReadOnly is ignored.
    /// </summary>
    public override AZp Iv(string s, bool bJustReadOnly) {
	 AZu rsbConnection = new AZu(context);
	 rsbConnection.r = s;
	 return rsbConnection;
    }
	
	
	
	/// <summary>
	/// Unknown attributes return null, and so do template attributes when context.dpy is not an
	/// AOy.
	/// </summary>
	public override string IE(string sAttribute, bool bJustSetByUser) {
	  var strRetValue = null as string;
		if (BBN. B(sAttribute, "authuser")) {
		BTh session = BAy.x();
		if ( (session != null) && (session.G() != null) && ( session.G().Length > 0 ))
		{
		  strRetValue = session.G();
		}
		else
		{
		  strRetValue = D;
		}
		}
		else if (sAttribute.Equals("script"))
		{
		  // "script" is matched with case-sensitive string.Equals, while the other names go
		  // through BBN.B. A BTs result is returned as is; any other value is passed through ANZ.D
		  // and then ANZ.VT.
		  BAf fmt = (BAf) context.r.T.p();
		  if (fmt is BTs)
		  {
		    strRetValue = fmt.o();
		  }
		  else
		  {
		  var s = ANZ.VT(ANZ.D(fmt.o()));
		  BTh session = BAy.x();
		  
		  	strRetValue = s;
		  if (session != null)
		  {
		  	var vfsroot = ANZ.VT(context.r.c);
		  	
		  	// The result becomes "~/" joined to BBN.L(s, vfsroot.Length) only when a session
		  	// exists and the text from context.r.c occurs in s and is shorter than s; otherwise s
		  	// is returned unchanged.
		  	if ((s.IndexOf(vfsroot) != -1) && (vfsroot.Length < s.Length))
		  	{
				strRetValue = "~/"+BBN.L(s, vfsroot.Length);
		  	}
		  }
		  }
		}
		else if (BBN. B(sAttribute, "templateCacheFile"))
		{
		  if (context.dpy is AOy)
		  {
		    AOy lco = (AOy) context.dpy;
		    AOO lcs = lco.Q();
		    strRetValue = lcs.V();
		  }
		}
		else if (BBN. B(sAttribute, "templateCacheKey"))
		{
		  if (context.dpy is AOy)
		  {
		    AOy lco = (AOy) context.dpy;
		    AOO lcs = lco.Q();
		    strRetValue = lcs.o();
		  }
		}
		return strRetValue;
    }

    /// <summary>
    /// Writes mirror the reads in IE: the literal string "NULL" stores null, and any other value is
    /// stored as given. A template attribute on a context whose dpy is not an AOy is ignored, and
    /// every other name throws Jy.
    /// </summary>
    public override void Yt(string sAttribute, string sVal) {
      if (BBN. B(sAttribute, "templateCacheFile"))
      {
        if (context.dpy is AOy)
        {
          AOy lco = (AOy) context.dpy;
          AOO lcs = lco.Q();
          if (sVal.Equals("NULL"))
          {
            lcs.m(null);
          }
          else
          {
            lcs.m(sVal);
          }
        }
      }
      else if (BBN. B(sAttribute, "templateCacheKey"))
      {
        if (context.dpy is AOy)
        {
          AOy lco = (AOy) context.dpy;
          AOO lcs = lco.Q();
          if (sVal.Equals("NULL"))
          {
            lcs.g(null);
          }
          else
          {
            lcs.g(sVal);
          }
        }
      }
      else {
        throw new Jy("rsb", "The attribute " + sAttribute + " cannot be set.");
      }
    }

    /// <summary>
    /// Returns the same three names on every call; both arguments are ignored.
    /// </summary>
    public override BBs YP(string sAttribute, bool bJustSetByUser) {
	  var v = new BBs();
	  string[] writable = {"script", "templateCacheFile", "templateCacheKey" };
		for (int i = 0; i < writable.Length; i ++)
	  {
		 v.Add(writable[i]);
	  }
	  return v;
    }

  }

  /// <summary>
/// Handles the else element of a script.
/// </summary>
  internal sealed class AZN : AOp {
    internal static BGh r = new BGh("else", "rsb:else", "api:else", "arc:else");

    private AZc element;
    private string tagName = null;

    public AZN(AZc locAtt) {
      element = locAtt; tagName = r. T(locAtt);
      // Construction throws AOI unless the dmn of element.V() is one of four handler types, and
      // also when the else element carries any attributes.
      BGf.U(element.V());
      if (!(element. V(). dmn is Ayx || element. V(). dmn is BGI ||
         element. V(). dmn is AyA || element. V(). dmn is BAJ)) {
         throw new AOI(uH(), uH() + " can not be used here.", element);
      }
      if (!(locAtt.U == null || locAtt.U.T() == 0)) 
      {
        throw new AOI(uH(), uH() + " should not have any attributes.", element);
      }
    }

    /// <summary>
    /// ctxt.s(this) is balanced by ctxt.K(this) in finally, so the pair holds even when a child
    /// throws. Children run in document order, and entries with a null dmn are skipped. A Jy is
    /// passed to ctxt.L and then rethrown with its stack intact.
    /// </summary>
    public void kq(BTO ctxt) {
      ctxt.NI(element.n);
      ctxt. s(this);
      try {
	  BBs cmds = element.Q();
 	  BBf cmdsEn = cmds.s();
	  while(cmdsEn.vW())
	  {
	    AZc cmd = (AZc) cmdsEn.vH();
	    AOp r = (AOp) cmd.dmn;
	    if (r != null)
	    {
		  r.kq(ctxt);
	    }
	  }
      } catch (Jy e) {
	  ctxt.L(this, e);
        throw;
      }
      finally {
        ctxt.K(this);
      }
    }

    public string uH() {
      String strRetVal = tagName;
      return strRetVal;
    }

    /// <summary>
    /// An ANN gets this tag followed by a description of each child; any other ANu gets only the
    /// tag name through R.
    /// </summary>
    public void kI(ANu csc) {
      if (csc is ANN) {
	   DescribeChildren((ANN) csc);
      }
      else {
	   csc . R(uH());
      }
    }

    private void DescribeChildren(ANN x) {
      x.V(uH()).N();
	  BBs cmds = element.Q();
	  BBf cmdsEn = cmds.s();
	  while(cmdsEn.vW())
	  {
	    AZc cmd = (AZc) cmdsEn.vH();
	    AOp r = (AOp) cmd.dmn;
	    if (r != null)
	       r.kI(x);
	  }
    }

  }

  /// <summary>
/// A single formatter
/// </summary>
  internal sealed class AZw {
    /// <summary>
    /// parameterList holds unevaluated AZO expressions. parameterValues holds their text, which
    /// EvaluateParameters refills on every J, T and A call.
    /// </summary>
    private BBs parameterList;
    private string[] parameterValues;
    private string source = "";
    private string formatterName;
    private AZc element;
    /// <summary>
    /// These are the fallbacks J uses when formatterName is null: AfJ for single values, AwI for
    /// feeds and Awu for items.
    /// </summary>
    static private AfJ defaultFormatter = new AwK();
    static private AwI defaultFeedFormatter = new AwE();
    static private Awu defaultItemFormatter = new AwN();

    public AZw(AZc xct, string str)
    {
	 element = xct;
	 source = str;
    }
    public AZw(string funcName, BBs parameters, string ofstr, AZc xct) {
      if (funcName == null || funcName.Length <= 0) {
        throw new AOI("rsb:format", "Malformed formatter, null formatter.", xct);
      }
      element = xct;
      formatterName = funcName;
      parameterList = parameters;
	 source = ofstr;
    }

    /// <summary>
    /// With no parameter list, parameterValues keeps its old value, which is null for an instance
    /// that never had parameters. Parameters are evaluated in order, so a failing one stops the
    /// rest.
    /// </summary>
    private void EvaluateParameters(BTO ctxt) {
      if (parameterList == null) 
        return ;
      parameterValues = new string[parameterList. T()];
      for (int iIndex = 0; iIndex < parameterList. T(); iIndex ++)
	parameterValues[iIndex] = ((AZO) parameterList. B(iIndex)).s(ctxt);
    }

    /// <summary>
    /// whichObj selects the source: 2 reads the attribute name from ri, 3 formats ri as an item and
    /// 4 formats a feed list; any other value returns "". Every exception, including the AOI raised
    /// here, is rewrapped into one AOI that names the attribute, formatter and parameters.
    /// </summary>
    public string J(BTO ctxt, AZp ri, bool bSystemAttribute, String name, int whichObj) {
	  string strRetValue = "";
	try {
	  EvaluateParameters(ctxt);
      if (whichObj == 2) {
		AwG nfy = ANZ.Vo(name);
		if (nfy != null) {	  
		  if (nfy.dfj) {
		    Awu ff = (formatterName == null) ? defaultItemFormatter : ctxt.aN(formatterName);
		    AZp rRi = null;
		    // The condition reduces to this: the attribute is a system attribute, nfy.u is null or
		    // "*", and nfy.L is "*". Only then is ri passed as it is; otherwise ri.Iv builds the
		    // object the item formatter receives.
		    if (bSystemAttribute && !((nfy.u != null && !nfy.u.Equals("*")) || !nfy.L.Equals("*")))
		    	rRi = ri;
		    else
		    	rRi = ri.Iv(name, bSystemAttribute);
		    strRetValue = ff.IG(new BGB(rRi), parameterValues);
		  }
		  else {
		    AfJ ff = (formatterName == null) ? defaultFormatter : ctxt.o(formatterName);
		    // The lookup name is nfy.L alone, or nfy.u and nfy.L joined by a colon.
		    string strName = (nfy.u == null) ? nfy.L : nfy.u + ":" + nfy.L;
		    BBs oVal = ri.IZ(strName, bSystemAttribute);
          string[] strParams = null;
		    // Without nfy.dfi every value is passed on; a null oVal becomes a one-element array
		    // holding null.
		    if (!nfy.dfi) {
		      if (oVal == null) {
		        strParams = new string[1];strParams[0] = null;
		      }
		      else {
                strParams = new string[oVal.T()];
	               for (int iIndex = 0; iIndex < oVal.T(); iIndex ++)
		             strParams[iIndex] = (string) oVal.B(iIndex);
		      }
          }
		    else {
		      // With nfy.dfi a single value is chosen. nfy.r counts from one, so r = 2 with three
		      // values passes the second value. r = -1 passes the count instead, so three values
		      // give "3", and it throws if nfy.dfg is set. Fewer values than r pass a single null.
		      if (oVal == null || oVal.T() < nfy.r) {
		        strParams = new string[1];strParams[0] = null;
		      }
              else {
			  strParams = new string[1];
	              if (nfy.r == -1) {
			    if (nfy.dfg != null)
				      throw new AOI("rsb:format", "Invalid array suffix " + nfy.dfg, element);
				  strParams[0] = oVal.T() + "";
				}
	              else strParams[0] = (string) oVal.B(nfy.r - 1);
		
              }

		    }
		    strRetValue = ff.lS(strParams, parameterValues);
		  }
	    }
	    else {
		     throw new AOI("rsb:format", "Attempt to reference the value of an attribute using an invalid name " + name, element);
	    }
	    }
	    else if (whichObj == 3) {
		 Awu ff = (formatterName == null) ? defaultItemFormatter : ctxt.aN(formatterName);
	      strRetValue = ff.IG(new BGB(ri), parameterValues);
      }
	    else if (whichObj == 4) {
          AwI ff = (formatterName == null) ? defaultFeedFormatter : ctxt.e(formatterName);
		  // The list from ctxt.dpr.x must have at least one entry. The first entry goes through
		  // IP, each later entry through fd, and jS is appended last.
		  BBs items = (BBs) ctxt.dpr.x(ri.V(name));
		  if (items == null || items.T() == 0)
		     throw new AOI("rsb:format", "No feed url found in :" + name, element);
	      strRetValue = ff.IP(new BGB((AZp) items.B(0)), parameterValues);
		  for (int iIndex = 1; iIndex < items.T(); iIndex ++)
		     strRetValue += ff.fd(new BGB((AZp) items.B(iIndex)));
	      strRetValue += ff.jS();
      }
    } catch (Exception e) {
      // Builds a label for the error message. With no formatter name the label is "[ x ]". With a
      // formatter it is "[ x | fmt" followed by any quoted parameters and " ]", for example "[ x |
      // fmt("a") ]". Parameters are evaluated again here, and any that fail are shown between
      // FAILED markers instead of throwing.
      var blCorrect = false;
      var name4Exc = "[ " + name;
      if (formatterName == null) 
      {
      	name4Exc += " ]";
		blCorrect = true;
	} 
	else 
		name4Exc += " | " + formatterName;
      var paramList = "";
      if (parameterList != null)
      {
      paramList += "(";
            for (int i = 0; i < parameterList. T(); i ++)
            {
                 if (i == 0)
                    paramList += "\"";
                 else paramList += ", \"";
                try {
                paramList += ((AZO) parameterList. B(i)).s(ctxt);
                }
                catch (Exception) {
                    paramList += " FAILED -> "+((AZO)parameterList. B(i)).ToString()+" <- FAILED ";
                }
                paramList += "\"";
            }
            paramList += ")";
      }
      name4Exc += paramList;
      if (!blCorrect)
	     name4Exc += " ]";
      throw new AOI("rsb:format", "Formatter " + name4Exc + " failed in the evaluation of " + source.Trim() + 
      ". The error was:\n" + AZT.D(e), element);
    }
	return strRetValue;
    }

    /// <summary>
    /// A null formatterName is replaced on the instance itself, not only in the message. Each
    /// parameter is listed on its own line.
    /// </summary>
    private AOI FormatterError(BTO ctxt, string s, Exception e) {
      if (formatterName == null) 
	  formatterName = "[] - ValueOf";
      string strParams = "";
      if (parameterList != null) {
        for (int iIndex = 0; iIndex < parameterList. T(); iIndex ++) {
	  try {
          strParams += "\n";
          strParams += ((AZO) parameterList. B(iIndex)).s(ctxt);
	  } catch (Exception) {
	     strParams += "Unable to evaluate: " + ((AZO) parameterList. B(iIndex)).ToString();
	  }
        }
      }
      return new AOI("rsb:format", "Formatter " + formatterName + " failed in the evaluation of " + source.Trim() + 
      ". The error was:\n" + AZT.D(e) + "\nValue: "+s+"\nParameters: " + strParams, element);
    }


    /// <summary>
    /// Applies a named formatter to text produced earlier in the chain; s becomes the single value.
    /// AZy.D calls this for every evaluator after the first.
    /// </summary>
    public string T(BTO ctxt, string s) {
      try {
	  EvaluateParameters(ctxt);
        return ctxt.o(formatterName).lS(new string[] {s}, parameterValues);
      } catch (Exception e) {
	  throw FormatterError(ctxt, s, e);
      }
    }

    /// <summary>
    /// A class name c becomes "c.c", so "Cls" gives "Cls.Cls", and a null class uses a fixed
    /// default name. A null result stays null; any other result is converted with ToString.
    /// </summary>
    public string A(BTO ctxt, string clsType, string funcName) {
      string strRetValue = null;
      try {
	  EvaluateParameters(ctxt);
        if (clsType != null) {
          clsType = clsType + "." + clsType;
        }
        else 
        clsType = "MelmeTro.RsbOps.RSBFunctions";
        object v = ctxt.o(clsType, funcName, parameterValues);
        strRetValue = v == null ? null : v.ToString();
      } catch (Exception e) {
	  throw StaticFunctionError(ctxt, clsType, funcName, e);
      }
      return strRetValue;
    }

    /// <summary>
    /// Builds the same label style as the catch in J: "[ class.function", the quoted parameters,
    /// then " ]".
    /// </summary>
    private  AOI StaticFunctionError(BTO ctxt, string s, string funcName, Exception e) {
      string paramList = "[ "+s+"."+funcName;
      if (parameterList != null) {
        paramList += "(";
        for (int iIndex = 0; iIndex < parameterList. T(); iIndex ++) {
	  if (iIndex == 0)
          	paramList += "\"";
	  else paramList += ", \"";
	  try {
          paramList += ((AZO) parameterList. B(iIndex)).s(ctxt);
	  } catch (Exception) {
           paramList += " FAILED -> "+((AZO)parameterList. B(iIndex)).ToString()+" <- FAILED ";
        }
	  paramList += "\"";
        }
        paramList += ")";
      }
      paramList += " ]";
      return new AOI("rsb:format", "Static function " + paramList + " failed in the evaluation of " + source.Trim() + 
      ". The error was:\n" + AZT.D(e), element);

    }

  }

  /// <summary>
/// A piece of string, that could contain a formatter..
/// </summary>
  internal sealed class AZO {
    /// <summary>
    /// hasFormatters turns true at the first unescaped '[' in plain text. While it is false, s
    /// returns literal and needs no context. parts holds strings and AZy nodes in source order.
    /// </summary>
    private bool hasFormatters;
    private BBs parts;
    public AZO(string v, AZc ctxt) :
        this(v, ctxt, false) { }

    private string source = "";
    private AZy current = null;
    private String functionName = "";
    private BBs arguments = new BBs();
    private string literal = "";
    /// <summary>
    /// The states D uses: 1 plain text, 2 after a backslash in text, 8 just inside '[', 3 a name
    /// after an item and '.', 7 a formatter list, 5 inside arguments, 6 and 9 inside single and
    /// double quotes, 10 after a backslash in quotes, 4 after a closing quote.
    /// </summary>
    private int nesting = 0;
    private int previousState = 1;
    private int state = 1;
    private AZc element;

    /// <summary>
    /// When blFinal is true, Finish is skipped and the buffer stays open for more text through D.
    /// Otherwise the string must end in plain-text state, or AOI is thrown.
    /// </summary>
    public AZO(string strVal, AZc xct, bool blFinal) {
      parts = new BBs();
      hasFormatters = false;
      element = xct;
      literal = "";
      buffer = new BBZ(strVal.Length + 32);
      D(strVal);
      if (!blFinal)
        Finish();
    }

    /// <summary>
    /// State, buffer, nesting, parenDepth and current persist between calls, so text can be fed in
    /// chunks. source keeps every chunk for error messages.
    /// </summary>
    public void D(string strVal) {
	  source += strVal;
	  if (strVal.Length == 0)
	    return;
	  for (int iIndex = 0; iIndex < strVal.Length; iIndex ++)
	  {
	    char c = strVal[iIndex];
	    switch(c) {
	    case '[':
		// A '[' in plain text flushes pending text as a string part and starts an AZy. Inside a
		// bracket, '[' is kept and raises nesting, so "[a[b]]" keeps "a[b]" as the name, which is
		// parsed as its own AZO.
		if (state == 1) {
		   hasFormatters = true;
		   if (buffer.s() > 0)
		     parts.s(buffer.ToString());
		   current = new AZy();
		   buffer.h(0);state = 8;
		}
      	    else if (state == 2 && previousState == 1) {buffer.jE('['); state = previousState; }
      	    else if (state == 3 || state == 8) { buffer.jE('['); nesting ++; }//Nested Formatter
      	    else if (state == 7) // example [formatter|a[ab[]]]
		throw new AOI("rsb:format", "Malformed formatter, formatter name "+
					  "must be specified. Evaluating "+source, element);
      	    else // a[b]c
      	    goto default;
		break;
      	    case ']':
		// A pending formatter name is added before the AZy is closed; an empty buffer, as after
		// "f(1)", adds nothing.
		if (state == 7) {
		   string s = buffer.ToString().Trim();
		   if (s.Length > 0)
		     current.evaluators.s(new AZw(s, arguments, strVal, element));
		   parts.s(current);
		   current = new AZy();
		   arguments = new BBs();
		   buffer.h(0);state = 1;
	          }
		  else if (state == 3 || state == 8)
		  {
		    // A close straight after a name, as in "[x]", adds an AZw with no formatter name, so J
		    // uses the defaults.
		    if (nesting == 0)
		    {
		      if (buffer.s() == 0)
		        throw new AOI("rsb:format", "Invalid formatter, attribute name must be specified.", element);
		       current.name = new AZO(buffer.ToString().Trim(), element);
		       current.evaluators.s(new AZw(element, strVal));
		       parts.s(current);
		       current = new AZy();
		       buffer.h(0);state = 1;
		    }
		  else
		  		  {nesting --;buffer.jE(']'); //Nested Formatter
		  		  }
		  	}
 		  else if (state == 2 && previousState == 1)
		  			{buffer.jE(']');state = previousState; }
		  		  else goto default;
		  		  break;
      	    case '\\':
		// In plain text, "\[" gives "[", and "\t", "\n" and "\r" give tab, newline and return. Any
		// other character keeps its backslash, so "\q" stays "\q".
		if (state == 1) {
		   previousState = state; state = 2;
		} //Escape!!
		else if (state == 6 || state == 9) {previousState = state;state = 10;}
      	    else if (state == 2) {
		     state = previousState;
		     buffer.jE('\\');
		}
		else goto default;
		break;
      	    case ',':
		// At top parenthesis depth a comma ends an unquoted argument, which is trimmed and parsed
		// as its own AZO. Nested commas, as in "f(g(a,b))", stay in the text. After a closing
		// quote, only whitespace may come before the comma.
		if (state == 5) {
		  if (parenDepth == 0) {
		     arguments.s(new AZO(buffer.ToString().Trim(), element));
		     buffer.h(0);
		     state = 5;
		  }
		  else buffer.jE(',');
		}
		else if (state == 4) {
		  String t = buffer.ToString().Trim();
		  if (t.Length > 0)
		   throw new AOI("rsb:format", "Parameter to an evaluator if quoted, should not have any other characters"+
			" following it. Evaluating "+source, element);
		     buffer.h(0);state = 5;
		}
		else goto default;
		break;
		case ')':
	      // Adds the last argument if it is not blank, queues an AZw for functionName, and moves
	      // to state 7 so that more "|" formatters may follow.
	      if (state == 5) {
		   if (parenDepth == 0) {
		     String t1 = buffer.ToString().Trim();
		     if (t1.Trim().Length > 0)
		       arguments.s(new AZO(t1, element));
		     current.evaluators.s(new AZw(functionName, arguments, strVal, element));
		     functionName = "";
		     arguments = new BBs();
		     buffer.h(0);state = 7;
		  }
		  else {parenDepth --;buffer.jE(')'); }
		}
		else if (state == 4)  {
		     current.evaluators.s(new AZw(functionName, arguments, strVal, element));
		     functionName = "";
		     arguments = new BBs();
		     if (buffer.ToString().Trim().Length > 0)
		      throw new AOI("rsb:format", "Parameter to an evaluator if quoted, should not have any other characters"+
			" following it. Evaluating "+source, element);
		     buffer.h(0);state = 7;
		}
		    else goto default;
		  break;
		case '\'':
		  // An opening quote discards text buffered since the last separator, so "f(x'a')" passes
		  // just "a". Quoted text is not trimmed but still becomes an AZO, so brackets inside it
		  // are parsed as formatters.
		  if (state == 5) {
		    if (parenDepth == 0) {
		      buffer.h(0);
		      state =  6;
		    }
		    else buffer.jE('\'');
		  }
		  else if (state == 10) {buffer.jE('\'');state = previousState;}
		  else if (state == 6) {
		     arguments.s(new AZO(buffer.ToString(), element));
		     buffer.h(0);state = 4;
		  }
		  else goto default;
		  break;
		case '"':
		  if (state == 5) {
		     if (parenDepth == 0) {
		      buffer.h(0);
		      state =  9;
		    }
		    else buffer.jE('"');
		  }
		  else if (state == 10) {buffer.jE('"');state = previousState;}
		  else if (state == 9) {
		  	 arguments.s(new AZO(buffer.ToString(), element));
		     buffer.h(0);state = 4;
		  }
		  else goto default;
		  break;
		case '|':
		// The first '|' at nesting 0 ends the name; each later '|' ends a formatter name, so
		// "[x|a|b]" chains a and then b.
		if (state == 3 || state == 8) {
		  if (nesting == 0) {
		    if (buffer.s() == 0)
		     throw new AOI("rsb:format", "Invalid formatter, attribute name must be specified.", element);
		    string t = buffer.ToString().Trim();
		    current.name = new AZO(t, element);
           buffer.h(0);state = 7;
		  } else goto default;
		}
		else if (state == 7) {
		   string t = buffer.ToString().Trim();
		   if (t.Length > 0)
		     current.evaluators.s(new AZw(t, arguments, strVal, element));
		   arguments = new BBs();
		   buffer.h(0);state = 7;
		}
		else goto default;
		break;
		case 't':
		   if (state == 2) {
			buffer.jE('\t');state = previousState;
		   }
		   else goto default;
		break;
		case 'n':
		   if (state == 2) {
			buffer.jE('\n');state = previousState;
		   }
		   else goto default;
		break;
		case 'r':
		   if (state == 2) {
			buffer.jE('\r');state = previousState;
		   }
		   else goto default;
		break;
		case '(':
		  // After a formatter name, '(' opens its arguments. Directly inside the bracket it marks
		  // a static function call: kind becomes 1 and "FUNC" fills in as the formatter name.
		  // Within arguments it only raises parenDepth.
		  if (state == 7)
		  {
		    functionName = buffer.ToString().Trim();
		   buffer.h(0);state = 5;
		  }
		  else if (state == 3 || state == 8) {
		    if (nesting == 0) {
		    if (buffer.s() == 0)
		     throw new AOI("rsb:format", "Invalid formatter, class and function name must be specified.", element);
		    string t = buffer.ToString().Trim();
		    current.kind = 1;current.name = new AZO(t, element);
		   buffer.h(0);functionName = "FUNC";state = 5;
		 }
		 else goto default;
		} else if (state == 5){
		  buffer.jE('(');
		  parenDepth ++;
		}
		else goto default;
	 break;
 	
		case '.':
		  // Only the first '.' splits the item from the name, so "[a.b.c]" gives item "a" and name
		  // "b.c".
		  if (state == 8 && nesting == 0) {
			      if (buffer.s() == 0)
				throw new AOI("rsb:format", "Invalid formatter, the item name is empty.", element);
				if (current.item != null)
				 throw new AOI("rsb:format", "Invalid formatter", element);
				current.item = new AZO(buffer.ToString().Trim(), element);

			buffer.h(0);
			state = 3;
		  }
		  else
		  goto default;
		break;
		default:
	    if (state == 2 || state == 10)
	    {
	      buffer.jE("\\"+c);
	      state = previousState;
	    }
	    else {
		 buffer.jE(c);
	    }
	    break;
	}
	}
    }


    /// <summary>
    /// When the string is a single formatter, its result is returned as is, even if null. When text
    /// is mixed in, null results are dropped, so "a[x]" gives "a".
    /// </summary>
    public string s(BTO ctxt) {
      string strRetValue = "";
      if (ctxt == null && hasFormatters)
        throw new AOI("rsb:format", "Strings with formatters can only be evaluated at runtime.", element);
      if (!hasFormatters) {
        return literal;
      }
      for (int iIndex = 0; iIndex < parts. T(); iIndex ++) {
	 Object c = parts. B(iIndex);
	 if (c is string) {
		strRetValue = strRetValue + c;
	}
	else {
	    AZy csf = (AZy) c;
   	    string inti = csf.D(ctxt, element);
	    if (parts. T() == 1)
		strRetValue = inti;
	    else if (inti != null)
		     strRetValue += inti;
	    }
	  }

	  return strRetValue;
    }

    /// <summary>
    /// Input that ends inside a bracket, an argument or an escape is rejected, so "a\" throws.
    /// Trailing text becomes the last part.
    /// </summary>
    private void Finish() {
      if (state != 1) {
        throw new AOI("rsb:format", "Malformed formatter. Evaluating "+source, element);
      }
      if (state == 2) {
        buffer.jE('\\');
      }
      if (!hasFormatters)
      {
        literal = buffer.ToString();
      }
      if (buffer.s() > 0) {
        parts.s(buffer.ToString());
      }
      buffer = null;
    }
    private int parenDepth = 0;
    private BBZ buffer = null;

    public bool s() {
      bool strRetValue = hasFormatters;
      return strRetValue;
    }

    public override string ToString() {
      String strRetValue = source;
      return strRetValue;
    }

  }

  /// <summary>
/// Evaluate an attribute or a function with a bunch of parameters.
/// </summary>
  internal sealed class AZy {
    /// <summary>
    /// kind 0 reads an attribute, item or feed. kind 1, set by '(', calls a static function with
    /// item as the class and name as the function.
    /// </summary>
    internal int kind = 0;
    internal AZO name;
    internal AZO item;
	internal BBs evaluators = new BBs();
    /// <summary>
    /// The first evaluator resolves the source value, and each later one receives the previous
    /// result through AZw.T. With no evaluators the result is "".
    /// </summary>
    public string D(BTO ctxt, AZc xct) {
	  string v= "";
	  for (int iIndex = 0; iIndex < evaluators. T(); iIndex ++) {
	    AZw csfElement = (AZw) evaluators. B(iIndex);
	    if (iIndex == 0) {
	      string matc = (name == null) ? null : name.s(ctxt);
	      if (kind == 0) {
	      AZp ri = null;
	      int whichObj = 2;
		bool systemAttribute = false;
		// Without an item, the name is read from ctxt.U() as a system attribute. A leading '@'
		// switches to feed mode on ctxt.ax("_feeds") and passes BBN.L(matc, 1) as the name.
		if (item == null) {
		  systemAttribute = true;
		  ri = ctxt.U();
		  if (matc != null && matc.Length > 0 && matc[0] == '@')
		  {
		    whichObj = 4;
		    ri = ctxt.ax("_feeds");
		  }
		}
		else {
		   // An item whose name starts with "_" is treated as a system attribute. An item that
		   // ctxt.aT cannot find raises AOI.
		   var l = item.s(ctxt);
		   if (l.StartsWith("_"))
		   	systemAttribute = true;
		  ri = ctxt.aT(item.s(ctxt));
		  if (ri == null) {
		     throw new AOI("rsb:format", "Item "+item.s(ctxt)+" specified in the formatter, does not exist.", xct);
		  }
		}
		if (whichObj == 4)
		  v = csfElement.J(ctxt, ri, systemAttribute, BBN.L(matc, 1), whichObj);
		else
        v = csfElement.J(ctxt, ri, systemAttribute, matc, whichObj);
 	   }
	   else if (kind == 1) {
	     // For example, "[Cls.fn(a)]" gives class "Cls" and function "fn", which AZw.A calls as
	     // "Cls.Cls".
	     string className = null;
		if (item != null)
	 	    className = item.s(ctxt);
	     v = csfElement.A(ctxt, className, matc);
       }
	}
     else v = csfElement.T(ctxt, v);
    }
    return v;
    }

}
}
