/*
 * Holds, in readonly fields, one schema change decoded by EventResponse.ReadSchemaChange: the
 * change kind, target and keyspace, whichever of table, type, function or aggregate name the
 * target calls for, and argument types for functions and aggregates.
 */
using fensato;

namespace fensato {
    internal class SchemaChangeEvent {
        private readonly ETU changeType;
        private readonly string keyspace;
        private readonly string table;
        private readonly string typeName;
        private readonly string target;
        private readonly string functionName;
        private readonly string aggregateName;
        private readonly VJI<string> argumentTypes;
        /// <summary>
        /// Parameter order differs from the field order: target follows table, and aggregateName
        /// precedes functionName, as ReadSchemaChange passes them.
        /// </summary>
        public SchemaChangeEvent(ETU changeType, string keyspace, string table, string target, string typeName, string aggregateName, string functionName, VJI<string> argumentTypes) {
            this.changeType = changeType;
            this.keyspace = keyspace;
            this.table = table;
            this.typeName = typeName;
            this.aggregateName = aggregateName;
            this.functionName = functionName;
            this.argumentTypes = argumentTypes;
            this.target = target;
        }
    }
}
