/*
 * Turns a JSON text input into query bytes. Both methods accept only a gDI source, parse its text
 * with gwB.X and hand the parsed result to a ggC converter. oN reads the text from v(), puts the
 * converted query under "$query", and adds bph.F unless VD.vQ reports it. od reads the text from
 * A() and returns the converter's own oS result. Any other source type, or a parse failure, yields
 * the shared gwI.bpg value instead.
 */
namespace mivavik170B {
    using System;
    using System.Runtime.CompilerServices;

    internal sealed class ggR : gwI {
        private gDM source;

        private readonly gHR log;

        protected internal ggR(EvdeFen.Sql.IDataConnection conn, gHI props, gHR messages, gDM input) : base(conn, props) {
            log = messages;
            source = input;
        }

        protected internal override byte[] oN() {
            byte[] numArray;
            if (!(source is gDI)) {
                return gwI.bpg;
            }
            gDI jsonInput = (gDI)source;
            gwB query = null;
            try {
                query = gwB.X(jsonInput.v());
            }
            catch (Exception exception) {
                if (log != null) {
                    log.fB(gHo.C("Unable to parse the json input, {0}, {1}.", new object[] { jsonInput.v(), VD.lk(exception) }), 0);
                }
            }
            if (query == null) {
                numArray = gwI.bpg;
            }
            else {
                gwu writer = new gwu(null);
                writer.n();
                writer.n("$query", 3);
                ggC converter = new ggC(writer);
                converter.oz(query);
                writer.T();
                if (!VD.vQ(this.bph.F)) {
                    gwI.q(writer, this.bph.F);
                }
                writer.C();
                numArray = writer.D();
            }
            return numArray;
        }

        protected internal override byte[] od() {
            byte[] array;
            if (!(source is gDI)) {
                return gwI.bpg;
            }
            gDI jsonInput = (gDI)source;
            gwB query = null;
            try {
                query = gwB.X(jsonInput.A());
            }
            catch (Exception exception) {
                if (log != null) {
                    log.fB(gHo.C("Unable to parse the json input, {0}, {1}.", new object[] { jsonInput.A(), VD.lk(exception) }), 0);
                }
            }
            if (query == null) {
                array = gwI.bpg;
            }
            else {
                // Unlike oN, this converter is built without a writer, and its result comes from
                // oS cast to a byte array.
                ggC converter = new ggC();
                converter.oz(query);
                array = (byte[])converter.oS();
            }
            return array;
        }
    }
}
