/*
 * Produces a 96-byte master key and caches it for later calls. A local key-encryption key is read
 * through HyN.U or, when nothing comes back, generated at random and written with HyN.HM. The
 * stored master key is then looked up in the admin key collection and decrypted with that local
 * key. If none is found, a new random master key is generated, encrypted with AesHelper.Encrypt
 * and saved through RunCommand.
 */
using System.Security.Cryptography;
namespace ApiScript.Translation
{
    internal class EncryptionKeyProvider : CredentialKeyProviderBase
    {
        private readonly string keyLocation;

        private byte[] masterKey = null;

        public EncryptionKeyProvider(CommandExecutor c, string d)
        {
            this.credentialStore = c;
            this.keyLocation = d;
        }

        public override byte[] GetMasterKey()
        {
            byte[] result;
            if (this.masterKey != null)
            {
                result = this.masterKey;
            }
            else
            {
                byte[] array = new byte[0];
                bool t;
                // HyN.U is called only when StringHelper.z(keyLocation) holds; otherwise array
                // stays empty and a new local key is generated below.
                if (!(t = !StringHelper.z(this.keyLocation)))
                {
                    array = HyN.U(HyU.y, this.keyLocation, 2);
                }
                if (!(t = (array.Length != 0)))
                {
                    array = new byte[96];
                    new RNGCryptoServiceProvider().GetBytes(array);
                    HyN.HM(HyU.y, array, this.keyLocation, 2);
                }
                byte[] array2 = null;
                ChunkList<BsonNode> chunks = this.credentialStore.FindDocuments(CredentialKeyProviderBase.AdminDatabase, CredentialKeyProviderBase.KeyVaultNamespace);
                for (int i = 0; t = (i < chunks.Fx()); i++)
                {
                    BsonNode node;
                    // Uses the first document whose KeyName child exists and whose value
                    // StringHelper.Jz turns into a non-null array; later documents are not
                    // examined.
                    if ((t = (((node = chunks.xp(i)).FindChildByName(CredentialKeyProviderBase.KeyName) != null))) && (t = (((array2 = StringHelper.Jz(node.FindChildByName(CredentialKeyProviderBase.KeyName).Value.ToString())) != null))))
                    {
                        this.masterKey = AesHelper.Decrypt(array, array2, 0, array2.Length);
                        break;
                    }
                }
                // Also reached when Jz yields an empty array. The decrypted value is then replaced
                // by a new random key, and that key is written back.
                if (!(t = (array2 != null && array2.Length != 0)))
                {
                    this.masterKey = new byte[96];
                    new RNGCryptoServiceProvider().GetBytes(this.masterKey);
                    array2 = AesHelper.Encrypt(array, this.masterKey, 0, this.masterKey.Length);
                    DocumentList<Document> documents = new DocumentList<Document>();
                    documents.Add(new ColumnReference(CredentialKeyProviderBase.KeyName, new LiteralExpression(new TypedValue(1, array2, null))));
                    this.credentialStore.RunCommand(CredentialKeyProviderBase.AdminDatabase, CredentialKeyProviderBase.KeyVaultNamespace, documents);
                }
                result = this.masterKey;
            }
            return result;
        }
    }
}
