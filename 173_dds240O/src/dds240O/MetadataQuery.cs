/*
 * Holds an LzX and its gOC parameters until Execute passes them to the connection through XO and
 * pc, keeping the command and reader it gets back. Close calls Oy on the reader and then DK on the
 * command. It skips any that is null and ignores exceptions from both.
 */
namespace dds240O {
    internal class MetadataQuery {
        private readonly LzX query;
        private readonly gOC parameters;
        private me command;
        private Xy reader;
        public MetadataQuery(LzX query, gOC parameters) {
            this.query = query;
            this.parameters = parameters;
        }
        public Xy Execute(jz connection) {
            command = connection.XO(new gOR(query, 1));
            reader = connection.pc(command, parameters, 0);
            return reader;
        }
        public void Close() {
            if (reader != null) {
                try {
                    reader.Oy();
                } catch (System.Exception) {
                }
            }
            if (command != null) {
                try {
                    command.DK();
                } catch (System.Exception) {
                }
            }
        }
    }
}
