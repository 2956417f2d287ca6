/*
 * Parses a comma-separated list of key=number entries into tags and finds the tag that applies to
 * a given key.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class ReadPreferenceTags
	{
		public readonly bool FlattenArrays;

		public readonly ChunkList<ReadPreferenceTag> Tags;

		/// <summary>
		/// An entry without = becomes a wildcard * tag, and any parse failure is rethrown as an
		/// invalid FlattenArrays setting. Example: a=2,5 gives (a,2) and (*,5).
		/// </summary>
		public ReadPreferenceTags(bool flattenArrays, string value)
		{
			this.FlattenArrays = flattenArrays;
			this.Tags = new ChunkList<ReadPreferenceTag>();
			try
			{
				string[] entries = StringHelper.Split(value, ",");
				string[] array = entries;
				for (int i = 0; i < array.Length; i++)
				{
					string entry = array[i];
					string[] parts = StringHelper.Split(entry, "=");
					ReadPreferenceTag tag = new ReadPreferenceTag();
					if (parts.Length > 1)
					{
						tag.Key = parts[0];
						tag.Value = StringHelper.ParseInt(parts[1], 0);
					}
					else if (parts.Length > 0)
					{
						tag.Key = "*";
						tag.Value = StringHelper.ParseInt(parts[0], 0);
					}
					this.Tags.Add(tag);
				}
			}
			catch (Exception e)
			{
				throw ErrorMessages.CreateException(null, "Invalid Property Setting for {0}, {1}", new object[]
				{
					"FlattenArrays",
					StringHelper.GetMessage(e)
				});
			}
		}

		/// <summary>
		/// Returns the first entry that is a wildcard or matches key, so order matters: with 5,a=2
		/// the wildcard answers even for a.
		/// </summary>
		public ReadPreferenceTag FindTag(string key)
		{
			NodeEnumerator<ReadPreferenceTag> enumerator = this.Tags.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ReadPreferenceTag current = enumerator.Current;
					if ("*".Equals(current.Key))
					{
						return current;
					}
					if (key.Equals(current.Key))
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
