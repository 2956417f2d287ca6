/*
 * Mutable record for a login feature: length fields, kind, text, number, status and options, plus
 * zero-filled Id, Signature and Hash arrays of 16, 20 and 32 bytes.
 */
using System;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsLoginFeature
    {
        public long Length = 0;
        public short ShortLength = 0;
        public byte Kind = 0;
        public String Text = "";
        public int Number = 0;
        public byte Status = 0;
        public byte[] Id = new byte[ 16];
        public byte[] Signature = new byte[ 20];
        public byte Options = 0;
        public byte[] Hash = new byte[ 32];
    }
}
#pragma warning restore 1591
