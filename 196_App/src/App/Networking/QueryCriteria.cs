using System;

namespace App.Networking
{
	/// <summary>
	/// 
	///  Represents the criteria used to find records by a key.
	/// 
	/// </summary>
	internal class QueryCriteria {

		/// <summary>
		/// 
		///  The key number.
		/// 
		/// </summary>
		public int Index;

		public int Page;

		public int Limit;

		public int Skip;

		public int Count;

		public int Flags;

		/// <summary>
		/// 
		///  The comparison used to find the records.
		/// 
		/// </summary>
		public ComparisonKind Comparison;

		/// <summary>
		/// 
		///  The key value.
		/// 
		/// </summary>
		public object Key;

		/// <summary>
		/// 
		///  Specify a constructor for class {@code QueryCriteria}.
		/// 
		/// </summary>
		public QueryCriteria(int index, int page, int limit, int skip, int count, int flags,
			ComparisonKind comparison, string key) {
			this.Index = index;
			this.Page = page;
			this.Limit = limit;
			this.Skip = skip;
			this.Count = count;
			this.Flags = flags;
			this.Comparison = comparison;
			this.Key = key;
		}
	}
}
