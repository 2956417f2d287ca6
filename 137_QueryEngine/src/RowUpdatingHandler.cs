/*
 * Event delegate taking a sender and ADO.NET RowUpdatingEventArgs.
 */
namespace QueryEngine {
	internal delegate void RowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e);
}
