/*
 * Fetches one feed through the host's request batch and makes its first response the current
 * item's response; any further responses are added to the batch as separate responses.
 * Authentication and proxy settings are applied for the call, and the proxy settings are restored
 * in the finally block. An error code or message in the first response becomes a FeedException
 * only after its data has been merged. Asking for only new items requires a cache file.
 */
using System;
using System.Data;
using System.Web;
namespace App.Reporting
{
internal class FeedGetOperation:IFeedOperation
{
    
    public string GetMetadataXml()
    {
        string xs="<rsb:info desc='Gets a feed.'><ns prefix='feed' name='http://www.feedops.example/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed to fetch. This may also be the name of an operation.' required=true/><input name=cachefile desc='The cache to be used for this feed, if specified the feed is fetched and cached.'/><input name=uselink desc='If new items are requested and GUID is not available link will be used to determine if the item is available in the cached feed.' default='true'/><input name=push desc='The desired output, options being all and new. The options new is applicable only if a cachefile is also specified.' default='all' values='all,new'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
        return xs;
    }
    
    public void Execute(IRequestContext eK)
    {
        FeedRequestBatch er;
        // The context also acts as the host. The batch taken here is the one the request executes
        // on, and it also receives the extra responses below.
        er=((IFeedHost)(object)eK).GetRequestBatch();
        // In a sandbox, cachefile is passed as a restricted input, since its value is resolved to
        // a path further down.
        if (FeedHelpers.IsSandboxed())
        {
            IRequestContext eK2=eK;
            string[] array;
            array=new string[1];
            array[0]="cachefile";
            FeedHelpers.CheckRestrictedInputs(eK2,array);
        }
        ProxySettings pp;
        pp=null;
        try
        {
            string[] array;
            array=new string[1];
            string path;
            path=eK.GetInputItem().GetValue("_path");
            int timeout;
            timeout=(int)ValueParser.ParseNumber(eK.GetInput("timeout"));
            string text;
            text=eK.GetInput("cachefile");
            string text2;
            array[0]=(text2=eK.GetInput("feed"));
            string text3;
            text3=eK.GetInput("push");
            FeedOperationBase.ApplyAuthentication(eK);
            // Stored so that the finally block can restore the proxy settings even when fetching
            // or validation throws. pp stays null if an earlier step throws.
            pp=FeedOperationBase.SaveProxySettings(eK);
            if ("true".Equals(eK.GetInput("nolocal")))
            {
                FeedOperationBase.ValidateLocalFeeds(array);
            }
            // Checked before the feed request is executed, so this bad combination fails without a
            // fetch.
            if ("new".Equals(text3) && text==null)
            {
                throw new FeedException("feed:get","Please specify a cache-file. A feed has to be cached to get 'new' items.");
            }
            bool flag;
            flag=ValueParser.ParseBool(eK.GetInput("uselink"));
            FeedRequest cv;
            cv=new FeedRequest(path,text2);
            cv.CacheFile=eK.ResolvePath(text);
            cv.CacheMode=FeedRequest.DefaultCacheMode;
            // Any push value other than all or new leaves the push mode that FeedRequest starts
            // with.
            if ("all".Equals(text3))
            {
                cv.PushMode=FeedRequest.PushAll;
            }
            else if ("new".Equals(text3))
            {
                cv.PushMode=FeedRequest.PushNew;
            }
            cv.Execute(er);
            FeedResponse rs;
            rs=((FeedDocument)(object)eK.GetInputItem()).GetResponse();
            // Clears every existing attribute first, so the output holds only the fetched feed's
            // values.
            rs.RemoveAttributes("*");
            FeedResponse es;
            es=cv.GetResponse(0);
            rs.Merge(es,false);
            // Responses from index 1 onward each become a new response in the batch. With a single
            // response, this loop does nothing.
            for(int i=1;i<cv.GetResponseCount();i++)
            {
                FeedResponse myFed=er.CreateResponse();
                myFed.Merge(cv.GetResponse(i),false);
                er.AddResponse(myFed);
            }
            string text4;
            text4=es.GetValue("rsb:ecode");
            string text7;
            text7=es.GetValue("rsb:emessage");
            // A value in either field raises an exception, and a generic code or message fills
            // whichever one is missing. Example: if only rsb:emessage is set, the code is feed:get
            // with that message.
            if (text4!=null || text7!=null)
            {
                if (text4==null)
                {
                    text4="feed:get";
                }
                if (text7==null)
                {
                    text7="Error in retrieving feed "+text2;
                }
                throw new FeedException(text4,text7);
            }
        }
        finally
        {
            FeedOperationBase.RestoreProxySettings(eK,pp);
        }
    }
}
}
