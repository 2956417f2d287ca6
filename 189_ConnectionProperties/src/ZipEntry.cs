/*
 * Stores the metadata of one ZIP entry and derives a few values from it. encryptionType is 0 for
 * none, 1 when ParseLegacyAesField sees format 2, and 2 after SetAesEncryptionFlag(true) or
 * SetAesStrength; the Is*Encrypted checks and GetRequiredVersion read it together with
 * aesStrength. A timestamp is held either as a packed DOS time or as ticks, and a non-zero dosTime
 * takes precedence in both getters. ParseAesExtraField and AppendAesExtra read and write the same
 * seven-byte AES record, keeping the record's method value in extractVersion.
 */
using System;
using System.IO;

namespace ConnectionProperties
{
    internal sealed class ZipEntry
    {
        private string fileName;
        private string passwordSalt = "";
        private string password = "";
        private int aesStrength = 0;
        private int compressionMethod = 0;
        private int encryptionType = 0;
        private int extractVersion = 8;
        private int versionMadeBy = 4;
        private int flags = 0;
        /// <summary>
        /// Sizes, offsets, CRC and start disk begin at -1 rather than 0.
        /// </summary>
        private long uncompressedSize = -1;
        private long dataOffset = -1;
        private long localHeaderOffset = -1;
        private bool isDirectory = false;
        private bool usesDataDescriptor = false;
        private bool utf8 = false;
        private bool encrypted = false;
        private long lastModifiedTicks = 0;
        private int dosTime = 0;
        private int crc32 = -1;
        private int zipVersion = 20;
        private bool zip64 = false;
        private byte[] extraData = new byte[0];
        private byte[] passwordVerifier = null;
        private string comment = "";
        /// <summary>
        /// Public, unlike the other fields; assigning it directly skips the zip64 switch that
        /// SetCompressedSize applies.
        /// </summary>
        public long compressedSize = -1;
        private int diskStart = -1;
        private int aesVendorVersion = 0;
        private byte[] aesVendorId = BinaryDefaults.Y;

        public ZipEntry()
        {
        }
        public ZipEntry(string fileName_)
        {
            this.fileName = fileName_;
        }
        public bool IsZip64()
        {
            bool c = this.zip64;
            return c;
        }
        public void SetZip64(bool c)
        {
            this.zip64 = c;
        }
        public string GetFileName()
        {
            string r = this.fileName;
            return r;
        }
        public int GetExtractVersion()
        {
            int r = this.extractVersion;
            return r;
        }
        public void SetExtractVersion(int method)
        {
            this.extractVersion = method;
        }
        public int GetVersionMadeBy()
        {
            int r = this.versionMadeBy;
            return r;
        }
        public void SetVersionMadeBy(int method)
        {
            this.versionMadeBy = method;
        }
        public int GetRequiredVersion()
        {
            int c;
            bool ex = this.IsAesEncrypted();
            if (!ex)
            {
                c = this.extractVersion;
            }
            else
            {
                // AES-encrypted entries report method 99
                c = 99;
            }
            return c;
        }
        public byte[] GetAesVendorId()
        {
            byte[] r = this.aesVendorId;
            return r;
        }
        public void SetAesVendorId(byte[] vendorId_)
        {
            this.aesVendorId = vendorId_;
        }
        public long GetUncompressedSize()
        {
            long r = this.uncompressedSize;
            return r;
        }
        public void SetUncompressedSize(long pos)
        {
            this.uncompressedSize = pos;
        }
        public bool IsEncrypted()
        {
            bool r = this.encrypted;
            return r;
        }
        public void SetEncrypted(bool o)
        {
            this.encrypted = o;
        }
        public long GetDataOffset()
        {
            long r = this.dataOffset;
            return r;
        }
        public void SetDataOffset(long pos)
        {
            this.dataOffset = pos;
        }
        public long GetLocalHeaderOffset()
        {
            long m_RawHeaderOffset = this.localHeaderOffset;
            return m_RawHeaderOffset;
        }
        public void SetLocalHeaderOffset(long of)
        {
            this.localHeaderOffset = of;
        }
        public bool UsesDataDescriptor()
        {
            bool r = this.usesDataDescriptor;
            return r;
        }
        public void SetUsesDataDescriptor(bool exist)
        {
            this.usesDataDescriptor = exist;
        }
        public bool IsAesEncrypted()
        {
            // Counts only type 2; entries marked by ParseLegacyAesField are type 1 and are covered
            // by IsLegacyEncrypted.
            bool c = this.encryptionType == 2;
            return c;
        }
        public bool IsAesVersion2()
        {
            // Also needs aesVendorVersion 2, which only ParseAesExtraField sets.
            return this.encryptionType == 2 && this.aesVendorVersion == 2;
        }
        public bool HasPlainDataDescriptor()
        {
            bool c = this.usesDataDescriptor && this.encryptionType == 0;
            return c;
        }
        public void SetAesEncryptionFlag(bool encrypt)
        {
            // false sets type 0, which also clears a type 1 set by ParseLegacyAesField;
            // aesStrength is left as it was.
            this.encryptionType = (encrypt ? 2 : 0);
        }
        public bool IsAnyEncrypted()
        {
            bool c = this.IsAesEncrypted() || this.IsLegacyEncrypted();
            return c;
        }
        public bool IsLegacyEncrypted()
        {
            // A type 1 entry whose strength is outside 1 to 3, e.g. after an unrecognised
            // algorithm id, is not counted as encrypted.
            bool c = this.encryptionType == 1 && (this.aesStrength == 1 || this.aesStrength == 2 || this.aesStrength == 3);
            return c;
        }
        public void SetAesStrength(int knum)
        {
            // Marks the entry as type 2 even when knum is outside 1 to 3, in which case
            // aesStrength keeps its previous value.
            this.encryptionType = 2;
            if (knum == 1)
            {
                this.aesStrength = 1;
            }
            else if (knum == 2)
            {
                this.aesStrength = 2;
            }
            else if (knum == 3)
            {
                this.aesStrength = 3;
            }
        }
        public int GetAesStrength()
        {
            int r = this.aesStrength;
            return r;
        }
        public bool IsDirectory()
        {
            bool r = this.isDirectory;
            return r;
        }
        public void SetDirectory(bool iChk)
        {
            this.isDirectory = iChk;
        }
        public byte[] GetPasswordVerifier()
        {
            byte[] r = this.passwordVerifier;
            return r;
        }
        public void SetPasswordVerifier(byte[] encryptCheck_)
        {
            this.passwordVerifier = encryptCheck_;
        }

        public void SetPasswordSalt(string pchar)
        {
            this.passwordSalt = pchar;
        }
        public void SetPassword(string password)
        {
            this.password = password;
        }
        public byte[] DeriveKeyMaterial()
        {
            byte[] r;
            // No password gives an empty array; otherwise StringUtil.kI receives the password
            // alone, or StringUtil.At receives the password and the salt when a salt is set.
            if (this.password.Equals(""))
            {
                r = new byte[0];
            }
            else
            {
                if (this.passwordSalt.Equals(""))
                {
                    r = StringUtil.kI(this.password);
                }
                else
                {
                    r = StringUtil.At(this.password, this.passwordSalt);
                }
            }
            return r;
        }
        public void SetCrc32(int splitIndex)
        {
            this.crc32 = splitIndex;
        }
        public int GetCrc32()
        {
            int r = this.crc32;
            return r;
        }

        public byte[] GetExtraData()
        {
            byte[] r = this.extraData;
            return r;
        }
        public void SetExtraData(byte[] extraData_)
        {
            this.extraData = extraData_;
        }
        public void SetDiskStart(int startDisk_)
        {
            this.diskStart = startDisk_;
        }
        public long GetCompressedSize()
        {
            long r = this.compressedSize;
            return r;
        }
        public void SetCompressedSize(long entryLength)
        {
            this.compressedSize = entryLength;
            // Sizes of 4294967295 and above switch zip64 on; setting a smaller size later does not
            // switch it off.
            if (this.compressedSize > 4294967294L)
            {
                this.SetZip64(true);
            }
        }
        public int GetCompressionMethod()
        {
            int r = this.compressionMethod;
            return r;
        }
        public void SetCompressionMethod(int c)
        {
            this.compressionMethod = c;
        }
        public bool IsUtf8()
        {
            bool r = this.utf8;
            return r;
        }
        public void SetUtf8(bool b)
        {
            this.utf8 = b;
        }
        public string GetComment()
        {
            string r = this.comment;
            return r;
        }
        public void SetComment(string name)
        {
            this.comment = name;
        }
        public int GetZipVersion()
        {
            int num;
            // While zip64 is set, the stored zipVersion is ignored and 45 is returned.
            if (this.zip64)
            {
                num = 45;
            }
            else
            {
                num = this.zipVersion;
            }
            int r = num;
            return r;
        }
        public void SetZipVersion(int num)
        {
            this.zipVersion = num;
        }
        public void SetFlags(int num)
        {
            this.flags = num;
        }

        // AES extra field data: vendor version (2 bytes) + vendor id "AE" (2 bytes)
        // + strength (1 byte) + actual compression method (2 bytes) = 7 bytes
        public void ParseAesExtraField(byte[] extraData_)
        {
            // Any length other than exactly 7 bytes is rejected with IOException.
            if (extraData_.Length != 7)
            {
                throw new System.IO.IOException("AES: Unrecognized format for extra data.");
            }
            this.aesVendorVersion = ForwardingBase.o(extraData_, 0);

            // The version is stored before this check, so a rejected value stays on the entry
            // after the exception.
            if (this.aesVendorVersion != 1 && this.aesVendorVersion != 2)
            {
                throw new System.IO.IOException("AES: Unknown specification. [" + this.aesVendorVersion + "]");
            }

            // The strength is stored as read, without a check against 1 to 3, and encryptionType
            // is not changed here.
            this.aesStrength = extraData_[4];
            // The method field at offset 5 replaces extractVersion, and AppendAesExtra later
            // writes it back into the same slot of the record.
            this.SetExtractVersion(ForwardingBase.o(extraData_, 5));

        }
        public void ParseLegacyAesField(byte[] extraData_)
        {
            int format = ForwardingBase.o(extraData_, 0);
            int algorithmId = ForwardingBase.o(extraData_, 2);
            int bitLength = ForwardingBase.o(extraData_, 4);
            int headerFlags = ForwardingBase.o(extraData_, 6);
            // Only the format and algorithm values affect the entry; with format 2 and an unknown
            // algorithm id, the entry becomes type 1 but aesStrength stays unchanged.
            if (format == 2)
            {
                this.encryptionType = 1;
                if (algorithmId == 26126)
                {
                    this.aesStrength = 1;
                }
                else if (algorithmId == 26127)
                {
                    this.aesStrength = 2;
                }
                else if (algorithmId == 26128)
                {
                    this.aesStrength = 3;
                }
            }
        }
        public void AppendAesExtra()
        {
            // Each call appends a new 11-byte block after the existing extra data; e.g. 4 existing
            // bytes give a 15-byte array with the block at offset 4, and a second call adds a
            // second block.
            byte[] newExtraData = new byte[this.extraData.Length + 11];
            Buffer.BlockCopy(this.extraData, 0, newExtraData, 0, this.extraData.Length);

            int ofs = this.extraData.Length;

            // header ID 0x9901
            byte[] extId = new byte[11];
            extId[0] = 1;
            extId[1] = 153;
            extId[2] = 7;   // Data Size after datasize value
            extId[3] = 0;
            extId[4] = 2;   // "AE-2"
            extId[5] = 0;
            extId[6] = 65;
            extId[7] = 69; // "AE"
            extId[8] = (byte)this.aesStrength;
            // extractVersion is written low byte first; bits above the lowest 16 are dropped.
            extId[9] = (byte)(this.extractVersion & 255);
            extId[10] = (byte)(this.extractVersion >> 8 & 255);

            Buffer.BlockCopy(extId, 0, newExtraData, ofs, extId.Length);
            this.extraData = newExtraData;
        }
        public int GetDosTime()
        {
            int r;

            // An explicitly set DOS time wins; otherwise the value is packed from
            // lastModifiedTicks.
            if (this.dosTime != 0)
            {
                r = this.dosTime;
            }
            else
            {
                DateTime time = new DateTime(DateTimeConverter.r(this.lastModifiedTicks));
                if (time.Year < 1980)
                {
                    // Years before 1980 cannot be packed and give 0, which GetLastModifiedTicks
                    // treats as no DOS time.
                    r = 0;
                }
                else
                {
                    // Packs year minus 1980 into bits 25-31, month into 21-24, day into 16-20,
                    // hour into 11-15, minute into 5-10 and seconds halved into 0-4; e.g. 10:30:45
                    // stores second field 22, so odd seconds round down.
                    r = ((time.Year - 1980 & 127) << 25 | time.Month << 21 | time.Day << 16 | time.Hour << 11 | time.Minute << 5 | time.Second >> 1);
                }
            }
            return r;
        }
        public void SetLastModifiedToNow()
        {
            // Clearing the explicit DOS time makes GetDosTime and GetLastModifiedTicks use the new
            // ticks.
            dosTime = 0;
            lastModifiedTicks = DateTimeConverter.a(System.DateTime.Now.Ticks);
        }
        public void SetLastModifiedTicks(long c)
        {
            dosTime = 0;
            lastModifiedTicks = c;
        }
        public void SetDosTime(int c)
        {
            // A later SetLastModifiedTicks or SetLastModifiedToNow clears this value again.
            dosTime = c;
        }
        public long GetLastModifiedTicks()
        {
            long c;
            if (dosTime != 0)
            {
                c = ConvertDosTime(dosTime);
            }
            else
            {
                c = lastModifiedTicks;
            }
            return c;
        }
        public long ConvertDosTime(int dosTime)
        {
            int seconds = 2 * (dosTime & 31);
            int minutes = dosTime >> 5 & 63;
            int hours = dosTime >> 11 & 31;
            int day = dosTime >> 16 & 31;
            int month = dosTime >> 21 & 15;
            int year = (dosTime >> 25 & 127) + 1980;
            long result;
            try
            {
                // The 5-bit field allows up to 62 seconds; the modulo maps 60 and 62 into range,
                // e.g. field 31 becomes second 2.
                seconds %= 60;
                // Impossible fields such as month 0, hour 24 or day 31 in a 30-day month throw,
                // and the catch then returns lastModifiedTicks instead.
                DateTime dateTime = new DateTime(year, month, day, hours, minutes, seconds);

                result = DateTimeConverter.a(dateTime.Ticks);
            }
            catch
            {
                result = this.lastModifiedTicks;
            }
            return result;
        }
    }
}
