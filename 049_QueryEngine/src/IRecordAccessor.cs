/*
 * Declares a single accessor over a record. It has typed read and write pairs for strings, ints,
 * bools, ticks and payload bytes, followed by buffer operations that load, copy, save and flush
 * byte data. How values map to bytes, and which calls must come first, is left to the implementing
 * class.
 */
namespace QueryEngine
{
    internal interface IRecordAccessor
    {
        object ReadObject();
        void WriteObject(object value);
        string ReadString();
        void WriteString(string value);
        int ReadInt();
        void WriteInt(int value);
        string ReadLabel();
        void WriteLabel(string label);
        int ReadCount();
        void WriteCount(int count);
        /// <summary>
        /// Unlike its neighbours, ReadEnabled has no matching write method.
        /// </summary>
        bool ReadEnabled();
        bool ReadVisible();
        void WriteVisible(bool visible);
        bool ReadLocked();
        void WriteLocked(bool locked);
        long ReadTicks();
        void WriteTicks(long ticks);
        bool ReadActive();
        void WriteActive(bool active);
        bool ReadReady();
        void WriteReady(bool ready);
        bool ReadHidden();
        void WriteHidden(bool hidden);
        int ReadPriority();
        void WritePriority(int priority);
        bool ReadSelected();
        void WriteSelected(bool selected);
        int ReadDepth();
        void WriteDepth(int depth);
        bool ReadExpanded();
        void WriteExpanded(bool expanded);
        bool ReadDirty();
        void WriteDirty(bool dirty);
        int ReadIndex();
        void WriteIndex(int index);
        bool ReadOpen();
        void WriteOpen(bool open);
        bool ReadMarked();
        void WriteMarked(bool marked);
        bool ReadBlocked();
        void WriteBlocked(bool blocked);
        int ReadScore();
        void WriteScore(int score);
        int ReadSize();
        void WriteSize(int size);
        int ReadRank();
        void WriteRank(int rank);
        int ReadWeight();
        void WriteWeight(int weight);
        byte[] ReadPayload();
        void WritePayload(byte[] payload);
        int ReadKey();
        void WriteKey(int key);
        bool ReadFlagA();
        void WriteFlagA(bool value);
        bool ReadFlagB();
        void WriteFlagB(bool value);
        bool ReadFlagC();
        void WriteFlagC(bool value);
        bool ReadFlagD();
        void WriteFlagD(bool value);
        bool ReadFlagE();
        void WriteFlagE(bool value);
        void Reset();
        void SetStrict(bool strict);
        void SetPair(bool first, bool second);
        void LoadBytes(byte[] data);
        /// <summary>
        /// LoadRange takes the slice that starts at offset and runs for count bytes, and CopyRange
        /// adds a position argument to the same slice.
        /// </summary>
        void LoadRange(byte[] data, int offset, int count);
        void CopyRange(byte[] data, int offset, int count, int position);
        int ReadCursor();
        void SaveBytes(byte[] data);
        void Flush();
        void AttachBuffer(ByteBuffer buffer);
        ByteBuffer GetBuffer();
        void Rewind();
        /// <summary>
        /// Bind, Unbind and Attach each take a CodecException as an argument rather than returning
        /// one, so errors are handed to the accessor.
        /// </summary>
        void Bind(CodecException error);
        void Unbind(CodecException error);
        void WriteBytes(byte[] data, bool flag);
        void Attach(CodecException error);
        void Commit();
        /// <summary>
        /// WriteChunk addresses a chunk by an int index rather than by an offset.
        /// </summary>
        void WriteChunk(int index, byte[] chunk);
    }
}
