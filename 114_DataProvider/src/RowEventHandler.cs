/*
 * Event delegate taking a sender and RowEventArgs.
 */
namespace DataProvider
{
	internal delegate void RowEventHandler(object sender, RowEventArgs e);
}
