/*
 * Four completeness flags, all starting at Unknown, shared by reference across the cache levels.
 */
namespace dto220g
{
	internal sealed class BvB
	{
		public Bad TableState = Bad.Unknown;
		public Bad ViewState = Bad.Unknown;
		public Bad ColumnState = Bad.Unknown;
		public Bad ProcedureState = Bad.Unknown;
	}
}
