/*
 * Base for master-key providers: it names the admin database, the key collection and the field
 * that holds the key, and leaves credentialStore and GetMasterKey to subclasses.
 */
namespace ApiScript.Translation
{
    internal abstract class CredentialKeyProviderBase
    {
        public static string KeyVaultNamespace = "EvdeFenDataEncryptionKeys";

        public static string KeyName = "EncryptionKey";

        public static string AdminDatabase = "admin";

        protected internal CommandExecutor credentialStore;

        public abstract byte[] GetMasterKey();
    }
}
