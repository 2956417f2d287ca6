/*
 * Picks the handler for a request. An operation object with SELECT gets hvo, and one with UPDATE,
 * DELETE or INSERT gets hrb. Otherwise the lower-cased operationname selects one of four named
 * handlers, and any other name throws Wo.
 */
namespace dds230x {
    internal class hvQ : hrj {
        public hrQ Rh(En cnx, kPZ operationObj, hrY statement) {
            if (operationObj != null) {
                koD operationType = statement.t().C();
                if (operationType == koD.SELECT) {
                    return new hvo();
                }
                else if (operationType == koD.UPDATE || operationType == koD.DELETE || operationType == koD.INSERT) {
                    return new hrb();
                }
            }
            // A missing operationname is replaced by the empty default and so matches nothing.
            string operationName = @if.Fl(statement.F().eq("operationname"), "").ToLower();

            if (operationName.Equals("testconnection")) {
                return new hvc();
            } else if (operationName.Equals("listtables")) {
                return new hvY();
            } else if (operationName.Equals("listtablecolumns")) {
                return new hvm();
            } else if (operationName.Equals("dynamodbcreatetable")) {
                return new hvT();
            }

            throw new Wo("Could not execute operation.");
        }
    }
}
