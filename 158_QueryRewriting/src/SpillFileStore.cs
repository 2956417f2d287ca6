/*
 * Creates, reopens and deletes temporary spill files, optionally encrypting their contents.
 * CreateFile opens a tracked writer, and OpenReader closes that writer and opens a reader on the
 * same path with the same key. DisposeAll deletes every tracked file. A ProcessExit handler is
 * registered on the first file creation so leftovers are deleted at shutdown, and DisposeAll
 * removes that handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal class SpillFileStore : ISerializationContext
    {
        private readonly string directory;
        private readonly byte[] encryptionKey;
        /// <summary>
        /// Every file created and not yet deleted. DisposeAll walks this list, so a writer removed
        /// by DeleteFile is not deleted twice.
        /// </summary>
        private readonly ValueList<SpillFileStore.SpillFileWriter> writers;
        /// <summary>
        /// Non-null only while registered with ProcessExit; this keeps registration to one per
        /// store.
        /// </summary>
        private EventHandler exitHandler;
        public SpillFileStore(string directory, byte[] encryptionKey)
        {
            this.directory = directory;
            this.encryptionKey = encryptionKey;
            writers = new ValueList<SpillFileStore.SpillFileWriter>();
        }
        public IBinaryWriter CreateFile()
        {
            // With a directory, a random name is made inside it. Without one, Path.GetTempFileName
            // creates an empty file, which the writer then opens with FileMode.Create and
            // overwrites.
            string path = this.directory != null ? Path.Combine(this.directory, Path.GetRandomFileName()) : Path.GetTempFileName();
            SpillFileStore.SpillFileWriter writer = new SpillFileStore.SpillFileWriter(path, encryptionKey);
            writers.Add(writer);
            if (exitHandler == null)
            {
                exitHandler = new EventHandler(OnProcessExit);
                AppDomain.CurrentDomain.ProcessExit += exitHandler;
            }
            return writer;
        }
        public IBinaryReader OpenReader(IBinaryWriter file)
        {
            // Only writers made by this store can be reopened; any other IBinaryWriter fails the
            // cast.
            SpillFileStore.SpillFileWriter writer = (SpillFileStore.SpillFileWriter)file;
            // The writer is closed first so its buffered data reaches the file and its exclusive
            // FileShare.None handle is released before reading.
            writer.Close();
            return new SpillFileStore.SpillFileReader(writer.GetPath(), encryptionKey);
        }
        public void DeleteFile(IBinaryWriter file)
        {
            SpillFileStore.SpillFileWriter writer = (SpillFileStore.SpillFileWriter)file;
            writer.DeleteFile();
            writers.Remove(writer);
        }
        public void DisposeAll()
        {
            for (int index = 0; index < writers.Count; index++)
            {
                writers.GetAt(index).DeleteFile();
            }
            writers.Clear();
            if (exitHandler != null)
            {
                try
                {
                    // Unsubscribing from ProcessExit is wrapped in a catch so cleanup always
                    // finishes and the handler field is cleared.
                    AppDomain.CurrentDomain.ProcessExit -= exitHandler;
                }
                catch (Exception)
                {
                }
                exitHandler = null;
            }
        }
        private void OnProcessExit(object sender, EventArgs e)
        {
            DisposeAll();
        }
        public sealed class SpillFileWriter : IBinaryWriter
        {
            private readonly string path;
            private readonly BinaryWriter writer;
            internal SpillFileWriter(string path, byte[] key)
            {
                this.path = path;
                // FileShare.None keeps other opens out until Close; OpenReader relies on closing
                // first.
                Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                if (key != null)
                {
                    // Encryption wraps the file stream, so every later Write goes through the
                    // encrypting stream.
                    writer = new BinaryWriter(ScriptFileWriter.CreateEncryptingStream(stream, key));
                }
                else
                {
                    writer = new BinaryWriter(stream);
                }
            }
            internal string GetPath()
            {
                return this.path;
            }
            public void WriteInt32(int value)
            {
                writer.Write(value);
            }
            public void WriteInt64(long value)
            {
                writer.Write(value);
            }
            public void WriteDouble(double value)
            {
                writer.Write(value);
            }
            public void WriteBool(bool value)
            {
                writer.Write(value);
            }
            /// <summary>
            /// Only the low 8 bits are kept, so 300 is written as 44; ReadByte returns 0 to 255.
            /// </summary>
            public void WriteByte(int value)
            {
                writer.Write((byte)value);
            }
            /// <summary>
            /// The value is truncated to 16 bits; ReadInt16 sign-extends it back into an int.
            /// </summary>
            public void WriteInt16(int value)
            {
                writer.Write((short)value);
            }
            /// <summary>
            /// The layout is an Int32 length followed by UTF-8 bytes, with -1 standing for null.
            /// "abc" becomes 3 and then three bytes, and the empty string becomes 0 with no bytes.
            /// SpillFileReader.ReadString reverses this.
            /// </summary>
            public void WriteString(string value)
            {
                if (value == null)
                {
                    WriteInt32(-1);
                }
                else
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(value);
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }
            }
            /// <summary>
            /// Same length-prefixed layout as WriteString, with -1 for null and the raw bytes
            /// written unchanged.
            /// </summary>
            public void WriteBytes(byte[] value)
            {
                if (value == null)
                {
                    WriteInt32(-1);
                }
                else
                {
                    writer.Write(value.Length);
                    writer.Write(value);
                }
            }
            public void Flush()
            {
                writer.Flush();
            }
            /// <summary>
            /// Errors are swallowed, so closing an already-closed or failed writer is harmless;
            /// DeleteFile and OpenReader both depend on this.
            /// </summary>
            public void Close()
            {
                try
                {
                    writer.Close();
                }
                catch (Exception)
                {
                }
            }
            internal void DeleteFile()
            {
                // The handle is closed before deleting so an open handle does not block
                // File.Delete; a failed delete is ignored.
                Close();
                try
                {
                    File.Delete(this.path);
                }
                catch (Exception)
                {
                }
            }
        }
        public sealed class SpillFileReader : IBinaryReader
        {
            private readonly BinaryReader reader;
            internal SpillFileReader(string path, byte[] key)
            {
                // FileShare.Read lets several readers open the same run file at once.
                Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                if (key != null)
                {
                    this.reader = new BinaryReader(ScriptFileWriter.CreateDecryptingStream(stream, key));
                }
                else
                {
                    this.reader = new BinaryReader(stream);
                }
            }
            public int ReadInt32()
            {
                return this.reader.ReadInt32();
            }
            public long ReadInt64()
            {
                return this.reader.ReadInt64();
            }
            public double ReadDouble()
            {
                return this.reader.ReadDouble();
            }
            public bool ReadBool()
            {
                return this.reader.ReadBoolean();
            }
            public int ReadByte()
            {
                return this.reader.ReadByte();
            }
            public int ReadInt16()
            {
                return this.reader.ReadInt16();
            }
            public string ReadString()
            {
                // Reads the length prefix written by WriteString; a negative length means the
                // stored value was null.
                int length = ReadInt32();
                if (length < 0)
                {
                    return null;
                }
                byte[] bytes = this.reader.ReadBytes(length);
                return Encoding.UTF8.GetString(bytes);
            }
            public byte[] ReadBytes()
            {
                int length = ReadInt32();
                if (length < 0)
                {
                    return null;
                }
                return this.reader.ReadBytes(length);
            }
            public bool HasMore()
            {
                // True while the underlying stream position is before its length.
                return this.reader.BaseStream.Position < this.reader.BaseStream.Length;
            }
            public void Close()
            {
                try
                {
                    this.reader.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
