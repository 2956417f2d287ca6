/*
 * Tries the cache provider when caching is enabled and IsOfflineMode holds, and otherwise builds
 * the result normally. PostProcess returns its input unchanged.
 */
using System;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal sealed class CachedFetchStep : AutoCacheOperation
	{
		protected internal override IRowSet Execute()
		{
			IRowSet result;
			if (this.CacheEnabled && this.IsOfflineMode())
			{
				try
				{
					result = this.CreateProvider();
					return result;
				}
				catch (Exception ex)
				{
					// A provider failure is only traced at level 1, and control falls through to
					// BuildResult.
					this.context.WriteTrace(MessageResources.Format("Cache failed: {0}", new object[]
					{
						MetadataHelper.QN(ex)
					}), 1);
				}
			}
			result = this.BuildResult();
			return result;
		}

		protected internal override IRowSet PostProcess(IRowSet c)
		{
			IRowSet result = c;
			return result;
		}
	}
}
