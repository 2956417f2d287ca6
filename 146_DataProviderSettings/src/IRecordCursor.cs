/*
 * Record interfaces built from small capability contracts: field metadata, versioning, raw bytes,
 * key counts, keyed access, filtering and source info. Cursors, writers, readers, batches and
 * filters each add one Counter accessor, the pager adds a RecordPage, and the table adds six
 * counters. IRecordBytes.GetBytes is reachable from every composite here.
 */
namespace DataProviderSettings {
    internal interface IRecordCursor : IRecordMeta, IRecordVersioned, IRecordBytes {
        Counter GetPosition();
    }

    internal interface IRecordSource {
        RecordSourceInfo GetSource();
    }

    internal interface IRecordWriter : IRecordMeta, IRecordKeyed, IRecordBytes {
        Counter GetWrittenCount();
    }

    internal interface IRecordKey {
        Counter GetKeyCount();
    }

    internal interface IRecordMeta {
        IFieldSet GetFields();
    }

    /// <summary>
    /// IRecordFilter already extends IRecordKeyed, IRecordBytes and IRecordKey, so listing them
    /// again here adds no members.
    /// </summary>
    internal interface IRecordTable : IRecordFilter, IRecordKeyed, IRecordBytes, IRecordKey {
        Counter GetRowCount();
        Counter GetColumnCount();
        Counter GetIndexCount();
        Counter GetKeyColumnCount();
        Counter GetPageCount();
        Counter GetFreeCount();
    }

    internal interface IRecordReader : IRecordKeyed, IRecordBytes, IRecordSource {
        Counter GetReadCount();
    }

    internal interface IRecordBatch : IRecordVersioned, IRecordBytes, IRecordKey {
        Counter GetBatchSize();
    }

    internal interface IRecordPager : IRecordVersioned, IRecordBytes, IRecordSource {
        RecordPage GetPage();
    }

    /// <summary>
    /// Describes a field layout by count, offset and length, each as a Counter.
    /// </summary>
    internal interface IFieldSet {
        Counter GetFieldCount();
        Counter GetOffset();
        Counter GetLength();
    }

    internal interface IRecordBytes {
        byte[] GetBytes();
    }

    internal interface IRecordFilter : IRecordKeyed, IRecordBytes, IRecordKey {
        Counter GetMatchCount();
    }
}
