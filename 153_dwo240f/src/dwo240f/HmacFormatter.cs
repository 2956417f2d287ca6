namespace dwo240f {
	using System;
	using System.Data;
	using System.Text;
	using System.Xml.Serialization;
	using System.Windows.Forms;
	using MelmeTro;
	using System.Security.Cryptography;
	
	/// <summary>
	/// This formatter supports four hash algorithms (HmacMD5, HmacSHA1, HmacSHA256, and HmacSHA512) to encode a string.<br><BR>Syntax: [rss:attr |hmac_algorithm(secretkey, <i>base64encode</i>, <i>isbase64encoded</i>)]</br>
	/// </summary>
	///	<title>Hmac Encyrption Formatter</title>
    ///	<desc>Encrypt a string with the passed-in key and the selected algorithm.</desc>
	///	<param name="key" required="true">The string as a secret key used for encryption.</param>
	///	<param name="toBase64" required="false">The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.</param>	
	///	<param name="isBase64Encoded" required="false">The optional boolean value that specifies whether the key is base 64 encoded. Default is false.</param>	
	///
	/// <remarks>
	/// <example>
	/// 	<cs:code>
	///		[rss:txtHashed|HmacSHA512('base64Encryption')]
	///		[rss:txtHashed|HmacMD5('base64Encryption', false)]
	///		[rss:txtHashed|HmacSHA1('base64Encryption')]
	///		[rss:txtHashed|HmacSHA256('base64Encryption')]
	/// 	</cs:code>
	/// 	The keyed hash of the attribute value is returned.
	/// </example>
	/// </remarks>
	///
	internal class HmacFormatter : JEP, RSBFormatter {
		/// <summary>
		/// These numbers only select a branch in ComputeHmac's switch; any value outside them
		/// reaches the default case and throws.
		/// </summary>
		public enum HmacAlgorithm {
			HmacMD5 = 0,
			HmacSHA256 = 1,
			HmacSHA512 = 2,
			HmacSHA1 = 3
		}

        /// <summary>
		/// Info returns information about this formatter.
		/// </summary>
		///
		public string Info() {
			String o = "<rsb:info title='[rss:attr | " + "algorithm" + "([key], [toBase64])]' desc='Encrypt a string with the passed-in key and the selected algorithm.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><input name='isBase64Encoded' desc='The optional boolean value that specifies whether the input is base 64 encoded. Default is false.' required='false' /><output desc='The encrypted result.'/></rsb:info>";
			return o;
		}
		/// <summary>
		/// The base Format returns the value unchanged; the subclasses call ComputeHmac with their
		/// own algorithm.
		/// </summary>
		public override string Format(string value, string[] args) {
			String out1;
			out1 = value;
			return out1;
		}

        public String ComputeHmac(String value, string[] args, HmacAlgorithm algorithm) {
		Boolean base64 = true;
		Boolean isBase64 = false;
		byte[] pwdBytes, strBytes, hmacBytes;
		String out1;
            // The optional flags are read before the key check, but reading args.Length still
            // throws first when args is null.
            if (args.Length > 2)
			{
				// With false as LA.LS's fallback, a third argument that is present but unreadable
				// counts as false.
				isBase64 = LA.LS(args[2], false);
			}
			if (args.Length > 1)
			{
				base64 = LA.LS(args[1], true);
			}
			if (args.Length < 1)
			{
				throw new RSBException(LA.hn(this), "You must provide a secret key as the first parameter.");
			}
			// An empty value is returned as it is, without checking or decoding the key.
			if (LA.Gh(value))
			{
				out1 = value;
			}
			else
			{
				try
				{
					if (isBase64)
					{
						// With the base 64 flag, the key bytes come from LA.sT; otherwise the key
						// text is taken as UTF-8 bytes.
						pwdBytes = LA.sT(args[0]);
					}
					else
					{
						pwdBytes = Encoding.UTF8.GetBytes(args[0]);
					}
					strBytes = Encoding.UTF8.GetBytes(value);
					hmacBytes = null;
					switch (algorithm)
					{
						case HmacAlgorithm.HmacMD5:
							hmacBytes = new HMACMD5(pwdBytes).ComputeHash(strBytes);
							break;
						case HmacAlgorithm.HmacSHA256:
							hmacBytes = new HMACSHA256(pwdBytes).ComputeHash(strBytes);
							break;
						case HmacAlgorithm.HmacSHA512:
							hmacBytes = new HMACSHA512(pwdBytes).ComputeHash(strBytes);
							break;
						case HmacAlgorithm.HmacSHA1:
							hmacBytes = new HMACSHA1(pwdBytes).ComputeHash(strBytes);
							break;
						default:
							throw new RSBException(LA.hn(this), "An algorithm must be provided to compute the hmac.");

					}

					// Only an explicit false gives hex output through LA.Gc and LA.EN; otherwise
					// LA.sx encodes the bytes.
					if (!base64)
					{
						out1 = LA.Gc(LA.EN(hmacBytes, true));
					}
					else
					{
						out1 = LA.sx(hmacBytes);
					}
				}
				catch(Exception e)
				{
					// Every failure, including the default-case exception, is rewrapped with its
					// full text as the message and its inner exception as the cause.
					throw new RSBException(LA.hn(this), e.ToString(), e.InnerException);
				}

			}
			return out1;
		}
    }
}
