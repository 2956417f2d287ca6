/*
 * Passes its database session to the SessionRewriter base constructor and adds nothing else.
 */
namespace QueryRewriting
{
	internal class FilterRewriter : SessionRewriter
	{
		public FilterRewriter(DatabaseSession executionStatisticsHandler) : base(executionStatisticsHandler)
		{
		}
	}
}
