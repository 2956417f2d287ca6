/*
 * Same signature as RowUpdatedHandler but a separate delegate type, so converting between them
 * needs a new delegate instance.
 */
using System.Data.Common;

namespace DataProvider
{
	internal delegate void RowUpdatedHandlerAlt(object sender, RowUpdatedEventArgs e);
}
