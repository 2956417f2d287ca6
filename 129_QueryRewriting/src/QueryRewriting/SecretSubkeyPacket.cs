/*
 * Reuses all SecretKeyPacket behavior; its constructor calls O(7) after the base constructor's
 * O(5).
 */
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;
namespace QueryRewriting
{
	internal sealed class SecretSubkeyPacket : SecretKeyPacket
	{
		public SecretSubkeyPacket()
		{
			O(7);
		}
	}
}
