/*
 * Holds one cache registration for a query statement. It keeps a name, the owner's connection name
 * and a value computed from the owner's query (both read at construction), the options, a mutable
 * enabled flag and a hit counter. Clone builds a new instance with the same owner, and that
 * instance reads Schema and Fingerprint from the owner again.
 */
using System;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal class CacheEntry3
	{
		public readonly string Name;

		public readonly string Schema;

		public readonly string Fingerprint;

		public readonly DateTimeValue Options;

		public bool IsEnabled;

		public long HitCount;

		private readonly QueryStatement owner;

		/// <summary>
		/// A public construction gets a new GUID string as its name, starts disabled and has zero
		/// hits.
		/// </summary>
		public CacheEntry3(QueryStatement owner, DateTimeValue options) : this(owner, CacheEntry3.CreateName(), options, false, 0L)
		{
		}

		private CacheEntry3(QueryStatement owner, string name, DateTimeValue options, bool isEnabled, long hitCount)
		{
			this.owner = owner;
			this.Name = name;
			this.Options = options;
			this.IsEnabled = isEnabled;
			this.HitCount = hitCount;
			this.Schema = this.owner.GetContext().GetConnectionName();
			this.Fingerprint = this.owner.GetQuery().C();
		}

		public IRowSource2 GetOwner()
		{
			IRowSource2 result = this.owner;
			return result;
		}

		public CacheEntry3 Clone()
		{
			CacheEntry3 result = new CacheEntry3(this.owner, this.Name, this.Options, this.IsEnabled, this.HitCount);
			return result;
		}

		private static string CreateName()
		{
			string result = Guid.NewGuid().ToString();
			return result;
		}
	}
}
