/*
 * Searches the items of a feed for keywords and outputs the items that pass, ordered by their
 * match count. Execute reads the scheme and options, turns the query into SearchTerm objects, and
 * passes itself as the item sink, so the host calls ApplyToItem for each item. Passing items are
 * collected in results, sorted on feed:matchcount and then written out. The terms, attribute list
 * and scheme are instance state shared by every ApplyToItem call in one run, and
 * FeedFilterOperation reuses all of it with IsFilterMode set.
 */
using System;
using System.Data;
using System.Web;
namespace App.Reporting
{
internal class FeedSearchOperation:FeedOperationBase,IFeedOperation,IFeedItemSink
{
    /// <summary>
    /// The attribute names to search, taken from the attrs input. When * is given, this list is
    /// replaced by each item's own attribute names.
    /// </summary>
    private ValueList attributeNames;
    private ObjectList2 results=new ObjectList2();
    private bool searchAllAttributes=false;
    private bool removeXml=false;
    protected internal bool IsFilterMode=false;
    private ObjectList2 terms=new ObjectList2();
    /// <summary>
    /// The match mode copied into each term: 0 is case-insensitive, 1 case-sensitive, 2 regex and 3
    /// glob.
    /// </summary>
    private int scheme=0;
    
    public virtual string GetMetadataXml()
    {
        string xs="<rsb:info desc='Searches the items in a feed for the specified search string. You can add directives (inclusion criteria) to a search a keyword by adding a special character as the first character of the keyword. The character (-) excludes the items that match the keyword and the character (+) requires the items to match the keyword (in this case it is not sufficient to have some other matching keyword).'><ns prefix='feed' name='http://www.feedops.example/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed to be searched.' required='true'/><input name=attrs desc='A space separated list of attributes to search, use * to search all attributes.' default='*'/><input name=query desc='A space separated list of keywords. Use quotes to search for a multi-word phrase. Repeat a quote to escape it.' req='true'/><input name=scheme desc='The scheme used to match the keyword to the text.' default='CASE-INSENSITIVE' values='CASE-INSENSITIVE, CASE-SENSITIVE, GLOB, REGEX' req='true'/><input name=removexml desc='Strip the XML/HTML markup from attributes before searching.' default='false' values='false, true'/><output name=feed:match# desc='The attributes that matched the search criteria.'/><output name=feed:matchcount desc='The number of matches found in the item.'/><output name='*:*' desc='The attributes from the feeds specified.'/></rsb:info>";
        return xs;
    }
    
    public virtual void Execute(IRequestContext eK)
    {
        Context=eK;
        if (FeedHelpers.IsSandboxed())
        {
            FeedHelpers.CheckRestrictedInputs(eK,null);
        }
        ProxySettings pp;
        pp=null;
        try
        {
            string[] array;
            array=new string[1];
            array[0]=eK.GetInput("feed");
            string text;
            text=eK.GetInput("scheme");
            removeXml=ValueParser.ParseBool(eK.GetInput("removexml"));
            // Maps the scheme text to a mode number; an unrecognised value leaves scheme
            // unchanged, which is 0 on a new instance. This must happen before ParseQuery, because
            // AddTerm copies scheme into each term.
            if (!text.Equals("CASE-INSENSITIVE"))
            {
                if (!text.Equals("CASE-SENSITIVE"))
                {
                    if (!text.Equals("GLOB"))
                    {
                        if (text.Equals("REGEX"))
                        {
                            scheme=2;
                        }
                    }
                    else
                    {
                        scheme=3;
                    }
                }
                else
                {
                    scheme=1;
                }
            }
            else
            {
                scheme=0;
            }
            if ("true".Equals(eK.GetInput("nolocal")))
            {
                ValidateLocalFeeds(array);
            }
            ApplyAuthentication(eK);
            pp=SaveProxySettings(eK);
            attributeNames=FeedHelpers.SplitToList(eK.GetInput("attrs")," ,");
            // A * anywhere in the list switches to searching every attribute of each item, and the
            // other listed names are then ignored.
            for(int i=0;i<attributeNames.GetCount();i++)
            {
                string text2;
                text2=(string)attributeNames.GetValue(i);
                if (text2.Equals("*"))
                {
                    searchAllAttributes=true;
                    break;
                }
            }
            ParseQuery(eK.GetInput("query"));
            ((IFeedHost)(object)eK).ExecuteFeed(eK.GetInput("feed"),eK.CreateItem(),this,eK.CreateItem());
            ItemComparer uu;
            string[] z;
            z=new string[1];
            z[0]="feed:matchcount";
            string[] array2;
            array2=z;
            bool[] array3;
            array3=new bool[1];
            bool[] y2;
            y2=array3;
            int[] array4;
            array4=new int[1];
            array4[0]=4;
            uu=new ItemComparer(array2,y2,array4);
            // Orders the collected items on feed:matchcount using the comparer built above. No
            // item is written until the whole feed has been searched.
            results.SortWith(uu);
            for(int j=0;j<results.GetCount();j++)
            {
                FeedItem yb;
                yb=(FeedItem)results.GetItem(j);
                eK.GetOutputItem().CopyFrom(yb);
                eK.WriteOutputItem();
            }
        }
        finally
        {
            RestoreProxySettings(eK,pp);
        }
    }
    
    /// <summary>
    /// The first character chooses the term kind and is stripped when it is a prefix: + is required
    /// (0), - is excluded (1) and | is optional (2). An unprefixed word is optional in a search and
    /// excluded in filter mode. Example: +rss becomes a required term with text rss.
    /// </summary>
    protected internal void AddTerm(string d)
    {
        SearchTerm ot;
        ot=new SearchTerm();
        char z;
        z=d[0];
        char c;
        c=z;
        switch (c)
        {
            default:
            if (!this.IsFilterMode)
            {
                ot.Kind=2;
            }
            else
            {
                ot.Kind=1;
            }
            break;
            case '+':
            ot.Kind=0;
            d=StringHelper.Substring(d,1);
            break;
            case '-':
            ot.Kind=1;
            d=StringHelper.Substring(d,1);
            break;
            case '|':
            ot.Kind=2;
            d=StringHelper.Substring(d,1);
            break;
        }
        ot.Mode=scheme;
        ot.Text=d;
        terms.Add(ot);
    }
    
    /// <summary>
    /// Splits the query on unquoted spaces. A double or single quote toggles the quoted state and
    /// is itself dropped, and both kinds toggle the same flag. Example: +rss 'open data' -beta
    /// gives +rss, open data and -beta. A quote inside a word only toggles the state, so ab"c d"e
    /// gives the single term abc de.
    /// </summary>
    protected internal void ParseQuery(string s)
    {
        string text;
        text="";
        bool flag;
        flag=false;
        for(int i=0;i<s.Length;i++)
        {
            char c;
            c=s[i];
            char c2;
            c2=c;
            switch (c2)
            {
                // A space is kept as part of the word only when it is inside quotes; other spaces
                // are skipped. For example, a  b (unquoted) gives the terms "a" and "b".
                case ' ':
                if (!flag && text.Length>0)
                {
                    AddTerm(text);
                    text="";
                }
                else if (flag)
                {
                    text=text+c;
                }
                break;
                case '"':
                case '\'':
                flag=!flag;
                break;
                default:
                text=text+c;
                break;
            }
        }
        if (text.Length!=0)
        {
            AddTerm(text);
        }
    }
    
    /// <summary>
    /// Tests one item against every term and adds a copy of it to results if it passes. The terms
    /// are reset first because they still hold match lists from the previous item.
    /// </summary>
    public void ApplyToItem(FeedItem kO)
    {
        FeedItem rd;
        rd=Context.CreateItem();
        XmlTextCollector wk;
        wk=new XmlTextCollector();
        // With *, the search list is rebuilt from this item's attribute names, so each item is
        // searched over its own attributes.
        if (searchAllAttributes)
        {
            attributeNames=((FeedDocument)(object)kO).GetResponse().GetAttributeNames("*");
        }
        rd.CopyFrom(kO);
        for(int i=0;i<terms.GetCount();i++)
        {
            SearchTerm ot;
            ot=(SearchTerm)terms.GetItem(i);
            ot.IsMatched=false;
            ot.MatchedItems=new ObjectList2();
        }
        for(int i=0;i<attributeNames.GetCount();i++)
        {
            string text;
            text="";
            string text2;
            text2=(string)attributeNames.GetValue(i);
            // All values of a repeated attribute are joined with no separator, optionally stripped
            // of markup, and matched as one string. A term that matches records the attribute name
            // once.
            for(int i2=0;i2<rd.GetValueCount(text2);i2++)
            {
                string text3;
                text3=rd.GetValueAt(text2,i2);
                if (removeXml)
                {
                    text3=wk.ParseText(text3);
                }
                text+=text3;
            }
            for(int i3=0;i3<terms.GetCount();i3++)
            {
                SearchTerm ot;
                ot=(SearchTerm)terms.GetItem(i3);
                switch (ot.Mode)
                {
                    case 2:
                    if (FeedHelpers.IsRegexMatch(ot.Text,text))
                    {
                        ot.MatchedItems.Add(text2);
                    }
                    break;
                    case 1:
                    if (text.IndexOf(ot.Text)!=-1)
                    {
                        ot.MatchedItems.Add(text2);
                    }
                    break;
                    case 3:
                    // IsGlobMatch takes the text first and the pattern second, the reverse order
                    // of IsRegexMatch.
                    if (FeedHelpers.IsGlobMatch(text,ot.Text))
                    {
                        ot.MatchedItems.Add(text2);
                    }
                    break;
                    // Mode 0, and any other unlisted value, uses a case-insensitive substring
                    // search by lower-casing both sides.
                    default:
                    if (text.ToLower().IndexOf(ot.Text.ToLower())!=-1)
                    {
                        ot.MatchedItems.Add(text2);
                    }
                    break;
                }
            }
        }
        int num;
        num=0;
        // num is the total number of attribute matches across all non-excluded terms, and it
        // becomes feed:matchcount.
        for(int i=0;i<terms.GetCount();i++)
        {
            SearchTerm ot;
            ot=(SearchTerm)terms.GetItem(i);
            if (ot.Kind!=1)
            {
                num+=ot.MatchedItems.GetCount();
            }
        }
        bool flag;
        flag=true;
        // An item passes when no excluded term matched, every required term matched some
        // attribute, and, if there are optional terms, num is above zero. Example: the query +a b
        // -c on an item whose title contains a and b but not c gives num 2, so the item passes
        // with feed:matchcount 2. With no terms at all, every item passes with a count of 0.
        for(int i=0;i<terms.GetCount();i++)
        {
            SearchTerm ot;
            ot=(SearchTerm)terms.GetItem(i);
            if (ot.Kind==1)
            {
                if (ot.MatchedItems.GetCount()==0)
                {
                    ot.IsMatched=true;
                }
                else
                {
                    flag=false;
                }
            }
            if (ot.Kind==2)
            {
                if (num>0)
                {
                    ot.IsMatched=true;
                }
                else
                {
                    flag=false;
                }
            }
            if (ot.Kind==0)
            {
                if (ot.MatchedItems.GetCount()>0)
                {
                    ot.IsMatched=true;
                }
                else
                {
                    flag=false;
                }
            }
        }
        if (flag)
        {
            rd.AddValue("feed:matchcount",""+num);
            // One feed:match# value is added for each match of each non-excluded term, so an
            // attribute matched by two terms appears twice.
            for(int i=0;i<terms.GetCount();i++)
            {
                SearchTerm ot;
                ot=(SearchTerm)terms.GetItem(i);
                if (ot.Kind!=1)
                {
                    for(int i2=0;i2<ot.MatchedItems.GetCount();i2++)
                    {
                        string text4;
                        text4=(string)ot.MatchedItems.GetItem(i2);
                        rd.AddValue("feed:match#",text4);
                    }
                }
            }
            results.Add(rd);
        }
    }
    /// <summary>
    /// Per-term state: Text holds the word without its prefix, Mode comes from the scheme, and Kind
    /// is 0 for required, 1 for excluded and 2 for optional. MatchedItems holds the attribute names
    /// matched on the current item.
    /// </summary>
    internal sealed class SearchTerm
    {
        public string Text;
        public int Mode=1;
        public int Kind=0;
        public bool IsMatched=false;
        public ObjectList2 MatchedItems=new ObjectList2();
    }
}
}
