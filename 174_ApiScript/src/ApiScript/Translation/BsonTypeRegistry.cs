/*
 * Groups type statistics under a name and finds one by its key with a linear scan of Histograms.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class BsonTypeRegistry
	{
		public readonly string Name;

		public readonly ChunkList<BsonTypeStatistics> Histograms;

		public BsonTypeRegistry(string name)
		{
			this.Name = name;
			this.Histograms = new ChunkList<BsonTypeStatistics>();
		}

		/// <summary>
		/// Returns the first entry whose Key equals name under case-sensitive ordinal comparison,
		/// or null. An empty list returns null even for a null name; otherwise a null name throws.
		/// </summary>
		public BsonTypeStatistics FindByName(string name)
		{
			NodeEnumerator<BsonTypeStatistics> enumerator = this.Histograms.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					BsonTypeStatistics current = enumerator.Current;
					if (name.Equals(current.Key))
					{
						return current;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return null;
		}
	}
}
