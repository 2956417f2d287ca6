namespace dwo240f {
	using System;
	using System.Data;
	using System.Text;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using System.Security.Cryptography;
	using MelmeTro;
	
	/// <summary>
	/// Base formatter for computing the hash of the attribute value.<br><BR>Supported algorithms are SHA-1, MD5, SHA-256, SHA-384 and SHA-512.</br>
	/// </summary>
	///	<title>Hash Formatter</title>
    ///	<desc>Computes the hash of the attribute value.</desc>
	///	<param name="encodetobase64" values="true, false" def="true">The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.</param>
	///
	internal class HashFormatter : JEP, RSBFormatter {
		/// <summary>
		/// Info returns information about this formatter.
		/// </summary>
		///
		public string Info() {
			// The Info text names the algorithm parameter generically; the formatters that call
			// ComputeHash supply their own names.
			String o = "<rsb:info title='[rss:attr | " + "algorithm" + "([converttobase64])]' desc='Computes the hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// Returns the supplied value unchanged.
		/// </summary>
        /// <param name="value">Attribute value to format.</param>
        /// <param name="args">Unused parameter.</param>
		public override string Format(string value, string[] args) {
		// The base Format returns the value unchanged; the hashing is done only through
		// ComputeHash.
		String out1;
		out1 = value;
		return out1;
		}
		/// <summary>
		/// Computes the hash of the value with the given algorithm. The result is base 64 encoded unless the first parameter is false, in which case it is hex encoded.
		/// </summary>
		public String ComputeHash(String value, String[] args, String algorithm) {
		HashAlgorithm t;
        byte[] ArrBytes;
		String ret;
		// An empty or missing algorithm name is rejected before the name lookup below.
		if(LA.Gh(algorithm)){
			throw new RSBException(LA.hn(this), "An algorithm must be provided ");
		}
		// Names are checked in this fixed order and only these five are accepted; any other name
		// throws.
		if(LA.NL("SHA-1", algorithm)){
			t = new SHA1CryptoServiceProvider();
		}else if(LA.NL("MD5", algorithm)){
			t = new MD5CryptoServiceProvider();
		}else if(LA.NL("SHA-256", algorithm)){
			t = new SHA256CryptoServiceProvider();
		}else if(LA.NL("SHA-384", algorithm)){
			t = new SHA384CryptoServiceProvider();
		}else if(LA.NL("SHA-512", algorithm)){
			t = new SHA512CryptoServiceProvider();
		}else{
			throw new RSBException(LA.hn(this), "The algorithm [" + algorithm + "] is not supported.");
		}
        // The text is hashed as UTF-8 bytes, so the same characters always give the same hash
        // whatever the caller's encoding.
        ArrBytes = t.ComputeHash(Encoding.UTF8.GetBytes(value));
		// Hex output is chosen only when a first argument exists and reads as false; a missing or
		// unreadable argument keeps the base 64 default.
		if(args.Length > 0 && !LA.LS(args[0], true)){
				ret = LA.Gc(LA.EN(ArrBytes, true));
		}else{
			ret = Convert.ToBase64String(ArrBytes);
		}
		return ret;
		}
	}
}
