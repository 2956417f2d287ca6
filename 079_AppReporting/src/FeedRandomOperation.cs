/*
 * Outputs a feed's items in random order. Execute passes itself to the host as the item sink, so
 * ApplyToItem collects a copy of each item. Once the feed has been read, the items are drawn out
 * one at a time at random until none remain. Proxy settings are restored in the finally block
 * whether or not an exception occurs.
 */
using System;
using System.Web;
namespace App.Reporting
{
internal class FeedRandomOperation:FeedOperationBase,IFeedOperation,IFeedItemSink
{
    internal ObjectList2 Items=new ObjectList2();
    private Random random=new Random();
    
    public string GetMetadataXml()
    {
        string xs="<rsb:info desc='Returns the items of a feed in a random order.'><ns prefix='feed' name='http://www.feedops.example/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the input feed.' required='true'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
        return xs;
    }
    
    public void Execute(IRequestContext eK)
    {
        // Set before the feed is processed, because ApplyToItem creates its copies from this
        // context.
        Context=eK;
        IRequestContext eK2=eK;
        if (FeedHelpers.IsSandboxed())
        {
            FeedHelpers.CheckRestrictedInputs(eK2,null);
        }
        ProxySettings pp;
        pp=null;
        try
        {
            string[] array;
            array=new string[1];
            ApplyAuthentication(eK);
            pp=SaveProxySettings(eK);
            array[0]=eK.GetInput("feed");
            if ("true".Equals(eK.GetInput("nolocal")))
            {
                ValidateLocalFeeds(array);
            }
            ((IFeedHost)(object)eK).ProcessFeed(eK.GetInput("feed"),eK.CreateItem(),this);
            int num;
            num=Items.GetCount();
            // Each pass picks a random index among the items still held, writes that item and
            // removes it. Example: with three items, the first pick is from 0 to 2, the second
            // from 0 to 1, and the last is index 0.
            for(int i=0;i<num;i++)
            {
                int num2;
                num2=random.Next(Items.Count);
                FeedItem sk;
                sk=(FeedItem)Items.GetItem(num2);
                eK.GetOutputItem().CopyFrom(sk);
                Items.Remove(sk);
                eK.WriteOutputItem();
            }
        }
        finally
        {
            RestoreProxySettings(eK,pp);
        }
    }
    
    /// <summary>
    /// Called by ProcessFeed for each item it reads. The item is copied into a new item from the
    /// context, so the stored list holds its own copy.
    /// </summary>
    public void ApplyToItem(FeedItem kO)
    {
        FeedItem rd;
        rd=Context.CreateItem();
        rd.CopyFrom(kO);
        Items.Add(rd);
    }
}
}
