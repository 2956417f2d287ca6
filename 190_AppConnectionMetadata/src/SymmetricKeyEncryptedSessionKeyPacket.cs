/*
 * Holds a version, a symmetric algorithm byte, a string-to-key specifier and optional encrypted
 * key bytes, and reads and writes them in that order. Getters call EnsureParsed first.
 * EncryptSessionKey derives a key from a password through the specifier and, when encrypted key
 * bytes are present, decrypts them with that key to give the final key.
 */
using System;

namespace App.ConnectionMetadata
{
    internal sealed class SymmetricKeyEncryptedSessionKeyPacket : MpiWriter
    {
        private int _version;
        private byte _symmetric_algorithm;
        private StringToKeySpecifier _string_to_key = new StringToKeySpecifier();
        private ByteBuffer _encrypted_key = new ByteBuffer();

        /// <summary>
        /// Defaults are version 4 and algorithm value 3; Parse overwrites both.
        /// </summary>
        public SymmetricKeyEncryptedSessionKeyPacket()
        {
            this.SetTag(3);
            this._version = 4;
            this._symmetric_algorithm = 3;
        }

        public int Version()
        {
            EnsureParsed();
            int ret = this._version;
            return ret;
        }

        public byte GetSymmetricAlgorithm()
        {
            EnsureParsed();
            byte ret = this._symmetric_algorithm;
            return ret;
        }

        /// <summary>
        /// Marks the packet changed only when the value actually differs.
        /// </summary>
        public void SetSymmetricAlgorithm(byte algorithm)
        {
            if (this._symmetric_algorithm != algorithm)
            {
                this._symmetric_algorithm = algorithm;
                MarkChanged();
            }
        }

        public StringToKeySpecifier GetStringToKey()
        {
            EnsureParsed();
            StringToKeySpecifier ret = this._string_to_key;
            return ret;
        }

        public byte[] EncryptedKeyBytes()
        {
            EnsureParsed();
            byte[] ret = this._encrypted_key.GetBytes();
            return ret;
        }

        public int EncryptedKeyLength()
        {
            EnsureParsed();
            int ret = this._encrypted_key.GetLength();
            return ret;
        }

        /// <summary>
        /// The derived key, KeyBytesOfAlgorithm bytes long, is written into session_key. If the
        /// packet carries encrypted key bytes, they are decrypted in CFB with that key and a zero
        /// IV of n bytes, and the result replaces session_key; otherwise the derived key is the
        /// result. Failures are rewrapped with code 130.
        /// </summary>
        public void EncryptSessionKey(string password, HashState session_key)
        {
            try
            {
                GetStringToKey().DeriveKey(session_key, password, OpenPGPTools.KeyBytesOfAlgorithm(this._symmetric_algorithm));

                if (EncryptedKeyBytes() != null && EncryptedKeyLength() > 0)
                {
                    CfbBlockCipher cipher = OpenPGPTools.CreateCipher((int)this._symmetric_algorithm,
                            session_key.GetBytes(),
                            new byte[OpenPGPTools.NumBitsOfAlgorithm((int)this._symmetric_algorithm) / 8], true,
                            System.Security.Cryptography.CipherMode.CFB,
                            System.Security.Cryptography.PaddingMode.None);
                    session_key.SetBytes(cipher.DecryptBlock(EncryptedKeyBytes(), 0, EncryptedKeyLength(), true));
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, OpenPGPTools.GetStringOfError(130));
            }
        }

        protected internal override void WriteTo(ByteBuffer dbuf)
        {
            MpiWriter.WriteNumber(dbuf, this._version, 1);
            // The mask turns the byte into an int from 0 to 255 before it is written as one byte.
            MpiWriter.WriteNumber(dbuf, this._symmetric_algorithm & 255, 1);
            MpiWriter.WriteStringToKey(dbuf, this._string_to_key);

            if (this._encrypted_key.GetLength() >= 0)
            {
                dbuf.AddBytes(this._encrypted_key.GetBytes(), this._encrypted_key.GetLength());
            }
        }

        /// <summary>
        /// Reads the fields in the same order WriteTo writes them, with the encrypted key last
        /// through ReadBody with -1. A version other than 4 throws 108 only after every field has
        /// been read.
        /// </summary>
        protected internal override void Parse()
        {
            this._version = this.ReadNumber(1);
            this._symmetric_algorithm = (byte)this.ReadNumber(1);
            ReadStringToKey(this._string_to_key);
            this._encrypted_key.Reset();
            this.ReadBody(this._encrypted_key, -1);

            if (this._version != 4)
            {
                ByteBuffer message = new ByteBuffer();
                message.SetString("Do not support version ");
                message.AppendNumber(this._version);
                message.AppendString(" symmetric key encrypted session key packet.");
                throw new PgpException(108, message.GetString());
            }
        }

        /// <summary>
        /// The getter calls may trigger parsing before the fields are dumped.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            dump.AppendString("\r\n\tVersion: ");
            dump.AppendNumber(Version());
            dump.AppendString("\r\n\tSymmetric Algorithm: ");
            dump.AppendString(OpenPGPTools.NameOfAlgorithm(this.GetSymmetricAlgorithm()));
            dump.AppendString("\r\n\tS2K: ");
            dump.AppendString(this._string_to_key.ToString());
            dump.AppendString("\r\n\tEncrypted Session Key: ");
            OpenPGPTools.AppendHex(EncryptedKeyBytes(), EncryptedKeyLength(), dump);
            string ret = dump.GetString();
            return ret;
        }
    }
}
