/*
 * Reads and writes a SEQUENCE of an integer version followed by an EncryptedContentInfo.
 * ContentInfo creates one for the encrypted-data content type, and Version is written exactly as
 * stored.
 */
using System;

namespace QueryRewriting
{
    internal sealed class EncryptedData
    {
        public int Version = 0;
        internal EncryptedContentInfo Content = new EncryptedContentInfo();

        public void ReadEncryptedData(AsnParser a)
        {
            a.BeginSequence();
            this.Version = a.DecodeInteger();
            Content.ReadEncryptedContentInfo(a);
            a.EndSequence();
        }

        public void WriteEncryptedData(AsnBuilder a)
        {
            a.BeginSequence();
            a.WriteInteger(this.Version);
            Content.WriteEncryptedContentInfo(a);
            a.EndSequence();
        }
    }
}
