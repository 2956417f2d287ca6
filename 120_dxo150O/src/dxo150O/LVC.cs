/*
 * Handles a script node: He sorts child nodes into error handlers, one info, one cache,
 * restrictions, one finally block, nested scripts and per-language code, and Hl runs the request.
 * Hl checks restrictions, skips on a method or operation mismatch, answers info requests, and
 * otherwise validates input and runs either the child handlers or a script built for language c.
 * Child errors pass through the LVO handlers in order, the cache is told of success or failure,
 * and the finally block runs after both. With no info and a single LVC child, Hl, U and R hand the
 * call to that child.
 */
using System;
using System.Security.Cryptography;
using System.Web;

#nullable disable
namespace dxo150O;

#pragma warning disable 1591
#pragma warning disable 0219

internal class LVC : Lxs, LVV
{
  private Lkm element;
  private LVD cache = null;
  private LGY errorHandlers = new LGY();
  private LGA languageCode = new LGA();
  private bool validateInput = true;
  /// <summary>
  /// Operation filter. Hl returns early only when the node has a parent other than rsb:connector, S
  /// is not "*", and ccg differs from S.
  /// </summary>
  public string S = "*";
  private string scriptText = (string) null;
  public LGY D = new LGY();
  /// <summary>
  /// Script language. Null means Hl runs the child handlers directly; otherwise it builds a script
  /// text and calls an operation named after this value.
  /// </summary>
  public string c = (string) null;
  private LGY restrictions = new LGY();
  private string method = (string) null;
  private LOC info = (LOC) null;
  private LfU finallyBlock = (LfU) null;

  public LVC()
  {
  }

  public LVC(Lkm node)
  {
    this.element = node;
    if (this.element.w() != null)
    {
      LOq.R(this.element.w());
      if (!(this.element.w().u is LVC))
        throw new LVE("rsb:script", "rsb:script can not be used here.", this.element);
    }
    int index = 0;
    LGU attributes = this.element.cbb.b();
    while (attributes.He())
    {
      Lkk attr = (Lkk) attributes.HX();
      string name = attr.O();
      string value = attr.g();
      // method is lowercased, any name starting with lang sets c, js sets the inline text and c =
      // "js", a name starting with python keeps the whole name as c, and operation sets S; any
      // other attribute throws.
      if (LNG.b(name, "method"))
        this.method = value.ToLower();
      else if (name.StartsWith("lang"))
        this.c = value;
      else if (name.Equals("js"))
      {
        this.scriptText = value;
        this.c = "js";
      }
      else if (name.StartsWith("python"))
      {
        this.scriptText = value;
        this.c = name;
      }
      else if (LNG.b(name, "operation"))
        this.S = value;
      else
        throw new LVE("rsb:set", "Unknown attribute \"" + name + "\".", this.element);
      ++index;
    }
    // With nested scripts, each one lacking a cache receives this node's cache and this node then
    // keeps none; e.g. with two nested scripts, both share it.
    if (this.cache == null)
      return;
    for (index = 0; index < this.D.R(); ++index)
    {
      LVC child = (LVC) this.D.c(index);
      if (child.cache == null)
        child.cache = this.cache;
    }
    if (index <= 0)
      return;
    this.cache = (LVD) null;
  }

  public void A(LCJ restriction)
  {
    // Only restrictions whose h byte is zero are kept; all others are ignored.
    if (restriction.h != (byte) 0)
      return;
    this.restrictions.N((object) restriction);
  }

  public virtual void Hl(LOW context)
  {
    LGY children = this.element.Y();
    // Delegation case: this node has no info and exactly one child, which is an LVC, so that child
    // runs the whole request.
    if (this.info == null && children.R() == 1 && ((Lkm) children.c(0)).u is LVC)
    {
      LVC inner = (LVC) ((Lkm) children.c(0)).u;
      inner.Hl(context);
    }
    else
    {
      // Without an info from an LON child, one named after the file ccg is made with bju set, and
      // input validation is turned off.
      if (this.info == null)
      {
        this.info = new LOC(LDC.M(this.element.m.ccg));
        this.info.bju = true;
        this.validateInput = false;
      }
      if (this.info.bjm == null || this.info.bjm.Equals(""))
        this.info.bjm = LDC.M(this.element.m.ccg);
      // The info is registered under the file name only when no entry exists, so an earlier one is
      // never replaced.
      if (context.I.O.x(LDC.M(this.element.m.ccg)) == null)
        context.I.O.g(LDC.M(this.element.m.ccg), (object) this.info);
      context.i();
      context.Va(this.element.cbd);
      bool allowed = true;
      bool unrestricted = true;
      // With any restriction, access starts denied and the first one whose E(context) passes
      // grants it; failing restrictions leave their message, the last non-empty one winning.
      if (this.restrictions.R() > 0)
        allowed = false;
      string deniedMessage = "";
      string restrictionDetail = "";
      LGU enumerator = this.restrictions.b();
      while (enumerator.He())
      {
        LCJ restriction = (LCJ) enumerator.HX();
        if (restriction.E(context))
        {
          allowed = true;
          break;
        }
        if (!LDC.P(restriction.V()))
          deniedMessage = restriction.V();
        if (!LDC.P(restriction.w()))
          restrictionDetail = restriction.w();
      }
      // unrestricted becomes false as soon as any restriction has O unset; with no restrictions it
      // stays true.
      enumerator = this.restrictions.b();
      while (enumerator.He())
      {
        if (!((LCJ) enumerator.HX()).O)
        {
          unrestricted = false;
          break;
        }
      }
      LfA user = LBO.N();
      // No user, or no l(), gives a plain error; a user without E() or with X() false gets status
      // 418 and an authentication error wrapped in ScriptExecutionException; anyone else gets an
      // error naming the user.
      if (!allowed)
      {
        if (user == null || user.l() == null)
          throw new LVE("rsb:restrict", "This user is not allowed access to the requested resource." + deniedMessage, this.element);
        if (user.E() == null || !user.X())
        {
          user.l().Y(418, "Access denied. " + deniedMessage);
          throw new ScriptExecutionException(new LVE("rsb:restrict", "Authentication is required for access to this resource. " + deniedMessage, this.element));
        }
        throw new LVE("rsb:restrict", "User [" + (user == null ? "No User" : user.E()) + "] is not allowed to access to this resource. " + deniedMessage, this.element);
      }
      // When some restriction has O unset and the user's f().d() matches this file name, both
      // lowercased, status 401 is set and l().O() called; execution still carries on.
      if (!unrestricted)
      {
        string resource = "";
        if (user != null && user.f() != null)
        {
          resource = LDC.M(user.f().d()).ToLower();
          if (LDC.M(this.element.m.ccg.ToLower()).Equals(resource))
          {
            user.l().Y(401, "Access denied");
            user.l().O();
          }
        }
      }
      // A method attribute that differs from the request method skips the node entirely; e.g.
      // method="post" on a get request returns here.
      string requestMethod = context.V().g("");
      if (this.method != null && requestMethod != null && !this.method.Equals(requestMethod))
        return;
      string methods = "";
      // Methods of nested scripts are listed on the info, e.g. get and post give "get, post".
      for (int index = 0; index < this.D.R(); ++index)
      {
        LVC child = (LVC) this.D.c(index);
        if (child.method != null && !child.method.Equals(""))
        {
          if (!methods.Equals(""))
            methods += ", ";
          methods += child.method;
        }
      }
      this.info.w(methods);
      if (this.element.w() != null && !this.element.w().b().Equals("rsb:connector") && (!this.S.Equals("*") && !this.element.m.ccg.Equals(this.S)))
        return;
      // An info request is answered from the LOC, and I.i is then cleared so it is not handled
      // again.
      if (context.I.i != null && context.I.i.Equals("info"))
      {
        if (this.info != null)
        {
          this.info.P(context);
        }
        else
        {
          string format = context.I.Q;
          if (format == null || !format.Equals("iqy") && !format.Equals("wsdl"))
            throw new LVE("rsb:script", "Info is not available for the called operation.", this.element);
          LOC scriptInfo = new LOC("rsbscript");
          scriptInfo.P(context);
        }
        context.I.i = (string) null;
      }
      else
      {
        try
        {
          // When O() is true after the cache runs, the node stops here; cache.c is not called, but
          // the finally block still runs.
          if (this.cache != null)
          {
            this.cache.Hl(context);
            if (this.cache.O())
              return;
          }
          if (this.validateInput)
          {
            LVs validated;
            // .rsd and .rsc files validate through info.b, other files through info.x; the result
            // is merged into _input.
            if (this.element.m.ccg != null && (this.element.m.ccg.EndsWith(".rsd") || this.element.m.ccg.EndsWith(".rsc")))
              validated = this.info.b(context.g(), context);
            else
              validated = this.info.x(context.g(), context);
            LVs input = context.J("_input");
            LVs variables = context.V();
            // Each name in info.I is paired with the value at the same index in info.T and passed
            // to vB on the variables, last index first.
            for (int index = this.info.I.R() - 1; index >= 0; --index)
              variables.vB((string) this.info.I.c(index), (string) this.info.T.c(index));
            // When lX().bfb is set, nu(null) and Ha() are called on _input before the validated
            // values are merged.
            if (context.lX().bfb)
            {
              input.nu(null);
              input.Ha();
            }
            input.Hz(validated);
          }
          // Without a language, child handlers run in document order; LVi ends the remaining
          // children silently, CodedException goes to HandleError, and any other exception is
          // first wrapped with code "system".
          if (this.c == null)
          {
            try
            {
              children = this.element.Y();
              enumerator = children.b();
              while (enumerator.He())
              {
                Lkm child = (Lkm) enumerator.HX();
                Lxs handler = (Lxs) child.u;
                if (handler != null)
                  handler.Hl(context);
              }
            }
            catch (LVi)
            {
            }
            catch (CodedException ex)
            {
              this.HandleError(ex, context);
            }
            catch (System.Exception ex)
            {
              CodedException error = new CodedException("system", LkV.U(ex));
              this.HandleError(error, context);
            }
          }
          else
          {
            string operation = this.c;
            // An undotted language gets "Execute" appended, e.g. js becomes jsExecute; a dotted
            // name is used unchanged.
            if (this.c.IndexOf('.') == -1)
              operation = this.c + "Execute";
            LNm script = new LNm();
            this.AppendLanguageCode(script, this.c);
            children = this.element.Y();
            // Inline attribute text wins; only when it is empty is the text of LCN children
            // appended, in document order.
            if (this.scriptText == null || this.scriptText.Equals(""))
            {
              enumerator = children.b();
              while (enumerator.He())
              {
                Lkm child = (Lkm) enumerator.HX();
                if (child.u is LCN)
                {
                  LCN code = (LCN) child.u;
                  code.O = true;
                  string text = code.R((string) null);
                  script.nD(text);
                }
              }
            }
            else
              script.nD(this.scriptText);
            // The operation receives the script text, file name and default prefix, merged with
            // the current variables.
            LVs parameters = new LVs();
            parameters.vT("rsb:script", script.ToString());
            parameters.vT("_rsbfile", context.I.L);
            if (this.info != null)
              parameters.vT("rsb:defaultprefix", this.info.Q());
            LVs variables = context.V();
            parameters.Hz(variables);
            context.V(operation, (LVs) null, (LxN) null, (LVs) null, parameters);
          }
          // On success the cache gets a null exception; on failure it gets the exception, which is
          // then rethrown.
          if (this.cache == null)
            return;
          this.cache.c(context, (System.Exception) null);
        }
        catch (System.Exception ex)
        {
          if (this.cache != null)
            this.cache.c(context, ex);
          throw ex;
        }
        finally
        {
          if (this.finallyBlock != null)
            this.finallyBlock.Hl(context);
        }
      }
    }
  }

  /// <summary>
  /// Recurses to the outermost LVC ancestor first, so inherited code comes before code declared
  /// closer to this node; a language with no entry adds nothing.
  /// </summary>
  private void AppendLanguageCode(LNm script, string language)
  {
    if (this.element.w() != null)
    {
      Lkm parent = this.element.w();
      if (parent.u != null && parent.u is LVC)
      {
        LVC parentScript = (LVC) parent.u;
        parentScript.AppendLanguageCode(script, language);
      }
    }
    if (this.languageCode.x(language) == null)
      return;
    script.nD((string) this.languageCode.x(language));
  }

  public virtual LVD U()
  {
    LGY children = this.element.Y();
    if (this.cache == null && children.R() == 1 && ((Lkm) children.c(0)).u is LVC)
    {
      LVC inner = (LVC) ((Lkm) children.c(0)).u;
      return inner.U();
    }
    return this.cache;
  }

  /// <summary>
  /// Delegates like Hl when there is no info; otherwise it refreshes the info's method list and
  /// returns it, which is null when neither applies.
  /// </summary>
  public virtual LOC R()
  {
    LGY children = this.element.Y();
    if (this.info == null && children.R() == 1 && ((Lkm) children.c(0)).u is LVC)
    {
      LVC inner = (LVC) ((Lkm) children.c(0)).u;
      return inner.R();
    }
    string methods = "";
    for (int index = 0; index < this.D.R(); ++index)
    {
      LVC child = (LVC) this.D.c(index);
      if (child.method != null && !child.method.Equals(""))
      {
        if (!methods.Equals(""))
          methods += ", ";
        methods += child.method;
      }
    }
    if (this.info != null)
      this.info.w(methods);
    return this.info;
  }

  public virtual string h() => this.element.m.ccg;

  /// <summary>
  /// Each LVO handler gets the error and runs in turn; the first whose V() is true stops the loop,
  /// and if none does, the error is rethrown.
  /// </summary>
  private void HandleError(CodedException error, LOW context)
  {
    bool handled = false;
    for (int index = 0; index < this.errorHandlers.R(); ++index)
    {
      LVO handler = (LVO) this.errorHandlers.c(index);
      handler.M(error);
      handler.Hl(context);
      if (handled = handler.V())
        break;
    }
    if (!handled)
      throw error;
  }

  /// <summary>
  /// LVO, LON, LVD, LCJ and LfU children are also passed to element.V, while LVC and LOO children
  /// are not; info, cache and finally may each appear once.
  /// </summary>
  public virtual void He(Lkm child)
  {
    if (child.u is LVO)
    {
      this.element.V(child);
      this.errorHandlers.N(child.u);
    }
    else if (child.u is LON)
    {
      if (this.info == null)
        this.info = ((LON) child.u).b();
      else
        throw new LVE("rsb:script", "rsb:info can not be repeated within a rsb:script section.", this.element);
      this.element.V(child);
    }
    else if (child.u is LVC)
    {
      LVC script = (LVC) child.u;
      this.D.N(script);
    }
    else if (child.u is LVD)
    {
      if (this.cache == null)
        this.cache = (LVD) child.u;
      else
        throw new LVE("rsb:script", "rsb:cache can not be repeated within a rsb:script section.", this.element);
      this.element.V(child);
    }
    else if (child.u is LCJ)
    {
      this.A((LCJ) child.u);
      this.element.V(child);
    }
    else if (child.u is LfU)
    {
      if (this.finallyBlock == null)
        this.finallyBlock = (LfU) child.u;
      else
        throw new LVE("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.element);
      this.element.V(child);
    }
    else
    {
      if (!(child.u is LOO))
        return;
      LOO code = (LOO) child.u;
      string language = code.w();
      if (language == null)
        return;
      string text = code.U();
      if (text == null)
        return;
      // Code for the same language accumulates; e.g. two js blocks "a" and "b" give "ab".
      if (this.languageCode.ContainsKey((object) language))
        this.languageCode.g(language, (string) this.languageCode.x(language) + text);
      else
        this.languageCode.g(language, text);
    }
  }
}
