/*
 * Receives a target folder, then file payloads with name, path, type and flags.
 */
using System;

namespace SapConnector
{
    interface IFileSink
    {
        void SetFolder(String folder);

        void WriteFile(byte[] data, String name, String path, String type, bool[] flags);
    }
}
