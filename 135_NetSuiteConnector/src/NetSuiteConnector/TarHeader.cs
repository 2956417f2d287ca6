/*
 * Holds one tar entry's header fields (names, owner, sizes, times, mode, type flag) and the byte
 * content or streams that supply its data. The mode is kept as an 8-byte field built from three
 * octal digits, and the type flag also drives the link marker. Clone gives a shallow copy, so
 * arrays and streams stay shared between copies.
 */
using System.Data.Odbc;
using NetSuiteConnector;
namespace NetSuiteConnector {
	internal class TarHeader : ArchiveEntryBase {
		public static byte[] BuildModeField(byte[] digits) {
			byte[] field = new byte[8];
			WriteModeField(digits, field);
			return field;
		}
		public static void WriteModeField(byte[] digits, byte[] field) {
			// The field is "0100", then the three permission digits, then a zero byte; the default
			// "644" gives '0','1','0','0','6','4','4',0.
			field[0] = (byte)'0';
			field[1] = (byte)'1';
			field[2] = (byte)'0';
			field[3] = (byte)'0';
			field[4] = digits[0];
			field[5] = digits[1];
			field[6] = digits[2];
			field[7] = 0;
		}
		private bool isLink = false;
		private bool prefixed = false;
		private int blockCount = 0;
		private int ownerId = -1;
		private int typeFlag = 0;
		private string userName = "";
		private string groupName = "";
		private string sourcePath = "";
		private string entryName = "";
		private string namePrefix = "";
		private string formatVersion = "";
		private long fileSize = 0L;
		/// <summary>
		/// -1 means no offset is known, and GetResolvedSize then falls back to the file at
		/// sourcePath.
		/// </summary>
		private long dataOffset = -1L;
		private long modifiedTime = 0L;
		private long cachedSize = -1L;
		private byte[] mode = null;
		private byte[] extraData = null;
		private ChannelStream dataStream = null;
		private byte[] content = ChannelDefaults.Q;
		private ChannelStream contentStream = null;
		private bool active = false;
		private bool checksumValid = true;
		private byte[] rawHeader = ChannelDefaults.Q;
		private ChannelStream parentStream = null;
		public TarHeader() {
			SetModeFromOctal("644");
		}
		public bool IsChecksumValid() {
			return checksumValid;
		}
		public bool IsLink() {
			return isLink;
		}
		public int GetBlockCount() {
			return blockCount;
		}
		public string GetUserName() {
			return userName;
		}
		public long GetFileSize() {
			return fileSize;
		}
		public string GetGroupName() {
			return groupName;
		}
		public long GetDataOffset() {
			return dataOffset;
		}
		public int GetOwnerId() {
			return ownerId;
		}
		public long GetModifiedTime() {
			return modifiedTime;
		}
		public string GetSourcePath() {
			return sourcePath;
		}
		public long GetResolvedSize() {
			// Once an offset is set, cachedSize is returned even if it is still -1; otherwise the
			// length of an existing source file, else -1.
			if (dataOffset != -1L) {
				return cachedSize;
			} else if (new FileLocation(sourcePath).e()) {
				return new FileLocation(sourcePath).r();
			}
			return -1L;
		}
		public int GetTypeFlag() {
			return typeFlag;
		}
		public string GetEntryName() {
			return entryName;
		}
		public ChannelStream GetDataStream() {
			return dataStream;
		}
		public string GetNamePrefix() {
			return namePrefix;
		}
		public bool IsPrefixed() {
			return prefixed;
		}
		public byte[] GetMode() {
			return mode;
		}
		public byte[] GetExtraData() {
			return extraData;
		}
		public string GetFormatVersion() {
			return formatVersion;
		}
		public void SetActive(bool value) {
			active = value;
		}
		public void SetLink(bool value) {
			isLink = value;
		}
		public void SetBlockCount(int value) {
			blockCount = value;
		}
		public void SetUserName(string value) {
			userName = value;
		}
		public void SetFileSize(long value) {
			fileSize = value;
		}
		public void SetGroupName(string value) {
			groupName = value;
		}
		public void SetDataOffset(long value) {
			dataOffset = value;
		}
		public void SetOwnerId(int value) {
			ownerId = value;
		}
		public void SetModifiedTime(long value) {
			modifiedTime = value;
		}
		public void SetSourcePath(string value) {
			sourcePath = value;
		}
		public void SetCachedSize(long value) {
			cachedSize = value;
		}
		public void SetTypeFlag(int value) {
			typeFlag = value;
			// Flags 1, 2 and 3 set isLink; other values leave it unchanged rather than clearing
			// it.
			if (value == 1) {
				isLink = true;
			}
			if (value == 2) {
				isLink = true;
			}
			if (value == 3) {
				isLink = true;
			}
		}
		public void SetEntryName(string value) {
			entryName = value;
		}
		public void SetNamePrefix(string value) {
			// Null is stored as an empty string, so GetNamePrefix never returns null.
			namePrefix = value == null ? "" : value;
		}
		public void SetPrefixed(bool value) {
			prefixed = value;
		}
		public void SetMode(byte[] value) {
			mode = value;
		}
		public void SetModeFromOctal(string octal) {
			byte[] digits = StringUtil.ee(octal);
			int i;

			// Each digit must be an ASCII '0' to '7'; "648" or "64" fail with code 129 and leave
			// the previous mode in place.
			if (digits.Length != 3) {
				throw new EdiException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
			}

			for (i = 0; i < 3; i++) {
				if (!(digits[i] >= '0' && digits[i] <= '7')) {
					throw new EdiException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
				}
			}

			mode = BuildModeField(digits);
		}
		public void SetExtraData(byte[] value) {
			extraData = value;
		}
		public void SetFormatVersion(string value) {
			formatVersion = value;
		}
		public void SetRawHeader(byte[] value) {
			// A null header keeps the previous raw bytes.
			if (value != null) {
				rawHeader = value;
			}
		}
		public string GetChecksumText() {
			string text = StringUtil.ek(StringUtil.b(8, rawHeader));
			return text;
		}
		public override object Clone() {
			// MemberwiseClone copies references, so mode, extraData and the streams are shared
			// with the copy.
			object copy = MemberwiseClone();
			return copy;
		}
		internal ChannelStream GetContentStream() {
			// Non-empty content is wrapped once and the same stream is returned later, so its read
			// position carries over; empty or null content falls back to dataStream.
			if ((content != null) && (content.Length > 0)) {
				if (contentStream == null) {
					contentStream = new ByteArrayStream(content);
				}

				return contentStream;
			}

			return GetDataStream();
		}
		public ChannelStream GetParentStream() {
			return parentStream;
		}
	}
}
