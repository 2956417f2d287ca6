/*
 * Holds a host, user, password, domain, scheme, an SSL flag and an enabled flag, all set once
 * through the constructor.
 */
namespace QueryRewriting
{
    internal class RequestSettings
    {
        private string domain;

        private string password;

        private string host;

        private string scheme;

        private bool useSsl;

        private string user;

        private bool enabled;

        /// <summary>
        /// Defaults every string to empty, with SSL off and enabled on.
        /// </summary>
        public RequestSettings() : this("", "", "", "", "", false, true)
        {
        }

        public RequestSettings(string host, string user, string password, string domain, string scheme, bool useSsl, bool enabled)
        {
            this.host = host;
            this.user = user;
            this.password = password;
            this.domain = domain;
            this.scheme = scheme;
            this.useSsl = useSsl;
            this.enabled = enabled;
        }
    }
}
