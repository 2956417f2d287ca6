/*
 * Turns pushed-down filters, sorts and selects into REST query parameters. KO accepts a comparison
 * only if the column lists the operator as supported and is filterable. AddFilter then puts
 * finder-column conditions into where, a Finder pseudo-column into the finder parameter and the
 * rest into the q text in fields. Ot joins conditions under and/or, and JK builds orderBy. Fz
 * reads these buffers, so it runs after them and turns everything into parameters through A.
 */
using System;

namespace ba{
internal class oyB : oPt
{
/// <summary>
/// Text of the q expression: conditions separated by spaces, plus the and/or joiners Ot inserts.
/// </summary>
private readonly wzP fields = new wzP();

//Append order by condition to the parameters sent to the service
// Note: there could be multiple sort conditions.
private readonly wzP orderby = new wzP();

/// <summary>
/// Finder arguments, each written as name, operator text, value and a trailing comma that Fz cuts.
/// </summary>
private readonly wzP where = new wzP();

/// <summary>
/// Set for operator 1 on a column whose no() holds and which isn't flagged as a foreign key; oEG
/// reads it through Ra to skip token paging.
/// </summary>
private bool hasPrimaryKeyInWhere = false;
private bool hasTotalCount = false;

private string tableName = "";

public oyB(rki conn, BE md) : base(conn, md)
{
}

protected internal override void Fz() 
{
    // The operation URL comes from the table's other:<operation> property; without one the
    // operation is refused with 400.
    c = ddz.BJ("other:" + JB.ap(ddx).ToLower());
    if (HX.gx(c))
    {
        throw oyc.y("400", "This Operation is not supported.");
    }
    //Skip Meta.
    A("onlyData", "true");

    //Set the finders
    bool isFinderPresent = i.ContainsKey("finder") && !HX.e(c, "finder", true);
    //Record parameters
    if (fields.i() != 0 && isFinderPresent && !HX.e(((oyr)i.x("finder")).RK(),where.ToString(),true) ) {
        where.e(where.i()-1);
        A("finder", ((oyr)i.x("finder")).RK() + ";" + where);
        A("q", fields.ToString());
    } else if(fields.i() == 0 && isFinderPresent && !HX.e(((oyr)i.x("finder")).RK(), where.ToString(), true))
    {
        where.e(where.i() - 1);
        A("finder", ((oyr)i.x("finder")).RK() + ";" + where);
    } else if(fields.i() == 0 && where.i() == 0 || isFinderPresent)
    {
        //Do nothing
    } else {
        // Without a finder, where and fields merge into one q value, joined by & only when both
        // are non-empty.
        A("q", HX.ym(where.ToString(),",", " ") + (where.i() != 0 && fields.i() != 0 ? "&" : "") + fields);
    }
    //Set the orderby
    if(HX.gx(ddz.BJ(oEw.dff))) {
        if (orderby.i() != 0)
        {
            A("orderBy",orderby.ToString());

        }
        //Set the select
        rkF<rkz> result = ddw.La();
        // A lone rvF column named Count becomes totalResults with limit 1, and its name is kept
        // for RE.
        if (result.k() == 1 && result.V(0) is rvF && HX.Yr("Count", result.V(0).l()))
        {
            hasTotalCount = true;
            A("totalResults", "true");
            A("limit", "1");
            tableName = result.V(0).p();
        } else {
            // Any select other than a lone * sends the internal names, e.g. columns A and B give
            // fields=A,B once the trailing comma is cut.
            if((result.k()==1 && !HX.Yr(result.V(0).l(), "*") ) || result.k() > 1) {
                wzP aggregates = new wzP();
                for (int n = 0; n < result.k(); n++)
                {
                    aggregates.vW(ddy.Ec(result.V(n).l(), "other:internalname"));
                    aggregates.vW(",");
                }
                aggregates.e(aggregates.i()-1); 
                A("fields", aggregates.ToString());

            }
        }

    } else {
        if(!HX.gx(ddz.BJ(oEw.dfg))) {
            A("expand", ddz.BJ(oEw.G) + "," + ddz.BJ(oEw.dfg));
        } else {
            A("expand", ddz.BJ(oEw.G));
        }
    }
    c = HX.ym(oPt.O(i, HX.dY(c, ";"), false, false, true, false, true), "%20", "+");
}

public override bool KO(rDk foperator, XX left, XX right, bool defaultNumChk)
{
    bool isuspported = !defaultNumChk && JB.ax(left.g.BJ("other:supportedoperators"), foperator) && HX.Yv(left.g.BJ(oEw.O), false);
    if (isuspported)
    {
        AddFilter(foperator, left, right);
    }
    return isuspported;
}

//Operator supported by OraHCM.
private void AddFilter(rDk foperator, XX left, XX right)
{
    string fname = left.g.BJ("other:internalname");
    string lz = right.Y;
    // Values of column type 6 are rewritten through nc.r in the oEw.p pattern.
    if (left.g.m() == 6)
        lz = nc.r(lz, false, true).aY(oEw.p);
    if(!hasPrimaryKeyInWhere && foperator == (rDk)1 && left.g.no() && !HX.Yv(left.g.BJ(oEw.L), false)){
       hasPrimaryKeyInWhere = true;
    }
    //Add parameters
    if (foperator == (rDk)1 && HX.Yr("Finder", left.Y))
    {
        i.k(left.Y, new oyr(left.Y, lz, (rDk)1, (rXo)null));
    }
    else if (foperator == (rDk)1 && HX.Yv(left.g.BJ(oEw.q), false))
    {
        // Types 16, 6 and 5 are quoted, in where and in fields alike.
        if (left.g.m() == 16 || left.g.m() == 6 || left.g.m() == 5)
        {
            where.vW(fname).vW(rvP.r(foperator)).vW("'").vW(lz).vW("',");
        }
        else
        {
            where.vW(fname).vW(rvP.r(foperator)).vW(lz).vW(",");
        }
    }
    else
    {
        if (foperator == (rDk)4 || foperator == (rDk)5 || foperator == (rDk)1 || foperator == (rDk)6 || foperator == (rDk)3 || foperator == (rDk)2)
        {
            if (left.g.m() == 16 || left.g.m() == 6 || left.g.m() == 5)
            {
                fields.vW(fname).vW(rvP.r(foperator)).vW("'").vW(lz).vW("' ");

            }
            else
            {
                fields.vW(fname).vW(rvP.r(foperator)).vW(lz).vW(" ");
            }
        }
        else if(foperator == (rDk)11) {
            fields.vW(fname).vW(" like '").vW(lz).vW("' ");
        }
        else if (foperator == (rDk)12 || foperator == (rDk)13)
        {
            int j = 0;
            // Writes the operator's enum name with underscores turned to spaces, then the values
            // in parentheses, e.g. a and b on a quoted type give ('a','b').
            fields.vW(fname).vW(" " + HX.ym( foperator + " ", "_", " ")).vW("(");
            using (wtc<string> values = right.H.U())
            {
                while (values.MoveNext())
                {
                    string ispresent = values.Current;
                    if(j!=0) {
                        fields.vW(",");
                    }
                    if (left.g.m() == 16 || left.g.m() == 6 || left.g.m() == 5)
                    {
                        fields.vW("'").vW(ispresent).vW("'");
                    }
                    else
                    {
                        fields.vW(ispresent);
                    }
                    j++;
                }
            }
            fields.vW(")");


        }
        else if(foperator == (rDk)8 || foperator == (rDk)7)
        {
            // Writes is or is not with the value, or the word null when there is none.
            string                 tmval =(lz == null ? "null" : lz);
            if(foperator == (rDk)8)
            {
                fields.vW(fname).vW(" is ").vW(tmval).vW(" ");
            } else
            {
                fields.vW(fname).vW(" is not ").vW(tmval).vW(" ");
            }
            
                        

        }
    }
}

/// <summary>
/// For an rvs with operator 1 (and) or 2 (or), m() is pushed into a scratch list, then d(). A
/// joiner follows a pushed first side only, and it is cut by v.Length+2 (5 for ' and ') when d()
/// failed without adding text. An or with a failed side rolls both buffers back, since half an or
/// would filter out rows that should match. Any other operator returns false.
/// </summary>
public override bool Ot(rkt ex, rEB<oyr> metas, bool preSuccess)
{
    if (ex is rvs)
    {
        rvs expression = (rvs)ex;
        rlP logicaloperator = expression.p();
        rEB<oyr> params_ = new rEB<oyr>();
        bool childCheck = false;
        bool result = false;
        if(logicaloperator == (rlP)1 || logicaloperator == (rlP)2) {
            string v = null;
            int startLength = fields.i();
            int whereStart = where.i();
            childCheck = Ot(expression.m(), params_, preSuccess);
            if(childCheck) {
                v = logicaloperator == (rlP)1 ? "and" : "or";
                if(fields.i()!=0)
                {
                   fields.vW (logicaloperator == (rlP)1?" and " : " or ");
                }
            }
            int joinerEnd = fields.i();
            result = Ot(expression.d(), metas, preSuccess);
            if(childCheck && !result && fields.i()!=0 && fields.i()==joinerEnd)
            {
                fields.e(fields.i()-(v.Length+2));
            }
            if(logicaloperator == (rlP)2 && !(childCheck && result))
            {
                fields.e(startLength);
                where.e(whereStart);
            }

        }
        return result && childCheck;
    }
    else
    {
        return base.Ot(ex, metas, preSuccess);
    }
}


/// <summary>
/// Sorts are pushed only for tables without a parent, each as internalname:asc or :desc after a
/// comma, e.g. A:asc,B:desc; nB returns false.
/// </summary>
public override bool JK(rlX node)
{
    try
    {
        if(HX.gx(ddz.BJ(oEw.dff))) {
            string columnName = "";
            columnName = ddy.d(node.i()).BJ("other:internalname");
            if (orderby.i() > 0) orderby.vW(",");
            orderby.vW(columnName).vW(":").vW((int) node.f() == 0 ? "asc" : "desc");
            return true;

        }
    }
    catch(nB ) {
            return false;
    }
    return false;
}


public bool Ra()
{
    return this.hasPrimaryKeyInWhere;
}

public bool RK()
{
    return hasTotalCount;
}

public string RE()
{
    return tableName;
}

/// <summary>
/// Stores the parameter as an oyr with operator 1 and a matching rXo under its key.
/// </summary>
public void A(string key, string value)
{
    this.i.k(key, new oyr(key, value, (rDk)1,new rXo(key, value)));
}

}
}
