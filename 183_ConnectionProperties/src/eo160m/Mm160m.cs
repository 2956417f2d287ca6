/*
 * Defines two small nodes. CmB is the "*" column: it matches only the exact name "*" and returns
 * the shared null value. CmQ is a statement that carries only its text, has nothing to visit, and
 * copies that text when cloned.
 */
using System;
using eo160m;

namespace eo160m
{
    internal sealed class CmB : CJJ,
                                                                CIl
  {

    //
    // constructors -
    //
    
    public CmB() : base("*")
    {
    }

    public CmB(CmI tbname) : base(tbname, "*")
    {
    }

    /// <summary>
    /// Blank names by WI.pm give false; otherwise only an exact, case-sensitive "*" matches.
    /// </summary>
    public override bool Equals(string colName)
    {
      bool ret;
      bool noColName = WI.pm(colName);
      if (!noColName)
      {
        ret = colName.Equals("*");
      }
      else
        ret = false;

      return ret;
    }

    public override bool pr()
    {
      bool unc = false;
      return unc;
    }

    public override CmA pB()
    {
      CmA i = CmA.D();
      return i;
    }

    /// <summary>
    /// The clone starts from the same X and then copies the remaining state with pz.
    /// </summary>
    public override System.Object pG()
    {
      CmB o = new CmB(X);
      o.pz(this);
      return o;
    }

  }


  internal class CmQ : CoC
  {
    //
    // constructors -
    //
    private string statementText;

    public CmQ(string vName, CCJ parent) : base(parent)
    {
      this.statementText = vName;
    } // constructor (2-args)

    private CmQ(CCJ parent) : base(parent)
    {
    }
      
    public string c()
    {
      string e5 = statementText;
      return e5;
    }

    //
    // public method(s)
    //
    public override void pX(WZ mfb)
    {            
    } // pX
      
      
    public override System.Object pG()
    { // clone
      CmQ fromGenericStmt = new CmQ((CCJ)null);
      fromGenericStmt.pV(this);
      System.Object o = fromGenericStmt;
      return o;
    } // clone


    //
    // internal method(s)
    //
    protected override void pV(CoC ir)
    {
      base.pV(ir);


      CmQ q = (CmQ)ir;

      this.statementText = q.statementText;
    }

  }
} // namespace
