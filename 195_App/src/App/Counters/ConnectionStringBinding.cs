/*
 * Keeps a DbConnectionStringBuilder in step with a ConnectionPropertyGrid. The extension method
 * passes the builder's ConnectionString to the grid through ds, then sets the builder from dQ.
 * After that, a nested handler object repeats that assignment whenever a grid property value
 * changes.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;

namespace App.Counters
{
    internal static class ConnectionStringBinding
    {
        internal static void BindConnectionString(this ConnectionPropertyGrid a, DbConnectionStringBuilder b)
        {
            GridBinding binding = new GridBinding(a, b);
            binding.PushToGrid();
            // Done once before subscribing, so the builder matches the grid even if no property is
            // ever edited.
            b.ConnectionString = a.dQ();

            a.PropertyValueChanged += new PropertyValueChangedEventHandler(binding.OnGridValueChanged);
        }

        /// <summary>
        /// Holds both references so the event subscription carries them.
        /// </summary>
        private sealed class GridBinding
        {
            private ConnectionPropertyGrid grid;
            private DbConnectionStringBuilder builder;

            public GridBinding(ConnectionPropertyGrid a, DbConnectionStringBuilder b)
            {
                grid = a;
                builder = b;
            }

            public void PushToGrid()
            {
                grid.ds(builder.ConnectionString);
            }

            public void OnGridValueChanged(object a, EventArgs b)
            {
                builder.ConnectionString = grid.dQ();
            }
        }
    }
}
