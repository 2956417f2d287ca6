/*
 * Settings shared by the sheet readers: how many rows to fetch per batch, a MaxRows limit where -1
 * means unlimited, a starting row offset and flags.
 */
using System;

namespace rxo200P
{
    internal sealed class XlsxReadOptions
    {

        public string Name;

        public int BatchSize = 1024;

        public int MaxRows = -1;

        public int Offset = 0;

        public XlsxReadFlags Flags = new XlsxReadFlags();

    }
}
