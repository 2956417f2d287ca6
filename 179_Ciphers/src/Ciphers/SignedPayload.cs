/*
 * Holds a name, a byte payload and an active flag, and exposes each through a getter. SetBytes
 * stores the result of ByteConverter.Duplicate rather than the argument itself. Clone uses
 * MemberwiseClone, so a clone shares the name holder and the byte array reference with its source.
 * Two static helpers guard a hash read and a service description assignment behind a key XOR check
 * test.
 */
using System.Security;
using System.Security.Cryptography;
using System.ServiceProcess;

namespace Ciphers
{
    internal sealed class SignedPayload : EncodedRecord
    {
        private byte[] bytes;
        private FileTimeStream.NameHolder nameHolder;

        [SecuritySafeCritical]
        static SignedPayload()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        public SignedPayload(string name, byte[] data, bool active)
        {
            this.nameHolder = new FileTimeStream.NameHolder();
            this.nameHolder.Name = name;
            this.bytes = data;
            this.isActive = active;
        }

        public string GetText()
        {
            return this.nameHolder.Name;
        }

        public byte[] GetBytes()
        {
            return this.bytes;
        }

        public bool GetFlag()
        {
            return this.isActive;
        }

        public void SetBytes(byte[] data)
        {
            this.bytes = ByteConverter.Duplicate(data);
        }

        public override object Clone()
        {
            // A clone shares the same name holder, so a name change made through either object
            // shows in both.
            return this.MemberwiseClone();
        }

        [SecuritySafeCritical]
        internal static byte[] ComputeHash<T0>(T0 algorithm, int key, int check) where T0 : HashAlgorithm
        {
            if ((key ^ check) != 111)
                return null;
            // HashAlgorithm throws when Hash is read before a computation has finished, so this
            // must follow a completed hash.
            return algorithm.Hash;
        }

        [SecuritySafeCritical]
        internal static void SetDescription<T0, T1>(T0 installer, T1 description, short key, char check) where T0 : ServiceInstaller where T1 : class
        {
            // The description is cast to string, so a non-string argument throws when the XOR
            // check equals 92.
            if ((key ^ check) == 92)
                installer.Description = (string)(object)description;
        }
    }
}
