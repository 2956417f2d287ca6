/*
 * Declares writes of indexed text, named payloads with flags, a header, a footer and keyed bytes.
 */
using System;

namespace SapConnector
{
    interface IBufferWriter
    {
        void WriteSlot(int index, String value);
        void WriteSink(byte[] data, String name, String path, String type, bool[] flags);

        void SetHeader(String header);


        void SetFooter(String footer);

        void WriteKeyed(String key, byte[] data);
    }
}
