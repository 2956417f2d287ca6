/*
 * Wraps one object and, on each CreateContext call, returns a new ContextFrame built over this
 * wrapper.
 */
namespace App.Buffers
{
    internal sealed class ObjectWrapper : WrapperBase
	{
		public ObjectWrapper(object c) : base(null, c)
		{
		}

		protected internal override WrapperContext CreateContext()
		{
			WrapperContext c = new ContextFrame(false, this);
			return c;
		}
    }
}
