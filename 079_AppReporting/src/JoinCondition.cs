/*
 * Holds one join condition, made of a master attribute, a detail attribute and a comparison
 * operator. It is checked when constructed and evaluated against an item pair through
 * FeedJoinHelper.CompareValues.
 */
using System;
using System.Data;
using System.Web;
namespace App.Reporting
{
internal sealed class JoinCondition
{
    private string masterAttr;
    private string detailAttr;
    private string op="=";
    
    /// <summary>
    /// An empty attribute name, or an operator outside =, &lt;&gt;, &gt;, &lt;, &gt;= and &lt;=,
    /// throws a feed:join error, so Matches only ever sees a valid operator.
    /// </summary>
    internal JoinCondition(string d,string e,string f)
    {
        if (FeedJoinHelper.IsNullOrEmpty(d))
        {
            throw FeedJoinHelper.CreateError("The master attribute name should not be empty.");
        }
        if (FeedJoinHelper.IsNullOrEmpty(e))
        {
            throw FeedJoinHelper.CreateError("The detail attribute name should not be empty.");
        }
        if (!"=".Equals(f) && !"<>".Equals(f) && !">".Equals(f) && !"<".Equals(f) && !">=".Equals(f) && !"<=".Equals(f))
        {
            throw FeedJoinHelper.CreateError("Invalid operator.");
        }
        masterAttr=d;
        detailAttr=e;
        op=f;
    }
    
    /// <summary>
    /// Compares the value that GetValue returns for each attribute, using the caller's parse cache
    /// f. num is negative when the master value orders first, and each operator is then a sign test
    /// on num.
    /// </summary>
    public bool Matches(FeedItem d,FeedItem e,ValueMap f)
    {
        string nk;
        nk=d.GetValue(masterAttr);
        string qe;
        qe=e.GetValue(detailAttr);
        int num;
        num=FeedJoinHelper.CompareValues(nk,qe,f);
        bool result;
        if ("=".Equals(op))
        {
            result=(num==0);
        }
        else if ("<>".Equals(op))
        {
            result=(num!=0);
        }
        else if (">".Equals(op))
        {
            result=(num<0);
        }
        else if ("<".Equals(op))
        {
            result=(num>0);
        }
        else if (">=".Equals(op))
        {
            result=(num<=0);
        }
        else if ("<=".Equals(op))
        {
            result=(num>=0);
        }
        else
        {
            throw FeedJoinHelper.CreateError("Invalid operator "+op);
        }
        return result;
    }
}
}
