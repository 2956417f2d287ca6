/*
 * Wraps one field's value and metadata behind get and set pairs, from name, ordinal, type, size
 * and storage positions to flags such as key, nullable, compressed, versioned and replicated. It
 * also reads and writes the raw bytes behind the field, tracks a BufferState, and ends a change
 * with Commit, Rollback or Fail, reporting errors and warnings as CodedException values.
 */
using System.Security.Cryptography;

namespace AccessDataProvider {
    internal interface IFieldAccessor {
        object GetValue();

        void SetValue(object value);

        string GetName();

        void SetName(string value);

        int GetOrdinal();

        void SetOrdinal(int value);

        string GetTypeName();

        void SetTypeName(string value);

        int GetSize();

        void SetSize(int value);

        bool IsNull();

        bool GetIsKey();

        void SetIsKey(bool value);

        bool GetIsReadOnly();

        void SetIsReadOnly(bool value);

        /// <summary>
        /// GetOffset is a long, while GetFixedOffset, GetColumnIndex and GetVariableIndex are ints,
        /// so only the first can point beyond int range.
        /// </summary>
        long GetOffset();

        void SetOffset(long value);

        bool GetIsFixedLength();

        void SetIsFixedLength(bool value);

        bool GetIsNullable();

        void SetIsNullable(bool value);

        bool GetIsAutoIncrement();

        void SetIsAutoIncrement(bool value);

        int GetPrecision();

        void SetPrecision(int value);

        bool GetIsCompressed();

        void SetIsCompressed(bool value);

        int GetScale();

        void SetScale(int value);

        bool GetIsLong();

        void SetIsLong(bool value);

        bool GetIsUnicode();

        void SetIsUnicode(bool value);

        int GetCodePage();

        void SetCodePage(int value);

        bool GetIsHyperlink();

        void SetIsHyperlink(bool value);

        bool GetIsRequired();

        void SetIsRequired(bool value);

        bool GetAllowZeroLength();

        void SetAllowZeroLength(bool value);

        int GetFlags();

        void SetFlags(int value);

        int GetColumnIndex();

        void SetColumnIndex(int value);

        int GetFixedOffset();

        void SetFixedOffset(int value);

        int GetVariableIndex();

        void SetVariableIndex(int value);

        byte[] GetDefaultData();

        void SetDefaultData(byte[] value);

        int GetCollation();

        void SetCollation(int value);

        bool GetIsSorted();

        void SetIsSorted(bool value);

        bool GetIsUpdatable();

        void SetIsUpdatable(bool value);

        bool GetIsVersioned();

        void SetIsVersioned(bool value);

        bool GetIsReplicated();

        void SetIsReplicated(bool value);

        bool GetIsModified();

        void SetIsModified(bool value);

        void Clear();

        /// <summary>
        /// SetIsDeleted has no matching getter in this interface, so deletion state can't be read
        /// back through it.
        /// </summary>
        void SetIsDeleted(bool value);

        /// <summary>
        /// Reset's keepData and keepFlags are independent, which gives four combinations, from
        /// keeping both to keeping neither.
        /// </summary>
        void Reset(bool keepData, bool keepFlags);

        void Load(byte[] data);

        void Read(byte[] buffer, int offset, int count);

        /// <summary>
        /// ReadAt takes the same buffer, offset and count as Read, plus a position.
        /// </summary>
        void ReadAt(
            byte[] buffer,
            int offset,
            int count,
            int position
        );

        int GetLength();

        /// <summary>
        /// Write, WriteData with an append flag, and WriteAt with a position are three separate
        /// ways to put bytes into the field.
        /// </summary>
        void Write(byte[] data);

        void Flush();

        void SetBufferState(BufferState state);

        BufferState GetBufferState();

        void Commit();

        void ReportError(CodedException error);

        void ReportWarning(CodedException warning);

        void WriteData(byte[] data, bool append);

        /// <summary>
        /// Fail and ReportError both take a CodedException, but only Fail sits beside Commit and
        /// Rollback as a way to end a change.
        /// </summary>
        void Fail(CodedException error);

        void Rollback();

        void WriteAt(int position, byte[] data);
    }
}
