/*
 * Abstract base for a parsed statement's view of its data sources: the parent query bjm, a primary
 * source h, an explicit table name bjo and the lists bjn, bjp and bjr. Lookups read columns from
 * pf() and match qualifiers against h through pr. Y(table, column) resolves a column to the pG()
 * of the matching Con, and v maps an alias to a table name. pV copies state from another instance,
 * so subclass pG clones can start from it.
 */
using System;
namespace eo160m {
internal abstract class CoC : CIl, CIT
{
    protected CCJ bjm;
    protected Cod<string> bjn = new Cod<string>();
    /// <summary>
    /// Explicit table name; Y() returns it when CmG.U(bjo) holds and otherwise falls back to the
    /// primary source.
    /// </summary>
    protected string bjo;
    protected Cod<Cmp> bjp = new Cod<Cmp>();
    protected int bjq = 0;
    /// <summary>
    /// Primary data source, set through pB and read through ps; pr matches qualifiers against it.
    /// </summary>
    protected CmI h = null;
    protected Cod<CmI> bjr = null;
    
    protected CoC(CCJ vb)
    {
       bjm = vb;
    }
    
    /// <summary>This is immutable.</summary>
    public CCJ R ()
    {
       CCJ rv = bjm;
      return rv;
    }
    
    public abstract void pX(WZ val);

    public abstract object pG();
    
    public virtual CmI ps ()
    {
       CmI rv = h;
      return rv;
    }
    
    /// <summary>This is immutable.</summary>
    public Cod<string> O ()
    {
       Cod<string> rv = bjn;
      return rv;
    }
    
    /// <summary>
    /// The base list is new and empty on each call, so t, l and Y find nothing unless this method
    /// is overridden.
    /// </summary>
    public virtual Cod<Con> pf ()
    {
       Cod<Con> rv = new Cod<Con>();
      return rv;
    }
    
    public virtual void pw(Cod<Con> val)
    {
    }
    
    public virtual void S(Cod<CmI> val)
    {
       bjr = val;
    }
    
    public virtual Cod<CmI> I ()
    {
       Cod<CmI> rv = bjr;
      return rv;
    }
    
    public virtual Cor pX ()
    {
       Cor rv = null;
      return rv;
    }
    
    public virtual void py(Cor val)
    {
    }
    
    public virtual void pu(Cor val)
    {
    }
    
    /// <summary>returns Cons whose colName
///   or alias is colName.
/// 
///  IMMUTABLE
/// </summary>
///
public Cod<Con> t(string unqualifiedColName, string tblNameAsWouldBeUsedInSQL)
    {
       Cod<Con> rv = new Cod<Con>();
      Cod<Con> cons = this.pf();
      if (cons != null)
      {
        using (CoQ<Con> e = cons.b())
        {
          while (e.MoveNext())
          {
            Con con = e.Current;
            bool addIt = (false);

            if (unqualifiedColName != null)
            {
              addIt |= con.Equals(unqualifiedColName);
            }
            if (tblNameAsWouldBeUsedInSQL != null)
            {
              string val = con.t();
              addIt |= ECB.U(tblNameAsWouldBeUsedInSQL, val);
            }

            if (addIt)
            {
              rv.Add(con);
            }
          }
        }
      }

      return rv;
    }
    
    public Cod<string> l ()
    {
       Cod<string> rv = new Cod<string>();
      using (CoQ<Con> co = this.pf().b())
      {
        while (co.MoveNext())
        {
          Con con = co.Current;
          rv.Add(con.D());
        }
      }
      return rv;
    }
    
    /// <summary> resolves the column name into one of our data
///         sources' column - returning null if the column name is
///         genuinely unresolvable. We pass in the tableOrAlias that
///         was used to qualify the column to resolve any
///         ambiguities.
/// 
/// IMMUTABLE
/// </summary>
public Con Y(string tableOrAlias, string colName)
    {
       CmI qual = null;
      if (colName != null)
      {
        if (tableOrAlias != null && tableOrAlias.Length > 0)
        {
          // When the qualifier resolves to a source whose U() holds, the lookup is handed to that
          // source's S() without a qualifier, and the loop below is skipped.
          qual = this.pr(tableOrAlias);
          if (qual != null && qual.U())
          {
            CJS sss = qual.S();
            return sss.Y(null, colName);
          }
        }
      }
      else
      {
        return null;
      }

      using (CoQ<Con> e = pf().b())
      {
        while (e.MoveNext())
        {
          Con con = e.Current;
          string conCl = con.D();
          string conAl = con.t();
          CmI conpv = con.pV();
          bool ok = (false);
          // If a qualifier was given but pr found nothing, qual stays null and every Con is a
          // candidate, so an unknown qualifier does not narrow the search.
          if (qual != null)
          {
            string tblNameX = qual.x();
            string aliasX = qual.Y();

            // Once a qualifier has resolved, a Con with no pV() source never passes. Otherwise its
            // source must match, by x() or Y(), the given qualifier, the resolved x() or the
            // resolved Y().
            if (conpv != null)
            {
              if (tableOrAlias.Equals(conpv.x()) || tableOrAlias.Equals(conpv.Y()))
              {
                ok = (true);
              }
              else if (tblNameX.Equals(conpv.x()) || tblNameX.Equals(conpv.Y()))
              {
                ok = (true);
              }
              else if (aliasX.Equals(conpv.x()) || aliasX.Equals(conpv.Y()))
              {
                ok = (true);
              }
            }
          }
          else 
          {
            ok = (true);
          }

          if (ok)
          {
            // The first candidate whose D() or t() matches colName through ECB.U wins.
            if (ECB.U(colName, conCl) || ECB.U(colName, conAl))
            {
              return (Con)con.pG();
            }
          }
        }
      }
      return null;
    }
    
    /// <summary> resolves the given alias into a tablename - i.e. the database tablename
///         that technically matches this alias. Returns the given name if no such
///         tablename matches the alias. If alias is null, this returns
///         the name of the 'primary' table being selected from.
/// </summary>
public string v(string tblAliasOrTblName)
    {
       // When the match has an S() with its own primary source, the name is resolved again inside
       // S() using that source's x(). With no S(), the match's x() is returned.
       CmI found = this.pr(tblAliasOrTblName);
      string rv;
      if (found != null)
      {
        if (found.S() != null)
        {
          CmI found2 = found.S().ps();
          if (found2 != null)
          {
            rv = found.S().v(found2.x());
          }
          else
          {
            rv = tblAliasOrTblName;
          }
        }
        else 
        {
          rv = found.x();
        }
      }
      else 
      {
        rv = tblAliasOrTblName;
      }
      return rv;
    }
    
    // IMMUTABLE
    public virtual CmI pr(string tableOrAlias)
    {
       CmI rv = (null);
      // With no h or a null name the result is ps() itself, which is how a null alias yields the
      // primary source. Otherwise h is returned only when WI.FF matches the name against its x()
      // or Y(), and null is returned if neither matches.
      if (ps() != null && tableOrAlias != null)
      {
        CmI dsv = ps();

        if ((WI.FF(tableOrAlias, dsv.x()) || WI.FF(tableOrAlias, dsv.Y())))
        {
          rv = dsv;
        }
      }
      else 
      {
        rv = ps();
      }
      return rv;
    }
    
    /// <summary>This is immutable.</summary>
    public Cod<Cmp> N ()
    {
       Cod<Cmp> rv = bjp;
      return rv;
    }
    
    /// <summary>This is immutable.</summary>
    public int b ()
    {
       int rv = bjq;
      return rv;
    }

    /// <summary>IMMUTABLE</summary>
    public string Y ()
    {
       string rv;
      if (!(CmG.U(bjo)))
      {
        if (ps() != null)
        {
          CmI found = ps().t();
          if (found != null && found.x() != null)
          {
            rv = found.x();
          }
          else 
          {
            rv = "";
          }
        }
        else 
        {
          rv = "";
        }
      }
      else 
      {
        rv = bjo;
      }
      return rv;
    }
    
    public virtual void pB(CmI val)
    {
       h = val;
    }
    
    public void W(string val)
    {
       bjo = val;
    }
    
    /// <summary>IMMUTABLE</summary>
    public bool e ()
    {
       // The type test and casts make this true only for CJZ instances that have a non-null Eo()
       // whose e() is above 0.
       bool rv = this is CJZ && ((CJZ)this).Eo() != null && ((CJZ)this).Eo().e() > 0;
      return rv;
    }
    
    /// <summary>
    /// bjn is replaced by its pG(), and bjp is rebuilt as a new list holding the same elements, so
    /// adding to the clone's lists leaves val's alone. h, bjr and bjm are shared, and bjq is not
    /// copied.
    /// </summary>
    protected virtual void pV(CoC val)
    {
       bjm = val.bjm;
      bjn = val.bjn == null ? null : (Cod<string>) val.bjn.pG();
      bjo = val.bjo;
      h = val.h;
      bjr = val.bjr;
      if (val.bjp == null)
      {
        bjp = null;
      }
      else 
      {
        bjp = new Cod<Cmp>();
        using (CoQ<Cmp> ea = val.bjp.b())
        {
          while (ea.MoveNext())
          {
            Cmp val2 = ea.Current;
            bjp.Add(val2);
          }
        }
      }
    }
}
}
