/*
 * Runs the keyword search inherited from FeedSearchOperation in reverse. It switches the operation
 * into filter mode and then hands all fetching, matching and output to the base Execute. In filter
 * mode, a keyword with no prefix becomes an exclusion term, so items that contain it are dropped
 * instead of kept. Only the metadata and that one flag differ from the base search.
 */
using System.Web;
namespace App.Reporting
{
internal class FeedFilterOperation:FeedSearchOperation
{
    
    /// <summary>
    /// Advertises the same inputs as the search, with the query described as words that remove
    /// items. The base class reads these inputs by their literal names, so editing this text does
    /// not change what is read.
    /// </summary>
    public override string GetMetadataXml()
    {
        string xs="<rsb:info desc='Filters the items in a feed that contain the specified filter string. This operation is simply the opposite of feedSearch.'><ns prefix='feed' name='http://www.feedops.example/ns?RsbOps/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed to be searched.' required='true'/><input name=attrs desc='A space separated list of attributes (rss:title, rss:description etc.) used to compare with the query words.' default='*'/><input name=query desc='A space separated list of keywords used to remove items from the feed. Use quotes to search for a multi-word phrase.' req='true'/><input name=removexml desc='A boolean to decide whether or not to strip the XML/HTML markup from attributes before searching.' default='false' values='false, true'/><input name=scheme desc='The scheme used to match the keyword to the text.' default='CASE-INSENSITIVE' values='CASE-INSENSITIVE, CASE-SENSITIVE, REGEX, GLOB' req='true'/><output name=feed:match# desc='Attributes that matched the search criteria. Only available if you include search words (+ or |).'/><output name=feed:matchcount desc='Number of matches found in the item. Only available if you include search words (+ or |).'/><output name='*:*' desc='Attributes from the feeds specified.'/></rsb:info>";
        return xs;
    }
    
    public override void Execute(IRequestContext eK)
    {
        // Must be set before base.Execute, because the base parses the query inside Execute and
        // AddTerm reads this flag for each unprefixed keyword. Example: the query spam gives one
        // exclusion term, so an item whose searched attributes contain spam is skipped, and every
        // other item is output with feed:matchcount 0.
        IsFilterMode=true;
        if (FeedHelpers.IsSandboxed())
        {
            FeedHelpers.CheckRestrictedInputs(eK,null);
        }
        base.Execute(eK);
    }
}
}
