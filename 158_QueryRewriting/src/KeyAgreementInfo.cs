/*
 * Reads and writes, under a caller-chosen tag, a version, an explicit [0] originator
 * KeyIdentifierChoice, explicit [1] user keying material, an algorithm element and a SEQUENCE of
 * KeyEncryptionInfo entries. Read and write visit these parts in the same fixed order and check
 * none of them for presence.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class KeyAgreementInfo
    {
        /// <summary>
        /// Starts at 3 but is overwritten by the decoded version.
        /// </summary>
        public int Version = 3;
        public KeyIdentifierChoice OriginatorChoice = new KeyIdentifierChoice();
        public byte[] UserKeyingMaterial = null;
        public AsnElement Algorithm = new AsnElement();
        public List<KeyEncryptionInfo> RecipientEncryptedKeys = new List<KeyEncryptionInfo>();

        public void ReadKeyAgreementInfo(AsnParser a, int tag)
        {
            a.BeginElement(tag);
            this.Version = a.DecodeInteger();
            a.BeginElement(160);
            OriginatorChoice.ReadKeyIdentifierChoice(a);
            a.EndElement();
            a.BeginElement(161);
            this.UserKeyingMaterial = a.ReadContent();
            a.EndElement();
            Algorithm.k(a);
            a.BeginSequence();
            // Entries are appended to RecipientEncryptedKeys without clearing it, so reading twice
            // into one instance accumulates entries.
            while (a.HasMoreChildren())
            {
                KeyEncryptionInfo key = new KeyEncryptionInfo();
                key.ReadKeyEncryptionInfo(a);
                RecipientEncryptedKeys.Add(key);
            }
            a.EndSequence();
            a.EndElement();
        }

        public void WriteKeyAgreementInfo(AsnBuilder a, int tag)
        {
            a.BeginElement(tag);
            a.WriteInteger(this.Version);
            a.BeginElement(160);
            OriginatorChoice.WriteKeyIdentifierChoice(a);
            a.EndElement();
            a.BeginElement(161);
            a.WriteOctetString(this.UserKeyingMaterial);
            a.EndElement();
            Algorithm.B(a);
            a.BeginSequence();
            for (int i = 0; i < RecipientEncryptedKeys.Count; ++i)
            {
                KeyEncryptionInfo key = RecipientEncryptedKeys[i];
                key.WriteKeyEncryptionInfo(a);
            }
            a.EndSequence();
            a.EndElement();
        }        
    }
}
