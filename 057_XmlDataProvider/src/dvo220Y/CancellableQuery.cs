/*
 * Extends the base query with a method that cancels its held database command.
 */
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Data.Common;

namespace dvo220Y {
    internal class CancellableQuery : JuQ {
        private DbCommand command;

        public CancellableQuery (JhF connection, gnY settings) : base (connection, settings) { }

        public void CancelCommand () {
            // With no command held, cancelling does nothing.
            if (command != null) { command.Cancel (); }
        }
    }
}
