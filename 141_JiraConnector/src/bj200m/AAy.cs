/*
 * Runs a delete. sa prepares a DELETE request to the root path, and sX then chooses the rows. When
 * the statement has a source query, its text runs through a connection from m.py() and the rows go
 * to sm, which a subclass must override; an empty query text passes null. Without a source query,
 * the abstract sO runs instead. The count is reported with yf.Z for query-driven deletes,
 * otherwise from the collected list's size, or as 1 when cuw is set. Ea sends each row to sJ when
 * a connection was opened, and to sy otherwise.
 */
using System;
using System.Net.Sockets;
using bj200m;
using geo200m;
using EvdeFen.ODBCm;
namespace bj200m
{
  internal abstract class AAy : AAd, AAO, RR, Ve
  {
    protected internal yn e;
    protected internal string cuv;
    public abstract void sO();
    public virtual void QQ(Ucf context)
    {
      sa(context);
      sX();
    }
    public virtual void sa(Ucf context)
    {
      dz(context);
      cur = "delete";
      K = "/";
    }
    public virtual void sX()
    {
      yR rows;
      bool skip = cuo.vU().D() == null;
      if (!skip)
      {
        cuv = ((gWS) cuo.vU().D()).j();
        this.e = m.py();
        try
        {
          rows = tX.oP(cuv) ? null : this.e.R(new gcW(cuv));
        }
        catch (Exception ex)
        {
          throw new tS(UBO.M(ex));
        }
        sm(rows);
      }
      else
      {
        sO();
      }
      skip = E == null;
      if (!skip)
      {
        r.Fg(u);
        r.l(K);
        r.I(cur);
        k(E, ((AAc) this).F, this, r);
      }
      skip = this.e == null;
      if (!skip)
      {
        yf.Z(C, this.e, this.c);
      }
      else
      {
        skip = x.fN() <= 0;
        if (!skip)
        {
          Amm.o(cun, x.fN());
          Amm.b(cun, x);
        }
        else
        {
          skip = !cuw;
          if (!skip)
          {
            Amm.o(cun, 1);
          }
        }
      }
    }
    public virtual void sm(yR rows)
    {
      throw new mf("Generic Delete", "You must override this method.");
    }
    public virtual void sJ(UOy row)
    {
      throw new mf("Generic Delete", "You must override this method.");
    }
    public virtual void Ea(UOy row)
    {
      bool skip = this.e == null;
      if (!skip)
      {
        sJ(row);
      }
      else
      {
        sy(row);
      }
    }
    public virtual void sy(UOy row)
    {
      cun.dr();
    }
    public string QL()
    {
      string result = null;
      return result;
    }
    protected internal UpL<UOy> c = new UpL<UOy>();
    protected internal gLA[] C = null;
    protected internal bool cuw = false;
    protected AAy()
    {
    }
  }
}
