/*
 * Wraps any object as a header set whose wrapper is a MessageIdentity built over itself.
 */
namespace ConnectionProperties
{
	internal sealed class ObjectAdapter : MessageHeaderSet
	{
		public ObjectAdapter(object h) : base(null, h)
		{
		}

		protected internal override MimeEntity CreateWrapper()
		{
			MimeEntity h = new MessageIdentity(false, this);
			return h;
		}
	}
}
