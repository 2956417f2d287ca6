/*
 * Implements rsb:if. The constructor reads the attr, value, action, item, operator and exp
 * attributes of the node, and rejects any other attribute or a node lacking both attr and exp. Hl
 * decides whether to run. With exp set, it evaluates the expression text, caching the result.
 * Otherwise it tests an attribute of an item against the operator, which defaults to "notnull".
 * When true, the child modules run, then an action of break or continue throws LVi or LVU. When
 * false, the else module registered by He runs.
 */
namespace dxo150O {
 using System;
 using dxo164O;
 using dxo183O;

 internal class LfP : Lxs, LVV
 {
  protected internal LfN a;
  protected internal String n = null;
  protected internal Lxs g;
  protected internal LfN W;
  protected internal Lkm q;
  protected internal LfN U;
  protected internal LfN bjd;
  protected internal String B = null;
  protected internal LVs bjc = null;
  protected internal String T = "notnull";

  /// <summary>
  /// Static and shared by every rsb:if, keyed on the expression text after bjd.d(context) expands
  /// it. The same text always reuses the first boolean computed for it. Failed evaluations are not
  /// stored.
  /// </summary>
  private static Lmx<string, bool> expressionCache = new Lmx<string, bool>();

  public LfP() {}

  public LfP(Lkm node)
  {
   q = node;
   g = null;

   int index = 0;
   for (LGU iter=this.q.cbb.b();iter.He();index++)
   {
    Lkk attr = (Lkk) iter.HX();
    String attrName = attr.O();
    String attrValue = attr.g();

    if (LNG.b(attrName, "attr"))
    {
     this.a = new LfN(attrValue, this.q);
    }
    else
    if (LNG.b(attrName, "value"))
    {
     this.U = new LfN(attrValue, this.q);
    }
    else
    if (LNG.b(attrName, "action"))
    {
     this.n = attrValue;
    }
    else
    if (LNG.b(attrName, "item"))
    {
     this.W = new LfN(attrValue, this.q);
    }
    else
    if (LNG.b(attrName, "operator"))
    {
     // Lower-cased, so operator names match regardless of case.
     this.T = attrValue.ToLower();
    }
    else
    if (LNG.b(attrName, "exp"))
    {
     this.bjd = new LfN(attrValue, this.q);
    }
    else
    {
     throw new LVE("rsb:if", "Unknown attribute " + attrName + ".",
      this.q);
    }
   }
   if (this.a == null && this.bjd == null)
   {
    throw new LVE("rsb:if", "Attribute 'attr' or 'exp' must be specified for rsb:if.", this.q);
   }
  }

  /// <summary>
  /// equals, equalsignorecase and notequals compare strings. For other operators, both sides are
  /// parsed as doubles, and lessthan or greaterthan compares them as numbers. Example: "10"
  /// lessthan "9" is false. If either parse fails, string CompareTo is used instead, so "abc"
  /// lessthan "abd" is true. Any other operator gives false.
  /// </summary>
  private bool Compare(String left, String right)
  {
   bool result = false;
   if (this.T.Equals("equals"))
   {
    return left.Equals(right);
   }
   else
   if (this.T.Equals("equalsignorecase"))
   {
    return LNG.b(left, right);
   }
   else
   if (this.T.Equals("notequals"))
   {
    return !left.Equals(right);
   }
   else
   {
    try
    {
     double d1 = double.Parse(left);
     double d2 = double.Parse(right);
     if (this.T.Equals("lessthan"))
     {
      if (d1 < d2)
      {
       return true;
      }
     }
     else
     if (this.T.Equals("greaterthan"))
     {
      if (d1 > d2)
      {
       return true;
      }
     }
    }
    catch (System.Exception)
    {
     if (this.T.Equals("lessthan"))
     {
      result = left.CompareTo(right) < 0;
     }
     else
     if (this.T.Equals("greaterthan"))
     {
      result = left.CompareTo(right) > 0;
     }
    }
    return result;
   }
  }

  public virtual void Hl(LOW context)
  {
    context.i();
    context.Va(this.q.cbd);
    bool execute = false;

    if (bjd != null)
    {
      String expression = bjd.d(context);
      if (expressionCache.F(expression))
      {
        execute = expressionCache.Y(expression);
      }
      else
      {
        try
        {
          LkA parsed = LkA.t(expression, 1);
          try
          {
            String istr = parsed.k(null);
            try
            {
              // When LmJ.Y throws LmW, the result falls back to the negation of LmJ.jW for the
              // same text.
              execute = LmJ.Y(istr, false);
            }
            catch (LmW)
            {
              execute = !LmJ.jW(istr);
            }
          }
          catch (Lmr e)
          {
            throw new LVE("rsb:if", "Failed to eval expression: " + expression + ". Error: " + LmJ.KZ(e), this.q);
          }
          expressionCache.F(expression, execute);
        }
        catch (Lmr e)
        {
          throw new LVE("rsb:if", "Cannot parse expression: " + expression + ". Error: " + LmJ.KZ(e), this.q);
        }
      }
    }
    else
    {
      if (this.W != null)
      {
        this.bjc = context.F(this.W.d(context));
      }
      if (this.a != null)
      {
        int loc = -1;
        // An attr such as "rec.title" is split at the first dot. "rec" is looked up as the item
        // and overrides any item attribute, and "title" becomes the attribute name. Without a dot
        // and without item, context.g() supplies the item.
        if ((loc = this.a.d(context).IndexOf('.')) != -1)
        {
          this.bjc = context.F(this.a.d(context).Substring(0, loc));
          this.B = this.a.d(context).Substring(loc+1);
        }
        else
        {
          this.B = this.a.d(context);
          if (this.W == null)
          {
            this.bjc = context.g();
          }
        }
      }

      // A missing item gives true for null and false for hasvalue and notnull. Every other
      // operator throws, because it needs a value.
      if (this.bjc == null)
      {
        if (this.T.Equals("null"))
        {
          execute = true;
        }
        else
        if (this.T.Equals("hasvalue"))
        {
          execute = false;
        }
        else
        if (!this.T.Equals("notnull"))
        {
          String error = "";
          if (W != null)
          {
            error = "Item " + this.W.d(context);
          }
          else
          if (this.a != null)
          {
            error = "Attribute " + this.a.d(context);
          }
          throw new LVE("rsb:if", error + " does not exist, only null and notnull operators can be evaluated.", this.q);
        }
      }
      else
      if (this.B != null)
      {
        String attrVal = null;
        int attrValCnt = bjc.w(this.B);
        String istr = this.U != null ? this.U.d(context) : null;
        // Once the attribute has a value and a value attribute is given, every operator goes
        // through Compare.
        if (attrValCnt > 0 && istr != null)
        {
          attrVal = bjc.g(this.B);
          execute = Compare(attrVal, istr);
        }
        else
        if (this.T.Equals("null"))
        {
          if (attrValCnt == 0)
          {
            execute = true;
          }
        }
        else
        if (this.T.Equals("notnull"))
        {
          if (attrValCnt > 0)
          {
            execute = true;
          }
        }
        else
        if (this.T.Equals("hasvalue"))
        {
          attrVal = bjc.g(this.B);
          if (attrVal != null && !attrVal.Equals(""))
          {
            execute = true;
          }
        }
        else
        if (attrValCnt <= 1)
        {
          attrVal = bjc.g(this.B);
          if (attrVal == null)
            throw new LVE("rsb:if", "The attribute '" + this.B + "' does not exist.", this.q);
          else
            throw new LVE("rsb:if", "The value '" + this.U + "' against which the attribute '" + this.B + "' was being compared evaluates to null.", this.q);
        }
        else
        {
          throw new LVE("rsb:if", "The attribute '" + this.B + "' has more than one value. It cannot be compared with a single value.", this.q);
        }
      }
      else
      {
        // An item with no attribute name allows only notnull (true) and null (false).
        if (this.T.Equals("notnull"))
        {
          execute = true;
        }
        else
        if (!this.T.Equals("null"))
        {
          throw new LVE("rsb:if", "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.", this.q);
        }
      }
    }

    if (execute)
    {
      // Child nodes without a module are skipped.
      LGY children = q.Y();
      for (LGU iter = children.b(); iter.He(); )
      {
        Lkm childNode = (Lkm) iter.HX();
        Lxs module = (Lxs) childNode.u;

        if (module != null) module.Hl(context);
      }
      if (n != null)
      {
        if (LNG.b(n, "break"))
        {
          throw new LVi(q);
        }
        else
        if (LNG.b(n, "continue"))
        {
          throw new LVU(q);
        }
      }
    }
    else
    if (g != null)
    {
      g.Hl(context);
    }
  }

  /// <summary>
  /// Only an LfC child is taken. It is handed to q.V and kept in g to run when the test is false.
  /// </summary>
  public void He(Lkm node)
  {
   if (node.u is LfC)
   {
    this.q.V(node);
    this.g = (LfC)node.u;
   }
  }
 }
}
