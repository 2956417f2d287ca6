/*
 * Two execution calls, one of which returns a ValueList of IStringList records.
 */
namespace QueryRewriting {
	internal interface IRowProvider
	{
		void ExecuteWithRetry();

		ValueList<IStringList> ExecuteForResultWithRetry();
	}
}
