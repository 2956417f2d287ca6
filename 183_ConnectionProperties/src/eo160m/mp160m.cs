/*
 * Parses an update statement from the token stream into a target table, a column list and either a
 * condition or a source select. The parser reads the table name, skips an optional SET, and then
 * takes one of two forms. A parenthesised column list may be followed by "=" and a select; the
 * select must have the same number of columns, and neither side may use "*". Otherwise the parser
 * reads a list of name = value assignments and then the condition. Cmm is a CJA subclass that only
 * sets its b to "UPSERT".
 */
using System;
using eo160m;

namespace eo160m
{
  internal class CmJ : CoC
  { 
    public override System.Object pG()
    {
      var cl = new CmJ((CCJ)null);
      cl.pV(this);
      return cl;
    } // method clone

    /// <summary>
    /// The base part is copied first, and the select, columns and condition are each deep-cloned
    /// when present.
    /// </summary>
    protected override void pV(CoC ir)
    {
      base.pV(ir);

      CmJ q = (CmJ)ir;
      this.selectStatement = (q.selectStatement == null) ? null : (CJS)q.selectStatement.pG();
      this.columns = (q.columns == null) ? null : (Cod<Con>)q.columns.pG();
      this.condition = (q.condition == null) ? null : (Cor)q.condition.pG();
    }

    private CJS selectStatement;
    private Cod<Con> columns;
    private Cor condition;

    public CmJ(CCJ parent) : base(parent)
    {
    } // constructor (1-arg)

    /// <summary>
    /// The current token is skipped before the table name is read.
    /// </summary>
    public CmJ(CAE s, CCJ parent) : base(parent)
    {
      s.g();
      D(s);

      CAC token = s.S();
      if (token.Equals("SET"))
      {
        s.g();
        token = s.S();
      }

      if (token.Equals("("))
      {
        s.g();
        columns = CmG.j(s, this);
        s.c(CAC.C.K);
        if (s.S().Equals("="))
        {
          s.g();
        }
        // If no select follows the column list, the columns are kept and no select is parsed.
        if (CmG.t(s))
        {

          selectStatement = CmG.R(s, parent);
          // For example, "(a, b) = SELECT x" gives 2 columns against 1 and throws.
          if (selectStatement.pf().e() != columns.e())
          {
            throw s.v(CmT.l("SQL column count does not match.", new object[0])
            );
          }
          for (int i = 0; i < columns.e(); i++)
          {
            // "*" is rejected on either side, position by position.
            if (columns.j(i).D().Equals("*") || selectStatement.pf().j(i).D().Equals("*"))
              throw CmT.N("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
          }
        }
      }
      else
      {
        // The assignments are read first and then the condition; CmG.W is called only on this
        // path.
        t(s);
        condition = CmG.b(s, this);
        CmG.W(this, s);
      }
    }

    public override void pX(WZ mfb)
    {
            // no sub-statements
    }

    public override Cod<Con> pf()
    {
      Cod<Con> ret;

      if (columns != null)
      {
        ret = columns;
      }
      else
      {
        ret = base.pf();
      }

      return ret;
    }

    public override void pw(Cod<Con> selectedCols)
    {
      columns = selectedCols;
    }

    public override Cor pX()
    {
      Cor i = condition;
      return i;
    }

    public override void py(Cor sce)
    {
      condition = sce;
    }

    /// <summary>
    /// The first call stores the condition; each later call wraps the existing one with And.
    /// </summary>
    public override void pu(Cor sce)
    {
      if (condition == null)
      {
        condition = sce;
      }
      else
      {
        condition = new CoH(condition, CJK.And, sce);
      }
    }

    public CJS l()
    {
      CJS s2 = selectStatement;
      return s2;
    }
      
    //
    // private method(s)
    //
    private void D(CAE s)
    {
      // Entries 0, 1 and 2 are passed to CmI as database, schema and table, and the table name
      // also serves as the alias.
      string[] names = CmG.j(s);

      if (WI.pm(names[2]))
      {
        throw s.v(CmT.l("Expected table name but statement ended prematurely.", new object[0])
        );
      }
      this.bjo = names[2];

      h = new CmI(names[0], names[1], bjo, bjo);
    }

    /// <summary>
    /// Each pass reads a name, requires "=", parses a value and wraps them in a CJJ, and it
    /// continues only after a ",". For example, "a = 1, b = 2" gives two entries.
    /// </summary>
    private void t(CAE s)
    {
      columns = new Cod<Con>();

      while (true)
      {
        string colName = s.g().K;
        s.c("=");
        Cov val = CmG.I(s, this);
        CJJ x = new CJJ(colName, val);
        columns.Add(x);
        CAC y = s.S();
        if (y.Equals(","))
        {
          s.g();
        }
        else
        {
          break;
        }
      } //end while
    }

} // class CmJ

  internal class Cmm : CJA
  {
    /// <summary>
    /// b is set only after the base constructor has finished parsing.
    /// </summary>
    public Cmm(CAE s, CCJ parent) : base(s, parent)
    {
      b = "UPSERT";
    }
  } // class Cmm
} // namespace
