/*
 * Declares packet writes of a byte range by offset and length, or of a whole array with an append
 * flag. It also declares indexed and record text writes and a finish step that takes a name.
 */
using System;

namespace SapConnector
{
    interface IPacketWriter
    {
        void WritePacket(byte[] data, String name, String path, String type, int offset, int length);
        void WritePacketFlagged(byte[] data, String name, String path, String type, bool append);
        void WritePacketIndexed(int index, String value);
        void WritePacketRecord(String name, Int32 index, String value, Int32 length);
        void FinishPacket(String name);
    }
}
