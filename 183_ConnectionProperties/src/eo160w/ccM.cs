/*
 * Delegate type for handlers that take a sender and the RowUpdatedEventArgs describing an updated
 * row.
 */
using System.Data.Common;

namespace eo160w
{
	internal delegate void RowUpdatedCallback(object sender, RowUpdatedEventArgs ev);
}
