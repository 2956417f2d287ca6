/*
 * Same signature as RowUpdatingHandler but a separate delegate type, not directly assignable to
 * it.
 */
using System.Data.Common;

namespace DataProvider
{
	internal delegate void RowUpdatingHandlerAlt(object sender, RowUpdatingEventArgs e);
}
