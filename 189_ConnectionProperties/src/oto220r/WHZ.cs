/*
 * Implements a catch keyword that may only sit under one of four parent kinds, with an optional
 * code attribute (default "*") selecting which exceptions it handles. The owner hands it an
 * exception through A and then calls aq; aq returns at once without one, otherwise the static
 * three-argument l decides whether the code matches and, if so, fills a reused error item with
 * message, code, details and a stack trace covering each inner exception, and passes it to the
 * context. The children then run, and the two-argument l restores the context in a finally block.
 * Generated code mirrors this through RSBCatchKeyWord.Exec and Cleanup, guarded by a caughtEx
 * flag.
 */
using System;
using oto5mod;
using ot8t3n;
using oau19le;

namespace oto220r
{
  internal sealed class WHZ : WHN
  {

    /// Text of Catch that are retained to produce string representation of Catch.
    private string name = null;

    /// A flag indicating whether catch has been activated.
    private bool activated = false;

    /// The code attribute selecting which exceptions are caught.
    private WPR codeAttribute;

    /// The resolved value of the code attribute.
    private string code;

    /// A variable that captures the variable name with wich the report of the exception can be accessed.
    private string errorItemName = null;

    /// The item holding the report of the exception.
    private WPN errorItem;

    /// A variable that captures the exception that has been caught.
    private Sq caughtException;

    /// A reference of RSBScriptlet PPI object.
    private WPJ scriptlet;

    /// <summary>
    /// Keyword descriptor; r(source) yields the name used in messages and emitted code.
    /// </summary>
    internal static WXL g = new WXL("catch", "rsb:catch", "api:catch", "arc:catch", new string[0]);

    // Constructor
    public WHZ(WPJ source)
    {
      scriptlet = source;
      name = g.r(source);
      activated = false;

      WXt.l(scriptlet.m());
      bool check;
      WRV attribute;
      Wdt attributes;
      String attributeName;
      String attributeValue;

      /* Check whether catch is allowed within its parent */

      check = WHd.f.C(scriptlet.m().C()) || WgE.N.C(scriptlet.m().C()) ||
          WgA.o.C(scriptlet.m().C()) || Wgt.X.C(scriptlet.m().C());
      if (!check)
      {
        throw new WHq(on(), on() + " is not allowed as a child of " + scriptlet.m().H() + ".", scriptlet);
      }

      // The "*" default is set before the loop so a catch without code still has a pattern; a code
      // attribute replaces it and any other attribute throws.
      codeAttribute = new WPR("*", scriptlet);
      attributes = scriptlet.ctr.d();
      while (attributes.ng())
      {
        attribute = (WRV)attributes.nn();

        attributeName = attribute.A();

        attributeValue = attribute.G();

        check = (attributeName.Equals("code"));
        if (check)
        {
          codeAttribute = new WPR(attributeValue, scriptlet);
        }
        else
        {
          throw new WHq(on(), "Unknown attribute " + attributeName + ".", scriptlet);
        }
      }
    }

    /// <summary>
    /// Reports whether the last aq run matched; A resets it to false for each new exception.
    /// </summary>
    public bool w()
    {
      bool result = activated;
      return result;
    }


    // Runs the child keywords when the caught exception matches.
    public void aq(WKR context)
    {


      context.Oy(scriptlet.T);

      context.C(this);


      try
      {
        WgZ children;


        Wdt iterator;

        // Nothing happens until A has supplied an exception, and activated stays as A left it.
        bool noException = (caughtException == null);
        if (noException)
        {
          return;
        }
        // Recorded so the owner can read through w whether this catch handled the exception.
        activated = l(this, caughtException, context);
        if (activated)
        {
          try
          {
            children = scriptlet.K();

            iterator = children.d();
            while (iterator.ng())
            {
              WPJ child = (WPJ)iterator.nn();
              WHN keyword = (WHN)child.t;
              bool hasKeyword = (keyword != null);
              if (hasKeyword)
              {
                keyword.aq(context);
              }
            }
          }
          finally
          {
            // Runs even if a child throws, so the restoration always follows a successful match.
            l(this, context);
          }
        }
      }
      catch (Sq error)
      {
        context.H(this, error);
        throw;
      }
      finally
      {
        context.y(this);
      }
    }


    /// <summary>
    /// Returns false for a null exception. The code pattern is evaluated once and cached in
    /// keyword.code, unless codeAttribute.y() is true, in which case it is re-evaluated on each
    /// call; WCK.UX then tests it against the exception's code d().
    /// </summary>
    public static bool l(WHZ keyword, Sq exception, WKR context)
    {

      string message;
      string stackTrace;
      Exception current;
      WPN parent;


      bool check = (exception == null);
      bool caught;

      if (check)
      {
        caught = false;
      }
      else
      {
        check = ((!keyword.codeAttribute.y()) && (keyword.code != null));
        if (!check)
        {
          keyword.code = keyword.codeAttribute.j(context);
        }
        check = WCK.UX(exception.d(), keyword.code);
        if (check)
        {
          message = exception.l();
          stackTrace = WCK.Ed(exception);
          current = exception;

          // Walks the chain to the innermost exception. Example: an exception with two nested
          // inner exceptions yields three trace sections, the later two each headed
          // 'InnerException: <message>'.
          while (current.InnerException != null)
          {
            current = current.InnerException;
            stackTrace += Environment.NewLine;
            stackTrace = stackTrace + "InnerException: " + current.Message + Environment.NewLine;
            stackTrace += WCK.Ed(current);
          }

          // The context's current item is taken before the error item is passed to the context,
          // and is then given to the error item through aW.
          parent = context.nL();
          // The error item and its name are created once per keyword from "_error" via context.Of
          // and reused for later matches.
          check = ((keyword.errorItem != null) && (keyword.errorItemName != null));
          if (!check)
          {
            keyword.errorItemName = context.Of("_error");
            keyword.errorItem = context.A(keyword.errorItemName);
          }
          // _description and _message both hold the same message text.
          keyword.errorItem.cW("_description", message);
          keyword.errorItem.cW("_message", message);
          keyword.errorItem.cW("_code", exception.d());
          keyword.errorItem.cW("_details", exception.t());
          keyword.errorItem.cW("_stacktrace", stackTrace);
          keyword.errorItem.aW(parent);
          context.OQ(keyword.errorItem);
          caught = true;
        }
        else
        {
          caught = false;
        }
      }
      return caught;
    }


    // Restores the context after the catch body ran.
    public static void l(WHZ keyword, WKR context)
    {
      // Applied after the children: context.na, then aD(null) and oz() on the reused error item.
      context.na();
      keyword.errorItem.aD(null);
      keyword.errorItem.oz();
    }

    // Sets the exception to be handled.
    public void A(Sq exception)
    {
      activated = false;
      caughtException = exception;
    }

    public string on()
    {
      string result = name;
      return result;
    }

    public void ac(WCC writer)
    {
      bool isCodeWriter = (writer is WCm);

      if (isCodeWriter)
      {
        EmitCatch((WCm)writer);
      }
      else
      {
        writer.b(on());
      }
    }

    /// <summary>
    /// Emits a variable holding an RSBCatchKeyWord built from name and code attribute, then 'if
    /// (!caughtEx &amp;&amp; RSBCatchKeyWord.Exec(var, exr, ...)) {', sets caughtEx, and wraps the
    /// children in try/finally calling Cleanup; after one catch block runs, later ones sharing that
    /// flag are skipped.
    /// </summary>
    private void EmitCatch(WCm writer)
    {
      string keywordVariable;


      WgZ children;


      Wdt iterator;

      bool hasScriptlet = this.scriptlet != null;
      if (hasScriptlet)
      {
        writer.C(this.scriptlet).v();
      }

      object[] arguments = new object[2];

      arguments[0] = on();
      arguments[1] = codeAttribute;

      keywordVariable = writer.G("RSBCatchKeyWord", arguments);


      writer.u();

      // writer.f gives the generated names for the caughtEx flag and the exr variable.
      string condition = "if (!" + writer.f("caughtEx") + " && RSBCatchKeyWord.Exec({0}, {1}, {2})) ";
      string[] values = new string[3];
      values[0] = keywordVariable;
      values[1] = writer.f("exr");
      values[2] = writer.y();


      writer.l(condition, values).y("{").v().f();

      writer.y(writer.f("caughtEx")).y(" = true").u();

      writer.y("try {").v().f();

      children = this.scriptlet.K();

      iterator = children.d();
      while (iterator.ng())
      {
        WPJ child = (WPJ)iterator.nn();
        WHN keyword = (WHN)child.t;
        bool hasKeyword = (keyword != null);
        if (hasKeyword)
        {
          keyword.ac(writer);
        }
      }

      writer.S().y("} finally {").v().f();
      string cleanup = "RSBCatchKeyWord.Cleanup({0}, {1})";
      values = new string[2];
      values[0] = keywordVariable;
      values[1] = writer.y();

      writer.l(cleanup, values).u();


      writer.S().y("}").v();

      // The two closing braces end the finally block and then the if block.
      writer.S().y("}").v();
    }
  }
}
