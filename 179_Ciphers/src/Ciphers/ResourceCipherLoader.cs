/*
 * Derives from HmacBase with a string decoded from StringTable2 and the given key; the
 * parameterless form passes null.
 */
using System.Security;
namespace Ciphers
{
	internal sealed class ResourceCipherLoader : HmacBase
	{
		public ResourceCipherLoader() : this((byte[]) null)
		{
		}
		
		public ResourceCipherLoader(byte[] b) : 
			base(StringTable2.DecodeString(1617502847, typeof(ChildContainer), 5), b)
		{
		}

		[SecuritySafeCritical]
		static ResourceCipherLoader()
		{
			ResourceProvider.RegisterResourceResolver();
		}
	}
}
