namespace dwo240f {
	using System;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	using System.Security.Cryptography;
	
	
	/// <summary>
	/// This formatter encodes a string with HmacMD5. Syntax: [rss:attr |hmacmd5(secretkey, <i>base64encode</i>, <i>isbase64encoded</i>)]<BR><BR>Specify hmacmd5 to return the keyed hash of the attribute value. Enter a secret key in the <i>key</i> parameter. If you specify true for <i>base64encode</i>, the result is base 64 encoded.  If you specify true for <i>isbase64encoded</i>, the key is base 64 decoded before use.<BR><BR>Example: [rss:passwd | hmacmd5('base64encodedkey', true, true)]<BR>This example returns the value in base 64 encoded hashed format using HmacMD5.
	/// </summary>
	///	<title>hmacmd5 Message Encyrption Formatter</title>
    ///	<desc>Encrypt a string with the passed-in key and HmacMD5 algorithm.</desc>
	///	<param name="key" required="true">The string as a secret key used for encryption.</param>
	///	<param name="toBase64" required="false">The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.</param>	
	///	<param name="isBase64Encoded" required="false">The optional boolean value that specifies whether the key is base 64 encoded. Default is false.</param>	
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	///	  	[rss:sqlQuery|hmacmd5('base64Encryption')]
	/// 	</cs:code>
	/// 	The keyed hash of the attribute value is returned.
	/// </example>
	/// </remarks>
	///

	internal class HmacMD5Formatter : HmacFormatter, RSBFormatter {
		/// <summary>
		/// Info is redeclared here so this formatter describes itself as hmacmd5, not with the base
		/// class's generic title.
		/// </summary>
		public string Info() {
			String o = "<rsb:info title='[rss:attr | " + "hmacmd5" + "([key], [toBase64])]' desc='Encrypt a string with the passed-in key and HmacMD5 algorithm.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' /><output desc='The encrypted result.'/></rsb:info>";
			return o;
		}

		/// <summary>
		/// Argument checks, key decoding and output encoding are all done in ComputeHmac; only the
		/// algorithm is chosen here.
		/// </summary>
		public override string Format(string value, string[] args) {
			String out1 = this.ComputeHmac(value, args, HmacAlgorithm.HmacMD5);
			return out1;
		}
	}
}
