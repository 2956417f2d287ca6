/*
 * Carries eight public boolean flags, each false until a caller sets it.
 */
namespace DataProviderSettings
{
	internal class QueryOptions2
	{
		public bool IsTransient;
		public bool IsCaseSensitive;
		public bool IsNullable;
		public bool IsSorted;
		public bool IsDistinct;
		public bool IsUpdateable;
		public bool IsFiltered;
		public bool IsAscending;
	}
}
