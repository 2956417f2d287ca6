using System;

namespace QueryRewriting
{
	internal sealed class MailHelper
	{
		public static string GenerateUniqueId(CryptoSettings objep, int length)
		{
			long tempoidbase = ArrayUtil.t() + objep.GetHashCode() + new Object().GetHashCode();
			byte[] baData = StringHelper2.al(objep.GetHashCode() + "" + tempoidbase);
			string genOID = StringHelper2.aU(StringHelper2.O(8, StringHelper2.O(length, baData)));
			return genOID;
		}

		/// <summary>
		/// Add the host portion of an e-mail address to a user name that has none.
		/// The address may be given as
		/// 	name@host
		/// or
		/// 	name &lt;name@host&gt;
		/// </summary>
		/// <param name="userName">user name to complete</param>
		/// <param name="address">the from or reply-to email address</param>
		/// <returns>fixed string</returns>
		public static string NormalizeAddress(string userName, string address)
		{
			if (address.IndexOf("<", StringComparison.Ordinal) > 0)
			{
				int istart = address.IndexOf("<", StringComparison.Ordinal) + 1;
				if (istart > 0)
				{
					int iend = address.IndexOf(">", istart, StringComparison.Ordinal);
					if (iend > istart)
					{
						address = StringHelper2.Cg(address, istart, iend);
					}
					else
					{
						address = StringHelper2.Gb(address, istart);
					}
				}
			}

			if (userName.IndexOf("@", StringComparison.Ordinal) < 0)
			{
				int iat = address.IndexOf("@", StringComparison.Ordinal);
				if (iat > 0) //remove user name and just keep host portion.
				{
					address = StringHelper2.Gb(address, iat);
				}
				else
				{
					address = "@" + address; //just add an @ to out host
				}
				if (userName.IndexOf(address, StringComparison.Ordinal) < 0)
				{
					userName = userName + address;
				}
			}
			return userName;
		}
	}
}
