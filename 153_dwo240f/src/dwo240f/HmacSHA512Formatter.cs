namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	using System.Security.Cryptography;
	
	
	/// <summary>
	/// This formatter encodes a string with HmacSHA512.
	/// </summary>
	///	<title>hmacsha512 Message Encyrption Formatter</title>
    ///	<desc>Encrypt a string with the passed-in key and HmacSHA512 algorithm.</desc>
	///	<param name="key" required="true">The string as a secret key used for encryption.</param>
	///	<param name="toBase64" required="false">The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.</param>	
	///	<param name="isBase64Encoded" required="false">The optional boolean value that specifies whether the key is base 64 encoded. Default is false.</param>	
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	///	  	[rss:sqlQuery|hmacsha512('base64Encryption', true, false)]
	/// 	</cs:code>
	/// 	The keyed hash of the attribute value is returned.
	/// </example>
	/// </remarks>
 	///

	internal class HmacSHA512Formatter : HmacFormatter, RSBFormatter {
		/// <summary>
		/// Info is redeclared so the title reads hmacsha512; the described inputs match the other
		/// HMAC formatters.
		/// </summary>
		public string Info() {
			String o = "<rsb:info title='[rss:attr | " + "hmacsha512" + "([key], [toBase64])]' desc='Encrypt a string with the passed-in key and HmacSHA512 algorithm.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' /><output desc='The encrypted result.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// The choice of algorithm is the only difference from the sibling formatters; all other
		/// handling is in ComputeHmac.
		/// </summary>
		public override string Format(string value, string[] args) {
		String out1 = this.ComputeHmac(value, args, HmacAlgorithm.HmacSHA512);
		return out1;
		}
	}
}
