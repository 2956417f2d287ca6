/*
 * Two items match only when comparer.bU accepts their rk values and ResponseDecoder.ks accepts
 * either item's S paired with the other's G.
 */
namespace AmazonS3Metadata
{
	internal sealed class EndpointMatcher : MatcherBase
	{
		private KeyComparer comparer = new KeyComparer();

		public bool IsMatch(ParameterItem first, ParameterItem second) {
			// ks is never called when bU fails, and it is tried in both directions.
			bool matches = (!comparer.bU(first.rk(), second.rk())) ? false : ((ResponseDecoder.ks(first.S(), second.G()) || ResponseDecoder.ks(second.S(), first.G())));
			return matches;
		}
	}
} // namespace
