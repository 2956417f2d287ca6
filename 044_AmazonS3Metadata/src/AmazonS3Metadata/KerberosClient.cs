/*
 * Wraps one Kerberos object from the referenced library and forwards each call to it unchanged.
 * The constructor creates that object and Close disposes it, so instance methods belong between
 * the two calls. The static methods forward to static members of the same library type and need no
 * instance.
 */
using System.Net.Security;
using evdefen.jutilities.cs;
using AmazonS3Metadata;

namespace AmazonS3Metadata
{
  	internal sealed class KerberosClient
    {
    	public KerberosClient()
    	{
      		this.kerberos = new nsoftware.Sys.Internal.Public.Kerberos();
    	}
  
    	/// <summary>
    	/// Disposes the object created in the constructor.
    	/// </summary>
    	public void Close()
    	{
      		this.kerberos.Dispose();
		}
  		
		public static void SetCacheEnabled(bool enabled)
    	{
      		nsoftware.Sys.Internal.Public.Kerberos.SetCacheCredentials(enabled);
    	}
  
    	public static bool IsCacheEnabled()
    	{
      		bool enabled = nsoftware.Sys.Internal.Public.Kerberos.GetCacheCredentials();
      		return enabled;
    	}
  
    	public static void ClearCachedCredentials()
    	{
      		nsoftware.Sys.Internal.Public.Kerberos.ReleaseCachedCredentials();
    	}
  
    	public static int GetCredentialLifetime()
    	{
      		int lifetime = nsoftware.Sys.Internal.Public.Kerberos.GetCredentialExpiration();
      		return lifetime;
    	}
  
    	public static void SetCredentialLifetime(int lifetime)
    	{
      		nsoftware.Sys.Internal.Public.Kerberos.SetCredentialExpiration(lifetime);
    	}
  
    	public bool IsKerberos()
    	{
      		bool isKerberos = this.kerberos.IsKerberos();
      		return isKerberos;
    	}
  
    	public void SetProtocol(string protocol)
    	{
      		this.kerberos.SetProtocol(protocol);
    	}
  
    	public void SetCredentials(string user, string password, string domain)
    	{
      		this.kerberos.SetCredentials(user, password, domain);
    	}
  
    	public void AcquireCredentials(string principal, bool useCurrentUser)
    	{
      		this.kerberos.AcquireCredentials(principal, useCurrentUser);
    	}
  
    	public string GetUserName()
    	{
      		string userName = this.kerberos.GetUserName();
      		return userName;
    	}
  
    	/// <summary>
    	/// The input token and flags pass straight through, and both the returned flag and
    	/// outputToken come back from the library call unchanged.
    	/// </summary>
    	public bool Authenticate(string target, bool mutualAuth, bool delegation, byte[] inputToken, out byte[] outputToken)
    	{
      		bool done = this.kerberos.Authenticate(target, mutualAuth, delegation, inputToken, out outputToken);
      		return done;
    	}
  
    	public byte[] Sign(byte[] data)
    	{
      		byte[] signature = this.kerberos.Sign(data);
      		return signature;
    	}
  
    	public string GetDefaultRealm(string host)
    	{
      		string realm = this.kerberos.GetDefaultRealm(host);
      		return realm;
    	}
    
    	/// <summary>
    	/// Set in the constructor and used by every instance method.
    	/// </summary>
    	nsoftware.Sys.Internal.Public.Kerberos kerberos = null;
  	}
}
