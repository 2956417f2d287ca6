/*
 * Event delegate taking a sender and ADO.NET RowUpdatedEventArgs.
 */
namespace QueryEngine {
	internal delegate void RowUpdatedHandler(object sender, System.Data.Common.RowUpdatedEventArgs e);
}
