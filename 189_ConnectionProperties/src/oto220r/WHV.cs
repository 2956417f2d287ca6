/*
 * Represents a case branch whose constructor accepts it only under a parent that WgS.D approves,
 * and reads a value attribute plus an exact, glob or regex match mode from the scriptlet's
 * attributes. At run time aq registers itself with the context, runs each child keyword, reports
 * any Sq error to the context before rethrowing, and always unregisters in finally. The test l
 * compares an input string with the value evaluated against the context. Code generation must go
 * through the three-argument l, which emits an if block calling matches on the select variable; ac
 * throws for code writers.
 */
using System;
using System.Text.RegularExpressions;
using oto5mod;
using ot8t3n;
using oau19le;

namespace oto220r
{
  internal sealed class WHV : WHN
  {

    /// Text of Case Key Word that are retained to produce string representation of Case Key Word.
    private string name = null;

    /// Compiled regular expression to be used in case of match type
    /// of regular expression.
    private System.Text.RegularExpressions.Regex regex;

    /// Value attribute of the case keyword.
    private WPR caseValue;

    /// Denotes value of the match attribute of the Case key word.
    ///
    ///
    /// 0 = Exact Match
    /// 1 = Glob Match
    /// 2 = Regular Expression Match
    private int matchType;

    /// A reference of RSBScriptlet PPI.
    private WPJ scriptlet;

    /// <summary>
    /// Keyword descriptor; r(source) on it yields the name used in every error message and in the
    /// emitted code.
    /// </summary>
    internal static WXL w = new WXL("case", "rsb:case", "api:case", "arc:case", new string[0]);


    /// <summary>
    /// Reads all attributes in one pass: value is required, match defaults to exact (0), and any
    /// other attribute or match value throws WHq, so a bad tag fails when the scriptlet is built
    /// rather than when it runs.
    /// </summary>
    public WHV(WPJ source)
    {
      scriptlet = source;
      name = w.r(source);
      matchType = 0;
      WXt.l(scriptlet.m());
      bool check;
      WRV attribute;
      Wdt attributes;
      String attributeName;
      String attributeValue;

      /* Check whether case is allowed within its parent */

      check = WgS.D.C(scriptlet.m().C());

      if (!check)
      {
        throw new WHq(on(), on() + " cannot be within " + scriptlet.m().H() + ".", scriptlet);
      }

      attributes = scriptlet.ctr.d();
      while (attributes.ng())
      {
        attribute = (WRV)attributes.nn();

        attributeName = attribute.A();

        attributeValue = attribute.G();

        check = (attributeName.Equals("value"));
        if (check)
        {
          // A repeated value attribute replaces the earlier one, so the last occurrence wins; the
          // same holds for match.
          caseValue = new WPR(attributeValue, scriptlet);
        }
        else
        {
          check = (attributeName.Equals("match"));
          if (check)
          {
            check = (attributeValue.Equals("exact"));
            if (check)
            {
              matchType = 0;
            }
            else
            {
              check = (attributeValue.Equals("glob"));
              if (check)
              {
                matchType = 1;
              }
              else
              {
                check = (attributeValue.Equals("regex"));
                if (check)
                {
                  matchType = 2;
                }
                else
                {
                  throw new WHq(on(), "The attribute match can only take the values exact, glob and regex.", scriptlet);
                }
              }
            }
          }
          else
          {
            throw new WHq(on(), "Unknown attribute " + attributeName + ".", scriptlet);
          }
        }
      }
      // Checked after the loop so that value may appear before or after match.
      check = (caseValue == null);
      if (check)
      {
        throw new WHq(on(), "Attribute value must be specified.", scriptlet);
      }
      // Runs last because it needs both the final matchType and caseValue.
      CompileRegex();
    }


    private void CompileRegex()
    {
      // Precompiles only in regex mode when caseValue.y() is false; otherwise regex stays null and
      // l builds it at run time. Example: match="regex" with a value whose y() is false is
      // compiled once here and reused.
      bool skip = ((matchType != 2) || (caseValue.y()));
      if (!skip)
      {
        try
        {
          regex = new System.Text.RegularExpressions.Regex(caseValue.j(null));
        }
        catch (Sq error)
        {
          // Compile failures are rewrapped as WHq carrying this keyword's name and scriptlet.
          throw new WHq(on(), error.l(), scriptlet);
        }
      }
    }


    public void aq(WKR context)
    {


      // Sets the context's position to the scriptlet's T before registering this keyword.
      context.Oy(scriptlet.T);

      context.C(this);


      try
      {
        WgZ children = scriptlet.K();


        Wdt iterator;

        iterator = children.d();
        while (iterator.ng())
        {
          WPJ child = (WPJ)iterator.nn();
          // Children with no keyword attached (t is null) are skipped.
          WHN keyword = (WHN)child.t;
          bool hasKeyword = (keyword != null);
          if (hasKeyword)
          {
            keyword.aq(context);
          }
        }
      }
      catch (Sq error)
      {
        // Lets the context record the failure against this keyword before the exception propagates
        // unchanged.
        context.H(this, error);
        throw;
      }
      finally
      {
        // Pairs with context.C(this) above, whether the children succeeded or threw.
        context.y(this);
      }
    }


    /// <summary>
    /// Exact mode uses case-sensitive string equality, glob delegates to bb.j, and regex searches
    /// anywhere in input. Example: regex value "ab" matches input "xaby", because Regex.Match is
    /// not anchored.
    /// </summary>
    public bool l(string input, WKR context)
    {

      bool matched;

      int type = matchType;
      bool check;

      switch (type)
      {
      case 0:

        check = (input.Equals(caseValue.j(context)));
        if (check)
        {
          matched = true;
        }
        else
        {
          matched = false;
        }
        break;

      case 1:

        matched = bb.j(input, caseValue.j(context));
        break;

      case 2:
        // When y() is true the pattern is rebuilt on every call from the value evaluated with this
        // context; otherwise the regex from CompileRegex is reused.
        check = ((!caseValue.y()) && (regex != null));
        if (!check)
        {
          regex = new System.Text.RegularExpressions.Regex(caseValue.j(context));
        }
        System.Text.RegularExpressions.Match match = regex.Match(input);
        matched = (match.Success);
        break;

      // The constructor only stores 0, 1 or 2, so this branch is not reached for instances it
      // built.
      default:
        matched = false;
        break;
      }
      return matched;
    }

    public string on()
    {
      string result = name;
      return result;
    }

    public void ac(WCC writer)
    {
      // Plain writers just receive the name; code writers are routed to CompileStandalone, which
      // always throws.
      bool isCodeWriter = (writer is WCm);

      if (isCodeWriter)
      {
        CompileStandalone((WCm)writer);
      }
      else
      {
        writer.b(on());
      }
    }

    private void CompileStandalone(WCm writer)
    {
      throw new Sq(WXL.l(on(), "compile"), "RSBCaseKeyWord only should be compiled via RSBSelectKeyWord.");
    }

    public void l(WCC writer, string selectVariable, string matchedVariable)
    {
      bool isCodeWriter = (writer is WCm);

      if (isCodeWriter)
      {
        EmitCase((WCm)writer, selectVariable, matchedVariable);
      }
      else
      {
        writer.b(on());
      }
    }

    /// <summary>
    /// Emits 'if (&lt;RSBCaseKeyWord built from name, match type and value&gt;.matches(select,
    /// ...)) {', then each child's code, then an optional flag assignment and the closing brace.
    /// </summary>
    private void EmitCase(WCm writer, string selectVariable, string matchedVariable)
    {


      writer.d(on()).v();

      writer.y("if (");

      WgZ children;
      Wdt iterator;
      WPJ child;
      WHN keyword;

      object[] arguments = new object[3];

      arguments[0] = on();
      arguments[1] = matchType;
      arguments[2] = caseValue;

      WCC call = writer.N("RSBCaseKeyWord", arguments);
      string format = ".matches({0}, {1})) ";
      string[] values = new string[2];
      values[0] = selectVariable;
      values[1] = writer.y();

      call.l(format, values).y("{").v().f();

      children = scriptlet.K();

      iterator = children.d();
      while (iterator.ng())
      {
        child = (WPJ)iterator.nn();
        keyword = (WHN)child.t;
        bool hasKeyword = (keyword != null);
        if (hasKeyword)
        {
          keyword.ac(writer);
        }
      }
      // A null matchedVariable skips the assignment; with "m" the block ends with 'm = true'.
      bool hasMatchedVariable = (matchedVariable != null);
      if (hasMatchedVariable)
      {
        string assignment = "{0} = true";
        values = new string[1];
        values[0] = matchedVariable;
        writer.l(assignment, values).u();
      }
      writer.S().y("}").v();
    }
  }
}
