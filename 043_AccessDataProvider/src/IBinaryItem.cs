/*
 * Extends a comparable item with get and set pairs for raw data, an attached file's bytes, name,
 * type and URL, a timestamp and int flags.
 */
using System;

namespace AccessDataProvider {
    /// <summary>
    /// Comparison is against IComparableItem, so a binary item can be ordered among other item
    /// kinds.
    /// </summary>
    internal interface IBinaryItem : IComparableItem, IComparable<IComparableItem> {
        byte[] GetData();
        void SetData(byte[] data);
        byte[] GetFileData();
        void SetFileData(byte[] data);
        string GetFileName();
        void SetFileName(string fileName);
        string GetFileType();
        void SetFileType(string fileType);
        string GetFileUrl();
        void SetFileUrl(string fileUrl);
        DateTime GetTimestamp();
        void SetTimestamp(DateTime timestamp);
        int GetFileFlags();
        void SetFileFlags(int flags);
    }
}
