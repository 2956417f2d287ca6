/*
 * Hook whose StoreSecretKey may replace passphrase[0]; PgpKey.WritePassphrase unlocks with
 * whatever that element holds afterwards.
 */
using System;
namespace QueryRewriting
{
	internal abstract class KeyStore: CryptoSettings
	{
		public abstract void StoreSecretKey(System.String userId, System.String keyInfo, System.String keyId, System.String[] passphrase);
		public KeyStore(System.Object settings)
			: base(settings)
		{
		}
	}
}
