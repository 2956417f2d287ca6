/*
 * Holds the fields of one tar archive entry as a mutable set of values with plain getters and
 * setters, plus helpers that build the eight-byte permissions field. Most setters store their
 * argument as given. SetTypeCode, SetOwner, SetRawHeader and SetPermissionsFromOctal add checks or
 * side effects. The entry's data can come from a BodyStream or from a cached byte array, and
 * GetCachedDataSource chooses between the two.
 */
namespace ConnectionProperties {
  internal class TarHeader : AuthenticationBase2 {

    /// <summary>
    /// Returns a new eight-byte field; digits must hold at least three bytes.
    /// </summary>
    public static byte[] ToOctalField(byte[] digits) {
      byte[] field = new byte[8];
      WriteOctalField(digits, field);
      return field;
    }

    /// <summary>
    /// Writes four fixed leading bytes, then the three digit bytes in order, then a zero
    /// terminator, so field must be at least eight bytes long.
    /// </summary>
    public static void WriteOctalField(byte[] digits, byte[] field) {
      field[0] = 48;
      field[1] = 49;
      field[2] = 48;
      field[3] = 48;
      field[4] = digits[0];
      field[5] = digits[1];
      field[6] = digits[2];
      field[7] = 0;
    }

    private bool isLink = false;
    private bool isFinal = false;
    private int entryKind = 0;
    /// <summary>
    /// Stays -1 until SetHeaderPosition is called.
    /// </summary>
    private int headerPosition = -1;
    private int typeCode = 0;
    private string userName = "";
    private string groupName = "";
    private string linkName = "";
    private string prefix = "";
    private string owner = "";
    private string fileVersion = "";
    private long fileSize = 0L;
    /// <summary>
    /// Stays -1 until SetModifiedTime is called.
    /// </summary>
    private long modifiedTime = -1L;
    private long checksum = 0L;
    private long fallbackTime = -1L;
    private byte[] permissions = null;
    private byte[] extraData = null;
    private BodyStream dataSource = null;
    /// <summary>
    /// When this array holds bytes, GetCachedDataSource serves them instead of dataSource.
    /// </summary>
    private byte[] cachedData = ArrayDefaults.U;
    private BodyStream cachedDataSource = null;

    private bool dirty = false;
    private bool isValid = true;
    private byte[] rawHeader = ArrayDefaults.U;
    private BodyStream sourceStream = null;

    public TarHeader() {
      // Every new header starts with a valid permissions field, so permissions is null only if
      // SetPermissions later stores null.
      SetPermissionsFromOctal("644"); // default perms
    }

    public bool GetIsValid() {
      return isValid;
    }

    public bool GetIsLink() {
      return isLink;
    }

    public int GetEntryKind() {
      return entryKind;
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

    public long GetModifiedTime() {
      return modifiedTime;
    }

    public int GetHeaderPosition() {
      return headerPosition;
    }

    public long GetChecksum() {
      return checksum;
    }

    public string GetLinkName() {
      return linkName;
    }

    public long GetEffectiveTime() {
      if (modifiedTime != -1L) {
        return fallbackTime;
      }
      if (new FilePath(linkName).L()) {
        return new FilePath(linkName).T();
      }
      return -1L;
    }

    public int GetTypeCode() {
      return typeCode;
    }

    public string GetPrefix() {
      return prefix;
    }

    public BodyStream GetDataSource() {
      return dataSource;
    }

    public string GetOwner() {
      return owner;
    }

    public bool GetIsFinal() {
      return isFinal;
    }

    public byte[] GetPermissions() {
      return permissions;
    }

    public byte[] GetExtraData() {
      return extraData;
    }

    public string GetFileVersion() {
      return fileVersion;
    }

    public void SetDirty(bool value) {
      dirty = value;
    }
    public void SetIsLink(bool value) {
      isLink = value;
    }
    public void SetEntryKind(int value) {
      entryKind = value;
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
    public void SetModifiedTime(long value) {
      modifiedTime = value;
    }
    public void SetHeaderPosition(int value) {
      headerPosition = value;
    }
    public void SetChecksum(long value) {
      checksum = value;
    }
    public void SetLinkName(string value) {
      linkName = value;
    }
    public void SetFallbackTime(long value) {
      fallbackTime = value;
    }

    /// <summary>
    /// Codes 1, 2 and 3 mark the entry as a link. Any other code is stored but does not clear an
    /// isLink value set earlier.
    /// </summary>
    public void SetTypeCode(int value) {
      typeCode = value;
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
    public void SetPrefix(string value) {
      prefix = value;
    }
    public void SetOwner(string value) {
      // Null is turned into an empty string, so owner never holds null.
      owner = value == null ? "" : value;
    }
    public void SetIsFinal(bool value) {
      isFinal = value;
    }
    public void SetPermissions(byte[] value) {
      permissions = value;
    }

    /// <summary>
    /// The bytes that StringUtil.nx returns must number exactly three, each between 48 and 55, the
    /// range the message calls digits 0 to 7; anything else throws PgpException 129. For example, a
    /// one-byte result fails the length check and a byte of 56 fails the range check.
    /// </summary>
    public void SetPermissionsFromOctal(string value) {
      byte[] digits = StringUtil.nx(value);
      if (digits.Length != 3) {
        throw new PgpException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
      }

      for (int i = 0; i < 3; i++) {
        if (digits[i] < 48 || digits[i] > 55) {
          throw new PgpException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
        }
      }

      permissions = ToOctalField(digits);
    }
    public void SetExtraData(byte[] value) {
      extraData = value;
    }
    public void SetFileVersion(string value) {
      fileVersion = value;
    }
    public void SetRawHeader(byte[] value) {
      // A null argument is ignored and the previous raw header is kept.
      if (value != null) {
        rawHeader = value;
      }
    }

    public string GetRawHeaderText() {
      return StringUtil.nM(StringUtil.E(8, rawHeader));
    }

    public override object Clone() {
      // This is a shallow copy: the permissions and extraData arrays and the stream fields are
      // shared by the original and the clone.
      return MemberwiseClone();
    }

    internal BodyStream GetCachedDataSource() {
      // The memory source is created on the first call and the same instance is returned
      // afterwards. When there are no cached bytes, the plain data source is returned instead, and
      // it may be null.
      if (cachedData != null && cachedData.Length > 0) {
        if (cachedDataSource == null) {
          cachedDataSource = new MemoryByteSource(cachedData);
        }
        return cachedDataSource;
      }
      return GetDataSource();
    }

    public BodyStream GetSourceStream() {
      return sourceStream;
    }

  }

}
