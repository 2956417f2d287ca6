/*
 * Declares the passphrase hook; PgpKeyEntry applies whatever the implementer leaves in
 * passphrase[0].
 */
namespace ConnectionProperties
{
	internal abstract class PgpPassphraseProvider : EmptyBytes
	{
		public PgpPassphraseProvider(object owner) : base(owner)
		{
		}
		public abstract void ProvidePassphrase(string secretKeyText, string publicKeyText, string[] passphrase);
	}
}
