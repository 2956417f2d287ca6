/*
 * Walks parsed query trees through a chain of handlers and visitors. PNL visits tables and adds to
 * one shared list whatever the resolver returns for each kind code. It walks nested queries with a
 * fresh collector and merges their results, and a later alias visit rewrites entries that match.
 * PRP is the chain base: L runs the subclass's HC, stores any exception in the shared error list,
 * then passes the same node and context to the next handler unless PZW.D decides otherwise for the
 * failure. PRj fills a missing catalog and schema from the context, PRv prefixes aliases onto
 * tables, and PRk names unflagged PLb columns c1, c2 and so on.
 */
namespace dgp230B
{
  internal sealed class PNL:PHI
  {
    /// <summary>
    /// Shared output list; nested collectors fill their own list, which G merges in only after
    /// their walk finishes without throwing.
    /// </summary>
    private readonly PTk<PcF>collected;
    private readonly RI resolver;
    public PNL(PTk<PcF>tables,RI tableResolver)
    {
      collected=tables;
      resolver=tableResolver;
    }
    /// <summary>
    /// Branches on whether E, ck or neither holds for the table, using kind code 1, 0, or 2 and 6
    /// respectively. In each branch wd decides whether ws's entry is recorded and wI decides
    /// whether to descend.
    /// </summary>
    public void TH(PcF table)
    {
      if(table.E())
      {
        if(resolver.wd(table,(PNc)1))
        {
          collected.Add(resolver.ws(table,(PNc)1));
        }
        if(resolver.wI(table,(PNc)1))
        {
          PcH query=table.X();
          PTk<PcF>nested=new PTk<PcF>();
          // A separate collector keeps partial results out of collected if the nested walk throws;
          // any exception is wrapped in yR tagged TableCollector.
          PNL collector=new PNL(nested,resolver);
          try
          {
            query.TN(collector);
          }
          catch(System.Exception ex)
          {
            throw new yR("TableCollector",Ga.Ld(ex));
          }
          collected.G(nested);
        }
      }
      else if(table.ck())
      {
        if(resolver.wd(table,(PNc)0))
        {
          collected.Add(resolver.ws(table,(PNc)0));
        }
        if(resolver.wI(table,(PNc)0))
        {
          PcF inner=table.i();
          PTk<PcF>nested=new PTk<PcF>();
          PNL collector=new PNL(nested,resolver);
          try
          {
            inner.TN(collector);
          }
          catch(System.Exception ex)
          {
            throw new yR("TableCollector",Ga.Ld(ex));
          }
          collected.G(nested);
        }
      }
      else
      {
        // cc chooses code 6 or code 2 for the table itself, while every member reached through the
        // m() chain is checked under code 2.
        if(!table.cc()&&resolver.wd(table,(PNc)2))
        {
          collected.Add(resolver.ws(table,(PNc)2));
        }
        if(table.cc()&&resolver.wd(table,(PNc)6))
        {
          collected.Add(resolver.ws(table,(PNc)6));
        }
        for(PLW entry=table.m();entry!=null;entry=entry.b())
        {
          PcF member=entry.L();
          if(resolver.wd(member,(PNc)2))
          {
            collected.Add(resolver.ws(member,(PNc)2));
          }
        }
      }
      // The joined table goes through this same TH, so a chain of joins is walked recursively one
      // link at a time.
      if(table.co())
      {
        PLM join=table.h();
        PcF joined=join.R();
        this.TH(joined);
      }
      PcO source=table.b();
      // A non-null source whose y() value gives false from Ga.UG is turned into a table and
      // checked under code 5.
      if(source!=null&&!Ga.UG(source.y()))
      {
        PcF sourceTable=PcF.f(source.y());
        if(resolver.wd(sourceTable,(PNc)5))
        {
          collected.Add(resolver.ws(sourceTable,(PNc)5));
        }
      }
    }
    /// <summary>
    /// Plain nodes and columns add nothing.
    /// </summary>
    public void TH(PHR node)
    { }
    public void TH(PTG column)
    { }
    /// <summary>
    /// For PTT and PTc the inner query is walked with this same collector, so its tables land
    /// directly in collected. The wI check under code 1, made on a PcF built from the query and a
    /// null string, can skip the walk.
    /// </summary>
    public void TH(PTM expression)
    {
      PcH query;
      if(expression is PTT)
      {
        query=((PTT)expression).m();
        if(!resolver.wI(new PcF(query,(string)null),(PNc)1))
        {
          return;
        }
        try
        {
          query.TN(this);
        }
        catch(System.Exception ex)
        {
          throw new yR("TableCollector",Ga.Ld(ex));
        }
      }
      else if(expression is PTc)
      {
        query=((PTc)expression).b();
        if(!resolver.wI(new PcF(query,(string)null),(PNc)1))
        {
          return;
        }
        try
        {
          query.TN(this);
        }
        catch(System.Exception ex)
        {
          throw new yR("TableCollector",Ga.Ld(ex));
        }
      }
    }
    /// <summary>
    /// Scans backward so RemoveAt does not shift entries still to be visited. Each replacement is
    /// appended past the starting index and so is not rescanned; it keeps D and o but takes
    /// alias.L().
    /// </summary>
    public void TH(PTs alias)
    {
      string aliasName=alias.h();
      for(int index=collected.m()-1;index>=0;index--)
      {
        PcF entry=collected.f(index);
        if(Ga.uQ(entry.D(),aliasName))
        {
          collected.RemoveAt(index);
          collected.Add(new PcF(alias.L(),entry.D(),entry.o()));
        }
      }
    }
  }
}
namespace dgp230B
{
  internal class PNQ:PMN
  {
    public PNQ(PNT b,PTk<PTG>d):base(b,d)
    {}
  }
}
namespace dgp230B
{
  /// <summary>
  /// Pair whose q and R return the two constructor values unchanged.
  /// </summary>
  public sealed class PNa
  {
    private readonly PNF first;
    private readonly PTX second;
    public PNa(PNF b,PTX d)
    {
      this.first=b;
      second=d;
    }
    public PNF q()
    {
      PNF b=this.first;
      return b;
    }
    public PTX R()
    {
      PTX b=second;
      return b;
    }
  }
}
namespace dgp230B
{
  internal abstract class PRP:PRW
  {
    /// <summary>
    /// Next handler in the chain; null ends it.
    /// </summary>
    protected internal readonly PRP M;
    /// <summary>
    /// May be null, in which case exceptions are still caught but not stored.
    /// </summary>
    protected internal readonly System.Collections.Generic.IList<System.Exception>e;
    public abstract void HC(PHR p0,FR p1);
    protected internal PRP(PRP next,System.Collections.Generic.IList<System.Exception>errors)
    {
      this.M=next;
      this.e=errors;
    }
    /// <summary>
    /// An exception from HC is caught, not rethrown, and failure stays null on success, so PZW.D
    /// also decides for clean runs. The handoff sits in finally, so it runs even if adding to the
    /// error list throws, though that exception still propagates afterwards.
    /// </summary>
    public void L(PHR node,FR context)
    {
      System.Exception failure=null;
      try
      {
        try
        {
          HC(node,context);
        }
        catch(System.Exception ex)
        {
          failure=ex;
          if(this.e!=null)
          {
            this.e.Add(ex);
          }
        }
      }
      finally
      {
        if(this.M!=null&&!PZW.D(failure))
        {
          this.M.L(node,context);
        }
      }
    }
  }
}
namespace dgp230B
{
  internal sealed class PRj:PRP
  {
    public PRj(PRP d,System.Collections.Generic.IList<System.Exception>f):base(d,f)
    {}
    /// <summary>
    /// A PcR node recurses into its X and b parts; any other query is cast to Pcc and first walked
    /// by a PQX visitor bound to this handler.
    /// </summary>
    public override void HC(PHR node,FR context)
    {
      if(node is PcH)
      {
        if(node is PcR)
        {
          HC(((PcR)node).X(),context);
          HC(((PcR)node).b(),context);
        }
        else
        {
          Pcc select=(Pcc)node;
          PQX visitor=new PQX(this,this.e,context);
          node.TN(visitor);
          // With no context nothing can be qualified, but nested nodes were already visited.
          if(context==null)
          {
            return;
          }
          PcF from=select.AY();
          if(from==null||from.cc())
          {
            return;
          }
          from=Qualify(from,context);
          PLM join=from.h();
          // Each join's right table is qualified, and when a new object comes back PQj.W swaps in
          // a rebuilt join. The loop follows joined.h() so the whole chain is rewritten before TT
          // stores it.
          while(join!=null)
          {
            PcF joined=Qualify(join.R(),context);
            if(!object.ReferenceEquals(joined,join.R()))
            {
              from=PQj.W(from,join,new PLM(join.f(),joined,join.q(),join.b(),join.W()));
            }
            join=joined.h();
          }
          select.TT(from);
        }
      }
      else if(node is PLD||node is PNk||node is PLP)
      {
        // The node's own table is qualified only when a context exists, but its subquery is
        // recursed into either way.
        if(context!=null)
        {
          node.TT(Qualify(node.AY(),context));
        }
        PcH subquery;
        if(node is PLD)
        {
          subquery=((PLD)node).U();
        }
        else if(node is PNk)
        {
          subquery=((PNk)node).f();
        }
        else
        {
          subquery=((PLP)node).o();
        }
        if(subquery!=null)
        {
          HC(subquery,context);
        }
      }
    }
    /// <summary>
    /// When ck holds, i() is qualified by wrapping it in a temporary Pcc with empty columns and
    /// running HC, and a new PcF is built only if the wrapper's table changed. Otherwise, a table
    /// without E whose k or c is null takes the missing part from MO or Mg; e.g. k null, c "s"
    /// gives catalog MO(), schema "s".
    /// </summary>
    private PcF Qualify(PcF table,FR context)
    {
      if(table.ck())
      {
        Pcc wrapper=new Pcc((Hs)null);
        wrapper.TT(table.i());
        wrapper.TC(new PTk<PTG>());
        HC(wrapper,context);
        if(!object.ReferenceEquals(table.i(),wrapper.AY()))
        {
          table=new PcF((string)null,(string)null,(string)null,table.o(),table.h(),wrapper.AY(),(PcH)null,(PNW)null);
        }
        return table;
      }
      if(!table.E()&&(table.k()==null||table.c()==null))
      {
        string catalog=table.k();
        string schema=table.c();
        if(catalog==null)
        {
          catalog=context.MO();
        }
        if(schema==null)
        {
          schema=context.Mg();
        }
        return new PcF(catalog,schema,table.D(),table.o(),table.h());
      }
      return table;
    }
  }
}
namespace dgp230B
{
  internal sealed class PRv:PRP
  {
    public PRv(PRP b,System.Collections.Generic.IList<System.Exception>d):base(b,d)
    {}
    public override void HC(PHR node,FR context)
    {
      if(node is PcH)
      {
        if(node is PcR)
        {
          HC(((PcR)node).X(),context);
          HC(((PcR)node).b(),context);
        }
        else
        {
          PQX visitor=new PQX(this,this.e,context);
          node.TN(visitor);
          Pcc select=(Pcc)node;
          if(select.AY()==null)
          {
            return;
          }
          // Same join walk as PRj, but each table passes through ApplyAlias; a null from-table
          // stops after the visitor has run.
          PcF from=ApplyAlias(select.AY());
          PLM join=from.h();
          while(join!=null)
          {
            PcF joined=join.R();
            PcF aliased=ApplyAlias(joined);
            if(!object.ReferenceEquals(joined,aliased))
            {
              PLM replacement=new PLM(join.f(),aliased,join.q(),join.b(),join.W());
              from=PQj.W(from,join,replacement);
            }
            join=aliased.h();
          }
          select.TT(from);
        }
      }
    }
    /// <summary>
    /// Where E or ck holds and PQa.i rejects o(), the alias becomes AliasPrefix plus o(), e.g. "t"
    /// gives ANONYMOUSALIAS__t. The E case keeps X() and the ck case keeps i(), while catalog,
    /// schema and the later parts are null.
    /// </summary>
    private PcF ApplyAlias(PcF table)
    {
      if(table.E()&&!PQa.i(table.o()))
      {
        table=new PcF((string)null,(string)null,table.D(),AliasPrefix+table.o(),table.h(),(PcF)null,table.X(),(PNW)null,(PLW)null,(PcO)null);
      }
      if(table.ck()&&!PQa.i(table.o()))
      {
        table=new PcF((string)null,(string)null,table.D(),AliasPrefix+table.o(),table.h(),table.i(),(PcH)null,(PNW)null,(PLW)null,(PcO)null);
      }
      return table;
    }
    private static readonly string AliasPrefix="ANONYMOUSALIAS__";
  }
}
namespace dgp230B
{
  internal sealed class PRk:PRP
  {
    public PRk(PRP b,System.Collections.Generic.IList<System.Exception>d):base(b,d)
    {}
    public override void HC(PHR node,FR context)
    {
      if(node is PcH)
      {
        if(node is PcR)
        {
          HC(((PcR)node).X(),context);
          HC(((PcR)node).b(),context);
        }
        else
        {
          PQX visitor=new PQX(this,this.e,context);
          node.TN(visitor);
          Pcc select=(Pcc)node;
          // Columns [sj true, sj false PLb, non-PLb, sj false PLb] keep the first and third as
          // they are and rename the others c1 and c2.
          PTk<PTG>columns=new PTk<PTG>();
          int generated=0;
          using(PTb<PTG>items=select.Al().o())
          {
            while(items.MoveNext())
            {
              PTG column=items.Current;
              if(!column.sj()&&column is PLb)
              {
                generated++;
                columns.Add(new PLb(column.U(),string.Concat("c",generated),((PLb)column).y(),((PLb)column).E()));
              }
              else
              {
                columns.Add(column);
              }
            }
          }
          // The select list is replaced only when at least one column was renamed.
          if(generated>0)
          {
            select.TC(columns);
          }
        }
      }
    }
  }
}
