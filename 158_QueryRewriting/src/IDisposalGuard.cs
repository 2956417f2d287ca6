/*
 * Takes row counts, answering each with a bool, and can be restarted.
 */
namespace QueryRewriting {
	internal interface IDisposalGuard
	{
		bool ObserveRowCount(int count);

		void Restart();
	}
}
