/*
 * Contract with a settable int position, a fetch size and several boolean capability queries.
 */
namespace QueryRewriting {
	internal interface IBitSet
	{
		bool IsNoLimit(int value);

		int GetPosition();

		void SetPosition(int position);

		int GetFetchSize();

		bool HasInner();

		bool IsOpen();

		bool SupportsSeek();
	}
}
