/*
 * Base for handles shared by key: AddRef and ReleaseRef change a reference count atomically,
 * ReleaseRef returns the new count, and subclasses supply both Resolve methods.
 */
namespace QueryEngine
{
	using System.Threading;
	internal abstract class CountedHandle : IHandleResolver
	{
		public void AddRef()
		{
			Interlocked.Increment(ref this.referenceCount);
		}
		public int ReleaseRef()
		{
			return Interlocked.Decrement(ref this.referenceCount);
		}
		public abstract object ResolvePrimary(string p0, string p1, string p2, string p3);
		public abstract object ResolveSecondary(string p0, string p1, string p2, string p3);
		private int referenceCount = 0;
	}
}
