/*
 * Delegate for RowUpdatingEventArgs with the same signature as RowUpdatingHandlerAlt, but a
 * distinct type.
 */
using System.Data.Common;

namespace DataProvider
{
	internal delegate void RowUpdatingHandler(object sender, RowUpdatingEventArgs e);
}
