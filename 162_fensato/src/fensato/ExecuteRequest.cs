/*
 * Serialises a request that runs a prepared statement. After the header it writes the statement id
 * with its length, b and a byte 1. It then writes one value per bound column, each encoded with
 * that column's type from PreparedStatement.Columns.
 */
using fensato;

namespace fensato {
    internal sealed class ExecuteRequest : EJf {
        private readonly PreparedStatement statement;
        private readonly OWK parameters;
        public ExecuteRequest(byte version, short stream, short consistency, PreparedStatement statement, OWK parameters) : base(version, stream, consistency) {
            this.statement = statement;
            this.parameters = parameters;
        }
        public override void yy(EJO output) {
            EIJ.V(output, h, 0, l, 10);
            output.yE(statement.Id.Length);
            output.yl(statement.Id);
            output.yE(b);
            output.yt(1);
            output.yE(statement.Columns.Length);
            // Values are matched to columns by position, so parameters must hold at least as many
            // entries as Columns; the count written comes from Columns.
            for (int index = 0; index < statement.Columns.Length; index++) {
                EIQ column = statement.Columns[index];
                OWP parameter = parameters.j(index);
                object value = parameter.Q();
                EIJ.r(output, column.Q(), value);
            }
        }
    }
}
