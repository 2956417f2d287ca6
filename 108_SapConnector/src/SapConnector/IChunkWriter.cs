/*
 * Declares indexed text writes, payload writes carrying name, path, type and flags, and name and
 * path setters.
 */
using System;

namespace SapConnector
{
    interface IChunkWriter
    {
        void WriteChunkIndexed(int index, String value);

        void WriteChunk(byte[] data, String name, String path, String type, bool[] flags);

        void SetChunkName(String name);

        void SetChunkPath(String path);
    }
}
