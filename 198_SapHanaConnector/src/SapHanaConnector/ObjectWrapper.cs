/*
 * Wraps any object, passing null as the base's first argument, and supplies an InnerWrapper over
 * itself as its handle.
 */
using SapHanaConnector;

namespace SapHanaConnector
{
	internal sealed class ObjectWrapper : WrapperBase
	{
		public ObjectWrapper(object value) : base(null, value)
		{
		}

		protected internal override WrapperHandle CreateWrapper()
		{
			// The new handle keeps a reference back to this wrapper, with the flag set to false.
			WrapperHandle handle = new InnerWrapper(false, this);
			return handle;
		}
	}
}
