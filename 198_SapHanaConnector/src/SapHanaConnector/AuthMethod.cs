/*
 * Abstract contract for an authentication method: each subclass supplies a name, a password hash,
 * a challenge, data encryption and handling of the server's reply stream.
 */
using System.Runtime;
using EvdeFen.NetWireSql240.DataMember;

namespace SapHanaConnector
{
	internal abstract class AuthMethod
	{
		
		internal abstract byte[] Encrypt(byte[] data);
		
		internal abstract void ProcessResponse(IValueStream stream);
		
		internal abstract string GetName();
		
		internal abstract byte[] ComputeHash(string password);
		
		internal abstract byte[] GetChallenge();
		
		protected AuthMethod()
		{
		}
	}
}
