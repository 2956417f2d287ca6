/*
 * Provides one parameterless check, a(), which always returns false.
 */
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace reo200d {
	internal static class dBy {
		public static bool a()
		{
			bool flag;
			flag = false;
			return flag;
		}
	}
}
