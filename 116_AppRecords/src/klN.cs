/*
 * BigNumber turns a big-endian two's-complement byte array into either a single int or a sign with
 * little-endian 32-bit magnitude words. It formats that as decimal text by converting the words
 * into base-10^9 chunks. TwosComplement, Resize and MakeLong are the word-level helpers behind the
 * constructor and the formatter. RemotingMessages is one shared table that maps English message
 * keys to display text, and it is consulted only for the default language.
 */
namespace App.Records
{
	internal class BigNumber
	{
		private int sign; // sign, or the whole value when digits is null
		private uint[] digits; // digits from least significant to most significant (base = uint.MaxValue + 1)

		public BigNumber(byte[] bytes)
		{
			if (bytes == null)
			{
				throw new System.ArgumentNullException("bytes");
			}

			// The copy is reversed into little-endian order, and the high bit of the original
			// first byte decides the sign.
			var reversed = new byte[bytes.Length];
			bytes.CopyTo (reversed, 0);
			System.Array.Reverse (reversed, 0, reversed.Length);
			int length = reversed.Length;
			bool negative = System.Convert.ToBoolean (length > 0 && (reversed [length - 1] & 0x80) == 0x80);

			// Only zero high bytes are trimmed, so a negative value, whose top byte has its high
			// bit set, keeps its full length.
			while (length > 0 && reversed [length - 1] == 0x0)
			{
				length--;
			}

			// An empty or all-zero array means zero: sign 0 and no digits.
			if (length == 0)
			{
				sign = 0;
				digits = null;
			} else
			{
				if (length <= 4)
				{
					// Starting from -1 fills the int with ones, which gives sign extension. For
					// bytes FF 85, the steps are -256 | 0xFF = -1, then -256 | 0x85 = -123.
					if (negative)
					{
						sign = -1;
					} else
					{
						sign = 0;
					}
					int index;
					for (index = length - 1; index >= 0; index--)
					{
						sign <<= 8;
						sign |= reversed [index];
					}
					digits = null;

				// A positive four-byte value with its high bit set overflows the int. For example,
				// bytes 00 80 00 00 00 leave sign as int.MinValue, so the value 2147483648 moves
				// into one digit word with sign 1.
				if (sign < 0 && !negative) {
						digits = new uint[1];
						digits [0] = (uint)sign;
						sign = 1;
				}

				} else
				{
					// Full words are built first: word w takes reversed bytes 4w+3 down to 4w.
					// Between words, byteIndex moves from 4w-1 to 4w+7.
					int remainder = length % 4;
					int wordCount = (length / 4) + (remainder == 0 ? 0 : 1);
					var words = new uint[wordCount];

					int byteIndex;
					int wordIndex;
					for (wordIndex = 0, byteIndex = 3; wordIndex < wordCount - (remainder == 0 ? 0 : 1); wordIndex++, byteIndex += 8)
					{
						for (int k = 0; k < 4; k++)
						{
							words [wordIndex] <<= 8;
							words [wordIndex] |= reversed [byteIndex];
							byteIndex--;
						}
					}

					// When the value is negative, the partial top word is prefilled with ones so
					// its unused high bytes carry the sign. Five bytes FF 00 00 00 01 give words
					// 0x00000001 and 0xFFFFFFFF.
					if (remainder != 0)
					{
						if (negative)
						{
							words [wordCount - 1] = uint.MaxValue;
						}

						for (byteIndex = length - 1; byteIndex >= length - remainder; byteIndex--)
						{
							words [wordIndex] <<= 8;
							words [wordIndex] |= reversed [byteIndex];
						}
					}

					// For negative integers, the two's complement is calculated as follows.
					if (negative)
					{
						// The top word is never zero here, so TwosComplement negates in place and
						// its return value can be ignored. The example becomes 0xFFFFFFFF and 0,
						// and high zero words are then counted off.
						TwosComplement (words);
						int usedLength = words.Length;
						while (usedLength > 0 && words [usedLength - 1] == 0x0)
						{
							usedLength--;
						}

						// Here sign takes the negated word when it fits in an int. A magnitude
						// above int.MaxValue stays in digits with sign -1.
						if (usedLength == 1 && words [0] != 0x0 && words [0] <= (uint)int.MaxValue)
						{
							// A single non-zero word is kept in sign and the digits array is dropped.
							this.sign = -1 * (int)words [0];
							digits = null;
						} else if (usedLength != words.Length)
						{
							// Continuing the example, 0xFFFFFFFF exceeds int.MaxValue, so digits
							// becomes the single trimmed word with sign -1, which formats as
							// -4294967295.
							this.sign = -1;
							digits = new uint[usedLength];
							System.Array.Copy (words, digits, usedLength);
						} else
						{
							this.sign = -1;
							digits = words;
						}
					} else
					{
						// For positive integers, the digits array contains the full representation of the integer.
						this.sign = 1;
						digits = words;
					}
				}
			}
		}

		public override string ToString()
		{
			string text = FormatValue (this);
			return text;
		}

		/// <summary>
		/// Drops at most one trailing zero word, since only the last word is checked. The array
		/// must not be empty.
		/// </summary>
		internal static int SignificantLength(uint[] values)
		{
			int length = values.Length;
			int result;
			bool lastIsZero = System.Convert.ToBoolean (values [length - 1] == 0);

			if (!lastIsZero)
			{
				result = length;
			} else
			{
				result = length - 1;
			}

			return result;
		}

		private string FormatValue(BigNumber number)
		{
			// A value stored wholly in sign prints through int formatting with the current
			// culture's number format.
			if (number.digits == null)
			{
				return number.sign.ToString ("D", System.Globalization.NumberFormatInfo.CurrentInfo);
			}

			// Each 32-bit word holds about 9.6 decimal digits, a little over one base-10^9 chunk,
			// so used * 10 / 9 + 2 chunks is enough. An overflow is rethrown as FormatException.
			int used = SignificantLength (number.digits);
			int capacity;
			try
			{
				capacity = checked( (used * 10) / 9 + 2);
			} catch (System.OverflowException ex)
			{
				throw new System.FormatException ("Format_TooLarge", ex);
			}

			var chunks = new uint[capacity];
			int chunkCount = 0;
			// Works from the top word down. Each chunk k becomes (chunk * 2^32 + carry) mod 10^9
			// via MakeLong, and the quotient carries upward. A carry left at the end can reach
			// 2^32 - 1, so it may need one or two new chunks.
			for (int index = used - 1; index >= 0; index--)
			{
				uint carry = number.digits [index];
				for (int k = 0; k < chunkCount; k++)
				{
					ulong product = MakeLong (chunks [k], carry);
					chunks [k] = (uint)(product % 1000000000);
					carry = (uint)(product / 1000000000);
				}
				// For the single word 0xFFFFFFFF this produces chunks 294967295 and 4.
				if (carry != 0)
				{
					chunks [chunkCount++] = carry % 1000000000;
					carry /= 1000000000;
					if (carry != 0)
					{
						chunks [chunkCount++] = carry;
					}
				}
			}

			int charCount;
			char[] chars;
			try
			{
				// Nine characters per chunk, plus one for a minus sign, bound the length of the
				// text.
				charCount = checked(chunkCount * 9);
				if (number.sign < 0)
				{
					charCount = checked(charCount + 1);
				}
				chars = new char[checked(charCount + 1)];
			} catch (System.OverflowException ex)
			{
				throw new System.FormatException ("Format_TooLarge", ex);
			}
			int position = charCount;

			// Lower chunks are written right to left with exactly nine digits, which keeps inner
			// zeros. The top chunk is written without leading zeros, so 294967295 and 4 with a
			// minus give -4294967295.
			for (int chunkIndex = 0; chunkIndex < chunkCount - 1; chunkIndex++)
			{
				uint chunk = chunks [chunkIndex];
				for (int k = 9; k > 0; k--)
				{
					chars [--position] = (char)(((char)'0') + (chunk % 10));
					chunk /= 10;
				}
			}

			uint last = chunks [chunkCount - 1];
			do
			{
				chars [--position] = (char)(((char)'0') + (last % 10));
				last /= 10;
			} while (last != 0);

			if (number.sign < 0)
			{
				char minus = (char)'-';
				chars [--position] = minus;
			}

			// The string starts at the last written position, so unused slots at the front of
			// chars are skipped.
			return new string (chars, position, charCount - position);
		}

		/// <summary>
		/// Negates a little-endian word array in place. ~x + 1 is applied while results stay zero
		/// and a carry keeps moving up; once a result is non-zero, the remaining words are only
		/// inverted. For example, [0, 5] becomes [0, 0xFFFFFFFB].
		/// </summary>
		public static uint[] TwosComplement(uint[] values)
		{
			int index = 0;
			uint current = 0;

			while (index < values.Length)
			{
				current = ~values [index] + 1;
				values [index] = current;
				if (current != 0)
				{
					index++;
					break;
				}
				index++;
			}

			if (current != 0)
			{
				while (index < values.Length)
				{
					values [index] = ~values [index];
					index++;
				}
			} else
			{
				// Only an all-zero input reaches this point. It grows by one word set to 1, and
				// the caller must use the returned array because it is a new one.
				values = Resize (values, values.Length + 1);
				values [values.Length - 1] = 1;
			}

			uint[] result = values;
			return result;
		}

		public static uint[] Resize(uint[] values, int newLength)
		{
			uint[] resized;
			uint[] result;
			// The same instance comes back when the length already matches. Otherwise words are
			// copied up to the shorter length, and any added words are zero.
			if (values.Length == newLength)
			{
				result = values;
			} else
			{
				resized = new uint[newLength];
				int count = System.Math.Min (values.Length, newLength);
				for (int k = 0; k < count; k++)
				{
					resized [k] = values [k];
				}

				result = resized;
			}

			return result;
		}

		public static ulong MakeLong(uint high, uint low)
		{
			// Puts high in the upper 32 bits, so MakeLong(chunk, carry) equals chunk * 2^32 +
			// carry.
			ulong result = ((ulong)high << 32) | low;
			return result;
		}
	}


	internal class RemotingMessages : ResourceBase
	{


		private AccessDictionary<string, string> messages = null;

		/// <summary>
		/// The protected constructor is used by Instance, which builds the table when the type
		/// initializes.
		/// </summary>
		protected RemotingMessages() : base()
		{
			messages = new AccessDictionary<string, string> ();

			messages.Add ("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
			messages.Add ("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
			messages.Add ("The request operation timed out.", "The request operation is timeout.");
			messages.Add ("This operation is not supported.", "The operation is not supported.");
			messages.Add ("The {0} protocol is not supported in this version of {1}.", "The {0} protocol is not supported in this version of {1}.");
			messages.Add ("The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");
			messages.Add ("The connection string cannot be empty.", "The connection string cannot be empty.");
			messages.Add ("The database [{0}] connection string is {1}.", "The database [{0}] connection string is {1}.");
			messages.Add ("Connection test successful.", "Test connection successful.");
			messages.Add ("{0} running on port {1}.", "{0} remoting server starts.");
			messages.Add ("{0} remoting server is starting.", "{0} remoting server is starting.");
			messages.Add ("Local port: {0}.", "Local port: {0}.");
			messages.Add ("Error: {0}", "Error: {0}");
			messages.Add ("The remoting daemon cannot be started.", "The remoting daemon could not be started.");

			messages.Add ("Display this help and exit.", "Display this help and exit.");
			messages.Add ("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
			messages.Add ("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
			messages.Add ("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
			messages.Add ("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
			messages.Add ("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
			messages.Add ("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
			messages.Add ("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
			messages.Add ("The path of the configuration file for the daemon.", "The path of configuration file for the daemon.");
			messages.Add ("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
			messages.Add ("The path of the logfile.", "The path of the logfile.");
			messages.Add ("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
			messages.Add ("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
			messages.Add ("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
			messages.Add ("Displays the version of the driver.", "Displays the version of the driver.");
			messages.Add ("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
			messages.Add ("Install remoting service.", "Install remoting service.");
			messages.Add ("Uninstall remoting service.", "Uninstall remoting service.");

			messages.Add ("Incoming connection request from {0}:{1}.", "Incoming connection request from: {0}:{1}.");
			messages.Add ("User {0} connected from {1}:{2}.", "User {0} connected from {0}:{1}.");
			messages.Add ("The query failed: '{0}'.", "The query fails, the reason is '{0}'.");
			messages.Add ("The {0} successful: {1} results ({2} ms).", "The {0} successful: {1} results ({2} ms).");
			messages.Add ("The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");
			messages.Add ("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
			messages.Add ("Invalid operation.", "Invalid operation.");
		}

		public string Localize(string language, string key)
		{
			string result = key;
			// language must not be null. Only the default language gets the table's text; any
			// other language, or a lookup that yields null, returns the key itself.
			bool notDefault = !language.Equals (ResourceFormatter.DefaultLanguage);

			if (!notDefault)
			{
				string translated = messages.Get (key);
				if (translated != null)
				{
					result = translated;
				}
			}
			string text = result;

			return text;
		}

		public static string GetMessage(System.Exception ex)
		{
			// Returns only the exception's own message, without inner exceptions or its type name.
			string message = ex.Message;
			return message;
		}

		public static RemotingMessages Instance = new RemotingMessages ();
	}
}
