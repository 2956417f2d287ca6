/*
 * Delegate signature for handlers that receive ADO.NET row-updated event arguments.
 */
using System.Windows.Forms;
using System.Data.Common;

namespace QueryEngine
{
	internal delegate void RowUpdatedHandler(object sender, RowUpdatedEventArgs e);
}
