/*
 * Provides string and Hashtable helpers whose action is picked by XORing two small integer
 * arguments. The static constructor calls ResourceProvider.RegisterResourceResolver before the
 * class is first used.
 */
#pragma warning disable

namespace Ciphers
{
	internal sealed class CipherHelpers
	{
		public CipherHelpers()
		{
		}

		[global::System.Security.SecuritySafeCritical]
		static CipherHelpers()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[global::System.Security.SecuritySafeCritical]
		internal static global::System.String NormalizeName<T0>(T0 value, global::System.Int16 check, global::System.Int32 selector) where T0 : class
		{
			global::System.String text = value as global::System.String;
			// The XOR minus 47 picks the action, so 47 lowercases, 48 trims and 49 strips the path
			// and extension; for example, selector 7 with check 40 gives 47 and lowercases. A
			// non-string value leaves text null, and the first two cases then throw.
			switch ((selector ^ check) - 47)
			{
				case 0:
					return text.ToLower();
				case 1:
					return text.Trim();
				case 2:
					return global::System.IO.Path.GetFileNameWithoutExtension(text);
				default:
					return null;
			}
		}

		[global::System.Security.SecuritySafeCritical]
		internal static global::System.Collections.IDictionaryEnumerator GetEntryEnumerator<T0>(T0 table, global::System.Int16 selector, global::System.Int16 check) where T0 : global::System.Collections.Hashtable
		{
			// The table is enumerated only when the two arguments XOR to 32; otherwise null is
			// returned.
			if ((selector ^ check) == 32)
			{
				return table.GetEnumerator();
			}
			return null;
		}
	}
}
