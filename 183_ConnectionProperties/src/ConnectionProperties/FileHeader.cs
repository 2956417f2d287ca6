/*
 * Holds the fields of a file-start record (command letter H) and reads and writes them in a
 * fixed-width layout that depends on a protocol version. Versions below 2 use a 6 + 6 date and
 * time, 2 and above use 8 + 10, and version 3 adds sizes, security settings and a length-prefixed
 * description. Besides the record codec, the class expands placeholders in template strings with
 * ExpandTemplate and formats the stored date and time. It also computes a value over content:
 * InitCrypto must run first, UpdateCrypto is fed each chunk, and FinishCrypto stores the result in
 * fileData. A static lock and timestamp are shared by all instances so that %CurrentTime%
 * expansions differ.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace ConnectionProperties {
    internal sealed class FileHeader {
        private string virtualFileName;
        private string fileDate;
        private string fileTime;
        private string formattedDate;
        private string defaultDateFormat;
        private string userData;
        private string originator;
        private string destination;
        private string fileFormat;
        private string virtualFileDescription;
        private byte[] fileData;
        private string signedEerpFlag;
        private int maxRecordSize;
        private int fileSizeBlocks;
        private int originalFileSize;
        private int restartPosition;
        private int securityLevel;
        private int cipherSuite;
        private int compressionAlgorithm;
        private int envelopingFormat;
        private DigestEngine digest;

        /// <summary>
        /// Shared across all instances: ExpandTemplate holds TimeLock while it compares a new
        /// timestamp with lastTimestamp, the last one it handed out.
        /// </summary>
        private static object TimeLock = new object();
        private static string lastTimestamp = "";

        public FileHeader() {
            Reset();
        }

        /// <summary>
        /// Restores the string fields, fileData and cipherSuite and clears digest, so InitCrypto
        /// must be called again before UpdateCrypto; the other numeric fields and
        /// virtualFileDescription are not touched here.
        /// </summary>
        public void Reset() {
            virtualFileName = "";
            fileDate = "";
            fileTime = "";
            formattedDate = "";
            defaultDateFormat = "MM/dd/yyyy HH:mm:ss";
            userData = "";
            originator = "";
            destination = "";
            fileFormat = "U";
            fileData = new byte[0];
            digest = null;
            signedEerpFlag = "";
            cipherSuite = 0;
        }

        public string GetVirtualFileName() {
            string c = virtualFileName;
            return c;
        }

        public string GetFileDate() {
            string c = fileDate;
            return c;
        }

        public string GetFileTime() {
            string c = fileTime;
            return c;
        }

        public string GetUserData() {
            string c = userData;
            return c;
        }

        public string GetOriginator() {
            string c = originator;
            return c;
        }

        public string GetDestination() {
            string c = destination;
            return c;
        }

        public string GetVirtualFileDescription() {
            string c = virtualFileDescription;
            return c;
        }

        public string GetSignedEerpFlag() {
            string c = signedEerpFlag;
            return c;
        }

        public byte[] GetFileData() {
            byte[] l = fileData;
            return l;
        }

        /// <summary>
        /// An empty fileData returns an empty string without calling StringUtil.U.
        /// </summary>
        public string GetFileDataString() {
            string s;

            if (fileData.Length == 0) {
                s = "";
            } else {
                s = StringUtil.U(fileData);
            }

            return s;
        }

        /// <summary>
        /// U, T, F and V map to 0, 1, 2 and 3; any other letter, including one read by ParseRecord,
        /// gives 0.
        /// </summary>
        public int GetFileFormatCode() {
            int x;

            if (fileFormat.Equals("U")) {
                x = 0;
            } else if (fileFormat.Equals("T")) {
                x = 1;
            } else if (fileFormat.Equals("V")) {
                x = 3;
            } else if (fileFormat.Equals("F")) {
                x = 2;
            } else {
                x = 0;
            }
            return x;
        }

        public int GetMaxRecordSize() {
            int d = maxRecordSize;
            return d;
        }

        public int GetRestartPosition() {
            int d = restartPosition;
            return d;
        }

        public int GetSecurityLevel() {
            int d = securityLevel;
            return d;
        }

        public int GetCipherSuite() {
            int l = cipherSuite;
            return l;
        }

        /// <summary>
        /// Cipher suites come in pairs per digest name; 0 or any number outside 1 to 6 yields an
        /// empty name, which InitCrypto still passes to DigestEngine.
        /// </summary>
        public string GetHashAlgorithmName() {
            string s;

            if ((cipherSuite == 1) || (cipherSuite == 2)) {
                s = "sha1";
            } else if ((cipherSuite == 3) || (cipherSuite == 4)) {
                s = "sha256";
            } else if ((cipherSuite == 5) || (cipherSuite == 6)) {
                s = "sha512";
            } else {
                s = "";
            }
            return s;
        }

        public int GetCompressionAlgorithm() {
            int l = compressionAlgorithm;
            return l;
        }

        public void SetVirtualFileName(string o) {
            virtualFileName = o;
        }

        public void SetOriginator(string o) {
            originator = o;
        }

        public void SetDestination(string o) {
            destination = o;
        }

        public void SetVirtualFileDescription(string o) {
            virtualFileDescription = o;
        }

        public void SetSignedEerpFlag(string o) {
            signedEerpFlag = o;
        }

        /// <summary>
        /// Inverse of GetFileFormatCode; a code outside 0 to 3 matches no case and leaves
        /// fileFormat unchanged.
        /// </summary>
        public void SetFileFormatCode(int i) {
            switch (i) {
                case 0: {
                    fileFormat = "U";
                    break;
                }

                case 1: {
                    fileFormat = "T";
                    break;
                }

                case 2: {
                    fileFormat = "F";
                    break;
                }

                case 3: {
                    fileFormat = "V";
                    break;
                }
            }
        }

        public void SetMaxRecordSize(int o) {
            maxRecordSize = o;
        }

        public void SetFileSizeBlocks(int o) {
            fileSizeBlocks = o;
        }

        public void SetOriginalFileSize(int o) {
            originalFileSize = o;
        }

        public void SetRestartPosition(int o) {
            restartPosition = o;
        }

        public void SetSecurityLevel(int o) {
            securityLevel = o;
        }

        public void SetCipherSuite(int o) {
            cipherSuite = o;
        }

        public void SetCompressionAlgorithm(int o) {
            compressionAlgorithm = o;
        }

        public void SetEnvelopingFormat(int o) {
            envelopingFormat = o;
        }

        /// <summary>
        /// Reuses formattedDate when it is non-empty and format equals defaultDateFormat; any other
        /// format clears it first, so FormatDateTime runs again and its result is kept in
        /// formattedDate. A bad stored date throws PgpException 680 from FormatDateTime.
        /// </summary>
        public string FormatFileDate(string format) {
            string t;

            if (!format.Equals(defaultDateFormat)) {
                formattedDate = "";
            }
            if (formattedDate.Length == 0) {
                formattedDate = FormatDateTime(fileDate, fileTime, format);
            }
            t = formattedDate;
            return t;
        }

        /// <summary>
        /// Keeps letters and digits as Char.IsLetterOrDigit sees them, plus the listed punctuation
        /// and space, and drops every other character, such as '/', '\\', ':', '*', '?', '"',
        /// '&lt;', '&gt;' and '|'. For example "in/box:a.txt" becomes "inboxa.txt", and a name made
        /// only of dropped characters becomes empty.
        /// </summary>
        public string GetSafeVirtualFileName() {
            string v = "";
            int i = 0;
            while (i < virtualFileName.Length) {
                char c = virtualFileName[i];
                bool t = (c == '.') || (c == '_') || (c == '-') || (c == '%') || (c == '$') || (c == '#') || (c == '@') || (c == ',') || (c == ';') || (c == ' ') || (c == '!') || (c == '^') || (c == '&') || (c == '(') || (c == ')') || (c == '+') || (c == '=') || (c == '`') || (c == '~') || (c == '[') || (c == ']') || (c == '{') || (c == '}') || (c == '\'');
                if (t) {
                    v = v + c;
                } else if (Char.IsLetterOrDigit(c)) {
                    v = v + c;
                }
                i++;
            }
            string u = v;
            return u;
        }

        /// <summary>
        /// Replaces each placeholder case-insensitively, one ReplaceIgnoreCase call per name in
        /// this order, so a value substituted early is itself searched by the later replacements.
        /// "%VirtualFileDate%" needs the percent sign right after Date, so it never matches the
        /// "%VirtualFileDate:format%" form, which is handled last.
        /// </summary>
        public string ExpandTemplate(string p) {
            string i = ReplaceIgnoreCase(p, "%VirtualFileName%", this.GetSafeVirtualFileName());
            i = ReplaceIgnoreCase(i, "%VirtualFileDate%", fileDate + fileTime);
            i = ReplaceIgnoreCase(i, "%Originator%", originator);
            i = ReplaceIgnoreCase(i, "%Destination%", destination);
            i = ReplaceIgnoreCase(i, "%UserData%", userData);
            // The timestamp is fetched only when the placeholder is present; under TimeLock it is
            // fetched again until it differs from lastTimestamp, so two expansions in this process
            // never get the same value, at the cost of spinning until the formatter's output
            // changes.
            if (ContainsIgnoreCase(i, "%CurrentTime%")) {
                string t = "";
                lock (TimeLock) {
                    t = GetCurrentTimestamp();
                    while (t.Equals(lastTimestamp)) {
                        t = GetCurrentTimestamp();
                    }
                    lastTimestamp = t;
                }
                i = ReplaceIgnoreCase(i, "%CurrentTime%", t);
            }
            // All occurrences in one call receive the same value, because it is computed once
            // before ReplaceIgnoreCase runs.
            if (ContainsIgnoreCase(i, "%GUID%")) {
                i = ReplaceIgnoreCase(i, "%GUID%", StringUtil.a().Replace("-", "").ToUpper(CultureInfo.InvariantCulture));
            }
            // Only the first "%VirtualFileDate:...%" is expanded. start is found in a lower-cased
            // copy, t is just past the colon and end is the next percent sign after it; end > t
            // rejects an empty format, so "%VirtualFileDate:%" stays in the result as it is.
            string q = "%VirtualFileDate:";
            if (ContainsIgnoreCase(i, q)) {
                int start = i.ToLower(CultureInfo.InvariantCulture).IndexOf(q.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal);
                int t = start + q.Length;
                int end = i.IndexOf("%", t, StringComparison.Ordinal);
                if ((end > t) && (start >= 0)) {
                    string format = StringUtil.wt(i, t, end);
                    string u = FormatDateTime(fileDate, fileTime, format);
                    // The text before start and the text from end + 1 onward are kept, so the
                    // placeholder through its closing percent sign gives way to the formatted
                    // date.
                    i = StringUtil.wt(i, 0, start) + u + StringUtil.DB(i, end + 1);
                }
            }
            string o = i;
            return o;
        }

        /// <summary>
        /// Called only from ExpandTemplate under TimeLock; a new DateFormatter is made on each
        /// call.
        /// </summary>
        private static string GetCurrentTimestamp() {
            string q = new DateFormatter().Q("");
            return q;
        }

        /// <summary>
        /// A null on either side gives false; both sides are lower-cased with the invariant
        /// culture, so matching ignores case the same way on every machine.
        /// </summary>
        private static bool ContainsIgnoreCase(string p, string s) {
            if ((p == null) || (s == null)) {
                return false;
            } else {
                return p.ToLower(CultureInfo.InvariantCulture).Contains(s.ToLower(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Returns p itself when p or q is null or empty, when s is null, or when q does not occur;
        /// an empty s deletes the matches. Matches are found in a lower-cased copy of p, but the
        /// text between them is copied from p, so its case is kept. Example: p = "A%x%B%X%", q =
        /// "%x%", s = "1": matches at 1 and 5 give "A" + "1" + "B" + "1", and t ends at 8, the
        /// length of p, so no tail is added.
        /// </summary>
        private static string ReplaceIgnoreCase(string p, string q, string s) {
            if ((p == null) || (p.Length == 0) || (q == null) || (q.Length == 0) || (s == null)) {
                return p;
            } else {
                string B = p.ToLower(CultureInfo.InvariantCulture);
                string r = q.ToLower(CultureInfo.InvariantCulture);
                int v = B.IndexOf(r, StringComparison.Ordinal);
                if (v < 0) {
                    return p;
                } else {
                    System.Text.StringBuilder u = new System.Text.StringBuilder();
                    int t = 0;
                    while (v >= 0) {
                        if (v > t) {
                            u.Append(StringUtil.wt(p, t, v));
                        }
                        u.Append(s);
                        // Scanning resumes after the whole match, so overlapping occurrences are
                        // not replaced twice.
                        t = v + q.Length;
                        v = B.IndexOf(r, t, StringComparison.Ordinal);
                    }
                    if ((t > 0) && (t < p.Length)) {
                        u.Append(StringUtil.DB(p, t));
                    }
                    string o = u.ToString();
                    return o;
                }
            }
        }

        /// <summary>
        /// Version 2 and above split the formatter output after 8 characters into date and time,
        /// earlier versions after 6, matching the 8 + 10 and 6 + 6 widths in WriteRecord.
        /// </summary>
        public void SetDateFromFormatter(DateFormatter p, int r) {
            string s;

            if (r >= 2) {
                s = p.Q("");
                fileDate = StringUtil.wt(s, 0, 8);
                fileTime = StringUtil.DB(s, 8);
            } else {
                s = p.Q("");
                fileDate = StringUtil.wt(s, 0, 6);
                fileTime = StringUtil.DB(s, 6);
            }
        }

        /// <summary>
        /// Same split as SetDateFromFormatter, applied to a string the caller supplies.
        /// </summary>
        public void SetDateFromString(string s, int r) {
            if (r >= 2) {
                fileDate = StringUtil.wt(s, 0, 8);
                fileTime = StringUtil.DB(s, 8);
            } else {
                fileDate = StringUtil.wt(s, 0, 6);
                fileTime = StringUtil.DB(s, 6);
            }
        }

        /// <summary>
        /// Creates the digest for the current cipherSuite; any exception becomes PgpException 10220
        /// with the text from PgpException.c appended.
        /// </summary>
        public void InitCrypto() {
            try {
                digest = new DigestEngine(GetHashAlgorithmName());
                digest.c();
            } catch (Exception t) {
                throw new PgpException(10220, "Unknown crypto error: " + PgpException.c(t));
            }
        }

        /// <summary>
        /// digest is null after Reset, so this needs InitCrypto first, and FinishCrypto must follow
        /// the last chunk.
        /// </summary>
        public void UpdateCrypto(byte[] p) {
            digest.c(p);
        }

        /// <summary>
        /// A null result from digest.K() is replaced with an empty array, so later length checks on
        /// fileData do not fail.
        /// </summary>
        public void FinishCrypto() {
            fileData = digest.K();
            if (fileData == null) {
                fileData = new byte[0];
            }
        }

        /// <summary>
        /// True unless CodeLookup.YWC returns -1 for the virtual file name; GetFileNameCode returns
        /// that same value.
        /// </summary>
        public bool IsFileNameCoded() {
            bool s = !(CodeLookup.YWC(virtualFileName) == -1);
            return s;
        }

        public int GetFileNameCode() {
            int q = CodeLookup.YWC(virtualFileName);
            return q;
        }

        /// <summary>
        /// Joins date and time; a 12-character pair from the 6 + 6 layout gets "20" in front and
        /// "0000" after it, giving 2 + 12 + 4 = 18 characters, the same length as the 8 + 10
        /// layout. Any exception while building or formatting turns into PgpException 680.
        /// </summary>
        public static string FormatDateTime(string D, string E, string s) {
            string o;
            try {
                string C = D + E;
                if (C.Length == 12) {
                    C = "20" + C + "0000";
                }
                DateFormatter b = new DateFormatter(DateFormatter.a(C, false));
                o = b.Q(s);
            } catch (Exception) {
                throw new PgpException(680, "Invalid date timestamp.");
            }
            return o;        
        }    
                
        /// <summary>
        /// Reads a record whose command letter is at offset r, using the layout WriteRecord
        /// produces for version s. Both date and time layouts end at r + 48: 36 + 6 + 6 for
        /// versions below 2 and 30 + 8 + 10 otherwise. Only s == 3 reads the extended fields;
        /// version 2 takes the short branch, with 7 and 9 characters for block count and restart
        /// position. Int32.Parse throws a FormatException on non-numeric fields.
        /// </summary>
        public void ParseRecord(byte[] p, int r, int s) {
            Reset();
            virtualFileName = StringUtil.wM(p, r + 1, 26).Trim();
            if (s < 2) {
                fileDate = StringUtil.wM(p, r + 36, 6);
                fileTime = StringUtil.wM(p, r + 42, 6);
            } else {
                fileDate = StringUtil.wM(p, r + 30, 8);
                fileTime = StringUtil.wM(p, r + 38, 10);
            }
            userData = StringUtil.wM(p, r + 48, 8).Trim();
            destination = StringUtil.wM(p, r + 56, 25).Trim();
            originator = StringUtil.wM(p, r + 81, 25).Trim();
            fileFormat = StringUtil.wM(p, r + 106, 1);
            maxRecordSize = Int32.Parse(StringUtil.wM(p, r + 107, 5));
            if (s == 3) {
                fileSizeBlocks = Int32.Parse(StringUtil.wM(p, r + 112, 13));
                originalFileSize = Int32.Parse(StringUtil.wM(p, r + 125, 13));
                restartPosition = Int32.Parse(StringUtil.wM(p, r + 138, 17));
                securityLevel = Int32.Parse(StringUtil.wM(p, r + 155, 2));
                cipherSuite = Int32.Parse(StringUtil.wM(p, r + 157, 2));
                compressionAlgorithm = Int32.Parse(StringUtil.wM(p, r + 159, 1));
                envelopingFormat = Int32.Parse(StringUtil.wM(p, r + 160, 1));
                signedEerpFlag = StringUtil.wM(p, r + 161, 1);
                // The description length is three digits at r + 162. Zero or less gives an empty
                // description; otherwise CheckRecordLength throws PgpException when fewer than t
                // bytes remain after r + 165.
                int t = Int32.Parse(StringUtil.wM(p, r + 162, 3));
                if (t <= 0) {
                    virtualFileDescription = "";
                } else {
                    CheckRecordLength(p, r + 165, t);
                    virtualFileDescription = StringUtil.wN(p, r + 165, t);    
                }
            } else {
                fileSizeBlocks = Int32.Parse(StringUtil.wM(p, r + 112, 7));
                restartPosition = Int32.Parse(StringUtil.wM(p, r + 119, 9));
            }        
        }                                                                 
            
        /// <summary>
        /// Written as offset &gt; p.Length - length rather than offset + length &gt; p.Length, so
        /// large values cannot overflow int; a negative offset or length also throws.
        /// </summary>
        private static void CheckRecordLength(byte[] p, int offset, int length) {
            if ((offset < 0) || (length < 0) || (offset > p.Length - length)) {
                throw new PgpException(0, "Packet too short.");
            }
        }

        /// <summary>
        /// Widths: "H" and 26 for the name, then 3 reserved + 8 + 10 or 9 reserved + 6 + 6, both
        /// 21, so the user data starts at 48 as ParseRecord expects. The fields after it end at
        /// 112, where the version-dependent sizes begin; j &gt;= 3 chooses the extended layout.
        /// </summary>
        public void WriteRecord(PacketBuffer o, int j) {
            o.WriteString("H");
            o.WritePaddedString(this.virtualFileName, 26, "Virtual Filename");
            if (j >= 2) {
                o.WritePaddedString("", 3, "Reserved");
                o.WritePaddedString(this.fileDate, 8, "Viatual File Date");
                o.WritePaddedString(this.fileTime, 10, "Viatual File Time");
            } else {
                o.WritePaddedString("", 9, "Reserved");
                o.WritePaddedString(this.fileDate, 6, "Viatual File Date");
                o.WritePaddedString(this.fileTime, 6, "Viatual File Time");
            }
            o.WritePaddedString(this.userData, 8, "User Data");
            o.WritePaddedString(this.destination, 25, "Destination");
            o.WritePaddedString(this.originator, 25, "Originator");
            o.WritePaddedString(this.fileFormat, 1, "File Format");
            o.WritePaddedNumber(this.maxRecordSize, 5, "Maximum Record Size");
            if (j >= 3) {
                o.WritePaddedNumber(this.fileSizeBlocks, 13, "File Size, 1K blocks");
                o.WritePaddedNumber(this.originalFileSize, 13, "Original File Size, 1K blocks");
                o.WritePaddedNumber(this.restartPosition, 17, "Restart Position");
                o.WritePaddedNumber(this.securityLevel, 2, "Security Level");
                o.WritePaddedNumber(this.cipherSuite, 2, "Cipher Suite Selection");
                o.WritePaddedNumber(this.compressionAlgorithm, 1, "File compression algorithm");
                o.WritePaddedNumber(this.envelopingFormat, 1, "File enveloping format.");
                o.WritePaddedString(this.signedEerpFlag, 1, "Signed EERP request.");
                // The length written is the byte count of the StringUtil.nU result, not the
                // character count, and three digits allow at most 999 before WritePaddedNumber
                // throws.
                byte[] f = StringUtil.nU(virtualFileDescription);
                o.WritePaddedNumber(f.Length, 3, "Virtual File Description Length");
                o.WriteRaw(f);
            } else {
                o.WritePaddedNumber(this.fileSizeBlocks, 7, "File Size, 1K blocks");
                o.WritePaddedNumber(this.restartPosition, 9, "Restart Position");
            }
        }
    }
}
