/*
 * Subclass adding nothing; construction and behaviour come entirely from ContentHandler.
 */
namespace Azure.Storage {
    internal class ContentHandlerAdapter : ContentHandler {

        public ContentHandlerAdapter(object owner, object state) : base(owner, state) {
        }
    }
}
