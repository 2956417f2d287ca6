/*
 * Delegate signature for handlers that receive ADO.NET row-updating event arguments.
 */
using System.Windows.Forms;
using System.Data.Common;

namespace QueryEngine
{
	internal delegate void RowUpdatingHandler(object sender, RowUpdatingEventArgs e);
}
