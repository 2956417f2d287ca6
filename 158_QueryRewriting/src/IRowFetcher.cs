/*
 * Fetch either pushes rows to a consumer or returns them as an array.
 */
namespace QueryRewriting {
	internal interface IRowFetcher
	{
		void Fetch(string path, IStringList filter, IRowConsumer consumer);

		IStringList[] Fetch(string path, IStringList filter);
	}
}
