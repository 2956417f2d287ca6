/*
 * Procedure that initializes the shared context from the session, sets Timeout to "5", then runs a
 * PoolsInfoHandler with those settings through session.bz.
 */
using System.Data.Common;
namespace App.Counters {
    internal class TimeoutConfigurator : CouchbaseContext, IProcedure {
        public string GetName() {
            string name = "";
            return name;
        }

        public void ConfigureTimeout(ProcedureSession session) {
            Initialize(session);
            Settings.MU("Timeout", "5");
            session.bz((IProcedure)new PoolsInfoHandler(), Settings);
        }
    }
}
