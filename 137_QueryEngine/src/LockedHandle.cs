/*
 * Handle that creates two lock objects once, in its constructor, and returns the same primary or
 * secondary object on every call, ignoring all four arguments.
 */
namespace QueryEngine
{
	internal sealed class LockedHandle : CountedHandle
	{
		public LockedHandle()
		{
			this.secondaryLock = new object();
			this.primaryLock = new object();
		}
		public override object ResolvePrimary(string catalog, string schema, string table, string column)
		{
			return this.primaryLock;
		}
		public override object ResolveSecondary(string catalog, string schema, string table, string column)
		{
			return this.secondaryLock;
		}
		private object secondaryLock;
		private object primaryLock;
	}
}
