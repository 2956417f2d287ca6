/*
 * Inherits all behaviour from NoJoinConditionTranslator and adds no members.
 */
namespace dpp230u
{
	internal class NoPlainSelectStarInnerTranslator : NoJoinConditionTranslator
	{
		public NoPlainSelectStarInnerTranslator(SqlConversionPipeline pipeline)
			: base(pipeline)
		{
		}
	}
}
