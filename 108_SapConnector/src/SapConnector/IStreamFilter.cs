/*
 * Declares a byte stream stage that reports whether it is open, reads and writes byte ranges, and
 * makes framed writes with flags. It exposes its handle and state as plain objects and is
 * configured through query arguments, separate setters and a reset.
 */
using System;

namespace SapConnector
{
    interface IStreamFilter
    {
        bool IsOpen();
        int ReadBytes(byte[] buffer, int offset, int count);
        void WriteBytes(byte[] buffer, int offset, int count);
        void WriteFramed(byte[] buffer, int offset, int count, int flags);
        Object GetHandle();
        Object GetState();
        void Configure(QueryArgs args);
        void SetName(String name);
        void SetPath(String path);
        void SetFlag(bool value);
        void SetColumn(ColumnSpec column);
        void SetValue(Object value);
        void SetIndex(int index);
        void SetRow(FieldSpec row);
        void SetBuffered(bool value);
        void SetSync(bool value);
        /// <summary>
        /// The sink is typed as IFileSink, so it receives a folder and then file payloads with
        /// name, path, type and flags.
        /// </summary>
        void SetSink(SapConnector.IFileSink sink);
        void Reset();
        void SetEnabled(bool value);
    }
}
