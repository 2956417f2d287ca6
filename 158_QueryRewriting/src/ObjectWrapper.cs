/*
 * Wraps an object as MultipartContent, passing null as the first base argument and creating a
 * DefaultHandler over itself.
 */
namespace QueryRewriting
{
    internal sealed class ObjectWrapper : MultipartContent
    {
        public ObjectWrapper(object b) : base(null, b)
        {
        }

        protected internal override ContentPart CreateHandler()
        {
            ContentPart b = new DefaultHandler(false, this);
            return b;
        }
    }
}
