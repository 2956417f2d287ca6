/*
 * Delegate type for callbacks that are handed a doB connection.
 */
namespace eo160w
{
	internal delegate void ConnectionCallback(doB connection);
}
