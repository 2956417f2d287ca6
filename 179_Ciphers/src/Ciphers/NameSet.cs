/*
 * Holds one name as four strings and matches text against it without regard to case, building a
 * display form from Suffix and Label. Each static helper makes its library call only when two of
 * its integer arguments XOR to a fixed value, and otherwise returns null or one of its arguments.
 */
using System;
using System.Security;
using System.Text;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class NameSet
	{
		public string Label;

		public string Prefix;

		public string Suffix;

		public string Alias;

		public NameSet()
		{
			this.Label = StringTable.DecodeString(1115147795, 1, null);
			this.Prefix = StringTable.DecodeString(1115147797, 7, null);
			this.Suffix = StringTable.DecodeString(1115147798, 4, null);
			this.Alias = StringTable.DecodeString(1115147793, 3, null);
		}

		/// <summary>
		/// The given name becomes both Label and Alias, and is also passed to the table lookup that
		/// produces Suffix.
		/// </summary>
		public NameSet(string b)
		{
			this.Label = b;
			this.Prefix = StringTable.DecodeString(1115147794, 0, null);
			this.Suffix = StringTable.DecodeString(1115147798, 4, b);
			this.Alias = b;
		}

		/// <summary>
		/// Parameter order differs from field order: the first argument becomes Prefix and the
		/// second becomes Label.
		/// </summary>
		public NameSet(string b, string c, string e, string h)
		{
			this.Label = c;
			this.Prefix = b;
			this.Suffix = e;
			this.Alias = h;
		}

		[SecuritySafeCritical]
		static NameSet()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public string BuildDisplayName()
		{
            string result = Label;
            // An empty Suffix skips the prepending, so with Suffix "" the method returns just
            // Label.
            if (Suffix.Length > 0 && !Matcher.EndsWithText<string, string>(Suffix, EncodedRecord.DecodeString(null, 2130587904, 2, 2), '\u0010', 99))
            {
                result = DirectoryScanner.ConcatPaths<string, string>(EncodedRecord.DecodeString(null, 2130587908, 6, 12), result, 'Ú', 143);
            }
            return Suffix + result;
		}

		public bool MatchesName(string b)
		{
            bool result;
            // The checks run left to right and stop at the first match, so the display name is
            // built only when neither Alias nor Label matches.
            if (Converter.GetEqualsIgnoreCase(Alias, b) || Converter.GetEqualsIgnoreCase(Label, b) || Converter.GetEqualsIgnoreCase(b, this.BuildDisplayName()))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
		}

		[SecuritySafeCritical]
		internal static Encoding GetEncoding<T0>(T0 b, int c, int e) where T0 : class
		{
            Encoding result;
            // The lookup runs only when e XOR c is 46, for example c = 0 and e = 46. In that case
            // b must be a string, or the cast throws InvalidCastException.
            if ((e ^ c) - 46 == 0)
            {
                result = Encoding.GetEncoding((string)(object)b);
            }
            else
            {
                result = null;
            }
            return result;
		}

		[SecuritySafeCritical]
		internal static string DecodeText<T0>(T0 b, byte[] c, int e, int h, int i, char p) where T0 : Encoding
		{
            string result;
            // Only when i XOR p is 55 are h bytes of c decoded, starting at index e; otherwise the
            // result is null.
            if ((i ^ p) - 55 == 0)
            {
                result = b.GetString(c, e, h);
            }
            else
            {
                result = null;
            }
            return result;
		}

		[SecuritySafeCritical]
		internal static int ReadSecond(ref DateTime b, short c, int e)
		{
            int result;
            // The short c is widened to int before the XOR. On a match the result is 0 to 59;
            // otherwise e itself is returned, so a caller cannot tell the two cases apart when e
            // falls in that range.
            if ((e ^ c) - 84 == 0)
            {
                int second = b.Second;
                result = second;
            }
            else
            {
                result = e;
            }
            return result;
		}
	}
}
