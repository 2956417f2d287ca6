/*
 * Implements azurelink(). The attribute value is ignored; a storage link is assembled from the
 * shared key, account, container, blob and optional content type passed as parameters.
 */
namespace CodeMessages
{
    internal class AzureLinkFormatter : SingleAttributeFormatterBase, IFormatter
    {
        /// <summary>
        /// Returns the definition of the azurelink() formatter.
        /// </summary>

        public string GetDefinition()
        {
            string definition = "<rsb:info title='[ rss:attr | azurelink(sharedkey, account, container, blob [, contenttype]) ]' desc='Retrieves the link required for Azure.'><ns prefix=Miscellaneous    name=http://formatters.example/misc /><input name=sharedkey   desc='The shared key used to access Azure.' required=true /><input name=account     desc='The account used to access Azure.' required=true /><input name=container   desc='The name of the container.' required=true /><input name=blob        desc='The name of the blob.' required=true /><input name=contenttype desc='The optional content type of the file.' /><output desc='The link required for Azure.'/></rsb:info>";
            return definition;
        }

        /// <summary>
        /// Calculates the value of azurelink() formatter.
        /// </summary>
        /// <param name="value">attribute value before formatting</param>
        /// <param name="parameters">Parameters for azurelink()</param>
        /// <returns>attribute value after formatting</returns>

        public override string Format(string value, string[] parameters)
        {
            // At least four parameters are required. When called through the array Format of
            // SingleAttributeFormatterBase, this exception is rewrapped with the formatter name,
            // so the "missingparameters" label does not reach the caller.
            if (parameters.Length < 4)
            {
                throw new CacheException("missingparameters", "You must provide at least a shared key, account, container, and blob name in order to retrieve a link.");
            }
            // The expected parameter order is shared key, account, container, blob. Only the
            // shared key is URL-encoded; account, container and blob are inserted into the link
            // exactly as given.
            string link = "mscs://" + parameters[1] + ".blob.core.windows.net/" + parameters[2] + "/" + parameters[3] + "?SharedKey=" + StringUtil.UrlEncode(parameters[0]);
            // A fifth parameter adds a URL-encoded content type. Any parameters after it are
            // ignored.
            if (parameters.Length > 4)
            {
                link = link + "&contentType=" + StringUtil.UrlEncode(parameters[4]);
            }
            return link;
        }
    }
}
