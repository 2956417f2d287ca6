/*
 * Combines an insert statement with an optional second statement under one statement type.
 * Statement-level queries such as the target table, the selected columns, a lookup by id and the
 * columns using parameters all go to the insert statement. Visiting covers both statements. The
 * constructor and t(CJS) copy each statement's items into bjp, and cloning deep-copies both
 * statements and the selection.
 */
using System;
using eo160m;

namespace eo160m
{
  internal class CmC : CJS
  { 
    public override System.Object pG()
    {
      CmC r = new CmC(null, null);
      r.pV(this);
      return r;
    }

    /// <summary>
    /// The base part is copied first; option is shared by reference, while the selection and both
    /// statements are cloned.
    /// </summary>
    protected override void pV(CoC ir)
    {
      base.pV(ir);

      CmC q = (CmC)ir;
      this.selection = (q.selection == null) ? null : (Cod<CJr>)q.selection.pG();
      this.option = q.option;
      this.insertStatement = (q.insertStatement == null) ? null : (CJS)q.insertStatement.pG();
      this.secondStatement = (q.secondStatement == null) ? null : (CJS)q.secondStatement.pG();
    }

    private Cmv option;
    private CJS insertStatement;
    private CJS secondStatement;

    /// <summary>
    /// The enumerator is disposed by the using block; its items are appended to bjp in order.
    /// </summary>
    public CmC(CJS insert, CCJ parent) : base(parent)
    {
      this.selection = new Cod<CJr>();
      this.insertStatement = insert;
      if (insertStatement != null && insertStatement.N() != null)
      {
        using (CoQ<Cmp> items = insertStatement.N().b())
        {
          while (items.MoveNext())
            bjp.Add(items.Current);
        }
      }
    } // constructor
    private Cod<CJr> selection;

    public void H(Cmv value)
    {
      option = value;
    }
    public Cmv D()
    {
      return option;
    }

    /// <summary>
    /// The second statement's items are appended after those already in bjp; earlier entries are
    /// kept.
    /// </summary>
    public void t(CJS statement)
    {
      this.secondStatement = statement;
      if (secondStatement != null && secondStatement.N() != null)
      {
        using (CoQ<Cmp> items = secondStatement.N().b())
        {
          while (items.MoveNext())
            bjp.Add(items.Current);
        }
      }
    }
    public CJS t()
    {
      return insertStatement;
    }
    public CJS K()
    {
      return secondStatement;
    }

    /// <summary>
    /// The insert statement is visited before the second one.
    /// </summary>
    public override void pX(WZ mfb)
    {
      if (this.insertStatement != null)
      {
        this.insertStatement.pX(mfb);
      }
      if (this.secondStatement != null)
      {
        this.secondStatement.pX(mfb);
      }
    } // pX
      
    public override CmI pr(string id)
    {
      CmI ret = this.insertStatement.pr(id);
      return ret;
    }

    public override Cod<CJd> Eo()
    {
      Cod<CJd> colsUsingParams = this.t().Eo();
      return colsUsingParams;
    }

    public override Cod<Con> pf()
    {
      Cod<Con> selectedCols = this.insertStatement.pf();
      return selectedCols;
    }

    public override CmI ps()
    {
      CmI table = insertStatement.ps();
      return table;
    }

    public override void pw(Cod<Con> selectedCols)
    {
      this.t().pw(selectedCols);
    }

    public override void En(Cod<CJr> selection)
    {
      this.selection = selection;
    }
      
    /// <summary>
    /// When the selection is null (En can set it so), a new empty list is returned each time and is
    /// not stored.
    /// </summary>
    public override Cod<CJr> Ek()
    {
      Cod<CJr> slist;
      if (selection == null)
      {
        slist = new Cod<CJr>();
      }
      else
      {
        slist = this.selection;
      }
      return slist;
    }

  } // class CmC
} // namespace eo160m
