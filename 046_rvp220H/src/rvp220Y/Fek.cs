/*
 * Cancels a held database command on request; the constructor passes the connection and settings
 * to the base class.
 */
using System.Data.Common;

namespace rvp220Y {
    internal class Fek : FeX
    {
        private DbCommand command;

        public Fek(Fma connection, SIb settings) : base(connection, settings)
        {
        }

        public void X()
        {
            // Does nothing when no command is held.
            if (command != null)
            {
                command.Cancel();
            }
        }
    }
}
