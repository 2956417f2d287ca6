/*
 * Parses a table alteration from a token stream into an action, flags and a list of CoG changes.
 * The tokenizer constructor requires TABLE and takes the table name from CmG.j as both bjo and the
 * name and alias of the primary source h. ParseAlteration then branches on ADD, DROP or ALTER.
 * Getters expose the parsed results, and pG clones through pV.
 */
using System;
namespace eo160m {
  internal class CoE : CoC
{
    private Coy FAction;
    private bool mTemporary = false;
    private bool FIfNotExists = false;
    private bool FColumn = false;
    private bool FIfExists = false;
    private Cod<CoG> FChanges = new Cod<CoG>();

    // IMMUTABLE
    public CoE(CCJ parentQuery) : base(parentQuery)
    {
    }

    // IMMUTABLE - for creation only - so don't mutate...
    // Remember to expose only immutable/copyable methods
    public CoE(CAE tq, CCJ parentQuery) : base(parentQuery)
    {
       tq.c("TABLE");
      this.mTemporary = CmG.b(tq);
      string[] names = CmG.j(tq);
      this.bjo = names[2];
      this.h = new CmI(names[0], names[1], this.bjo, this.bjo);
      this.ParseAlteration(tq);
    }
  
    public override void pX(WZ qrec) {
    }

    public Coy g() {
        Coy rv = this.FAction;
        return rv;
    }

    public Cod<CoG> D() {
        Cod<CoG> rv = this.FChanges;
        return rv;
    }

    public bool O() {
        bool rv = mTemporary;
        return rv;
    }

    public bool m() {
        bool rv = FIfNotExists;
        return rv;
    }

    public bool R() {
        bool rv = FIfExists;
        return rv;
    }

    public bool b() {
        bool rv = FColumn;
        return rv;
    }

    public override object pG() {
        CoE rv = new CoE(null);
        rv.pV(this);
        return rv;
    }

    /// <summary>
    /// base.pV runs first, so a clone gets the shared fields before the CoE ones; FChanges is
    /// copied through the list's pG().
    /// </summary>
    protected override void pV(CoC val) {
      base.pV(val);
      CoE rhs = (CoE)val;
      this.FAction = rhs.FAction;
      this.mTemporary = rhs.mTemporary;
      this.FIfNotExists = rhs.FIfNotExists;
      this.FColumn = rhs.FColumn;
      this.FIfExists = rhs.FIfExists;
      this.FChanges = rhs.FChanges == null ? null : (Cod<CoG>)rhs.FChanges.pG();
    }

    private void ParseAlteration(CAE tokenizer)
    {
       CAC s = tokenizer.S();
      // The current token chooses the branch; anything other than ADD, DROP or ALTER raises the
      // tokenizer's v() error, which names the token.
      if (s.Equals("ADD"))
      {
        this.FAction = Coy.Add;
        tokenizer.g();
        s = tokenizer.S();
        if (s.Equals("COLUMN"))
        {
          tokenizer.g();
          s = tokenizer.S();
          this.FColumn = true;
        }

        // After ADD and an optional COLUMN, IF must be followed by NOT EXISTS and a single change.
        // A token equal to CAC.X hands the whole list to CmG.q, and any other token leads to one
        // parsed change.
        if (s.Equals("IF"))
        {
          tokenizer.g();
          tokenizer.c("NOT");
          tokenizer.c("EXISTS");
          this.FIfNotExists = true;
          CoG change2 = CmG.K(tokenizer);
          this.FChanges.Add(change2);
        }
        else if (s.Equals(CAC.X))
        {
          CmG.q(tokenizer, FChanges);
        }
        else 
        {
          CoG change = CmG.K(tokenizer);
          this.FChanges.Add(change);
        }
      }
      else 
      {
        if (s.Equals("DROP"))
        {
          this.FAction = Coy.Drop;
          tokenizer.g();
          tokenizer.c("COLUMN");
          this.FIfExists = CmG.b(tokenizer);
          s = tokenizer.S();
          Cod<Con> cos;
          // When the token equals CAC.X, g() is called before the names are read, and CAC.C.K is
          // required after them.
          if (s.Equals(CAC.X))
          {
            tokenizer.g();
            cos = CmG.j(tokenizer, (CoC)this);
            tokenizer.c(CAC.C.K);
          }
          else 
          {
            cos = CmG.j(tokenizer, (CoC)this);
          }
          // Each Con becomes a CoG that carries only its D() name in h.
          using (CoQ<Con> e = cos.b())
          {
            while (e.MoveNext())
            {
              Con c = e.Current;
              CoG change = new CoG();
              change.h = c.D();
              FChanges.Add(change);
            }
          }
        }
        else if (s.Equals("ALTER"))
        {
          this.FAction = Coy.Alter;
          tokenizer.g();
          tokenizer.c("COLUMN");
          CoG change = CmG.K(tokenizer);
          FChanges.Add(change);
        }
        else 
        {
          throw tokenizer.v(CmT.l("Unrecognized keyword: {0}", new object[]{s.K}));
        }
      }
    }
}
}
