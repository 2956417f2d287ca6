/*
 * Serialises a request listing three event names, status, topology and schema changes, as a string
 * list after the header, with 1 passed as the base's third argument. EventResponse accepts only
 * the schema-change kind.
 */
using fensato;

namespace fensato {
    internal class RegisterRequest : EJf {
        private VJI<string> eventTypes;
        public RegisterRequest(byte version, short stream) : base(version, stream, 1) {
            eventTypes = new VJI<string>();
            eventTypes.Add("STATUS_CHANGE");
            eventTypes.Add("TOPOLOGY_CHANGE");
            eventTypes.Add("SCHEMA_CHANGE");
        }
        public override void yy(EJO output) {
            EIJ.V(output, h, 0, l, 11);
            EIJ.U(output, eventTypes);
        }
    }
}
