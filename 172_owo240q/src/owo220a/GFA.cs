/*
 * Collects, from each comparison the analyzer passes to XR, the column definitions and
 * parameter-to-column links that GFG later uses to build a temporary table and to choose binding
 * types. The column may sit on either side of the comparison and is resolved through the analyzer.
 * When the other side is an XdY, it is kept as a value if dP() holds, or recorded in dbg under its
 * o() name if I() holds. Definitions collect in D, keyed by column name.
 */
namespace owo220a {
internal sealed class GFA : XkT
{
  private XFk formatter;
  public VBG<string,XpB> D = new VBG<string,XpB>();
  public VBG<string,XpY> dbg = new VBG<string,XpY>();

  public GFA(pU dialect)
  {
    formatter = new XFk(XLC.v(dialect));
    formatter.Rf(GLU.cyf);
  }

  public void XR(XEG analyzer, Xpd comparison)
  {
    XpI left = comparison.I();
    XpI right = comparison.C();
    XWs columnInfo = null;
    XdY parameter = null;
    XdY value = null;
    if (left is Xoh)
    {
      Xoh column = (Xoh) left;
      columnInfo = analyzer.k((XpI) column);
      if (right is XdY)
      {
        XdY operand = (XdY) right;
        if (operand.dP())
        {
          value = operand;
        }
        else
        {
          if (operand.I())
            dbg.cu(operand.o(), new Xoh(column.k(), (XpI) operand));
        }
      }
    }
    else
    {
      if (right is Xoh)
      {
        Xoh column = (Xoh) right;
        columnInfo = analyzer.k((XpI) column);
        if (left is XdY)
        {
          XdY operand = (XdY) left;
          if (operand.dP())
          {
            value = operand;
          }
          else
          {
            if (operand.I())
              dbg.cu(operand.o(), new Xoh(column.k(), (XpI) operand));
          }
        }
      }
      else
      {
        // With no column on either side, a definition is made only when one operand satisfies I()
        // and the other dP(), and it is named after the parameter.
        if (left is XdY && right is XdY)
        {
          XdY leftOperand = (XdY) left;
          XdY rightOperand = (XdY) right;
          if (leftOperand.I() && right.dP())
          {
            parameter = leftOperand;
            value = rightOperand;
          }
          else
          {
            if (rightOperand.I() && left.dP())
            {
              parameter = rightOperand;
              value = leftOperand;
            }
          }
        }
      }
    }
    if (columnInfo != null)
    {
      // A column seen in an earlier comparison keeps its first definition, so a later comparison
      // can't replace its default value.
      if (D.ContainsKey(columnInfo.N()))
        return;
      XpB definition = new XpB();
      definition.brb = columnInfo.k();
      definition.L = columnInfo.N();
      // string.Concat of a boxed null yields an empty string, so a missing w() becomes empty
      // rather than null; a precision setting below overrides it.
      definition.a = string.Concat((object) columnInfo.w());
      definition.q = columnInfo.JB("sf_internaltype");
      if (value != null)
      {
        definition.D = formatter.qn(value);
      }
      if (columnInfo.z())
      {
        definition.brc = columnInfo.JB("sf_autoincrement");
      }
      string precision = columnInfo.JB("sf_numeric_precision");
      string scale = columnInfo.JB("sf_numeric_scale");
      if (precision != null)
      {
        definition.a = precision;
      }
      if (scale != null)
      {
        definition.bra = scale;
      }
      D.cu(definition.L, definition);
    }
    else
    {
      if (parameter != null)
      {
        if (D.ContainsKey(parameter.o()))
          return;
        XpB definition = new XpB();
        definition.brb = false;
        definition.L = parameter.o();
        // value is set together with parameter in every branch, so it is present here; its type
        // number is mapped through jE.L.
        definition.q = jE.L(value.U());
        if (value != null)
        {
          definition.D = formatter.qn(value);
        }
        D.cu(definition.L, definition);
      }
    }
  }
}
}
