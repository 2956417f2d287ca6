/*
 * Writes a session-end record that starts with "F" and a reason code string: 0 becomes "00", and
 * other codes come from CodeLookup.YWh. Version 3 adds a text from CodeLookup.O, its three-digit
 * byte length and the ConfigurableBase.CarriageReturnBytes trailer. Version 0 writes only the
 * letter and code, and every other version adds just the trailer.
 */
using System.Net.Sockets;

namespace ConnectionProperties {
    internal sealed class ReasonRecord {
        private int reasonCode;
        private string reasonText;
        public ReasonRecord() {
            Reset();
        }

        public void Reset() {
            this.reasonCode = 0;
            reasonText = "";
        }

        public void SetReasonCode(int j) {
            this.reasonCode = j;
        }

        public void SetReasonText(string r) {
            reasonText = r;
        }

        public void WriteRecord(PacketBuffer o, int j) {
            string r = (this.reasonCode == 0 ? "00" : CodeLookup.YWh(this.reasonCode));
            if (j == 3) {
                // Code 0 gives an empty text, so version 3 then writes the length "000" with no
                // text bytes.
                string s = (this.reasonCode == 0 ? "" : CodeLookup.O(this.reasonCode, reasonText));
                byte[] f = StringUtil.nU(s);
                o.WriteString("F");
                o.WriteString(r);
                o.WritePaddedNumber(f.Length, 3, "ESID reson");
                o.WriteRaw(f);
                o.WriteRaw(ConfigurableBase.CarriageReturnBytes);
            } else if (j == 0) {
                o.WriteString("F");
                o.WriteString(r);
            } else {
                o.WriteString("F");
                o.WriteString(r);
                o.WriteRaw(ConfigurableBase.CarriageReturnBytes);
            }
        }
    }
}
