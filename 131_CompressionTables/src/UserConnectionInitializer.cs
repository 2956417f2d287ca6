/*
 * Reads the _userconnection value from the _connection row of the language service. When that
 * value passes the Tw test, it may clear the cached table metadata for that connection through
 * RemoveCachedMetadata, and it reports success.
 */
namespace Compression.Tables
{
    internal class UserConnectionInitializer : SqlServiceBase, IClusterOperation
    {
        /// <summary>
        /// No info description is given; null is returned.
        /// </summary>
        public string GetInfo()
        {
            string req_content = null;

            return req_content;
        }

        /// <summary>
        /// Clears the cached metadata of the user connection when requested and reports success.
        /// </summary>
        /// <param name="p"></param>
        public void Execute(IServiceContext p)
        {
            ILanguageService language = (ILanguageService)p.hk("language.service");
            ResultRow connection = language.hG("_connection");
            string userConnection = connection.GetAttr("_userconnection");
            // When there is no user connection value, nothing is written, not even a failure
            // record.
            if (!TextValidator.Tw(userConnection))
            {
                if (TextValidator.Tw(p.hS("")))
                {
                    SqlServiceBase.RemoveCachedMetadata(userConnection);
                }
                p.YY("success", "true");
                p.hY();
            }
        }
    }
}
