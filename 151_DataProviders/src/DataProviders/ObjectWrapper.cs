/*
 * Wraps any object as a session by passing null and the value to the base constructor.
 */
using System.Data.SqlTypes;

namespace DataProviders
{
    internal sealed class ObjectWrapper : SessionBase
    {
        public ObjectWrapper(object value) : base(null, value)
        {
        }

        protected internal override SessionHandle CreateHandle()
        {
            // Each call returns a new default handle bound to this wrapper, with false as its
            // flag.
            SessionHandle handle = new DefaultSessionHandle(false, (SessionBase)this);
            return handle;
        }
    }
}
