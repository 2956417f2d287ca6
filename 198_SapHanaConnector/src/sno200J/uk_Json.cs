/*
 * Turns query cursor rows into key sets and walks a tree of trackers. Rem reads every row of a
 * cursor whose column count matches its configured length into Ruu tuples, removes repeats through
 * a Rel set, and can later render those keys as lists of NULL or string cells. ReB reads only the
 * first column of one row. ReH is a sorted key set with no repeats that also acts as an RIF value,
 * and Rel is its variant that matches keys exactly. ReY holds children, a context and a reference,
 * processes a subtree children-first, and passes each node's depth and handles to the RuR it is
 * given.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using sno200J;

namespace sno200J {
 //
 // Json Tracker
 //

 internal class Rem : ReW {
  int   sno_len;
  int[] sno_tupl;

  internal
  Rem(uQJ sca_reg, string e, RID dbb_index, bool exprKeysNeedToKeepCodersAlive, RRH op, RVH p, int len)
 : base(sca_reg, e, dbb_index, exprKeysNeedToKeepCodersAlive, op, p)
  { sno_len = len; 
  
    sno_tupl = new int[len];
    for (int i = 0; i < len; i++) // By def always assumes a record type 
        sno_tupl[i] = 1;

  }

  protected override RVI p(uQJ sca_rowset, string e, RID dbb_index, bool exprKeysNeedToKeepCodersAlive, RRH op, RVH p)
  {
      // Clones carry over sno_len, so the copy accepts the same column count in qq.
      RVI rvi = new Rem(sca_rowset, e, dbb_index, exprKeysNeedToKeepCodersAlive, op, p, sno_len);
      return rvi;
  }

  protected override bool qq(QJ swigCPtr)
  {
      // Accepts a cursor only when rg() equals the configured length; with len 3, a cursor whose
      // rg() is 2 is rejected.
      bool rv = (swigCPtr.rg() == sno_len);
      return rv;
  }

  protected override RIF qJ(QJ swigCPtr)
  {
      uJX[] dbbarray = swigCPtr.rB();

      RVJ enumerator = new RVJ();
      // Each rw() step builds one Ruu tuple holding one RIN per column, typed by that column's
      // t().
      while (swigCPtr.rw()) {
          RIZ obj = new Ruu(sno_tupl);
          for(int i = 0; i < dbbarray.Length; i++)
          {
              object obj1 = swigCPtr.OJ(i);
              obj.pY(new RIN(obj1, dbbarray[i].t()));
          }
          enumerator.wI(obj, null);
      }
      
      // Rel.A skips tuples it already holds, so a repeated row appears only once in the result.
      Rel rel = new Rel();
      foreach (RIZ entry in enumerator.MV()) {
          rel.A(entry);
      }
      return rel;
  }

  protected override string Td() {
      throw new ZD("Method not supported");
  }

  protected override uFR<uFR<uOF>> TI()
  {
      // Expects h() to hold the Rel built by qJ; an empty set gives null rather than an empty
      // list.
      Rel obj = (Rel) h();
      if (obj.A() == 0)
          return null;

      uFR<uFR<uOF>> list = new uFR<uFR<uOF>>();
      foreach (RIF entry in obj.Keys)
      {
          RuI obj2 = (RuI)entry;

          uFR<uOF> obj5 = new uFR<uOF>();

          // Key Ref Tuple
          foreach (RIF obj4 in obj2.X()) {
              // Null-like members become NULL cells; all other members are turned into strings
              // through ReQ.G(false).AA.
              if (obj4.qF()) {
                  obj5.Add(new uku(new ukI(ukR.XNULL, "NULL")));
              }
              else {
                  String str;
                  str = ReQ.G(false).AA(obj4.ez());
                  obj5.Add(new uku(new ukI(ukR.Xstring, str)));
              }
          }
          list.Add(obj5);
      }
      return list;
    }
  }

 //
 // Target Tracker
 //
 internal sealed class Res : RIY
 {
     /// <summary>
     /// Filled with 1s by W; ek hands it to Ruu when there is more than one target, so W has to run
     /// before that call.
     /// </summary>
     private int[] targetIndexes;

     public Res(RID rid) : base("IN(targets)", rid, true)
     {
     }

     public uOF[] b(uQp sca_ref_handle)
     {

         // Collects Me() from each member in order; if any member is not an RRZ, or its MB()
         // handle fails RNm.P against the given handle, the whole result is null.
         uOF[] values = new uOF[pM()];
         int c = 0;
         foreach (RIF obj1 in X())
         {
             if (!(obj1 is RRZ) || !RNm.P(((RRZ) obj1).MB().E(), sca_ref_handle.E()))
                 return null;

             values[c++] = ((RRZ) obj1).Me();
         }
         return values;
     }

     public override bool qB() {
         bool rc = true;
         return rc;
     }
     public override bool qg() {
         RID obj = this;
         // Climbs the qr() links to the outermost RID; the result is true only when that root is a
         // different object whose own qg() is true.
         while (obj.qr() != null)
             obj = obj.qr();
         bool rc = ((object)obj != (object)this && obj.qg());
         return rc;
     }
     public override bool qH() {
         // Returns true as soon as any element of qw().X() reports qH.
         foreach (RIk obj in qw().X())
         {
             if (obj.qH())
                 return true;
         }
         bool rc = false;
         return rc;
     }
     public override RIB ek(bool flag) {
         RIB rib = (pM() > 1 ? new Ruu(targetIndexes) : base.ek(flag));
         return rib;
     }

     public void W()
     {
         targetIndexes = new int[pM()];
         for (int i = 0; i < pM(); i++)
             targetIndexes[i] = 1;
     }
 }

 internal class ReH  : Rup<RIF,object>, RIF {

  int __type; 
  public ReH(int t) : base(new Fk()) { this.__type = t; }

  public sealed class Fk : IComparer<RIF>
  {
      public int Compare(RIF obj, RIF obj1)
      {
          // Null-like keys sort first: two of them compare equal, a null-like key against a
          // non-null key gives -2147483647, the reverse gives int.MaxValue, and otherwise pw
          // decides.
          int rc = (obj.qF() ? (obj1.qF() ? 0 : -2147483647) : (obj1.qF() ? int.MaxValue : obj.pw(obj1)));
          return rc;
      }
  }
  public virtual bool Jk(RIF key) {
            // For type 16, a non-null key is looked up by its AA string form, so keys with the
            // same text count as the same key; A still stores the key as it was passed in.
            if (!(__type != 16 || key.qF()))
                key = new RIN(ReQ.G(false).AA(key.ez()));
            bool flag = ContainsKey(key);
            return flag;
  }

  /// <summary>
  /// A single shared value is stored for every key, so only the keys carry meaning.
  /// </summary>
  private static object g = new Object();
  public void A(RIF obj) {
        if (!Jk(obj))
            wB(obj, g);
  }

        // interface RIF
        public Object ez() {
            Object Object = null;
            return Object;
        }

        public void pO(Object Object) { }
        public void pr(Object Object) { }

        public bool qF() {
            // As an RIF value, an empty set counts as null-like, which puts it first under Fk.
            bool flag = (A() == 0);
            return flag;
        }

        public int pw(RIF rif) {
            // Any ReH compares equal to any other RIF.
            int i = 0;
            return i;
        }

        // end RIF

        public int qk() {
            int i = RIe.mO.o.P();
            return i;
        }

        public int qC() {
            int i = -99;
            return i;
        }
}
 // Checks is key exists - else adds key
 internal sealed class Rel : ReH
 {

  /// <summary>
  /// The override of Jk drops the type-16 string lookup, so keys are matched exactly as given.
  /// </summary>
  public Rel() : base(-99) { }

   public override bool Jk(RIF tkey) {
            bool flag = ContainsKey(tkey);
            return flag;
   }
 }

 //
 // Single Tracker
 //
 internal class ReB : RVV {

  internal ReB(uQJ sca_reg, String str, RID dbb_idx, bool b, RRH op, RVH p)
   : base(sca_reg, str, dbb_idx, b, true, op, p)
   { }

  protected override RVI p(uQJ sca_rowset, String str, RID dbb_idx, bool b, RRH op, RVH p) {
      RVI rvi = new ReB(sca_rowset, str, dbb_idx, b, op, p);
      return rvi;
  }

  protected override bool qq(QJ dbblink) {
            // Accepts only one-column cursors whose rp() is at most 1.
            bool flag = (dbblink.rg() == 1 && dbblink.rp() <= 1);
            return flag;
  }

  protected override RIF qJ(QJ dbblink) {
        // With a row, reads column 0 as an RIN of that column's t() type; with no row, returns
        // RIm.Y.
        if (dbblink.rw())
        {
            int c = dbblink.rB()[0].t();
            RIN dbbr = new RIN(dbblink.CC(0, c),c);
            return dbbr;
        }
        else
        {
            RIF rif = RIm.Y;
            return rif;
        }
  }

 } // ReB - END class
 //
 // Tracker base
 //
 internal abstract class ReY<Ret> : RRm<Ret> {
  private uFR<RRp<Ret>> children;
  private uNm context;
  private Ret reference;
  /// <summary>
  /// Called once for each node during i, with that node's depth below the node where i started.
  /// </summary>
  protected abstract void wx(int n, RuR swigCPtr);

  protected ReY(Ret reffunc, uNm ctx, RRp<Ret> r) : base(r)
  {
      children = new uFR<RRp<Ret>>();
      context = ctx;
      reference = reffunc;
  }

        private uQp D()
        {
            uQp nfe = JO(P());
            return nfe;
        }

        protected Ret u()
        {
            Ret obj = reference;
            return obj;
        }

  public uFR<RRp<Ret>> R() {
        uFR<RRp<Ret>> g = children;
        return g;
  }

  public uNm P() {
        uNm m = context;
            return m;
  }

  /// <summary>
  /// Counts the MC() links that lead up from this node: if MC() returns A and A.MC() is null, the
  /// result is 1.
  /// </summary>
  protected int b() {
      int i = 0;
      RRp<Ret> rrp = MC();
      while (rrp != null) {
          rrp = rrp.MC();
          i++;
      }
      int c = i;
      return c;
  }

    
  protected void K() {
      // Any exception raised while JC clears the children is swallowed.
      try {
          JC(children);
      } catch (Exception) {}
    }

  protected virtual void JC(uFR<RRp<Ret>> list) {
            list.Clear();
  }

        protected override void qO<A>(RVt<A, Ret> mreducebunit)
        {
        // Children are reduced before this node, so wd reaches this node only after its whole
        // subtree.
        foreach (RRp<Ret> e in R())
        {
            ((RRp<Ret>)e).qC<A>(mreducebunit);
        }
        mreducebunit.wd(this, u());
        }
   

  public void i(RuR swigCPtr) {
      // The order is fixed: handles are registered at this node's depth first, then wx runs across
      // the subtree, then eB(true) is set.
      A(swigCPtr);
        A(0, swigCPtr);
        swigCPtr.eB(true);
  }

  public void A(RuR swigCPtr) {   
    uFR<uQp> handles = wV(swigCPtr, P());
    swigCPtr.wF(b(), handles);
  }

  private void A(int n, RuR swigCPtr) {                  
    // Recurses into ReY children with n+1 before calling wx here, so deeper nodes are handled
    // first; children of other types get no wx call.
    foreach (RRp<Ret> s in R()) {
      if (s is ReY<Ret>)
      {
        ((ReY<Ret>) s).A(n + 1, swigCPtr);
      }
    }
    wx(n, swigCPtr);
  }

  protected virtual uFR<uQp> wV(RuR swigCPtr, uNm ctx) {
      uFR<uQp> oal = new uFR<uQp>();
      uQp nfh;
      // The handle comes from D(), which is px() of this node's own context; a null handle is left
      // out, so the list is then empty.
      nfh = D();
      if (nfh != null) {
          oal.Add(nfh);
      }
      return oal;
  }

        protected virtual uQp JO(uNm ctx) {
            uQp nfh = ctx.px();
            return nfh;
        }
  }

}
