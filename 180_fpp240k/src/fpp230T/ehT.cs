/*
 * Builds an md5-style password response from user, password and salt, using a digest configured by
 * ox. The password bytes followed by the user bytes are digested, that digest is converted to text
 * and re-encoded, and the result followed by the salt is digested again. The response is "md5"
 * plus the text form of the second digest, encoded with the given encoding.
 */
using System.Data.Odbc;
#region Disable warnings
#pragma warning disable 219, 414
#endregion
namespace fpp230T
{
	internal class ehT : ehm
	{
		/// <summary>
		/// Joins three arrays in order. Lengths 2, 0 and 3 give a 5-byte result, and an empty
		/// middle array adds nothing.
		/// </summary>
		protected internal static byte[] m(byte[] first, byte[] second, byte[] third)
		{
		    byte[] result = new byte[first.Length + second.Length + third.Length];
		    int position = 0;
		    for (; position < first.Length; position++)
		    {
		        result[position] = first[position];
		    }

		    position = first.Length;
		    for (int i = 0; position < first.Length + second.Length; position++, i++)
		    {
		        result[position] = second[i];
		    }

		    position = first.Length + second.Length;
		    for (int i = 0; position < result.Length; position++, i++)
		    {
		        result[position] = third[i];
		    }
		    return result;
		}

    	protected internal override cDo ox()
		{
		    cDo digest = new cDo();
		    digest.R(7);
		    digest.O(false);
		    return digest;
		}

		protected internal override byte[] z(string user, string password, byte[] salt, cDo digest, string encoding)
		{
		    // Only the first four salt bytes are used; a shorter salt is used as it is.
		    if (salt.Length > 4)
		    {
		        byte[] shortSalt = new byte[4];
		        eGv.d(salt, 0, shortSalt, 0, 4);
		        salt = shortSalt;
		    }

		    byte[] empty = new byte[0];
		    byte[] userBytes = ehm.R(user, encoding);
		    byte[] passwordBytes = ehm.R(password, encoding);
		    // The first pass digests the password followed by the user name; the empty array only
		    // fills the middle slot of m.
		    digest.N(m(passwordBytes, empty, userBytes));
		    digest.d();
		    byte[] inner = digest.R();
		    // The inner digest is turned into text by ehm.R and re-encoded, so the second pass
		    // hashes that text form rather than the raw digest bytes.
		    inner = ehm.R(ehm.R(inner), encoding);
		    digest.N(m(inner, empty, salt));
		    digest.d();
		    byte[] outer = digest.R();
		    string response = "md5" + ehm.R(outer);
		    return ehm.R(response, encoding);
		}
	}
}
