/*
 * Lets PgpKey.ResolvePassphrase ask for a passphrase, read back from passphrase[0].
 */
namespace Archiving
{
	internal abstract class PgpKeyCallbacks : AuthenticatorBase
	{
		public abstract void RequestPassphrase(string userId, string keyId, string[] passphrase);
		public PgpKeyCallbacks(object context) : base(context)
		{
		}
	}
}
