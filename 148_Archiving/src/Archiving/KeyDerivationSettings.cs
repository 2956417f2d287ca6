/*
 * Wraps a PasswordKeyDeriver so its options can be read and set: the constructor creates the
 * deriver and sets hash code 0, 10000 iterations, key length 1024, an empty password and salt, the
 * derived flag off and derivation mode 1, so a fresh object reports "HMACSHA1" and "PBKDF2" by
 * name. Hash and mode codes are turned into names and back by fixed switch tables that must stay
 * in step. Setters, name conversions and actions rethrow EdiException as ClientException, while
 * getters that only read the deriver do not. Several getters forward to deriver methods with other
 * names, so go by the call each one makes.
 */
using Archiving;
using System;
using System.Web;

#pragma warning disable 1591
#pragma warning disable 1572
#pragma warning disable 0168
#pragma warning disable 0252
#pragma warning disable 0618

namespace Archiving {
	internal class KeyDerivationSettings : KeyDerivationBase ,IDisposable {
	public KeyDerivationSettings():this(null){		}
	/// <summary>
	/// Chains with a null listener and then a null owner, so the deriver is owned by this instance.
	/// </summary>
	public KeyDerivationSettings(KeyDerivationListener eventListener):this(eventListener,null){		}
	/// <summary>
	/// Null after Dispose; any later call that touches the deriver throws NullReferenceException.
	/// </summary>
	private PasswordKeyDeriver native_object;
	private KeyDerivationListener listener;

	public KeyDerivationSettings(KeyDerivationListener eventListener,object owner) {

		listener = eventListener;
		try 
		{
			// owner falls back to this when null, so the deriver always receives a non-null second
			// argument.
			native_object = new PasswordKeyDeriver(this,(owner==null)?this:owner);
			native_object.SetHashAlgorithm(0);
			native_object.SetIterationCount(10000);
			native_object.SetKeyLength(1024);
			native_object.SetPassword(new byte[] { });
			native_object.SetSalt(new byte[] { });
			native_object.SetDerived(false);
			native_object.SetDerivationMode(1);
		}
		catch (EdiException e)    {    }

	}

	#region IDisposable Members

	public  void Dispose() {
		if (native_object!=null) {
			native_object.Dispose();
			native_object =null;
		}
	}

	#endregion
		
		public virtual int GetHashAlgorithmCode() {
			int retVal=native_object.GetHashAlgorithm();
			return retVal;
		}

		/// <summary>
		/// Reads the stored code and looks it up in the table below, e.g. code 4 gives
		/// "HMACSHA512"; a code outside 0 to 9, say 10, throws EdiException inside the try and
		/// leaves as ClientException.
		/// </summary>
		public virtual string GetHashAlgorithmName() {
			int code;
			try 
			{ 
				code=GetHashAlgorithmCode(); 
				switch(code) {
					case(0): return("HMACSHA1");
					case(1): return("HMACSHA224");
					case(2): return("HMACSHA256");
					case(3): return("HMACSHA384");
					case(4): return("HMACSHA512");
					case(5): return("HMACMD5");
					case(6): return("HMACRIPEMD160");
					case(7): return("SHA1");
					case(8): return("MD5");
					case(9): return("MD2");
					default: 
						throw new EdiException(("The Enum value '"+code+"' is invalid."));
				}			 
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetHashAlgorithmCode(int CHA) {
			try 
			{
				native_object.SetHashAlgorithm(CHA);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Names are upper-cased before matching, so "hmacsha256" selects code 2; a null or unknown
		/// name raises EdiException, which the catch wraps. Each name here must map to the code
		/// that GetHashAlgorithmName turns back into the same name.
		/// </summary>
		public virtual void SetHashAlgorithmName(string CHAE) {
			try 
			{
				if(CHAE==null) throw new EdiException("The Enum string value can't be null.");
				switch(CHAE.ToUpper()) {
					case("HMACSHA1"): { SetHashAlgorithmCode(0);break;}
					case("HMACSHA224"): { SetHashAlgorithmCode(1);break;}
					case("HMACSHA256"): { SetHashAlgorithmCode(2);break;}
					case("HMACSHA384"): { SetHashAlgorithmCode(3);break;}
					case("HMACSHA512"): { SetHashAlgorithmCode(4);break;}
					case("HMACMD5"): { SetHashAlgorithmCode(5);break;}
					case("HMACRIPEMD160"): { SetHashAlgorithmCode(6);break;}
					case("SHA1"): { SetHashAlgorithmCode(7);break;}
					case("MD5"): { SetHashAlgorithmCode(8);break;}
					case("MD2"): { SetHashAlgorithmCode(9);break;}
					default: 
						throw new EdiException("The Enum string value '"+CHAE+"' is invalid.");
				}			 
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual int GetIterations() {
			int retVal=native_object.GetIterationCount();
			return retVal;
		}

		public virtual void SetIterations(int icit) {
			try 
			{
				native_object.SetIterationCount(icit);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Returns the deriver's GetDerivedKey() value; the bytes given to the SetSalt methods are
		/// read back through GetInitialVector.
		/// </summary>
		public virtual byte[] GetSalt() {
			byte[] retVal=native_object.GetDerivedKey();
			return retVal;
		}

		public virtual int GetOutputLength() {
			int retVal=native_object.GetKeyLength();
			return retVal;
		}

		public virtual void SetOutputLength(int lkl) {
			try 
			{
				native_object.SetKeyLength(lkl);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Returns the deriver's GetPassword() value, which the SetPassword methods below write
		/// through SetPassword.
		/// </summary>
		public virtual byte[] GetDerivedKey() {
			byte[] retVal=native_object.GetPassword();
			return retVal;
		}

		public virtual void SetPasswordBytes(byte[] pad) {
			try 
			{
				native_object.SetPassword(pad);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// The password becomes whatever ByteConverter.BQ returns for pad, start and len.
		/// </summary>
		public virtual void SetPasswordRange(byte[] pad,int start,int len) {
			try 
			{
				native_object.SetPassword(ByteConverter.BQ(pad,start,len));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// TextCodec2.V turns the string into bytes using the deriver's ov() value; SetSaltText
		/// converts the same way before calling SetSalt.
		/// </summary>
		public virtual void SetPasswordText(string pad) {
			try 
			{
				native_object.SetPassword(TextCodec2.V(pad,native_object.ov()));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads the deriver's GetSalt(), which SetSaltBytes, SetSaltRange and SetSaltText write.
		/// </summary>
		public virtual byte[] GetInitialVector() {
			byte[] retVal=native_object.GetSalt();
			return retVal;
		}

		public virtual void SetSaltBytes(byte[] scl) {
			try 
			{
				native_object.SetSalt(scl);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetSaltRange(byte[] scl,int start,int len) {
			try 
			{
				native_object.SetSalt(ByteConverter.BQ(scl,start,len));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetSaltText(string scl) {
			try 
			{
				native_object.SetSalt(TextCodec2.V(scl,native_object.ov()));
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads IsDerived(); SetUsingRandomSalt writes it through SetDerived, and the constructor
		/// starts it at false.
		/// </summary>
		public virtual bool IsUsingRandomSalt() {
			bool retVal=native_object.IsDerived();
			return retVal;
		}

		public virtual void SetUsingRandomSalt(bool isn) {
			try 
			{
				native_object.SetDerived(isn);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual int GetAlgorithmKind() {
			int retVal=native_object.GetDerivationMode();
			return retVal;
		}

		/// <summary>
		/// Code 0 reads as "PBKDF1" and 1 as "PBKDF2"; any other stored code, such as 2, ends as
		/// ClientException.
		/// </summary>
		public virtual string GetAlgorithmKindName() {
			int code;
			try 
			{ 
				code=GetAlgorithmKind(); 
				switch(code) {
					case(0): return("PBKDF1");
					case(1): return("PBKDF2");
					default: 
						throw new EdiException(("The Enum value '"+code+"' is invalid."));
				}			 
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetAlgorithmKind(int pdr) {
			try 
			{
				native_object.SetDerivationMode(pdr);
			
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Upper-casing makes "pbkdf2" select mode 1; null and unknown names are rejected with
		/// EdiException, wrapped by the catch.
		/// </summary>
		public virtual void SetAlgorithmKindName(string pdrE) {
			try 
			{
				if(pdrE==null) throw new EdiException("The Enum string value can't be null.");
				switch(pdrE.ToUpper()) {
					case("PBKDF1"): { SetAlgorithmKind(0);break;}
					case("PBKDF2"): { SetAlgorithmKind(1);break;}
					default: 
						throw new EdiException("The Enum string value '"+pdrE+"' is invalid.");
				}			 
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string TransformText(string utf) {
			try 
			{
				return native_object.ddB(utf);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Calls the deriver's Derive(); CompleteDerivation is the member that calls ResetState().
		/// </summary>
		public virtual void ResetDerivation() {
			try 
			{
				native_object.Derive();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void CompleteDerivation() {
			try 
			{
				native_object.ResetState();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}


		/// <summary>
		/// Forwarded to the listener's A only when a listener was supplied; otherwise the report is
		/// dropped.
		/// </summary>
		public virtual void ReportDerivation(int code, string text)
		{
			if(listener!=null) {
				listener.A(code, text);
			}
		}


	}
}
