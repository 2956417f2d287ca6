/*
 * Handles the ADO.NET event raised after a data adapter has sent a row's update.
 */
using System.Data.Common;

namespace AccessDataProvider {
    internal delegate void RowUpdatedHandler(
        object sender,
        RowUpdatedEventArgs e
    );
}
