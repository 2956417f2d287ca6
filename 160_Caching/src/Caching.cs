/*
 * Keeps three separate tables of timestamped entries, for streams, values and fragments, under
 * upper-cased keys. Each Set call stamps a new entry with Xml.l(). Each Get call returns the
 * stored object only while it is not expired for the caller's age limit in seconds, otherwise
 * null. RemoveExpired sweeps all three tables with one limit.
 */
using System;
using System.Runtime.CompilerServices;

namespace Caching
{
	internal sealed class CacheEntry
	{
		public bool IsExpired(int seconds)
		{
			// With seconds = 30 the limit is 30000, so an entry counts as expired only once
			// Xml.l() exceeds Timestamp by more than 30000; a difference of exactly 30000 is still
			// fresh.
			return Xml.l() - this.Timestamp > (long)(seconds * 1000);
		}

		public long Timestamp;

		public object Value;
	}

	internal sealed class ResponseCache
	{
		private void RemoveExpired(LookupTable<string, CacheEntry> table, int seconds)
		{
			// Walks every key and hands each one whose entry is past the age limit to table.u.
			KeyEnumerator keyEnumerator = table.u();
			while (keyEnumerator.QO())
			{
				string key = (string)keyEnumerator.QL();
				CacheEntry entry = table.X(key);
				if (entry.IsExpired(seconds))
				{
					table.u(key);
				}
			}
		}

		public ContentStream<Content> GetStream(string key, int seconds)
		{
			// Upper-casing the key makes lookups ignore case, so "page" and "PAGE" share one
			// entry. An expired entry yields null here but stays in the table until RemoveExpired
			// runs.
			CacheEntry entry = this.streams.X(key.ToUpper());
			ContentStream<Content> result;
			if (entry != null && !entry.IsExpired(seconds))
			{
				result = (ContentStream<Content>)entry.Value;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void SetStream(string key, ContentStream<Content> stream)
		{
			CacheEntry entry = new CacheEntry();
			entry.Value = stream;
			entry.Timestamp = Xml.l();
			this.streams.T(key.ToUpper(), entry);
		}

		public Content GetValue(string key, int seconds)
		{
			CacheEntry entry = this.values.X(key.ToUpper());
			Content result;
			if (entry != null && !entry.IsExpired(seconds))
			{
				result = (Content)entry.Value;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void SetValue(string key, Content value)
		{
			CacheEntry entry = new CacheEntry();
			entry.Value = value;
			entry.Timestamp = Xml.l();
			this.values.T(key.ToUpper(), entry);
		}

		public Content GetFragment(string key, int seconds)
		{
			CacheEntry entry = this.fragments.X(key.ToUpper());
			Content result;
			if (entry != null && !entry.IsExpired(seconds))
			{
				result = (Content)entry.Value;
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void SetFragment(string key, Content fragment)
		{
			CacheEntry entry = new CacheEntry();
			entry.Value = fragment;
			entry.Timestamp = Xml.l();
			this.fragments.T(key.ToUpper(), entry);
		}

		/// <summary>
		/// The same key in different tables is judged separately, by its own timestamp in each
		/// table.
		/// </summary>
		public void RemoveExpired(int seconds)
		{
			this.RemoveExpired(this.streams, seconds);
			this.RemoveExpired(this.values, seconds);
			this.RemoveExpired(this.fragments, seconds);
		}

		private LookupTable<string, CacheEntry> streams = new LookupTable<string, CacheEntry>();

		private LookupTable<string, CacheEntry> values = new LookupTable<string, CacheEntry>();

		private LookupTable<string, CacheEntry> fragments = new LookupTable<string, CacheEntry>();

		internal static char[] Delimiters;
	}
}
