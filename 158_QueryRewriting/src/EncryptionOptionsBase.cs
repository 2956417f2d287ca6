/*
 * Default encryption options for the decryptors. Every setter ignores its value. GetUseOaep
 * returns false and the digest and MGF getters return empty strings, so a subclass overrides only
 * what it needs.
 */
namespace QueryRewriting
{
	/// <summary>
	///	The EncryptionOptionsBase class.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	internal class EncryptionOptionsBase : XmlTransformTask, IEncryptionOptions
	{
		public EncryptionOptionsBase(object owner, object state) : base(owner, state)
		{
		}
		
		public virtual void SetCipherParams(string id, int type, string mimeType)
		{
		}
		
		public virtual void SetAlgorithm(string algorithm)
		{
		}
		
		/// <summary>
		/// Returns 3DES when Platform.IsTripleDesAllowed is true, otherwise AES256.
		/// </summary>
		public virtual string GetDefaultAlgorithm()
		{
			string result = Platform.IsTripleDesAllowed() ? "3DES" : "AES256";
			return result;
		}
		
		public virtual void SetUseOaep(bool useOaep)
		{
		}
		
		public virtual bool GetUseOaep()
		{
			bool result = false;
			return result;
		}
		
		public virtual void SetDigestMethod(string digestMethod)
		{
		}
		
		public virtual string GetDigestMethod()
		{
			string result = "";
			return result;
		}
		
		public virtual void SetMgfAlgorithm(string mgfAlgorithm)
		{
		}
		
		public virtual string GetMgfAlgorithm()
		{
			string result = "";
			return result;
		}
	} // class EncryptionOptionsBase
} // namespace QueryRewriting
