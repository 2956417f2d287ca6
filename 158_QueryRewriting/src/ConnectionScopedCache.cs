/*
 * A connection-scoped cache whose CacheScope starts as CacheScope.t(M). Reload and Refresh replace
 * it with scope.E(M), Invalidate sets it to null, and Clear does nothing.
 */
namespace QueryRewriting
{
	internal sealed class ConnectionScopedCache : ScopedCacheBase
	{
		private CacheScope scope;

		public ConnectionScopedCache(ConfigSource config)
			: base(config, -1)
		{
			scope = CacheScope.t(M);
		}

		protected internal override CacheScope GetScope()
		{
			return scope;
		}

		protected internal override void Reload()
		{
			scope = scope.E(M);
		}

		public override void Clear()
		{
		}

		public override void Invalidate()
		{
			scope = null;
		}

		public override void Refresh()
		{
			scope = scope.E(M);
		}
	}
}
