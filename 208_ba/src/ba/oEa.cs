/*
 * Handles mutations by recording the target table name Y and its metadata Q in PO before the base
 * runs. PB accepts when Y is set and the parent-table property passes HX.gx. PG adds the need for
 * an offset read from p below the page size. PP declines a COUNT column on a child table. Any
 * exception in these checks gives false.
 */
using System;

namespace ba{
internal class oEa : oyG
{
internal string Y;
internal rcy Q;

protected internal override oPc MY(BE beschema,rki conn)
{
    // Falls back to a plain oyB when oEw.KW throws nB.
    try
        {
            return oEw.KW(conn, beschema, Q, (rJG)31);
        }
        catch (nB )
        {
            return new oyB(conn, beschema);
        }
}
public override rro PO(rcH mutation)
{               

            Y = mutation.l().w().p();
            Q = JB.x((DQ)(Ul)this.K, this.K.OE(), HX.YE(mutation.l().l().Lc().o(), this.K.OO()), Y, true, true);
            return base.PO(mutation);
}

protected internal override bool PB(rlX node)
{
    try
    {
        return !HX.gx(this.Y) && HX.gx(this.Q.BJ(oEw.dff));                
    }
    catch (Exception )
    {
        return false;
    }
}

protected internal override bool PG(rkt p)
{
    try
    {
        if(!HX.gx(Y)) {
            int limit = HX.YY(this.K.Ev("pagesize"), oEw.dfh);
            int offset = p.LM().p(0);
            if ( (HX.gx(Q.BJ(oEw.dff)) && offset < limit))
            {
                return true;
            }

        }   
    }
    catch (Exception )
    {
        return false;
    }
    return false;
}

protected internal override bool PP(rkz rsbColumn)
{
    return rsbColumn is rvF && HX.Yr("COUNT", rsbColumn.l()) && Q!=null &&  ! HX.gx(Q.BJ(oEw.dff))?false: base.PP(rsbColumn);
}
}
}
