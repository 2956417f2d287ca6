/*
 * Joins the items of a master feed and a detail feed into merged output items. Execute reads both
 * URLs and the join type, builds the conditions from indexed inputs, and fetches both sides
 * through JoinSideFetcher, optionally running the detail side on a worker thread. It then tests
 * every master and detail pair, keeps the pairs whose conditions all hold, and adds unmatched rows
 * for outer joins. Because the pairing is a full nested scan, its cost grows with the product of
 * the two item counts.
 */
using System;
using System.Web;
namespace App.Reporting
{
internal class FeedJoinOperation:FeedOperationBase,IFeedOperation
{
    /// <summary>
    /// Filled by ParseConditions during Execute and read by JoinItems. Each entry is a
    /// JoinCondition.
    /// </summary>
    private ValueList conditions=new ValueList();
    private string joinType="cross join";
    
    public string GetMetadataXml()
    {
        string xs="<rsb:info desc='Joins the items of the feeds.'><ns prefix='feed' name='http://www.feedops.example/ns?RsbOps/v2/'/><input name='master:user' desc='The user requesting authentication to use for get the master feed.'/><input name='master:password' desc='The password to use for authentication.'/><input name='master:auth' desc='The authentication scheme to use.' values='basic,digest'/><input name='master:http_headers' desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name='detail:user' desc='The user requesting authentication to use for get the detail feed.'/><input name='detail:password' desc='The password to use for authentication.'/><input name='detail:auth' desc='The authentication scheme to use.' values='basic,digest'/><input name='detail:http_headers' desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/><input name='master' desc='The url of the master feed to use for join.' required='true'/><input name='detail' desc='The url of the detail feed to use for join.' required='true'/><input name='jointype' desc='The join type to use for join.' values='Cross Join, Inner Join, Left Outer Join, Right Outer Join, Full Outer Join' default='Cross Join' required='true' /><input name='master:attr#' desc='The attribute name of the master feed used in the join condition.'/><input name='conditionop#' desc='The operator to use for the join condition.' values='=,<>,>,<,>=,<=' default='=' /><input name='detail:attr#' desc='The attribute name of the detail feed used in the join condition.' /><output name='*:*' desc='Attributes from the feeds specified. If an attribute exists in both the master and the detail feed, the attribue from the detail feed will use appear with _detail suffix appended to the attribute name.'/></rsb:info>";
        return xs;
    }
    
    public void Execute(IRequestContext eK)
    {
        bool flag;
        flag=ValueParser.ParseBool(eK.GetInput("parallel"));
        if (FeedHelpers.IsSandboxed())
        {
            FeedHelpers.CheckRestrictedInputs(eK,null);
        }
        string text;
        text=eK.GetInput("master");
        string text2;
        text2=eK.GetInput("detail");
        JoinSideFetcher il;
        il=new JoinSideFetcher(eK,text,"master:");
        JoinSideFetcher il2;
        il2=new JoinSideFetcher(eK,text2,"detail:");
        // Lower-cased so it matches the lowercase literals used in JoinItems and ConditionsMatch;
        // for example, Left Outer Join becomes left outer join. Any type other than cross join and
        // the three outer joins behaves as an inner join.
        joinType=eK.GetInput("jointype").ToLower();
        ParseConditions(joinType,conditions,eK);
        if (ValueParser.ParseBool(eK.GetInput("nolocal")))
        {
            string[] array;
            array=new string[2];
            array[0]=text;
            array[1]=text2;
            FeedOperationBase.ValidateLocalFeeds(array);
        }
        // With parallel on, the detail side is queued as work while this thread fetches the
        // master. Otherwise detail is fetched first and then master, both on this thread.
        if (flag)
        {
            FeedOperationBase.QueueWork(il2);
        }
        else
        {
            il2.Fetch();
        }
        il.Fetch();
        if (flag)
        {
            // Waits until the queued detail fetch signals completion, then rethrows any error it
            // recorded as a feed:join error before the detail items are read.
            il2.Completed.WaitOne();
            if (il2.Error!=null)
            {
                throw FeedJoinHelper.CreateErrorFrom(il2.Error);
            }
        }
        ValueList gs;
        gs=JoinItems(il.Items,il2.Items,joinType,conditions,eK);
        // Matched pairs come first, then unmatched master rows, then unmatched detail rows, and
        // each is written in that order.
        for(int i=0;i<gs.GetCount();i++)
        {
            eK.GetOutputItem().CopyFrom((FeedItem)gs.GetItem(i));
            eK.WriteOutputItem();
        }
    }
    
    /// <summary>
    /// ye and fN record which master and detail items took part in at least one match. ag is a
    /// single comparison cache shared by every condition test in this join. Example: a left outer
    /// join of masters A and B with detail X, where only A matches X, gives the row A+X and then B
    /// on its own.
    /// </summary>
    private static ValueList JoinItems(ValueList n,ValueList e,string B,ValueList j,IRequestContext k)
    {
        ValueList fN;
        ValueList ye;
        ValueList tm;
        tm=new ValueList();
        ye=new ValueList();
        fN=new ValueList();
        ValueMap ag;
        ag=new ValueMap();
        ValueMap u2;
        u2=new ValueMap();
        for(int i=0;i<n.GetCount();i++)
        {
            FeedItem aP;
            aP=(FeedItem)n.GetItem(i);
            for(int i2=0;i2<e.GetCount();i2++)
            {
                FeedItem ft;
                ft=(FeedItem)e.GetItem(i2);
                if (ConditionsMatch(aP,ft,B,j,ag))
                {
                    tm.Add(MergeItems(aP,ft,k,u2));
                    if (!ye.Contains(aP))
                    {
                        ye.Add(aP);
                    }
                    if (!fN.Contains(ft))
                    {
                        fN.Add(ft);
                    }
                }
            }
        }
        bool flag;
        // Unmatched rows are added only when some item went unmatched and the join type keeps that
        // side.
        flag=ye.GetCount()<n.GetCount() && ("left outer join".Equals(B) || "full outer join".Equals(B));
        bool flag2;
        flag2=fN.GetCount()<e.GetCount() && ("right outer join".Equals(B) || "full outer join".Equals(B));
        if (flag)
        {
            for(int i=0;i<n.GetCount();i++)
            {
                FeedItem aP;
                aP=(FeedItem)n.GetItem(i);
                if (!ye.Contains(aP))
                {
                    tm.Add(MergeItems(aP,null,k,u2));
                }
            }
        }
        if (flag2)
        {
            for(int i2=0;i2<e.GetCount();i2++)
            {
                FeedItem ft;
                ft=(FeedItem)e.GetItem(i2);
                if (!fN.Contains(ft))
                {
                    tm.Add(MergeItems(null,ft,k,u2));
                }
            }
        }
        return tm;
    }
    
    /// <summary>
    /// Builds one output item from a master item, a detail item, or both, since either one may be
    /// null. The master's attributes are copied as they are. Each detail attribute name that
    /// already has values on the new item gets _detail appended until the name is free; for
    /// example, title becomes title_detail, or title_detail_detail if that is also taken. The
    /// chosen name is cached in ji, so a detail attribute keeps the same output name on every row,
    /// including rows with no master item.
    /// </summary>
    private static FeedItem MergeItems(FeedItem yF,FeedItem lu,IRequestContext ik,ValueMap ji)
    {
        FeedItem al;
        al=ik.CreateItem();
        if (yF!=null)
        {
            al.CopyFrom(yF);
        }
        if (lu!=null)
        {
            string[] array;
            array=lu.GetAttributeNames();
            string text;
            for(int i=0;i<array.Length;i++)
            {
                text=array[i];
                if (ji.ContainsKey(text))
                {
                    text=(string)ji.Get(text);
                }
                else
                {
                    while (al.GetValueCount(text)>0)
                    {
                        text+="_detail";
                    }
                    ji.Put(array[i],text);
                }
                for(int i2=0;i2<lu.GetValueCount(array[i]);i2++)
                {
                    al.SetValueAt(text,lu.GetValueAt(array[i],i2),i2);
                }
            }
        }
        return al;
    }
    
    /// <summary>
    /// A cross join accepts every pair without looking at the conditions. Other join types require
    /// every condition to hold and stop at the first one that fails.
    /// </summary>
    private static bool ConditionsMatch(FeedItem rb,FeedItem iJ,string Q,ValueList A,ValueMap Pc)
    {
        bool result;
        if ("cross join".Equals(Q))
        {
            result=true;
        }
        else
        {
            for(int i=0;i<A.GetCount();i++)
            {
                if (!((JoinCondition)A.GetItem(i)).Matches(rb,iJ,Pc))
                {
                    result=false;
                    return result;
                }
            }
            result=true;
        }
        return result;
    }
    
    /// <summary>
    /// The numbers of master:attr and detail:attr inputs must be equal, and any join type except
    /// cross join needs at least one pair. A missing or empty conditionop at an index defaults to
    /// =; for example, two attribute pairs with one conditionop of &lt; give the operators &lt; and
    /// =. The JoinCondition constructor rejects empty names and unknown operators.
    /// </summary>
    private static void ParseConditions(string A,ValueList h,IRequestContext context)
    {
        int i;
        if ((i=context.GetInputCount("master:attr"))!=(context.GetInputCount("detail:attr")))
        {
            throw FeedJoinHelper.CreateError("The numbers of master:attr and detail:attr are not match.");
        }
        if (!"cross join".Equals(A) && i<=0)
        {
            throw FeedJoinHelper.CreateError("The "+A+" needs one valid join condition at least.");
        }
        int jo;
        jo=context.GetInputCount("conditionop");
        for(int j=0;j<i;j++)
        {
            string uc;
            uc=null;
            if (jo>j)
            {
                uc=context.GetInputAt("conditionop",j);
            }
            h.Add(new JoinCondition(context.GetInputAt("master:attr",j),context.GetInputAt("detail:attr",j),FeedJoinHelper.IsNullOrEmpty(uc) ? "=" : uc));
        }
    }
}
}
