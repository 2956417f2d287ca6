/*
 * Declares blob writes of a byte range or of a whole array with an append flag, along with record
 * and label writes and a finish step that takes a name.
 */
using System;

namespace SapConnector
{
    interface IPayloadWriter
    {
        void WriteBlob(byte[] data, String name, String path, String type, int offset, int length);
        void WriteFileBlob(byte[] data, String name, String path, String type, bool append);
        void WriteRecord(String name, Int32 index, String value, Int32 length);
        void WriteLabel(int index, String label);
        void Finish(String name);
    }
}
