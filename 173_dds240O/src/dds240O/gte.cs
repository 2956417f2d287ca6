/*
 * Visits statement and expression nodes as an LRB and appends gtt entries to a list the caller
 * supplies. For each node kind, the rules object decides through Xe and a gtn code whether an
 * entry is added, and XW produces the entry to add. XG, checked with the same code, decides
 * whether a nested expression is walked as well. A join node later rewrites the entries already
 * collected whose name matches its alias.
 */
using System;

namespace dds240O
{
/// <summary>
///  Collects the tables referenced by a statement.
/// </summary>
internal sealed class gte : LRB
{
    private readonly Lyk<gtt> tables;
    private readonly sW rules;

    public gte(Lyk<gtt> tables, sW rules)
    {
        this.tables = tables;
        this.rules = rules;
    }

    /// <summary>
    /// Exactly one of three branches runs: Z uses code 1, YP uses code 0, and anything else uses
    /// codes 2 and 6. The Ym and v checks after the branches apply to every node.
    /// </summary>
    public void jM(gtt o)
    {
        if (o.Z())
        {
            if (this.rules.Xe(o, (gtn)1))
            {
                tables.Add(this.rules.XW(o, (gtn)1));
            }
            if (this.rules.XG(o, (gtn)1))
            {
                LzU whereExpr = o.w();
                Lyk<gtt> tableCollector = new Lyk<gtt>();
                // The nested walk fills its own list, which is merged in through B only if the
                // walk finishes; if it throws, none of its entries reach this list.
                gte tableCollectionVisitor = new gte(tableCollector, this.rules);
                try
                {
                    whereExpr.jf(tableCollectionVisitor);
                }
                catch (Exception e)
                {
                    // Any failure in the nested walk is rethrown as kR, labelled TableCollector,
                    // with jd.wi applied to the caught exception.
                    throw new kR("TableCollector", jd.wi(e));
                }
                tables.B(tableCollector);
            }
        }
        else if (o.YP())
        {
            if (this.rules.Xe(o, (gtn)0))
            {
                tables.Add(this.rules.XW(o, (gtn)0));
            }
            if (this.rules.XG(o, (gtn)0))
            {
                LzU from = o.g();
                Lyk<gtt> tableCollector = new Lyk<gtt>();
                gte tableCollectionVisitor = new gte(tableCollector, this.rules);
                try
                {
                    from.jf(tableCollectionVisitor);
                }
                catch (Exception e)
                {
                    throw new kR("TableCollector", jd.wi(e));
                }
                tables.B(tableCollector);
            }
        }
        else
        {
            // Code 6 applies when YY holds and code 2 otherwise, so these two checks add at most
            // one entry.
            if (!(o.YY()) && this.rules.Xe(o, (gtn)2))
            {
                tables.Add(this.rules.XW(o, (gtn)2));
            }
            if ((o.YY()) && this.rules.Xe(o, (gtn)6))
            {
                tables.Add(this.rules.XW(o, (gtn)6));
            }
            // Follows the chain through m until it reaches null and checks each element with code
            // 2; a null head adds nothing.
            LPL values = o.k();
            while (values != null)
            {
                gtt table = values.k();
                if (this.rules.Xe(table, (gtn)2))
                {
                    tables.Add(this.rules.XW(table, (gtn)2));
                }
                values = values.m();
            }
        }
        if (o.Ym())
        {
            // The element from Q().m() is visited recursively and adds to this same list.
            LPR clc = o.Q();
            gtt table = clc.m();
            jM(table);
        }
        LzB opmerr = o.v();
        // Skipped when v is null or jd.tP returns true for its a() string; otherwise that string
        // becomes a gtt through gtt.B and is checked with code 5.
        if (opmerr != null && !jd.tP(opmerr.a()))
        {
            gtt table = gtt.B(opmerr.a());
            if (this.rules.Xe(table, (gtn)5))
            {
                tables.Add(this.rules.XW(table, (gtn)5));
            }
        }
    }

    public void jM(LAn lAn)
    {
    }

    public void jM(LAP lAP)
    {
    }

    /// <summary>
    /// Lyq and Lyn walk their inner expression with this collector only if XG with code 1 holds for
    /// gtt.h(inner).k(); other Lym types add nothing.
    /// </summary>
    public void jM(Lym lym)
    {
        if (((object)lym) is Lyq)
        {
            LzU query = ((Lyq)(object)lym).B();
            if (!this.rules.XG(gtt.h(query).k(), (gtn)1))
            {
                return;
            }
            try
            {
                query.jf(this);
            }
            catch (Exception e)
            {
                throw new kR("TableCollector", jd.wi(e));
            }
        }
        else if (((object)lym) is Lyn)
        {
            LzU inner = ((Lyn)(object)lym).P();
            if (!this.rules.XG((gtt.h(inner)).k(), (gtn)1))
            {
                return;
            }
            try
            {
                inner.jf(this);
            }
            catch (Exception e)
            {
                throw new kR("TableCollector", jd.wi(e));
            }
        }
    }

    public void jM(LyR oJoin)
    {
        string tableAlias = oJoin.o();

        // Iterates backwards so that RemoveAt does not shift indexes not yet visited, and each
        // replacement appended at the end is never revisited.
        for (int iArg = tables.a() - 1; iArg >= 0; iArg--)
        {
            gtt table = tables.d(iArg);

            if (jd.We(table.m(), tableAlias))
            {
                tables.RemoveAt(iArg);
                // The replacement keeps the old entry's m and o values and takes P from oJoin.s().
                tables.Add(gtt.T(table.m()).P(oJoin.s()).g(table.o()).d());
            }
        }
    }
}
}
