/*
 * Implements an if keyword that runs its children when a condition holds and otherwise runs an
 * else keyword registered through aR. The condition is either an exp expression, parsed and
 * evaluated through SX with results cached by expression text in a static table shared by all
 * instances, or a test on an item and attribute using operators such as null, notnull, hasvalue,
 * equals or lessthan. After the children run, action break or continue is turned into a WHo or WRF
 * exception thrown to the caller. aU and aB are the override points: a subclass changes how the
 * condition is evaluated and how the emitted if statement opens, while aq and the rest of emission
 * stay shared.
 */
using System;
using oto5mod;
using ot8t3n;
using oau19le;

namespace oto220r
{
  internal class WRA :
    WHN
    ,
    WHg
  {

    /// Attribute reference for denoting attribute name.
    protected internal WPR n;

    /// Action to be taken (break or continue) after the children ran.
    protected internal string e;

    /// Keyword to be run if the if situation evaluates to false.
    protected internal WHN r;

    /// Attribute reference for denoting item name.
    protected internal WPR x;

    /// Attribute reference for denoting the value to compare with.
    protected internal WPR M;

    /// Attribute reference for denoting expression.
    protected internal WPR cri;

    /// A reference of RSBScriptlet PPI.
    protected internal WPJ crj;


    /// <summary>
    /// Keyword name used in error messages and in emitted code.
    /// </summary>
    private string name = null;

    /// Comparison operator; defaults to notnull.
    protected internal string U = "notnull";

    /// Results of already evaluated expressions.
    private static Ub<string, bool> expressionCache = new Ub<string, bool>();

    /// <summary>
    /// Keyword descriptor; r(source) yields the stored name.
    /// </summary>
    internal static WXL f = new WXL("if", "rsb:if", "api:if", "arc:if", new string[0]);


    /// Default public constructor.
    public WRA()
    {
      // Leaves every attribute null, so j takes the item branch with no item and, under the
      // default notnull operator, returns false.
      name = f.d("");
    }

    /// Constructor that takes RSBScriptlet PPI.
    public WRA(WPJ source)
    {
      crj = source;
      this.name = f.r(source);
      r = null;

      // Attribute names are matched case-insensitively through Wdm.I; any unknown name throws, and
      // a repeated one replaces the earlier value.
      Wdt attributes = crj.ctr.d();
      while (attributes.ng())
      {
        WRV attribute = (WRV)attributes.nn();
        string attributeName = attribute.A();
        string attributeValue = attribute.G();

        bool check = (Wdm.I(attributeName, "attr"));
        if (check)
        {
          n = new WPR(attributeValue, crj);
        }
        else
        {
          check = (Wdm.I(attributeName, "value"));
          if (check)
          {
            M = new WPR(attributeValue, crj);
          }
          else
          {
            check = (Wdm.I(attributeName, "action"));
            if (check)
            {
              e = attributeValue;
            }
            else
            {
              check = (Wdm.I(attributeName, "item"));
              if (check)
              {
                x = new WPR(attributeValue, crj);
              }
              else
              {
                check = (Wdm.I(attributeName, "operator"));
                if (check)
                {
                  // The operator text passes through bo.NB; Compare and j then test the stored
                  // value against exact strings such as "equals" or "lessthan".
                  U = bo.NB(attributeValue);
                }
                else
                {
                  check = (Wdm.I(attributeName, "exp"));
                  if (check)
                  {
                    cri = new WPR(attributeValue, crj);
                  }
                  else
                  {
                    throw new WHq(this.name, "Unknown attribute " + attributeName + ".", crj);
                  }
                }
              }
            }
          }
        }
      }



      // At least one of attr or exp is required; item alone is not enough.
      bool specified = (n != null || cri != null);
      if (!specified)
      {
        throw new WHq(this.name,
          "Attribute 'attr' or 'exp' must be specified for " + this.name + ".", crj);
      }
    }


    /// <summary>
    /// The four equality operators are handled directly. Any other operator is tried as a numeric
    /// comparison and falls back to string.CompareTo when either side does not parse as a double.
    /// Example: lessthan with "9" and "10" is true numerically, while "9a" against "10" uses string
    /// order and is false. Operators other than lessthan and greaterthan yield false.
    /// </summary>
    private bool Compare(string actual, string expected)
    {

      bool matched = false;


      bool result;

      bool check = this.U.Equals("equals");

      if (check)
      {
        result = actual.Equals(expected);
      }
      else
      {
        check = this.U.Equals("equalsignorecase");
        if (check)
        {
          result = Wdm.I(actual, expected);
        }
        else
        {
          check = this.U.Equals("notequals");
          if (check)
          {
            result = !(actual.Equals(expected));
          }
          else
          {
            check = this.U.Equals("notequalsignorecase");
            if (check)
            {
              result = !(Wdm.I(actual, expected));
            }
            else
            {
              try
              {
                double left = double.Parse(actual);
                double right = double.Parse(expected);

                check = this.U.Equals("lessthan");
                if (check)
                {
                  if (left < right)
                  {
                    // Returns directly; a false numeric comparison falls through to result =
                    // matched, which is still false.
                    return true;
                  }
                }
                else
                {
                  check = this.U.Equals("greaterthan");
                  if (check)
                  {
                    if (left > right)
                    {
                      return true;
                    }
                  }
                }
              }
              catch (Exception)
              {
                check = this.U.Equals("lessthan");
                if (check)
                {
                  if (actual.CompareTo(expected) < 0)
                  {
                    matched = true;
                  }
                }
                else
                {
                  check = this.U.Equals("greaterthan");
                  if (check)
                  {
                    if (actual.CompareTo(expected) > 0)
                    {
                      matched = true;
                    }
                  }
                }
              }

              result = matched;
            }
          }
        }
      }

      return result;
    }


    // Runs the children when the condition holds, otherwise the else keyword.
    public virtual void aq(WKR context)
    {


      // Same register, run, unregister pattern as the other keywords, with the else keyword run in
      // place of the children when aU is false.
      context.Oy(crj.T);

      context.C(this);


      try
      {
        WgZ children;


        Wdt iterator;

        bool condition = aU(context);
        if (condition)
        {
          children = crj.K();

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
          // break and continue are checked only on the true branch and only after every child ran;
          // the test ignores case.
          bool hasAction = (e != null);
          if (hasAction)
          {
            if (Wdm.I(e, "break"))
            {
              throw new WHo(crj);
            }
            if (Wdm.I(e, "continue"))
            {
              throw new WRF(crj);
            }
          }
        }
        else
        {
          bool hasElse = (r != null);
          if (hasElse)
          {
            r.aq(context);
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


    /// Internal method used to evaluate the if condition. If inheriting classes wants to change if behaviour, they need to override this method.
    protected internal virtual bool aU(WKR context)
    {
      bool result = j(this, context);
      return result;
    }

    // Evaluates the condition of the given keyword.
    public static bool j(WRA keyword, WKR context)
    {
      // Starts false, so any path that sets nothing, such as a missing item under notnull, yields
      // false.
      bool result = false;

      bool check = (keyword.cri != null);

      if (check)
      {
        string expression = keyword.cri.j(context);

        // When bo.lX reports true for the expression text, nothing is parsed and the result stays
        // false.
        check = bo.lX(expression);

        if (!check)
        {
          bool[] cached = new bool[1];

          // The cache is keyed by the evaluated text and shared by every instance; parsing and
          // y(null) do not use the context, so each text is parsed and evaluated once.
          check = expressionCache.Q(expression, cached);
          if (check)
          {
            result = cached[0];
          }
          else
          {
            /* Parsed form of the expression */
            SX parsed = null;

            try
            {
              parsed = SX.d(expression, 1);
            }
            catch (UJ error)
            {
              throw new WHq(keyword.on(),
                 "Cannot parse expression: " + expression + ". Error: " +
                bo.Fq(error), keyword.crj);
            }

            check = (parsed != null);
            if (check)
            {
              string evaluated = null;

              try
              {
                evaluated = parsed.y(null);
              }
              catch (UJ error)
              {
                throw new WHq(keyword.on(),
                   "Failed to eval expression: " + expression + ". Error: " +
                  bo.Fq(error), keyword.crj);
              }

              // A value bo.NN cannot read as a boolean counts as true when bo.lX is false for it.
              try
              {
                result = bo.NN(evaluated, false);
              }
              catch (UX)
              {
                result = !(bo.lX(evaluated));
              }
              // Only successful evaluations are stored; parse or eval errors throw WHq on every
              // attempt.
              expressionCache.N(expression, result);
            }
          }
        }
      }
      else
      {
        WPN item = null;
        string attributeName = null;

        // Get the item value.
        check = (keyword.x != null);
        if (check)
        {
          item = context.r(keyword.x.j(context));
        }

        // Get the attribute value.
        check = (keyword.n != null);
        if (check)
        {
          // An attr with a dot names both item and attribute: "order.total" looks up item "order"
          // and attribute "total", replacing any item found above. Without a dot the item
          // attribute's item is used, or the context's current item nL when no item was given.
          int dot = keyword.n.j(context).IndexOf('.');
          check = (dot != -1);
          if (check)
          {
            item = context.r(keyword.n.j(context).Substring(0, dot));
            attributeName = keyword.n.j(context).Substring(dot + 1);
          }
          else
          {
            attributeName = keyword.n.j(context);
            check = (keyword.x == null);
            if (check)
            {
              item = context.nL();
            }
          }
        }

        check = (item != null);

        // Missing item: null gives true, hasvalue false, notnull keeps false, and any other
        // operator throws.
        if (!check)
        {
          if (keyword.U.Equals("null"))
          {
            result = true;
          }
          else if (keyword.U.Equals("hasvalue"))
          {
            result = false;
          }
          else if (!keyword.U.Equals("notnull"))
          {
            string subject = "";
            check = (keyword.x != null);
            if (check)
            {
              subject = "Item " + keyword.x.j(context);
            }
            else
            {
              check = (keyword.n != null);
              if (check)
              {
                subject = "Attribute " + keyword.n.j(context);
              }
            }

            throw new WHq(keyword.on(),
              subject + " does not exist, only null and notnull operators can be evaluated.",
              keyword.crj);
          }
        }
        else
        {
          check = (attributeName != null);
          if (check)
          {
            string actual = null;

            int count = item.H(attributeName);

            string expected = (keyword.M == null)
                     ? null : keyword.M.j(context);

            // Compare runs only when the attribute has at least one value (count from H) and value
            // evaluated to non-null; otherwise null, notnull and hasvalue decide from the count or
            // the attribute text. Example: count 0 under null gives true.
            check = (count > 0 && expected != null);
            if (check)
            {
              actual = item.G(attributeName);
              result = keyword.Compare(actual, expected);
            }
            else if (keyword.U.Equals("null"))
            {
              if (count == 0)
              {
                result = true;
              }
            }
            else if (keyword.U.Equals("notnull"))
            {
              if (count > 0)
              {
                result = true;
              }
            }
            else if (keyword.U.Equals("hasvalue"))
            {
              // With no value attribute and attribute text "x" this gives true; empty text gives
              // false.
              actual = item.G(attributeName);

              check = (actual != null && !(actual.Equals("")));
              if (check)
              {
                result = true;
              }
            }
            else
            {
              // Any other operator reaching this point has nothing to compare against and ends in
              // a WHq.
              check = (count > 1);
              if (check)
              {
                throw new WHq(keyword.on(), "The attribute '" + attributeName +
                   "' has more than one value. It cannot be compared with a single value.",
                   keyword.crj);
              }

              check = (actual == null);
              if (check)
              {
                throw new WHq(keyword.on(),
            "The attribute '" + attributeName + "' does not exist.",
            keyword.crj);
              }


              throw new WHq(keyword.on(),
                 "The value '" + keyword.M + "' against which the attribute '" + attributeName +
                   "' was being compared evaluates to null.",
                 keyword.crj);
            }
          }
          else
          {
            // With an item but no attribute, notnull is true, null stays false, and other
            // operators throw.
            check = (keyword.U.Equals("notnull"));
            if (check)
            {
              result = true;
            }
            else
            {
              check = (keyword.U.Equals("null"));
              if (!check)
              {
                throw new WHq(keyword.on(),
                   "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.",
                   keyword.crj);
              }
            }
          }
        }
      }

      return result;
    }


    // Registers the else keyword.
    public void aR(WPJ child)
    {


      // Only an else keyword (WPm) is taken; the child is passed to crj.y and kept in r, and other
      // children are ignored.
      bool isElse = (child.t is WPm);

      if (isElse)
      {
        crj.y(child);


        r = (WPm)child.t;
      }
    }

    public virtual string on()
    {
      string result = this.name;
      return result;
    }

    public void ac(WCC writer)
    {
      bool isCodeWriter = (writer is WCm);

      if (isCodeWriter)
      {
        EmitIf((WCm)writer);
      }
      else
      {
        writer.b(on());
      }
    }

    /// <summary>
    /// Emits the opening from aB, each child's code, a throw of RSBBreakException or
    /// RSBContinueException for the action, then the else block if one is registered, and a closing
    /// brace.
    /// </summary>
    private void EmitIf(WCm writer)
    {
      WgZ children;

      Wdt iterator;

      bool check = crj != null;
      if (check)
      {
        writer.C(crj).v();
      }

      aB(writer);

      children = crj.K();

      iterator = children.d();
      while (iterator.ng())
      {
        WPJ child = (WPJ)iterator.nn();
        WHN keyword = (WHN)child.t;
        check = (keyword != null);
        if (check)
        {
          keyword.ac(writer);
        }
      }

      check = (e != null);
      if (check)
      {
        check = Wdm.I(e, "break");
        if (check)
        {
          writer.y("throw new RSBBreakException(null)").u();
        }

        check = Wdm.I(e, "continue");
        if (check)
        {
          writer.y("throw new RSBContinueException(null)").u();
        }
      }

      check = (r != null);
      if (check)
      {
        writer.S().y("} else {").v().f();
        r.ac(writer);
      }
      writer.S().y("}").v();
    }

    // Emits the opening of the conditional statement.
    protected internal virtual void aB(WCm writer)
    {
      writer.y("if (RSBIfKeyWord.Exec(");
      // The RSBIfKeyWord is built from name, item, attr, operator, value, exp and action, the same
      // fields j reads.
      writer.N("RSBIfKeyWord", new object[] { on(), x, n, U, M, cri, e }).y(", ");
      writer.b().y(")) {").v().f();
    }

  }
}
