/*
 * Holds the settings and metadata for one archive file record: name, sizes, offset, compression
 * method, flags, timestamps, comment, extra field and encryption state. encryptionMode drives the
 * encryption queries. Value 2 makes IsAesEncrypted true and GetEffectiveCompressionMethod report
 * 99. Value 1, set only by ReadAesLocalHeader, counts for RequiresDecryption only together with a
 * strength of 1 to 3. Time is kept in Unix milliseconds in lastModified, and a non-zero packed DOS
 * value in dosDateTime overrides it in both getters. A DataSize above 4294967294 turns on the
 * data-descriptor flag, and that flag forces GetVersionToExtract to 45.
 */
using System;
using System.IO;

namespace DataProvider
{
    internal sealed class ZipFileRecord
    {
        private string fileName;
        private string salt = "";
        private string password = "";
        private int encryptionStrength = 0;
        private int diskNumber = 0;
        private int encryptionMode = 0;
        private int compressionMethod = 8;
        private int versionNeeded = 4;
        private int flags = 0;
        private long compressedSize = -1L;
        private long uncompressedSize = -1L;
        private long offset = -1L;
        private bool isDirectory = false;
        private bool hasCrc = false;
        private bool utf8Flag = false;
        private bool isTemporary = false;
        private long lastModified = 0L;
        private int dosDateTime = 0;
        private int compressionLevelOverride = -1;
        private int versionToExtract = 20;
        private bool usesDataDescriptor = false;
        private byte[] extraField = new byte[0];
        private byte[] passwordVerifier = null;
        private string comment = "";
        public long DataSize = -1L;
        private int fileIndex = -1;
        private int aesVersion = 0;
        private byte[] rawBytes = EnvironmentInfo.v;
        public ZipFileRecord() {
        }
        public ZipFileRecord(string name) {
            fileName = name;
        }
        public bool UsesDataDescriptor() {
            bool value = usesDataDescriptor;
            return value;
        }
        public void SetUsesDataDescriptor(bool value) {
            usesDataDescriptor = value;
        }
        public string GetFileName() {
            string a = fileName;
            return a;
        }
        public int GetCompressionMethod() {
            int a = compressionMethod;
            return a;
        }
        public void SetCompressionMethod(int a) {
            compressionMethod = a;
        }
        public int GetVersionNeeded() {
            int a = versionNeeded;
            return a;
        }
        public void SetVersionNeeded(int a) {
            versionNeeded = a;
        }
        public int GetEffectiveCompressionMethod() {
            // While the mode is 2, the stored method is hidden behind 99 here but remains
            // available through GetCompressionMethod.
            if (IsAesEncrypted()) {
                return 99;
            }
            return compressionMethod;
        }
        public byte[] GetRawBytes() {
            byte[] a = rawBytes;
            return a;
        }
        public void SetRawBytes(byte[] a) {
            rawBytes = a;
        }
        public long GetCompressedSize() {
            long n = compressedSize;
            return n;
        }
        public void SetCompressedSize(long n) {
            compressedSize = n;
        }
        public bool IsTemporary() {
            bool a = isTemporary;
            return a;
        }
        public void SetTemporary(bool a) {
            isTemporary = a;
        }
        public long GetUncompressedSize() {
            long value = uncompressedSize;
            return value;
        }
        public void SetUncompressedSize(long n) {
            uncompressedSize = n;
        }
        public long GetOffset() {
            long n = offset;
            return n;
        }
        public void SetOffset(long n) {
            offset = n;
        }
        public bool HasCrcFlag() {
            bool value = hasCrc;
            return value;
        }
        public void SetHasCrc(bool value) {
            hasCrc = value;
        }
        public bool IsAesEncrypted() {
            return encryptionMode == 2;
        }
        public bool IsAesVersion2() {
            return encryptionMode == 2 && aesVersion == 2;
        }
        public bool IsPlainWithCrc() {
            return hasCrc && encryptionMode == 0;
        }
        public void SetEncrypted(bool value) {
            encryptionMode = (value ? 2 : 0);
        }
        public bool RequiresDecryption() {
            // True for mode 2 whatever the strength, or for mode 1 with strength 1, 2 or 3.
            return IsAesEncrypted() || IsAesStrengthSet();
        }
        public bool IsAesStrengthSet() {
            return encryptionMode == 1 && (encryptionStrength == 1 || encryptionStrength == 2 || encryptionStrength == 3);
        }
        public void SetEncryptionStrength(int n) {
            // The mode is set to 2 for any n. For n outside 1 to 3, encryptionStrength keeps its
            // previous value.
            encryptionMode = 2;
            if (n == 1) {
                encryptionStrength = 1;
                return;
            }
            if (n == 2) {
                encryptionStrength = 2;
                return;
            }
            if (n == 3) {
                encryptionStrength = 3;
            }
        }
        public int GetEncryptionStrength() {
            int value = encryptionStrength;
            return value;
        }
        public bool GetIsDirectory() {
            bool a = isDirectory;
            return a;
        }
        public void SetIsDirectory(bool value) {
            isDirectory = value;
        }
        public byte[] GetPasswordVerifier() {
            byte[] a = passwordVerifier;
            return a;
        }
        public void SetPasswordVerifier(byte[] value) {
            passwordVerifier = value;
        }
        public void SetSalt(string value) {
            salt = value;
        }
        public void SetPassword(string value) {
            password = value;
        }
        public byte[] DeriveKey() {
            // An empty password returns an empty array without calling StringHelper. An empty salt
            // passes only the password to rZ; otherwise sk gets both.
            if (password.Equals("")) {
                return new byte[0];
            }
            if (salt.Equals("")) {
                return StringHelper.rZ(password);
            }
            return StringHelper.sk(password, salt);
        }
        public void SetCompressionLevelOverride(int n) {
            compressionLevelOverride = n;
        }
        public int GetCompressionLevelOverride() {
            int value = compressionLevelOverride;
            return value;
        }
        public byte[] GetExtraField() {
            byte[] value = extraField;
            return value;
        }
        public void SetExtraField(byte[] value) {
            extraField = value;
        }
        public void SetFileIndex(int n) {
            fileIndex = n;
        }
        public long GetDataSize() {
            long n = DataSize;
            return n;
        }
        public void SetDataSize(long n) {
            DataSize = n;
            // Strictly greater: 4294967294 leaves the flag as it was, while 4294967295 sets it.
            // Nothing here clears it again.
            if (DataSize > 4294967294L) {
                SetUsesDataDescriptor(true);
            }
        }
        public int GetDiskNumber() {
            int value = diskNumber;
            return value;
        }
        public void SetDiskNumber(int value) {
            diskNumber = value;
        }
        public bool IsUtf8Flag() {
            bool value = utf8Flag;
            return value;
        }
        public void SetUtf8Flag(bool value) {
            utf8Flag = value;
        }
        public string GetComment() {
            string a = comment;
            return a;
        }
        public void SetComment(string value) {
            comment = value;
        }
        public int GetVersionToExtract() {
            // Version 45 takes precedence over any value given to SetVersionToExtract for as long
            // as the data-descriptor flag is on.
            if (usesDataDescriptor) {
                return 45;
            }
            return versionToExtract;
        }
        public void SetVersionToExtract(int n) {
            versionToExtract = n;
        }
        public void SetFlags(int n) {
            flags = n;
        }
        public void ReadAesExtraField(byte[] data) {
            // Requires exactly 7 bytes and throws IOException otherwise, or when the value at
            // offset 0 is not 1 or 2. Offset 4 supplies the strength byte, and offset 5 supplies
            // the method that replaces compressionMethod. encryptionMode is not changed.
            if (data.Length != 7) {
                throw new IOException("AES: Unrecognized format for extra data.");
            }
            aesVersion = LittleEndianReader.v(data, 0);
            if (aesVersion != 1 && aesVersion != 2) {
                throw new IOException("AES: Unknown specification. [" + aesVersion + "]");
            }
            int num = LittleEndianReader.v(data, 2);
            encryptionStrength = data[4];
            int n = LittleEndianReader.v(data, 5);
            SetCompressionMethod(n);
        }
        public void ReadAesLocalHeader(byte[] data) {
            int num = LittleEndianReader.v(data, 0);
            int num2 = LittleEndianReader.v(data, 2);
            int num3 = LittleEndianReader.v(data, 4);
            int num4 = LittleEndianReader.v(data, 6);
            // Only a first value of 2 changes state: it sets mode 1 and maps 26126, 26127 and
            // 26128 to strengths 1, 2 and 3. Any other second value leaves the strength unchanged.
            if (num != 2) {
                return;
            }
            encryptionMode = 1;
            if (num2 == 26126) {
                encryptionStrength = 1;
                return;
            }
            if (num2 == 26127) {
                encryptionStrength = 2;
                return;
            }
            if (num2 == 26128) {
                encryptionStrength = 3;
            }
        }
        public void AppendAesExtraField() {
            // Builds an 11-byte block and appends it after the existing extra field. Indexes 3 and
            // 5 stay 0 from array creation. Byte 8 carries the strength, and bytes 9 and 10 the
            // method low byte then high byte, so method 8 gives 8, 0.
            byte[] array = new byte[11];
            array[0] = 1;
            array[1] = 153;
            array[2] = 7;
            array[4] = 2;
            array[6] = 65;
            array[7] = 69;
            array[8] = (byte)encryptionStrength;
            array[9] = (byte)(compressionMethod & 255);
            array[10] = (byte)(compressionMethod >> 8 & 255);
            byte[] array2 = new byte[extraField.Length + 11];
            IoUtil.CopyRange(extraField, 0, array2, 0, extraField.Length);
            IoUtil.CopyRange(array, 0, array2, extraField.Length, 11);
            extraField = array2;
        }
        public int GetDosDateTime() {
            // A stored DOS value wins over lastModified. Otherwise the value is packed from
            // lastModified as year minus 1980 at bit 25, month at 21, day at 16, hour at 11,
            // minute at 5 and halved seconds in the low bits. Second 59 is stored as 29 and reads
            // back as 58, and years before 1980 give 0.
            if (dosDateTime != 0) {
                return dosDateTime;
            }
            DateTime dateTime = new DateTime(UnixTime.FromUnixMillis(lastModified));
            if (dateTime.Year < 1980) {
                return 0;
            }
            return (dateTime.Year - 1980 & 127) << 25 | dateTime.Month << 21 | dateTime.Day << 16 | dateTime.Hour << 11 | dateTime.Minute << 5 | dateTime.Second >> 1;
        }
        public void SetLastModifiedNow() {
            dosDateTime = 0;
            // Uses local time and clears dosDateTime, so both getters derive from lastModified
            // afterwards.
            lastModified = UnixTime.ToUnixMillis(DateTime.Now.Ticks);
        }
        public void SetLastModified(long n) {
            dosDateTime = 0;
            lastModified = n;
        }
        public void SetDosDateTime(int value) {
            dosDateTime = value;
        }
        public long GetLastModified() {
            if (dosDateTime != 0) {
                return ConvertDosDateTime(dosDateTime);
            }
            return lastModified;
        }
        public long ConvertDosDateTime(int value) {
            // Unpacks the same layout that GetDosDateTime writes.
            int second = 2 * (value & 31);
            int minute = (value >> 5 & 63);
            int hour = (value >> 11 & 31);
            int day = (value >> 16 & 31);
            int month = (value >> 21 & 15);
            int year = (value >> 25 & 127) + 1980;
            try {
                // A stored 30 doubles to 60 and becomes 0 here. Fields the DateTime constructor
                // rejects, such as month 0 or day 0, make it throw, and the catch then returns
                // lastModified.
                second %= 60;
                DateTime dateTime = new DateTime(year, month, day, hour, minute, second);
                return UnixTime.ToUnixMillis(dateTime.Ticks);
            } catch {
                return lastModified;
            }
        }
    }
}
