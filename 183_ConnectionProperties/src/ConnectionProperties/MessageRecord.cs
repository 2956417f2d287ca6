/*
 * Holds a response to a transferred file: the file's name, date, time and parties, an optional
 * reason code, reason text and creator, and two byte blocks, fileData and descriptionData. It is
 * filled from a FileHeader by CopyFromFileHeader or from a received record by ParseRecord or
 * ParseAlternateRecord. WriteRecord then writes it as an "E" record, or WriteReasonRecord writes
 * it as an "N" record with the reason fields. In version 3 both writers append the two blocks with
 * two-byte lengths, either as stored or, when a certificate is given, with descriptionData
 * replaced by CertificateSigner output over BuildHeaderBytes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ConnectionProperties {
    internal sealed class MessageRecord {
        private string virtualFileName;
        private string fileDate;
        private string fileTime;
        private string userData;
        private string destination;
        private string originator;
        private byte[] fileData;
        private byte[] descriptionData;
        private string creator;
        private string reasonText;
        private int reasonCode;
        private bool creatorIncluded;

        public MessageRecord() {
            Reset();
        }
        /// <summary>
        /// creatorIncluded starts true, so BuildHeaderBytes adds the creator whenever reasonCode is
        /// non-zero unless SetCreatorIncluded(false) is called.
        /// </summary>
        private void Reset() {
            virtualFileName = "";
            fileDate = "";
            fileTime = "";
            userData = "";
            destination = "";
            originator = "";
            fileData = new byte[0];
            descriptionData = new byte[0];
            creator = "";
            reasonText = "";
            reasonCode = 0;
            creatorIncluded = true;
        }
        public string GetVirtualFileName() {
            string s = virtualFileName;
            return s;
        }
        /// <summary>
        /// Delegates to FileHeader.FormatDateTime, so a 6 + 6 date and time is widened the same way
        /// and bad values throw PgpException 680.
        /// </summary>
        public string GetFormattedDate(string p) {
            string p1 = FileHeader.FormatDateTime(fileDate, fileTime, p);
            return p1;
        }

        public string GetDestination() {
            string s = destination;
            return s;
        }

        public string GetOriginator() {
            string s = originator;
            return s;
        }

        public byte[] GetFileData() {
            byte[] s = fileData;
            return s;
        }

        public string GetFileDataString() {
            string s;
            if (fileData.Length == 0) {
                s = "";
            } else {
                s = StringUtil.U(fileData);
            }
            return s;
        }

        public byte[] GetDescriptionData() {
            byte[] s = descriptionData;
            return s;
        }

        public string GetDescriptionString() {
            string s;
            if (descriptionData.Length == 0) {
                s = "";
            } else {
                s = StringUtil.U(descriptionData);
            }
            return s;
        }

        public string GetCreator() {
            string s = creator;
            return s;
        }

        public string GetReasonText() {
            string s = reasonText;
            return s;
        }

        public int GetReasonCode() {
            int s = reasonCode;
            return s;
        }

        public bool IsCreatorIncluded() {
            bool s = creatorIncluded;
            return s;
        }
        /// <summary>
        /// Replaces the text only when it is null or empty, so a reason set earlier wins.
        /// </summary>
        public void SetReasonTextIfEmpty(string b) {
            if ((reasonText == null) || (reasonText.Length == 0)) {
                reasonText = b;
            }
        }

        public void SetReasonText(string s) {
            reasonText = s;
        }

        /// <summary>
        /// Zero counts as unset here, so a non-zero code set earlier is kept.
        /// </summary>
        public void SetReasonCodeIfEmpty(int i) {
            if (reasonCode == 0) {
                reasonCode = i;
            }
        }

        public void SetReasonCode(int i) {
            reasonCode = i;
        }

        public void SetCreatorIncluded(bool b) {
            creatorIncluded = b;
        }

        /// <summary>
        /// Builds the bytes handed to the signer in WriteRecord and WriteReasonRecord, in a
        /// PacketBuffer made without the four reserved header bytes. Date and time widths follow
        /// version s as in the written record, the creator is added only for a non-zero reason code
        /// with creatorIncluded set, and fileData ends the block; user data and reserved fields are
        /// left out.
        /// </summary>
        public byte[] BuildHeaderBytes(int s) {
            PacketBuffer o = new PacketBuffer(false);
            o.WritePaddedString(this.virtualFileName, 26, "Virtual File Name");
            if (s >= 2) {
                o.WritePaddedString(this.fileDate, 8, "Virtual File Date");
                o.WritePaddedString(this.fileTime, 10, "Virtual File Time");
            } else {
                o.WritePaddedString(this.fileDate, 6, "Virtual File Date");
                o.WritePaddedString(this.fileTime, 6, "Virtual File Time");
            }
            o.WritePaddedString(this.destination, 25, "Destination");
            o.WritePaddedString(this.originator, 25, "Originator");
            if (reasonCode != 0) {
                if (creatorIncluded) {
                    o.WritePaddedString(this.creator, 25, "Creator");
                }
            }
            o.WriteRaw(this.fileData);
            byte[] b = o.ToArray();
            return b;
        }

        /// <summary>
        /// Reads an "E" layout whose first byte is at i; the fields up to the originator use the
        /// same offsets as FileHeader.ParseRecord. In version 3 the trailing blocks are read only
        /// when the byte at i + 107 is non-zero. They hold a two-byte big-endian length at i + 106
        /// and the fileData bytes, then a second two-byte length and the descriptionData bytes. For
        /// example bytes 0x00 0x14 give 20 data bytes from i + 108, and the next length sits at i +
        /// 128.
        /// </summary>
        public void ParseRecord(byte[] s, int i, int version) {
            Reset();
            this.virtualFileName = StringUtil.wM(s, i + 1, 26).Trim();
            if (version < 2) {
                this.fileDate = StringUtil.wM(s, i + 36, 6);
                this.fileTime = StringUtil.wM(s, i + 42, 6);
            } else {
                this.fileDate = StringUtil.wM(s, i + 30, 8);
                this.fileTime = StringUtil.wM(s, i + 38, 10);
            }
            this.userData = StringUtil.wM(s, i + 48, 8).Trim();
            this.destination = StringUtil.wM(s, i + 56, 25).Trim();
            this.originator = StringUtil.wM(s, i + 81, 25).Trim();
            if ((version == 3) && (s[i + 107] != 0)) {
                int d = PacketBuffer.CombineBytes(s[i + 106], s[i + 107]);
                // Checks for the data plus the two bytes of the next length before either is read.
                CheckRecordLength(s, i + 108, d + 2);
                this.fileData = StringUtil.w(s, i + 108, d);
                int t = i + 108 + d;
                int d1 = PacketBuffer.CombineBytes(s[t], s[t + 1]);
                CheckRecordLength(s, t + 2, d1);
                this.descriptionData = StringUtil.w(s, t + 2, d1);
            }
        }

        /// <summary>
        /// Reads the "N" layout that WriteReasonRecord writes for version 2 and above, at the same
        /// offsets for every version. "N" and the 26-character name reach 27, 6 reserved bytes
        /// reach 33, then come date 8, time 10, and destination, originator and creator at 25 each.
        /// The reason code takes 2 at 126, the text length 3 at 128, and the text starts at 131.
        /// The optional version-3 blocks follow the text and are read as in ParseRecord.
        /// </summary>
        public void ParseAlternateRecord(byte[] s, int i, int version) {
            Reset();
            this.virtualFileName = StringUtil.wM(s, i + 1, 26).Trim();
            this.fileDate = StringUtil.wM(s, i + 33, 8);
            this.fileTime = StringUtil.wM(s, i + 41, 10);
            this.destination = StringUtil.wM(s, i + 51, 25).Trim();
            this.originator = StringUtil.wM(s, i + 76, 25).Trim();
            this.creator = StringUtil.wM(s, i + 101, 25).Trim();
            reasonCode = Int32.Parse(StringUtil.wM(s, i + 126, 2));
            int o = Int32.Parse(StringUtil.wM(s, i + 128, 3));
            CheckRecordLength(s, i + 131, o);
            this.reasonText = StringUtil.wM(s, i + 131, o);
            // The blocks are read only when the second byte of the first length, at i + 131 + o +
            // 1, is non-zero.
            if ((version == 3) && (s[i + 131 + o + 1] != 0)) {
                int t = i + 131 + o;
                int d = PacketBuffer.CombineBytes(s[t], s[t + 1]);
                CheckRecordLength(s, t + 2, d + 2);
                this.fileData = StringUtil.w(s, t + 2, d);
                t = t + 2 + d;
                int d1 = PacketBuffer.CombineBytes(s[t], s[t + 1]);
                CheckRecordLength(s, t + 2, d1);
                this.descriptionData = StringUtil.w(s, t + 2, d1);
            }
        }

        /// <summary>
        /// Same bounds rule as in FileHeader: offset &gt; s.Length - length avoids int overflow,
        /// and negative values throw.
        /// </summary>
        private static void CheckRecordLength(byte[] s, int offset, int length) {
            if ((offset < 0) || (length < 0) || (offset > s.Length - length)) {
                throw new PgpException(0, "Packet too short.");
            }
        }

        /// <summary>
        /// Destination and originator are swapped, so the record goes from the file's destination
        /// back to its originator. fileData is the same array the header holds, not a copy, because
        /// both getters return the field itself.
        /// </summary>
        public void CopyFromFileHeader(FileHeader e) {
            this.virtualFileName = e.GetVirtualFileName();
            this.fileDate = e.GetFileDate();
            this.fileTime = e.GetFileTime();
            this.userData = e.GetUserData();
            this.destination = e.GetOriginator();
            this.originator = e.GetDestination();
            this.fileData = e.GetFileData();
        }

        /// <summary>
        /// Writes the "E" record; the widths up to the user data match FileHeader.WriteRecord, and
        /// the user data field is always written blank here. In version 3, sn writes the stored
        /// blocks as they are, and a non-null certificate p signs BuildHeaderBytes(j) and stores
        /// the signer output in descriptionData. Otherwise four zero bytes give two zero lengths.
        /// The no-certificate path and every version other than 3 leave both blocks empty
        /// afterwards.
        /// </summary>
        public void WriteRecord(PacketBuffer o, int j, Certificate p, object stm, bool sn) {
            o.WriteString("E");
            o.WritePaddedString(this.virtualFileName, 26, "Virtual File Name");
            if (j >= 2) {
                o.WritePaddedString("", 3, "Reserved");
                o.WritePaddedString(this.fileDate, 8, "Virtual File Date");
                o.WritePaddedString(this.fileTime, 10, "Virtual File Time");
            } else {
                o.WritePaddedString("", 9, "Reserved");
                o.WritePaddedString(this.fileDate, 6, "Virtual File Date");
                o.WritePaddedString(this.fileTime, 6, "Virtual File Time");
            }
            o.WritePaddedString("", 8, "User Data");
            o.WritePaddedString(this.destination, 25, "Destination");
            o.WritePaddedString(this.originator, 25, "Originator");
            if (j == 3) {
                if (sn) {
                    byte[] s = this.fileData;
                    byte[] b = this.descriptionData;
                    // Each length goes out as two big-endian bytes, e.g. 300 as 0x01 0x2C, so only
                    // the low 16 bits of a length are kept.
                    o.WriteByteInt((s.Length >> 8) & 0xFF);
                    o.WriteByteInt(s.Length & 0xFF);
                    o.WriteRaw(s);
                    o.WriteByteInt((b.Length >> 8) & 0xFF);
                    o.WriteByteInt(b.Length & 0xFF);
                    o.WriteRaw(b);
                } else if (p != null) {
                    byte[] s = this.fileData;
                    // The signer is configured and given the certificate and BuildHeaderBytes(j)
                    // before Qj() supplies the bytes written as the second block.
                    CertificateSigner b = new CertificateSigner(null, stm);
                    b.hE(false);
                    b.XX("IncludeHeaders=false");
                    b.XX("IncludeInternalHeaders=false");
                    b.b(p);
                    b.Pc(this.BuildHeaderBytes(j));
                    b.v(false);
                    b.x();
                    byte[] u = b.Qj();
                    o.WriteByteInt((s.Length >> 8) & 0xFF);
                    o.WriteByteInt(s.Length & 0xFF);
                    o.WriteRaw(s);
                    o.WriteByteInt((u.Length >> 8) & 0xFF);
                    o.WriteByteInt(u.Length & 0xFF);
                    o.WriteRaw(u);
                    this.descriptionData = u;
                } else {
                    o.WriteRaw(new byte[4]);
                    this.fileData = new byte[0];
                    this.descriptionData = new byte[0];
                }
            } else {
                this.fileData = new byte[0];
                this.descriptionData = new byte[0];
            }
        }

        /// <summary>
        /// Writes the "N" record. creator falls back to originator, and a null reasonText to empty,
        /// before anything is written, so the record and the signed BuildHeaderBytes input carry
        /// the same creator. ParseAlternateRecord's fixed offsets match only the layout written
        /// here for version 2 and above, which has 6 reserved bytes rather than 9.
        /// </summary>
        public void WriteReasonRecord(PacketBuffer o, int j, Certificate p, object stm, bool sn) {
            if (this.creator.Length == 0) {
                this.creator = this.originator;
            }
            if (this.reasonText == null) {
                this.reasonText = "";
            }
            byte[] f = StringUtil.nU(this.reasonText);
            o.WriteString("N");
            o.WritePaddedString(this.virtualFileName, 26, "Virtual File Name");
            if (j >= 2) {
                o.WritePaddedString("", 6, "Reserved");
                o.WritePaddedString(this.fileDate, 8, "Virtual File Date");
                o.WritePaddedString(this.fileTime, 10, "Virtual File Time");
            } else {
                o.WritePaddedString("", 9, "Reserved");
                o.WritePaddedString(this.fileDate, 6, "Virtual File Date");
                o.WritePaddedString(this.fileTime, 6, "Virtual File Time");
            }
            o.WritePaddedString(this.destination, 25, "Destination");
            o.WritePaddedString(this.originator, 25, "Originator");
            o.WritePaddedString(this.creator, 25, "Creator");
            o.WritePaddedNumber(this.reasonCode, 2, "Reason code");
            // The length is the byte count of the encoded text; more than 999 bytes makes
            // WritePaddedNumber throw.
            o.WritePaddedNumber(f.Length, 3, "Reason text length");
            o.WriteRaw(f);
            // Same version-3 tail as WriteRecord, placed after the reason text.
            if (j == 3) {
                if (sn) {
                    byte[] s = this.fileData;
                    byte[] b = this.descriptionData;
                    o.WriteByteInt((s.Length >> 8) & 0xFF);
                    o.WriteByteInt(s.Length & 0xFF);
                    o.WriteRaw(s);
                    o.WriteByteInt((b.Length >> 8) & 0xFF);
                    o.WriteByteInt(b.Length & 0xFF);
                    o.WriteRaw(b);
                } else if (p != null) {
                    byte[] s = this.fileData;
                    CertificateSigner b = new CertificateSigner(null, stm);
                    b.hE(false);
                    b.XX("IncludeHeaders=false");
                    b.XX("IncludeInternalHeaders=false");
                    b.b(p);
                    b.Pc(this.BuildHeaderBytes(j));
                    b.v(false);
                    b.x();
                    byte[] u = b.Qj();
                    o.WriteByteInt((s.Length >> 8) & 0xFF);
                    o.WriteByteInt(s.Length & 0xFF);
                    o.WriteRaw(s);
                    o.WriteByteInt((u.Length >> 8) & 0xFF);
                    o.WriteByteInt(u.Length & 0xFF);
                    o.WriteRaw(u);
                    this.descriptionData = u;
                } else {
                    o.WriteRaw(new byte[4]);
                    this.fileData = new byte[0];
                    this.descriptionData = new byte[0];
                }
            } else {
                this.fileData = new byte[0];
                this.descriptionData = new byte[0];
            }
        }
    }
}
