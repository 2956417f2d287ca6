/*
 * Session that forwards the caller's state to its base with a null first argument and builds its
 * own handler.
 */
namespace Core
{
    internal sealed class DefaultSession : SessionBase
    {
        public DefaultSession(object state) : base(null, state)
        {
        }
        protected internal override SessionHandler CreateHandler()
        {
            SessionHandler handler = new DefaultSessionHandler(false, (SessionBase)this);
            return handler;
        }
    }
}
