using System;
using System.Security.Cryptography;

namespace qualaria {
	/*
	 <rsb:attr>
	   <input name='key' desc='The string as a secret key used for encryption.' required='true' />
	   <input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' />
	   <output desc='The encrypted result.'/>
	 </rsb:attr>
	 */
	internal class HmacSha256Formatter : AttributeFormatter, IFormatterInfo {
		public string GetInfo() {
			string info = "<rsb:info title='[rss:attr | hmacsha256([key], [toBase64])]' desc='Encrypt a string with the passed-in key and HmacSHA256 algorithm.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='key' desc='The string as a secret key used for encryption.' required='true' /><input name='toBase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' required='false' /><output desc='The encrypted result.'/></rsb:info>";
			return info;
		}

		public override string Format(string value, string[] parameters) {
			if (parameters.Length < 1) {
				throw new ReflectionException(Utilities.GetFormatterName(this), "You must set at least one parameter.");
			}
			// A null or empty value is returned unchanged, with no digest computed.
			if (Utilities.IsNullOrEmpty(value)) {
				return value;
			}
			try {
				byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(parameters[0]);
				byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(value);
				HMACSHA256 hmac = new HMACSHA256(keyBytes);
				byte[] hash = hmac.ComputeHash(dataBytes);
				// Hex is produced only when a second parameter is present and parses to false. A
				// value that does not parse falls back to true, which keeps Base64.
				if ( parameters.Length > 1 && !Utilities.ToBoolean(parameters[1], true) ) {
					return Utilities.GetString(Utilities.ToHex(hash, true));
				} 
				return Utilities.ToBase64(hash);
			}
			catch(Exception e) {
				// Any failure is rethrown under the formatter's name with the full exception text.
				throw new ReflectionException(Utilities.GetFormatterName(this), e.ToString(), e.InnerException);
			}
		}
	}
}
