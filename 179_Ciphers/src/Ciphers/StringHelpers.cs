/*
 * Unsupported and Fail ignore their arguments and throw on every call, each with its own
 * StringTable message. The other helpers wrap string.Concat and string.Compare.
 */
using System;
using System.Security;

namespace Ciphers
{
	internal sealed class StringHelpers
	{
		public static byte[] Unsupported(byte[] b, byte[] c)
		{
			throw new Exception(StringTable.DecodeString(1115144293, 5, null));
		}

		public static byte[] Fail(byte[] b, byte[] c)
		{
			throw new Exception(StringTable.DecodeString(1115144292, 4, null));
		}

		[SecuritySafeCritical]
		static StringHelpers()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static string JoinValues(object[] b, char c, char e)
		{
			return string.Concat(b);
		}

        [SecuritySafeCritical]
        internal static int CompareStrings<T, T1>(T b, T1 c, StringComparison e, short h, short i) where T : class where T1 : class
        {
            // Casts both arguments to string, so a value that is not a string throws
            // InvalidCastException; h and i are ignored.
            return string.Compare((string)(object)b, (string)(object)c, e);
        }
    }
}
