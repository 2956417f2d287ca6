/*
 * Receives int state changes through OnStateChanged.
 */
namespace DataProvider
{
	internal interface IIteratorOptions
	{
		void OnStateChanged(int state);
	}
}
