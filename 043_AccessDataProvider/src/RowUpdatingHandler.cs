/*
 * Handles the ADO.NET event raised before a data adapter sends a row's update.
 */
using System.Data.Common;

namespace AccessDataProvider {
    internal delegate void RowUpdatingHandler(
        object sender,
        RowUpdatingEventArgs e
    );
}
