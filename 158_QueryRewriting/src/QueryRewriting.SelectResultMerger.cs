/*
 * Hands its database session to the SessionRewriter base and adds no behavior of its own.
 */
namespace QueryRewriting
{
	internal class ProjectionRewriter : SessionRewriter
	{
		public ProjectionRewriter(DatabaseSession executionStatisticsHandler) : base(executionStatisticsHandler)
		{
		}
	}
}
