/*
 * Creates a new SugarQueryProvider on every CreateProvider call; CommandRegistry registers this
 * factory.
 */
using System.Data.SqlTypes;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace App.Records {
internal sealed class SugarProviderFactory : ProviderFactoryBase {
	public override QueryProviderBase CreateProvider() {
    QueryProviderBase provider = new SugarQueryProvider();
	  return provider;
	}
}

}  // END NAMESPACE
