/*
 * Holds per-item transfer details behind overloaded getter/setter pairs: content headers, copy
 * status fields, name, checksum, owner, version tag, marker, prefix, delimiter, snapshot, flags
 * and counters. The constructor calls Reset, which sets the flags false and the counters to their
 * starting values.
 */
namespace ConnectionProperties
{
    internal sealed class TransferState2
    {
        private TextBuilder contentMd5 = new TextBuilder();

        private bool isLocked = false;

        private TextBuilder contentType = new TextBuilder();

        private TextBuilder etag = new TextBuilder();

        private TextBuilder lastModified = new TextBuilder();

        /// <summary>
        /// These four copy fields form the same set that FileShareClient fills for itself from the
        /// x-ms-copy-* response headers.
        /// </summary>
        private TextBuilder copyId = new TextBuilder();

        private TextBuilder copyStatus = new TextBuilder();

        private TextBuilder copyProgress = new TextBuilder();

        private TextBuilder copyStatusDesc = new TextBuilder();

        /// <summary>
        /// Starts at 0 and returns to 0 on Reset, unlike offset, which uses -1.
        /// </summary>
        private long contentLength = 0L;

        private TextBuilder fileName = new TextBuilder();

        private TextBuilder checksum = new TextBuilder();

        private TextBuilder owner = new TextBuilder();

        private TextBuilder versionTag = new TextBuilder();

        private TextBuilder nextMarker = new TextBuilder();

        private bool isReadOnly = false;

        private bool isSystem = false;

        /// <summary>
        /// attempts and retryCount are separate counters, both starting at 0 and set back to 0 by
        /// Reset; nothing in this class ties one to the other.
        /// </summary>
        private int attempts = 0;

        /// <summary>
        /// Starts at -1 rather than 0, and Reset puts it back to -1, so -1 is what Priority()
        /// returns before any Priority(int) call.
        /// </summary>
        private int priority = -1;

        private TextBuilder prefix = new TextBuilder();

        /// <summary>
        /// Starts at -1 and returns to -1 on Reset; this class offers a setter for it but no
        /// getter.
        /// </summary>
        private long offset = -1L;

        private TextBuilder delimiter = new TextBuilder();

        private bool isDirty = false;

        private int retryCount = 0;

        private TextBuilder snapshot = new TextBuilder();

        public TransferState2()
        {
            Reset();
        }

        /// <summary>
        /// Each field is set on its own with no reads, so the order of these steps has no effect;
        /// numbers go to 0 except priority and offset, which go to -1.
        /// </summary>
        public void Reset()
        {
            isLocked = false;
            contentLength = 0L;
            isReadOnly = false;
            isSystem = false;
            attempts = 0;
            priority = -1;
            offset = -1L;
            isDirty = false;
            retryCount = 0;
            contentMd5.a();
            contentType.a();
            etag.a();
            lastModified.a();
            copyId.a();
            copyStatus.a();
            copyProgress.a();
            copyStatusDesc.a();
            fileName.a();
            checksum.a();
            owner.a();
            versionTag.a();
            nextMarker.a();
            prefix.a();
            delimiter.a();
            snapshot.a();
        }
        public string ContentMd5()
        {
            return contentMd5.w();
        }
        public void ContentMd5(string value)
        {
            contentMd5.B(value);
        }
        public string ContentType()
        {
            return contentType.w();
        }
        public void ContentType(string value)
        {
            contentType.B(value);
        }
        /// <summary>
        /// isLocked is one of four bool flags, all false at start and set false again by Reset.
        /// </summary>
        public bool IsLocked()
        {
            return isLocked;
        }
        public void IsLocked(bool value)
        {
            isLocked = value;
        }
        public string Etag()
        {
            return etag.w();
        }
        public void Etag(string value)
        {
            etag.B(value);
        }
        public string LastModified()
        {
            return lastModified.w();
        }
        public void LastModified(string value)
        {
            lastModified.B(value);
        }
        public string CopyId()
        {
            return copyId.w();
        }
        public void CopyId(string value)
        {
            copyId.B(value);
        }
        public string CopyStatus()
        {
            return copyStatus.w();
        }
        public void CopyStatus(string value)
        {
            copyStatus.B(value);
        }
        public string CopyProgress()
        {
            return copyProgress.w();
        }
        public void CopyProgress(string value)
        {
            copyProgress.B(value);
        }
        public string CopyStatusDesc()
        {
            return copyStatusDesc.w();
        }
        public void CopyStatusDesc(string value)
        {
            copyStatusDesc.B(value);
        }
        public long ContentLength()
        {
            return contentLength;
        }
        public void ContentLength(long value)
        {
            contentLength = value;
        }
        public string FileName()
        {
            return fileName.w();
        }
        public void FileName(string value)
        {
            fileName.B(value);
        }
        public string Checksum()
        {
            return checksum.w();
        }
        public void Checksum(string value)
        {
            checksum.B(value);
        }
        public string Owner()
        {
            return owner.w();
        }
        public void Owner(string value)
        {
            owner.B(value);
        }
        public string VersionTag()
        {
            return versionTag.w();
        }
        public void VersionTag(string value)
        {
            versionTag.B(value);
        }
        public bool IsReadOnly()
        {
            return isReadOnly;
        }
        public void IsReadOnly(bool value)
        {
            isReadOnly = value;
        }
        /// <summary>
        /// isSystem can be set here but has no getter in this class.
        /// </summary>
        public void IsSystem(bool value)
        {
            isSystem = value;
        }
        public int Attempts()
        {
            return attempts;
        }
        public void Attempts(int value)
        {
            attempts = value;
        }
        public int Priority()
        {
            return priority;
        }
        public void Priority(int value)
        {
            priority = value;
        }
        public string NextMarker()
        {
            return nextMarker.w();
        }
        public void NextMarker(string value)
        {
            nextMarker.B(value);
        }
        public string Prefix()
        {
            return prefix.w();
        }
        public void Prefix(string value)
        {
            prefix.B(value);
        }
        public void Offset(long value)
        {
            offset = value;
        }
        public string Delimiter()
        {
            return delimiter.w();
        }
        public void Delimiter(string value)
        {
            delimiter.B(value);
        }
        public bool IsDirty()
        {
            return isDirty;
        }
        public void IsDirty(bool value)
        {
            isDirty = value;
        }
        public string Snapshot()
        {
            return snapshot.w();
        }
        public void Snapshot(string value)
        {
            snapshot.B(value);
        }
        public int RetryCount()
        {
            return retryCount;
        }
        public void RetryCount(int value)
        {
            retryCount = value;
        }
        /// <summary>
        /// MemberwiseClone leaves clone and original sharing every TextBuilder, so setting Etag on
        /// one changes it on the other; the bool, int and long fields are copied independently.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
