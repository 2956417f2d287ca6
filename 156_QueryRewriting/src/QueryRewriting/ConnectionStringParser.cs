/*
 * Splits a connection string into one key/value pair per ParseNext call, using a character state
 * machine and a position that persists between calls. Each call resets the shared buffer and scans
 * until a key separator or the end. It then leaves position just past that separator, so a caller
 * loops until ParseNext returns null. The three setters change how later calls scan, so they
 * belong before the first ParseNext. Malformed input throws an InvalidValue exception carrying the
 * index where scanning stopped.
 */
using System;
using System.ComponentModel;

namespace QueryRewriting
{
	internal class ConnectionStringParser
	{
		private string connectionString;
		private int position;
		private TextBuilder buffer;
		private bool strictMode;
		/// <summary>
		/// Separator between pairs, ';' unless SetKeySeparator changes it. Keys may not start with
		/// it, and unquoted values end at it.
		/// </summary>
		private char keySeparator = ';';
		/// <summary>
		/// When true, a value opening with '{' runs to a lone '}', and '}}' inside the braces
		/// stands for one '}'.
		/// </summary>
		private bool braceQuoting;

		public ConnectionStringParser(string connectionString)
		{
			if(connectionString == null)
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "The connection string is invalid.");
			this.connectionString = connectionString;
			position = 0;
			buffer = new TextBuilder();
		}

		public void SetBraceQuoting(bool value)
		{
			braceQuoting = value;
		}

		public void SetStrictMode(bool value)
		{
			strictMode = value;
		}

		public void SetKeySeparator(char value)
		{
			keySeparator = value;
		}

		public TokenHolder ParseNext()
		{
			TokenHolder pair;
			if(position >= connectionString.Length)
				return null;
			pair = new TokenHolder();
			buffer.k(0);
			// States: 1 skips to a key, 2 reads a key, 3 has seen '=', 4 waits for a value and 5
			// reads an unquoted value. States 6-9 and 13-15 handle quoted and braced values, 10
			// and 12 are finished pairs, and 11 accepts only trailing NULs or whitespace.
			int state = 1;
			var length = connectionString.Length;
			var ch = '\0';
			while(position < length)
			{
				ch = connectionString[position];
				switch(state)
				{
				// Separators and whitespace before a key are skipped. A '=' with no key jumps
				// straight to state 3 with nothing collected for the key.
				case 1 /*key */:
					if(keySeparator != ch && !char.IsWhiteSpace(ch))
					{
						if(ch == '\0')
							state = 11;
						else if('=' != ch)
						{
							state = 2;
							buffer.Md(ch);
						}
						else
							state = 3;
					}
					break;

				case 2 /*key&equals*/:
					// Non-strict mode keeps a separator as part of the key, so 'a;b=c' yields the
					// key 'a;b'. Strict mode ends the key there as a pair with no value.
					if('=' == ch)
					{
						state = 3;
					}
					else if(strictMode && (keySeparator == ch))
					{
						state = 12;
						pair.Key = TrimTrailing(buffer);
						pair.Description = StringUtil2.Ct(pair.Key);
					}
					else
						buffer.Md(ch);
					break;

				case 3 /*equals*/:
					// A second '=' right after the first puts one literal '=' into the key and
					// resumes key reading: 'a==b=c' gives key 'a=b' and value 'c'.
					if('=' == ch)
					{
						state = 2;
						buffer.Md('=');
					}
					else
					{
						// Any other character ends the key. The value buffer starts empty, and
						// this same character is handled again by the state 4 block after the
						// switch.
						pair.Key = TrimTrailing(buffer);
						pair.Description = StringUtil2.Ct(pair.Key);
						if((pair.Description == null) || (pair.Description.Length == 0))
							throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection string syntax at" + " index [{0}]", position);
						if(!IsValidKey(pair.Description, keySeparator))
							throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection string key" + " name [{0}]", pair.Description);
						buffer.k(0);
						state = 4;
					}
					break;

				case 4 /*value */:
				case 5 /*value */:
					break;

				case 6 /*quoted value*/:
					if('"' == ch)
						state = 7;
					else {
						if(ch == '\0')
							throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection" + " string syntax at index [{0}]", position);
						buffer.Md(ch);
					}
					break;

				case 7 /*quoted value closing*/:
					// Doubled quotes inside a quoted value stand for one quote, so x="a""b" yields
					// a"b. Any other character closes the value and moves to state 10.
					if('"' == ch) {
						state = 6;
						buffer.Md(ch);
					}
					else {
						pair.RawValue = Extract(buffer, false);
						state = 10;
					}
					break;

				case 8 /*single quoted value*/:
					if('\'' == ch)
						state = 9;
					else {
						if(ch == '\0')
							throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection" + " string syntax at index [{0}]", position);
						buffer.Md(ch);
					}
					break;

				case 9 /* single quoted value closing*/:
					if('\'' == ch) {
						state = 8;
						buffer.Md(ch);
					}
					else {
						pair.RawValue = Extract(buffer, false);
						state = 10;
					}
					break;

				case 13 /*quoted curly bracket value*/:
					if('}' == ch)
						state = 14;
					else {
						if (ch == '\0')
							throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection" + " string syntax at index [{0}]", position);
						buffer.Md(ch);
					}
					break;

				case 15 /*closing curly bracket inside a value*/:
					// A '}' met in state 4 is literal unless a second '}' follows: '}x' puts '}'
					// and then x into an unquoted value via state 5.
					if('}' == ch) {
						state = 13;
					}
					else {
						buffer.Md('}');
						state = 5;
					}
					break;

				case 14 /*quoted curly bracket value closing*/:
					if('}' == ch) {
						state = 13;
						buffer.Md(ch);
					}
					else {
						pair.RawValue = Extract(buffer, false);
						state = 10;
					}
					break;

				case 10 /* end */:
					break;

				case 11 /* invalid */:
					if((ch != 0) && !char.IsWhiteSpace(ch))
						throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection" + " string syntax at index [{0}]", position);
					break;

				default:
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection" + " string syntax at index [{0}]", position);
				}
				// These blocks run after the switch on the same character, so a state just entered
				// reacts to it at once. A break here leaves the while loop with position still on
				// the separator.
				if(state == 5) {
					if(keySeparator == ch) {
						break /*out of the parsing state machine*/;
					}
					else {
						buffer.Md(ch);
					}
				}
				else if(state == 4) {
					if('\'' == ch)
						state = 8;
					else if('"' == ch)
						state = 6;
					else if(braceQuoting && ('{' == ch))
						state = 13;
					else if(braceQuoting && ('}' == ch))
						state = 15;
					else {
						if((keySeparator == ch) || (ch == '\0'))
							break /*out of parsing state machine*/;
						if(!char.IsWhiteSpace(ch)) {
							state = 5;
							buffer.Md(ch);
						}
						else
							pair.RawValue = ""; // a blank value gives ""; a value that follows replaces it
					}
				}
				else if((state == 10) || (state == 12)) /*output states*/{
					// A finished pair tolerates only whitespace before the separator, so text
					// after a closing quote, as in x='a'b, throws.
					if(char.IsWhiteSpace(ch)) {
						// fallthrough to next iteration/increment
					}
					else if(keySeparator == ch)
						break /*out of parsing state machine*/;
					else if(ch == '\0')
						state = 11;
					else
						throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection string syntax" + " at index [{0}]", position);
				}
				position++;
			}

			// Finishes the pair according to where the scan stopped. A string holding only
			// separators or whitespace ends in state 1 and returns a pair with no key set, not
			// null.
			switch(state) {
			case 1 /* key */:
			case 4 /* value */:
			case 11 /*invalid */:
				break;

			case 2 /* key&equals */:
				if(strictMode) {
					pair.Key = TrimTrailing(buffer);
					pair.Description = StringUtil2.Ct(pair.Key);
					pair.RawValue = null;
				}
				else
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection string syntax" + " at index [{0}]", position);
				break;

			case 6 /* quoted value */:
			case 8 /* single quoted value*/:
			case 13 /*quoted curly bracket value*/:
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection string syntax" + " at index [{0}]", position);

			case 3 /* equals */:
				pair.Key = TrimTrailing(buffer);
				pair.Description = StringUtil2.Ct(pair.Key);
				if((pair.Description == null) || (pair.Description.Length <= 0))
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection string syntax" + " at index [{0}]", position);
				break;

			case 5 /*value */:
				// Unquoted values are trimmed at both ends before the quote check, so 'k= abc '
				// yields abc.
				pair.RawValue = Extract(buffer, true);
				if(pair.RawValue.Length > 0) {
					var last = pair.RawValue[pair.RawValue.Length - 1];
					// https://connectionstrings.com/remarks-and-rules/
					// "single and double quotes can only be used to escape the full string and must be doubled 
					// within a string". If single/double quotes are not paired, we should return an error
					if(('\'' == last) || ('"' == last))
						throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection string syntax" + " at index [{0}]", position);
				}
				break;

			case 7 /*quoted value closing*/:
			case 9 /* single quoted value closing*/:
			case 10 /* end */:
			case 14 /*quoted curly bracket value closing*/:
				pair.RawValue = Extract(buffer, false);
				break;

			case 12 /*key without value*/:
				pair.RawValue = null;
				break;

			default:
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidValue, "Invalid connection string syntax" + " at index [{0}]", position);
			}

			// Steps over the separator that stopped the loop, so the next call starts at the
			// following pair.
			if((keySeparator == ch) && (position < connectionString.Length))
				position++;

			return pair;
		}

		/// <summary>
		/// Lowers length past trailing whitespace and hands the span from 0 to that length to
		/// StringHelper.t. Leading whitespace is not removed, but state 1 never lets a key start
		/// with it.
		/// </summary>
		private static string TrimTrailing(TextBuilder text)
		{
			var length = text.D();
			while((0 < length) && char.IsWhiteSpace(text.c(length - 1)))
				length--;
			return StringHelper.t(text, 0, length);
		}

		/// <summary>
		/// With trim false the whole buffer is used, which keeps spaces inside quotes. With trim
		/// true both ends are stepped past whitespace first.
		/// </summary>
		private static string Extract(TextBuilder text, bool trim)
		{
			var length = text.D();
			var start = 0;
			if(trim) {
				while((start < length) && char.IsWhiteSpace(text.c(start)))
					start++;
				while((start < length) && char.IsWhiteSpace(text.c(length - 1)))
					length--;
			}
			return StringHelper.t(text, start, length);
		}

		private static bool IsValidKey(string keyword, char separator)
		{
			// A key is valid only if it is non-empty, does not start with the separator or
			// whitespace, and contains no NUL character.
			return ((keyword != null) && (0 < keyword.Length) && (separator != keyword[0]) && !char.IsWhiteSpace(keyword[0]) && (-1 == keyword.IndexOf('\0')));
		}

	}
}
