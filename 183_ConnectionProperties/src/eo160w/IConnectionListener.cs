/*
 * Single-method callback contract that is handed a doB connection object.
 */
namespace eo160w
{
	internal interface IConnectionListener
	{
		void OnConnection(doB connection);
	}
}
