/*
 * Chained lookup that also exposes its LookupSession.
 */
namespace QueryRewriting {
	internal interface IChainedLookupWithSession : IChainedLookup
	{
		LookupSession GetSession();
	}
}
