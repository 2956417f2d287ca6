/*
 * A client whose CreateSession builds a new DefaultClientSession bound to this client, passing
 * false.
 */
namespace OfflineClient
{
    internal sealed class DefaultClient : ClientBase
    {
        /// <summary>
        /// Forwards c as the second base argument, with null as the first.
        /// </summary>
        public DefaultClient(object c)
            : base(null, c)
        {
        }

        protected internal override ClientSession CreateSession()
        {
            ClientSession c = new DefaultClientSession(false, this);
            return c;
        }
    }
}
