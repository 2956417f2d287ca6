/*
 * Declares writes of raw bytes, text, indexed text, a name and a tag.
 */
using System;

namespace SapConnector
{
    interface IByteWriter
    {
        void WriteBytes(byte[] data);
        void WriteText(String text);
        void WriteEntry(int index, String text);
        void WriteName(String name);
        void WriteTag(String tag);
    }
}
