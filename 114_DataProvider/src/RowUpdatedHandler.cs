/*
 * Delegate for RowUpdatedEventArgs with the same signature as RowUpdatedHandlerAlt, but a distinct
 * type that cannot be assigned to it directly.
 */
using System.Data.Common;

namespace DataProvider
{
	internal delegate void RowUpdatedHandler(object sender, RowUpdatedEventArgs e);
}
