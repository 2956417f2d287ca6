/*
 * Decodes an event frame body. The constructor reads the event name and accepts only schema
 * changes, whose body ReadSchemaChange parses into a SchemaChangeEvent. The layout read depends on
 * the header version. The two Parse methods map names to enum values.
 */
using fensato;

namespace fensato {
    internal class EventResponse : EJd {
        private EJW reader;
        private SchemaChangeEvent schemaChange;
        private ETJ eventType = ETJ.Unknown;
        private ETU changeType = ETU.Unknown;
        /// <summary>
        /// Reading starts at the event name; any other kind aborts construction with an exception,
        /// so only schema-change responses are ever built.
        /// </summary>
        public EventResponse(FrameHeader header, EJW input) : base(header) {
            reader = input;
            string name = EIJ.r(reader);
            eventType = ParseEventType(name);
            if (eventType != ETJ.SchemaChange) {
                throw EUU.h("EventResponse", "Unsupported event: {0}.", new object[] { name });
            }
            schemaChange = ReadSchemaChange(header, input);
        }
        /// <summary>
        /// Fields the body does not carry stay empty strings and argumentTypes stays null, so a
        /// keyspace change sets only keyspace and target.
        /// </summary>
        public static SchemaChangeEvent ReadSchemaChange(FrameHeader header, EJW input) {
            string keyspace = "";
            string table = "";
            string typeName = "";
            string target = "";
            string functionName = "";
            string aggregateName = "";
            VJI<string> argumentTypes = null;
            ETU change = ParseChangeType(EIJ.r(input));
            // Before version 3 the body is just keyspace and table, and target is left empty.
            if (header.GetVersion() < 3) {
                keyspace = EIJ.r(input);
                table = EIJ.r(input);
            } else {
                target = EIJ.r(input);
                keyspace = EIJ.r(input);
                if (PP.xc("TABLE", target)) {
                    table = EIJ.r(input);
                } else if (PP.xc("TYPE", target)) {
                    typeName = EIJ.r(input);
                } else if (!PP.xc("KEYSPACE", target)) {
                    if (PP.xc("FUNCTION", target)) {
                        functionName = EIJ.r(input);
                        argumentTypes = EIJ.S(input);
                    } else if (PP.xc("AGGREGATE", target)) {
                        aggregateName = EIJ.r(input);
                        argumentTypes = EIJ.S(input);
                    } else {
                        throw EUU.h("EventResponse", "Unknown event target: {0}.", new object[] { target });
                    }
                }
            }
            return new SchemaChangeEvent(change, keyspace, table, target, typeName, aggregateName, functionName, argumentTypes);
        }
        /// <summary>
        /// A name matching none of the three gives ETJ.Unknown rather than an error; the
        /// constructor then rejects it.
        /// </summary>
        public static ETJ ParseEventType(string name) {
            if (EEK.S(name, "TOPOLOGY_CHANGE")) {
                return ETJ.TopologyChange;
            }
            if (EEK.S(name, "STATUS_CHANGE")) {
                return ETJ.StatusChange;
            }
            if (EEK.S(name, "SCHEMA_CHANGE")) {
                return ETJ.SchemaChange;
            }
            return ETJ.Unknown;
        }
        /// <summary>
        /// Unrecognised change names map to ETU.Unknown and are stored as such.
        /// </summary>
        public static ETU ParseChangeType(string name) {
            if (EEK.S(name, "UPDATED")) {
                return ETU.Updated;
            }
            if (EEK.S(name, "DROPPED")) {
                return ETU.Dropped;
            }
            if (EEK.S(name, "CREATED")) {
                return ETU.Created;
            }
            return ETU.Unknown;
        }
    }
}
