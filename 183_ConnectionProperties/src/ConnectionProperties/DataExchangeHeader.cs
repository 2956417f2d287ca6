/*
 * Holds the settings of one session-start exchange record and converts them to and from a
 * fixed-width text layout that begins with the command letter X. Reset supplies defaults. The
 * getters and setters translate the one-letter send/receive flag and the protocol level to and
 * from small integer codes. ParseRecord reads a received record starting at a given offset, and
 * WriteRecord emits the same layout into a PacketBuffer. ParseRecord calls Reset first, so a field
 * it skips keeps its default rather than a value from an earlier record.
 */
using System;

namespace ConnectionProperties {
    internal sealed class DataExchangeHeader {
        private string remoteSsid;
        private string remotePassword;
        private string userData;
        private string compressionFlag;
        private string restartFlag;
        private string specialLogicFlag;
        private string sendReceive;
        private string signedFlag;
        private int protocolLevel;
        private int bufferSize;
        private int credit;
        /// <summary>
        /// Bytes written after the last field; ParseRecord takes one byte from offset s + 60, and
        /// Reset restores ConfigurableBase.CarriageReturnBytes.
        /// </summary>
        private byte[] trailer;

        public DataExchangeHeader() {
            Reset();
        }
        
        /// <summary>
        /// Called by the constructor and at the start of ParseRecord; these defaults give security
        /// level code 0 and send/receive code 0.
        /// </summary>
        public void Reset() {            
            this.remoteSsid = "";
            remotePassword = "";
            userData = "";
            compressionFlag = "Y";
            restartFlag = "N";
            specialLogicFlag = "N";
            sendReceive = "B";
            signedFlag = "N";
            protocolLevel = 1;
            bufferSize = 2048;
            credit = 99;
            this.trailer = ConfigurableBase.CarriageReturnBytes;
        }

        public string GetRemoteSsid() {
            string s = this.remoteSsid;
            return s;
        }

        public string GetRemotePassword() {
            string s = remotePassword;
            return s;
        }

        public string GetCompressionFlag() {
            string s = compressionFlag;
            return s;
        }
        /// <summary>
        /// The one-letter flag maps to a code: B gives 0, S gives 1, R gives 2, and anything
        /// StringUtil.DP does not match against these falls back to 0, the same code as B.
        /// </summary>
        public int GetSendReceiveCode() {
            int i;
            if (StringUtil.DP(sendReceive, "B")) {
                i = 0;
            } else if (StringUtil.DP(sendReceive, "S")) {
                i = 1;
            } else if (StringUtil.DP(sendReceive, "R")) {
                i = 2;
            } else {
                i = 0;
            }
            return i;
        }

        public int GetBufferSize() {
            int d = bufferSize;
            return d;
        }

        public int GetCredit() {
            int d = credit;
            return d;
        }

        /// <summary>
        /// Protocol levels 1, 2, 4 and 5 map to codes 0 to 3; level 3 and any other level also give
        /// 3, so different levels can share a code.
        /// </summary>
        public int GetSecurityLevelCode() {

            int i;
            switch (protocolLevel) {
                case 1:
                    i = 0;
                    break;
                case 2:
                    i = 1;
                    break;
                case 4:
                    i = 2;
                    break;
                case 5:
                    i = 3;
                    break;

                default:
                    i = 3;
                    break;
            }
            return i;
        }

        public bool IsSigned() {
            bool s = IsYes(signedFlag);
            return s;
        }

        public void SetRemoteSsid(string s) {
            this.remoteSsid = s;
        }

        public void SetRemotePassword(string s) {
            remotePassword = s;
        }

        public void SetCompressionFlag(string s) {
            compressionFlag = s;
        }

        /// <summary>
        /// Inverse of GetSendReceiveCode; any code other than 1 or 2 stores "B", so setting 7 reads
        /// back as 0.
        /// </summary>
        public void SetSendReceiveCode(int i) {
            if (i == 0) {
                sendReceive = "B";
            } else if (i == 2) {
                sendReceive = "R";
            } else if (i == 1) {
                sendReceive = "S";
            } else {
                sendReceive = "B";
            }
        }

        public void SetBufferSize(int d) {
            bufferSize = d;
        }

        public void SetCredit(int d) {
            credit = d;
        }

        /// <summary>
        /// Inverse of GetSecurityLevelCode: codes 0 to 3 store levels 1, 2, 4 and 5, and any other
        /// code stores 5, which leaves IsSecureSession depending only on the signed flag.
        /// </summary>
        public void SetSecurityLevelCode(int i) {
            switch (i) {
                case 0:
                    protocolLevel = 1;
                    break;
                case 1:
                    protocolLevel = 2;
                    break;
                case 2:
                    protocolLevel = 4;
                    break;
                case 3:
                    protocolLevel = 5;
                    break;
                default:
                    protocolLevel = 5;
                    break;
            }
        }

        public void SetSigned(bool l) {
            signedFlag = this.ToFlag(l);
        }

        private bool IsYes(string s) {
            bool l = StringUtil.DP(s, "Y");
            return l;
        }

        private string ToFlag(bool b) {
            string s = b ? "Y" : "N";
            return s;
        }

        /// <summary>
        /// True only at level 5 or higher with the signed flag matching "Y"; WriteRecord writes
        /// this result as the signed field.
        /// </summary>
        public bool IsSecureSession() {
            bool b = protocolLevel >= 5 && IsYes(signedFlag);
            return b;
        }
        
        /// <summary>
        /// Reads the record whose first byte sits at offset s; that byte, the command letter in
        /// WriteRecord's layout, is skipped. Each StringUtil.wM call takes an offset and a count
        /// that match WriteRecord's widths, e.g. the SSID at s + 2 for 25 and the password at s +
        /// 27 for 8. Int32.Parse throws a FormatException when the level, buffer size or credit
        /// field is not numeric.
        /// </summary>
        public void ParseRecord(byte[] p, int s) {
            Reset();
            protocolLevel = Int32.Parse(StringUtil.wM(p, s + 1, 1));
            this.remoteSsid = StringUtil.wM(p, s + 2, 25).Trim();
            remotePassword = StringUtil.wM(p, s + 27, 8).Trim();
            bufferSize = Int32.Parse(StringUtil.wM(p, s + 35, 5));
            sendReceive = StringUtil.wM(p, s + 40, 1).Trim();
            restartFlag = StringUtil.wM(p, s + 41, 1).Trim();
            compressionFlag = StringUtil.wM(p, s + 42, 1).Trim();
            specialLogicFlag = StringUtil.wM(p, s + 43, 1).Trim();
            credit = Int32.Parse(StringUtil.wM(p, s + 44, 3));
            // The signed flag is read only at level 5 or above; below that the Reset default "N"
            // stays. Offsets s + 48 to s + 51 are not read.
            if (protocolLevel >= 5) {
                signedFlag = StringUtil.wM(p, s + 47, 1).Trim();
            }
            userData = StringUtil.wM(p, s + 52, 8).Trim();
            this.trailer = StringUtil.w(p, s + 60, 1);
        }
        
        /// <summary>
        /// The widths 1 + 1 + 25 + 8 + 5 + 1 + 1 + 1 + 1 + 3 + 5 + 8 add up to 60, so the trailer
        /// lands at offset 60, where ParseRecord reads it. WritePaddedString and WritePaddedNumber
        /// throw a PgpException when a value exceeds its width.
        /// </summary>
        public void WriteRecord(PacketBuffer o) {
            o.WriteString("X");
            // The level is written without padding, so the offsets above hold only while it is a
            // single digit.
            o.WriteString(Convert.ToString(protocolLevel));
            o.WritePaddedString(this.remoteSsid, 25, "Remote SSID code");
            o.WritePaddedString(remotePassword, 8, "Remote Password");
            o.WritePaddedNumber(bufferSize, 5, "Data Exchange Buffer Size");
            o.WritePaddedString(sendReceive, 1, "Send/Receive Capabilities");
            // These three flags are written as they are, so each must be exactly one character to
            // keep the later fields at their offsets.
            o.WriteString(restartFlag);
            o.WriteString(compressionFlag);
            o.WriteString(specialLogicFlag);
            o.WritePaddedNumber(credit, 3, "Credit");
            // At level 5 or above the first of the five bytes after the credit carries the signed
            // flag and four stay blank; below level 5 all five are blank.
            if (protocolLevel >= 5) {
                o.WriteString(IsSecureSession() ? "Y" : "N");
                o.WritePaddedString("", 4, "Reserved");
            } else {
                o.WritePaddedString("", 5, "Reserved");
            }
            o.WritePaddedString(userData, 8, "User Data");
            o.WriteRaw(this.trailer);
        }

        /// <summary>
        /// True for "B" or "R" and false for "S" or any other value, as matched by StringUtil.DP.
        /// </summary>
        public bool HasSendOrReceive() {
            bool b = StringUtil.DP(sendReceive, "B") || StringUtil.DP(sendReceive, "R");
            return b;
        }
    }
}
